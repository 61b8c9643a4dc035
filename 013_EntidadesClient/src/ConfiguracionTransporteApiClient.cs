/*
 * Reads and saves transport settings for a company and its branches over HTTP. Reads go straight
 * through the HttpClient, while both saves hand the request to DurableHttpPostClient together with
 * that same HttpClient.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Configuración de transporte de la empresa y de cada sucursal. Las escrituras
    /// viajan con IdempotencyKey por <see cref="DurableHttpPostClient"/>.
    /// </summary>
    public class ConfiguracionTransporteApiClient
    {
        private readonly HttpClient _http;
        private readonly DurableHttpPostClient _post;

        /// <summary>
        /// The parameterless form uses the shared HttpFactory.Instance client and a new
        /// DurableHttpPostClient.
        /// </summary>
        public ConfiguracionTransporteApiClient() : this(HttpFactory.Instance, new DurableHttpPostClient()) { }

        public ConfiguracionTransporteApiClient(HttpClient http, DurableHttpPostClient post)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _post = post ?? throw new ArgumentNullException(nameof(post));
        }

        public async Task<ConfiguracionTransporteDto> Obtener(int codempresa, string codsucursal)
        {
            // codsucursal is escaped so that characters such as spaces or & in a branch code can't
            // break the query string; a null branch is sent as an empty value.
            using var resp = await _http.GetAsync(
                $"api/configuracion-transporte/obtener?codempresa={codempresa}&codsucursal={Uri.EscapeDataString(codsucursal ?? "")}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body yields a default DTO carrying the requested keys, so callers never
            // get null; error statuses throw from EnsureSuccessStatusCode instead.
            return await resp.Content.ReadFromJsonAsync<ConfiguracionTransporteDto>().ConfigureAwait(false)
                   ?? new ConfiguracionTransporteDto { Codempresa = codempresa, Codsucursal = codsucursal ?? "" };
        }

        /// <summary>
        /// A null input posts an empty DTO instead of throwing.
        /// </summary>
        public Task GuardarEmpresa(ConfiguracionTransporteEmpresaGuardarDto input)
            => _post.PostAsync(_http, "api/configuracion-transporte/guardar-empresa",
                input ?? new ConfiguracionTransporteEmpresaGuardarDto());

        public Task GuardarSucursal(ConfiguracionTransporteSucursalGuardarDto input)
            => _post.PostAsync(_http, "api/configuracion-transporte/guardar-sucursal",
                input ?? new ConfiguracionTransporteSucursalGuardarDto());
    }
}
