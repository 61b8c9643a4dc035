/*
 * Wraps one DetalleDevolucionFactura record as a mutable object and offers each service call
 * twice: an async form that awaits the service held in ServiceLocator.DetalleDevolucionFactura,
 * and a blocking form that waits on the same call with GetAwaiter().GetResult(). Reads work in one
 * of two ways. They either load a single line into the properties through InitializeFromApiAsync1,
 * or they copy a list of DTOs into a new DataTable with fixed column names and types. Writes go
 * the other way: AgregarAsync, ModificarAsync and their blocking twins send the current property
 * values through ToDto, so the properties must be filled before those calls.
 */
using Entidades.Contracts.Dtos;
using System;
using System.Data;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class DetalleDevolucionFactura
    {
        public async Task<int> CantRegAsync(int coddevolucionfactura, int codempresa) =>
            await ServiceLocator.DetalleDevolucionFactura.CantReg(coddevolucionfactura, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Fetches the list from the service and copies it into a new DataTable, one row per item
        /// in the order returned. An empty list gives a table with all 17 columns and no rows.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int coddevolucionfactura, int codempresa)
        {
            var items = await ServiceLocator.DetalleDevolucionFactura.ObtenerTodos(coddevolucionfactura, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            // Column order here is the positional order the Rows.Add call below relies on. Adding,
            // removing or reordering a column without changing that call shifts every later value
            // into the wrong column or fails the type conversion.
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("nombrearticulo", typeof(string));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("codimp", typeof(string));
            dt.Columns.AddDedup("porcdescuento", typeof(decimal));
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("cantidad", typeof(decimal));
            dt.Columns.AddDedup("precio", typeof(decimal));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("tipoorigen", typeof(string));
            dt.Columns.AddDedup("nroorigen", typeof(int));
            dt.Columns.AddDedup("renglonorigen", typeof(int));
            dt.Columns.AddDedup("pendiente", typeof(decimal));
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("totalsindesc", typeof(decimal));
            dt.Columns.AddDedup("aux", typeof(string));
            dt.Columns.AddDedup("aux2", typeof(string));
            foreach (var i in items)
            {
                // Null strings become "" so the string columns never hold DBNull, and the numeric
                // fields are cast to decimal to match their column types; for example, a precio of
                // 12.5 lands in the precio column as 12.5m. nombrearticulo comes only from the
                // list DTO and has no matching property on this class.
                dt.Rows.Add(i.codarticulo ?? "", i.nombrearticulo ?? "", i.codalmacen ?? "", i.codimp ?? "", (decimal)i.porcdescuento, i.codmedida ?? "", (decimal)i.cantidad, (decimal)i.precio, (decimal)i.total, i.tipoorigen ?? "", i.nroorigen, i.renglonorigen, (decimal)i.pendiente, i.registro, (decimal)i.totalsindesc, i.aux ?? "", i.aux2 ?? "");
            }
            // Marks every added row as Unchanged, so RowState and GetChanges later report only the
            // edits the caller makes after loading.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Follows the same pattern as ObtenerTodosAsync but uses the search DTO. registro comes
        /// first and a decimal seleccion column is added, while tipoorigen, nroorigen,
        /// renglonorigen and totalsindesc are left out.
        /// </summary>
        public async Task<DataTable> ObtenerTodosParaBuscarAsync(int coddevolucionfactura, int codempresa)
        {
            var items = await ServiceLocator.DetalleDevolucionFactura.ObtenerTodosParaBuscar(coddevolucionfactura, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("seleccion", typeof(decimal));
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("nombrearticulo", typeof(string));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("codimp", typeof(string));
            dt.Columns.AddDedup("porcdescuento", typeof(decimal));
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("cantidad", typeof(decimal));
            dt.Columns.AddDedup("precio", typeof(decimal));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("pendiente", typeof(decimal));
            dt.Columns.AddDedup("aux", typeof(string));
            dt.Columns.AddDedup("aux2", typeof(string));
            foreach (var i in items)
            {
                // Values fill the 14 columns above by position, and seleccion is converted to
                // decimal like the amounts.
                dt.Rows.Add(i.registro, (decimal)i.seleccion, i.codarticulo ?? "", i.nombrearticulo ?? "", i.codalmacen ?? "", i.codimp ?? "", (decimal)i.porcdescuento, i.codmedida ?? "", (decimal)i.cantidad, (decimal)i.precio, (decimal)i.total, (decimal)i.pendiente, i.aux ?? "", i.aux2 ?? "");
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Unlike the other methods, this one takes the devolucion code as a string and hands it to
        /// the service unchanged.
        /// </summary>
        public async Task<bool> ExisteRegAsync(int registro, string coddevolucionfactura, int codempresa) =>
            await ServiceLocator.DetalleDevolucionFactura.ExisteReg(registro, coddevolucionfactura, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Sends the DTO that ToDto builds before the await, so property changes made after the
        /// call starts are not included.
        /// </summary>
        public async Task AgregarAsync() =>
            await ServiceLocator.DetalleDevolucionFactura.Agregar(ToDto()).ConfigureAwait(false);

        public async Task ModificarAsync() =>
            await ServiceLocator.DetalleDevolucionFactura.Modificar(ToDto()).ConfigureAwait(false);

        /// <summary>
        /// Takes no registro, so the request names only the devolucion and the company, not a
        /// single line.
        /// </summary>
        public async Task EliminarAsync(int coddevolucionfactura, int codempresa) =>
            await ServiceLocator.DetalleDevolucionFactura.Eliminar(coddevolucionfactura, codempresa).ConfigureAwait(false);

        /// <summary>
        /// The properties are plain and settable with no validation. A string property may be set
        /// to null, which ToDto turns back into "".
        /// </summary>
        public string codarticulo { get; set; }
        public double cantidad { get; set; }
        public double precio { get; set; }
        public double total { get; set; }
        public int registro { get; set; }
        public int coddevolucionfactura { get; set; }
        public string codmedida { get; set; }
        public string codalmacen { get; set; }
        public string codimp { get; set; }
        public double porcdescuento { get; set; }
        /// <summary>
        /// descuento is loaded and sent in the DTO, but neither DataTable has a column for it.
        /// </summary>
        public double descuento { get; set; }
        public double totalsindesc { get; set; }
        public int codempresa { get; set; }
        public string tipoorigen { get; set; }
        public int nroorigen { get; set; }
        public int renglonorigen { get; set; }
        public double pendiente { get; set; }
        public string aux { get; set; }
        public string aux2 { get; set; }

        /// <summary>
        /// Starts every string at "", so an object that is never loaded, or whose lookup finds
        /// nothing, still holds no null strings; numbers start at 0.
        /// </summary>
        public DetalleDevolucionFactura()
        {
            codarticulo = "";
            codmedida = "";
            codalmacen = "";
            codimp = "";
            tipoorigen = "";
            aux = "";
            aux2 = "";
        }

        /// <summary>
        /// Blocks the calling thread until the lookup finishes. The awaits inside use
        /// ConfigureAwait(false), so their continuations do not need the caller's synchronization
        /// context. CreateAsync gives the same result where the caller can await.
        /// </summary>
        public DetalleDevolucionFactura(int registro, int coddevolucionfactura, int codempresa) : this()
        {
            InitializeFromApiAsync1(registro, coddevolucionfactura, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Loads one line by its three keys. When the service returns null, nothing is assigned, so
        /// even the keys stay 0 instead of taking the arguments; for a nonzero request, registro
        /// still being 0 signals a miss.
        /// </summary>
        private async Task InitializeFromApiAsync1(int registro, int coddevolucionfactura, int codempresa)
        {
            var item = await ServiceLocator.DetalleDevolucionFactura.Top1(registro, coddevolucionfactura, codempresa).ConfigureAwait(false);
            if (item != null)
            {
                codarticulo = item.codarticulo ?? "";
                cantidad = item.cantidad;
                precio = item.precio;
                total = item.total;
                porcdescuento = item.porcdescuento;
                descuento = item.descuento;
                totalsindesc = item.totalsindesc;
                // The keys are taken from the arguments, not from the returned item.
                this.registro = registro;
                this.codempresa = codempresa;
                this.coddevolucionfactura = coddevolucionfactura;
                codmedida = item.codmedida ?? "";
                codalmacen = item.codalmacen ?? "";
                codimp = item.codimp ?? "";
                tipoorigen = item.tipoorigen ?? "";
                nroorigen = item.nroorigen;
                renglonorigen = item.renglonorigen;
                pendiente = item.pendiente;
                aux = item.aux ?? "";
                aux2 = item.aux2 ?? "";
            }
        }

        /// <summary>
        /// Async counterpart of the three-key constructor, with the same defaults, the same load
        /// and the same result when no line is found.
        /// </summary>
        public static async Task<DetalleDevolucionFactura> CreateAsync(int registro, int coddevolucionfactura, int codempresa)
        {
            var instance = new DetalleDevolucionFactura();
            await instance.InitializeFromApiAsync1(registro, coddevolucionfactura, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Blocking twin of CantRegAsync. Like the other non-async methods below, it waits with
        /// GetAwaiter().GetResult(), which rethrows the service's exception directly instead of
        /// wrapping it in an AggregateException.
        /// </summary>
        public int CantReg(int coddevolucionfactura, int codempresa) =>
            ServiceLocator.DetalleDevolucionFactura.CantReg(coddevolucionfactura, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Repeats ObtenerTodosAsync column for column, so a change to one table layout must also
        /// be made here.
        /// </summary>
        public DataTable ObtenerTodos(int coddevolucionfactura, int codempresa)
        {
            var items = ServiceLocator.DetalleDevolucionFactura.ObtenerTodos(coddevolucionfactura, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("nombrearticulo", typeof(string));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("codimp", typeof(string));
            dt.Columns.AddDedup("porcdescuento", typeof(decimal));
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("cantidad", typeof(decimal));
            dt.Columns.AddDedup("precio", typeof(decimal));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("tipoorigen", typeof(string));
            dt.Columns.AddDedup("nroorigen", typeof(int));
            dt.Columns.AddDedup("renglonorigen", typeof(int));
            dt.Columns.AddDedup("pendiente", typeof(decimal));
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("totalsindesc", typeof(decimal));
            dt.Columns.AddDedup("aux", typeof(string));
            dt.Columns.AddDedup("aux2", typeof(string));
            foreach (var i in items)
            {
                dt.Rows.Add(i.codarticulo ?? "", i.nombrearticulo ?? "", i.codalmacen ?? "", i.codimp ?? "", (decimal)i.porcdescuento, i.codmedida ?? "", (decimal)i.cantidad, (decimal)i.precio, (decimal)i.total, i.tipoorigen ?? "", i.nroorigen, i.renglonorigen, (decimal)i.pendiente, i.registro, (decimal)i.totalsindesc, i.aux ?? "", i.aux2 ?? "");
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Repeats ObtenerTodosParaBuscarAsync; keep both column lists and both Rows.Add calls in
        /// step.
        /// </summary>
        public DataTable ObtenerTodosParaBuscar(int coddevolucionfactura, int codempresa)
        {
            var items = ServiceLocator.DetalleDevolucionFactura.ObtenerTodosParaBuscar(coddevolucionfactura, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("seleccion", typeof(decimal));
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("nombrearticulo", typeof(string));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("codimp", typeof(string));
            dt.Columns.AddDedup("porcdescuento", typeof(decimal));
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("cantidad", typeof(decimal));
            dt.Columns.AddDedup("precio", typeof(decimal));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("pendiente", typeof(decimal));
            dt.Columns.AddDedup("aux", typeof(string));
            dt.Columns.AddDedup("aux2", typeof(string));
            foreach (var i in items)
            {
                dt.Rows.Add(i.registro, (decimal)i.seleccion, i.codarticulo ?? "", i.nombrearticulo ?? "", i.codalmacen ?? "", i.codimp ?? "", (decimal)i.porcdescuento, i.codmedida ?? "", (decimal)i.cantidad, (decimal)i.precio, (decimal)i.total, (decimal)i.pendiente, i.aux ?? "", i.aux2 ?? "");
            }
            dt.AcceptChanges();
            return dt;
        }

        public bool ExisteReg(int registro, string coddevolucionfactura, int codempresa) =>
            ServiceLocator.DetalleDevolucionFactura.ExisteReg(registro, coddevolucionfactura, codempresa).GetAwaiter().GetResult();

        public void Agregar() => ServiceLocator.DetalleDevolucionFactura.Agregar(ToDto()).GetAwaiter().GetResult();

        public void Modificar() => ServiceLocator.DetalleDevolucionFactura.Modificar(ToDto()).GetAwaiter().GetResult();

        public void Eliminar(int coddevolucionfactura, int codempresa) =>
            ServiceLocator.DetalleDevolucionFactura.Eliminar(coddevolucionfactura, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Copies every property into the transfer DTO and replaces null strings with "", because
        /// the public setters allow nulls after construction.
        /// </summary>
        private DetalleDevolucionFacturaDto ToDto() => new DetalleDevolucionFacturaDto
        {
            codarticulo = codarticulo ?? "",
            cantidad = cantidad,
            precio = precio,
            total = total,
            registro = registro,
            coddevolucionfactura = coddevolucionfactura,
            codempresa = codempresa,
            codalmacen = codalmacen ?? "",
            codmedida = codmedida ?? "",
            codimp = codimp ?? "",
            porcdescuento = porcdescuento,
            descuento = descuento,
            totalsindesc = totalsindesc,
            tipoorigen = tipoorigen ?? "",
            nroorigen = nroorigen,
            renglonorigen = renglonorigen,
            pendiente = pendiente,
            aux = aux ?? "",
            aux2 = aux2 ?? ""
        };
    }
}
