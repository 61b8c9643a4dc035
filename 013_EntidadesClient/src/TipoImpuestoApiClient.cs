/*
 * Implements ITipoImpuestoService over HTTP against the api/tipo-impuesto endpoints, reading JSON
 * with System.Net.Http.Json. Top1, the code lookups and the list reads treat 404 and 400 as
 * nothing found and return null, an empty string or an empty list. Any other non-success status
 * throws HttpRequestException from EnsureSuccessStatusCode. ExisteReg, CantReg, Buscar and the
 * three write calls have no such tolerance and throw on every failing status.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    // Cliente HTTP de TipoImpuesto.
    public class TipoImpuestoApiClient : ITipoImpuestoService
    {
        /// <summary>
        /// Held for the instance's lifetime and never disposed here, so an injected client stays
        /// owned by the caller.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// The parameterless form uses HttpFactory.Instance. The other rejects null at construction
        /// instead of failing on the first call.
        /// </summary>
        public TipoImpuestoApiClient() : this(HttpFactory.Instance) { }
        public TipoImpuestoApiClient(HttpClient http) { _http = http ?? throw new ArgumentNullException(nameof(http)); }

        public async Task<TipoImpuestoDto> Top1(string codimp)
        {
            // A null code is sent as an empty query value. EscapeDataString encodes reserved
            // characters, so "A&B" becomes "A%26B" and cannot split the query.
            using var resp = await _http.GetAsync("api/tipo-impuesto/top1?codimp=" + Uri.EscapeDataString(codimp ?? ""))
                .ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            // A JSON null body also yields null, the same as a 404.
            return await resp.Content.ReadFromJsonAsync<TipoImpuestoDto>().ConfigureAwait(false);
        }

        public Task<List<TipoImpuestoDto>> ObtenerTodos() => this.GetList<TipoImpuestoDto>("api/tipo-impuesto/obtener-todos");

        public Task<List<TipoImpuestoCboDto>> CboImpuesto() => this.GetList<TipoImpuestoCboDto>("api/tipo-impuesto/cbo");

        /// <summary>
        /// Unlike Top1, a 404 here throws rather than meaning false.
        /// </summary>
        public async Task<bool> ExisteReg(string codimp)
        {
            using var resp = await _http.GetAsync("api/tipo-impuesto/existe?codimp=" + Uri.EscapeDataString(codimp ?? ""))
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public Task<string> CodigoImpuestoExento() => this.GetStrAsync("api/tipo-impuesto/codigo-exento");

        public Task<string> CodigoImpuestoGeneral() => this.GetStrAsync("api/tipo-impuesto/codigo-general");

        /// <summary>
        /// The input is posted as a JSON body, and a null response body becomes an empty list.
        /// </summary>
        public async Task<List<TipoImpuestoBuscarDto>> Buscar(TipoImpuestoBuscarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/tipo-impuesto/buscar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<TipoImpuestoBuscarDto>>().ConfigureAwait(false)
                   ?? new List<TipoImpuestoBuscarDto>();
        }

        /// <summary>
        /// Shared by the exempt and general code lookups. A 404, a 400 and a JSON null body all map
        /// to "".
        /// </summary>
        private async Task<string> GetStrAsync(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return "";
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "";
        }

        private async Task<List<T>> GetList<T>(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return new List<T>();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<T>>().ConfigureAwait(false) ?? new List<T>();
        }

        public async Task<int> CantReg()
        {
            using var resp = await _http.GetAsync("api/tipo-impuesto/cantreg").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        /// <summary>
        /// A success status with a JSON null body becomes a failure result with PasoQueFallo
        /// "respuesta", so the caller handles it like a server-reported error. A failing status
        /// throws instead of producing a result.
        /// </summary>
        public async Task<TipoImpuestoGuardarResultDto> Guardar(TipoImpuestoGuardarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/tipo-impuesto/guardar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<TipoImpuestoGuardarResultDto>().ConfigureAwait(false)
                   ?? new TipoImpuestoGuardarResultDto { Success = false, Error = "Respuesta vacia del servidor.", PasoQueFallo = "respuesta" };
        }

        /// <summary>
        /// The code travels in the query string, and the request has no body.
        /// </summary>
        public async Task Eliminar(string codimp)
        {
            using var resp = await _http.PostAsync("api/tipo-impuesto/eliminar?codimp=" + Uri.EscapeDataString(codimp ?? ""), null)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizarCodigoImpuestoPredeterminado(TipoImpuestoCodigoPredeterminadoInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/tipo-impuesto/codigo-predeterminado", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
