/*
 * Defines the data of the outgoing message queue: the entry with its lasting state, the encryption
 * result, a permanent-rejection exception, and a classifier that maps a failed send to a decision
 * plus a user-facing text. Entry properties marked JsonIgnore are computed or kept only in memory,
 * so System.Text.Json serialization of an entry leaves them out. The classifier runs its checks in
 * a fixed order: it unwraps a single AggregateException, then checks its own rejection,
 * idempotency markers in the message, an E2EE code, and HubException text, and retries anything
 * else.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.SignalR;

namespace SignalRBridge
{
    /// <summary>Confirmación de cifrado pasada al guardado.</summary>
    public sealed class ChatSalidaSobre
    {
        public string? ConvId { get; set; }
        public string? Sobre { get; set; }
        public int Version { get; set; }
    }

    /// <summary>Rechazo permanente de un envío.</summary>
    public sealed class ChatSalidaRechazoException : Exception
    {
        public ChatSalidaRechazoException(string mensaje) : base(mensaje) { }
    }

    /// <summary>Una entrada de la cola, con su estado duradero.</summary>
    public sealed class ChatSalidaEntrada
    {
        public string? ClientMsgId { get; set; }
        public ChatSalidaTipo Tipo { get; set; }
        public string? Sala { get; set; }
        public string? Destinatario { get; set; }
        public string? ConvId { get; set; }
        /// <summary>
        /// Formato starts at 1 unless set otherwise.
        /// </summary>
        public int Formato { get; set; } = 1;
        public string? Texto { get; set; }
        public string? Sobre { get; set; }
        public int? ClaveVersion { get; set; }
        public List<string> AttachmentIds { get; set; } = new List<string>();
        public List<string> Menciones { get; set; } = new List<string>();
        public int Prioridad { get; set; }
        public bool UsarV2 { get; set; }
        public ChatOperationInfo? Operacion { get; set; }
        public string? AvisoTipo { get; set; }
        public string? AvisoTitulo { get; set; }
        public string? Categoria { get; set; }
        public DateTime CreadoUtc { get; set; }
        public DateTime? ReintentoManualUtc { get; set; }
        public long Orden { get; set; }
        public int Intentos { get; set; }
        public ChatSalidaEstado Estado { get; set; }
        public string? Motivo { get; set; }
        public DateTime? ProximoIntentoUtc { get; set; }
        public DateTime? UltimoIntentoUtc { get; set; }

        // Rotación de sobre.
        public string? ReemplazaA { get; set; }
        public string? ReemplazadaPor { get; set; }
        public bool RotacionHecha { get; set; }
        public bool RotacionPendiente { get; set; }
        public bool SobreObsoleto { get; set; }

        // Respuesta al guardado.
        public long Seq { get; set; }
        public string? MensajeId { get; set; }
        public bool Persistido { get; set; }
        public bool YaExistia { get; set; }

        // Técnicos: nunca se guardan en la cola.
        [JsonIgnore] public string? TextoLocal { get; set; }
        /// <summary>
        /// Payload is not serialized; it holds in memory only.
        /// </summary>
        [JsonIgnore] public ChatMessagePayload? Payload { get; set; }

        /// <summary>Texto visible de esta entrada (el guardado o el local).</summary>
        [JsonIgnore]
        public string? TextoVisible { get { return Texto ?? TextoLocal; } }

        /// <summary>Mensaje directo lógico: directo o a un miembro de soporte.</summary>
        [JsonIgnore]
        public bool EsDirectaLogica
        {
            // An Operacion entry counts as direct only with a non-blank Destinatario. Without one
            // it falls under the room key.
            get { return Tipo == ChatSalidaTipo.Directa || (Tipo == ChatSalidaTipo.Operacion && !string.IsNullOrWhiteSpace(Destinatario)); }
        }

        /// <summary>Clave de la conversación lógica para orden, diferidos y despacho.</summary>
        [JsonIgnore]
        public string ClaveConversacion
        {
            get
            {
                // Support entries share the single key "soporte". Direct entries use "dm:" plus
                // the trimmed, lowercased recipient, and rooms use "sala:" plus the trimmed,
                // lowercased room, so " General " gives "sala:general" and a null room gives
                // "sala:".
                if (Tipo == ChatSalidaTipo.Soporte) return "soporte";
                if (EsDirectaLogica) return "dm:" + (Destinatario ?? string.Empty).Trim().ToLowerInvariant();
                return "sala:" + (Sala ?? string.Empty).Trim().ToLowerInvariant();
            }
        }

        [JsonIgnore]
        public bool Activa
        {
            // Only Pendiente and Enviando count as active; every other state is finished or
            // waiting for the user.
            get { return Estado == ChatSalidaEstado.Pendiente || Estado == ChatSalidaEstado.Enviando; }
        }

        internal ChatSalidaEntrada Copia()
        {
            // MemberwiseClone is shallow. The two lists are rebuilt so edits to the copy do not
            // reach the original, while other reference members such as Operacion and Payload stay
            // shared.
            var e = (ChatSalidaEntrada)MemberwiseClone();
            e.AttachmentIds = (AttachmentIds ?? new List<string>()).ToList();
            e.Menciones = (Menciones ?? new List<string>()).ToList();
            return e;
        }
    }

    /// <summary>
    /// Decide, a partir del error real, a qué estado manda un fallo.
    /// Compara por código E2EE o por texto conocido, nunca por traducción del cliente.
    /// </summary>
    public static class ChatSalidaClasificador
    {
        // El servidor antepone esto al invocar el Hub.
        private const string PrefijoHub = "HubException: ";

        public static KeyValuePair<ChatSalidaDecision, string> Clasificar(Exception ex)
        {
            // Unwraps nested AggregateExceptions only while each holds exactly one inner
            // exception. One with several inners stays wrapped and goes through the later checks
            // as is.
            while (ex is AggregateException ag && ag.InnerExceptions.Count == 1)
                ex = ag.InnerException;
            if (ex == null) return Par(ChatSalidaDecision.Reintentar, "Error desconocido.");

            // Rechazo propio (huella cambiada), nunca transitorio.
            if (ex is ChatSalidaRechazoException)
                return Par(ChatSalidaDecision.Definitivo, ex.Message);

            // The idempotency markers are checked before the E2EE code, so a message carrying a
            // marker is decided by the marker.
            string mensaje = ex.Message ?? string.Empty;

            // Idempotencia: clave reusada con otro contenido u otro sobre.
            if (mensaje.IndexOf("[chat:idem_conflicto]", StringComparison.Ordinal) >= 0)
                return Par(ChatSalidaDecision.YaGuardado, Texto(ex));

            // En paralelo con la misma clave: nunca guardado, sigue visible.
            if (mensaje.IndexOf("[chat:idem_en_proceso]", StringComparison.Ordinal) >= 0)
                return Par(ChatSalidaDecision.Reintentar, Texto(ex));

            // Por código del servidor.
            string codigo = ChatE2eeException.CodigoDe(ex);
            if (codigo != null)
            {
                // An obsolete or missing key version gets its own decision, separate from the
                // general code handling.
                if (codigo == "version_obsoleta" || codigo == "version_inexistente")
                    return Par(ChatSalidaDecision.VersionObsoleta, Texto(ex));
                if (codigo == "payload_conflict")
                    return Par(ChatSalidaDecision.YaGuardado, Texto(ex));
                // Codes in E2eeTransitorios are retried; any other, unlisted code is definitive.
                if (E2eeTransitorios.Contains(codigo))
                    return Par(ChatSalidaDecision.Reintentar, Texto(ex));
                return Par(ChatSalidaDecision.Definitivo, Texto(ex));
            }

            // Errores del Hub.
            if (ex is HubException)
            {
                string detalle = DetalleHub(ex.Message);
                // A HubException with no usable detail is retried under a generic message.
                if (detalle == null) return Par(ChatSalidaDecision.Reintentar, "El servidor no pudo procesar el envío.");
                if (EsConflictoIdempotencia(detalle))
                    return Par(ChatSalidaDecision.YaGuardado, detalle);
                if (EsTransitorio(detalle))
                    return Par(ChatSalidaDecision.Reintentar, detalle);
                return Par(ChatSalidaDecision.Definitivo, detalle);
            }
            // A ChatE2eeException without a code is retried with its own message. Any other
            // exception is treated as lost connectivity.
            if (ex is ChatE2eeException)
                return Par(ChatSalidaDecision.Reintentar, ex.Message);
            return Par(ChatSalidaDecision.Reintentar, "Sin conexión con el servidor.");
        }

        /// <summary>Error de idempotencia que deja el mensaje guardado.</summary>
        public static bool EsConflictoIdempotencia(string detalle)
        {
            // Substring match ignoring case, so server wording matches in either case.
            return Contiene(detalle, "ya fue usado con otro contenido")
                || Contiene(detalle, "ya fue usada con otra")
                || Contiene(detalle, "payload_conflict");
        }

        private static bool EsTransitorio(string detalle)
        {
            // "Demasiad" is a stem, so it matches any word that begins with it, such as
            // "Demasiado" or "Demasiadas".
            return Contiene(detalle, "en proceso")
                || Contiene(detalle, "No se pudo verificar la idempotencia")
                || Contiene(detalle, "no disponible temporalmente")
                || Contiene(detalle, "Intente de nuevo")
                || Contiene(detalle, "Intente en un momento")
                || Contiene(detalle, "Reintente con la misma clave")
                || Contiene(detalle, "Intente nuevamente")
                || Contiene(detalle, "Demasiad");
        }

        /// <summary>Extrae el mensaje pensado para el usuario de una HubException.</summary>
        public static string DetalleHub(string mensaje)
        {
            if (string.IsNullOrEmpty(mensaje)) return null;
            // The prefix may appear anywhere in the message. "HubException: Sala cerrada" yields
            // "Sala cerrada", and a prefix followed only by spaces yields null.
            int i = mensaje.IndexOf(PrefijoHub, StringComparison.Ordinal);
            if (i >= 0)
            {
                string resto = mensaje.Substring(i + PrefijoHub.Length).Trim();
                return resto.Length == 0 ? null : resto;
            }
            // Excepción sin detalle para el cliente: hay que decir algo general.
            if (mensaje.StartsWith("An unexpected error occurred", StringComparison.Ordinal))
                return null;
            // Any other message is returned trimmed. A message starting with the generic
            // unexpected-error text returns null above.
            return mensaje.Trim();
        }

        private static string Texto(Exception ex)
        {
            // Falls back to the raw exception message when no detail can be extracted.
            return DetalleHub(ex.Message) ?? ex.Message;
        }

        private static bool Contiene(string s, string parte)
        {
            // A null string never contains anything, so callers can pass null detail.
            return s != null && s.IndexOf(parte, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static KeyValuePair<ChatSalidaDecision, string> Par(ChatSalidaDecision d, string m)
        {
            return new KeyValuePair<ChatSalidaDecision, string>(d, m);
        }

        /// <summary>
        /// Server codes treated as temporary; an entry failing with one of these is retried rather
        /// than failed.
        /// </summary>
        private static readonly HashSet<string> E2eeTransitorios = new HashSet<string>(StringComparer.Ordinal)
        {
            "esperando_clave",
            "e2ee_no_listo",
            "falta_emisor",
            "falta_custodia",
            "version_conflict",
            "destino_invalido",
            "huella_distinta",
            "in_progress"
        };
    }
}
