/*
 * Implements IDetalleDevolucionFacturaService over HTTP: each method sends one request to a path
 * under api/detalle-devolucion-factura, reads any JSON reply and disposes the response. Reads use
 * GET with the keys in the query string. Agregar and Modificar POST the DTO as JSON, and Eliminar
 * POSTs with no body. A non-success status throws from EnsureSuccessStatusCode, except that Top1
 * turns 404 and 400 into a null result.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class DetalleDevolucionFacturaApiClient : IDetalleDevolucionFacturaService
    {
        private readonly HttpClient _http;

        public DetalleDevolucionFacturaApiClient() : this(HttpFactory.Instance) { }

        /// <summary>
        /// Requests use relative paths, so the supplied client needs a BaseAddress; HttpClient
        /// throws InvalidOperationException for a relative URI when none is set.
        /// </summary>
        public DetalleDevolucionFacturaApiClient(HttpClient http) => _http = http ?? throw new System.ArgumentNullException(nameof(http));

        public async Task<DetalleDevolucionFacturaDto> Top1(int registro, int coddevolucionfactura, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/detalle-devolucion-factura/top1?registro={registro}&coddevolucionfactura={coddevolucionfactura}&codempresa={codempresa}").ConfigureAwait(false))
            {
                // A missing or rejected line comes back as null, which is the case
                // InitializeFromApiAsync1 checks for. Other failures, such as a 500, still throw
                // on the next line.
                if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest) return null;
                resp.EnsureSuccessStatusCode();
                // A JSON null body also yields null here.
                return await resp.Content.ReadFromJsonAsync<DetalleDevolucionFacturaDto>().ConfigureAwait(false);
            }
        }

        public async Task<int> CantReg(int coddevolucionfactura, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/detalle-devolucion-factura/cant-reg?coddevolucionfactura={coddevolucionfactura}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            }
        }

        public async Task<System.Collections.Generic.List<DetalleDevolucionFacturaListaDto>> ObtenerTodos(int coddevolucionfactura, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/detalle-devolucion-factura/obtener-todos?coddevolucionfactura={coddevolucionfactura}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A JSON null body becomes an empty list, so the DataTable builders can loop over
                // the result without a null check.
                return await resp.Content.ReadFromJsonAsync<System.Collections.Generic.List<DetalleDevolucionFacturaListaDto>>().ConfigureAwait(false)
                       ?? new System.Collections.Generic.List<DetalleDevolucionFacturaListaDto>();
            }
        }

        public async Task<System.Collections.Generic.List<DetalleDevolucionFacturaBuscarDto>> ObtenerTodosParaBuscar(int coddevolucionfactura, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/detalle-devolucion-factura/obtener-todos-para-buscar?coddevolucionfactura={coddevolucionfactura}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<System.Collections.Generic.List<DetalleDevolucionFacturaBuscarDto>>().ConfigureAwait(false)
                       ?? new System.Collections.Generic.List<DetalleDevolucionFacturaBuscarDto>();
            }
        }

        public async Task<bool> ExisteReg(int registro, string coddevolucionfactura, int codempresa)
        {
            // The string key is escaped because characters such as & or spaces would otherwise
            // break the query string, and a null key is sent as an empty value. The int keys
            // format without characters that need escaping.
            using (var resp = await _http.GetAsync($"api/detalle-devolucion-factura/existe?registro={registro}&coddevolucionfactura={System.Uri.EscapeDataString(coddevolucionfactura ?? "")}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }

        public async Task Agregar(DetalleDevolucionFacturaDto input)
        {
            // PostAsJsonAsync serializes the whole DTO into the request body, including its keys.
            using (var r = await _http.PostAsJsonAsync("api/detalle-devolucion-factura/agregar", input).ConfigureAwait(false))
            {
                r.EnsureSuccessStatusCode();
            }
        }

        public async Task Modificar(DetalleDevolucionFacturaDto input)
        {
            using (var r = await _http.PostAsJsonAsync("api/detalle-devolucion-factura/modificar", input).ConfigureAwait(false))
            {
                r.EnsureSuccessStatusCode();
            }
        }

        public async Task Eliminar(int coddevolucionfactura, int codempresa)
        {
            // Null content sends an empty POST body, so the keys travel only in the query string.
            using (var r = await _http.PostAsync($"api/detalle-devolucion-factura/eliminar?coddevolucionfactura={coddevolucionfactura}&codempresa={codempresa}", null).ConfigureAwait(false))
            {
                r.EnsureSuccessStatusCode();
            }
        }
    }
}
