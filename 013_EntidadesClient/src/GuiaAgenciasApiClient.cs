/*
 * Implements IGuiaAgenciasService entirely over HTTP. Each method builds an api/guia-agencias URL,
 * puts its arguments in the query string or, for the input DTOs, in a JSON body, sends it through
 * one HttpClient and reads the JSON reply as the return type. The two single-record lookups read
 * 404 and 400 as "no record" and return null. Any other non-success status, in every method, ends
 * in an HttpRequestException. The only state is the client, so the calls have no required order.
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
    /// Puerto remoto de GuiaAgencias: todos los métodos contra API HTTP.
    /// </summary>
    public class GuiaAgenciasApiClient : IGuiaAgenciasService
    {


        /// <summary>
        /// Every request uses a relative path, so this client needs a BaseAddress for the paths to
        /// resolve under the API root.
        /// </summary>
        private readonly HttpClient _http;

        public GuiaAgenciasApiClient(HttpClient http = null)
        {
            // Without an injected client it falls back to HttpFactory.Instance. Passing a client
            // in lets a caller supply its own handler or base address.
            _http = http ?? HttpFactory.Instance;
        }

        public async Task<GuiaAgenciasDto> Top1ByIdAsync(int id, int codempresa)
        {
            // Only 404 and 400 are read as "not found" and return null. Any other error status
            // reaches EnsureSuccessStatusCode and throws HttpRequestException before the body is
            // read.
            var response = await _http.GetAsync($"api/guia-agencias/top1-by-id?id={id}&codempresa={codempresa}").ConfigureAwait(false);
            if (response.StatusCode == HttpStatusCode.NotFound || response.StatusCode == HttpStatusCode.BadRequest)
                return null;
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<GuiaAgenciasDto>().ConfigureAwait(false);
        }

        public async Task<GuiaAgenciasDto> Top1ByCodclienteAsync(string codcliente, int codempresa)
        {
            // A null codcliente is sent as an empty value, because Uri.EscapeDataString throws on
            // null. Escaping keeps characters such as & or spaces in the code from breaking the
            // query string.
            var response = await _http.GetAsync($"api/guia-agencias/top1-by-codcliente?codcliente={Uri.EscapeDataString(codcliente ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            if (response.StatusCode == HttpStatusCode.NotFound || response.StatusCode == HttpStatusCode.BadRequest)
                return null;
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<GuiaAgenciasDto>().ConfigureAwait(false);
        }

        public async Task<int> CantRegAsync(int codempresa)
        {
            // GetFromJsonAsync checks the status itself, so a failed reply throws
            // HttpRequestException instead of yielding 0. The same holds for every
            // GetFromJsonAsync call below.
            return await _http.GetFromJsonAsync<int>($"api/guia-agencias/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegAsync(int id, int codempresa)
        {
            return await _http.GetFromJsonAsync<bool>($"api/guia-agencias/existe?id={id}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>($"api/guia-agencias/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerTodosSPAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>($"api/guia-agencias/obtener-todos-sp?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<int> AgregarAsync(GuiaAgenciasAgregarInputDto input)
        {
            // The input DTO travels as the JSON body. After the status check, the reply body is
            // read as a bare JSON int.
            var response = await _http.PostAsJsonAsync("api/guia-agencias/agregar", input).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task ModificarAsync(GuiaAgenciasModificarInputDto input)
        {
            var response = await _http.PostAsJsonAsync("api/guia-agencias/modificar", input).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
        }

        public async Task VincularClienteAsync(int id, int codempresa, string codcliente)
        {
            // PostAsync with null content sends an empty body. All parameters, including the
            // escaped codcliente, go in the query string.
            var response = await _http.PostAsync($"api/guia-agencias/vincular-cliente?id={id}&codempresa={codempresa}&codcliente={Uri.EscapeDataString(codcliente ?? "")}", null).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
        }

        public async Task<GuiaAgenciasVincularResultDto> VincularClienteSpAsync(int id, int codempresa, string codCliente)
        {
            // The query key here is codCliente, while the plain variant uses codcliente. The
            // result DTO is read from the body only after the status check passes.
            var response = await _http.PostAsync($"api/guia-agencias/vincular-cliente-sp?id={id}&codempresa={codempresa}&codCliente={Uri.EscapeDataString(codCliente ?? "")}", null).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<GuiaAgenciasVincularResultDto>().ConfigureAwait(false);
        }

        public async Task EliminarAsync(int id, int codempresa)
        {
            var response = await _http.PostAsync($"api/guia-agencias/eliminar?id={id}&codempresa={codempresa}", null).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
        }

        public async Task AgregarGuiaMasterPorAgenteAsync(int agente, int master, int codempresa)
        {
            var response = await _http.PostAsync($"api/guia-agencias/agregar-guia-master-por-agente?agente={agente}&master={master}&codempresa={codempresa}", null).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
        }

        public async Task AgregarGuiaMasterFullAsync(GuiaAgenciasAwbFullInputDto input)
        {
            var response = await _http.PostAsJsonAsync("api/guia-agencias/agregar-guia-master-full", input).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
        }

        public async Task<GalvefenTablaDto> ObtenerGuiasAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>($"api/guia-agencias/obtener-guias?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerGuiasAwbAsync(int agente, int codempresa)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>($"api/guia-agencias/obtener-guias-awb?agente={agente}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerGuiasAgenteAsync(int agente, int codempresa)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>($"api/guia-agencias/obtener-guias-agente?agente={agente}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerGuiasAgenteFechaAsync(int agente, int codempresa, System.DateTime fecha1, System.DateTime fecha2)
        {
            // FormattableString.Invariant formats the values with the invariant culture, and
            // yyyy-MM-dd keeps only the date. Any time of day in fecha1 or fecha2 is therefore
            // dropped from the request.
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(FormattableString.Invariant($"api/guia-agencias/obtener-guias-agente-fecha?agente={agente}&codempresa={codempresa}&fecha1={fecha1:yyyy-MM-dd}&fecha2={fecha2:yyyy-MM-dd}")).ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> UltimaMasterAsync()
        {
            // This is the only call that sends no codempresa and no other parameter.
            return await _http.GetFromJsonAsync<GalvefenTablaDto>("api/guia-agencias/ultima-master").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerGuiasIdAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>($"api/guia-agencias/obtener-guias-id?codempresa={codempresa}").ConfigureAwait(false);
        }
    }
}
