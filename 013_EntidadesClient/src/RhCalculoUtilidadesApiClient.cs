/*
 * Sends the calculation as a single GET to api/rh-calculo-utilidades/calcular and returns the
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
    public class RhCalculoUtilidadesApiClient : IRhCalculoUtilidadesService
    {
        private readonly HttpClient _http;

        public RhCalculoUtilidadesApiClient() : this(HttpFactory.Instance) { }

        public RhCalculoUtilidadesApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<RhResultadoCalculoDto> Calcular(string codempleado, int anio, double totalUtilidad, int codempresa)
        {
            // The total is formatted with the invariant culture so the decimal separator is always
            // a dot. For example, 1234.5 is sent as "1234.5" even under a culture that would write
            // "1234,5".
            using var resp = await _http
                .GetAsync($"api/rh-calculo-utilidades/calcular?codempleado={Uri.EscapeDataString(codempleado ?? "")}&anio={anio}&totalUtilidad={totalUtilidad.ToString(System.Globalization.CultureInfo.InvariantCulture)}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A failing status throws first. A JSON null body becomes a new empty DTO instead of
            // null.
            return await resp.Content.ReadFromJsonAsync<RhResultadoCalculoDto>().ConfigureAwait(false) ?? new RhResultadoCalculoDto();
        }
    }
}
