/*
 * Implements IReembolsoService as an HTTP client of the api/reembolso endpoints. Queries build a
 * URL, escaping free-text parameters through E, and most of them go through GetTabla, which reads
 * the body as a GalvefenTablaDto. Commands post either JSON or query-string-only requests. Most
 * use _http directly, while Contabilizar, Liquidar and RegistrarPagoOtros go through
 * HttpFactory.GuardadoPara(_http), and Insertar and DetalleAgregar go through the
 * DurableHttpPostClient. Apart from those two durable posts, a non-success status throws
 * HttpRequestException from EnsureSuccessStatusCode. A missing body falls back to an empty DTO, an
 * empty string, 0 or an error message, depending on the method.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Implementa IReembolsoService contra el API REST (/api/reembolso/*).
    /// HTTP (GET vía _http con using; POST vía HttpClientJsonExtensions).
    /// </summary>
    public class ReembolsoApiClient : IReembolsoService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// The parameterless constructor uses the shared HttpFactory.Instance. Passing null to the
        /// other constructor throws instead of falling back.
        /// </summary>
        public ReembolsoApiClient() : this(HttpFactory.Instance) { }
        /// <summary>
        /// Each instance gets its own DurableHttpPostClient. Only Insertar and DetalleAgregar use
        /// it, and they pass _http along with each call.
        /// </summary>
        private readonly DurableHttpPostClient _durable = new DurableHttpPostClient();

        public ReembolsoApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        /// <summary>
        /// Null becomes an empty string before escaping, so an absent filter is sent as an empty
        /// parameter such as tipo= rather than being omitted. EscapeDataString also encodes
        /// reserved characters, so "a&amp;b c" becomes "a%26b%20c" and cannot split the query
        /// string.
        /// </summary>
        private static string E(string s) => Uri.EscapeDataString(s ?? "");

        // ---------- Consultas (GET) ----------

        public async Task<GalvefenTablaDto> BuscarPersonalizado(int codempresa, string codempleado,
            string tipo, string estado, string desde, string hasta)
        {
            // desde and hasta are sent as the caller's strings; no date parsing or formatting
            // happens here.
            string url = $"api/reembolso/buscar-personalizado?codempresa={codempresa}"
                + $"&codempleado={E(codempleado)}&tipo={E(tipo)}&estado={E(estado)}"
                + $"&desde={E(desde)}&hasta={E(hasta)}";
            return await GetTabla(url).ConfigureAwait(false);
        }

        public Task<GalvefenTablaDto> ObtenerCabecera(int codreembolso, int codempresa) =>
            GetTabla($"api/reembolso/obtener-cabecera?codreembolso={codreembolso}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerDetalle(int codreembolso, int codempresa) =>
            GetTabla($"api/reembolso/obtener-detalle?codreembolso={codreembolso}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerPendientesAprobacion(int codempresa) =>
            GetTabla($"api/reembolso/pendientes-aprobacion?codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerPendientesContabilizacion(int codempresa) =>
            GetTabla($"api/reembolso/pendientes-contabilizacion?codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerAprobadosPendientesPago(int codempresa) =>
            GetTabla($"api/reembolso/aprobados-pendientes-pago?codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerMisSolicitudes(int codempresa, string tipo, string estado) =>
            GetTabla($"api/reembolso/mis-solicitudes?codempresa={codempresa}&tipo={E(tipo)}&estado={E(estado)}");

        public Task<GalvefenTablaDto> ObtenerLinea(int codreembolso, int registro, int codempresa) =>
            GetTabla($"api/reembolso/obtener-linea?codreembolso={codreembolso}&registro={registro}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerAdjuntos(int codreembolso, int codempresa) =>
            GetTabla($"api/reembolso/obtener-adjuntos?codreembolso={codreembolso}&codempresa={codempresa}");

        /// <summary>
        /// Reads the body as a bare JSON number with no fallback, so a null or non-numeric body
        /// makes ReadFromJsonAsync throw.
        /// </summary>
        public async Task<decimal> MontoMaxSinAprobacion(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/reembolso/monto-max-sin-aprobacion?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<decimal>().ConfigureAwait(false);
            }
        }

        public Task<GalvefenTablaDto> ComboEmpleados() => GetTabla("api/reembolso/combo-empleados");

        public Task<GalvefenTablaDto> ComboCuentasIngresoEgreso(int codempresa) =>
            GetTabla($"api/reembolso/combo-cuentas?codempresa={codempresa}");

        public Task<GalvefenTablaDto> ComboCajasChica(int codempresa) =>
            GetTabla($"api/reembolso/combo-cajas-chica?codempresa={codempresa}");

        public Task<GalvefenTablaDto> ComboTiposMovEgreso() => GetTabla("api/reembolso/combo-tipos-mov-egreso");

        public Task<GalvefenTablaDto> ComboBancos(int codempresa) =>
            GetTabla($"api/reembolso/combo-bancos?codempresa={codempresa}");

        // ---------- Comandos (POST JSON) ----------

        public async Task<int> Insertar(ReembolsoInsertDto input)
        {
            // Returns the id from the result DTO, or 0 when no result object comes back.
            return (await _durable.PostForResultAsync<ReembolsoIdResultDto>(_http, "api/reembolso/insertar", input).ConfigureAwait(false))?.id ?? 0;
        }

        public async Task ActualizarCabecera(ReembolsoActualizarCabeceraDto input)
        {
            var resp = await _http.PostAsJsonAsync("api/reembolso/actualizar-cabecera", input).ConfigureAwait(false);
            // The finally block releases the response whether or not EnsureSuccessStatusCode
            // throws. DetalleModificar, DetalleEliminar and AdjuntoEliminar repeat this pattern.
            try { resp.EnsureSuccessStatusCode(); } finally { resp?.Dispose(); }
        }

        public Task<string> Solicitar(ReembolsoAccionDto input) =>
            PostMensaje("api/reembolso/solicitar", input);

        public Task<string> Aprobar(ReembolsoAccionDto input) =>
            PostMensaje("api/reembolso/aprobar", input);

        public Task<string> Rechazar(ReembolsoAccionDto input) =>
            PostMensaje("api/reembolso/rechazar", input);

        public async Task<string> Anular(int codreembolso, int codempresa)
        {
            // Sends no body; the ids travel in the query string. A null reply or a null mensaje
            // yields an empty string.
            using (var resp = await _http.PostAsync($"api/reembolso/anular?codreembolso={codreembolso}&codempresa={codempresa}", null).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return (await resp.Content.ReadFromJsonAsync<ReembolsoMensajeDto>().ConfigureAwait(false))?.mensaje ?? "";
            }
        }

        /// <summary>
        /// Contabilizar, RegistrarPagoOtros and Liquidar send through the client from
        /// HttpFactory.GuardadoPara(_http). The remaining commands use _http as given.
        /// </summary>
        public Task<string> Contabilizar(ReembolsoContabilizarDto input) =>
            PostMensaje(HttpFactory.GuardadoPara(_http), "api/reembolso/contabilizar", input);
        public Task<string> Rendir(ReembolsoRendirDto input) =>
            PostMensaje("api/reembolso/rendir", input);

        public async Task<ReembolsoLiquidarResultDto> Liquidar(ReembolsoLiquidarDto input)
        {
            using var resp = await HttpFactory.GuardadoPara(_http).PostAsJsonAsync("api/reembolso/liquidar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var dto = await resp.Content.ReadFromJsonAsync<ReembolsoLiquidarResultDto>().ConfigureAwait(false);
            // A null body becomes a result whose mensaje starts with "ERROR:", so callers always
            // receive a DTO rather than null.
            return dto ?? new ReembolsoLiquidarResultDto { mensaje = "ERROR: sin respuesta" };
        }

        public Task<string> RegistrarPagoOtros(ReembolsoPagoOtrosDto input) =>
            PostMensaje(HttpFactory.GuardadoPara(_http), "api/reembolso/registrar-pago-otros", input);

        public async Task<ReembolsoPrestamoCobroResultDto> RegistrarCobroPrestamo(ReembolsoPrestamoCobroDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/reembolso/prestamo-registrar-cobro", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                var dto = await resp.Content.ReadFromJsonAsync<ReembolsoPrestamoCobroResultDto>().ConfigureAwait(false);
                // Uses the same fallback as Liquidar: a null body becomes a DTO carrying an
                // "ERROR:" message.
                return dto ?? new ReembolsoPrestamoCobroResultDto { mensaje = "ERROR: sin respuesta" };
            }
        }

        public async Task<int> DetalleAgregar(DetalleReembolsoInsertDto input)
        {
            return (await _durable.PostForResultAsync<ReembolsoIdResultDto>(_http, "api/reembolso/detalle-insertar", input).ConfigureAwait(false))?.id ?? 0;
        }

        public async Task DetalleModificar(DetalleReembolsoUpdateDto input)
        {
            var resp = await _http.PostAsJsonAsync("api/reembolso/detalle-actualizar", input).ConfigureAwait(false);
            try { resp.EnsureSuccessStatusCode(); } finally { resp?.Dispose(); }
        }

        public async Task DetalleEliminar(int codreembolso, int registro, int codempresa)
        {
            var resp = await _http.PostAsync($"api/reembolso/detalle-eliminar?codreembolso={codreembolso}&registro={registro}&codempresa={codempresa}", null).ConfigureAwait(false);
            try { resp.EnsureSuccessStatusCode(); } finally { resp?.Dispose(); }
        }

        public async Task<int> AdjuntoAgregar(ReembolsoAdjuntoInsertDto input)
        {
            // Posts through _http directly, not through the durable client that Insertar and
            // DetalleAgregar use. It still returns the id, or 0 when none comes back.
            using (var resp = await _http.PostAsJsonAsync("api/reembolso/adjunto-insertar", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return (await resp.Content.ReadFromJsonAsync<ReembolsoIdResultDto>().ConfigureAwait(false))?.id ?? 0;
            }
        }

        public async Task AdjuntoEliminar(int codreembolso, int registro, int codempresa)
        {
            var resp = await _http.PostAsync($"api/reembolso/adjunto-eliminar?codreembolso={codreembolso}&registro={registro}&codempresa={codempresa}", null).ConfigureAwait(false);
            try { resp.EnsureSuccessStatusCode(); } finally { resp?.Dispose(); }
        }

        // ---------- Helpers ----------

        private async Task<GalvefenTablaDto> GetTabla(string url)
        {
            // Shared by the table queries. A non-success status throws HttpRequestException, and a
            // null JSON body becomes an empty GalvefenTablaDto, so callers never receive null.
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false)
                       ?? new GalvefenTablaDto();
            }
        }

        /// <summary>
        /// This instance overload serves the commands that use _http. The static overload takes the
        /// client explicitly so that Contabilizar and RegistrarPagoOtros can pass
        /// HttpFactory.GuardadoPara(_http).
        /// </summary>
        private Task<string> PostMensaje<T>(string url, T body) => PostMensaje(_http, url, body);

        private static async Task<string> PostMensaje<T>(HttpClient http, string url, T body)
        {
            using var resp = await http.PostAsJsonAsync(url, body).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Only the mensaje field is returned. A null body or a null field gives an empty
            // string.
            return (await resp.Content.ReadFromJsonAsync<ReembolsoMensajeDto>().ConfigureAwait(false))?.mensaje ?? "";
        }
    }
}
