/*
 * Sends a client's WhatsApp phone number to the REST API with a PUT and turns the reply into a
 * result object. Both public methods call GuardarAsync and differ only in the route suffix and the
 * message used when the server answers 403. A JSON body from the server takes precedence when it
 * reports success or carries a code; otherwise the HTTP status decides the result.
 */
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
    /// Guarda el celular WhatsApp de un cliente vía API REST
    /// (PUT api/clientes/{codcliente}/whatsapp).
    /// </summary>
    public sealed class ClienteWhatsAppClient
    {
        /// <summary>
        /// Case-insensitive matching lets reply property names map onto the DTO whatever their
        /// casing.
        /// </summary>
        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
        private readonly HttpClient _http;

        public ClienteWhatsAppClient() : this(HttpFactory.Instance) { }

        public ClienteWhatsAppClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException("http");
        }

        // Variante documentos: mismo contrato, ruta /whatsapp-documentos.
        public Task<ClienteWhatsAppResultDto> GuardarCelularDocumentosAsync(string codcliente, string celular)
        {
            return GuardarAsync(codcliente, celular, "/whatsapp-documentos",
                                "No tiene permiso para registrar el WhatsApp (permiso de Autorizar documentos).");
        }

        public Task<ClienteWhatsAppResultDto> GuardarCelularAsync(string codcliente, string celular)
        {
            return GuardarAsync(codcliente, celular, "/whatsapp",
                                "No tiene permiso para registrar el WhatsApp (permiso de Facturas).");
        }

        private async Task<ClienteWhatsAppResultDto> GuardarAsync(string codcliente, string celular,
                                                                  string sufijo, string sinPermiso)
        {
            // A code such as " A/1 " becomes "api/clientes/A%2F1/whatsapp", and a null code yields
            // an empty segment ("api/clientes//whatsapp").
            var ruta = "api/clientes/" + Uri.EscapeDataString((codcliente ?? "").Trim()) + sufijo;
            var body = JsonSerializer.Serialize(new ClienteWhatsAppInputDto { Celular = celular ?? "" });
            // Exceptions from the PUT itself are not caught here and reach the caller.
            using (var contenido = new StringContent(body, Encoding.UTF8, "application/json"))
            using (var resp = await _http.PutAsync(ruta, contenido).ConfigureAwait(false))
            {
                var txt = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                ClienteWhatsAppResultDto dto = null;
                try
                {
                    // Only bodies that start with "{" are parsed, so an empty or non-JSON reply
                    // skips deserialization, and malformed JSON is treated as no body.
                    if (!string.IsNullOrWhiteSpace(txt) && txt.TrimStart().StartsWith("{"))
                        dto = JsonSerializer.Deserialize<ClienteWhatsAppResultDto>(txt, Json);
                }
                catch (JsonException)
                {
                    dto = null;
                }

                // A parsed body is returned as is even on a non-2xx status, as long as it has
                // Success or a Code.
                if (dto != null && (dto.Success || !string.IsNullOrWhiteSpace(dto.Code))) return dto;

                if (resp.StatusCode == HttpStatusCode.Forbidden)
                    return new ClienteWhatsAppResultDto
                    {
                        Success = false,
                        Code = "SIN_PERMISO",
                        Error = sinPermiso
                    };

                // Every remaining case fails with a status-based code, so a 500 gives "HTTP_500"
                // and even a 200 with an empty body gives "HTTP_200".
                return new ClienteWhatsAppResultDto
                {
                    Success = false,
                    Code = "HTTP_" + ((int)resp.StatusCode).ToString(),
                    Error = "No se pudo guardar el WhatsApp (" + ((int)resp.StatusCode).ToString() + ")."
                };
            }
        }
    }
}
