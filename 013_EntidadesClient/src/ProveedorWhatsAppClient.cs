using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Registra el teléfono WhatsApp de un proveedor (PUT /api/proveedor/{codproveedor}/whatsapp).
    /// </summary>
    public sealed class ProveedorWhatsAppClient
    {
        private readonly HttpClient _http;

        public ProveedorWhatsAppClient() : this(HttpFactory.Instance) { }
        public ProveedorWhatsAppClient(HttpClient http) => _http = http ?? throw new ArgumentNullException(nameof(http));

        /// <summary>Devuelve el resultado del servidor o, si no trae uno válido, un resultado con código SIN_PERMISO o HTTP_{estado}.</summary>
        public async Task<ProveedorWhatsAppResultDto> GuardarCelularAsync(string codproveedor, string celular)
        {
            string url = "api/proveedor/" + Uri.EscapeDataString((codproveedor ?? "").Trim()) + "/whatsapp";
            string body = JsonSerializer.Serialize(new ProveedorWhatsAppInputDto { Celular = celular ?? "" });
            using var content = new StringContent(body, Encoding.UTF8, "application/json");
            using var resp = await _http.PutAsync(url, content).ConfigureAwait(false);
            // El cuerpo puede venir vacío o no ser JSON: solo se deserializa si parece un objeto JSON.
            string raw = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
            ProveedorWhatsAppResultDto parsed = null;
            try
            {
                if (!string.IsNullOrWhiteSpace(raw) && raw.TrimStart().StartsWith("{"))
                    parsed = JsonSerializer.Deserialize<ProveedorWhatsAppResultDto>(raw, Json);
            }
            catch (JsonException) { parsed = null; }
            if (parsed != null && (parsed.Success || !string.IsNullOrWhiteSpace(parsed.Code)))
                return parsed;
            if (resp.StatusCode == HttpStatusCode.Forbidden)
                return new ProveedorWhatsAppResultDto { Success = false, Code = "SIN_PERMISO", Error = "No tiene permiso para registrar el WhatsApp (permiso de Autorizar documentos)." };
            return new ProveedorWhatsAppResultDto { Success = false, Code = "HTTP_" + ((int)resp.StatusCode).ToString(), Error = "No se pudo guardar el WhatsApp (" + ((int)resp.StatusCode).ToString() + ")." };
        }

        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
    }
}
