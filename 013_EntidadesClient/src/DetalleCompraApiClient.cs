/*
 * Implements IDetalleCompraService over HTTP on the api/detalle-compra routes, using the
 * HttpClient passed in or HttpFactory.Instance for every call. All the table queries go through
 * GetTabla, which maps 404, 400 and a JSON null body to an empty DetalleCompraTablaDto. Top1 maps
 * the same two statuses to null. CantReg, AgregarAux, AgregarM and Eliminar throw on any
 * non-success status.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP para DetalleCompra.
    /// </summary>
    public class DetalleCompraApiClient : IDetalleCompraService
    {
        private readonly System.Net.Http.HttpClient _http;

        public DetalleCompraApiClient() : this(HttpFactory.Instance) { }

        public DetalleCompraApiClient(System.Net.Http.HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<DetalleCompraDto?> Top1(int registro, int codcompra, int codempresa)
        {
            // Same contract as the DetalleCompra2 client: 404 and 400 yield null, and other
            // failure statuses throw.
            using var resp = await _http.GetAsync($"api/detalle-compra/top1?registro={registro}&codcompra={codcompra}&codempresa={codempresa}").ConfigureAwait(false);
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound ||
                resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DetalleCompraDto>().ConfigureAwait(false);
        }

        public async Task<int> CantReg(int codcompra, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-compra/cant-reg?codcompra={codcompra}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The body is read as a bare JSON number; a body that is not an integer makes
            // deserialization throw.
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        /// <summary>
        /// The table queries differ only in route; GetTabla supplies the shared status and null
        /// handling.
        /// </summary>
        public async Task<DetalleCompraTablaDto> ObtenerTodos(int codcompra, int codempresa)
            => await GetTabla($"api/detalle-compra/obtener-todos?codcompra={codcompra}&codempresa={codempresa}").ConfigureAwait(false);

        public async Task<DetalleCompraTablaDto> ObtenerTodosAux(int codcompra, int codempresa)
            => await GetTabla($"api/detalle-compra/obtener-todos-aux?codcompra={codcompra}&codempresa={codempresa}").ConfigureAwait(false);

        public async Task<DetalleCompraTablaDto> ObtenerTodosM(int codcompra, int codempresa)
            => await GetTabla($"api/detalle-compra/obtener-todos-m?codcompra={codcompra}&codempresa={codempresa}").ConfigureAwait(false);

        public async Task<DetalleCompraTablaDto> ObtenerTodosParaBuscar(int codcompra, int codempresa)
            => await GetTabla($"api/detalle-compra/obtener-todos-para-buscar?codcompra={codcompra}&codempresa={codempresa}").ConfigureAwait(false);

        public async Task AgregarAux(DetalleCompraAgregarAuxInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/detalle-compra/agregar-aux", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task AgregarM(DetalleCompraAgregarMInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/detalle-compra/agregar-m", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codcompra, int codempresa)
        {
            // No request body is sent; both keys are carried in the query string.
            using var resp = await _http.PostAsync($"api/detalle-compra/eliminar?codcompra={codcompra}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<DetalleCompraTablaDto> ObtenerCaducados(int codempresa, DateTime caducidad)
            => await GetTabla(FormattableString.Invariant($"api/detalle-compra/obtener-caducados?codempresa={codempresa}&caducidad={caducidad:yyyy-MM-dd}")).ConfigureAwait(false);

        private async Task<DetalleCompraTablaDto> GetTabla(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            // For table queries, 404 and 400 produce an empty table object instead of an
            // exception.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound ||
                resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return new DetalleCompraTablaDto();
            resp.EnsureSuccessStatusCode();
            // A JSON null body is also replaced by an empty table, so this method returns a
            // non-null result whenever it does not throw.
            return await resp.Content.ReadFromJsonAsync<DetalleCompraTablaDto>().ConfigureAwait(false)
                   ?? new DetalleCompraTablaDto();
        }
    }
}
