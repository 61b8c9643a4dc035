/*
 * Implements IDetalleCobroFormaService over HTTP, mapping each operation to a relative route under
 * api/detalle-cobro-forma. Reads use GET with the keys in the query string and deserialize the
 * JSON response. Writes POST either a JSON body or, for key-only operations, the keys in the query
 * string with no body. Each response is disposed after use. An unsuccessful status throws
 * HttpRequestException from EnsureSuccessStatusCode, except 404 and 400 on Top1.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class DetalleCobroFormaApiClient : IDetalleCobroFormaService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// Uses the shared HttpFactory.Instance client. The relative routes below only resolve if
        /// that client has a base address set.
        /// </summary>
        public DetalleCobroFormaApiClient() : this(HttpFactory.Instance) { }

        public DetalleCobroFormaApiClient(HttpClient http)
        {
            // Rejects a null client at construction, so the failure shows here rather than on the
            // first request.
            _http = http ?? throw new System.ArgumentNullException(nameof(http));
        }

        public async Task<DetalleCobroFormaDto> Top1(int registro, int codcobro, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-cobro-forma/top1?registro={registro}&codcobro={codcobro}&codempresa={codempresa}").ConfigureAwait(false);
            // Both 404 and 400 are reported to the caller as null, meaning no row. Any other
            // failure status throws on the next line.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            // A JSON null body also yields null, which the loading code treats like a missing row.
            return await resp.Content.ReadFromJsonAsync<DetalleCobroFormaDto>().ConfigureAwait(false);
        }

        public async Task<List<DetalleCobroFormaListaDto>> ObtenerTodos(int codcobro, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-cobro-forma/obtener-todos?codcobro={codcobro}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A null JSON body becomes an empty list, so callers can iterate without a null check.
            return await resp.Content.ReadFromJsonAsync<List<DetalleCobroFormaListaDto>>().ConfigureAwait(false) ?? new List<DetalleCobroFormaListaDto>();
        }

        public async Task<bool> ExisteReg(int registro, int codcobro, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-cobro-forma/existe?registro={registro}&codcobro={codcobro}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The body must be a bare JSON true or false.
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task Agregar(DetalleCobroFormaAgregarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/detalle-cobro-forma/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Agregar2(DetalleCobroFormaAgregarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/detalle-cobro-forma/agregar2", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(DetalleCobroFormaAgregarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/detalle-cobro-forma/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task EliminarRegistro(int registro, int codcobro, int codempresa)
        {
            // Null content: the keys travel only in the query string, and the POST carries no
            // body.
            using var resp = await _http.PostAsync($"api/detalle-cobro-forma/eliminar-registro?registro={registro}&codcobro={codcobro}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizarDeposito(DetalleCobroFormaActualizarDepositoInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/detalle-cobro-forma/actualizar-deposito", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizarDepositoRecaudacion(DetalleCobroFormaActualizarRecaudacionInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/detalle-cobro-forma/actualizar-deposito-recaudacion", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizarDepositoRecaudacionSolo(int recaudacion, int codcobro, int codempresa)
        {
            // Like EliminarRegistro, sends its values in the query string with an empty POST body.
            using var resp = await _http.PostAsync($"api/detalle-cobro-forma/actualizar-deposito-recaudacion-solo?recaudacion={recaudacion}&codcobro={codcobro}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
