/*
 * Lists and acts on pending chat items for a company over HTTP. The action call requires a
 * caller-supplied GUID idempotency key, so a retry can reuse the same key. It rejects the input
 * before any request is sent when the key is missing or cannot be parsed.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public sealed class ChatPendientesApiClient
    {
        private readonly HttpClient _http;

        public ChatPendientesApiClient() : this(HttpFactory.Instance) { }
        public ChatPendientesApiClient(HttpClient http) => _http = http ?? throw new ArgumentNullException(nameof(http));

        public async Task<List<ChatPendienteDto>> ListarAsync(int codempresa)
        {
            using var response = await _http.GetAsync("api/chat-pendientes?codempresa=" + codempresa).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<List<ChatPendienteDto>>().ConfigureAwait(false)
                   ?? new List<ChatPendienteDto>();
        }

        public async Task<ChatPendienteDto> AccionAsync(ChatPendienteAccionDto input)
        {
            // A null input, or a key that Guid.TryParse rejects such as "abc", throws
            // ArgumentException here, so no request is made.
            if (input == null || !Guid.TryParse(input.IdempotencyKey, out _))
                throw new ArgumentException("La operacion requiere una clave GUID estable para sus reintentos.");

            using var request = new HttpRequestMessage(HttpMethod.Post, "api/chat-pendientes/accion");
            request.Content = JsonContent.Create(input);
            // The key comes from the input as given and is not generated here, so sending the same
            // input object again sends the same key.
            IdempotencyKeyHelper.ApplyExact(request, input.IdempotencyKey);
            using var response = await _http.SendAsync(request).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<ChatPendienteDto>().ConfigureAwait(false);
        }
    }
}
