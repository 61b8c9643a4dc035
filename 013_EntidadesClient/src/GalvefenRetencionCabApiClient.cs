/*
 * Implements IGalvefenRetencionCabService over HTTP against relative routes under
 * api/atsretencioncab. ObtenerCab is a GET with the period and company in the query. Agregar and
 * Modificar post the DTO as JSON, and Eliminar posts no body with the id in the query.
 * EnsureSuccessStatusCode runs before any body is read, so a failure status raises
 * HttpRequestException.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Services;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class GalvefenRetencionCabApiClient : IGalvefenRetencionCabService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// The routes are relative, so HttpFactory.Instance must supply the base address.
        /// </summary>
        public GalvefenRetencionCabApiClient() : this(HttpFactory.Instance) { }

        public GalvefenRetencionCabApiClient(HttpClient http)
        {
            _http = http ?? throw new System.ArgumentNullException(nameof(http));
        }

        public async Task<GalvefenRetencionCabTablaDto> ObtenerCab(int anio, int mes, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/atsretencioncab/obtener-cab?anio={anio}&mes={mes}&codempresa={codempresa}"
            ).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<GalvefenRetencionCabTablaDto>().ConfigureAwait(false)
                   ?? new GalvefenRetencionCabTablaDto();
        }

        public async Task<GalvefenRetencionCabAgregarResultDto> Agregar(GalvefenRetencionCabDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/atsretencioncab/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // This is the only write that reads a body: the result DTO carrying the new IdCab. A
            // JSON null body becomes a new result DTO, whose IdCab is whatever that type's default
            // gives.
            return await resp.Content.ReadFromJsonAsync<GalvefenRetencionCabAgregarResultDto>().ConfigureAwait(false)
                   ?? new GalvefenRetencionCabAgregarResultDto();
        }

        public async Task Modificar(GalvefenRetencionCabDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/atsretencioncab/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int idCab)
        {
            using var resp = await _http.PostAsync(
                $"api/atsretencioncab/eliminar?idCab={idCab}", null
            ).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
