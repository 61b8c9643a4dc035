/*
 * Implements IChatService over HTTP. Each method builds a relative URL under api/chat and sends it
 * through the injected HttpClient. Any non-success status becomes an HttpRequestException via
 * EnsureSuccessStatusCode. The two queries decode a JSON list and return an empty list when the
 * body deserializes to null. The two posts send their input as JSON and return nothing.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP de Chat para pantallas operativas.
    /// </summary>
    public class ChatApiClient : IChatService
    {
        /// <summary>
        /// Set once by either constructor. The parameterless one uses HttpFactory.Instance, so
        /// these relative URLs resolve against that client's base address.
        /// </summary>
        private readonly HttpClient _http;
        public ChatApiClient() : this(HttpFactory.Instance) { }
        public ChatApiClient(HttpClient http) => _http = http ?? throw new ArgumentNullException(nameof(http));

        public async Task<List<ChatMensajeDto>> ObtenerTodos(string destinatario, string tipo, int codempresa)
        {
            // Null text arguments become empty values and are escaped, so a destinatario of "a b"
            // is sent as destinatario=a%20b. codempresa is written as a plain integer.
            string url = $"api/chat/obtener-todos?destinatario={Uri.EscapeDataString(destinatario ?? "")}&tipo={Uri.EscapeDataString(tipo ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<ChatMensajeDto>>().ConfigureAwait(false) ?? new List<ChatMensajeDto>();
        }

        public async Task<List<ChatMensajeDto>> ObtenerTodos2(string emisor, string perfil, string tipo, int codempresa)
        {
            string url = $"api/chat/obtener-todos2?emisor={Uri.EscapeDataString(emisor ?? "")}&perfil={Uri.EscapeDataString(perfil ?? "")}&tipo={Uri.EscapeDataString(tipo ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<ChatMensajeDto>>().ConfigureAwait(false) ?? new List<ChatMensajeDto>();
        }

        public async Task AgregarChat(ChatAgregarDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/chat/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task EnviarChatAtomico(ChatEnvioAtomicoDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/chat/enviar-atomico", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
