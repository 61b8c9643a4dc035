/*
 * Sends the calculation as a single GET to api/rh-calculo-fondo-reserva/calcular and returns the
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
    public class RhCalculoFondoReservaApiClient : IRhCalculoFondoReservaService
    {
        private readonly HttpClient _http;

        public RhCalculoFondoReservaApiClient() : this(HttpFactory.Instance) { }

        public RhCalculoFondoReservaApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<RhResultadoCalculoDto> Calcular(string codempleado, int anio, int mes, string modo, int codempresa)
        {
            // The year and month are inserted as plain integers, with no range check here. A null
            // employee code or modo is sent as escaped empty text.
            using var resp = await _http
                .GetAsync($"api/rh-calculo-fondo-reserva/calcular?codempleado={Uri.EscapeDataString(codempleado ?? "")}&anio={anio}&mes={mes}&modo={Uri.EscapeDataString(modo ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A failing status throws first. A JSON null body becomes a new empty DTO instead of
            // null.
            return await resp.Content.ReadFromJsonAsync<RhResultadoCalculoDto>().ConfigureAwait(false) ?? new RhResultadoCalculoDto();
        }
    }
}
