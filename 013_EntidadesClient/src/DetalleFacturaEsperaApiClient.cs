/*
 * Implements IDetalleFacturaEsperaService over HTTP, sending GET and POST requests under
 * api/detalle-factura-espera through the HttpClient given in the constructor. It follows the same
 * pattern as the non-espera client. Top1 returns null on 404 or 400, list reads fall back to an
 * empty list, and every other non-2xx status throws.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>Cliente HTTP para la API de Detalle de factura espera.</summary>
    public class DetalleFacturaEsperaApiClient : IDetalleFacturaEsperaService
    {
        /// <summary>
        /// Every request uses a relative path, resolved against this client's BaseAddress.
        /// </summary>
        private readonly HttpClient _http;

        public DetalleFacturaEsperaApiClient()
            : this(HttpFactory.Instance) { }

        public DetalleFacturaEsperaApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        /// <summary>
        /// Checks for 404 and 400 before EnsureSuccessStatusCode so those two become null instead
        /// of an exception. A 2xx whose body is JSON null also yields null.
        /// </summary>
        public async Task<DetalleFacturaEsperaDto> Top1(int registro, int codfactura, int codempresa)
        {
            var url = $"api/detalle-factura-espera/top1?registro={registro}&codfactura={codfactura}&codempresa={codempresa}";
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                    return null;
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<DetalleFacturaEsperaDto>().ConfigureAwait(false);
            }
        }

        public async Task<int> CantReg(int codfactura, int codempresa)
        {
            var url = $"api/detalle-factura-espera/cant-reg?codfactura={codfactura}&codempresa={codempresa}";
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Returns an empty list when the body is JSON null. A 404 or 400 throws, because only Top1
        /// handles those codes.
        /// </summary>
        public async Task<System.Collections.Generic.List<DetalleFacturaEsperaListaDto>> ObtenerTodos(int codfactura, int codempresa)
        {
            var url = $"api/detalle-factura-espera/obtener-todos?codfactura={codfactura}&codempresa={codempresa}";
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<System.Collections.Generic.List<DetalleFacturaEsperaListaDto>>().ConfigureAwait(false) ?? new System.Collections.Generic.List<DetalleFacturaEsperaListaDto>();
            }
        }

        public async Task<bool> ExisteReg(int registro, string codfactura, int codempresa)
        {
            // codfactura is a string and gets escaped, so "A&B" is sent as "A%26B". A null
            // codfactura becomes an empty value.
            var url = $"api/detalle-factura-espera/existe?registro={registro}&codfactura={Uri.EscapeDataString(codfactura ?? "")}&codempresa={codempresa}";
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // The body must be a JSON true or false to deserialize as bool.
                return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }

        public async Task Agregar(DetalleFacturaEsperaDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/detalle-factura-espera/agregar", input).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codfactura, int codempresa)
        {
            // The keys go in the query string, and the POST carries no body.
            using (var resp = await _http.PostAsync($"api/detalle-factura-espera/eliminar?codfactura={codfactura}&codempresa={codempresa}", null).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }
    }
}
