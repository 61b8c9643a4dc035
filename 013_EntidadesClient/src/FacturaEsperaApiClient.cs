/*
 * Implements IFacturaEsperaService over HTTP, with each method mapped to one route under
 * api/factura-espera. Reads use GET with the parameters in the query string, and writes use POST.
 * Failures surface in two ways: Top1Async turns 404 and 400 into null, while the other calls throw
 * through EnsureSuccessStatusCode or GetFromJsonAsync. The atomic save builds its own request with
 * an idempotency key and sends it through HttpFactory.GuardadoPara instead of the stored client.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class FacturaEsperaApiClient : IFacturaEsperaService
    {
        private readonly HttpClient _http;

        public FacturaEsperaApiClient(HttpClient http = null)
        {
            // With no client supplied, HttpFactory.Instance is used. All routes are relative, so
            // whichever client is used needs a BaseAddress.
            _http = http ?? HttpFactory.Instance;
        }

        public async Task<FacturaEsperaDto> Top1Async(int codfactura, int codempresa)
        {
            var resp = await _http.GetAsync($"api/factura-espera/top1?codfactura={codfactura}&codempresa={codempresa}").ConfigureAwait(false);
            // These two codes are checked before EnsureSuccessStatusCode, so a missing record and
            // a rejected request both reach callers as null. Any other failure throws.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<FacturaEsperaDto>().ConfigureAwait(false);
        }

        public async Task<int> CantRegAsync(int codempresa)
            => await _http.GetFromJsonAsync<int>($"api/factura-espera/cant-reg?codempresa={codempresa}").ConfigureAwait(false);

        public async Task<GalvefenTablaDto> ObtenerTodos2Async(string usuario, int codempresa)
            => await _http.GetFromJsonAsync<GalvefenTablaDto>($"api/factura-espera/obtener-todos2?usuario={Uri.EscapeDataString(usuario ?? "")}&codempresa={codempresa}").ConfigureAwait(false);

        public async Task<bool> ExisteRegAsync(string usuario, int codempresa)
            => await _http.GetFromJsonAsync<bool>($"api/factura-espera/existe?usuario={Uri.EscapeDataString(usuario ?? "")}&codempresa={codempresa}").ConfigureAwait(false);

        public async Task AgregarAsync(FacturaEsperaDto input)
        {
            var resp = await _http.PostAsJsonAsync("api/factura-espera/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<int> ObtenerNumeroAsync(int codempresa)
            => await _http.GetFromJsonAsync<int>($"api/factura-espera/obtener-numero?codempresa={codempresa}").ConfigureAwait(false);

        public async Task GuardarEsperaAtomicoAsync(FacturaEsperaGuardarAtomicoInputDto input)
        {
            // A null input is replaced by an empty DTO, so the request always carries a JSON body.
            var req = new HttpRequestMessage(HttpMethod.Post, "api/factura-espera/guardar-espera-atomico")
            {
                Content = JsonContent.Create(input ?? new FacturaEsperaGuardarAtomicoInputDto())
            };
            // Idempotency-Key: el reintento de un Timeout NO duplica la espera (anti-doble-espera).
            IdempotencyKeyHelper.Apply(req);
            // The response is disposed as soon as its status has been checked.
            using (var resp = await HttpFactory.GuardadoPara(_http).SendAsync(req).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task EliminarAsync(int codfactura, int codempresa)
        {
            // POST with no body; both keys travel in the query string.
            var resp = await _http.PostAsync($"api/factura-espera/eliminar?codfactura={codfactura}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizarEstadoAsync(string Estado, int numero, int codempresa)
        {
            // Estado is escaped, and a null Estado is sent as an empty value.
            var resp = await _http.PostAsync($"api/factura-espera/actualizar-estado?Estado={Uri.EscapeDataString(Estado ?? "")}&numero={numero}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
