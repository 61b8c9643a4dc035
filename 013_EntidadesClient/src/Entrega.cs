/*
 * Client-side Entrega record that holds one delivery's fields and forwards every query and write
 * to ServiceLocator.Entrega. Most operations come in pairs: an Async method that awaits the
 * service, and a synchronous twin that blocks on the same call with GetAwaiter().GetResult(). List
 * results are copied from DTOs into DataTables: full rows through BuildFullDt and AppendFull,
 * search rows through BuildCriterio, with double amounts stored as decimal. A single record is
 * loaded either by the blocking (codentrega, codempresa) constructor or by CreateAsync, both
 * applying the same field mapping. Agregar and Modificar send the current property values through
 * ToDto, so properties must be set before calling them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Entrega en capa Client: datos obtenidos vía API (ServiceLocator.Entrega).
    /// </summary>
    public class Entrega
    {
        /// <summary>
        /// Returns whatever count the service reports for the company; no local caching.
        /// </summary>
        public async Task<int> CantRegAsync(int codempresa)
            => await ServiceLocator.Entrega.CantReg(codempresa).ConfigureAwait(false);

        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            var data = await ServiceLocator.Entrega.ObtenerTodos(codempresa).ConfigureAwait(false);
            // The table is built before the loop so an empty result still returns a table with the
            // full column set.
            var dt = BuildFullDt();
            foreach (var d in data)
                AppendFull(dt, d);
            // Marks the added rows as Unchanged so bound grids or adapters do not treat the loaded
            // data as pending inserts.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>asincrónico</summary>
        public async Task<DataTable> ObtenerTodosCriterioAsync(string criterio, int codempresa)
        {
            // criterio is passed through untouched; its interpretation belongs to the service.
            var list = await ServiceLocator.Entrega.ObtenerTodosCriterio(criterio, codempresa).ConfigureAwait(false);
            return BuildCriterio(list);
        }

        /// <summary>asincrónico</summary>
        public async Task<DataTable> ObtenerTodosCriterio2Async(string criterio, int codempresa)
        {
            var list = await ServiceLocator.Entrega.ObtenerTodosCriterio2(criterio, codempresa).ConfigureAwait(false);
            return BuildCriterio(list);
        }

        public async Task<bool> ExisteRegAsync(int codentrega, int codempresa)
            => await ServiceLocator.Entrega.ExisteReg(codentrega, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Sends a snapshot of this instance's current properties; fields never set keep their
        /// constructor defaults.
        /// </summary>
        public async Task AgregarAsync()
            => await ServiceLocator.Entrega.Agregar(ToDto()).ConfigureAwait(false);

        public async Task<int> ObtenerNumeroAsync(int codempresa)
            => await ServiceLocator.Entrega.ObtenerNumero(codempresa).ConfigureAwait(false);

        public async Task ModificarAsync()
            => await ServiceLocator.Entrega.Modificar(ToDto()).ConfigureAwait(false);

        public async Task EliminarAsync(int codentrega, int codempresa)
            => await ServiceLocator.Entrega.Eliminar(codentrega, codempresa).ConfigureAwait(false);

        public async Task AnularEntregaAsync(int codentrega, int codempresa)
            => await ServiceLocator.Entrega.AnularEntrega(codentrega, codempresa).ConfigureAwait(false);

        public async Task<bool> ExistePedidoRelacionadoAsync(int codpedido, int codempresa)
            => await ServiceLocator.Entrega.ExistePedidoRelacionado(codpedido, codempresa).ConfigureAwait(false);

        public async Task<bool> ExisteCotizacionRelacionadoAsync(int codcotizacion, int codempresa)
            => await ServiceLocator.Entrega.ExisteCotizacionRelacionado(codcotizacion, codempresa).ConfigureAwait(false);

        /// <summary>asincrónico</summary>
        public async Task<EntregaAtomicoResultDto> AgregarEntregaAtomicoAsync(EntregaAtomicoInputDto input)
            => await ServiceLocator.Entrega.AgregarEntregaAtomica(input).ConfigureAwait(false);
        /// <summary>
        /// Stores the requested keys first so that, when Top1 finds nothing, the instance still
        /// carries them with all other fields at their defaults.
        /// </summary>
        async Task InitializeFromApiAsync1(int codentrega, int codempresa)
        {
            this.codentrega = codentrega;
            this.codempresa = codempresa;
            var d = await ServiceLocator.Entrega.Top1(codentrega, codempresa).ConfigureAwait(false);
            // On a hit every field is overwritten, including both keys from the returned record,
            // and null strings become "" to keep the non-null rule set by the constructor.
            if (d is not null)
            {
                this.codentrega = d.codentrega;
                codcliente = d.codcliente ?? "";
                codvendedor = d.codvendedor ?? "";
                fecemis = d.fecemis;
                fecvenc = d.fecvenc;
                condpago = d.condpago;
                nrocontrol = d.nrocontrol ?? "";
                descripcion = d.descripcion ?? "";
                porcdescuento = d.porcdescuento;
                descuento = d.descuento;
                subtotal = d.subtotal;
                impuesto = d.impuesto;
                otro = d.otro;
                total = d.total;
                saldo = d.saldo;
                impuestostring = d.impuestostring ?? "";
                ordencompra = d.ordencompra ?? "";
                this.codempresa = d.codempresa;
                status = d.status ?? "";
                exento = d.exento;
                numeroplanillaexp = d.numeroplanillaexp ?? "";
            }
        }
        /// <summary>
        /// Async replacement for the (codentrega, codempresa) constructor, which cannot await; the
        /// parameterless constructor runs first, so string fields start as "".
        /// </summary>
        public static async Task<Entrega> CreateAsync(int codentrega, int codempresa)
        {
            var instance = new Entrega();
            await instance.InitializeFromApiAsync1(codentrega, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// CODENTREGA
        /// </summary>
        public int codentrega { get; set; }

        /// <summary>
        /// CODCLIENTE
        /// </summary>
        public string codcliente { get; set; }

        /// <summary>
        /// CODVENDEDOR
        /// </summary>
        public string codvendedor { get; set; }

        /// <summary>
        /// FECEMIS
        /// </summary>
        public DateTime fecemis { get; set; } = new DateTime(1901, 01, 01);

        /// <summary>
        /// FECVENC
        /// </summary>
        public DateTime fecvenc { get; set; } = new DateTime(1901, 01, 01);

        /// <summary>
        /// CONDPAGO
        /// </summary>
        public int condpago { get; set; }

        /// <summary>
        /// NROCONTROL
        /// </summary>
        public string nrocontrol { get; set; }

        /// <summary>
        /// DESCRIPCION
        /// </summary>
        public string descripcion { get; set; }

        /// <summary>
        /// PORCDESCUENTO
        /// </summary>
        public double porcdescuento { get; set; }

        /// <summary>
        /// DESCUENTO
        /// </summary>
        public double descuento { get; set; }

        /// <summary>
        /// SUBTOTAL
        /// </summary>
        public double subtotal { get; set; }

        /// <summary>
        /// IMPUESTO
        /// </summary>
        public double impuesto { get; set; }

        /// <summary>
        /// OTRO
        /// </summary>
        public double otro { get; set; }

        /// <summary>
        /// TOTAL
        /// </summary>
        public double total { get; set; }

        /// <summary>
        /// SALDO
        /// </summary>
        public double saldo { get; set; }

        /// <summary>
        /// IMPUESTOSTRING
        /// </summary>
        public string impuestostring { get; set; }

        /// <summary>
        /// ORDENCOMPRA
        /// </summary>
        public string ordencompra { get; set; }

        /// <summary>
        /// CODEMPRESA
        /// </summary>
        public int codempresa { get; set; }

        /// <summary>
        /// STATUS
        /// </summary>
        public string status { get; set; }

        /// <summary>
        /// EXENTO
        /// </summary>
        public double exento { get; set; }

        /// <summary>
        /// NROPLANILLAEXP
        /// </summary>
        public string numeroplanillaexp { get; set; }

        /// <summary>
        /// Starts every string property as "" so ToDto and bound controls never see null; the two
        /// dates start at the fixed value set on their declarations.
        /// </summary>
        public Entrega()
        {
            codcliente = "";
            codvendedor = "";
            nrocontrol = "";
            descripcion = "";
            impuestostring = "";
            ordencompra = "";
            status = "";
            numeroplanillaexp = "";
        }

        /// <summary>
        /// Blocks the calling thread until Top1 completes; its field mapping repeats
        /// InitializeFromApiAsync1, so a new field must be added in both places.
        /// </summary>
        public Entrega(int codentrega, int codempresa) : this()
        {
            this.codentrega = codentrega;
            this.codempresa = codempresa;

            // GetAwaiter().GetResult() rethrows the service's original exception rather than
            // wrapping it in AggregateException.
            var d = ServiceLocator.Entrega.Top1(codentrega, codempresa).GetAwaiter().GetResult();
            if (d is not null)
            {
                this.codentrega = d.codentrega;
                codcliente = d.codcliente ?? "";
                codvendedor = d.codvendedor ?? "";
                fecemis = d.fecemis;
                fecvenc = d.fecvenc;
                condpago = d.condpago;
                nrocontrol = d.nrocontrol ?? "";
                descripcion = d.descripcion ?? "";
                porcdescuento = d.porcdescuento;
                descuento = d.descuento;
                subtotal = d.subtotal;
                impuesto = d.impuesto;
                otro = d.otro;
                total = d.total;
                saldo = d.saldo;
                impuestostring = d.impuestostring ?? "";
                ordencompra = d.ordencompra ?? "";
                this.codempresa = d.codempresa;
                status = d.status ?? "";
                exento = d.exento;
                numeroplanillaexp = d.numeroplanillaexp ?? "";
            }
        }

        /// <summary>
        /// Synchronous twin of CantRegAsync; like the other non-async members below, it blocks on
        /// the same service call.
        /// </summary>
        public int CantReg(int codempresa)
            => ServiceLocator.Entrega.CantReg(codempresa).GetAwaiter().GetResult();

        public DataTable ObtenerTodos(int codempresa)
        {
            var data = ServiceLocator.Entrega.ObtenerTodos(codempresa).GetAwaiter().GetResult();
            var dt = BuildFullDt();
            foreach (var d in data)
                AppendFull(dt, d);
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Busqueda por criterio: codigo, fecha, descripcion, cliente, monto.
        /// </summary>
        public DataTable ObtenerTodosCriterio(string criterio, int codempresa)
        {
            var list = ServiceLocator.Entrega.ObtenerTodosCriterio(criterio, codempresa).GetAwaiter().GetResult();
            return BuildCriterio(list);
        }

        public DataTable ObtenerTodosCriterio2(string criterio, int codempresa)
        {
            var list = ServiceLocator.Entrega.ObtenerTodosCriterio2(criterio, codempresa).GetAwaiter().GetResult();
            return BuildCriterio(list);
        }

        /// <summary>
        /// Builds the six-column search result; fecemis is nullable here, so a missing date becomes
        /// DBNull instead of a default date.
        /// </summary>
        static DataTable BuildCriterio(List<EntregaCriterioDto> list)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codentrega", typeof(int));
            dt.Columns.AddDedup("fecemis", typeof(DateTime));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("codcliente", typeof(string));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("nombrecliente", typeof(string));
            foreach (var r in list)
            {
                // Values are positional and must follow the column order above; casting total to
                // decimal throws OverflowException for NaN, infinity or values outside decimal
                // range.
                dt.Rows.Add(
                    r.codentrega,
                    r.fecemis.HasValue ? (object)r.fecemis.Value : DBNull.Value,
                    r.descripcion ?? "", r.codcliente ?? "", (decimal)r.total,
                    r.nombrecliente ?? "");
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Paginado init de la entidad Entrega.
        /// </summary>
        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            // totalpaginas is copied straight from the service's paging result, and only the rows
            // of the requested page are converted.
            var pg = ServiceLocator.Entrega.ObtenerTodosPaginado(codempresa, paginasolicitada, registrospagina).GetAwaiter().GetResult();
            totalpaginas = pg.TotalPaginas;
            var dt = BuildFullDt();
            foreach (var d in pg.Filas)
                AppendFull(dt, d);
            dt.AcceptChanges();
            return dt;
        }

        public bool ExisteReg(int codentrega, int codempresa)
            => ServiceLocator.Entrega.ExisteReg(codentrega, codempresa).GetAwaiter().GetResult();

        public void Agregar()
            => ServiceLocator.Entrega.Agregar(ToDto()).GetAwaiter().GetResult();

        public int ObtenerNumero(int codempresa)
            => ServiceLocator.Entrega.ObtenerNumero(codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Reports where a record falls given a page size, for example to jump a paged grid to it;
        /// both values come from the service unchanged.
        /// </summary>
        public void ObtenerPosicion(int codentrega, int codempresa,
            int registrospagina, out int pagina, out int fila)
        {
            var pos = ServiceLocator.Entrega.ObtenerPosicion(codentrega, codempresa, registrospagina).GetAwaiter().GetResult();
            pagina = pos.Pagina;
            fila = pos.Fila;
        }

        public void Modificar()
            => ServiceLocator.Entrega.Modificar(ToDto()).GetAwaiter().GetResult();

        public void Eliminar(int codentrega, int codempresa)
            => ServiceLocator.Entrega.Eliminar(codentrega, codempresa).GetAwaiter().GetResult();

        public void AnularEntrega(int codentrega, int codempresa)
            => ServiceLocator.Entrega.AnularEntrega(codentrega, codempresa).GetAwaiter().GetResult();

        public bool ExistePedidoRelacionado(int codpedido, int codempresa)
            => ServiceLocator.Entrega.ExistePedidoRelacionado(codpedido, codempresa).GetAwaiter().GetResult();

        public bool ExisteCotizacionRelacionado(int codcotizacion, int codempresa)
            => ServiceLocator.Entrega.ExisteCotizacionRelacionado(codcotizacion, codempresa).GetAwaiter().GetResult();

        public EntregaAtomicoResultDto AgregarEntregaAtomico(EntregaAtomicoInputDto input)
            => ServiceLocator.Entrega.AgregarEntregaAtomica(input).GetAwaiter().GetResult();

        /// <summary>
        /// Column order here must match the argument order in AppendFull, because Rows.Add fills
        /// columns by position; codempresa sits before ordencompra, unlike the property order.
        /// </summary>
        static DataTable BuildFullDt()
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codentrega", typeof(int));
            dt.Columns.AddDedup("codcliente", typeof(string));
            dt.Columns.AddDedup("codvendedor", typeof(string));
            dt.Columns.AddDedup("fecemis", typeof(DateTime));
            dt.Columns.AddDedup("fecvenc", typeof(DateTime));
            dt.Columns.AddDedup("condpago", typeof(int));
            dt.Columns.AddDedup("nrocontrol", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("porcdescuento", typeof(decimal));
            dt.Columns.AddDedup("descuento", typeof(decimal));
            dt.Columns.AddDedup("subtotal", typeof(decimal));
            dt.Columns.AddDedup("impuesto", typeof(decimal));
            dt.Columns.AddDedup("otro", typeof(decimal));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("saldo", typeof(decimal));
            dt.Columns.AddDedup("impuestostring", typeof(string));
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("ordencompra", typeof(string));
            dt.Columns.AddDedup("status", typeof(string));
            dt.Columns.AddDedup("exento", typeof(decimal));
            dt.Columns.AddDedup("numeroplanillaexp", typeof(string));
            return dt;
        }

        /// <summary>
        /// Amounts are converted from double to decimal, so the same OverflowException rule as
        /// BuildCriterio applies; null strings become "".
        /// </summary>
        static void AppendFull(DataTable dt, EntregaDto d)
        {
            dt.Rows.Add(d.codentrega, d.codcliente ?? "", d.codvendedor ?? "",
                d.fecemis, d.fecvenc, d.condpago, d.nrocontrol ?? "", d.descripcion ?? "",
                (decimal)d.porcdescuento, (decimal)d.descuento, (decimal)d.subtotal,
                (decimal)d.impuesto, (decimal)d.otro, (decimal)d.total, (decimal)d.saldo,
                d.impuestostring ?? "", d.codempresa, d.ordencompra ?? "", d.status ?? "",
                (decimal)d.exento, d.numeroplanillaexp ?? "");
        }

        /// <summary>
        /// The ?? "" guards cover properties a caller set to null after construction, so the
        /// service never receives null text fields.
        /// </summary>
        EntregaDto ToDto()
        {
            return new EntregaDto
            {
                codentrega = codentrega,
                codcliente = codcliente ?? "",
                codvendedor = codvendedor ?? "",
                fecemis = fecemis,
                fecvenc = fecvenc,
                condpago = condpago,
                nrocontrol = nrocontrol ?? "",
                descripcion = descripcion ?? "",
                porcdescuento = porcdescuento,
                descuento = descuento,
                subtotal = subtotal,
                impuesto = impuesto,
                otro = otro,
                total = total,
                saldo = saldo,
                impuestostring = impuestostring ?? "",
                ordencompra = ordencompra ?? "",
                codempresa = codempresa,
                status = status ?? "",
                exento = exento,
                numeroplanillaexp = numeroplanillaexp ?? ""
            };
        }

        /// <summary>
        /// Paginado seguro vía BusquedaSeguraApiClient.
        /// </summary>
        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
            => new BusquedaSeguraApiClient(null).ObtenerPaginadaLegacy(
                "entrega", strsql, strsql2, "codentrega", "fecemis",
                codempresa, paginasolicitada, registrospagina, out totalpaginas);

        /// <summary>
        /// Converts a generic column/row table into a DataTable whose columns are all typed object;
        /// a null input gives an empty table with no columns.
        /// </summary>
        static DataTable PaginadoTablaToDt(Entidades.Contracts.Dtos.EntregaPaginadoTablaDto t)
        {
            var dt = new DataTable();
            if (t is null) return dt;
            foreach (var c in t.Columnas)
                dt.Columns.AddDedup(c, typeof(object));
            // Each row is cast to List<object>; a row of another type makes the loop throw
            // InvalidCastException.
            foreach (System.Collections.Generic.List<object> row in t.Filas)
            {
                var vals = new object[t.Columnas.Count];
                // Short rows leave trailing slots null and extra cells are ignored: with three
                // columns, a two-cell row leaves the third slot null and a four-cell row drops its
                // fourth cell.
                for (int i = 0; i < t.Columnas.Count && i < row.Count; i++)
                    vals[i] = PaginadoUnwrap(row[i]);
                dt.Rows.Add(vals);
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>Convierte un valor JSON en un tipo DataRow básico (evita JsonElement en la UI).</summary>
        static object PaginadoUnwrap(object v)
        {
            // Maps JSON values to plain CLR types so the DataTable never holds JsonElement
            // instances.
            if (v == null) return DBNull.Value;
            if (v is System.Text.Json.JsonElement el)
            {
                switch (el.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.Null: return DBNull.Value;
                    case System.Text.Json.JsonValueKind.True: return true;
                    case System.Text.Json.JsonValueKind.False: return false;
                    case System.Text.Json.JsonValueKind.Number:
                        // Whole numbers that fit in Int64 come back as long and others as double:
                        // 42 becomes 42L, 2.5 stays 2.5.
                        if (el.TryGetInt64(out var l)) return l;
                        return el.GetDouble();
                    case System.Text.Json.JsonValueKind.String:
                        // Any string that parses as a date becomes DateTime, so text columns
                        // holding date-like values change type per cell.
                        if (el.TryGetDateTime(out var dt)) return dt;
                        return el.GetString() ?? "";
                    // Objects, arrays and other kinds are kept as their raw JSON text.
                    default: return el.GetRawText() ?? "";
                }
            }
            // Values that are not JsonElement are returned as they are.
            return v;
        }

    }
}
