/*
 * Sends the calculation as a single GET to api/rh-calculo-finiquito/calcular and returns the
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
    public class RhCalculoFiniquitoApiClient : IRhCalculoFiniquitoService
    {
        private readonly HttpClient _http;

        public RhCalculoFiniquitoApiClient() : this(HttpFactory.Instance) { }

        public RhCalculoFiniquitoApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<RhResultadoCalculoDto> Calcular(string codempleado, DateTime fechaSalida, string motivo, string region, int codempresa)
        {
            // The date uses the round-trip "o" format, which keeps fractional seconds and any
            // offset or UTC marker. It is escaped because that text contains characters such as
            // ':' and '+'. Null text arguments are sent as empty values.
            using var resp = await _http
                .GetAsync($"api/rh-calculo-finiquito/calcular?codempleado={Uri.EscapeDataString(codempleado ?? "")}&fechaSalida={Uri.EscapeDataString(fechaSalida.ToString("o"))}&motivo={Uri.EscapeDataString(motivo ?? "")}&region={Uri.EscapeDataString(region ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A failing status throws first. A JSON null body becomes a new empty DTO instead of
            // null.
            return await resp.Content.ReadFromJsonAsync<RhResultadoCalculoDto>().ConfigureAwait(false) ?? new RhResultadoCalculoDto();
        }
    }
}
