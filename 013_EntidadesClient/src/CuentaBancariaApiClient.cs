/*
 * Implements ICuentaBancariaService as a thin HTTP client: each method builds a relative URL under
 * api/cuenta-bancaria, calls the HttpClient, and deserializes the JSON reply. Most reads go
 * through the private helpers at the end, which turn 404 and 400 into an empty default (null, an
 * empty list, an empty table, false or a caller-given fallback) and throw HttpRequestException for
 * any other failure status. Writes send a JSON body or query-string parameters and throw on any
 * non-success status, except Modificar, which maps 404 to 0. GuardarMaestroAtomicoAsync uses a
 * client from HttpFactory.GuardadoPara and returns a failed result for a structured error body
 * instead of throwing. Every string parameter is passed through Uri.EscapeDataString, with null
 * sent as an empty value.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP de ICuentaBancariaService.
    /// </summary>
    public class CuentaBancariaApiClient : ICuentaBancariaService
    {
        /// <summary>
        /// Every request except GuardarMaestroAtomicoAsync uses this client directly. Because all
        /// URLs are relative, the client needs a BaseAddress, or HttpClient throws
        /// InvalidOperationException. The class never disposes it.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// Delegates to the other constructor with HttpFactory.Instance, so both paths share the
        /// same null check.
        /// </summary>
        public CuentaBancariaApiClient() : this(HttpFactory.Instance) { }
        /// <summary>
        /// A null client fails here, at construction, rather than later with a
        /// NullReferenceException on the first request.
        /// </summary>
        public CuentaBancariaApiClient(HttpClient http) { _http = http ?? throw new ArgumentNullException(nameof(http)); }

        #region Lectura — Grupo A

        /// <summary>
        /// Top1 and PorCuenta return null when the server answers 404 or 400, so callers must
        /// null-check. Escaping keeps reserved characters inside the value: "A&amp;B" is sent as
        /// "A%26B" and cannot split into a second parameter, while a null code is sent as an empty
        /// "codcuenta=".
        /// </summary>
        public Task<CuentaBancariaDto> Top1(string codcuenta, int codempresa)
            => GetSingle($"api/cuenta-bancaria/top1?codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&codempresa={codempresa}");

        public Task<CuentaBancariaDto> PorCuenta(string cuenta, int codempresa)
            => GetSingle($"api/cuenta-bancaria/por-cuenta?cuenta={Uri.EscapeDataString(cuenta ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// All the list reads below return an empty list on 404, 400 or a JSON null body, so an
        /// empty result does not by itself mean the company has no accounts.
        /// </summary>
        public Task<List<CuentaBancariaDto>> ObtenerTodos(int codempresa)
            => GetList<CuentaBancariaDto>($"api/cuenta-bancaria/obtener-todos?codempresa={codempresa}");

        public Task<List<CuentaBancariaDto>> ObtenerTodos2(int codempresa)
            => GetList<CuentaBancariaDto>($"api/cuenta-bancaria/obtener-todos2?codempresa={codempresa}");

        public Task<List<CuentaBancariaDto>> ObtenerTodosCorriente(int codempresa)
            => GetList<CuentaBancariaDto>($"api/cuenta-bancaria/obtener-todos-corriente?codempresa={codempresa}");

        public Task<List<CuentaBancariaDto>> ObtenerTodosCorrienteActiva(int codempresa)
            => GetList<CuentaBancariaDto>($"api/cuenta-bancaria/obtener-todos-corriente-activa?codempresa={codempresa}");

        /// <summary>
        /// The Cbo* methods share the combo DTO shape and differ only in the route. The server
        /// decides which rows each route returns.
        /// </summary>
        public Task<List<CuentaBancariaCboDto>> CboCuenta(int codempresa)
            => GetList<CuentaBancariaCboDto>($"api/cuenta-bancaria/cbo-cuenta?codempresa={codempresa}");

        public Task<List<CuentaBancariaCboDto>> CboCuentaPronosticos(int codempresa)
            => GetList<CuentaBancariaCboDto>($"api/cuenta-bancaria/cbo-cuenta-pronosticos?codempresa={codempresa}");

        public Task<List<CuentaBancariaCboDto>> CboCuenta2(int codempresa)
            => GetList<CuentaBancariaCboDto>($"api/cuenta-bancaria/cbo-cuenta2?codempresa={codempresa}");

        public Task<List<CuentaBancariaCboDto>> Cbo(int codempresa)
            => GetList<CuentaBancariaCboDto>($"api/cuenta-bancaria/cbo?codempresa={codempresa}");

        public Task<List<CuentaBancariaMovDto>> ObtenerTodosMov(int codempresa)
            => GetList<CuentaBancariaMovDto>($"api/cuenta-bancaria/obtener-todos-mov?codempresa={codempresa}");

        public Task<List<CuentaBancariaMovDto>> CuentaBcaria(string codcuenta, int codempresa)
            => GetList<CuentaBancariaMovDto>($"api/cuenta-bancaria/cuenta-bcaria?codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&codempresa={codempresa}");

        public Task<List<CuentaBancariaMovDto>> ObtenerCuentas(int codempresa)
            => GetList<CuentaBancariaMovDto>($"api/cuenta-bancaria/obtener-cuentas?codempresa={codempresa}");

        public Task<List<CuentaBancariaPagoDto>> ObtenerParaPagoGlobal(int codempresa)
            => GetList<CuentaBancariaPagoDto>($"api/cuenta-bancaria/obtener-para-pago-global?codempresa={codempresa}");

        /// <summary>
        /// A false result covers both "does not exist" and a 404 or 400 reply. Other error statuses
        /// still throw.
        /// </summary>
        public async Task<bool> ExisteReg(string codcuenta, int codempresa)
            => await ScalarBool($"api/cuenta-bancaria/existe?codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&codempresa={codempresa}").ConfigureAwait(false);

        public async Task<bool> ExistenMovimientos(string codcuenta, int codempresa)
            => await ScalarBool($"api/cuenta-bancaria/existen-movimientos?codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&codempresa={codempresa}").ConfigureAwait(false);

        /// <summary>
        /// The cheque number is an int written in plain form, and only codcuenta needs escaping.
        /// </summary>
        public async Task<bool> ChequeRegistrado(int cheque, string codcuenta, int codempresa)
            => await ScalarBool($"api/cuenta-bancaria/cheque-registrado?cheque={cheque}&codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&codempresa={codempresa}").ConfigureAwait(false);

        /// <summary>
        /// Unlike the helper-based reads, this method throws on 404 and 400. Only a JSON null body
        /// is replaced by an empty DTO, so the caller never receives null.
        /// </summary>
        public async Task<CuentaBancariaChequeAnuladoDto> ChequeRegistradoAnulado(int cheque, string codcuenta, int codempresa)
        {
            var url = $"api/cuenta-bancaria/cheque-registrado-anulado?cheque={cheque}&codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&codempresa={codempresa}";
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<CuentaBancariaChequeAnuladoDto>().ConfigureAwait(false)
                       ?? new CuentaBancariaChequeAnuladoDto();
            }
        }

        public async Task<bool> ExisteCuenta(string cuenta, int codempresa)
            => await ScalarBool($"api/cuenta-bancaria/existe-cuenta?cuenta={Uri.EscapeDataString(cuenta ?? "")}&codempresa={codempresa}").ConfigureAwait(false);

        public async Task<bool> ExisteCuentaConChequera(string cuenta, int codempresa)
            => await ScalarBool($"api/cuenta-bancaria/existe-cuenta-con-chequera?cuenta={Uri.EscapeDataString(cuenta ?? "")}&codempresa={codempresa}").ConfigureAwait(false);

        /// <summary>
        /// Returns "0" on 404, 400 or a null body, like the saldo methods below.
        /// BuscaCuentaContable falls back to "" instead, so callers must test each method against
        /// its own fallback.
        /// </summary>
        public async Task<string> ObtenerCuenta(string cuenta, int codempresa)
            => await ScalarString($"api/cuenta-bancaria/obtener-cuenta?cuenta={Uri.EscapeDataString(cuenta ?? "")}&codempresa={codempresa}", "0").ConfigureAwait(false);

        public async Task<string> ObtenerSdoCuenta(string cuenta, int codempresa)
            => await ScalarString($"api/cuenta-bancaria/sdo-cuenta?cuenta={Uri.EscapeDataString(cuenta ?? "")}&codempresa={codempresa}", "0").ConfigureAwait(false);

        public async Task<string> BuscaCuentaContable(string cuenta, int codempresa)
            => await ScalarString($"api/cuenta-bancaria/busca-cuenta-contable?cuenta={Uri.EscapeDataString(cuenta ?? "")}&codempresa={codempresa}", "").ConfigureAwait(false);

        /// <summary>
        /// There is no fallback here: any non-success status throws, and the body must be a bare
        /// JSON number for ReadFromJsonAsync&lt;int&gt; to succeed.
        /// </summary>
        public async Task<int> ObtenerUltnum(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/cuenta-bancaria/ultnum?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Only the dates and company go through FormattableString.Invariant, so the yyyy-MM-dd
        /// text never picks up culture-specific digits or calendars. The time part of fini and ffin
        /// is dropped. The account is escaped separately because it is free text.
        /// </summary>
        public async Task<string> ObtenerSdoCuentaBetween(string cuenta, DateTime fini, DateTime ffin, int codempresa)
        {
            var url = $"api/cuenta-bancaria/sdo-cuenta-between?cuenta={Uri.EscapeDataString(cuenta ?? "")}" +
                      FormattableString.Invariant($"&fini={fini:yyyy-MM-dd}&ffin={ffin:yyyy-MM-dd}&codempresa={codempresa}");
            return await ScalarString(url, "0").ConfigureAwait(false);
        }

        /// <summary>
        /// Builds the same query as ObtenerSdoCuentaBetween on a different route, with the same "0"
        /// fallback.
        /// </summary>
        public async Task<string> ObtenerSdoCuentaBancoBetween(string cuenta, DateTime fini, DateTime ffin, int codempresa)
        {
            var url = $"api/cuenta-bancaria/sdo-cuenta-banco-between?cuenta={Uri.EscapeDataString(cuenta ?? "")}" +
                      FormattableString.Invariant($"&fini={fini:yyyy-MM-dd}&ffin={ffin:yyyy-MM-dd}&codempresa={codempresa}");
            return await ScalarString(url, "0").ConfigureAwait(false);
        }

        /// <summary>
        /// Behaves like ObtenerUltnum: any error status throws, and the caller gets the server's
        /// integer unchanged.
        /// </summary>
        public async Task<int> ObtenerNumeroConciliacion(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/cuenta-bancaria/numero-conciliacion?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// GetTabla returns an empty GalvefenTablaDto, never null, on 404, 400 or a null body.
        /// </summary>
        public Task<GalvefenTablaDto> ObtenerConciliaciones(int codempresa)
            => GetTabla($"api/cuenta-bancaria/conciliaciones?codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerTodosConciliacion(int codconciliacion, int codempresa)
            => GetTabla($"api/cuenta-bancaria/todos-conciliacion?codconciliacion={codconciliacion}&codempresa={codempresa}");
        #endregion

        #region Lectura + CRUD — Grupo B

        /// <summary>
        /// Sends the whole DTO with PUT. A 404 is reported as 0, not as an exception, so callers
        /// must treat 0 as "nothing updated". Other error statuses throw, and on success the
        /// integer comes from the response body.
        /// </summary>
        public async Task<int> Modificar(CuentaBancariaDto dto)
        {
            using (var resp = await _http.PutAsJsonAsync("api/cuenta-bancaria", dto).ConfigureAwait(false))
            {
                if (resp.StatusCode == HttpStatusCode.NotFound) return 0;
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Search criteria travel as a JSON POST body instead of a query string. Error statuses
        /// throw (unlike GetList), while a null body becomes an empty list.
        /// </summary>
        public async Task<List<CuentaBancariaBuscarDto>> Buscar(CuentaBancariaBuscarInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/cuenta-bancaria/buscar", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<List<CuentaBancariaBuscarDto>>().ConfigureAwait(false)
                       ?? new List<CuentaBancariaBuscarDto>();
            }
        }

        public async Task<int> CantReg(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/cuenta-bancaria/cant-reg?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Returns the server's integer as-is rather than a bool. mes and anio are inserted without
        /// range checks, so a value such as mes 13 reaches the server unchanged.
        /// </summary>
        public async Task<int> ExistePeriodoConciliado(string codcuenta, int mes, int anio, int codempresa)
        {
            var url = $"api/cuenta-bancaria/existe-periodo-conciliado?codcuenta={Uri.EscapeDataString(codcuenta ?? "")}" +
                      $"&mes={mes}&anio={anio}&codempresa={codempresa}";
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Only the status is checked and any response body is ignored. The using block disposes
        /// the response right after the check.
        /// </summary>
        public async Task Agregar(CuentaBancariaDto dto)
        {
            using (var resp = await _http.PostAsJsonAsync("api/cuenta-bancaria/agregar", dto).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// A POST with no content; the key travels in the query string. Any error status, 404
        /// included, throws.
        /// </summary>
        public async Task Eliminar(string codcuenta, int codempresa)
        {
            using (var resp = await _http.PostAsync(
                       $"api/cuenta-bancaria/eliminar?codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&codempresa={codempresa}", null).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Same pattern as Agregar: the DTO goes as a JSON body and success is judged only by the
        /// status code.
        /// </summary>
        public async Task AgregarCuenta(CuentaBancariaCuentaDto dto)
        {
            using (var resp = await _http.PostAsJsonAsync("api/cuenta-bancaria/agregar-cuenta", dto).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Modification is also sent as POST to its own route, not as PUT like Modificar.
        /// </summary>
        public async Task ModificarCuenta(CuentaBancariaCuentaDto dto)
        {
            using (var resp = await _http.PostAsJsonAsync("api/cuenta-bancaria/modificar-cuenta", dto).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async Task EliminarCuenta(string codcuenta, int codempresa)
        {
            using (var resp = await _http.PostAsync(
                       $"api/cuenta-bancaria/eliminar-cuenta?codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&codempresa={codempresa}", null).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Only the status code is checked, so the caller learns nothing from the server beyond
        /// success or an exception.
        /// </summary>
        public async Task ActualizarSaldoConciliacion(CuentaBancariaSaldoConciliacionDto dto)
        {
            using (var resp = await _http.PostAsJsonAsync("api/cuenta-bancaria/actualizar-saldo-conciliacion", dto).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async Task AgregarConciliacion(CuentaBancariaConciliacionDetalleDto dto)
        {
            using (var resp = await _http.PostAsJsonAsync("api/cuenta-bancaria/agregar-conciliacion", dto).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Removes by conciliation number and company, with both passed as plain integers in the
        /// query string.
        /// </summary>
        public async Task EliminarConciliacion(int codconciliacion, int codempresa)
        {
            using (var resp = await _http.PostAsync(
                       $"api/cuenta-bancaria/eliminar-conciliacion?codconciliacion={codconciliacion}&codempresa={codempresa}", null).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }
        #endregion

        /// <summary>Guarda el maestro en una sola llamada al API.</summary>
        public async Task<CuentaBancariaMaestroAtomicoResultDto> GuardarMaestroAtomicoAsync(
            CuentaBancariaMaestroAtomicoInputDto input)
        {
            // Posts through the client that HttpFactory.GuardadoPara returns for _http, not
            // through _http itself. The using block disposes only the response.
            using (var resp = await HttpFactory.GuardadoPara(_http)
                .PostAsJsonAsync("api/cuenta-bancaria/guardar-maestro-atomico", input).ConfigureAwait(false))
            {
                // The body is read before EnsureSuccessStatusCode, because once that method throws
                // the body is no longer easy to reach.
                if (!resp.IsSuccessStatusCode)
                {
                    // 4xx/5xx con body estructurado: leerlo antes de lanzar para
                    // distinguir error de negocio vs transitorio.
                    var raw = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // Stays null when the body is empty or is not valid JSON for the result type.
                    CuentaBancariaMaestroAtomicoResultDto parsed = null;
                    try
                    {
                        // Property names match without regard to case, so "error" and "Error" both
                        // fill Error. An empty string also throws JsonException, which the empty
                        // catch absorbs.
                        parsed = System.Text.Json.JsonSerializer.Deserialize<CuentaBancariaMaestroAtomicoResultDto>(
                            raw ?? "", new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                    }
                    catch (System.Text.Json.JsonException) { }
                    // A business error is recognised only when Error is non-blank. Otherwise, for
                    // example a 503 with an HTML page, control falls through to
                    // EnsureSuccessStatusCode, which throws.
                    if (parsed != null && !string.IsNullOrWhiteSpace(parsed.Error))
                    {
                        // Success is forced to false so that a body which also carried success
                        // true cannot report an error status as a success.
                        parsed.Success = false;
                        return parsed;
                    }
                    resp.EnsureSuccessStatusCode();
                }
                // On success, a JSON null body becomes a failed result with a message, so callers
                // always get an object to inspect.
                var r = await resp.Content.ReadFromJsonAsync<CuentaBancariaMaestroAtomicoResultDto>().ConfigureAwait(false)
                        ?? new CuentaBancariaMaestroAtomicoResultDto { Success = false, Error = "Respuesta vacia del servidor." };
                return r;
            }
        }

        #region Helpers HTTP

        /// <summary>
        /// Maps 404 and 400 to null and throws on any other failure status. A JSON null body also
        /// yields null.
        /// </summary>
        private async Task<CuentaBancariaDto> GetSingle(string url)
        {
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return null;
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<CuentaBancariaDto>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Shared by every list read. The two mapped statuses and a null body all give a new empty
        /// list, and each call gets its own instance.
        /// </summary>
        private async Task<List<T>> GetList<T>(string url)
        {
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return new List<T>();
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<List<T>>().ConfigureAwait(false) ?? new List<T>();
            }
        }

        /// <summary>
        /// Used only by the conciliation reads. Each call returns a new empty table in the mapped
        /// cases.
        /// </summary>
        private async Task<GalvefenTablaDto> GetTabla(string url)
        {
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return new GalvefenTablaDto();
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false) ?? new GalvefenTablaDto();
            }
        }

        /// <summary>
        /// The body must be a JSON true or false. Text such as "1" or "yes" makes deserialization
        /// throw.
        /// </summary>
        private async Task<bool> ScalarBool(string url)
        {
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return false;
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The body must be a quoted JSON string. A bare number such as 125.50 fails to deserialize
        /// into string and throws, while 404, 400 and JSON null all return the caller's fallback.
        /// </summary>
        private async Task<string> ScalarString(string url, string fallback)
        {
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return fallback;
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? fallback;
            }
        }
        #endregion
    }
}
