/*
 * Holds one delivery line as properties and moves it to and from a remote service reached through
 * ServiceLocator.DetalleEntrega. Loading goes through Top1, either blocking in the constructor
 * that takes keys or awaited through CreateAsync, which first builds an empty instance and then
 * fills it. List queries return DTO lists, which are copied into DataTable objects with a fixed
 * column order. Writes send the current property values through ToDto. Each operation has a
 * blocking form that waits with GetAwaiter().GetResult() and an awaitable form that uses
 * ConfigureAwait(false).
 */
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
	public class DetalleEntrega
	{
		/// <summary>
		/// Fills this instance from the Top1 result. When the service returns null nothing is
		/// assigned, so registro, codentrega and codempresa stay 0 and the strings keep the empty
		/// values from the parameterless constructor. Those defaults are the only sign of a miss.
		/// Null strings in the DTO become empty strings.
		/// </summary>
		private async Task InitializeFromApiAsync1(int registro, int codentrega, int codempresa)
		{
			var dto = await ServiceLocator.DetalleEntrega.Top1(registro, codentrega, codempresa).ConfigureAwait(false);
			if (dto != null)
			{
				codarticulo = dto.codarticulo ?? "";
				totalsindesc = dto.totalsindesc;
				cantidad = dto.cantidad;
				precio = dto.precio;
				total = dto.total;
				porcdescuento = dto.porcdescuento;
				descuento = dto.descuento;
				// The keys come from the arguments, not from the DTO, and are set only when a row
				// was found.
				this.registro = registro;
				this.codempresa = codempresa;
				this.codentrega = codentrega;
				codmedida = dto.codmedida ?? "";
				codalmacen = dto.codalmacen ?? "";
				codimp = dto.codimp ?? "";
				tipoorigen = dto.tipoorigen ?? "";
				nroorigen = dto.nroorigen;
				renglonorigen = dto.renglonorigen;
				pendiente = dto.pendiente;
			}
		}

		/// <summary>
		/// The parameterless constructor runs first, so the string defaults are in place before the
		/// awaited load.
		/// </summary>
		public static async Task<DetalleEntrega> CreateAsync(int registro, int codentrega, int codempresa)
		{
			var instance = new DetalleEntrega();
			await instance.InitializeFromApiAsync1(registro, codentrega, codempresa).ConfigureAwait(false);
			return instance;
		}
		public DetalleEntrega()
		{
			codarticulo = "";
			codmedida = "";
			codalmacen = "";
			codimp = "";
			tipoorigen = "";
		}

		/// <summary>
		/// Blocks the calling thread until Top1 finishes. GetResult rethrows a service exception
		/// directly, not wrapped in AggregateException. The chained this() supplies the defaults
		/// that remain when no row comes back.
		/// </summary>
		public DetalleEntrega(int registro, int codentrega, int codempresa)
			: this()
		{
			var dto = ServiceLocator.DetalleEntrega.Top1(registro, codentrega, codempresa).GetAwaiter().GetResult();
			if (dto != null)
			{
				codarticulo = dto.codarticulo ?? "";
				totalsindesc = dto.totalsindesc;
				cantidad = dto.cantidad;
				precio = dto.precio;
				total = dto.total;
				porcdescuento = dto.porcdescuento;
				descuento = dto.descuento;
				
				this.registro = registro;
				this.codempresa = codempresa;
				this.codentrega = codentrega;
				codmedida = dto.codmedida ?? "";
				codalmacen = dto.codalmacen ?? "";
				codimp = dto.codimp ?? "";
				tipoorigen = dto.tipoorigen ?? "";
				nroorigen = dto.nroorigen;
				renglonorigen = dto.renglonorigen;
				pendiente = dto.pendiente;
			}
		}

		/// <summary>
		/// Uses no instance state; it forwards the two keys and blocks for the count.
		/// </summary>
		public int CantReg(int codentrega, int codempresa)
			=> ServiceLocator.DetalleEntrega.CantReg(codentrega, codempresa).GetAwaiter().GetResult();

		public async Task<int> CantRegAsync(int codentrega, int codempresa)
			=> await ServiceLocator.DetalleEntrega.CantReg(codentrega, codempresa).ConfigureAwait(false);

		/// <summary>
		/// Rows are added by position, so the order of the Rows.Add values must match the order of
		/// the column definitions. Adding, removing or moving a column means changing both lists
		/// here and in ObtenerTodosAsync.
		/// </summary>
		public DataTable ObtenerTodos(int codentrega, int codempresa)
		{
			var lista = ServiceLocator.DetalleEntrega.ObtenerTodos(codentrega, codempresa).GetAwaiter().GetResult();
			var t = new DataTable();
			t.Columns.AddDedup("codarticulo", typeof(string));
			t.Columns.AddDedup("nombrearticulo", typeof(string));
			t.Columns.AddDedup("codalmacen", typeof(string));
			t.Columns.AddDedup("codimp", typeof(string));
			t.Columns.AddDedup("porcdescuento", typeof(decimal));
			t.Columns.AddDedup("codmedida", typeof(string));
			t.Columns.AddDedup("cantidad", typeof(decimal));
			t.Columns.AddDedup("precio", typeof(decimal));
			t.Columns.AddDedup("total", typeof(decimal));
			t.Columns.AddDedup("tipoorigen", typeof(string));
			t.Columns.AddDedup("nroorigen", typeof(int));
			t.Columns.AddDedup("renglonorigen", typeof(int));
			t.Columns.AddDedup("pendiente", typeof(decimal));
			t.Columns.AddDedup("registro", typeof(int));
			t.Columns.AddDedup("totalsindesc", typeof(decimal));
			foreach (DetalleEntregaListaDto r in lista)
			{
				// Numbers are cast to decimal to match the decimal columns, and null strings
				// become empty strings. For example, codarticulo null with cantidad 3 is stored as
				// "" and 3m.
				t.Rows.Add(
					r.codarticulo ?? "",
					r.nombrearticulo ?? "",
					r.codalmacen ?? "",
					r.codimp ?? "",
					(decimal)r.porcdescuento,
					r.codmedida ?? "",
					(decimal)r.cantidad,
					(decimal)r.precio,
					(decimal)r.total,
					r.tipoorigen ?? "",
					r.nroorigen,
					r.renglonorigen,
					(decimal)r.pendiente,
					r.registro,
					(decimal)r.totalsindesc
				);
			}
			// AcceptChanges marks the added rows Unchanged, so the returned table has no pending
			// changes until a caller edits it.
			t.AcceptChanges();
			return t;
		}

		public async Task<DataTable> ObtenerTodosAsync(int codentrega, int codempresa)
		{
			var lista = await ServiceLocator.DetalleEntrega.ObtenerTodos(codentrega, codempresa).ConfigureAwait(false);
			var t = new DataTable();
			t.Columns.AddDedup("codarticulo", typeof(string));
			t.Columns.AddDedup("nombrearticulo", typeof(string));
			t.Columns.AddDedup("codalmacen", typeof(string));
			t.Columns.AddDedup("codimp", typeof(string));
			t.Columns.AddDedup("porcdescuento", typeof(decimal));
			t.Columns.AddDedup("codmedida", typeof(string));
			t.Columns.AddDedup("cantidad", typeof(decimal));
			t.Columns.AddDedup("precio", typeof(decimal));
			t.Columns.AddDedup("total", typeof(decimal));
			t.Columns.AddDedup("tipoorigen", typeof(string));
			t.Columns.AddDedup("nroorigen", typeof(int));
			t.Columns.AddDedup("renglonorigen", typeof(int));
			t.Columns.AddDedup("pendiente", typeof(decimal));
			t.Columns.AddDedup("registro", typeof(int));
			t.Columns.AddDedup("totalsindesc", typeof(decimal));
			foreach (DetalleEntregaListaDto r in lista)
			{
				t.Rows.Add(
					r.codarticulo ?? "",
					r.nombrearticulo ?? "",
					r.codalmacen ?? "",
					r.codimp ?? "",
					(decimal)r.porcdescuento,
					r.codmedida ?? "",
					(decimal)r.cantidad,
					(decimal)r.precio,
					(decimal)r.total,
					r.tipoorigen ?? "",
					r.nroorigen,
					r.renglonorigen,
					(decimal)r.pendiente,
					r.registro,
					(decimal)r.totalsindesc
				);
			}
			// As in the blocking version, rows leave here in the Unchanged state.
			t.AcceptChanges();
			return t;
		}

		/// <summary>
		/// Search variant with its own columns: registro first, then a decimal seleccion, and no
		/// origin columns. The column list and the Rows.Add arguments must stay in step with each
		/// other and with ObtenerTodosParaBuscarAsync.
		/// </summary>
		public DataTable ObtenerTodosParaBuscar(int codentrega, int codempresa)
		{
			var lista = ServiceLocator.DetalleEntrega.ObtenerTodosParaBuscar(codentrega, codempresa).GetAwaiter().GetResult();
			var t = new DataTable();
			t.Columns.AddDedup("registro", typeof(int));
			t.Columns.AddDedup("seleccion", typeof(decimal));
			t.Columns.AddDedup("codarticulo", typeof(string));
			t.Columns.AddDedup("nombrearticulo", typeof(string));
			t.Columns.AddDedup("codalmacen", typeof(string));
			t.Columns.AddDedup("codimp", typeof(string));
			t.Columns.AddDedup("porcdescuento", typeof(decimal));
			t.Columns.AddDedup("codmedida", typeof(string));
			t.Columns.AddDedup("cantidad", typeof(decimal));
			t.Columns.AddDedup("precio", typeof(decimal));
			t.Columns.AddDedup("total", typeof(decimal));
			t.Columns.AddDedup("pendiente", typeof(decimal));
			t.Columns.AddDedup("totalsindesc", typeof(decimal));
			foreach (DetalleEntregaBuscarDto r in lista)
			{
				t.Rows.Add(
					r.registro,
					(decimal)r.seleccion,
					r.codarticulo ?? "",
					r.nombrearticulo ?? "",
					r.codalmacen ?? "",
					r.codimp ?? "",
					(decimal)r.porcdescuento,
					r.codmedida ?? "",
					(decimal)r.cantidad,
					(decimal)r.precio,
					(decimal)r.total,
					(decimal)r.pendiente,
					(decimal)r.totalsindesc
				);
			}
			t.AcceptChanges();
			return t;
		}

		public async Task<DataTable> ObtenerTodosParaBuscarAsync(int codentrega, int codempresa)
		{
			var lista = await ServiceLocator.DetalleEntrega.ObtenerTodosParaBuscar(codentrega, codempresa).ConfigureAwait(false);
			var t = new DataTable();
			t.Columns.AddDedup("registro", typeof(int));
			t.Columns.AddDedup("seleccion", typeof(decimal));
			t.Columns.AddDedup("codarticulo", typeof(string));
			t.Columns.AddDedup("nombrearticulo", typeof(string));
			t.Columns.AddDedup("codalmacen", typeof(string));
			t.Columns.AddDedup("codimp", typeof(string));
			t.Columns.AddDedup("porcdescuento", typeof(decimal));
			t.Columns.AddDedup("codmedida", typeof(string));
			t.Columns.AddDedup("cantidad", typeof(decimal));
			t.Columns.AddDedup("precio", typeof(decimal));
			t.Columns.AddDedup("total", typeof(decimal));
			t.Columns.AddDedup("pendiente", typeof(decimal));
			t.Columns.AddDedup("totalsindesc", typeof(decimal));
			foreach (DetalleEntregaBuscarDto r in lista)
			{
				t.Rows.Add(
					r.registro,
					(decimal)r.seleccion,
					r.codarticulo ?? "",
					r.nombrearticulo ?? "",
					r.codalmacen ?? "",
					r.codimp ?? "",
					(decimal)r.porcdescuento,
					r.codmedida ?? "",
					(decimal)r.cantidad,
					(decimal)r.precio,
					(decimal)r.total,
					(decimal)r.pendiente,
					(decimal)r.totalsindesc
				);
			}
			t.AcceptChanges();
			return t;
		}

		/// <summary>
		/// Sends whatever the properties hold at call time, including keys of 0 after a load that
		/// found no row.
		/// </summary>
		public void Agregar()
			=> ServiceLocator.DetalleEntrega.Agregar(ToDto()).GetAwaiter().GetResult();

		public async Task AgregarAsync()
			=> await ServiceLocator.DetalleEntrega.Agregar(ToDto()).ConfigureAwait(false);

		/// <summary>
		/// Ignores this instance's properties and acts only on the two keys passed in, without
		/// registro.
		/// </summary>
		public void Eliminar(int codentrega, int codempresa)
			=> ServiceLocator.DetalleEntrega.Eliminar(codentrega, codempresa).GetAwaiter().GetResult();

		public async Task EliminarAsync(int codentrega, int codempresa)
			=> await ServiceLocator.DetalleEntrega.Eliminar(codentrega, codempresa).ConfigureAwait(false);

		/// <summary>
		/// Snapshot of the properties at call time. Strings a caller has set to null are sent as
		/// empty strings, matching the defaults used elsewhere in this class.
		/// </summary>
		private DetalleEntregaDto ToDto() => new()
		{
			codarticulo = codarticulo ?? "",
			cantidad = cantidad,
			precio = precio,
			total = total,
			registro = registro,
			codentrega = codentrega,
			codempresa = codempresa,
			codmedida = codmedida ?? "",
			codalmacen = codalmacen ?? "",
			codimp = codimp ?? "",
			porcdescuento = porcdescuento,
			descuento = descuento,
			totalsindesc = totalsindesc,
			tipoorigen = tipoorigen ?? "",
			nroorigen = nroorigen,
			renglonorigen = renglonorigen,
			pendiente = pendiente
		};

		/// <summary>
		/// Amounts and quantities are double here, while the DataTable methods use decimal columns.
		/// </summary>
		public string codarticulo { get; set; }
		public double cantidad { get; set; }
		public double precio { get; set; }
		public double total { get; set; }
		public int registro { get; set; }
		public int codentrega { get; set; }
		public string codmedida { get; set; }
		public string codalmacen { get; set; }
		public string codimp { get; set; }
		public double porcdescuento { get; set; }
		public double descuento { get; set; }
		public double totalsindesc { get; set; }
		public int codempresa { get; set; }
		public string tipoorigen { get; set; }
		public int nroorigen { get; set; }
		public int renglonorigen { get; set; }
		public double pendiente { get; set; }
	}
}
