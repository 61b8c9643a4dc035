/*
 * Sends each query over HTTP: every method posts its input DTO as JSON to a fixed relative route
 * under api/consultas and reads the JSON reply. The routes are relative, so the HttpClient in use
 * needs a BaseAddress. A non-success status throws HttpRequestException through
 * EnsureSuccessStatusCode before the body is read. A body of JSON null is replaced by an empty
 * DTO, so the table and cobros methods return a non-null object on success. Each response is
 * disposed before its method returns.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// HTTP facade de las consultas: cada metodo POSTea el DTO como JSON
    /// a <c>api/consultas/*</c> y deserializa la respuesta.
    /// Implementa <see cref="IConsultasService"/>; el <see cref="HttpClient"/> puede inyectarse.
    /// </summary>
    public class ConsultasApiClient : IConsultasService
    {
        /// <summary>
        /// One client is shared by every call and never disposed here, so its lifetime belongs to
        /// whoever supplied it.
        /// </summary>
        private readonly HttpClient _http;

        public ConsultasApiClient() : this(HttpFactory.Instance) { }
        public ConsultasApiClient(HttpClient http)
        {
            // A null client fails at construction instead of on the first request.
            _http = http ?? throw new System.ArgumentNullException(nameof(http));
        }

        public async Task<GalvefenTablaDto> ObtenerStockUnAlmacenConsulta(ConsultasStockInputDto input)
        {
            // ConfigureAwait(false) keeps the continuation off the caller's synchronization
            // context.
            using (var resp = await _http.PostAsJsonAsync("api/consultas/stock-un-almacen", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // The ?? fallback turns a JSON null body into an empty GalvefenTablaDto instead of
                // returning null.
                return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false)
                       ?? new GalvefenTablaDto();
            }
        }

        public async Task<GalvefenTablaDto> ObtenerTodosConsultaComp(ConsultasFechaProveedorInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/consultas/compras", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false)
                       ?? new GalvefenTablaDto();
            }
        }

        public async Task<GalvefenTablaDto> ObtenerConsultaDocumentosTransporte(ConsultasTransporteInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/consultas/documentos-transporte", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false)
                       ?? new GalvefenTablaDto();
            }
        }

        public async Task<GalvefenTablaDto> ObtenerTodosConsultaFact(ConsultasFactInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/consultas/facturas", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false)
                       ?? new GalvefenTablaDto();
            }
        }

        public async Task<GalvefenTablaDto> Retenciones15Porc(ConsultasSucursalInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/consultas/retenciones-15porc", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false)
                       ?? new GalvefenTablaDto();
            }
        }

        public async Task<GalvefenTablaDto> FacturasObmetro(ConsultasSucursalInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/consultas/facturas-obmetro", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false)
                       ?? new GalvefenTablaDto();
            }
        }

        public async Task<CobrosPorDocumentoDto> CobrosPorDocumento(CobrosPorDocumentoInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/consultas/cobros-por-documento", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A JSON null body becomes an empty CobrosPorDocumentoDto, matching the fallback
                // the desktop caller also applies.
                return await resp.Content.ReadFromJsonAsync<CobrosPorDocumentoDto>().ConfigureAwait(false)
                       ?? new CobrosPorDocumentoDto();
            }
        }

        public async Task<int?> IdDocumccFactura(IdDocumccFacturaInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/consultas/id-documcc-factura", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // 204 counts as success for EnsureSuccessStatusCode, so it is checked afterwards
                // and mapped to null without reading the empty body.
                if (resp.StatusCode == System.Net.HttpStatusCode.NoContent) return null;
                // A JSON null body also gives null; a number gives that id.
                return await resp.Content.ReadFromJsonAsync<int?>().ConfigureAwait(false);
            }
        }
    }
}
