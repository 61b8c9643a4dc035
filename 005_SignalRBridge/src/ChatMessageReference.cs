/*
 * Data shapes for a request that attaches typed references, each a Tipo and Id pair, to one
 * message by its id.
 */
using System.Collections.Generic;

namespace SignalRBridge
{
    public class ChatMessageReference
    {
        public string Tipo { get; set; }
        public string Id { get; set; }
    }

    public class ChatMessageReferencesRequest
    {
        public string MensajeId { get; set; }
        public List<ChatMessageReference> Referencias { get; set; } = new List<ChatMessageReference>();
    }
}
