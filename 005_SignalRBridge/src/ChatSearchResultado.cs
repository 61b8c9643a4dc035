using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace SignalRBridge
{
    /// <summary>Resultado de la busqueda en el servidor: mensajes encontrados y
    /// cuantos se omitieron por estar cifrados.</summary>
    public sealed class ChatSearchResultado
    {
        [JsonPropertyName("resultados")]
        public List<ChatMessagePayload> Resultados { get; set; } = new List<ChatMessagePayload>();

        [JsonPropertyName("omitidosCifrados")]
        public int OmitidosCifrados { get; set; }
    }
}
