/*
 * Sends the calculation as a single GET to api/rh-calculo-vacaciones/calcular and returns the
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
    public class RhCalculoVacacionesApiClient : IRhCalculoVacacionesService
    {
        private readonly HttpClient _http;

        public RhCalculoVacacionesApiClient() : this(HttpFactory.Instance) { }

        public RhCalculoVacacionesApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<RhResultadoCalculoDto> Calcular(string codempleado, DateTime fechaCorte, int diasATomar, int codempresa)
        {
            // The cut-off date uses the round-trip "o" format and is escaped, because that text
            // contains characters such as ':' and '+'. The number of days is inserted as a plain
            // integer with no check here.
            using var resp = await _http
                .GetAsync($"api/rh-calculo-vacaciones/calcular?codempleado={Uri.EscapeDataString(codempleado ?? "")}&fechaCorte={Uri.EscapeDataString(fechaCorte.ToString("o"))}&diasATomar={diasATomar}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A failing status throws first. A JSON null body becomes a new empty DTO instead of
            // null.
            return await resp.Content.ReadFromJsonAsync<RhResultadoCalculoDto>().ConfigureAwait(false) ?? new RhResultadoCalculoDto();
        }
    }
}
