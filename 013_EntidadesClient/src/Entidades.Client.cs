/*
 * Exposes the DescuadreContable read and repair operations as DataTables and ints by calling
 * ServiceLocator.DescuadreContable, whose interface DescuadreContableApiClient implements with
 * HTTP GET and POST calls to api/descuadre-contable routes. Each read returns a DTO of column
 * names and rows of values, and ToDt with Unwrap rebuilds it into a DataTable whose columns are
 * all typed object. DescuadreContableLog holds the fields of one log record and inserts them
 * through the same service to get a codlog. Its later mark-as-repaired and mark-as-ignored calls
 * reuse that codlog. Each synchronous method in DescuadreContable and DescuadreContableLog blocks
 * on its async counterpart or on the service task.
 */
using System;
using System.Data;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente Remotting de <c>DescuadreContable</c>. Convierte el contrato
    /// JSON-safe de cada método de lectura en un <see cref="DataTable"/>
    /// con el mismo shape en el cliente (columnas + filas) que el servidor
    /// devolvía directo, así ningún <c>frmDescuadreContable*</c> necesita
    /// cambiar su lógica — solo la capa de datos. Reparaciones (write)
    /// mapean 1:1 a endpoints POST.
    /// </summary>
    public class DescuadreContable
    {
        // ---- Métodos async (capa de transporte único: Service Locator → HTTP) ----

        public async Task<DataTable> ListarAsync(int codempresa, int anio, string familias, decimal tolerancia)
            => ToDt(await ServiceLocator.DescuadreContable.Listar(codempresa, anio, familias, tolerancia).ConfigureAwait(false));

        /// <summary>
        /// Every read wrapper here follows the same pattern as ListarAsync. It awaits the service
        /// call with ConfigureAwait(false), so ToDt runs without going back to the caller's
        /// synchronization context, and any exception from the service call reaches the caller
        /// unchanged.
        /// </summary>
        public async Task<DataTable> ListarAsientoVsDocumentoAsync(int codempresa, int anio, decimal tolerancia)
            => ToDt(await ServiceLocator.DescuadreContable.ListarAsientoVsDocumento(codempresa, anio, tolerancia).ConfigureAwait(false));

        public async Task<DataTable> ListarNCSeguroCajaAsync(int codempresa, int anio)
            => ToDt(await ServiceLocator.DescuadreContable.ListarNCSeguroCaja(codempresa, anio).ConfigureAwait(false));

        public async Task<DataTable> ListarReversosAsync(int codempresa, int anio)
            => ToDt(await ServiceLocator.DescuadreContable.ListarReversos(codempresa, anio).ConfigureAwait(false));

        public async Task<DataTable> ListarCajaVsBancoAsync(int codempresa, int anio)
            => ToDt(await ServiceLocator.DescuadreContable.ListarCajaVsBanco(codempresa, anio).ConfigureAwait(false));

        public async Task<DataTable> ListarCancelPairDEVAsync(int codempresa, int anio)
            => ToDt(await ServiceLocator.DescuadreContable.ListarCancelPairDEV(codempresa, anio).ConfigureAwait(false));

        public async Task<DataTable> ListarCajaSaldoAsync(int codempresa, int anio)
            => ToDt(await ServiceLocator.DescuadreContable.ListarCajaSaldo(codempresa, anio).ConfigureAwait(false));

        public async Task<DataTable> ListarSaldoCuentaPeriodoAsync(int codempresa, int anio)
            => ToDt(await ServiceLocator.DescuadreContable.ListarSaldoCuentaPeriodo(codempresa, anio).ConfigureAwait(false));

        public async Task<DataTable> ListarCobroRecaudacionAsync(int codempresa, int anio)
            => ToDt(await ServiceLocator.DescuadreContable.ListarCobroRecaudacion(codempresa, anio).ConfigureAwait(false));

        public async Task<DataTable> ListarCuentaBancoAsync(int codempresa, int anio)
            => ToDt(await ServiceLocator.DescuadreContable.ListarCuentaBanco(codempresa, anio).ConfigureAwait(false));

        public async Task<DataTable> ListarPlanMonetarioAsync(int codempresa, int anio)
            => ToDt(await ServiceLocator.DescuadreContable.ListarPlanMonetario(codempresa, anio).ConfigureAwait(false));

        public async Task<DataTable> ListarAlertasContablesAsync(int codempresa, int anio)
            => ToDt(await ServiceLocator.DescuadreContable.ListarAlertasContables(codempresa, anio).ConfigureAwait(false));

        /// <summary>
        /// Unlike the other reads, this one is keyed by a comprobante number instead of a year, but
        /// the result still goes through ToDt and has the same all-object column layout.
        /// </summary>
        public async Task<DataTable> ObtenerDetalleComprobanteAsync(int codempresa, int numerocomprobante)
            => ToDt(await ServiceLocator.DescuadreContable.ObtenerDetalleComprobante(codempresa, numerocomprobante).ConfigureAwait(false));

        /// <summary>
        /// Repair wrappers return the service's int as is. A null usuario is sent as "DESCONOCIDO",
        /// so the DTO never carries a null user.
        /// </summary>
        public async Task<int> RepararNCSeguroCaja_VincularAsync(int codempresa, int codDevolucionFactura, string usuario)
            => await ServiceLocator.DescuadreContable.RepararNCSeguroCaja(new RepararNCSeguroCajaInputDto
            {
                codempresa = codempresa, codDevolucionFactura = codDevolucionFactura, usuario = usuario ?? "DESCONOCIDO"
            }).ConfigureAwait(false);

        /// <summary>
        /// codmovimiento is a long while codDevolucionFactura stays an int, which matches the DTO
        /// fields they are copied into.
        /// </summary>
        public async Task<int> RepararMCBan1AsDevAsync(int codempresa, long codmovimiento, int codDevolucionFactura, string usuario)
            => await ServiceLocator.DescuadreContable.RepararMCBan1AsDev(new RepararMCBan1AsDevInputDto
            {
                codempresa = codempresa, codmovimiento = codmovimiento, codDevolucionFactura = codDevolucionFactura, usuario = usuario ?? "DESCONOCIDO"
            }).ConfigureAwait(false);

        /// <summary>
        /// A null codcaja is sent as an empty string rather than null. Any check on an empty code
        /// is left to whatever consumes the DTO.
        /// </summary>
        public async Task<int> RepararCajaSaldoAsync(int codempresa, string codcaja, string usuario)
            => await ServiceLocator.DescuadreContable.RepararCajaSaldo(new RepararCajaSaldoInputDto
            {
                codempresa = codempresa, codcaja = codcaja ?? "", usuario = usuario ?? "DESCONOCIDO"
            }).ConfigureAwait(false);

        public async Task<int> RepararCancelPairAnularIAsync(int codempresa, long codmovimientoI, long codmovimientoE, string usuario)
            => await ServiceLocator.DescuadreContable.RepararCancelPairAnularI(new RepararCancelPairInputDto
            {
                codempresa = codempresa, codmovimientoI = codmovimientoI, codmovimientoE = codmovimientoE, usuario = usuario ?? "DESCONOCIDO"
            }).ConfigureAwait(false);

        /// <summary>
        /// A null codcuentabancaria becomes an empty string, the same as codcaja in
        /// RepararCajaSaldoAsync.
        /// </summary>
        public async Task<int> RepararCuentaBancoAsync(int codempresa, string codcuentabancaria, string usuario)
            => await ServiceLocator.DescuadreContable.RepararCuentaBanco(new RepararCuentaBancoInputDto
            {
                codempresa = codempresa, codcuentabancaria = codcuentabancaria ?? "", usuario = usuario ?? "DESCONOCIDO"
            }).ConfigureAwait(false);

        /// <summary>
        /// A null codcuenta becomes an empty string, and a null usuario becomes "DESCONOCIDO", as
        /// in the other repairs.
        /// </summary>
        public async Task<int> RepararPlanMonetarioAsync(int codempresa, string codcuenta, string usuario)
            => await ServiceLocator.DescuadreContable.RepararPlanMonetario(new RepararPlanMonetarioInputDto
            {
                codempresa = codempresa, codcuenta = codcuenta ?? "", usuario = usuario ?? "DESCONOCIDO"
            }).ConfigureAwait(false);

        // ---- Conveniencias sync (delegan a la misma capa async) ----
        public DataTable Listar(int codempresa, int anio, string familias, decimal tolerancia)
            => ListarAsync(codempresa, anio, familias, tolerancia).GetAwaiter().GetResult();
        /// <summary>
        /// Each sync read blocks the calling thread with GetAwaiter().GetResult() until the async
        /// version finishes. Unlike .Result, this rethrows the original exception rather than
        /// wrapping it in an AggregateException.
        /// </summary>
        public DataTable ListarAsientoVsDocumento(int codempresa, int anio, decimal tolerancia)
            => ListarAsientoVsDocumentoAsync(codempresa, anio, tolerancia).GetAwaiter().GetResult();
        public DataTable ListarNCSeguroCaja(int codempresa, int anio)
            => ListarNCSeguroCajaAsync(codempresa, anio).GetAwaiter().GetResult();
        public DataTable ListarReversos(int codempresa, int anio)
            => ListarReversosAsync(codempresa, anio).GetAwaiter().GetResult();
        public DataTable ListarCajaVsBanco(int codempresa, int anio)
            => ListarCajaVsBancoAsync(codempresa, anio).GetAwaiter().GetResult();
        public DataTable ListarCancelPairDEV(int codempresa, int anio)
            => ListarCancelPairDEVAsync(codempresa, anio).GetAwaiter().GetResult();
        public DataTable ListarCajaSaldo(int codempresa, int anio)
            => ListarCajaSaldoAsync(codempresa, anio).GetAwaiter().GetResult();
        public DataTable ListarSaldoCuentaPeriodo(int codempresa, int anio)
            => ListarSaldoCuentaPeriodoAsync(codempresa, anio).GetAwaiter().GetResult();
        public DataTable ListarCobroRecaudacion(int codempresa, int anio)
            => ListarCobroRecaudacionAsync(codempresa, anio).GetAwaiter().GetResult();
        public DataTable ListarCuentaBanco(int codempresa, int anio)
            => ListarCuentaBancoAsync(codempresa, anio).GetAwaiter().GetResult();
        public DataTable ListarPlanMonetario(int codempresa, int anio)
            => ListarPlanMonetarioAsync(codempresa, anio).GetAwaiter().GetResult();
        public DataTable ListarAlertasContables(int codempresa, int anio)
            => ListarAlertasContablesAsync(codempresa, anio).GetAwaiter().GetResult();
        public DataTable ObtenerDetalleComprobante(int codempresa, int numerocomprobante)
            => ObtenerDetalleComprobanteAsync(codempresa, numerocomprobante).GetAwaiter().GetResult();
        /// <summary>
        /// Sync repairs block the same way, and they inherit the null-to-default substitutions of
        /// their async versions.
        /// </summary>
        public int RepararNCSeguroCaja_Vincular(int codempresa, int codDevolucionFactura, string usuario)
            => RepararNCSeguroCaja_VincularAsync(codempresa, codDevolucionFactura, usuario).GetAwaiter().GetResult();
        public int RepararMCBan1AsDev(int codempresa, long codmovimiento, int codDevolucionFactura, string usuario)
            => RepararMCBan1AsDevAsync(codempresa, codmovimiento, codDevolucionFactura, usuario).GetAwaiter().GetResult();
        public int RepararCajaSaldo(int codempresa, string codcaja, string usuario)
            => RepararCajaSaldoAsync(codempresa, codcaja, usuario).GetAwaiter().GetResult();
        public int RepararCancelPairAnularI(int codempresa, long codmovimientoI, long codmovimientoE, string usuario)
            => RepararCancelPairAnularIAsync(codempresa, codmovimientoI, codmovimientoE, usuario).GetAwaiter().GetResult();
        public int RepararCuentaBanco(int codempresa, string codcuentabancaria, string usuario)
            => RepararCuentaBancoAsync(codempresa, codcuentabancaria, usuario).GetAwaiter().GetResult();
        public int RepararPlanMonetario(int codempresa, string codcuenta, string usuario)
            => RepararPlanMonetarioAsync(codempresa, codcuenta, usuario).GetAwaiter().GetResult();


        /// <summary>
        /// Convierte el contrato JSON-safe (Columnas + Filas) en DataTable.
        /// Cada celda entra como <see cref="JsonElement"/> porque el contrato
        /// es <c>List&lt;List&lt;object&gt;&gt;</c>; desenvolvemos según
        /// <see cref="JsonValueKind"/>: números como long o double,
        /// strings como string, booleanos como bool y null como DBNull.
        /// </summary>
        private static DataTable ToDt(DescuadreContableTablaDto src)
        {
            // A fresh table is built on each call, so callers never share a DataTable between
            // calls.
            var dt = new DataTable();
            // A null DTO or null column list yields a table with no columns and no rows, so
            // callers get an empty table instead of null.
            if (src == null || src.Columnas == null) return dt;
            // Every column is typed object, so each cell keeps the CLR type that Unwrap chose for
            // it. For example, one column can hold a long in one row and DBNull in another.
            foreach (var c in src.Columnas) dt.Columns.AddDedup(c, typeof(object));
            // With columns but no Filas, the table keeps its column layout and has zero rows.
            if (src.Filas == null) { dt.AcceptChanges(); return dt; }
            foreach (var row in src.Filas)
            {
                // The buffer is sized by the column count, not the row length, so a row can be
                // shorter or longer than the header.
                var values = new object[dt.Columns.Count];
                // With 3 columns and a 2-cell row, slot 2 stays null in the array. With a 5-cell
                // row, cells 3 and 4 are dropped.
                for (int i = 0; i < dt.Columns.Count && i < row.Count; i++)
                    values[i] = Unwrap(row[i]);
                // Rows.Add leaves each new row in the Added state.
                dt.Rows.Add(values);
            }
            // AcceptChanges moves every row to Unchanged, so the table reports no pending edits,
            // as if it had been loaded straight from a data source.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Cells usually arrive as JsonElement because the DTO declares them as object. Any other
        /// value is returned as it is.
        /// </summary>
        private static object Unwrap(object v)
        {
            // A null cell becomes DBNull.Value, which is the null marker DataTable consumers check
            // for.
            if (v == null) return DBNull.Value;
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    // GetString cannot return null for a String kind, but the fallback still
                    // guarantees a non-null string.
                    case JsonValueKind.String: return je.GetString() ?? "";
                    case JsonValueKind.Number:
                        // Integers are tried first, so 42 becomes a long 42, while 3.5 fails
                        // TryGetInt64 and becomes a double 3.5.
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDouble(out var d)) return d;
                        // A number that neither parse accepts falls back to its raw JSON text, so
                        // the value is kept as a string rather than lost.
                        return je.GetRawText();
                    case JsonValueKind.True:  return true;
                    case JsonValueKind.False: return false;
                    case JsonValueKind.Null:  return DBNull.Value;
                    // Objects, arrays and undefined values are stored as their raw JSON text, for
                    // example "[1,2]", instead of being expanded into columns.
                    default:                  return je.GetRawText();
                }
            }
            // Values that are not JsonElement, such as values already materialized by another
            // deserializer, pass through untouched.
            return v;
        }
    }

    /// <summary>
    /// Cliente API de descuadre contable sobre HTTP. Si ocurre un error el
    /// cliente se entera porque la respuesta HTTP no-2xx lanza una excepción
    /// en lugar de devolver una tabla vacía.
    /// </summary>
    public class DescuadreContableApiClient : IDescuadreContableService
    {
        /// <summary>
        /// Every request uses a relative path, so this HttpClient must have a BaseAddress set, or
        /// the calls throw InvalidOperationException.
        /// </summary>
        private readonly System.Net.Http.HttpClient _http;

        /// <summary>
        /// The parameterless constructor delegates to the shared HttpFactory.Instance, so all
        /// instances built this way use that one client.
        /// </summary>
        public DescuadreContableApiClient() : this(HttpFactory.Instance) { }
        /// <summary>
        /// An explicit client lets tests or hosts inject their own handler. Passing null throws at
        /// construction instead of on the first request.
        /// </summary>
        public DescuadreContableApiClient(System.Net.Http.HttpClient http)
            => _http = http ?? throw new ArgumentNullException(nameof(http));

        /// <summary>
        /// familias is URL-escaped, and null becomes an empty value. tolerancia uses the invariant
        /// culture, so 0.01 is sent as "0.01" even when the current culture would write "0,01".
        /// </summary>
        public Task<DescuadreContableTablaDto> Listar(int codempresa, int anio, string familias, decimal tolerancia)
            => GetTabla($"api/descuadre-contable/listar?codempresa={codempresa}&anio={anio}&familias={Uri.EscapeDataString(familias ?? "")}&tolerancia={tolerancia.ToString(System.Globalization.CultureInfo.InvariantCulture)}");

        /// <summary>
        /// The same invariant formatting applies to tolerancia here, which keeps the query string
        /// independent of the machine's regional settings.
        /// </summary>
        public Task<DescuadreContableTablaDto> ListarAsientoVsDocumento(int codempresa, int anio, decimal tolerancia)
            => GetTabla($"api/descuadre-contable/asiento-vs-documento?codempresa={codempresa}&anio={anio}&tolerancia={tolerancia.ToString(System.Globalization.CultureInfo.InvariantCulture)}");

        /// <summary>
        /// Most of the reads that follow differ only in route segment and share the codempresa and
        /// anio query parameters.
        /// </summary>
        public Task<DescuadreContableTablaDto> ListarNCSeguroCaja(int codempresa, int anio)
            => GetTabla($"api/descuadre-contable/nc-seguro-caja?codempresa={codempresa}&anio={anio}");

        public Task<DescuadreContableTablaDto> ListarReversos(int codempresa, int anio)
            => GetTabla($"api/descuadre-contable/reversos?codempresa={codempresa}&anio={anio}");

        public Task<DescuadreContableTablaDto> ListarCajaVsBanco(int codempresa, int anio)
            => GetTabla($"api/descuadre-contable/caja-vs-banco?codempresa={codempresa}&anio={anio}");

        public Task<DescuadreContableTablaDto> ListarCancelPairDEV(int codempresa, int anio)
            => GetTabla($"api/descuadre-contable/cancel-pair-dev?codempresa={codempresa}&anio={anio}");

        public Task<DescuadreContableTablaDto> ListarCajaSaldo(int codempresa, int anio)
            => GetTabla($"api/descuadre-contable/caja-saldo?codempresa={codempresa}&anio={anio}");

        public Task<DescuadreContableTablaDto> ListarSaldoCuentaPeriodo(int codempresa, int anio)
            => GetTabla($"api/descuadre-contable/saldo-cuenta-periodo?codempresa={codempresa}&anio={anio}");

        public Task<DescuadreContableTablaDto> ListarCobroRecaudacion(int codempresa, int anio)
            => GetTabla($"api/descuadre-contable/cobro-recaudacion?codempresa={codempresa}&anio={anio}");

        public Task<DescuadreContableTablaDto> ListarCuentaBanco(int codempresa, int anio)
            => GetTabla($"api/descuadre-contable/cuenta-banco?codempresa={codempresa}&anio={anio}");

        public Task<DescuadreContableTablaDto> ListarPlanMonetario(int codempresa, int anio)
            => GetTabla($"api/descuadre-contable/plan-monetario?codempresa={codempresa}&anio={anio}");

        public Task<DescuadreContableTablaDto> ListarAlertasContables(int codempresa, int anio)
            => GetTabla($"api/descuadre-contable/alertas-contables?codempresa={codempresa}&anio={anio}");

        /// <summary>
        /// This detail route takes numerocomprobante instead of anio.
        /// </summary>
        public Task<DescuadreContableTablaDto> ObtenerDetalleComprobante(int codempresa, int numerocomprobante)
            => GetTabla($"api/descuadre-contable/detalle-comprobante?codempresa={codempresa}&numerocomprobante={numerocomprobante}");

        /// <summary>
        /// Each repair posts its DTO as JSON to a fixed route and expects a bare JSON integer back.
        /// </summary>
        public Task<int> RepararNCSeguroCaja(RepararNCSeguroCajaInputDto input)
            => PostInt("api/descuadre-contable/reparar-nc-seguro-caja", input);
        public Task<int> RepararMCBan1AsDev(RepararMCBan1AsDevInputDto input)
            => PostInt("api/descuadre-contable/reparar-mc-ban1-as-dev", input);
        public Task<int> RepararCajaSaldo(RepararCajaSaldoInputDto input)
            => PostInt("api/descuadre-contable/reparar-caja-saldo", input);
        /// <summary>
        /// This is the only route whose path is shorter than its method name:
        /// RepararCancelPairAnularI maps to reparar-cancel-pair.
        /// </summary>
        public Task<int> RepararCancelPairAnularI(RepararCancelPairInputDto input)
            => PostInt("api/descuadre-contable/reparar-cancel-pair", input);
        public Task<int> RepararCuentaBanco(RepararCuentaBancoInputDto input)
            => PostInt("api/descuadre-contable/reparar-cuenta-banco", input);
        public Task<int> RepararPlanMonetario(RepararPlanMonetarioInputDto input)
            => PostInt("api/descuadre-contable/reparar-plan-monetario", input);

        /// <summary>
        /// The log operations use the same POST-and-int pattern. The int that LogInsertar returns
        /// is what DescuadreContableLog stores as codlog.
        /// </summary>
        public Task<int> LogInsertar(DescuadreContableLogInsertarInputDto input)
            => PostInt("api/descuadre-contable/log-insertar", input);
        public Task<int> LogMarcarReparado(DescuadreContableLogMarcarInputDto input)
            => PostInt("api/descuadre-contable/log-marcar-reparado", input);
        public Task<int> LogMarcarIgnorado(DescuadreContableLogMarcarInputDto input)
            => PostInt("api/descuadre-contable/log-marcar-ignorado", input);

        /// <summary>
        /// This is the shared GET path for all table reads. It issues one request and deserializes
        /// one DescuadreContableTablaDto.
        /// </summary>
        private async Task<DescuadreContableTablaDto> GetTabla(string url)
        {
            // The response is disposed when the method exits, which releases the connection after
            // the body has been read.
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            // Any non-2xx status throws HttpRequestException here, so an error never looks like an
            // empty result.
            resp.EnsureSuccessStatusCode();
            // A literal JSON null body deserializes to null and is replaced by an empty DTO, which
            // ToDt then turns into an empty table.
            return await resp.Content.ReadFromJsonAsync<DescuadreContableTablaDto>().ConfigureAwait(false)
                ?? new DescuadreContableTablaDto();
        }

        /// <summary>
        /// This is the shared POST path. It serializes body to JSON and reads the response body as
        /// an int.
        /// </summary>
        private async Task<int> PostInt(string url, object body)
        {
            // PostAsJsonAsync serializes body using its runtime type, so every field of the passed
            // DTO is sent.
            using var resp = await _http.PostAsJsonAsync(url, body).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A body that is not a JSON number makes deserialization throw rather than return 0.
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Cliente para el log persistente <c>DESCUADRECONTABLE_LOG</c>. El form
    /// de descuadre arma una instancia por fila "no cuadrada" y llama a
    /// <see cref="InsertarAsync"/>. <see cref="MarcarReparadoAsync"/> /
    /// <see cref="MarcarIgnoradoAsync"/> marcan el registro como reparado
    /// o ignorado.
    /// </summary>
    public class DescuadreContableLog
    {
        /// <summary>
        /// These family codes name the mismatch categories a record can belong to, and they match
        /// the data-layer families in DescuadreContable.
        /// </summary>
        public const string FAMILIA_ASIENTO_INTERNO      = "ASIENTO_INTERNO";
        public const string FAMILIA_ASIENTO_VS_DOCUMENTO = "ASIENTO_VS_DOCUMENTO";
        public const string FAMILIA_NC_SEGURO_CAJA       = "NC_SEGURO_CAJA";
        public const string FAMILIA_CAJA_VS_BANCO        = "CAJA_VS_BANCO";
        public const string FAMILIA_CANCEL_PAIR_DEV      = "CANCEL_PAIR_DEV";
        public const string FAMILIA_CAJA_SALDO           = "CAJA_SALDO";
        public const string FAMILIA_REVERSOS             = "REVERSOS";
        public const string FAMILIA_SALDO_CUENTA_PERIODO = "SALDO_CUENTA_PERIODO";
        public const string FAMILIA_COBRO_RECAUDACION    = "COBRO_RECAUDACION";
        public const string FAMILIA_CUENTA_BANCO         = "CUENTA_BANCO";
        public const string FAMILIA_PLAN_MONETARIO       = "PLAN_MONETARIO";

        /// <summary>
        /// Severity values. InsertarAsync and Insertar substitute SEVERIDAD_MEDIA when severidad is
        /// null.
        /// </summary>
        public const string SEVERIDAD_ALTA  = "ALTA";
        public const string SEVERIDAD_MEDIA = "MEDIA";
        public const string SEVERIDAD_BAJA  = "BAJA";

        /// <summary>
        /// Status values. Neither insert method sends estado, so whatever status a new record gets
        /// is decided by the service.
        /// </summary>
        public const string ESTADO_PENDIENTE = "PENDIENTE";
        public const string ESTADO_REPARADO  = "REPARADO";
        public const string ESTADO_IGNORADO  = "IGNORADO";

        /// <summary>
        /// codlog is 0 until set or filled by an insert. The mark methods send whatever value it
        /// holds, so an insert normally comes first.
        /// </summary>
        public int      codlog             { get; set; }
        /// <summary>
        /// fechadeteccion and fechareparacion are not sent by any method here. They are there to be
        /// filled in by the caller.
        /// </summary>
        public DateTime fechadeteccion     { get; set; }
        public DateTime? fechareparacion   { get; set; }
        public int      codempresa         { get; set; }
        public string   familia            { get; set; }
        public string   subtipo            { get; set; }
        public string   origen             { get; set; }
        /// <summary>
        /// Nullable fields such as nroorigen and the totals are sent as null when unset, instead of
        /// being coerced to 0.
        /// </summary>
        public long?    nroorigen          { get; set; }
        public int?     numerocomprobante  { get; set; }
        public DateTime? fechadoc          { get; set; }
        public decimal? totalesperado      { get; set; }
        public decimal? totalreal          { get; set; }
        public decimal? diff               { get; set; }
        public string   severidad          { get; set; }
        public string   estado             { get; set; }
        public string   usuariodeteccion   { get; set; }
        public string   usuarioreparacion  { get; set; }
        public string   observaciones      { get; set; }
        public string   sugerencia         { get; set; }
        public string   sparametros        { get; set; }
        /// <summary>
        /// auxiliard is typically filled from CrearAuxiliarIdempotente, so the same detected case
        /// produces the same value each time.
        /// </summary>
        public string   auxiliard          { get; set; }

        /// <summary>
        /// Genera un valor determinista para <c>AUXILIARD</c>: el mismo
        /// quinteto (empresa, familia, subtipo, origen, nroorigen) siempre
        /// produce el mismo valor, todo ASCII. La parte útil son los primeros
        /// 16 bytes del SHA-256 del tuplo (32 hex chars), NO
        /// <c>string.GetHashCode()</c>, que aleatoriza su semilla entre
        /// procesos. El prefijo va en mayúsculas, con "DESC" por defecto y
        /// truncado a 16 caracteres.
        /// </summary>
        public static string CrearAuxiliarIdempotente(string prefijo, int empresa, string familia, string subtipo, string origen, long? numeroOrigen)
        {
            // U+001F (ASCII Unit Separator): impide que dos tuplos distintos
            // compartan el mismo hash por concatenar los componentes.
            const string SEP = "\u001F";
            // Without the separator, the pairs ("ab","c") and ("a","bc") would both join to "abc".
            // A null component becomes an empty string, so null and "" hash the same.
            var tuplo = string.Join(
                SEP,
                empresa.ToString(System.Globalization.CultureInfo.InvariantCulture),
                familia ?? "",
                subtipo ?? "",
                origen ?? "",
                numeroOrigen?.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? "");

            // SHA-256 produces 32 bytes, of which only the first 16 are used below.
            byte[] digest;
            using (var sha = System.Security.Cryptography.SHA256.Create())
                digest = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(tuplo));

            // Sixteen bytes at two hex characters each gives 32 characters, which is the capacity
            // reserved here.
            var sb = new System.Text.StringBuilder(32);
            // "x2" writes lowercase hex with a leading zero, so byte 0x0A becomes "0a" and every
            // byte adds exactly two characters.
            for (int i = 0; i < 16; i++) sb.Append(digest[i].ToString("x2", System.Globalization.CultureInfo.InvariantCulture));
            // A null or blank prefix becomes "DESC". Otherwise the prefix is trimmed and
            // uppercased, so " desc " also becomes "DESC".
            var pref = string.IsNullOrWhiteSpace(prefijo) ? "DESC" : prefijo.Trim().ToUpperInvariant();
            // A 21-character prefix such as "abcdefghijklmnopqrstu" becomes "ABCDEFGHIJKLMNOP",
            // which caps the result at 16 + 1 + 32 = 49 characters.
            if (pref.Length > 16) pref = pref.Substring(0, 16);

            // The prefix is not part of the hashed tuple, so the same tuple with different
            // prefixes shares the same hex part.
            return pref + "-" + sb.ToString();
        }

        /// <summary>
        /// This method sends every descriptive field except codlog, the two dates, estado and
        /// usuarioreparacion, then stores the new id on this instance.
        /// </summary>
        public async Task<int> InsertarAsync()
        {
            // Only the DTO gets the default severity. The severidad property of this instance
            // stays null if it was null.
            var newCodlog = await ServiceLocator.DescuadreContable.LogInsertar(new DescuadreContableLogInsertarInputDto
            {
                codempresa        = codempresa,
                familia           = familia,
                subtipo           = subtipo,
                origen            = origen,
                nroorigen         = nroorigen,
                numerocomprobante = numerocomprobante,
                fechadoc          = fechadoc,
                totalesperado     = totalesperado,
                totalreal         = totalreal,
                diff              = diff,
                severidad         = severidad ?? SEVERIDAD_MEDIA,
                usuariodeteccion  = usuariodeteccion,
                observaciones     = observaciones,
                sugerencia        = sugerencia,
                sparametros       = sparametros,
                auxiliard         = auxiliard
            }).ConfigureAwait(false);
            // Storing the id here is what lets MarcarReparadoAsync and MarcarIgnoradoAsync address
            // the row just inserted.
            codlog = newCodlog;
            return codlog;
        }

        /// <summary>
        /// obs is sent exactly as given, including null. Only usuario is replaced by a default.
        /// </summary>
        public async Task<int> MarcarReparadoAsync(string usuario, string obs)
            => await ServiceLocator.DescuadreContable.LogMarcarReparado(new DescuadreContableLogMarcarInputDto
            {
                codempresa = codempresa, codlog = codlog, usuario = usuario ?? "DESCONOCIDO", texto = obs
            }).ConfigureAwait(false);

        /// <summary>
        /// Unlike obs in MarcarReparadoAsync, a null motivo is sent as an empty string.
        /// </summary>
        public async Task<int> MarcarIgnoradoAsync(string usuario, string motivo)
            => await ServiceLocator.DescuadreContable.LogMarcarIgnorado(new DescuadreContableLogMarcarInputDto
            {
                codempresa = codempresa, codlog = codlog, usuario = usuario ?? "DESCONOCIDO", texto = motivo ?? ""
            }).ConfigureAwait(false);

        // ---- Síncronos ----
        public int Insertar()
        {
            // This builds the same DTO as InsertarAsync, field for field, so a change to the field
            // mapping has to be made in both methods.
            codlog = ServiceLocator.DescuadreContable.LogInsertar(new DescuadreContableLogInsertarInputDto
            {
                codempresa = codempresa, familia = familia, subtipo = subtipo, origen = origen,
                nroorigen = nroorigen, numerocomprobante = numerocomprobante, fechadoc = fechadoc,
                totalesperado = totalesperado, totalreal = totalreal, diff = diff,
                severidad = severidad ?? SEVERIDAD_MEDIA, usuariodeteccion = usuariodeteccion,
                observaciones = observaciones, sugerencia = sugerencia, sparametros = sparametros, auxiliard = auxiliard
            }).GetAwaiter().GetResult();
            // codlog has already been assigned from the blocking call, so the returned value and
            // the stored id are the same.
            return codlog;
        }

        /// <summary>
        /// This blocks on the same service call as MarcarReparadoAsync, with the same null handling
        /// for usuario and obs.
        /// </summary>
        public int MarcarReparado(string usuario, string obs)
            => ServiceLocator.DescuadreContable.LogMarcarReparado(new DescuadreContableLogMarcarInputDto
            { codempresa = codempresa, codlog = codlog, usuario = usuario ?? "DESCONOCIDO", texto = obs }).GetAwaiter().GetResult();

        /// <summary>
        /// This blocks on the same service call as MarcarIgnoradoAsync, and a null motivo again
        /// becomes an empty string.
        /// </summary>
        public int MarcarIgnorado(string usuario, string motivo)
            => ServiceLocator.DescuadreContable.LogMarcarIgnorado(new DescuadreContableLogMarcarInputDto
            { codempresa = codempresa, codlog = codlog, usuario = usuario ?? "DESCONOCIDO", texto = motivo ?? "" }).GetAwaiter().GetResult();
    }
}
