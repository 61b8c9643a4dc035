/*
 * Implements IDetalleGuiaRecepcionService with one HTTP request per method under
 * api/detalle-guia-recepcion, using the same GET-for-reads and POST-for-writes layout as the
 * formula client. Non-success statuses throw through EnsureSuccessStatusCode, except in
 * CargarPorPK.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP para detalle de guía (api/detalle-guia-recepcion).
    /// </summary>
    public class DetalleGuiaRecepcionApiClient : IDetalleGuiaRecepcionService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// Defaults to HttpFactory.Instance; relative paths resolve against that client's
        /// BaseAddress.
        /// </summary>
        public DetalleGuiaRecepcionApiClient() : this(HttpFactory.Instance) { }

        public DetalleGuiaRecepcionApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<GalvefenTablaDto> ObtenerTodos(int codguia, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-guia-recepcion/obtener-todos?codguia={codguia}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body becomes a new GalvefenTablaDto rather than null.
            return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false) ?? new GalvefenTablaDto();
        }

        public async Task<DetalleGuiaRecepcionDto> CargarPorPK(int codguia, int codempresa, int registro)
        {
            using var resp = await _http.GetAsync($"api/detalle-guia-recepcion/cargar-pk?codguia={codguia}&codempresa={codempresa}&registro={registro}").ConfigureAwait(false);
            // A 404 or 400 means no row and returns null, which leaves the caller's object
            // unfilled; other errors throw.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DetalleGuiaRecepcionDto>().ConfigureAwait(false);
        }

        public async Task Agregar(DetalleGuiaRecepcionDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/detalle-guia-recepcion/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(DetalleGuiaRecepcionDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/detalle-guia-recepcion/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codguia, int codempresa)
        {
            // The keys go only in the query string, and the request has no body.
            using var resp = await _http.PostAsync($"api/detalle-guia-recepcion/eliminar?codguia={codguia}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
