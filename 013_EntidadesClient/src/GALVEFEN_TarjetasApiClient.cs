/*
 * Implements IATS_TarjetasService by posting each DTO as JSON to a relative route under
 * api/galvefen-tarjetas. No response body is read. A non-success status raises
 * HttpRequestException through EnsureSuccessStatusCode, and each response is disposed when its
 * method returns.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Services;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP para GALVEFEN_Tarjetas.
    /// Route: api/galvefen-tarjetas/*.
    /// </summary>
    public class GALVEFEN_TarjetasApiClient : IATS_TarjetasService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// The routes are relative, so the HttpFactory.Instance client must carry a base address
        /// for any call to succeed.
        /// </summary>
        public GALVEFEN_TarjetasApiClient() : this(HttpFactory.Instance) { }

        public GALVEFEN_TarjetasApiClient(HttpClient http)
        {
            _http = http ?? throw new System.ArgumentNullException(nameof(http));
        }

        public async Task Agregar(GALVEFEN_TarjetasAgregarDto input)
        {
            using var resp = await _http
                .PostAsJsonAsync("api/galvefen-tarjetas/agregar", input)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Guardar(GALVEFEN_TarjetasAgregarDto input)
        {
            using var resp = await _http
                .PostAsJsonAsync("api/galvefen-tarjetas/guardar", input)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task LimpiarDetalle(GALVEFEN_TarjetasDetalleDto input)
        {
            using var resp = await _http
                .PostAsJsonAsync("api/galvefen-tarjetas/limpiar-detalle", input)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
