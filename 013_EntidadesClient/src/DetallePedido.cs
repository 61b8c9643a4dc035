/*
 * Wraps one order-line record for callers that want either blocking or async access, forwarding
 * every read and write to the service exposed as ServiceLocator.DetallePedido. Loading goes
 * through Top1, via the blocking constructor or the CreateAsync factory, and copies the returned
 * DTO into the public properties. Saving packs the properties back into a DTO through ToDto. List
 * queries are reshaped into DataTables with fixed column sets. Each synchronous method blocks on
 * the same service call that its async twin awaits.
 */
using Entidades.Contracts.Dtos;
using System.Data;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// Holds one line of an order, keyed by registro, codpedido and codempresa; the numeric fields
    /// are doubles here but are exposed as decimal columns in the DataTables below.
    /// </summary>
    public class DetallePedido
    {
        // Properties
        public string codarticulo { get; set; }
        public double cantidad { get; set; }
        public double precio { get; set; }
        public double total { get; set; }
        public int registro { get; set; }
        public int codpedido { get; set; }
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

        /// <summary>
        /// Starts every string property as "" rather than null, so a record that is never loaded
        /// still gives ToDto and callers non-null text.
        /// </summary>
        public DetallePedido()
        {
            codarticulo = "";
            codmedida = "";
            codalmacen = "";
            codimp = "";
            tipoorigen = "";
        }

        /// <summary>
        /// Blocks the calling thread until Top1 completes; use CreateAsync on threads that must not
        /// block.
        /// </summary>
        public DetallePedido(int registro, int codpedido, int codempresa) : this()
        {
            var dto = ServiceLocator.DetallePedido.Top1(registro, codpedido, codempresa).GetAwaiter().GetResult();
            // When Top1 finds no row, every property keeps its value from the parameterless
            // constructor, so the key fields stay 0 rather than taking the arguments.
            if (dto is not null)
            {
                this.codarticulo = dto.codarticulo ?? "";
                this.cantidad = dto.cantidad;
                this.precio = dto.precio;
                this.total = dto.total;
                this.porcdescuento = dto.porcdescuento;
                this.descuento = dto.descuento;
                this.totalsindesc = dto.totalsindesc;
                // The key fields come from the arguments, not from the DTO, so the instance
                // carries the key it was asked for.
                this.registro = registro;
                this.codempresa = codempresa;
                this.codpedido = codpedido;
                this.codmedida = dto.codmedida ?? "";
                this.codalmacen = dto.codalmacen ?? "";
                this.codimp = dto.codimp ?? "";
                this.tipoorigen = dto.tipoorigen ?? "";
                this.nroorigen = dto.nroorigen;
                this.renglonorigen = dto.renglonorigen;
                this.pendiente = dto.pendiente;
            }
        }

        /// <summary>
        /// Blocking counterpart of CantRegAsync; the first argument is passed to the service as its
        /// order code.
        /// </summary>
        public int CantReg(int codfactura, int codempresa)
            => ServiceLocator.DetallePedido.CantReg(codfactura, codempresa).GetAwaiter().GetResult();

        public async Task<int> CantRegAsync(int codfactura, int codempresa)
            => await ServiceLocator.DetallePedido.CantReg(codfactura, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Awaits the line list, then builds a DataTable with 15 columns; string fields that arrive
        /// null become "".
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codpedido, int codempresa)
        {
            var rows = await ServiceLocator.DetallePedido.ObtenerTodos(codpedido, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("nombrearticulo", typeof(string));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("codimp", typeof(string));
            // Amounts are stored as decimal columns, so each double is cast on the way in; a NaN
            // or out-of-range double makes that cast throw OverflowException and aborts the whole
            // table.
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
            // Rows.Add fills columns by position, so the values must stay in exactly the order the
            // columns were added above; reordering either list silently puts data in the wrong
            // column.
            foreach (var i in rows)
                dt.Rows.Add(i.codarticulo ?? "", i.nombrearticulo ?? "", i.codalmacen ?? "", i.codimp ?? "", (decimal)i.porcdescuento, i.codmedida ?? "", (decimal)i.cantidad, (decimal)i.precio, (decimal)i.total, i.tipoorigen ?? "", i.nroorigen, i.renglonorigen, (decimal)i.pendiente, i.registro, (decimal)i.totalsindesc);
            // Marks the freshly added rows as unchanged, so later GetChanges or RowState checks
            // report only edits made after loading.
            dt.AcceptChanges();
            return dt;
        }

        public DataTable ObtenerTodos(int codpedido, int codempresa)
            => ObtenerTodosAsync(codpedido, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Builds the search view: registro comes first and a decimal seleccion column follows. It
        /// has no origin columns, unlike ObtenerTodosAsync.
        /// </summary>
        public async Task<DataTable> ObtenerTodosParaBuscarAsync(int codpedido, int codempresa)
        {
            var rows = await ServiceLocator.DetallePedido.ObtenerTodosParaBuscar(codpedido, codempresa).ConfigureAwait(false);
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
            dt.Columns.AddDedup("totalsindesc", typeof(decimal));
            foreach (var i in rows)
                dt.Rows.Add(i.registro, (decimal)i.seleccion, i.codarticulo ?? "", i.nombrearticulo ?? "", i.codalmacen ?? "", i.codimp ?? "", (decimal)i.porcdescuento, i.codmedida ?? "", (decimal)i.cantidad, (decimal)i.precio, (decimal)i.total, (decimal)i.pendiente, (decimal)i.totalsindesc);
            dt.AcceptChanges();
            return dt;
        }

        public DataTable ObtenerTodosParaBuscar(int codpedido, int codempresa)
            => ObtenerTodosParaBuscarAsync(codpedido, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Unlike the other methods, this takes the order code as a string, which the HTTP client
        /// escapes into the query.
        /// </summary>
        public bool ExisteReg(int registro, string codpedido, int codempresa)
            => ServiceLocator.DetallePedido.ExisteReg(registro, codpedido, codempresa).GetAwaiter().GetResult();

        public async Task<bool> ExisteRegAsync(int registro, string codpedido, int codempresa)
            => await ServiceLocator.DetallePedido.ExisteReg(registro, codpedido, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Sends the current property values as a new line; blocking counterpart of AgregarAsync.
        /// </summary>
        public void Agregar()
            => ServiceLocator.DetallePedido.Agregar(ToDto()).GetAwaiter().GetResult();

        public async Task AgregarAsync()
            => await ServiceLocator.DetallePedido.Agregar(ToDto()).ConfigureAwait(false);

        /// <summary>
        /// Sends the current property values as an update, identified by the key fields in the DTO.
        /// </summary>
        public void Modificar()
            => ServiceLocator.DetallePedido.Modificar(ToDto()).GetAwaiter().GetResult();

        public async Task ModificarAsync()
            => await ServiceLocator.DetallePedido.Modificar(ToDto()).ConfigureAwait(false);

        /// <summary>
        /// Deletes by the given order and company only; the instance's own properties, including
        /// registro, play no part.
        /// </summary>
        public void Eliminar(int codpedido, int codempresa)
            => ServiceLocator.DetallePedido.Eliminar(codpedido, codempresa).GetAwaiter().GetResult();

        public async Task EliminarAsync(int codpedido, int codempresa)
            => await ServiceLocator.DetallePedido.Eliminar(codpedido, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Copies every property into a DTO, turning null strings back into "" because the public
        /// setters allow null after construction.
        /// </summary>
        private DetallePedidoDto ToDto() => new()
        {
            codarticulo = codarticulo ?? "", cantidad = cantidad, precio = precio, total = total, registro = registro, codpedido = codpedido, codempresa = codempresa, codmedida = codmedida ?? "", codalmacen = codalmacen ?? "", codimp = codimp ?? "",
            porcdescuento = porcdescuento, descuento = descuento, totalsindesc = totalsindesc,
            tipoorigen = tipoorigen ?? "", nroorigen = nroorigen, renglonorigen = renglonorigen, pendiente = pendiente
        };

        // Async factory
        public static async Task<DetallePedido> CreateAsync(int registro, int codpedido, int codempresa)
        {
            // Non-blocking alternative to the loading constructor: it starts from the empty
            // defaults and then awaits the same Top1 lookup.
            var instance = new DetallePedido();
            await instance.InitializeFromApiAsync(registro, codpedido, codempresa).ConfigureAwait(false);
            return instance;
        }

        private async Task InitializeFromApiAsync(int registro, int codpedido, int codempresa)
        {
            var dto = await ServiceLocator.DetallePedido.Top1(registro, codpedido, codempresa).ConfigureAwait(false);
            // Same mapping and same not-found behaviour as the loading constructor; a field added
            // to one must be added to the other.
            if (dto is not null)
            {
                this.codarticulo = dto.codarticulo ?? "";
                this.cantidad = dto.cantidad;
                this.precio = dto.precio;
                this.total = dto.total;
                this.porcdescuento = dto.porcdescuento;
                this.descuento = dto.descuento;
                this.totalsindesc = dto.totalsindesc;
                this.registro = registro;
                this.codempresa = codempresa;
                this.codpedido = codpedido;
                this.codmedida = dto.codmedida ?? "";
                this.codalmacen = dto.codalmacen ?? "";
                this.codimp = dto.codimp ?? "";
                this.tipoorigen = dto.tipoorigen ?? "";
                this.nroorigen = dto.nroorigen;
                this.renglonorigen = dto.renglonorigen;
                this.pendiente = dto.pendiente;
            }
        }
    }
}
