/*
 * Client-side entity for one line of a reception's detail: its public properties hold the line's
 * values and its key (registro, codrecepcion, codempresa). Every operation goes through
 * ServiceLocator.DetalleRecepcion. The two list queries reshape the returned DTO lists into
 * DataTables with fixed column orders, the writes copy the current properties into a
 * DetalleRecepcionDto through ToDto, and loading fills the properties from Top1. Each operation
 * exists twice: an awaitable version, and a synchronous wrapper that blocks the calling thread on
 * the same service call until it finishes. Loading by key goes through CreateAsync or the
 * three-argument constructor, and Agregar and Modificar expect the properties to be set
 * beforehand.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Entidades.Client;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Keeps no reference to the service; every member looks up ServiceLocator.DetalleRecepcion at
    /// the moment it is called.
    /// </summary>
    public class DetalleRecepcion
    {
        /// <summary>
        /// Returns the service's count for the reception and company passed in, and neither reads
        /// nor changes any property of this instance.
        /// </summary>
        public async Task<int> CantRegAsync(int codrecepcion, int codempresa)
            => await ServiceLocator.DetalleRecepcion.CantReg(codrecepcion, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Turns the service's list into a 14-column DataTable. The column order declared here must
        /// match the order of the values in Rows.Add below, because DataRowCollection.Add assigns
        /// its values by position.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codrecepcion, int codempresa)
        {
            var list = await ServiceLocator.DetalleRecepcion
                .ObtenerTodos(codrecepcion, codempresa).ConfigureAwait(false);

            var dt = new DataTable();
            // Column types decide what each cell holds: the decimal columns receive the
            // decimal-cast values, and the int columns take nroorigen, renglonorigen and registro
            // unchanged.
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("nombrearticulo", typeof(string));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("codimp", typeof(string));
            dt.Columns.AddDedup("porcdescuento", typeof(decimal));
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("cantidad", typeof(decimal));
            dt.Columns.AddDedup("costo", typeof(decimal));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("tipoorigen", typeof(string));
            dt.Columns.AddDedup("nroorigen", typeof(int));
            dt.Columns.AddDedup("renglonorigen", typeof(int));
            dt.Columns.AddDedup("pendiente", typeof(decimal));
            dt.Columns.AddDedup("registro", typeof(int));

            // Null strings are replaced with "" so string cells never hold DBNull, and each
            // numeric value is cast to decimal to match its column. An empty list leaves a table
            // with all 14 columns and no rows.
            foreach (var e in list)
                dt.Rows.Add(
                    e.codarticulo ?? "",
                    e.nombrearticulo ?? "",
                    e.codalmacen ?? "",
                    e.codimp ?? "",
                    (decimal)e.porcdescuento,
                    e.codmedida ?? "",
                    (decimal)e.cantidad,
                    (decimal)e.costo,
                    (decimal)e.total,
                    e.tipoorigen ?? "",
                    e.nroorigen,
                    e.renglonorigen,
                    (decimal)e.pendiente,
                    e.registro
                );

            // AcceptChanges marks every loaded row Unchanged, so RowState and GetChanges on the
            // returned table only reflect edits made after loading.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Same pattern as ObtenerTodosAsync but for the search list: registro and seleccion come
        /// first, and tipoorigen, nroorigen and renglonorigen are absent, which gives 12 columns in
        /// the order Rows.Add fills them.
        /// </summary>
        public async Task<DataTable> ObtenerTodosParaBuscarAsync(int codrecepcion, int codempresa)
        {
            var list = await ServiceLocator.DetalleRecepcion
                .ObtenerTodosParaBuscar(codrecepcion, codempresa).ConfigureAwait(false);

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
            dt.Columns.AddDedup("costo", typeof(decimal));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("pendiente", typeof(decimal));

            // Values follow the column list above one for one; seleccion is cast to decimal like
            // the other numeric fields.
            foreach (var e in list)
                dt.Rows.Add(
                    e.registro,
                    (decimal)e.seleccion,
                    e.codarticulo ?? "",
                    e.nombrearticulo ?? "",
                    e.codalmacen ?? "",
                    e.codimp ?? "",
                    (decimal)e.porcdescuento,
                    e.codmedida ?? "",
                    (decimal)e.cantidad,
                    (decimal)e.costo,
                    (decimal)e.total,
                    (decimal)e.pendiente
                );

            // As in ObtenerTodosAsync, rows start out Unchanged so later edits can be told apart.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Unlike the other members, this one takes codrecepcion as a string and hands it unchanged
        /// to the service.
        /// </summary>
        public async Task<bool> ExisteRegAsync(int registro, string codrecepcion, int codempresa)
            => await ServiceLocator.DetalleRecepcion.ExisteReg(registro, codrecepcion, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Appends the current values as a new detail line.
        /// </summary>
        public async Task AgregarAsync()
            => await ServiceLocator.DetalleRecepcion.Agregar(ToDto()).ConfigureAwait(false);

        /// <summary>
        /// Updates the detail line with the current values.
        /// </summary>
        public async Task ModificarAsync()
            => await ServiceLocator.DetalleRecepcion.Modificar(ToDto()).ConfigureAwait(false);

        /// <summary>Deletes the detail lines of the given reception.</summary>
        public async Task EliminarAsync(int codrecepcion, int codempresa)
            => await ServiceLocator.DetalleRecepcion.Eliminar(codrecepcion, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Asynchronous factory that loads an existing detail line from the API.
        /// </summary>
        public static async System.Threading.Tasks.Task<DetalleRecepcion> CreateAsync(int registro, int codrecepcion, int codempresa)
        {
            // Constructors cannot await, so the instance is first built with the parameterless
            // constructor, which sets every string property to "", and is then filled
            // asynchronously.
            var instance = new DetalleRecepcion();

            // When Top1 finds nothing, the instance comes back with its defaults, including
            // registro, codrecepcion and codempresa at 0 rather than the requested key.
            await instance.InitializeFromApiAsync1(registro, codrecepcion, codempresa).ConfigureAwait(false);

            return instance;
        }

        /// <summary>
        /// Copies the fetched DTO into the properties only when Top1 returns a row.
        /// </summary>
        private async Task InitializeFromApiAsync1(int registro, int codrecepcion, int codempresa)
        {
            var dto = await ServiceLocator.DetalleRecepcion.Top1(registro, codrecepcion, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                // Null strings from the DTO become "", keeping the same rule the parameterless
                // constructor sets up.
                this.codarticulo = dto.codarticulo ?? "";
                this.cantidad = dto.cantidad;
                this.costo = dto.costo;
                this.total = dto.total;
                this.porcdescuento = dto.porcdescuento;
                // The key fields come from the call's arguments, not from the DTO, so a later
                // ToDto carries the key the object was loaded with.
                this.registro = registro;
                this.codempresa = codempresa;
                this.codrecepcion = codrecepcion;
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
        /// These are plain auto-properties, so callers may set the string ones to null; ToDto sends
        /// such nulls as "". Numeric values are held as double here, while the DataTables above
        /// expose them as decimal.
        /// </summary>
        public string codarticulo { get; set; }
        public double cantidad { get; set; }
        public double costo { get; set; }
        public double total { get; set; }
        public int registro { get; set; }
        public int codrecepcion { get; set; }
        public string codmedida { get; set; }
        public string codalmacen { get; set; }
        public string codimp { get; set; }
        public double porcdescuento { get; set; }
        public int codempresa { get; set; }
        public string tipoorigen { get; set; }
        public int nroorigen { get; set; }
        public int renglonorigen { get; set; }
        public double pendiente { get; set; }

        public DetalleRecepcion()
        {
            // String properties default to "".
            this.codarticulo = "";
            this.codmedida = "";
            this.codalmacen = "";
            this.codimp = "";
            this.tipoorigen = "";
            // Numeric properties default to 0 via the language.
        }

        /// <summary>
        /// Construct and load the existing row identified by the composite key.
        /// </summary>
        public DetalleRecepcion(int registro, int codrecepcion, int codempresa) : this()
        {
            // Blocks the calling thread until Top1 completes. The body repeats
            // InitializeFromApiAsync1 field by field, so any field added there needs adding here
            // as well. On a miss, the object keeps the defaults from this(), with its key fields
            // at 0.
            var dto = ServiceLocator.DetalleRecepcion.Top1(registro, codrecepcion, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                this.codarticulo = dto.codarticulo ?? "";
                this.cantidad = dto.cantidad;
                this.costo = dto.costo;
                this.total = dto.total;
                this.porcdescuento = dto.porcdescuento;
                this.registro = registro;
                this.codempresa = codempresa;
                this.codrecepcion = codrecepcion;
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
        /// Builds the payload for both forms of Agregar and Modificar from the current properties,
        /// including the three key fields; nombrearticulo is not part of it. Null strings are sent
        /// as "".
        /// </summary>
        private Entidades.Contracts.Dtos.DetalleRecepcionDto ToDto()
        {
            return new Entidades.Contracts.Dtos.DetalleRecepcionDto
            {
                codarticulo = this.codarticulo ?? "",
                cantidad = this.cantidad,
                costo = this.costo,
                total = this.total,
                registro = this.registro,
                codrecepcion = this.codrecepcion,
                codempresa = this.codempresa,
                codmedida = this.codmedida ?? "",
                codalmacen = this.codalmacen ?? "",
                codimp = this.codimp ?? "",
                porcdescuento = this.porcdescuento,
                tipoorigen = this.tipoorigen ?? "",
                nroorigen = this.nroorigen,
                renglonorigen = this.renglonorigen,
                pendiente = this.pendiente
            };
        }

        // ---- synchronous wrappers

        public int CantReg(int codrecepcion, int codempresa)
            => ServiceLocator.DetalleRecepcion.CantReg(codrecepcion, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Synchronous copy of ObtenerTodosAsync with the same 14 columns in the same order, built
        /// after blocking on the service call. A change to one column list must be matched in the
        /// other and in the Rows.Add values.
        /// </summary>
        public System.Data.DataTable ObtenerTodos(int codrecepcion, int codempresa)
        {
            var list = ServiceLocator.DetalleRecepcion
                .ObtenerTodos(codrecepcion, codempresa).GetAwaiter().GetResult();

            var dt = new System.Data.DataTable();
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("nombrearticulo", typeof(string));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("codimp", typeof(string));
            dt.Columns.AddDedup("porcdescuento", typeof(decimal));
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("cantidad", typeof(decimal));
            dt.Columns.AddDedup("costo", typeof(decimal));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("tipoorigen", typeof(string));
            dt.Columns.AddDedup("nroorigen", typeof(int));
            dt.Columns.AddDedup("renglonorigen", typeof(int));
            dt.Columns.AddDedup("pendiente", typeof(decimal));
            dt.Columns.AddDedup("registro", typeof(int));

            // The positional values again match the column list above one for one.
            foreach (var e in list)
                dt.Rows.Add(
                    e.codarticulo ?? "",
                    e.nombrearticulo ?? "",
                    e.codalmacen ?? "",
                    e.codimp ?? "",
                    (decimal)e.porcdescuento,
                    e.codmedida ?? "",
                    (decimal)e.cantidad,
                    (decimal)e.costo,
                    (decimal)e.total,
                    e.tipoorigen ?? "",
                    e.nroorigen,
                    e.renglonorigen,
                    (decimal)e.pendiente,
                    e.registro
                );

            // Rows are marked Unchanged before the table is returned.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Synchronous copy of ObtenerTodosParaBuscarAsync with the same 12 columns, built after
        /// blocking on the service call.
        /// </summary>
        public System.Data.DataTable ObtenerTodosParaBuscar(int codrecepcion, int codempresa)
        {
            var list = ServiceLocator.DetalleRecepcion
                .ObtenerTodosParaBuscar(codrecepcion, codempresa).GetAwaiter().GetResult();

            var dt = new System.Data.DataTable();
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("seleccion", typeof(decimal));
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("nombrearticulo", typeof(string));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("codimp", typeof(string));
            dt.Columns.AddDedup("porcdescuento", typeof(decimal));
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("cantidad", typeof(decimal));
            dt.Columns.AddDedup("costo", typeof(decimal));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("pendiente", typeof(decimal));

            // Same column-by-column order as the 12 columns declared above.
            foreach (var e in list)
                dt.Rows.Add(
                    e.registro,
                    (decimal)e.seleccion,
                    e.codarticulo ?? "",
                    e.nombrearticulo ?? "",
                    e.codalmacen ?? "",
                    e.codimp ?? "",
                    (decimal)e.porcdescuento,
                    e.codmedida ?? "",
                    (decimal)e.cantidad,
                    (decimal)e.costo,
                    (decimal)e.total,
                    (decimal)e.pendiente
                );

            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Blocking form of ExisteRegAsync, which also takes codrecepcion as a string.
        /// </summary>
        public bool ExisteReg(int registro, string codrecepcion, int codempresa)
            => ServiceLocator.DetalleRecepcion.ExisteReg(registro, codrecepcion, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Blocking forms of the writes; Agregar and Modificar serialize the properties through
        /// ToDto as they stand at the moment of the call.
        /// </summary>
        public void Agregar() => ServiceLocator.DetalleRecepcion.Agregar(ToDto()).GetAwaiter().GetResult();
        public void Modificar() => ServiceLocator.DetalleRecepcion.Modificar(ToDto()).GetAwaiter().GetResult();
        /// <summary>
        /// Deletes by reception and company only, without reading any property of this instance.
        /// </summary>
        public void Eliminar(int codrecepcion, int codempresa)
            => ServiceLocator.DetalleRecepcion.Eliminar(codrecepcion, codempresa).GetAwaiter().GetResult();
    }
}
