/*
 * Calls the datos-empresa HTTP endpoints to read, probe, add, delete and atomically save the
 * record, using relative URLs over an injected or shared HttpClient. Responses with no usable data
 * become values the caller can test: Top1 turns 404 and 400 into null, and the probe and the
 * atomic save replace a null body with a failure DTO. Every other non-success status throws
 * HttpRequestException through EnsureSuccessStatusCode.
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
    /// Cliente HTTP real para los endpoints de Datos Empresa.
    /// </summary>
    public class DatosEmpresaApiClient : IDatosEmpresaService
    {
        private readonly HttpClient _http;

        public DatosEmpresaApiClient() : this(HttpFactory.Instance) { }
        public DatosEmpresaApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<DatosEmpresaDto> Top1()
        {
            using (var resp = await _http.GetAsync("api/datos-empresa/top1").ConfigureAwait(false))
            {
                // Only these two statuses mean there is no record; any other unsuccessful status
                // throws on the next step.
                if (resp.StatusCode == System.Net.HttpStatusCode.NotFound ||
                    resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                {
                    return null; // fila vacia
                }
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<DatosEmpresaDto>().ConfigureAwait(false);
            }
        }

        public async Task<DatosEmpresaProbeDto> ProbarConexion()
        {
            using (var resp = await _http.GetAsync("api/datos-empresa/probar-conexion").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A JSON null body is reported as a failed probe with hayerror 1, so callers never
                // receive null.
                return await resp.Content.ReadFromJsonAsync<DatosEmpresaProbeDto>().ConfigureAwait(false)
                       ?? new DatosEmpresaProbeDto { hayerror = 1, deserror = "Respuesta vacia." };
            }
        }

        public async Task Agregar(DatosEmpresaAgregarInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/datos-empresa/agregar", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task Eliminar()
        {
            // Sends a POST with no body.
            using (var resp = await _http.PostAsync("api/datos-empresa/eliminar", null).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task<DatosEmpresaGuardarAtomicoResultDto> GuardarAtomicoAsync(DatosEmpresaGuardarAtomicoInputDto input)
        {
            // This request goes through the client returned by HttpFactory.GuardadoPara(_http)
            // rather than through _http directly.
            using (var resp = await HttpFactory.GuardadoPara(_http).PostAsJsonAsync("api/datos-empresa/guardar-atomico", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                var dto = await resp.Content.ReadFromJsonAsync<DatosEmpresaGuardarAtomicoResultDto>().ConfigureAwait(false);
                // An empty body becomes a failure result with PasoQueFallo "respuesta", so
                // DatosEmpresa.GuardarAtomico throws instead of treating it as success.
                return dto ?? new DatosEmpresaGuardarAtomicoResultDto
                {
                    Success = false,
                    Error = "Respuesta vacia.",
                    PasoQueFallo = "respuesta"
                };
            }
        }
    }
}
