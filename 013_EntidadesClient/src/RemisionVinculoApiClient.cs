/*
 * Implements IRemisionVinculoService over HTTP. Each operation posts its input as JSON to a path
 * under api/remision-vinculo and reads the reply as JSON. A null input is sent as an empty dto, a
 * non-success status throws, and a null body is replaced with an empty result. Because the paths
 * are relative, the HttpClient must have a BaseAddress set.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP de <see cref="IRemisionVinculoService"/>. Reutiliza <see cref="HttpFactory.Instance"/>.
    /// </summary>
    public class RemisionVinculoApiClient : IRemisionVinculoService
    {
        /// <summary>
        /// Shared for all calls and never disposed here, because this class does not own the
        /// client.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// Falls back to the shared HttpFactory.Instance client.
        /// </summary>
        public RemisionVinculoApiClient() : this(HttpFactory.Instance) { }

        public RemisionVinculoApiClient(HttpClient http)
        {
            // Rejecting null here means no method has to check _http later.
            _http = http ?? throw new System.ArgumentNullException(nameof(http));
        }

        public async Task<RemisionVinculoTablaDto> Buscar(BuscarRemisionInputDto input)
        {
            // Disposing the response releases the connection after the body has been read.
            using (var resp = await _http.PostAsJsonAsync("api/remision-vinculo/buscar", input ?? new BuscarRemisionInputDto()).ConfigureAwait(false))
            {
                // A non-success status code throws HttpRequestException before any attempt to read
                // the body.
                resp.EnsureSuccessStatusCode();
                // A body of JSON null becomes an empty dto, so callers such as ToDt receive an
                // object rather than null.
                return await resp.Content.ReadFromJsonAsync<RemisionVinculoTablaDto>().ConfigureAwait(false)
                       ?? new RemisionVinculoTablaDto();
            }
        }

        public async Task<RemisionVinculoTablaDto> ObtenerDetalleParaFacturar(DetalleRemisionInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/remision-vinculo/detalle", input ?? new DetalleRemisionInputDto()).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<RemisionVinculoTablaDto>().ConfigureAwait(false)
                       ?? new RemisionVinculoTablaDto();
            }
        }

        public async Task<RemisionVinculoTablaDto> ListarPorFactura(ListarPorFacturaInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/remision-vinculo/listar-por-factura", input ?? new ListarPorFacturaInputDto()).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<RemisionVinculoTablaDto>().ConfigureAwait(false)
                       ?? new RemisionVinculoTablaDto();
            }
        }

        public async Task<RemisionVinculoTablaDto> ReporteFacturacion(ReporteFacturacionInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/remision-vinculo/reporte", input ?? new ReporteFacturacionInputDto()).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<RemisionVinculoTablaDto>().ConfigureAwait(false)
                       ?? new RemisionVinculoTablaDto();
            }
        }

        public async Task<string> ObtenerFacturaVinculadaInfo(FacturaVinculadaInfoInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/remision-vinculo/factura-vinculada-info", input ?? new FacturaVinculadaInfoInputDto()).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // The body must be a JSON string in quotes; plain unquoted text would fail to
                // deserialize.
                var s = await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false);
                return s ?? "";
            }
        }

        public async Task<ResultadoAnularRemisionDto> AnularRemision(AnularRemisionInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/remision-vinculo/anular", input ?? new AnularRemisionInputDto()).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<ResultadoAnularRemisionDto>().ConfigureAwait(false)
                       ?? new ResultadoAnularRemisionDto();
            }
        }

        public async Task VincularFactura(VincularFacturaInputDto input)
        {
            // Commands return no body; only the status code is checked.
            using (var resp = await _http.PostAsJsonAsync("api/remision-vinculo/vincular", input ?? new VincularFacturaInputDto()).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async Task DesvincularPorFactura(DesvincularPorFacturaInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/remision-vinculo/desvincular", input ?? new DesvincularPorFacturaInputDto()).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }
    }
}
