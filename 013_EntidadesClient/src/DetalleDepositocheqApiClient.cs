/*
 * Implements IDetalleDepositocheqService over HTTP against api/detalle-depositocheq. Keys go in
 * the query string, reads deserialize the JSON body, and writes POST a DTO and check the status.
 * The listing methods return GalvefenTablaDto, a table of column names and rows that
 * DetalleDepositocheq converts into a typed DataTable. Top1Async maps 404 and 400 to null; every
 * other call throws HttpRequestException on a non-success status. The URLs are relative, so the
 * HttpClient needs a BaseAddress.
 */
using System;
using System.Data;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP tipado para la API DetalleDepositocheq.
    /// </summary>
    public class DetalleDepositocheqApiClient : IDetalleDepositocheqService
    {
        /// <summary>
        /// All requests go through this client. The class never disposes it.
        /// </summary>
        private readonly HttpClient _http;

        public DetalleDepositocheqApiClient(HttpClient http = null)
        {
            // Falls back to HttpFactory.Instance when no client, or null, is passed.
            _http = http ?? HttpFactory.Instance;
        }

        public async Task<DetalleDepositocheqDto> Top1Async(int registro, int coddepositocheq, int codempresa)
        {
            // For example, registro 2, coddepositocheq 55 and codempresa 1 produce
            // api/detalle-depositocheq/top1?registro=2&coddepositocheq=55&codempresa=1.
            var url = string.Format("api/detalle-depositocheq/top1?registro={0}&coddepositocheq={1}&codempresa={2}", registro, coddepositocheq, codempresa);
            var resp = await _http.GetAsync(url).ConfigureAwait(false);
            // Checked before EnsureSuccessStatusCode. A null result makes DetalleDepositocheq load
            // its defaults instead of failing.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DetalleDepositocheqDto>().ConfigureAwait(false);
        }

        public async Task<int> CantRegAsync(int coddepositocheq, int codempresa)
        {
            var url = string.Format("api/detalle-depositocheq/cant-reg?coddepositocheq={0}&codempresa={1}", coddepositocheq, codempresa);
            return await _http.GetFromJsonAsync<int>(url).ConfigureAwait(false);
        }

        /// <summary>Devuelve la tabla cruda en GalvefenTablaDto; el wrapper cliente la pasa a un DataTable tipado para el grid.</summary>
        public async Task<GalvefenTablaDto> ObtenerTodosAsync(int coddepositocheq, int codempresa)
        {
            var url = string.Format("api/detalle-depositocheq/obtener-todos?coddepositocheq={0}&codempresa={1}", coddepositocheq, codempresa);
            // The result holds column names and untyped cells. ToDtTipado assigns column types
            // later.
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(url).ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerMovimientosBcoAsync(int nroorigen, int codempresa)
        {
            var url = string.Format("api/detalle-depositocheq/obtener-movimientos-bco?nroorigen={0}&codempresa={1}", nroorigen, codempresa);
            // Keyed by nroorigen rather than coddepositocheq, as is the caja variant below.
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(url).ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerMovimientosCjaAsync(int nroorigen, int codempresa)
        {
            var url = string.Format("api/detalle-depositocheq/obtener-movimientos-cja?nroorigen={0}&codempresa={1}", nroorigen, codempresa);
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(url).ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegAsync(int registro, int coddepositocheq, int codempresa)
        {
            var url = string.Format("api/detalle-depositocheq/existe?registro={0}&coddepositocheq={1}&codempresa={2}", registro, coddepositocheq, codempresa);
            // A non-success status throws rather than returning false.
            return await _http.GetFromJsonAsync<bool>(url).ConfigureAwait(false);
        }

        public async Task AgregarAsync(DetalleDepositocheqDto input)
        {
            // Agregar and Modificar send the same DTO type, and only the endpoint path differs.
            // Failure is reported only through EnsureSuccessStatusCode.
            var resp = await _http.PostAsJsonAsync("api/detalle-depositocheq/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ModificarAsync(DetalleDepositocheqDto input)
        {
            var resp = await _http.PostAsJsonAsync("api/detalle-depositocheq/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ModificarValorAsync(DetalleDepositocheqModificarValorInputDto input)
        {
            // The body carries monto and montoAnterior as decimals and corregirMov as an int.
            var resp = await _http.PostAsJsonAsync("api/detalle-depositocheq/modificar-valor", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task EliminarAsync(int coddepositocheq, int codempresa)
        {
            var url = string.Format("api/detalle-depositocheq/eliminar?coddepositocheq={0}&codempresa={1}", coddepositocheq, codempresa);
            // Sends a POST with no body. Only coddepositocheq and codempresa are sent, with no
            // registro.
            var resp = await _http.PostAsync(url, null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
