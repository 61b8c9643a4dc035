/*
 * Implements ICajaService by sending each cash-register operation as an HTTP request through one
 * injected HttpClient, using relative "api/caja/..." routes. Reads mostly go through private GET
 * helpers that treat a 404 or 400 reply as "no data" and return null, an empty list, false, an
 * empty table or a fallback string; any other failure status throws. Plain writes POST a JSON body
 * and only check the status. The atomic save and configure calls post through the client returned
 * by HttpFactory.GuardadoPara. Several other atomic operations are handed to a
 * DurableHttpPostClient together with _http. Query strings escape every string argument with
 * Uri.EscapeDataString, send null as empty, and format dates as invariant yyyyMMdd.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP de caja.
    /// </summary>
    public class CajaApiClient : ICajaService
    {
        /// <summary>
        /// Every request except GuardarAtomico and ConfigurarCajaAtomico is sent through this
        /// client. The relative routes resolve against whatever base address it was configured with
        /// elsewhere.
        /// </summary>
        private readonly HttpClient _http;
        /// <summary>
        /// Created once per CajaApiClient and used only by the atomic operations, which pass _http
        /// into each of its calls.
        /// </summary>
        private readonly DurableHttpPostClient _durable;

        /// <summary>
        /// Public so other code can refer to the exact route that AbrirPronosticoAtomico posts to.
        /// </summary>
        public const string RutaAbrirPronosticoAtomico = "api/caja/abrir-pronostico-atomico";

        /// <summary>
        /// Chains to the HttpClient overload, so both constructors end with the same two fields
        /// set.
        /// </summary>
        public CajaApiClient() : this(HttpFactory.Instance) { }
        public CajaApiClient(HttpClient http)
        {
            // A null client is rejected here at construction, instead of failing later at the
            // first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _durable = new DurableHttpPostClient();
        }

        /// <summary>
        /// A null codcaja is sent as an empty value, giving "codcaja=&amp;codempresa=5" for company
        /// 5. Through GetSingle, a 404 or 400 reply reaches the caller as null.
        /// </summary>
        public Task<CajaDto> Top1(string codcaja, int codempresa)
            => GetSingle($"api/caja/top1?codcaja={Uri.EscapeDataString(codcaja ?? "")}&codempresa={codempresa}");
        public Task<CajaDto> PrimeraCaja(int codempresa)
            => GetSingle($"api/caja/primera?codempresa={codempresa}");
        public Task<List<CajaDto>> ObtenerTodos(int codempresa)
            => GetList<CajaDto>($"api/caja/obtener-todos?codempresa={codempresa}");
        public Task<List<CajaDto>> ObtenerTodos2(int codempresa)
            => GetList<CajaDto>($"api/caja/obtener-todos2?codempresa={codempresa}");
        /// <summary>
        /// The user name is escaped so that spaces or '&amp;' cannot split the query; "ana perez"
        /// travels as "ana%20perez".
        /// </summary>
        public Task<List<CajaCboDto>> ObtenerCajaxSucursales(string usuario, int codempresa)
            => GetList<CajaCboDto>($"api/caja/por-sucursales?usuario={Uri.EscapeDataString(usuario ?? "")}&codempresa={codempresa}");
        public Task<List<CajaCboDto>> ObtenerCajaxSucursalesAdmin(string usuario, int codempresa)
            => GetList<CajaCboDto>($"api/caja/por-sucursales-admin?usuario={Uri.EscapeDataString(usuario ?? "")}&codempresa={codempresa}");
        public Task<List<CajaCboDto>> CboCaja(int codempresa)
            => GetList<CajaCboDto>($"api/caja/cbo?codempresa={codempresa}");
        public Task<List<CajaMovDto>> ObtenerTodosMovCja(int codempresa)
            => GetList<CajaMovDto>($"api/caja/mov?codempresa={codempresa}");
        public Task<List<CajaMovDto>> ObtenerTodosMovCjaUnica(string codcaja, int codempresa)
            => GetList<CajaMovDto>($"api/caja/mov-unica?codcaja={Uri.EscapeDataString(codcaja ?? "")}&codempresa={codempresa}");
        /// <summary>
        /// Through GetScalarBool, a 404 or 400 reply returns false, so the caller sees the same
        /// result as a real "does not exist" answer.
        /// </summary>
        public async Task<bool> ExisteReg(string codcaja, int codempresa)
            => await GetScalarBool($"api/caja/existe?codcaja={Uri.EscapeDataString(codcaja ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
        public async Task<bool> ExistenMovimientos(string codcaja, int codempresa)
            => await GetScalarBool($"api/caja/existen-movimientos?codcaja={Uri.EscapeDataString(codcaja ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
        public async Task<bool> ExisteCuentaCaja(string codcaja, int codempresa)
            => await GetScalarBool($"api/caja/existe-cuenta?codcaja={Uri.EscapeDataString(codcaja ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
        public async Task<bool> ExisteCuentaCajaValida(string codcaja, int codempresa)
            => await GetScalarBool($"api/caja/existe-cuenta-valida?codcaja={Uri.EscapeDataString(codcaja ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
        /// <summary>
        /// The fallback "0" is returned when the server answers 404 or 400, or sends a JSON null
        /// body. The caller therefore gets "0" rather than null.
        /// </summary>
        public async Task<string> ObtenerCtaCaja(string codcaja, int codempresa)
            => await GetScalarString($"api/caja/cta-caja?codcaja={Uri.EscapeDataString(codcaja ?? "")}&codempresa={codempresa}", "0").ConfigureAwait(false);
        public async Task<string> ObtenerCodArqueoCaja(string codcaja, string usuario, int codempresa)
            => await GetScalarString($"api/caja/codarqueo?codcaja={Uri.EscapeDataString(codcaja ?? "")}&usuario={Uri.EscapeDataString(usuario ?? "")}&codempresa={codempresa}", "0").ConfigureAwait(false);
        /// <summary>
        /// This read does not use the shared helpers, so a 404 or 400 throws HttpRequestException
        /// here instead of producing a default. The body must be a JSON integer.
        /// </summary>
        public async Task<int> ObtenerUltnum(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/caja/ultnum?codempresa={codempresa}").ConfigureAwait(false))
            { resp.EnsureSuccessStatusCode(); return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false); }
        }
        /// <summary>
        /// The balance is read as a JSON number into decimal, and any non-success status throws.
        /// </summary>
        public async Task<decimal> SaldoCaja(string codcaja, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/caja/saldo?codcaja={Uri.EscapeDataString(codcaja ?? "")}&codempresa={codempresa}").ConfigureAwait(false))
            { resp.EnsureSuccessStatusCode(); return await resp.Content.ReadFromJsonAsync<decimal>().ConfigureAwait(false); }
        }
        public async Task<int> CantReg(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/caja/cant-reg?codempresa={codempresa}").ConfigureAwait(false))
            { resp.EnsureSuccessStatusCode(); return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false); }
        }
        /// <summary>
        /// Unlike ObtenerCtaCaja, the fallback here is an empty string, so "not found" and "0" mean
        /// different things to callers of the two methods.
        /// </summary>
        public async Task<string> BuscaCuentaContable(string cuenta, int codempresa)
            => await GetScalarString($"api/caja/busca-cuenta-contable?cuenta={Uri.EscapeDataString(cuenta ?? "")}&codempresa={codempresa}", "").ConfigureAwait(false);
        /// <summary>
        /// The search criteria travel as a JSON POST body instead of a query string. A JSON null
        /// body becomes an empty list, but an error status still throws.
        /// </summary>
        public async Task<List<CajaBuscarDto>> Buscar(CajaBuscarInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/caja/buscar", input).ConfigureAwait(false))
            { resp.EnsureSuccessStatusCode(); return await resp.Content.ReadFromJsonAsync<List<CajaBuscarDto>>().ConfigureAwait(false) ?? new List<CajaBuscarDto>(); }
        }
        public Task<CajaTablaDto> HistorialCorreccion(int codarqueo, int codempresa)
            => GetCajaTabla($"api/caja/historial-correccion?codarqueo={codarqueo}&codempresa={codempresa}");
        public Task<CajaTablaDto> DatosDeposito(int codarqueo, int codempresa)
            => GetCajaTabla($"api/caja/datos-deposito?codarqueo={codarqueo}&codempresa={codempresa}");
        /// <summary>
        /// The date is sent as eight invariant year-month-day digits, so the current culture cannot
        /// change its format. The escaping is effectively a no-op for digits.
        /// </summary>
        public Task<CajaTablaDto> DatosDepositoPendientes(DateTime hoy, string sucursal, int codarqueo, int codempresa)
            => GetCajaTabla($"api/caja/datos-deposito-pendientes?hoy={Uri.EscapeDataString(hoy.ToString("yyyyMMdd", CultureInfo.InvariantCulture))}&sucursal={Uri.EscapeDataString(sucursal ?? "")}&codarqueo={codarqueo}&codempresa={codempresa}");
        /// <summary>
        /// The date bounds are optional and only appended when present, so the server receives
        /// neither, one or both.
        /// </summary>
        public Task<CajaTablaDto> ReporteSaldosCajaVsMayor(int codempresa, string codcaja, decimal tolerancia, DateTime? desde, DateTime? hasta)
        {
            var cultura = System.Globalization.CultureInfo.InvariantCulture;
            // The tolerance is formatted with the invariant culture so the decimal separator is
            // always '.'; 0.5m becomes "0.5" even where the local culture would write "0,5".
            string url = $"api/caja/reporte-saldos-vs-mayor?codempresa={codempresa}&codcaja={Uri.EscapeDataString(codcaja ?? "")}&tolerancia={tolerancia.ToString(cultura)}";
            if (desde.HasValue) url += "&desde=" + Uri.EscapeDataString(desde.Value.ToString("yyyyMMdd", CultureInfo.InvariantCulture));
            if (hasta.HasValue) url += "&hasta=" + Uri.EscapeDataString(hasta.Value.ToString("yyyyMMdd", CultureInfo.InvariantCulture));
            return GetCajaTabla(url);
        }
        /// <summary>
        /// Follows the same 404/400 rule as the other GET helpers. The difference is that it
        /// returns a new empty CajaTablaDto, never null, for those statuses and for a JSON null
        /// body.
        /// </summary>
        private async Task<CajaTablaDto> GetCajaTabla(string url)
        {
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return new CajaTablaDto();
                resp.EnsureSuccessStatusCode(); return await resp.Content.ReadFromJsonAsync<CajaTablaDto>().ConfigureAwait(false) ?? new CajaTablaDto();
            }
        }
        /// <summary>
        /// The response body is never read. The only outcome is an exception on a non-success
        /// status.
        /// </summary>
        public async Task Agregar(CajaDto dto) { using (var r = await _http.PostAsJsonAsync("api/caja/agregar", dto).ConfigureAwait(false)) r.EnsureSuccessStatusCode(); }
        public async Task<CajaGuardarAtomicoResultDto> GuardarAtomico(CajaGuardarAtomicoInputDto i)
        {
            // Posts through the client that HttpFactory.GuardadoPara returns for _http, not
            // through _http itself. A JSON null body comes back as null because there is no
            // fallback here.
            using (var resp = await HttpFactory.GuardadoPara(_http).PostAsJsonAsync("api/caja/guardar-atomico", i).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<CajaGuardarAtomicoResultDto>().ConfigureAwait(false);
            }
        }
        public async Task<CajaConfigurarAtomicoResultDto> ConfigurarCajaAtomico(CajaConfigurarAtomicoInputDto input)
        {
            // Same pattern as GuardarAtomico: the post goes through the client from
            // HttpFactory.GuardadoPara, an error status throws, and no default replaces a null
            // result.
            using (var resp = await HttpFactory.GuardadoPara(_http).PostAsJsonAsync("api/caja/configurar-atomico", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<CajaConfigurarAtomicoResultDto>().ConfigureAwait(false);
            }
        }
        public Task<CajaAbrirDesdeFacturaAtomicoResultDto> AbrirDesdeFacturaAtomico(CajaAbrirDesdeFacturaAtomicoInputDto input)
        {
            // Delegates to the durable client together with _http and the list 400, 403, 404, 409,
            // 422. How those statuses are handled is decided by DurableHttpPostClient, not here.
            return _durable.PostForResultAsync<CajaAbrirDesdeFacturaAtomicoResultDto>(
                _http,
                "api/caja/abrir-desde-factura-atomico",
                input,
                400,
                403,
                404,
                409,
                422);
        }
        public async Task<CajaEstadoParaCobroDto> EstadoParaCobro(CajaEstadoParaCobroInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/caja/estado-para-cobro", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A JSON null body is replaced by a new empty CajaEstadoParaCobroDto, so callers
                // do not receive null on success.
                return await resp.Content.ReadFromJsonAsync<CajaEstadoParaCobroDto>().ConfigureAwait(false)
                    ?? new CajaEstadoParaCobroDto();
            }
        }
        public async Task<List<CajaRecaudacionParaCobroDto>> CajasRecaudacionParaCobro(int codempresa)
        {
            // The company code is posted as a bare JSON number body; company 7 is sent as the body
            // "7".
            using (var resp = await _http.PostAsJsonAsync("api/caja/cajas-recaudacion-para-cobro", codempresa).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<List<CajaRecaudacionParaCobroDto>>().ConfigureAwait(false)
                    ?? new List<CajaRecaudacionParaCobroDto>();
            }
        }
        public async Task<List<CajaCuentaSugeridaDto>> CuentasParaCajaNueva(CajaCuentasParaNuevaInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/caja/cuentas-para-caja-nueva", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<List<CajaCuentaSugeridaDto>>().ConfigureAwait(false)
                    ?? new List<CajaCuentaSugeridaDto>();
            }
        }
        /// <summary>
        /// There is no null fallback, so a JSON null body reaches the caller as null.
        /// </summary>
        public async Task<PoliticaReglaSupervisorDto> ReglaCreacionCaja(CajaEstadoParaCobroInputDto input)
        {
            using (HttpResponseMessage response = await _http.PostAsJsonAsync("api/caja/regla-creacion", input).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadFromJsonAsync<PoliticaReglaSupervisorDto>().ConfigureAwait(false);
            }
        }
        public Task<CajaSolicitudDto> SolicitarCreacionCaja(CajaSolicitudInputDto input)
        {
            // The status list passed here omits 404, unlike AbrirDesdeFacturaAtomico and
            // ElegirParaCobroAtomico.
            return _durable.PostForResultAsync<CajaSolicitudDto>(
                _http,
                "api/caja/solicitar-creacion-atomico",
                input,
                400,
                403,
                409,
                422);
        }

        public Task<CajaElegirParaCobroAtomicoResultDto> AprobarSolicitudCaja(
            CajaSolicitudInputDto input)
        {
            // Uses the same status list as SolicitarCreacionCaja but expects a
            // CajaElegirParaCobroAtomicoResultDto in return.
            return _durable.PostForResultAsync<CajaElegirParaCobroAtomicoResultDto>(
                _http,
                "api/caja/aprobar-solicitud-atomico",
                input,
                400,
                403,
                409,
                422);
        }

        public Task<CajaSolicitudDto> CambiarEstadoSolicitudCaja(
            CajaSolicitudInputDto input)
        {
            // Posts to the "resolver" route with the same input type and status list as the create
            // and approve calls.
            return _durable.PostForResultAsync<CajaSolicitudDto>(
                _http,
                "api/caja/resolver-solicitud-atomico",
                input,
                400,
                403,
                409,
                422);
        }

        /// <summary>
        /// The query is built by concatenation. The int and long need no escaping, and any
        /// non-success status, including 404, throws.
        /// </summary>
        public async Task<CajaSolicitudDto> EstadoSolicitudCaja(int codempresa, long id)
        {
            using (HttpResponseMessage response = await _http.GetAsync(
                       "api/caja/solicitud-estado?codempresa=" + codempresa +
                       "&id=" + id).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadFromJsonAsync<CajaSolicitudDto>()
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Going through GetList means a 404 or 400 reply yields an empty list rather than an
        /// exception.
        /// </summary>
        public Task<List<CajaSolicitudDto>> SolicitudesCaja(int codempresa)
        {
            return GetList<CajaSolicitudDto>(
                "api/caja/solicitudes-pendientes?codempresa=" + codempresa);
        }

        public Task<CajaElegirParaCobroAtomicoResultDto> ElegirParaCobroAtomico(CajaElegirParaCobroAtomicoInputDto input)
        {
            return _durable.PostForResultAsync<CajaElegirParaCobroAtomicoResultDto>(
                _http,
                "api/caja/elegir-para-cobro-atomico",
                input,
                400,
                403,
                404,
                409,
                422);
        }
        public Task<CajaAbrirPronosticoAtomicoResultDto> AbrirPronosticoAtomico(CajaAbrirPronosticoAtomicoInputDto input)
        {
            // Uses PostForConfirmedResultAsync instead of PostForResultAsync, with the public
            // route constant. An extra argument, 2, comes before the status list.
            return _durable.PostForConfirmedResultAsync<CajaAbrirPronosticoAtomicoResultDto>(
                _http,
                RutaAbrirPronosticoAtomico,
                input,
                2,
                400,
                403,
                404,
                409,
                422);
        }

        public async Task<CajaAperturaPronosticoVistaPreviaDto> VistaPreviaAperturaPronostico(
            int codempresa, string codcaja, string codsucursal)
        {
            // Both codes are escaped and sent as empty when null; the numeric company code is
            // appended as is.
            string url = "api/caja/abrir-pronostico-vista-previa" +
                         "?codempresa=" + codempresa +
                         "&codcaja=" + Uri.EscapeDataString(codcaja ?? "") +
                         "&codsucursal=" + Uri.EscapeDataString(codsucursal ?? "");
            // Unlike the helper-based reads, a 404 or 400 throws here, and a JSON null body is
            // returned as null.
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<CajaAperturaPronosticoVistaPreviaDto>().ConfigureAwait(false);
            }
        }
        public async Task Modificar(CajaDto dto) { using (var r = await _http.PostAsJsonAsync("api/caja/modificar", dto).ConfigureAwait(false)) r.EnsureSuccessStatusCode(); }
        /// <summary>
        /// Only codcaja and codempresa are filled in. Every other CajaDto property keeps its
        /// default in the posted body.
        /// </summary>
        public async Task Eliminar(string codcaja, int codempresa)
        { var dto = new CajaDto { codcaja = codcaja ?? "", codempresa = codempresa }; using (var r = await _http.PostAsJsonAsync("api/caja/eliminar", dto).ConfigureAwait(false)) r.EnsureSuccessStatusCode(); }
        public async Task ModificarEstado(CajaDto dto) { using (var r = await _http.PostAsJsonAsync("api/caja/modificar-estado", dto).ConfigureAwait(false)) r.EnsureSuccessStatusCode(); }
        public async Task AgregarCuenta(string codcaja, string cuenta, int codempresa)
        { var dto = new CajaCuentaInputDto { codcaja = codcaja ?? "", cuenta = cuenta ?? "", codempresa = codempresa }; using (var r = await _http.PostAsJsonAsync("api/caja/agregar-cuenta", dto).ConfigureAwait(false)) r.EnsureSuccessStatusCode(); }
        /// <summary>
        /// Reuses the input DTO of AgregarCuenta with an empty cuenta. The operation is told apart
        /// only by the "eliminar-cuenta" route.
        /// </summary>
        public async Task EliminarCtaCaja(string codcaja, int codempresa)
        { var dto = new CajaCuentaInputDto { codcaja = codcaja ?? "", cuenta = "", codempresa = codempresa }; using (var r = await _http.PostAsJsonAsync("api/caja/eliminar-cuenta", dto).ConfigureAwait(false)) r.EnsureSuccessStatusCode(); }

        /// <summary>
        /// Returns null on 404 or 400 and throws on any other error status. On success it returns
        /// the deserialized CajaDto, which can itself be null for a JSON null body.
        /// </summary>
        private async Task<CajaDto> GetSingle(string url)
        { using (var resp = await _http.GetAsync(url).ConfigureAwait(false)) { if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return null; resp.EnsureSuccessStatusCode(); return await resp.Content.ReadFromJsonAsync<CajaDto>().ConfigureAwait(false); } }
        /// <summary>
        /// Both the 404/400 branch and a JSON null body produce a new empty list, so GetList never
        /// returns null.
        /// </summary>
        private async Task<List<T>> GetList<T>(string url)
        { using (var resp = await _http.GetAsync(url).ConfigureAwait(false)) { if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return new List<T>(); resp.EnsureSuccessStatusCode(); return await resp.Content.ReadFromJsonAsync<List<T>>().ConfigureAwait(false) ?? new List<T>(); } }
        /// <summary>
        /// The success body must be a JSON boolean. A 404 or 400 short-circuits to false before the
        /// status check.
        /// </summary>
        private async Task<bool> GetScalarBool(string url)
        { using (var resp = await _http.GetAsync(url).ConfigureAwait(false)) { if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return false; resp.EnsureSuccessStatusCode(); return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false); } }
        /// <summary>
        /// The caller's fallback covers two cases: a 404 or 400 reply, and a success reply whose
        /// body is JSON null.
        /// </summary>
        private async Task<string> GetScalarString(string url, string fallback)
        { using (var resp = await _http.GetAsync(url).ConfigureAwait(false)) { if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return fallback; resp.EnsureSuccessStatusCode(); return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? fallback; } }
    }
}
