/*
 * Implements IPago2Service over HTTP: each method sends one request to a path under api/pago2,
 * relative to the HttpClient's base address. It uses GET for queries and POST for changes, with
 * keys in the query string and DTOs as JSON bodies. Each response is disposed by its using
 * declaration after EnsureSuccessStatusCode has turned a non-success status into an
 * HttpRequestException. Top1 alone maps some error statuses to null, while the list reads and the
 * position and activation reads fall back to an empty list or a new DTO when the body deserializes
 * to null.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>Cliente API de Pago2. Cada metodo delega a un endpoint de api/pago2.
    /// Usa <see cref="HttpFactory.Instance"/> por defecto; se puede inyectar otro HttpClient
    /// para tests.</summary>
    public class Pago2ApiClient : IPago2Service
    {
        /// <summary>
        /// Client supplied at construction; this class never disposes it.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// The parameterless form uses the shared HttpFactory.Instance client.
        /// </summary>
        public Pago2ApiClient()
            : this(HttpFactory.Instance) { }

        public Pago2ApiClient(HttpClient http)
        {
            // A null client is rejected here rather than failing on the first request.
            _http = http ?? throw new System.ArgumentNullException(nameof(http));
        }

        /// <inheritdoc />
        public async Task<Pago2Dto> Top1(int codpago, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/pago2/top1?codpago={codpago}&codempresa={codempresa}").ConfigureAwait(false);
            // Both 404 and 400 return null, which makes Pago2's loaders keep their defaults. Any
            // other non-success status still throws on the next line.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<Pago2Dto>().ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<int> CantReg(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/pago2/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The body is read as a bare JSON number.
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<List<Pago2ListaDto>> ObtenerTodos(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/pago2/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A body of JSON null gives an empty list, so Pago2 can iterate the result without a
            // null check.
            return await resp.Content.ReadFromJsonAsync<List<Pago2ListaDto>>().ConfigureAwait(false) ?? new List<Pago2ListaDto>();
        }

        /// <inheritdoc />
        public async Task<List<Pago2AdelantoDto>> ObtenerAdelantos(int codempresa, string codproveedor)
        {
            // codproveedor is percent-escaped so that spaces, ampersands or other reserved
            // characters stay inside the parameter value; null is sent as an empty value.
            using var resp = await _http.GetAsync($"api/pago2/obtener-adelantos?codempresa={codempresa}&codproveedor={System.Uri.EscapeDataString(codproveedor ?? "")}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<Pago2AdelantoDto>>().ConfigureAwait(false) ?? new List<Pago2AdelantoDto>();
        }

        /// <inheritdoc />
        public async Task<List<Pago2PaginadoDto>> ObtenerTodosPaginado(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/pago2/obtener-paginado?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<Pago2PaginadoDto>>().ConfigureAwait(false) ?? new List<Pago2PaginadoDto>();
        }

        /// <inheritdoc />
        public async Task<bool> ExisteReg(int codpago, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/pago2/existe?codpago={codpago}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task Agregar(Pago2Dto input)
        {
            // The whole DTO is serialized as JSON, and no response body is read.
            using var resp = await _http.PostAsJsonAsync("api/pago2/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <inheritdoc />
        public async Task<int> ObtenerNumero(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/pago2/obtener-numero?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<Pago2PosicionDto> ObtenerPosicion(int codpago, int codempresa, int registrospagina)
        {
            using var resp = await _http.GetAsync($"api/pago2/obtener-posicion?codpago={codpago}&codempresa={codempresa}&registrospagina={registrospagina}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A null body yields a new Pago2PosicionDto, whose Pagina and Fila then reach
            // Pago2.ObtenerPosicion as their defaults.
            return await resp.Content.ReadFromJsonAsync<Pago2PosicionDto>().ConfigureAwait(false) ?? new Pago2PosicionDto();
        }

        /// <inheritdoc />
        public async Task Modificar(Pago2Dto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/pago2/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <inheritdoc />
        public async Task Eliminar(int codpago, int codempresa)
        {
            // POST with no content; both keys travel in the query string.
            using var resp = await _http.PostAsync($"api/pago2/eliminar?codpago={codpago}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <inheritdoc />
        public async Task AnularPago(int codpago, int codempresa)
        {
            // Sent through the client that HttpFactory.GuardadoPara returns for _http rather than
            // through _http directly. AnularPagoMovimientos does the same, while the revert and
            // the other POSTs use _http.
            using var resp = await HttpFactory.GuardadoPara(_http).PostAsync($"api/pago2/anular-pago?codpago={codpago}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <inheritdoc />
        public async Task AnularPagoMovimientos(int codpago, int codempresa)
        {
            using var resp = await HttpFactory.GuardadoPara(_http).PostAsync($"api/pago2/anular-pago-movimientos?codpago={codpago}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <inheritdoc />
        public async Task AnularPagoMovimientos_Revertir(int codpago, int codempresa)
        {
            using var resp = await _http.PostAsync($"api/pago2/anular-pago-movimientos-revertir?codpago={codpago}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <inheritdoc />
        public async Task<Pago2ActivarResultDto> ActivarPago(int codpago, int codempresa)
        {
            using var resp = await _http.PostAsync($"api/pago2/activar-pago?codpago={codpago}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A null body yields a new result DTO, so Pago2.ActivarPago can read Resultado without
            // a null check.
            return await resp.Content.ReadFromJsonAsync<Pago2ActivarResultDto>().ConfigureAwait(false) ?? new Pago2ActivarResultDto();
        }

        /// <inheritdoc />
        public async Task ActualizaMultiplesFacturas(Pago2ActualizaMultipleInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/pago2/actualiza-multiples-facturas", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <inheritdoc />
        public async Task ActualizaExcedente(Pago2ActualizaExcedenteInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/pago2/actualiza-excedente", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <inheritdoc />
        public async Task<List<int>> PagosMultiplesFacturas(int numero, int codempresa)
        {
            // Returns bare int ids, which Pago2 places one per row in a single-column DataTable.
            using var resp = await _http.GetAsync($"api/pago2/pagos-multiples-facturas?numero={numero}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<int>>().ConfigureAwait(false) ?? new List<int>();
        }
    }
}
