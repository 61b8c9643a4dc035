/*
 * Implements IEmpresaService by turning each call into an HTTP request on api/empresa routes.
 * Inputs go out as JSON bodies or query-string values, and the JSON reply is read into a DTO.
 * Top1, Top2 and GetTribAsync map 404 and 400 to null, while the other methods throw through
 * EnsureSuccessStatusCode on any non-success status. Scalar endpoints return wrapper DTOs whose
 * Valor is unwrapped with a default when the body is null. The atomic create, modify and add calls
 * use the client returned by HttpFactory.GuardadoPara(_http), and the create call also routes
 * through DurableHttpPostClient with an idempotency key.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP para IEmpresaService.
    /// </summary>
    public class EmpresaApiClient : IEmpresaService
    {
        /// <summary>
        /// Base client for every request. Routes such as api/empresa/guardar are relative, so this
        /// client needs a BaseAddress for them to resolve.
        /// </summary>
        private readonly HttpClient _http;
        /// <summary>
        /// Created per instance and used only by CrearEmpresaConTribAtomicoAsync.
        /// </summary>
        private readonly DurableHttpPostClient _durable = new DurableHttpPostClient();

        /// <summary>
        /// Reuses the shared HttpFactory.Instance client instead of creating a new HttpClient for
        /// each API client.
        /// </summary>
        public EmpresaApiClient() : this(HttpFactory.Instance) { }

        public EmpresaApiClient(HttpClient http)
        {
            // Rejects a null client at construction, so no later call can fail on a missing
            // client.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<EmpresaGuardarResultDto> GuardarAsync(EmpresaGuardarInputDto input)
        {
            // The using block disposes the response after the body is read. ConfigureAwait(false)
            // keeps the continuation from resuming on a captured context.
            using (var resp = await _http.PostAsJsonAsync("api/empresa/guardar", input).ConfigureAwait(false))
            {
                // Any non-2xx status throws HttpRequestException before the body is read, so
                // callers never receive a partial result.
                resp.EnsureSuccessStatusCode();
                // Null when the server answers with a JSON null body.
                var result = await resp.Content.ReadFromJsonAsync<EmpresaGuardarResultDto>().ConfigureAwait(false);
                return result;
            }
        }

        public async Task<AsistenteCrearEmpresaResultDto> CrearEmpresaConTribAtomicoAsync(AsistenteCrearEmpresaInputDto input)
        {
            // Checked first because the key check below dereferences input.
            if (input == null) throw new ArgumentNullException(nameof(input));
            Guid g;
            // A null or non-GUID key such as "abc" fails TryParse and is replaced on the caller's
            // own input object. A later call with that same object therefore sends the same key,
            // while a valid GUID string is kept as is.
            if (!Guid.TryParse(input.IdempotencyKey, out g)) input.IdempotencyKey = IdempotencyKeyHelper.NewKey();
            // Unlike GuardarAsync, this post goes through DurableHttpPostClient on the client from
            // HttpFactory.GuardadoPara(_http). The result is returned exactly as that helper
            // produces it, with no status check here.
            return await _durable.PostAsync<AsistenteCrearEmpresaResultDto>(HttpFactory.GuardadoPara(_http), "api/empresa/crear-con-trib-atomico", input).ConfigureAwait(false);
        }

        public async Task<EmpresaModificarMaestroResultDto> ModificarEmpresaMaestroAtomicoAsync(EmpresaModificarMaestroInputDto input)
        {
            // Sends through the client from HttpFactory.GuardadoPara(_http) rather than _http,
            // like the create and add atomic calls.
            using (var resp = await HttpFactory.GuardadoPara(_http).PostAsJsonAsync("api/empresa/modificar-maestro-atomico", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<EmpresaModificarMaestroResultDto>().ConfigureAwait(false);
            }
        }

        public async Task<EmpresaDto> Top1(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/empresa/top1?codempresa={codempresa}").ConfigureAwait(false))
            {
                // 404 and 400 both yield null, so Top1(999) answered with 404 returns null instead
                // of throwing. Any other failure, such as 500, still throws on the next line.
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                    return null;
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<EmpresaDto>().ConfigureAwait(false);
            }
        }

        public async Task<EmpresaTop2Dto> Top2(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/empresa/top2?codempresa={codempresa}").ConfigureAwait(false))
            {
                // Same not-found mapping as Top1.
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                    return null;
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<EmpresaTop2Dto>().ConfigureAwait(false);
            }
        }

        public async Task<EmpresaTribDto> GetTribAsync(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/empresa/trib?codempresa={codempresa}").ConfigureAwait(false))
            {
                // Same not-found mapping as Top1, so callers must handle a null tax record.
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                    return null;
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<EmpresaTribDto>().ConfigureAwait(false);
            }
        }

        public async Task<GalvefenTablaDto> ObtenerTodosAsync(string licencia)
        {
            // A null or empty licencia omits the query string entirely. Otherwise the value is
            // escaped, so "A&B" becomes ?licencia=A%26B and the ampersand cannot split the
            // parameter.
            var qs = string.IsNullOrEmpty(licencia) ? "" : "?licencia=" + Uri.EscapeDataString(licencia);
            using (var resp = await _http.GetAsync("api/empresa/obtener-todos" + qs).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false);
            }
        }

        public async Task<GalvefenTablaDto> ObtenerAccesoAsync(string licencia)
        {
            // Same optional, escaped licencia handling as ObtenerTodosAsync.
            var qs = string.IsNullOrEmpty(licencia) ? "" : "?licencia=" + Uri.EscapeDataString(licencia);
            using (var resp = await _http.GetAsync("api/empresa/obtener-acceso" + qs).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false);
            }
        }

        public async Task<GalvefenTablaDto> ObtenerAcceso2Async(string licencia)
        {
            // Same optional, escaped licencia handling as ObtenerTodosAsync.
            var qs = string.IsNullOrEmpty(licencia) ? "" : "?licencia=" + Uri.EscapeDataString(licencia);
            using (var resp = await _http.GetAsync("api/empresa/obtener-acceso2" + qs).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Unlike Top1, a 404 here throws instead of returning null.
        /// </summary>
        public async Task<GalvefenTablaDto> DocumentosPendientesAsync(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/empresa/documentos-pendientes?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false);
            }
        }

        public async Task<GalvefenTablaDto> DocumentosPendientesConteoAsync(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/empresa/documentos-pendientes-conteo?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false);
            }
        }

        public async Task<GalvefenTablaDto> DocumentosPendientesFEAsync(int codempresa, string tipo)
        {
            // A null tipo is sent as an empty tipo= value, because Uri.EscapeDataString throws on
            // null.
            var qs = $"api/empresa/documentos-pendientes-fe?codempresa={codempresa}&tipo={Uri.EscapeDataString(tipo ?? "")}";
            using (var resp = await _http.GetAsync(qs).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false);
            }
        }

        public async Task<GalvefenTablaDto> DocumentosPendientesUnicoAsync(int coddoc, int codempresa, string tipo)
        {
            // The int parameters need no escaping. Only tipo is escaped, and a null tipo becomes
            // an empty value.
            var qs = $"api/empresa/documentos-pendientes-unico?coddoc={coddoc}&codempresa={codempresa}&tipo={Uri.EscapeDataString(tipo ?? "")}";
            using (var resp = await _http.GetAsync(qs).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false);
            }
        }

        public async Task<bool> ExisteRegAsync(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/empresa/existe?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                var result = await resp.Content.ReadFromJsonAsync<EmpresaBoolResultDto>().ConfigureAwait(false);
                // A JSON null body gives false rather than an exception.
                return result?.Valor ?? false;
            }
        }

        public async Task<string> ObtenerRucAsync(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/empresa/ruc?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                var result = await resp.Content.ReadFromJsonAsync<EmpresaStringResultDto>().ConfigureAwait(false);
                // A null body or null Valor yields "0", so callers always get a non-null string.
                return result?.Valor ?? "0";
            }
        }

        public async Task<int> CantRegAsync()
        {
            using (var resp = await _http.GetAsync("api/empresa/cantreg").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                var result = await resp.Content.ReadFromJsonAsync<EmpresaIntResultDto>().ConfigureAwait(false);
                // A null body counts as zero records.
                return result?.Valor ?? 0;
            }
        }

        public async Task<bool> ExisteDatosTribAsync(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/empresa/existe-trib?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                var result = await resp.Content.ReadFromJsonAsync<EmpresaBoolResultDto>().ConfigureAwait(false);
                // A null body gives false, as in ExisteRegAsync.
                return result?.Valor ?? false;
            }
        }

        public async Task<GalvefenTablaDto> ObtenerDatosTribTablaAsync(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/empresa/obtener-trib-tabla?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false);
            }
        }

        public async Task<EmpresaAgregarMaestroResultDto> AgregarEmpresaMaestroAtomicoAsync(EmpresaAgregarMaestroInputDto input)
        {
            // Uses the client from HttpFactory.GuardadoPara(_http), like
            // ModificarEmpresaMaestroAtomicoAsync.
            using (var resp = await HttpFactory.GuardadoPara(_http).PostAsJsonAsync("api/empresa/agregar-maestro-atomico", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<EmpresaAgregarMaestroResultDto>().ConfigureAwait(false);
            }
        }

        public async Task<EmpresaEliminarResultDto> EliminarEmpresaAtomicoAsync(int codempresa)
        {
            // Wraps the single id in a body DTO, so callers pass only codempresa.
            var input = new EmpresaEliminarInputDto { codempresa = codempresa };
            // Posts on _http directly rather than through HttpFactory.GuardadoPara like the other
            // atomic writes.
            using (var resp = await _http.PostAsJsonAsync("api/empresa/eliminar-atomico", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<EmpresaEliminarResultDto>().ConfigureAwait(false);
            }
        }
    }
}
