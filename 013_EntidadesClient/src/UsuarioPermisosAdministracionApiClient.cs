/*
 * Wraps HTTP calls over one shared HttpClient for three tasks: listing users, reading one user's
 * permissions, and saving a user's permissions atomically. Every call sends any non-success
 * response to AsegurarExitoAsync, which reads the body as a JSON error envelope and throws a typed
 * exception carrying the status, code and message. Before posting, saving makes sure the input
 * holds a GUID idempotency key, so a retry with the same input object sends the same key.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public sealed class UsuarioPermisosAdministracionApiClient
    {
        private readonly HttpClient _http;

        public UsuarioPermisosAdministracionApiClient() : this(HttpFactory.Instance)
        {
        }

        /// <summary>
        /// The request paths below are relative, so the supplied client needs a BaseAddress.
        /// </summary>
        public UsuarioPermisosAdministracionApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<List<UsuarioAdministracionListaDto>> ListarUsuariosAsync()
        {
            using (HttpResponseMessage response = await _http.GetAsync("api/administracion/usuarios-permisos/usuarios").ConfigureAwait(false))
            {
                await AsegurarExitoAsync(response).ConfigureAwait(false);
                // A body of JSON null yields an empty list rather than null. ObtenerAsync and
                // GuardarAsync have no such fallback and can return null.
                return await response.Content.ReadFromJsonAsync<List<UsuarioAdministracionListaDto>>().ConfigureAwait(false)
                    ?? new List<UsuarioAdministracionListaDto>();
            }
        }

        public async Task<UsuarioPermisosAdministracionDto> ObtenerAsync(int usuarioId)
        {
            using (HttpResponseMessage response = await _http.GetAsync($"api/administracion/usuarios-permisos/{usuarioId}").ConfigureAwait(false))
            {
                await AsegurarExitoAsync(response).ConfigureAwait(false);
                return await response.Content.ReadFromJsonAsync<UsuarioPermisosAdministracionDto>().ConfigureAwait(false);
            }
        }

        public async Task<UsuarioPermisosGuardarResultDto> GuardarAsync(UsuarioPermisosGuardarInputDto input)
        {
            if (input == null)
                throw new ArgumentNullException(nameof(input));

            // A missing or non-GUID key, such as "abc", is replaced. The new key is written back
            // into the caller's input object, so calling again with that object reuses it instead
            // of creating a second operation.
            if (string.IsNullOrWhiteSpace(input.IdempotencyKey) || !Guid.TryParse(input.IdempotencyKey, out _))
                input.IdempotencyKey = IdempotencyKeyHelper.NewKey();

            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, $"api/administracion/usuarios-permisos/{input.UsuarioId}/guardar-atomico"))
            {
                // The key is set before the body is built, and the same value is passed to
                // ApplyExact, so the body and the request agree on it.
                request.Content = JsonContent.Create(input);
                IdempotencyKeyHelper.ApplyExact(request, input.IdempotencyKey);

                using (HttpResponseMessage response = await _http.SendAsync(request).ConfigureAwait(false))
                {
                    await AsegurarExitoAsync(response).ConfigureAwait(false);
                    return await response.Content.ReadFromJsonAsync<UsuarioPermisosGuardarResultDto>().ConfigureAwait(false);
                }
            }
        }

        private static async Task AsegurarExitoAsync(HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode)
                return;

            // A null Content is treated like an empty body, which skips envelope parsing.
            string raw = response.Content == null ? string.Empty : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            string code = null;
            string message = null;

            if (!string.IsNullOrWhiteSpace(raw))
            {
                try
                {
                    // Case-insensitive matching lets "code" and "message" in the body fill Code
                    // and Message.
                    ApiErrorEnvelope parsed = JsonSerializer.Deserialize<ApiErrorEnvelope>(raw, new JsonSerializerOptions
                    {
                        PropertyNameCaseInsensitive = true
                    });

                    code = parsed?.Code;
                    message = parsed?.Message;
                }
                catch (JsonException)
                {
                }
            }

            // The message comes from the envelope, then from the reason phrase, then from fixed
            // text. Code can stay null.
            if (string.IsNullOrWhiteSpace(message))
                message = response.ReasonPhrase ?? "El API rechazo la solicitud de permisos.";

            throw new UsuarioPermisosAdministracionHttpException(response.StatusCode, code, message);
        }

        private sealed class ApiErrorEnvelope
        {
            public string Code { get; set; }
            public string Message { get; set; }
        }
    }

    /// <summary>
    /// Because it derives from HttpRequestException, existing handlers for that type still catch
    /// it.
    /// </summary>
    public sealed class UsuarioPermisosAdministracionHttpException : HttpRequestException
    {
        public UsuarioPermisosAdministracionHttpException(HttpStatusCode statusCode, string code, string message)
            : base(message)
        {
            StatusCode = statusCode;
            Code = code;
        }

        public HttpStatusCode StatusCode { get; }
        public string Code { get; }
    }
}
