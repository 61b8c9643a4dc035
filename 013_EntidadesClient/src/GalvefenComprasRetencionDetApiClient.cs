/*
 * Implements IGalvefenComprasRetencionDetService over HTTP against relative routes under
 * api/atscomprasretenciondet. Reads are GETs with query parameters, and their JSON body becomes a
 * table DTO. Agregar and Modificar post the DTO as JSON, and Eliminar posts no body with the id in
 * the query. Every method calls EnsureSuccessStatusCode, so any non-success status raises
 * HttpRequestException before a body is read.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Services;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class GalvefenComprasRetencionDetApiClient : IGalvefenComprasRetencionDetService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// The routes are relative, so HttpFactory.Instance must supply the base address.
        /// </summary>
        public GalvefenComprasRetencionDetApiClient() : this(HttpFactory.Instance) { }

        public GalvefenComprasRetencionDetApiClient(HttpClient http)
        {
            _http = http ?? throw new System.ArgumentNullException(nameof(http));
        }

        public async Task<GalvefenComprasRetencionDetTablaDto> ObtenerPorPeriodo(int anio, int mes, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/atscomprasretenciondet/obtener-por-periodo?anio={anio}&mes={mes}&codempresa={codempresa}"
            ).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A body of JSON null gives a new empty table DTO instead of null, so this method
            // never returns null.
            return await resp.Content.ReadFromJsonAsync<GalvefenComprasRetencionDetTablaDto>().ConfigureAwait(false)
                   ?? new GalvefenComprasRetencionDetTablaDto();
        }

        public async Task<GalvefenComprasRetencionDetTablaDto> ObtenerPorCab(int idCab)
        {
            using var resp = await _http.GetAsync(
                $"api/atscomprasretenciondet/obtener-por-cab?idCab={idCab}"
            ).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<GalvefenComprasRetencionDetTablaDto>().ConfigureAwait(false)
                   ?? new GalvefenComprasRetencionDetTablaDto();
        }

        public async Task Agregar(GalvefenComprasRetencionDetDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/atscomprasretenciondet/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(GalvefenComprasRetencionDetDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/atscomprasretenciondet/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int idDet)
        {
            // The id travels only in the query string; the request has no content.
            using var resp = await _http.PostAsync(
                $"api/atscomprasretenciondet/eliminar?idDet={idDet}", null
            ).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
