/*
 * Client-side entity for one detail line of a document identified by numero, tipodoc and
 * codempresa, with every read and write going through ServiceLocator.DetalleDocumcc. A single line
 * is loaded by registro, either with the blocking four-argument constructor or with CreateAsync,
 * and both copy the service's Top1 result into the properties. Agregar sends the current property
 * values through ToDto, so the properties must be filled before it is called. The listing methods
 * reshape the service's rows into a DataTable, and the other methods forward queries and return
 * the service's answer unchanged. Each operation comes in both a blocking form and an awaitable
 * form.
 */
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class DetalleDocumcc
    {
        /// <summary>
        /// Fills this instance from the service's Top1 lookup. When Top1 yields null, nothing is
        /// assigned, so the instance keeps the parameterless constructor's empty strings and zeros,
        /// including registro, numero and codempresa at 0. Comparing those keys with the requested
        /// values is the only way to see whether a line was found.
        /// </summary>
        private async System.Threading.Tasks.Task InitializeFromApiAsync1(int registro, int numero, string tipodoc, int codempresa)
        {
            var dto = await ServiceLocator.DetalleDocumcc.Top1(registro, numero, tipodoc, codempresa).ConfigureAwait(false);
            if (dto is not null)
            {
                this.codarticulo = dto.codarticulo ?? "";
                this.cantidad = dto.cantidad;
                this.precio = dto.precio;
                this.total = dto.total;
                this.porcdescuento = dto.porcdescuento;
                // The key fields come from the arguments, not the DTO, so they repeat the request;
                // they are set only when a line was found.
                this.registro = registro;
                this.codempresa = codempresa;
                this.numero = numero;
                // A null tipodoc argument is stored as an empty string, so this property stays
                // non-null like the other string properties.
                this.tipodoc = tipodoc ?? "";
                this.codmedida = dto.codmedida ?? "";
                this.codalmacen = dto.codalmacen ?? "";
                this.codimp = dto.codimp ?? "";
            }
        }

        /// <summary>
        /// Awaitable counterpart of the four-argument constructor: the parameterless constructor
        /// sets the string defaults first, then InitializeFromApiAsync1 overwrites them if the
        /// service returns a line. From async code, use this rather than the constructor, which
        /// blocks the calling thread on the network call.
        /// </summary>
        public static async System.Threading.Tasks.Task<DetalleDocumcc> CreateAsync(int registro, int numero, string tipodoc, int codempresa)
        {
            var instance = new DetalleDocumcc();
            await instance.InitializeFromApiAsync1(registro, numero, tipodoc, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// These properties match DetalleDocumccDto field for field. ToDto copies every one of them
        /// back, so a new property has to be added there and in both loaders to make the round
        /// trip.
        /// </summary>
        public string codarticulo { get; set; }
        public double cantidad { get; set; }
        public double precio { get; set; }
        public double total { get; set; }
        public int registro { get; set; }
        public int numero { get; set; }
        public string codmedida { get; set; }
        public string tipodoc { get; set; }
        public string codalmacen { get; set; }
        public string codimp { get; set; }
        public double porcdescuento { get; set; }
        public int codempresa { get; set; }

        /// <summary>
        /// Starts every string property as empty so a fresh instance holds no null strings; the
        /// numeric properties stay 0.
        /// </summary>
        public DetalleDocumcc()
        {
            codarticulo = "";
            codmedida = "";
            tipodoc = "";
            codalmacen = "";
            codimp = "";
        }

        /// <summary>
        /// Blocking loader: it chains to the parameterless constructor for the defaults, then waits
        /// on Top1 with GetAwaiter().GetResult(). That call rethrows the service's exception
        /// directly, not wrapped in an AggregateException.
        /// </summary>
        public DetalleDocumcc(int registro, int numero, string tipodoc, int codempresa)
            : this()
        {
            var dto = ServiceLocator.DetalleDocumcc.Top1(registro, numero, tipodoc, codempresa).GetAwaiter().GetResult();
            if (dto is not null)
            {
                this.codarticulo = dto.codarticulo ?? "";
                this.cantidad = dto.cantidad;
                this.precio = dto.precio;
                this.total = dto.total;
                this.porcdescuento = dto.porcdescuento;
                this.registro = registro;
                this.codempresa = codempresa;
                this.numero = numero;
                this.tipodoc = tipodoc ?? "";
                this.codmedida = dto.codmedida ?? "";
                this.codalmacen = dto.codalmacen ?? "";
                this.codimp = dto.codimp ?? "";
            }
        }

        /// <summary>
        /// Builds a DataTable of every detail line of the document from the service's ObtenerTodos
        /// list. The columns are created in the same order as the positional values passed to
        /// Rows.Add, so reordering one without the other puts values under the wrong column.
        /// </summary>
        public DataTable ObtenerTodos(int numero, string tipodoc, int codempresa)
        {
            var list = ServiceLocator.DetalleDocumcc.ObtenerTodos(numero, tipodoc, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("nombrearticulo", typeof(string));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("codimp", typeof(string));
            // The numeric columns are decimal while the list values are double, so each value is
            // cast as the row is added.
            dt.Columns.AddDedup("porcdescuento", typeof(decimal));
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("cantidad", typeof(decimal));
            dt.Columns.AddDedup("precio", typeof(decimal));
            dt.Columns.AddDedup("total", typeof(decimal));
            foreach (var item in list)
            {
                // These are explicit double-to-decimal casts: 12.5 becomes 12.5m, but NaN,
                // infinity or a magnitude beyond decimal's range throws OverflowException and
                // aborts the whole table. The nombrearticulo value comes only from the list DTO
                // and has no property on this entity.
                dt.Rows.Add(
                    item.codarticulo ?? "",
                    item.nombrearticulo ?? "",
                    item.codalmacen ?? "",
                    item.codimp ?? "",
                    (decimal)item.porcdescuento,
                    item.codmedida ?? "",
                    (decimal)item.cantidad,
                    (decimal)item.precio,
                    (decimal)item.total);
            }
            // AcceptChanges marks every added row as Unchanged, so a caller's later GetChanges or
            // RowState checks report only the edits made after loading.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>Verdadero si el registro está en la [tabla]</summary>
        public bool ExisteReg(int registro, string numero, string tipodoc, int codempresa)
        {
            // numero is a string here, while the loaders and ObtenerTodos take it as an int, so
            // callers holding an int must convert it first.
            return ServiceLocator.DetalleDocumcc.ExisteReg(registro, numero, tipodoc, codempresa).GetAwaiter().GetResult();
        }

        /// <summary> Indica si el documento tiene al menos un detalle (para validaciones antes de guardar). </summary>
        public bool TieneDetalles(string numero, string tipodoc, int codempresa)
        {
            return ServiceLocator.DetalleDocumcc.TieneDetalles(numero, tipodoc, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>Total Exento</summary>
        public double totalexento(string numero, string tipodoc, int codempresa)
        {
            return ServiceLocator.DetalleDocumcc.TotalExento(numero, tipodoc, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>Total Imponible</summary>
        public double totalimponible(string numero, string tipodoc, int codempresa)
        {
            return ServiceLocator.DetalleDocumcc.TotalImponible(numero, tipodoc, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>total Impuesto</summary>
        public double totalimpuesto(string numero, string tipodoc, System.DateTime fecha, int codempresa)
        {
            // fecha goes to the service together with the document keys; among the totals, only
            // the tax total depends on a date.
            return ServiceLocator.DetalleDocumcc.TotalImpuesto(numero, tipodoc, fecha, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>Subtotal</summary>
        public double subtotal(string numero, string tipodoc, int codempresa)
        {
            return ServiceLocator.DetalleDocumcc.Subtotal(numero, tipodoc, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Sends the current property values as a new line; ToDto first turns any null string
        /// property into an empty string.
        /// </summary>
        public void Agregar()
        {
            ServiceLocator.DetalleDocumcc.Agregar(ToDto()).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Only numero, tipodoc and codempresa are sent, with no registro; this instance's own
        /// properties are not used at all.
        /// </summary>
        public void Eliminar(int numero, string tipodoc, int codempresa)
        {
            ServiceLocator.DetalleDocumcc.Eliminar(numero, tipodoc, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Copies every property into a new DTO and replaces null strings with empty ones; both
        /// Agregar forms send its result.
        /// </summary>
        private Entidades.Contracts.Dtos.DetalleDocumccDto ToDto()
        {
            return new Entidades.Contracts.Dtos.DetalleDocumccDto
            {
                codarticulo = this.codarticulo ?? "",
                cantidad = this.cantidad,
                precio = this.precio,
                total = this.total,
                registro = this.registro,
                numero = this.numero,
                codempresa = this.codempresa,
                codmedida = this.codmedida ?? "",
                tipodoc = this.tipodoc ?? "",
                codalmacen = this.codalmacen ?? "",
                codimp = this.codimp ?? "",
                porcdescuento = this.porcdescuento
            };
        }

        /// <summary>
        /// Awaitable form of ObtenerTodos with the same column layout and row mapping. The two must
        /// be kept identical, or the blocking and async tables will differ.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int numero, string tipodoc, int codempresa)
        {
            var list = await ServiceLocator.DetalleDocumcc.ObtenerTodos(numero, tipodoc, codempresa).ConfigureAwait(false);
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
            foreach (var item in list)
            {
                dt.Rows.Add(
                    item.codarticulo ?? "",
                    item.nombrearticulo ?? "",
                    item.codalmacen ?? "",
                    item.codimp ?? "",
                    (decimal)item.porcdescuento,
                    item.codmedida ?? "",
                    (decimal)item.cantidad,
                    (decimal)item.precio,
                    (decimal)item.total);
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Returns the service's answer as is. ConfigureAwait(false) lets the continuation run
        /// without the captured context, as in every async member here.
        /// </summary>
        public async Task<bool> ExisteRegAsync(int registro, string numero, string tipodoc, int codempresa)
        {
            return await ServiceLocator.DetalleDocumcc.ExisteReg(registro, numero, tipodoc, codempresa).ConfigureAwait(false);
        }

        public async Task<bool> TieneDetallesAsync(string numero, string tipodoc, int codempresa)
        {
            return await ServiceLocator.DetalleDocumcc.TieneDetalles(numero, tipodoc, codempresa).ConfigureAwait(false);
        }

        public async Task<double> totalexentoAsync(string numero, string tipodoc, int codempresa)
        {
            return await ServiceLocator.DetalleDocumcc.TotalExento(numero, tipodoc, codempresa).ConfigureAwait(false);
        }

        public async Task<double> totalimponibleAsync(string numero, string tipodoc, int codempresa)
        {
            return await ServiceLocator.DetalleDocumcc.TotalImponible(numero, tipodoc, codempresa).ConfigureAwait(false);
        }

        public async Task<double> totalimpuestoAsync(string numero, string tipodoc, System.DateTime fecha, int codempresa)
        {
            return await ServiceLocator.DetalleDocumcc.TotalImpuesto(numero, tipodoc, fecha, codempresa).ConfigureAwait(false);
        }

        public async Task<double> subtotalAsync(string numero, string tipodoc, int codempresa)
        {
            return await ServiceLocator.DetalleDocumcc.Subtotal(numero, tipodoc, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// ToDto runs before the call is awaited, so the properties are captured at that moment and
        /// changes made during the await are not sent.
        /// </summary>
        public async Task AgregarAsync()
        {
            await ServiceLocator.DetalleDocumcc.Agregar(ToDto()).ConfigureAwait(false);
        }

        public async Task EliminarAsync(int numero, string tipodoc, int codempresa)
        {
            await ServiceLocator.DetalleDocumcc.Eliminar(numero, tipodoc, codempresa).ConfigureAwait(false);
        }
    }
}
