/*
 * Implements IDetalleRequisicionService by mapping each call to a GET or POST on
 * api/detalle-requisicion, with the keys passed in the query string. Reads deserialize JSON, and
 * the list and table reads turn a null body into an empty instance; writes only check the status.
 * Non-success statuses throw HttpRequestException, except the 404 and 400 cases in Top1Async.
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
    public class DetalleRequisicionApiClient : IDetalleRequisicionService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// The default constructor binds to the shared HttpFactory.Instance client.
        /// </summary>
        public DetalleRequisicionApiClient() : this(HttpFactory.Instance) { }

        public DetalleRequisicionApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        /// <summary>
        /// Returns null when the server answers 404 or 400, so a missing or rejected row reads as
        /// absent. Other failures throw, and a successful response whose body is JSON null still
        /// comes back as null.
        /// </summary>
        public async Task<DetalleRequisicionDto> Top1Async(int registro, int codrequisicion, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/detalle-requisicion/top1?registro={registro}&codrequisicion={codrequisicion}&codempresa={codempresa}").ConfigureAwait(false))
            {
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                    return null;
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<DetalleRequisicionDto>().ConfigureAwait(false);
            }
        }

        public async Task<int> CantRegAsync(int codrequisicion, int codempresa)
        {
            // GetFromJsonAsync throws on a non-success status, so a failed request yields an
            // exception rather than a count of zero.
            return await _http.GetFromJsonAsync<int>(
                $"api/detalle-requisicion/cant-reg?codrequisicion={codrequisicion}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegAsync(int registro, int codrequisicion, int codempresa)
        {
            return await _http.GetFromJsonAsync<bool>(
                $"api/detalle-requisicion/existe?registro={registro}&codrequisicion={codrequisicion}&codempresa={codempresa}").ConfigureAwait(false);
        }

        /// <summary>
        /// A JSON null body becomes an empty list, so callers can iterate the result without a null
        /// check.
        /// </summary>
        public async Task<List<DetalleRequisicionListaDto>> ObtenerTodosAsync(int codrequisicion, int codempresa)
        {
            return await _http.GetFromJsonAsync<List<DetalleRequisicionListaDto>>(
                       $"api/detalle-requisicion/obtener-todos?codrequisicion={codrequisicion}&codempresa={codempresa}").ConfigureAwait(false)
                   ?? new List<DetalleRequisicionListaDto>();
        }

        public async Task<List<DetalleRequisicionLista2Dto>> ObtenerTodos2Async(int codrequisicion, int codempresa)
        {
            return await _http.GetFromJsonAsync<List<DetalleRequisicionLista2Dto>>(
                       $"api/detalle-requisicion/obtener-todos2?codrequisicion={codrequisicion}&codempresa={codempresa}").ConfigureAwait(false)
                   ?? new List<DetalleRequisicionLista2Dto>();
        }

        public async Task<List<DetalleRequisicionParaBuscarDto>> ObtenerTodosParaBuscarAsync(int codrequisicion, int codempresa)
        {
            return await _http.GetFromJsonAsync<List<DetalleRequisicionParaBuscarDto>>(
                       $"api/detalle-requisicion/obtener-buscar?codrequisicion={codrequisicion}&codempresa={codempresa}").ConfigureAwait(false)
                   ?? new List<DetalleRequisicionParaBuscarDto>();
        }

        public async Task<GalvefenTablaDto> ObtenerReposicionAsync(int codempresa, string codproveedor, int tipodecosto)
        {
            // codproveedor is escaped and null is sent as an empty parameter; a null body becomes
            // an empty GalvefenTablaDto.
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(
                       $"api/detalle-requisicion/obtener-reposicion?codempresa={codempresa}&codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&tipodecosto={tipodecosto}").ConfigureAwait(false)
                   ?? new GalvefenTablaDto();
        }

        public async Task AgregarAsync(DetalleRequisicionAgregarInputDto input)
        {
            // Sends input as JSON, even when it is null; the server's answer matters only through
            // its status.
            using (var resp = await _http.PostAsJsonAsync("api/detalle-requisicion/agregar", input).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Uses the same input DTO as AgregarAsync, but posts it to the modificar route.
        /// </summary>
        public async Task ModificarAsync(DetalleRequisicionAgregarInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/detalle-requisicion/modificar", input).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async Task EliminarAsync(int codrequisicion, int codempresa)
        {
            // Deletion goes as a POST with no body, identified only by the query string. It takes
            // no registro, so it addresses the requisition as a whole rather than a single row.
            using (var resp = await _http.PostAsync(
                $"api/detalle-requisicion/eliminar?codrequisicion={codrequisicion}&codempresa={codempresa}",
                content: null).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }
    }
}
