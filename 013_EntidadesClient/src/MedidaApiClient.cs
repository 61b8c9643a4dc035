/*
 * Implements IMedidaService over HTTP. Each method builds a relative api/medida or api/v2/medida
 * URL on the shared HttpClient, sends a GET or a POST, and turns the JSON body into the service's
 * return type. Reads and the older writes check the status themselves, so a non-success code
 * throws HttpRequestException through EnsureSuccessStatusCode. The two V2 writes instead hand the
 * client, the path and the payload to the DurableHttpPostClient and return what it produces.
 * String arguments are URI-escaped with null sent as empty, and list reads never return null.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP concreto de <see cref="IMedidaService"/>. Endpoints base: api/medida/*.
    /// </summary>
    public class MedidaApiClient : IMedidaService
    {
        /// <summary>
        /// Every request goes through this client, and all paths here are relative, so whoever
        /// supplies it must have set its base address.
        /// </summary>
        private readonly HttpClient _http;
        /// <summary>
        /// Only CrearV2 and ModificarV2 use this, passing it _http along with their payload.
        /// </summary>
        private readonly DurableHttpPostClient _durable;

        /// <summary>
        /// Uses the shared HttpFactory.Instance client and passes null so the other constructor
        /// builds a new DurableHttpPostClient.
        /// </summary>
        public MedidaApiClient() : this(HttpFactory.Instance, null) { }

        public MedidaApiClient(HttpClient http, DurableHttpPostClient? durable = null)
        {
            // Unlike MesasApiClient, a null client is rejected here with ArgumentNullException
            // instead of falling back to the shared instance.
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _durable = durable ?? new DurableHttpPostClient();
        }

        public async Task<MedidaDto?> Top1(string codmedida, int codempresa)
        {
            // A null codmedida is sent as an empty value, and escaping keeps reserved characters
            // inside the parameter: "A B&C" goes out as A%20B%26C.
            using var resp = await _http.GetAsync(
                $"api/medida/top1?codmedida={Uri.EscapeDataString(codmedida ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            // Callers see both 404 and 400 as no matching medida and get null; any other
            // non-success status throws on the next line.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            // This can still be null when the server answers 200 with a JSON null body.
            return await resp.Content.ReadFromJsonAsync<MedidaDto>().ConfigureAwait(false);
        }

        public async Task<int> CantReg(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/medida/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<MedidaListaDto>> ObtenerTodos(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/medida/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body becomes an empty list, so callers can iterate without a null check;
            // ObtenerTodosPOS, CboMedida and Buscar follow the same rule.
            return await resp.Content.ReadFromJsonAsync<List<MedidaListaDto>>().ConfigureAwait(false)
                   ?? new List<MedidaListaDto>();
        }

        public async Task<List<MedidaDto>> ObtenerTodosPOS(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/medida/obtener-todos-pos?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<MedidaDto>>().ConfigureAwait(false)
                   ?? new List<MedidaDto>();
        }

        public async Task<List<MedidaCboDto>> CboMedida(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/medida/cbo?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<MedidaCboDto>>().ConfigureAwait(false)
                   ?? new List<MedidaCboDto>();
        }

        public async Task<bool> ExisteReg(string codmedida, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/medida/existe?codmedida={Uri.EscapeDataString(codmedida ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> ExisteDescripcion(string descripcion, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/medida/existe-descri?descripcion={Uri.EscapeDataString(descripcion ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> ExistenMovimientos(string codmedida, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/medida/existen-movimientos?codmedida={Uri.EscapeDataString(codmedida ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<string> ObtenerCodMedida(string nombre, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/medida/obt-cod-medida?nombre={Uri.EscapeDataString(nombre ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body is returned as an empty string rather than null.
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "";
        }

        public Task<MedidaWriteResultDto> CrearV2(MedidaCrearV2InputDto? input)
        {
            // A null input is replaced by a default DTO, so the post always carries an object
            // body.
            input = input ?? new MedidaCrearV2InputDto();
            return _durable.PostAsync<MedidaWriteResultDto>(_http, "api/v2/medida", input);
        }

        public Task<MedidaWriteResultDto> ModificarV2(MedidaModificarV2InputDto? input)
        {
            input = input ?? new MedidaModificarV2InputDto();
            // Follows the same null-to-default rule as CrearV2; the result and any errors come
            // from DurableHttpPostClient.PostAsync, not from this class.
            return _durable.PostAsync<MedidaWriteResultDto>(_http, "api/v2/medida/modificar", input);
        }

        public async Task Agregar(MedidaDto input)
        {
            // The response body is ignored; only the status matters, and a non-success code throws
            // HttpRequestException.
            using var resp = await _http.PostAsJsonAsync("api/medida/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(MedidaDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/medida/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(string codmedida, int codempresa)
        {
            // The POST has no body; both keys travel in the query string, escaped the same way as
            // in the GET methods.
            using var resp = await _http.PostAsync(
                $"api/medida/eliminar?codmedida={Uri.EscapeDataString(codmedida ?? "")}&codempresa={codempresa}",
                null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<List<MedidaListaDto>> Buscar(MedidaBuscarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/medida/buscar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<MedidaListaDto>>().ConfigureAwait(false)
                   ?? new List<MedidaListaDto>();
        }
    }
}
