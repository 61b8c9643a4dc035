/*
 * Sends the calculation as a single GET to api/rh-calculo-retencion-ir/calcular and returns the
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
    public class RhCalculoRetencionIRApiClient : IRhCalculoRetencionIRService
    {
        private readonly HttpClient _http;

        public RhCalculoRetencionIRApiClient() : this(HttpFactory.Instance) { }

        public RhCalculoRetencionIRApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<RhResultadoCalculoDto> Calcular(string codempleado, int anio, int mesActual, int codempresa)
        {
            // The year and current month are inserted as plain integers. Only the employee code is
            // escaped, and a null code is sent as an empty value.
            using var resp = await _http
                .GetAsync($"api/rh-calculo-retencion-ir/calcular?codempleado={Uri.EscapeDataString(codempleado ?? "")}&anio={anio}&mesActual={mesActual}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A failing status throws first. A JSON null body becomes a new empty DTO instead of
            // null.
            return await resp.Content.ReadFromJsonAsync<RhResultadoCalculoDto>().ConfigureAwait(false) ?? new RhResultadoCalculoDto();
        }
    }
}
