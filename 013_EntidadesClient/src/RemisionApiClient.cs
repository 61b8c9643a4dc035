/*
 * Client-side implementation of IRemisionService that turns each remision operation into an HTTP
 * call against relative api/remision paths, which resolve against the supplied HttpClient's base
 * address. Reads and simple writes go through _http and surface failures as HttpRequestException,
 * except Top1Async, which maps 404 and 400 to null. The atomic save is the one operation routed
 * elsewhere: it goes through _durable, which posts on _atomicHttp and keeps state in the operation
 * store given at construction. ConfirmarAplicacionDurable reports back to that same store by
 * idempotency key. String parameters are URL-escaped, and a null string is sent as an empty value.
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
    /// Implementación del cliente de la API REST para Remisión.
    /// </summary>
    public class RemisionApiClient : IRemisionService
    {
        /// <summary>
        /// Client for ordinary requests; every method except GuardarAtomicoAsync uses it.
        /// </summary>
        private readonly HttpClient _http;
        /// <summary>
        /// Client handed to the durable poster, used only by the atomic save.
        /// </summary>
        private readonly HttpClient _atomicHttp;
        /// <summary>
        /// Built over the operation store passed to the full constructor; GuardarAtomicoAsync and
        /// ConfirmarAplicacionDurable share this one instance.
        /// </summary>
        private readonly DurableHttpPostClient _durable;
        /// <summary>
        /// With no argument, both clients come from HttpFactory (Instance and LongInstance); with
        /// an argument, the same client serves both roles. Each call creates a fresh
        /// DurableHttpOperationStore for this instance.
        /// </summary>
        public RemisionApiClient(HttpClient http = null)
            : this(http ?? HttpFactory.Instance, http ?? HttpFactory.LongInstance, new Outbox.DurableHttpOperationStore()) { }

        /// <summary>
        /// Both clients are required, and a null throws ArgumentNullException before the durable
        /// poster is built. The store is passed straight to DurableHttpPostClient.
        /// </summary>
        public RemisionApiClient(HttpClient http, HttpClient atomicHttp, Outbox.DurableHttpOperationStore operations)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _atomicHttp = atomicHttp ?? throw new ArgumentNullException(nameof(atomicHttp));
            _durable = new DurableHttpPostClient(operations);
        }

        public async Task<RemisionDto> Top1Async(long codremision, int codempresa)
        {
            var resp = await _http.GetAsync($"api/remision/top1?codremision={codremision}&codempresa={codempresa}").ConfigureAwait(false);
            // Not found and bad request both mean there is no such remision, so the caller gets
            // null instead of an exception; any other failure status still throws on the next
            // line.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            // A body of JSON null also yields null.
            return await resp.Content.ReadFromJsonAsync<RemisionDto>().ConfigureAwait(false);
        }

        public async Task<int> CantRegAsync(int codempresa)
        {
            // GetFromJsonAsync throws HttpRequestException on any non-success status, so the read
            // methods never return a default value for a failed call.
            return await _http.GetFromJsonAsync<int>($"api/remision/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>($"api/remision/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerTodosPaginadoAsync(int codempresa, int paginasolicitada, int registrospagina)
        {
            var url = $"api/remision/obtener-todos-paginado?codempresa={codempresa}&paginasolicitada={paginasolicitada}&registrospagina={registrospagina}";
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(url).ConfigureAwait(false);
        }

        public async Task<RemisionPaginadoBusquedaResultDto> ObtenerTodosPaginadoBusquedaAsync(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina)
        {
            // Both SQL fragments are escaped and sent as query values; null becomes an empty
            // parameter.
            var url = $"api/remision/obtener-paginado-busqueda?strsql={Uri.EscapeDataString(strsql ?? "")}&strsql2={Uri.EscapeDataString(strsql2 ?? "")}&codempresa={codempresa}&paginasolicitada={paginasolicitada}&registrospagina={registrospagina}";
            var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var r = await resp.Content.ReadFromJsonAsync<RemisionPaginadoBusquedaResultDto>().ConfigureAwait(false);
            // A null body is replaced by an empty result object, so callers need no null check.
            return r ?? new RemisionPaginadoBusquedaResultDto();
        }

        public async Task<RemisionPosicionDto> ObtenerPosicionAsync(long codremision, int codempresa, int registrospagina)
        {
            return await _http.GetFromJsonAsync<RemisionPosicionDto>($"api/remision/obtener-posicion?codremision={codremision}&codempresa={codempresa}&registrospagina={registrospagina}").ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegAsync(long codremision, int codempresa)
        {
            return await _http.GetFromJsonAsync<bool>($"api/remision/existe?codremision={codremision}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegSerAsync(string serie, int codempresa)
        {
            return await _http.GetFromJsonAsync<bool>($"api/remision/existe-ser?serie={Uri.EscapeDataString(serie ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task AgregarAsync(RemisionDto input)
        {
            // Posts the DTO as JSON; only the status is checked and the response body is ignored.
            var resp = await _http.PostAsJsonAsync("api/remision/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<int> ObtenerNumeroAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<int>($"api/remision/obtener-numero?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task ModificarAsync(RemisionDto input)
        {
            var resp = await _http.PostAsJsonAsync("api/remision/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task EliminarAsync(long codremision, int codempresa)
        {
            // The delete is a POST with no body; the keys travel in the query string.
            var resp = await _http.PostAsync($"api/remision/eliminar?codremision={codremision}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<string> ExisteGuiaAsync(int codempresa, string nrocomp)
        {
            var url = $"api/remision/existe-guia?codempresa={codempresa}&nrocomp={Uri.EscapeDataString(nrocomp ?? "")}";
            // The server's JSON string is returned as is, and a JSON null gives null.
            return await _http.GetFromJsonAsync<string>(url).ConfigureAwait(false);
        }

        public async Task CrearAjustePorGuiaAsync(int codremision, int codempresa)
        {
            var resp = await _http.PostAsync($"api/remision/crear-ajuste-por-guia?codremision={codremision}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizarStatusSRIPorClaveAsync(string status, string clave, int codempresa)
        {
            var resp = await _http.PostAsync($"api/remision/actualizar-status-sri-por-clave?status={Uri.EscapeDataString(status ?? "")}&clave={Uri.EscapeDataString(clave ?? "")}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizarStatusSRIPorIdAsync(string status, int codnotacredito, int codempresa)
        {
            var resp = await _http.PostAsync($"api/remision/actualizar-status-sri-por-id?status={Uri.EscapeDataString(status ?? "")}&codnotacredito={codnotacredito}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizarGuiaAsync(int codretencion, int codempresa, string serie, string retencion, string nroautorizacion)
        {
            var url = $"api/remision/actualizar-guia?codretencion={codretencion}&codempresa={codempresa}&serie={Uri.EscapeDataString(serie ?? "")}&retencion={Uri.EscapeDataString(retencion ?? "")}&nroautorizacion={Uri.EscapeDataString(nroautorizacion ?? "")}";
            var resp = await _http.PostAsync(url, null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<GalvefenTablaDto> InfoSerie_TipoFacturacionAsync(int codguia, int codempresa)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>($"api/remision/info-serie-tipo-facturacion?codguia={codguia}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<Entidades.Contracts.Dtos.RemisionResultadoGuardadoDto> GuardarAtomicoAsync(Entidades.Contracts.Dtos.RemisionGuardarDto dto, string idempotencyKey = null)
        {
            // A null dto is replaced by a default one, so the request always has a body that can
            // carry the key.
            dto = dto ?? new Entidades.Contracts.Dtos.RemisionGuardarDto();
            // A non-blank key overrides any key the DTO already holds; a null, empty or whitespace
            // key leaves the DTO's own key untouched.
            if (!string.IsNullOrWhiteSpace(idempotencyKey)) dto.IdempotencyKey = idempotencyKey;
            // Unlike the other writes, this posts on _atomicHttp through the durable poster,
            // passing 1 and the statuses 400, 409 and 422 as arguments. How those arguments are
            // used is decided inside DurableHttpPostClient.
            return await _durable.PostForConfirmedResultAsync<Entidades.Contracts.Dtos.RemisionResultadoGuardadoDto>(_atomicHttp, "api/remision/guardar-atomico", dto, 1, new[] { 400, 409, 422 }).ConfigureAwait(false);
        }

        public Task<Entidades.Contracts.Dtos.RemisionResultadoGuardadoDto> CrearEmitirMobileAsync(Entidades.Contracts.Dtos.RemisionGuardarDto dto)
        {
            // Returns an already faulted task instead of throwing, so the NotSupportedException
            // surfaces when the caller awaits, not at the call itself.
            return Task.FromException<Entidades.Contracts.Dtos.RemisionResultadoGuardadoDto>(new NotSupportedException("La emision movil se ejecuta exclusivamente dentro del servidor."));
        }

        public bool ConfirmarAplicacionDurable(string idempotencyKey)
        {
            // Passes the key to the same durable store that GuardarAtomicoAsync uses and returns
            // its result unchanged.
            return _durable.MarkApplied(idempotencyKey);
        }

        public async Task<RemisionPaginadoResultDto> ObtenerTodoGridControlPaginadoAsync(RemisionPaginadoFiltroDto filtro, int codempresa)
        {
            var url = $"api/remision/obtener-todo-grid-control-paginado?codempresa={codempresa}";
            // The filter travels as a JSON body and the company in the query; a null filter is
            // sent as a default filter object.
            var resp = await _http.PostAsJsonAsync(url, filtro ?? new RemisionPaginadoFiltroDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var result = await resp.Content.ReadFromJsonAsync<RemisionPaginadoResultDto>().ConfigureAwait(false);
            // As in the search method, a null body yields an empty result.
            return result ?? new RemisionPaginadoResultDto();
        }

        public async Task<string> ObtenerFacturaVinculadaInfoAsync(int codempresa, long codremision)
        {
            var url = $"api/remision/factura-vinculada-info?codempresa={codempresa}&codremision={codremision}";
            return await _http.GetFromJsonAsync<string>(url).ConfigureAwait(false);
        }

        public async Task<RemisionAnularResultDto> AnularRemisionAsync(int codempresa, long codremision, string usuario)
        {
            var url = $"api/remision/anular?codempresa={codempresa}&codremision={codremision}&usuario={Uri.EscapeDataString(usuario ?? "")}";
            var resp = await _http.PostAsync(url, null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var result = await resp.Content.ReadFromJsonAsync<RemisionAnularResultDto>().ConfigureAwait(false);
            // Unlike the paged methods, a JSON null body is returned here as null.
            return result;
        }
    }
}
