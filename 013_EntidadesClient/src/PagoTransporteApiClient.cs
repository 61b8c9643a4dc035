/*
 * Implements IPagoTransporteService over HTTP. Each call POSTs its input as JSON under
 * api/pago-transporte and throws through EnsureSuccessStatusCode on a non-success status.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class PagoTransporteApiClient : IPagoTransporteService
    {
        private readonly HttpClient _http;

        public PagoTransporteApiClient() : this(HttpFactory.Instance) { }

        public PagoTransporteApiClient(HttpClient http)
        {
            _http = http ?? throw new System.ArgumentNullException(nameof(http));
        }

        public async Task Agregar(PagoTransporteDto input)
        {
            using var resp = await _http
                .PostAsJsonAsync("api/pago-transporte/agregar", input)
                .ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();
        }

        public async Task ModificaPago(PagoTransporteModificaPagoInputDto input)
        {
            using var resp = await _http
                .PostAsJsonAsync("api/pago-transporte/modifica-pago", input)
                .ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();
        }

        public async Task GuardarAtomico(PagoTransporteLoteInputDto input)
        {
            // Builds the request message explicitly so IdempotencyKeyHelper.Apply can act on it
            // before sending. A null input is replaced with an empty lot DTO.
            var request = new HttpRequestMessage(HttpMethod.Post, "api/pago-transporte/guardar-atomico")
            {
                Content = JsonContent.Create(input ?? new PagoTransporteLoteInputDto())
            };
            IdempotencyKeyHelper.Apply(request);

            // Sends through the client that HttpFactory.GuardadoPara returns for _http, not
            // through _http directly.
            using var resp = await HttpFactory.GuardadoPara(_http).SendAsync(request).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
