/*
 * Sends the calculation as a single GET to api/rh-calculo-decimo-cuarto/calcular and returns the
 * decoded result DTO. The parameterless constructor uses the shared HttpFactory.Instance client.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class RhCalculoDecimoCuartoApiClient : IRhCalculoDecimoCuartoService
    {
        private readonly HttpClient _http;

        public RhCalculoDecimoCuartoApiClient() : this(HttpFactory.Instance) { }

        public RhCalculoDecimoCuartoApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<RhResultadoCalculoDto> Calcular(string codempleado, int anio, string region, int codempresa)
        {
            // A null employee code or region is sent as empty text. Both are escaped so that
            // reserved characters stay inside their own parameter.
            using var resp = await _http
                .GetAsync($"api/rh-calculo-decimo-cuarto/calcular?codempleado={Uri.EscapeDataString(codempleado ?? "")}&anio={anio}&region={Uri.EscapeDataString(region ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A failing status has already thrown above. A JSON null body becomes a new empty DTO
            // rather than null.
            return await resp.Content.ReadFromJsonAsync<RhResultadoCalculoDto>().ConfigureAwait(false) ?? new RhResultadoCalculoDto();
        }
    }
}
