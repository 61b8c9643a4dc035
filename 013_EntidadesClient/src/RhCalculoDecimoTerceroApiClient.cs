/*
 * Sends the calculation as a single GET to api/rh-calculo-decimo-tercero/calcular and returns the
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
    public class RhCalculoDecimoTerceroApiClient : IRhCalculoDecimoTerceroService
    {
        private readonly HttpClient _http;

        public RhCalculoDecimoTerceroApiClient() : this(HttpFactory.Instance) { }

        public RhCalculoDecimoTerceroApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<RhResultadoCalculoDto> Calcular(string codempleado, int anio, string forma, int codempresa)
        {
            // A null employee code or forma is sent as empty text, escaped so reserved characters
            // stay inside their parameter. The year is inserted as a plain integer.
            using var resp = await _http
                .GetAsync($"api/rh-calculo-decimo-tercero/calcular?codempleado={Uri.EscapeDataString(codempleado ?? "")}&anio={anio}&forma={Uri.EscapeDataString(forma ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A failing status throws first. A JSON null body becomes a new empty DTO instead of
            // null.
            return await resp.Content.ReadFromJsonAsync<RhResultadoCalculoDto>().ConfigureAwait(false) ?? new RhResultadoCalculoDto();
        }
    }
}
