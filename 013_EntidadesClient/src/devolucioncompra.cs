/*
 * Client-side model of a purchase return record that hands most work to
 * ServiceLocator.DevolucionCompra, offering many calls both as an awaited Async method and as a
 * blocking twin. An instance is loaded by Fill from the DTO that Top1 returns. ToDto sends the
 * current property values back for Agregar and Modificar, so whatever the properties hold at call
 * time is what gets saved. List results become DataTables through BuildDt and AppendRow, whose
 * column and argument order must match. Separate builders turn a history result and loosely typed
 * paged JSON rows into DataTables.
 */
using Entidades.Contracts.Dtos;
using System;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// Property values are never validated here. String properties start as "" and the two dates
    /// start at a fixed non-default value, so an instance that was never loaded still produces a
    /// DTO without null strings.
    /// </summary>
    public class DevolucionCompra
    {
        /// <summary>
        /// ConfigureAwait(false) throughout means code after each await in this class runs without
        /// the caller's synchronization context. The caller's own await still resumes on its
        /// context.
        /// </summary>
        public async Task<int> CantRegAsync(int codempresa) => await ServiceLocator.DevolucionCompra.CantReg(codempresa).ConfigureAwait(false);

        /// <summary>
        /// AcceptChanges marks every appended row Unchanged, so a later GetChanges on the returned
        /// table reports only edits made after loading.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codempresa) { var rows = await ServiceLocator.DevolucionCompra.ObtenerTodos(codempresa).ConfigureAwait(false); var dt = BuildDt(); foreach (var d in rows) AppendRow(dt, d); dt.AcceptChanges(); return dt; }

        public async Task<bool> ExisteCompraRelacionadoAsync(int codcompra, int codempresa) => await ServiceLocator.DevolucionCompra.ExisteCompraRelacionado(codcompra, codempresa).ConfigureAwait(false);

        public async Task<bool> ExisteRegAsync(int coddevolucioncompra, int codempresa) => await ServiceLocator.DevolucionCompra.ExisteReg(coddevolucioncompra, codempresa).ConfigureAwait(false);

        /// <summary>
        /// The DTO is a snapshot taken when this is called, so the properties must be set before
        /// calling; later changes are not sent.
        /// </summary>
        public async Task AgregarAsync() => await ServiceLocator.DevolucionCompra.Agregar(ToDto()).ConfigureAwait(false);

        public async Task<int> ObtenerNumeroAsync(int codempresa) => await ServiceLocator.DevolucionCompra.ObtenerNumero(codempresa).ConfigureAwait(false);

        public async Task ModificarAsync() => await ServiceLocator.DevolucionCompra.Modificar(ToDto()).ConfigureAwait(false);

        public async Task EliminarAsync(int coddevolucioncompra, int codempresa) => await ServiceLocator.DevolucionCompra.Eliminar(coddevolucioncompra, codempresa).ConfigureAwait(false);

        public async Task AnularDevolucionCompraAsync(int coddevolucioncompra, int codempresa) => await ServiceLocator.DevolucionCompra.AnularDevolucionCompra(coddevolucioncompra, codempresa).ConfigureAwait(false);

        public async Task<DevolucionCompraGuardarAtomicoResultDto> GuardarAtomicoAsync(DevolucionCompraGuardarAtomicoInputDto input) => await ServiceLocator.DevolucionCompra.GuardarDevolucionCompraAtomico(input).ConfigureAwait(false);

        public async Task<DevolucionCompraOpResultDto> EliminarAtomicoAsync(DevolucionCompraEliminarAtomicoInputDto input) => await ServiceLocator.DevolucionCompra.EliminarDevolucionCompraAtomico(input).ConfigureAwait(false);

        public async Task<DevolucionCompraOpResultDto> AnularAtomicoAsync(DevolucionCompraAnularAtomicoInputDto input) => await ServiceLocator.DevolucionCompra.AnularDevolucionCompraAtomico(input).ConfigureAwait(false);

        public async Task<double> PendienteDevolverCompraAsync(int renglonorigen, int nroorigen, int codempresa) => await ServiceLocator.DevolucionCompra.PendienteDevolverCompra(renglonorigen, nroorigen, codempresa).ConfigureAwait(false);

        public async Task<bool> ExisteRegPagoRelacionadoAsync(int codpago, int codempresa) => await ServiceLocator.DevolucionCompra.ExisteRegPagoRelacionado(codpago, codempresa).ConfigureAwait(false);

        public async Task<bool> ExisteRegNotaCreditoRelacionadaAsync(int codnotacredito, int codempresa) => await ServiceLocator.DevolucionCompra.ExisteRegNotaCreditoRelacionada(codnotacredito, codempresa).ConfigureAwait(false);

        public async Task<bool> ExisteRegDevolucionCompraRelacionadaAsync(int codcompra, int codempresa) => await ServiceLocator.DevolucionCompra.ExisteRegDevolucionCompraRelacionada(codcompra, codempresa).ConfigureAwait(false);

        /// <summary>
        /// The keys are assigned before the fetch, so when Top1 returns null the instance keeps the
        /// requested keys with all other fields at their defaults. A found DTO overwrites every
        /// field, keys included.
        /// </summary>
        private async Task InitializeFromApiAsync(int coddevolucioncompra, int codempresa)
        {
            this.coddevolucioncompra = coddevolucioncompra;
            this.codempresa = codempresa;
            var dto = await ServiceLocator.DevolucionCompra.Top1(coddevolucioncompra, codempresa).ConfigureAwait(false);
            if (dto != null) Fill(dto);
        }

        /// <summary>
        /// Async factory, since a constructor cannot await. It goes through the parameterless
        /// constructor so the string defaults are in place before loading.
        /// </summary>
        public static async Task<DevolucionCompra> CreateAsync(int coddevolucioncompra, int codempresa)
        {
            var x = new DevolucionCompra();
            await x.InitializeFromApiAsync(coddevolucioncompra, codempresa).ConfigureAwait(false);
            return x;
        }

        public int coddevolucioncompra { get; set; }
        public string codproveedor { get; set; }
        /// <summary>
        /// Both dates start at a fixed value instead of DateTime.MinValue and keep it when no
        /// record is loaded.
        /// </summary>
        public DateTime fecemis { get; set; } = new DateTime(1901, 1, 1);
        public DateTime fecvenc { get; set; } = new DateTime(1901, 1, 1);
        public int condpago { get; set; }
        public string nrocontrol { get; set; }
        public string descripcion { get; set; }
        public double porcdescuento { get; set; }
        public double descuento { get; set; }
        public double subtotal { get; set; }
        public double impuesto { get; set; }
        public double impuesto5 { get; set; }
        public double otro { get; set; }
        public double total { get; set; }
        public double saldo { get; set; }
        public string impuestostring { get; set; }
        public string nrodoc { get; set; }
        public int codempresa { get; set; }
        public string status { get; set; }
        public double exento { get; set; }
        public double tarifaiva { get; set; }
        public double tarifaiva5 { get; set; }
        public double ice { get; set; }
        public double irbp { get; set; }
        public string numeroplanillaimp { get; set; }
        public int codnotacredito { get; set; }
        public int codpago { get; set; }
        public string docmodific { get; set; }
        public string factura { get; set; }
        public string autmodific { get; set; }
        public string serie { get; set; }
        public string codsustento { get; set; }
        public string formadepago1 { get; set; }

        /// <summary>
        /// Every string property starts as "", so nothing reads null unless a caller later assigns
        /// null; ToDto coalesces again for that case.
        /// </summary>
        public DevolucionCompra()
        {
            codproveedor = "";
            nrocontrol = "";
            descripcion = "";
            impuestostring = "";
            nrodoc = "";
            status = "";
            numeroplanillaimp = "";
            docmodific = "";
            factura = "";
            autmodific = "";
            serie = "";
            codsustento = "";
            formadepago1 = "";
        }

        /// <summary>
        /// Blocking counterpart of CreateAsync with the same outcome: the keys are kept and the
        /// fields are filled only when Top1 finds a record.
        /// </summary>
        public DevolucionCompra(int coddevolucioncompra, int codempresa)
            : this()
        {
            this.coddevolucioncompra = coddevolucioncompra;
            this.codempresa = codempresa;
            var dto = ServiceLocator.DevolucionCompra.Top1(coddevolucioncompra, codempresa).GetAwaiter().GetResult();
            if (dto != null) Fill(dto);
        }

        /// <summary>
        /// Copies every DTO field and turns null strings into "". Only status is trimmed, so a
        /// padded value such as "A  " becomes "A" while other strings keep their spaces.
        /// </summary>
        private void Fill(DevolucionCompraDto dto)
        {
            coddevolucioncompra = dto.coddevolucioncompra;
            codproveedor = dto.codproveedor ?? "";
            fecemis = dto.fecemis;
            fecvenc = dto.fecvenc;
            condpago = dto.condpago;
            nrocontrol = dto.nrocontrol ?? "";
            descripcion = dto.descripcion ?? "";
            porcdescuento = dto.porcdescuento;
            descuento = dto.descuento;
            subtotal = dto.subtotal;
            impuesto = dto.impuesto;
            impuesto5 = dto.impuesto5;
            otro = dto.otro;
            total = dto.total;
            saldo = dto.saldo;
            impuestostring = dto.impuestostring ?? "";
            nrodoc = dto.nrodoc ?? "";
            codempresa = dto.codempresa;
            status = (dto.status ?? "").Trim();
            exento = dto.exento;
            tarifaiva = dto.tarifaiva;
            tarifaiva5 = dto.tarifaiva5;
            ice = dto.ice;
            irbp = dto.irbp;
            numeroplanillaimp = dto.numeroplanillaimp ?? "";
            codnotacredito = dto.codnotacredito;
            codpago = dto.codpago;
            docmodific = dto.docmodific ?? "";
            factura = dto.factura ?? "";
            autmodific = dto.autmodific ?? "";
            serie = dto.serie ?? "";
            codsustento = dto.codsustento ?? "";
            formadepago1 = dto.formadepago1 ?? "";
        }

        /// <summary>
        /// The blocking twins use GetAwaiter().GetResult(), which waits for the task and rethrows
        /// the original exception rather than wrapping it in an AggregateException.
        /// </summary>
        public int CantReg(int codempresa) => ServiceLocator.DevolucionCompra.CantReg(codempresa).GetAwaiter().GetResult();

        public DataTable ObtenerTodos(int codempresa)
        {
            var dt = BuildDt();
            var rows = ServiceLocator.DevolucionCompra.ObtenerTodos(codempresa).GetAwaiter().GetResult();
            foreach (var d in rows) AppendRow(dt, d);
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Page counting and slicing happen in the service. totalpaginas is copied from its result,
        /// and the table holds only the rows of the requested page.
        /// </summary>
        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            var page = ServiceLocator.DevolucionCompra.ObtenerTodosPaginado(codempresa, paginasolicitada, registrospagina).GetAwaiter().GetResult();
            totalpaginas = page.TotalPaginas;
            var dt = BuildDt();
            foreach (var d in page.Filas) AppendRow(dt, d);
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Static and offline: it only reshapes an already fetched result. The Rows.Add arguments
        /// are positional and must follow the column order above. Null strings become "" so those
        /// cells are never DBNull.
        /// </summary>
        public static DataTable TablaHistorial(DevolucionCompraHistorialResultDto r)
        {
            var dt = new DataTable("Historial");
            dt.Columns.Add("Codigo", typeof(int));
            dt.Columns.Add("Proveedor", typeof(string));
            dt.Columns.Add("Emision", typeof(DateTime));
            dt.Columns.Add("Estado", typeof(string));
            dt.Columns.Add("Factura", typeof(string));
            dt.Columns.Add("Serie", typeof(string));
            dt.Columns.Add("NotaCredito", typeof(string));
            dt.Columns.Add("Total", typeof(decimal));
            dt.Columns.Add("Saldo", typeof(decimal));
            dt.Columns.Add("Comentario", typeof(string));
            foreach (var x in r.Filas)
                dt.Rows.Add(x.Codigo, x.Proveedor ?? "", x.Emision, x.Estado ?? "", x.Factura ?? "", x.Serie ?? "", x.NotaCredito ?? "", x.Total, x.Saldo, x.Comentario ?? "");
            dt.AcceptChanges();
            return dt;
        }

        public bool ExisteCompraRelacionado(int codcompra, int codempresa) => ServiceLocator.DevolucionCompra.ExisteCompraRelacionado(codcompra, codempresa).GetAwaiter().GetResult();

        public bool ExisteReg(int coddevolucioncompra, int codempresa) => ServiceLocator.DevolucionCompra.ExisteReg(coddevolucioncompra, codempresa).GetAwaiter().GetResult();

        public void Agregar() => ServiceLocator.DevolucionCompra.Agregar(ToDto()).GetAwaiter().GetResult();

        public int ObtenerNumero(int codempresa) => ServiceLocator.DevolucionCompra.ObtenerNumero(codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Both outputs are copied straight from the service result for the given page size. The
        /// position calculation happens entirely there.
        /// </summary>
        public void ObtenerPosicion(int coddevolucioncompra, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            var p = ServiceLocator.DevolucionCompra.ObtenerPosicion(coddevolucioncompra, codempresa, registrospagina).GetAwaiter().GetResult();
            pagina = p.Pagina;
            fila = p.Fila;
        }

        public void Modificar() => ServiceLocator.DevolucionCompra.Modificar(ToDto()).GetAwaiter().GetResult();

        public void Eliminar(int coddevolucioncompra, int codempresa) => ServiceLocator.DevolucionCompra.Eliminar(coddevolucioncompra, codempresa).GetAwaiter().GetResult();

        public void AnularDevolucionCompra(int coddevolucioncompra, int codempresa) => ServiceLocator.DevolucionCompra.AnularDevolucionCompra(coddevolucioncompra, codempresa).GetAwaiter().GetResult();

        public DevolucionCompraGuardarAtomicoResultDto GuardarAtomico(DevolucionCompraGuardarAtomicoInputDto input) => ServiceLocator.DevolucionCompra.GuardarDevolucionCompraAtomico(input).GetAwaiter().GetResult();

        public DevolucionCompraOpResultDto EliminarAtomico(DevolucionCompraEliminarAtomicoInputDto input) => ServiceLocator.DevolucionCompra.EliminarDevolucionCompraAtomico(input).GetAwaiter().GetResult();

        public DevolucionCompraOpResultDto AnularAtomico(DevolucionCompraAnularAtomicoInputDto input) => ServiceLocator.DevolucionCompra.AnularDevolucionCompraAtomico(input).GetAwaiter().GetResult();

        public double PendienteDevolverCompra(int renglonorigen, int nroorigen, int codempresa) => ServiceLocator.DevolucionCompra.PendienteDevolverCompra(renglonorigen, nroorigen, codempresa).GetAwaiter().GetResult();

        public bool ExisteRegPagoRelacionado(int codpago, int codempresa) => ServiceLocator.DevolucionCompra.ExisteRegPagoRelacionado(codpago, codempresa).GetAwaiter().GetResult();

        public bool ExisteRegNotaCreditoRelacionada(int codnotacredito, int codempresa) => ServiceLocator.DevolucionCompra.ExisteRegNotaCreditoRelacionada(codnotacredito, codempresa).GetAwaiter().GetResult();

        public bool ExisteRegDevolucionCompraRelacionada(int codcompra, int codempresa) => ServiceLocator.DevolucionCompra.ExisteRegDevolucionCompraRelacionada(codcompra, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Rows.Add in AppendRow fills columns by position, so any change to this order must be
        /// mirrored there. impuesto5, exento, tarifaiva, tarifaiva5, ice and irbp have no column,
        /// so list tables do not carry them.
        /// </summary>
        private static DataTable BuildDt()
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("coddevolucioncompra", typeof(int));
            dt.Columns.AddDedup("codproveedor", typeof(string));
            dt.Columns.AddDedup("fecemis", typeof(DateTime));
            dt.Columns.AddDedup("fecvenc", typeof(DateTime));
            dt.Columns.AddDedup("condpago", typeof(int));
            dt.Columns.AddDedup("nrocontrol", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            // Amounts are stored as decimal here even though the properties and DTO use double;
            // AppendRow converts them.
            dt.Columns.AddDedup("porcdescuento", typeof(decimal));
            dt.Columns.AddDedup("descuento", typeof(decimal));
            dt.Columns.AddDedup("subtotal", typeof(decimal));
            dt.Columns.AddDedup("impuesto", typeof(decimal));
            dt.Columns.AddDedup("otro", typeof(decimal));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("saldo", typeof(decimal));
            dt.Columns.AddDedup("impuestostring", typeof(string));
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("nrodoc", typeof(string));
            dt.Columns.AddDedup("status", typeof(string));
            dt.Columns.AddDedup("numeroplanillaimp", typeof(string));
            dt.Columns.AddDedup("codnotacredito", typeof(int));
            dt.Columns.AddDedup("codpago", typeof(int));
            dt.Columns.AddDedup("docmodific", typeof(string));
            dt.Columns.AddDedup("factura", typeof(string));
            dt.Columns.AddDedup("autmodific", typeof(string));
            dt.Columns.AddDedup("serie", typeof(string));
            dt.Columns.AddDedup("codsustento", typeof(string));
            dt.Columns.AddDedup("formadepago1", typeof(string));
            return dt;
        }

        /// <summary>
        /// Each explicit double-to-decimal cast throws OverflowException for NaN, infinity or
        /// magnitudes beyond the decimal range, which aborts the whole table build. Ordinary values
        /// such as 12.5 convert unchanged.
        /// </summary>
        private static void AppendRow(DataTable dt, DevolucionCompraDto d)
        {
            dt.Rows.Add(
                d.coddevolucioncompra, d.codproveedor ?? "", d.fecemis, d.fecvenc, d.condpago, d.nrocontrol ?? "", d.descripcion ?? "",
                (decimal)d.porcdescuento, (decimal)d.descuento, (decimal)d.subtotal, (decimal)d.impuesto, (decimal)d.otro, (decimal)d.total, (decimal)d.saldo,
                d.impuestostring ?? "", d.codempresa, d.nrodoc ?? "", d.status ?? "", d.numeroplanillaimp ?? "", d.codnotacredito, d.codpago,
                d.docmodific ?? "", d.factura ?? "", d.autmodific ?? "", d.serie ?? "", d.codsustento ?? "", d.formadepago1 ?? "");
        }

        /// <summary>
        /// Unlike the DataTable, this carries every field, including the tax fields. Strings are
        /// coalesced again because the public setters accept null after construction.
        /// </summary>
        private DevolucionCompraDto ToDto() => new DevolucionCompraDto
        {
            coddevolucioncompra = coddevolucioncompra,
            codproveedor = codproveedor ?? "",
            fecemis = fecemis,
            fecvenc = fecvenc,
            condpago = condpago,
            nrocontrol = nrocontrol ?? "",
            descripcion = descripcion ?? "",
            porcdescuento = porcdescuento,
            descuento = descuento,
            subtotal = subtotal,
            impuesto = impuesto,
            impuesto5 = impuesto5,
            otro = otro,
            total = total,
            saldo = saldo,
            impuestostring = impuestostring ?? "",
            nrodoc = nrodoc ?? "",
            codempresa = codempresa,
            status = status ?? "",
            exento = exento,
            tarifaiva = tarifaiva,
            tarifaiva5 = tarifaiva5,
            ice = ice,
            irbp = irbp,
            numeroplanillaimp = numeroplanillaimp ?? "",
            codnotacredito = codnotacredito,
            codpago = codpago,
            docmodific = docmodific ?? "",
            factura = factura ?? "",
            autmodific = autmodific ?? "",
            serie = serie ?? "",
            codsustento = codsustento ?? "",
            formadepago1 = formadepago1 ?? ""
        };

        /// <summary>
        /// A new client is built on every call. The caller's strsql and strsql2 are passed
        /// unchanged, together with fixed strings for the entity and two column names, and the page
        /// count comes back through the out parameter.
        /// </summary>
        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            var api = new BusquedaSeguraApiClient(null);
            return api.ObtenerPaginadaLegacy("devolucion-compra", strsql, strsql2, "coddevolucioncompra", "fecemis", codempresa, paginasolicitada, registrospagina, out totalpaginas);
        }

        /// <summary>
        /// A null input yields an empty table with no columns. Columns are typed object because the
        /// JSON cells carry no schema. Each row copies up to the shorter of the column count and
        /// the row length: with 3 columns, a 2-cell row leaves the third cell DBNull, and a 4-cell
        /// row drops its fourth cell.
        /// </summary>
        private static DataTable PaginadoTablaToDt(DevolucionCompraPaginadoTablaDto t)
        {
            var dt = new DataTable();
            if (t == null) return dt;
            foreach (var c in t.Columnas) dt.Columns.AddDedup(c, typeof(object));
            foreach (var row in t.Filas)
            {
                var r = dt.NewRow();
                for (var i = 0; i < t.Columnas.Count && i < row.Count; i++) r[i] = PaginadoUnwrap(row[i]);
                dt.Rows.Add(r);
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Cells that come from JSON deserialization arrive as JsonElement and are converted to
        /// plain CLR values here. A null becomes DBNull, and any other non-JsonElement value passes
        /// through unchanged.
        /// </summary>
        private static object PaginadoUnwrap(object v)
        {
            if (v == null) return DBNull.Value;
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.Null:
                        return DBNull.Value;
                    case JsonValueKind.True:
                        return true;
                    case JsonValueKind.False:
                        return false;
                    case JsonValueKind.Number:
                        // Integral numbers that fit in a long return as long, and the rest return
                        // as double. For example, 42 gives 42L and 42.5 gives 42.5.
                        if (je.TryGetInt64(out var l)) return l;
                        return je.GetDouble();
                    case JsonValueKind.String:
                        // A string in ISO 8601 form comes back as a DateTime, so date-looking text
                        // changes type. Any other text stays a string.
                        if (je.TryGetDateTime(out var dt)) return dt;
                        return je.GetString() ?? "";
                    default:
                        // Arrays and objects come back as their raw JSON text.
                        return je.GetRawText() ?? "";
                }
            }
            return v;
        }
    }
}
