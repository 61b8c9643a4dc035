/*
 * Wraps the api/compra-xml endpoints: reading, confirming and discarding drafts, running the
 * process step, the Nc decision operations, homologation maintenance, account summaries and
 * configuration. There are two error styles. Most methods throw HttpRequestException through
 * EnsureSuccessStatusCode, while the Nc, decidir, vincular and no-corresponde methods go through
 * AsegurarExitoNcAsync, which turns the server's error text into exceptions. The POSTs that change
 * a draft build an HttpRequestMessage so IdempotencyKeyHelper.ApplyExact can attach the caller's
 * key before SendAsync. Null DTO inputs become empty DTOs, and null response bodies become empty
 * objects, except in ObtenerNcAsync.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP para los endpoints /api/compra-xml/*. Los errores de las operaciones sobre
    /// notas se propagan como InvalidOperationException (con el texto del error del servidor)
    /// y como UnauthorizedAccessException para 403.
    /// </summary>
    public class CompraXmlApiClient
    {
        private readonly HttpClient _http;

        public CompraXmlApiClient()
            : this(HttpFactory.Instance)
        {
        }

        /// <summary>
        /// The shared client is the only state. Every method builds a relative URL, so the client
        /// must carry a BaseAddress.
        /// </summary>
        public CompraXmlApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<List<ProvisionBorradorDto>> ObtenerBorradoresAsync(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/compra-xml/borradores?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<List<ProvisionBorradorDto>>().ConfigureAwait(false) ?? new List<ProvisionBorradorDto>();
            }
        }

        public async Task<List<BorradorAsientoLineaDto>> ObtenerAsientoAsync(int idborrador, int codempresa)
        {
            // idborrador goes into a path segment and codempresa into the query. Both are
            // integers, so neither needs escaping.
            using (var resp = await _http.GetAsync($"api/compra-xml/borradores/{idborrador}/asiento?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<List<BorradorAsientoLineaDto>>().ConfigureAwait(false) ?? new List<BorradorAsientoLineaDto>();
            }
        }

        public async Task<CompraXmlRevisionDto> ObtenerRevisionAsync(int idborrador, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/compra-xml/borradores/{idborrador}/revision?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A null body becomes a default CompraXmlRevisionDto, so callers cannot tell an
                // empty revision from a null response.
                return await resp.Content.ReadFromJsonAsync<CompraXmlRevisionDto>().ConfigureAwait(false) ?? new CompraXmlRevisionDto();
            }
        }

        public async Task<ConfirmarBorradorResultDto> ConfirmarBorradorAsync(int idborrador, int codempresa, ConfirmarBorradorInputDto input, string idempotencyKey)
        {
            // A request message is used instead of PostAsJsonAsync because a header has to be
            // added per call. The using block disposes it after the send.
            using (var req = new HttpRequestMessage(HttpMethod.Post, $"api/compra-xml/borradores/{idborrador}/confirmar?codempresa={codempresa}"))
            {
                // Replacing a null input keeps the body a JSON object instead of JSON null.
                req.Content = JsonContent.Create(input ?? new ConfirmarBorradorInputDto());
                // The key must be applied before SendAsync, because the message is sent as it
                // stands at that point.
                IdempotencyKeyHelper.ApplyExact(req, idempotencyKey);
                using (var resp = await _http.SendAsync(req).ConfigureAwait(false))
                {
                    // This uses plain EnsureSuccessStatusCode, so a 403 here surfaces as
                    // HttpRequestException rather than UnauthorizedAccessException, and the
                    // server's message is not read.
                    resp.EnsureSuccessStatusCode();
                    return await resp.Content.ReadFromJsonAsync<ConfirmarBorradorResultDto>().ConfigureAwait(false) ?? new ConfirmarBorradorResultDto();
                }
            }
        }

        public async Task DescartarBorradorAsync(int idborrador, int codempresa)
        {
            // The content is null, so the POST carries no body. The draft and company are
            // identified by the URL alone.
            using (var resp = await _http.PostAsync($"api/compra-xml/borradores/{idborrador}/descartar?codempresa={codempresa}", null).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task<ProcesarResultDto> ProcesarAsync(int codempresa)
        {
            using (var resp = await _http.PostAsync($"api/compra-xml/procesar?codempresa={codempresa}", null).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<ProcesarResultDto>().ConfigureAwait(false) ?? new ProcesarResultDto();
            }
        }

        /// <summary>
        /// Datos del panel de decisión de la nota. Devuelve <c>null</c> con 404; propaga el
        /// mensaje del servidor con el resto de errores.
        /// </summary>
        public async Task<CompraXmlNcRecibidaDto> ObtenerNcAsync(int idborrador, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/compra-xml/borradores/{idborrador}/nc?codempresa={codempresa}").ConfigureAwait(false))
            {
                // 404 is tested before AsegurarExitoNcAsync, which would otherwise turn it into
                // InvalidOperationException. This is the only method that returns null for 404.
                if (resp.StatusCode == HttpStatusCode.NotFound) return null;
                await AsegurarExitoNcAsync(resp).ConfigureAwait(false);
                // There is no fallback, so a JSON "null" body also returns null. Callers must
                // treat null as either 404 or an empty answer.
                return await resp.Content.ReadFromJsonAsync<CompraXmlNcRecibidaDto>().ConfigureAwait(false);
            }
        }

        /// <summary>Envía la decisión tomada sobre la nota.</summary>
        public async Task<CompraXmlDecidirResultDto> DecidirNcAsync(int idborrador, int codempresa, CompraXmlDecidirInputDto input, string idempotencyKey)
        {
            using (var req = new HttpRequestMessage(HttpMethod.Post, $"api/compra-xml/borradores/{idborrador}/decidir?codempresa={codempresa}"))
            {
                req.Content = JsonContent.Create(input ?? new CompraXmlDecidirInputDto());
                IdempotencyKeyHelper.ApplyExact(req, idempotencyKey);
                using (var resp = await _http.SendAsync(req).ConfigureAwait(false))
                {
                    // 404 is not special-cased here. It reaches AsegurarExitoNcAsync and throws
                    // InvalidOperationException carrying the server's text.
                    await AsegurarExitoNcAsync(resp).ConfigureAwait(false);
                    return await resp.Content.ReadFromJsonAsync<CompraXmlDecidirResultDto>().ConfigureAwait(false) ?? new CompraXmlDecidirResultDto();
                }
            }
        }

        /// <summary>Vincula la nota con una provisión.</summary>
        public async Task<ConfirmarBorradorResultDto> VincularProvisionNcAsync(int idborrador, int codempresa, int codprovision, string idempotencyKey)
        {
            using (var req = new HttpRequestMessage(HttpMethod.Post, $"api/compra-xml/borradores/{idborrador}/vincular-provision?codempresa={codempresa}"))
            {
                // The body is built only from codprovision. The draft and company travel in the
                // URL.
                req.Content = JsonContent.Create(new CompraXmlVincularProvisionInputDto { Codprovision = codprovision });
                IdempotencyKeyHelper.ApplyExact(req, idempotencyKey);
                using (var resp = await _http.SendAsync(req).ConfigureAwait(false))
                {
                    await AsegurarExitoNcAsync(resp).ConfigureAwait(false);
                    return await resp.Content.ReadFromJsonAsync<ConfirmarBorradorResultDto>().ConfigureAwait(false) ?? new ConfirmarBorradorResultDto();
                }
            }
        }

        /// <summary>
        /// Marca el renglón como "No corresponde". 404 si el borrador ya no existe
        /// (lanza <see cref="InvalidOperationException"/>); propaga el mensaje del
        /// servidor con el resto de errores.
        /// </summary>
        public Task<CompraXmlNoCorrespondeResultDto> NoCorrespondeAsync(int idborrador, int codempresa, CompraXmlNoCorrespondeInputDto input, string idempotencyKey)
        {
            // NoCorrespondeAsync and RevertirNoCorrespondeAsync differ only in the endpoint path.
            // Both share the same body, key and error handling through PostNoCorrespondeAsync.
            return PostNoCorrespondeAsync($"api/compra-xml/borradores/{idborrador}/no-corresponde?codempresa={codempresa}", input, idempotencyKey);
        }

        /// <summary>Reversión del marcado. 404 si el borrador ya no existe (lanza <see cref="InvalidOperationException"/>).</summary>
        public Task<CompraXmlNoCorrespondeResultDto> RevertirNoCorrespondeAsync(int idborrador, int codempresa, CompraXmlNoCorrespondeInputDto input, string idempotencyKey)
        {
            return PostNoCorrespondeAsync($"api/compra-xml/borradores/{idborrador}/revertir-no-corresponde?codempresa={codempresa}", input, idempotencyKey);
        }

        private async Task<CompraXmlNoCorrespondeResultDto> PostNoCorrespondeAsync(string url, CompraXmlNoCorrespondeInputDto input, string idempotencyKey)
        {
            using (var req = new HttpRequestMessage(HttpMethod.Post, url))
            {
                req.Content = JsonContent.Create(input ?? new CompraXmlNoCorrespondeInputDto());
                IdempotencyKeyHelper.ApplyExact(req, idempotencyKey);
                using (var resp = await _http.SendAsync(req).ConfigureAwait(false))
                {
                    // A 404 gets a fixed message without reading the server's body. Every other
                    // failure is passed to AsegurarExitoNcAsync.
                    if (resp.StatusCode == HttpStatusCode.NotFound)
                        throw new InvalidOperationException("El borrador ya no existe.");
                    await AsegurarExitoNcAsync(resp).ConfigureAwait(false);
                    return await resp.Content.ReadFromJsonAsync<CompraXmlNoCorrespondeResultDto>().ConfigureAwait(false) ?? new CompraXmlNoCorrespondeResultDto();
                }
            }
        }

        /// <summary>
        /// Returns without touching the content on any 2xx status, so the caller can still
        /// deserialize it. On failure it reads the server's message first and then throws:
        /// UnauthorizedAccessException with a fixed prefix for 403, and InvalidOperationException
        /// with the message alone for every other status, including 401 and 500.
        /// </summary>
        private static async Task AsegurarExitoNcAsync(HttpResponseMessage resp)
        {
            if (resp.IsSuccessStatusCode) return;
            // The body is read only on the failure path, because consuming it on success would
            // leave nothing for ReadFromJsonAsync.
            var msg = await ApiErrorHelper.LeerMensajeTextoAsync(resp).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.Forbidden)
                throw new UnauthorizedAccessException("No tiene permiso para esta operacion. " + msg);
            throw new InvalidOperationException(msg);
        }

        /// <summary>
        /// Articulos del proveedor que la empresa todavia no homologo.
        /// Opcionalmente filtrados por proveedor.
        /// </summary>
        public async Task<List<ArticuloProvFaltanteDto>> ObtenerFaltantesAsync(int codempresa, string codproveedor = null)
        {
            var url = $"api/compra-xml/faltantes?codempresa={codempresa}";
            // A null and an empty codproveedor both leave the parameter out, which means no
            // provider filter. ObtenerHomologacionesAsync instead sends an empty codproveedor
            // value.
            if (!string.IsNullOrEmpty(codproveedor)) url += "&codproveedor=" + Uri.EscapeDataString(codproveedor);
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<List<ArticuloProvFaltanteDto>>().ConfigureAwait(false) ?? new List<ArticuloProvFaltanteDto>();
            }
        }

        /// <summary>Homologaciones del proveedor.</summary>
        public async Task<List<ArticuloProvCuentaDto>> ObtenerHomologacionesAsync(int codempresa, string codproveedor)
        {
            // A null codproveedor is sent as "codproveedor=" rather than omitted, so the server
            // always receives the key.
            using (var resp = await _http.GetAsync($"api/compra-xml/homologaciones?codempresa={codempresa}&codproveedor={Uri.EscapeDataString(codproveedor ?? "")}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<List<ArticuloProvCuentaDto>>().ConfigureAwait(false) ?? new List<ArticuloProvCuentaDto>();
            }
        }

        /// <summary>Crea o actualiza una homologacion.</summary>
        public async Task UpsertHomologacionAsync(ArticuloProvCuentaDto dto)
        {
            // A null dto is replaced by a default ArticuloProvCuentaDto, so the server receives an
            // object with default fields instead of JSON null.
            using (var resp = await _http.PostAsJsonAsync("api/compra-xml/homologaciones", dto ?? new ArticuloProvCuentaDto()).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        /// <summary>
        /// Borra la homologacion indicada por proveedor + codigoprov + codigoAuxiliar + descripcion.
        /// </summary>
        public async Task EliminarHomologacionAsync(int codempresa, string codproveedor, string codigoprov, string codigoAuxiliar, string descripcion)
        {
            // The DELETE identifies the row through four escaped text values in the query. A null
            // and an empty string both arrive as an empty value, so the server cannot tell them
            // apart.
            using (var resp = await _http.DeleteAsync($"api/compra-xml/homologaciones?codempresa={codempresa}&codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&codigoprov={Uri.EscapeDataString(codigoprov ?? "")}&codigoAuxiliar={Uri.EscapeDataString(codigoAuxiliar ?? "")}&descripcion={Uri.EscapeDataString(descripcion ?? "")}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        /// <summary>Resumen de cuenta existente por codigo.</summary>
        public async Task<ResumenCuentaDto> ResumenCuentaAsync(string codcuenta, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/compra-xml/resumen-cuenta?codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A null body becomes a default ResumenCuentaDto, so a missing account is not
                // signaled by null here.
                return await resp.Content.ReadFromJsonAsync<ResumenCuentaDto>().ConfigureAwait(false) ?? new ResumenCuentaDto();
            }
        }

        /// <summary>Lee la cfg de CompraXml</summary>
        public async Task<CompraXmlConfigDto> GetConfigAsync(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/compra-xml/config?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A null body yields a default CompraXmlConfigDto, so the result of GetConfigAsync
                // can be edited and passed straight back to SaveConfigAsync.
                return await resp.Content.ReadFromJsonAsync<CompraXmlConfigDto>().ConfigureAwait(false) ?? new CompraXmlConfigDto();
            }
        }

        /// <summary>Guarda la cfg de CompraXml</summary>
        public async Task SaveConfigAsync(CompraXmlConfigDto config)
        {
            // A null config is replaced by a default one, so calling SaveConfigAsync(null) posts
            // default values rather than JSON null.
            using (var resp = await _http.PostAsJsonAsync("api/compra-xml/config", config ?? new CompraXmlConfigDto()).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }
    }
}
