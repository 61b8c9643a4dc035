/*
 * Maps one order line between its flat property set and the DTOs handled by
 * ServiceLocator.DetalleOrden, and turns query results into DataTables. Each query awaits a DTO
 * list, builds columns in a fixed order, adds one row per DTO by position, then calls
 * AcceptChanges. The write methods send either the instance itself (through ToDto) or values
 * passed as arguments. Each synchronous method blocks on its async twin, so both paths share one
 * implementation. The query methods read only their arguments, never the instance's properties.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Entidades.Client;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Detalle de una orden de venta.
    /// Clase POCO + métodos async nativos que delegan en ServiceLocator.DetalleOrden.
    /// </summary>
    public class DetalleOrden
    {
        // ===== Propiedades =====
        public string codarticulo { get; set; }
        public double cantidad { get; set; }
        public double costo { get; set; }
        public double total { get; set; }
        public int registro { get; set; }
        public int codorden { get; set; }
        public string codmedida { get; set; }
        public string codalmacen { get; set; }
        public string codimp { get; set; }
        public double porcdescuento { get; set; }
        public int codempresa { get; set; }
        public string tipoorigen { get; set; }
        public int nroorigen { get; set; }
        public int renglonorigen { get; set; }
        public double pendiente { get; set; }
        public double valorsec { get; set; }
        public double contenidosec { get; set; }
        public string codmedidasec { get; set; }
        public double cantidadsec { get; set; }
        public double costosec { get; set; }
        public double totalsec { get; set; }
        public string codproveedor { get; set; } = "";
        public double costoiva { get; set; }
        public double totaliva { get; set; }
        /// <summary>
        /// Set by the parameterless constructor to 1901-01-01 rather than left at
        /// DateTime.MinValue, and sent unchanged through ToDto.
        /// </summary>
        public DateTime caducidad { get; set; }
        public string lote { get; set; }
        public int bonificacion { get; set; }
        public string codigoprov { get; set; }
        public string centro { get; set; }

        // ===== Constructores =====
        public DetalleOrden()
        {
            // Every string property starts empty rather than null, so ToDto's `?? ""` fallbacks
            // only matter when a caller later assigns null.
            codarticulo   = "";
            codmedida     = "";
            codalmacen    = "";
            codimp        = "";
            tipoorigen    = "";
            codmedidasec  = "";
            lote          = "";
            codigoprov    = "";
            centro        = "";
            caducidad = new DateTime(1901, 1, 1);
        }

        /// <summary>
        /// Chaining to this() runs the string and date defaults first, then sets the three key
        /// fields; the other numeric fields stay at 0.
        /// </summary>
        public DetalleOrden(int registro, int codorden, int codempresa) : this()
        {
            this.registro   = registro;
            this.codorden   = codorden;
            this.codempresa = codempresa;
        }

        // ========================================================
        // Métodos de consulta — delegan en ServiceLocator.DetalleOrden
        // ========================================================

        /// <summary>Obtiene los ítems de una orden como DataTable.</summary>
        public async Task<DataTable> ObtenerTodosAsync(int codorden, int codempresa)
        {
            // ConfigureAwait(false) lets the rest of the method resume without the caller's
            // synchronization context, which matters because the synchronous wrappers below block
            // on this task.
            var lista = await ServiceLocator.DetalleOrden.ObtenerTodos(codorden, codempresa)
                                                         .ConfigureAwait(false);
            // The columns come from AddListaCols and the rows from AddListaRow, which relies on
            // BuildListaValues producing values in the same order as those columns.
            var dt = new DataTable();
            AddListaCols(dt);
            foreach (var d in lista)
                AddListaRow(dt, d);
            // AcceptChanges marks the freshly added rows as Unchanged, so the table holds no
            // pending inserts when it is returned; an empty list yields a table with columns and
            // no rows.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>Versión auxiliar de ObtenerTodos con columnas extra (centro, lote, caducidad…).</summary>
        public async Task<DataTable> ObtenerTodos_AuxAsync(int codcompra, int codempresa)
        {
            // The first argument is passed as the order key even though it is named codcompra
            // here.
            var lista = await ServiceLocator.DetalleOrden.ObtenerTodos_Aux(codcompra, codempresa)
                                                         .ConfigureAwait(false);
            var dt = new DataTable();
            AddListaCols(dt);
            // The nine extra columns are appended after the 23 standard ones, and the loop below
            // must fill them in this same order.
            dt.Columns.AddDedup("centro",           typeof(string));
            dt.Columns.AddDedup("lote",             typeof(string));
            dt.Columns.AddDedup("caducidad",        typeof(string));
            dt.Columns.AddDedup("gramo",            typeof(string));
            dt.Columns.AddDedup("talla",            typeof(string));
            dt.Columns.AddDedup("certificacion",    typeof(string));
            dt.Columns.AddDedup("piscina",          typeof(string));
            dt.Columns.AddDedup("codvendedordetalle",  typeof(string));
            dt.Columns.AddDedup("descripciondetalle",  typeof(string));

            foreach (var d in lista)
            {
                // The standard part of the row is built by the same helper as ObtenerTodosAsync,
                // so both tables share the first 23 columns.
                var row = BuildListaValues(d);
                // With 23 standard values the array has 32 slots: indexes 0–22 are copied from
                // row, and 23 to 31 hold centro through descripciondetalle.
                var values = new object[row.Length + 9];
                Array.Copy(row, values, row.Length);
                // A null extra field becomes an empty string, so the string columns never receive
                // DBNull.
                values[row.Length]     = d.centro        ?? "";
                values[row.Length + 1] = d.lote          ?? "";
                values[row.Length + 2] = d.caducidad     ?? "";
                values[row.Length + 3] = d.gramo         ?? "";
                values[row.Length + 4] = d.talla         ?? "";
                values[row.Length + 5] = d.certificacion ?? "";
                values[row.Length + 6] = d.piscina           ?? "";
                values[row.Length + 7] = d.codvendedordetalle  ?? "";
                values[row.Length + 8] = d.descripciondetalle  ?? "";
                dt.Rows.Add(values);
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>Obtiene los ítems de una orden para la pantalla de buscar.</summary>
        public async Task<DataTable> ObtenerTodosParaBuscarAsync(int codorden, int codempresa)
        {
            // Builds its own 12-column layout, with registro first and a decimal seleccion column,
            // instead of reusing AddListaCols.
            var lista = await ServiceLocator.DetalleOrden.ObtenerTodosParaBuscar(codorden, codempresa)
                                                         .ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("registro",        typeof(int));
            dt.Columns.AddDedup("seleccion",       typeof(decimal));
            dt.Columns.AddDedup("codarticulo",     typeof(string));
            dt.Columns.AddDedup("nombrearticulo",  typeof(string));
            dt.Columns.AddDedup("codalmacen",      typeof(string));
            dt.Columns.AddDedup("codimp",          typeof(string));
            dt.Columns.AddDedup("porcdescuento",   typeof(decimal));
            dt.Columns.AddDedup("codmedida",       typeof(string));
            dt.Columns.AddDedup("cantidad",        typeof(decimal));
            dt.Columns.AddDedup("costo",           typeof(decimal));
            dt.Columns.AddDedup("total",           typeof(decimal));
            dt.Columns.AddDedup("pendiente",       typeof(decimal));

            foreach (var d in lista)
            {
                // Rows.Add fills columns by position, so these arguments must stay aligned with
                // the columns declared above; each double-to-decimal cast throws OverflowException
                // for NaN, infinity or values outside decimal's range.
                dt.Rows.Add(
                    d.registro,
                    (decimal)d.seleccion,
                    d.codarticulo        ?? "",
                    d.nombrearticulo     ?? "",
                    d.codalmacen         ?? "",
                    d.codimp             ?? "",
                    (decimal)d.porcdescuento,
                    d.codmedida          ?? "",
                    (decimal)d.cantidad,
                    (decimal)d.costo,
                    (decimal)d.total,
                    (decimal)d.pendiente);
            }
            dt.AcceptChanges();
            return dt;
        }

        // ========================================================
        // Métodos de escritura
        // ========================================================

        public async Task AgregarAsync()
        {
            // Sends a snapshot of all current properties through ToDto; setting properties after
            // this call does not change what was sent.
            await ServiceLocator.DetalleOrden.Agregar(ToDto()).ConfigureAwait(false);
        }

        /// <summary>
        /// Uses the key values passed as arguments rather than the instance's own registro,
        /// codorden and codempresa.
        /// </summary>
        public async Task AgregarAuxAsync(int codorden, int codempresa, int registro,
                                          string gramo, string talla,
                                          string certificacion, string piscina)
        {
            // Null text arguments are replaced with empty strings before the DTO is sent.
            await ServiceLocator.DetalleOrden.AgregarAux(new DetalleOrdenAgregarAuxInputDto
            {
                codorden       = codorden,
                codempresa     = codempresa,
                registro       = registro,
                gramo          = gramo          ?? "",
                talla          = talla          ?? "",
                certificacion  = certificacion  ?? "",
                piscina        = piscina        ?? ""
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Combines the instance's line data from ToDto with header values passed in by the caller.
        /// </summary>
        public async Task AgregarMAsync(DateTime fecemis2, string estado,
                                        string usuario, string codcliente2)
        {
            // Only the three text header values get a null fallback; fecemis2 is a DateTime and is
            // passed as given.
            await ServiceLocator.DetalleOrden.AgregarM(new DetalleOrdenAgregarMInputDto
            {
                Detalle    = ToDto(),
                fecemis2   = fecemis2,
                estado     = estado     ?? "",
                usuario    = usuario    ?? "",
                codcliente2 = codcliente2 ?? ""
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends only the two key arguments; no other instance property is read.
        /// </summary>
        public async Task EliminarAsync(int codorden, int codempresa)
        {
            await ServiceLocator.DetalleOrden.Eliminar(codorden, codempresa).ConfigureAwait(false);
        }

        // ========================================================
        // Métodos síncronos de compatibilidad
        // ========================================================
        public DataTable ObtenerTodos(int codorden, int codempresa)
            => ObtenerTodosAsync(codorden, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Like the other synchronous wrappers, this blocks the calling thread until the async call
        /// finishes; GetResult rethrows the original exception rather than an AggregateException.
        /// </summary>
        public DataTable ObtenerTodos_Aux(int codcompra, int codempresa)
            => ObtenerTodos_AuxAsync(codcompra, codempresa).GetAwaiter().GetResult();

        public DataTable ObtenerTodosParaBuscar(int codorden, int codempresa)
            => ObtenerTodosParaBuscarAsync(codorden, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Blocks until AgregarAsync completes; a failure from the service surfaces here as the
        /// original exception.
        /// </summary>
        public void Agregar()
            => AgregarAsync().GetAwaiter().GetResult();

        /// <summary>
        /// Passes every argument straight through to AgregarAuxAsync and blocks on it.
        /// </summary>
        public void AgregarAux(int codorden, int codempresa, int registro,
                               string gramo, string talla,
                               string certificacion, string piscina)
            => AgregarAuxAsync(codorden, codempresa, registro, gramo, talla, certificacion, piscina)
               .GetAwaiter().GetResult();

        public void AgregarM(DateTime fecemis2, string estado, string usuario, string codcliente2)
            => AgregarMAsync(fecemis2, estado, usuario, codcliente2).GetAwaiter().GetResult();

        /// <summary>
        /// Blocking twin of EliminarAsync, with the same two-key call.
        /// </summary>
        public void Eliminar(int codorden, int codempresa)
            => EliminarAsync(codorden, codempresa).GetAwaiter().GetResult();

        // ========================================================
        // Helpers privados
        // ========================================================

        private static void AddListaCols(DataTable dt)
        {
            // Declares the 23 standard list columns; their order is the contract BuildListaValues
            // must follow, since rows are added by position, not by name.
            dt.Columns.AddDedup("codarticulo",    typeof(string));
            dt.Columns.AddDedup("nombrearticulo",  typeof(string));
            dt.Columns.AddDedup("codalmacen",      typeof(string));
            dt.Columns.AddDedup("codimp",          typeof(string));
            dt.Columns.AddDedup("porcdescuento",   typeof(decimal));
            dt.Columns.AddDedup("codmedida",       typeof(string));
            dt.Columns.AddDedup("cantidad",        typeof(decimal));
            dt.Columns.AddDedup("costo",           typeof(decimal));
            dt.Columns.AddDedup("total",           typeof(decimal));
            dt.Columns.AddDedup("tipoorigen",      typeof(string));
            dt.Columns.AddDedup("nroorigen",       typeof(int));
            dt.Columns.AddDedup("renglonorigen",   typeof(int));
            dt.Columns.AddDedup("pendiente",       typeof(decimal));
            dt.Columns.AddDedup("registro",        typeof(int));
            dt.Columns.AddDedup("costoiva",        typeof(decimal));
            dt.Columns.AddDedup("totaliva",        typeof(decimal));
            dt.Columns.AddDedup("valorsec",        typeof(decimal));
            dt.Columns.AddDedup("contenidosec",    typeof(decimal));
            dt.Columns.AddDedup("codmedidasec",    typeof(string));
            dt.Columns.AddDedup("cantidadsec",     typeof(decimal));
            dt.Columns.AddDedup("costosec",        typeof(decimal));
            dt.Columns.AddDedup("totalsec",        typeof(decimal));
            dt.Columns.AddDedup("codigoprov",          typeof(string));
        }

        /// <summary>
        /// Kept as a separate step so ObtenerTodosAsync adds rows directly, while
        /// ObtenerTodos_AuxAsync reuses BuildListaValues and extends the array.
        /// </summary>
        private static void AddListaRow(DataTable dt, DetalleOrdenListaDto d)
        {
            dt.Rows.Add(BuildListaValues(d));
        }

        private static object[] BuildListaValues(DetalleOrdenListaDto d)
        {
            // Null strings become empty and doubles are cast to decimal to match the column types;
            // adding or moving an entry here needs the same change in AddListaCols and in the
            // 23-slot offset used by ObtenerTodos_AuxAsync.
            return new object[]
            {
                d.codarticulo        ?? "",
                d.nombrearticulo     ?? "",
                d.codalmacen         ?? "",
                d.codimp             ?? "",
                (decimal)d.porcdescuento,
                d.codmedida          ?? "",
                (decimal)d.cantidad,
                (decimal)d.costo,
                (decimal)d.total,
                d.tipoorigen         ?? "",
                d.nroorigen,
                d.renglonorigen,
                (decimal)d.pendiente,
                d.registro,
                (decimal)d.costoiva,
                (decimal)d.totaliva,
                (decimal)d.valorsec,
                (decimal)d.contenidosec,
                d.codmedidasec       ?? "",
                (decimal)d.cantidadsec,
                (decimal)d.costosec,
                (decimal)d.totalsec,
                d.codigoprov         ?? ""
            };
        }

        /// <summary>
        /// Copies the line's fields into a DetalleOrdenDto, replacing null strings with empty ones;
        /// codproveedor is not among the copied fields.
        /// </summary>
        private DetalleOrdenDto ToDto()
        {
            return new DetalleOrdenDto
            {
                codarticulo   = codarticulo   ?? "",
                cantidad      = cantidad,
                costo         = costo,
                total         = total,
                registro      = registro,
                codorden      = codorden,
                codempresa    = codempresa,
                codmedida     = codmedida      ?? "",
                codalmacen    = codalmacen     ?? "",
                codimp        = codimp         ?? "",
                porcdescuento = porcdescuento,
                tipoorigen    = tipoorigen     ?? "",
                nroorigen     = nroorigen,
                renglonorigen = renglonorigen,
                pendiente     = pendiente,
                valorsec      = valorsec,
                contenidosec  = contenidosec,
                codmedidasec  = codmedidasec   ?? "",
                cantidadsec   = cantidadsec,
                costosec      = costosec,
                totalsec      = totalsec,
                costoiva      = costoiva,
                totaliva      = totaliva,
                caducidad     = caducidad,
                lote          = lote ?? "",
                bonificacion  = bonificacion,
                codigoprov    = codigoprov  ?? "",
                centro        = centro      ?? ""
            };
        }
    }
}
