/*
 * Reads and saves the envases of the guide identified by codremision, and looks up an envase's
 * location, through REST calls under api/logistica. Every call checks the status through
 * LanzarSiFallaAsync before reading the JSON body. As a result, any failure surfaces as
 * GuiaEnvasesApiException, carrying the HTTP status plus the code, message and trace id taken from
 * the error reply. Saves also send a caller-supplied idempotency key as a header.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public sealed class GuiaEnvasesApiClient
    {
        private readonly HttpClient _http;

        public GuiaEnvasesApiClient(HttpClient http = null)
        {
            _http = http ?? HttpFactory.Instance;
        }

        public async Task<GuiaEnvasesDto> ObtenerAsync(long codremision, int codempresa)
        {
            var url = "api/logistica/guias/" + codremision + "/envases?codempresa=" + codempresa;
            // The using block disposes the response after the DTO is read. Unlike GuardarAsync and
            // UbicacionAsync, a JSON null body is returned here as null, not as an empty DTO.
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                await LanzarSiFallaAsync(resp).ConfigureAwait(false);
                var dto = await resp.Content.ReadFromJsonAsync<GuiaEnvasesDto>().ConfigureAwait(false);
                return dto;
            }
        }

        public async Task<GuiaEnvasesGuardarResultDto> GuardarAsync(
            long codremision, GuiaEnvasesGuardarDto input, Guid claveIdempotencia)
        {
            var url = "api/logistica/guias/" + codremision + "/envases";
            // The PUT is built as its own HttpRequestMessage so that the idempotency header is
            // attached to this request alone and not to the client's default headers.
            using (var req = new HttpRequestMessage(HttpMethod.Put, url))
            {
                req.Content = JsonContent.Create(input);
                // The key is written in "D" format, 32 hex digits in hyphen-separated groups.
                // TryAddWithoutValidation skips header value parsing.
                req.Headers.TryAddWithoutValidation("X-Idempotency-Key", claveIdempotencia.ToString("D"));

                using (var resp = await _http.SendAsync(req).ConfigureAwait(false))
                {
                    await LanzarSiFallaAsync(resp).ConfigureAwait(false);
                    var dto = await resp.Content.ReadFromJsonAsync<GuiaEnvasesGuardarResultDto>().ConfigureAwait(false);
                    return dto ?? new GuiaEnvasesGuardarResultDto();
                }
            }
        }

        public async Task<EnvaseUbicacionDto> UbicacionAsync(string codigo, int codempresa)
        {
            var url = "api/logistica/envases/ubicacion?codempresa=" + codempresa +
                      "&codigo=" + Uri.EscapeDataString((codigo ?? "").Trim());
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                await LanzarSiFallaAsync(resp).ConfigureAwait(false);
                var dto = await resp.Content.ReadFromJsonAsync<EnvaseUbicacionDto>().ConfigureAwait(false);
                return dto ?? new EnvaseUbicacionDto();
            }
        }

        private static async Task LanzarSiFallaAsync(HttpResponseMessage resp)
        {
            // A success status returns at once without touching the body, so the caller can still
            // read it afterwards.
            if (resp.IsSuccessStatusCode) return;
            var (codigo, mensaje, traceId) = await ApiErrorHelper.LeerProblemaPartesAsync(resp).ConfigureAwait(false);
            throw new GuiaEnvasesApiException((int)resp.StatusCode, codigo, mensaje, traceId);
        }
    }

    public sealed class GuiaEnvasesApiException : Exception
    {
        public GuiaEnvasesApiException(int status, string codigo, string mensaje, string traceId)
            : base(mensaje)
        {
            Status = status;
            // Null codigo and traceId become empty strings, so handlers can read them without null
            // checks. mensaje becomes the exception's Message.
            Codigo = codigo ?? "";
            TraceId = traceId ?? "";
        }

        public int Status { get; }
        public string Codigo { get; }
        public string TraceId { get; }
    }
}
