/*
 * Keeps, in static memory under one lock, how far each user has read in each chat room and which
 * message ids already produced a notification. Rooms are keyed by an ambito string (AmbitoDesdeJwt
 * builds one from tenant and subject claims) plus the normalised room name. A local read is
 * recorded as a pending entry with an idempotency key; the caller sends it to the server and
 * settles it through ConfirmarPendiente or ConfirmarServidor. The effective position is the larger
 * of confirmed and pending, and each advance raises LecturaCubierta outside the lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace SignalRBridge
{
    public class ChatLecturaPropia
    {
        public string Sala { get; set; }
        public string ConvId { get; set; }
        public long LastReadSeq { get; set; }
        public long SeqUltimo { get; set; }
    }

    /// <summary>
    /// Setters are internal, so only this assembly changes an entry; Intentos counts how many times
    /// RegistrarLecturaLocal returned it.
    /// </summary>
    public sealed class ChatLecturaPendiente
    {
        public string Sala { get; internal set; }
        public long Seq { get; internal set; }
        public string IdempotencyKey { get; internal set; }
        public int Intentos { get; internal set; }
    }

    /// <summary>
    /// Estado de lectura desacoplado de la sesión persistente. Nunca crea JWT,
    /// contexto de tenant ni conexión SignalR propios.
    /// </summary>
    public static class ChatEstadoLectura
    {
        /// <summary>
        /// Once an ambito holds more ids than this, the oldest are forgotten first.
        /// </summary>
        const int MaxNotificadosPorAmbito = 4000;
        /// <summary>
        /// Guards both dictionaries and every EstadoSala and Notificados object inside them.
        /// </summary>
        static readonly object Gate = new object();
        static readonly Dictionary<string, EstadoSala> Salas =
            new Dictionary<string, EstadoSala>(StringComparer.Ordinal);
        static readonly Dictionary<string, Notificados> Avisados =
            new Dictionary<string, Notificados>(StringComparer.Ordinal);

        /// <summary>
        /// Confirmado only grows; Pendiente is dropped as soon as its Seq no longer exceeds
        /// Confirmado.
        /// </summary>
        sealed class EstadoSala
        {
            public long Confirmado;
            public ChatLecturaPendiente Pendiente;
        }

        /// <summary>
        /// Set for lookups, queue for insertion order, which drives eviction.
        /// </summary>
        sealed class Notificados
        {
            public readonly HashSet<string> Ids = new HashSet<string>(StringComparer.Ordinal);
            public readonly Queue<string> Orden = new Queue<string>();
        }

        /// <summary>
        /// Arguments are ambito, normalised room and the new effective sequence.
        /// </summary>
        public static event Action<string, string, long> LecturaCubierta;

        /// <summary>
        /// " Ventas " becomes "ventas"; null or blank becomes "general".
        /// </summary>
        public static string NormalizarSala(string sala)
        {
            var valor = (sala ?? string.Empty).Trim();
            return valor.Length > 0 ? valor.ToLowerInvariant() : "general";
        }

        /// <summary>
        /// Newline separates ambito from room; Pendientes depends on this exact prefix.
        /// </summary>
        static string Clave(string ambito, string sala) =>
            (ambito ?? string.Empty) + "\n" + NormalizarSala(sala);

        /// <summary>
        /// Must run under Gate; it creates entries lazily, so even reads add a room.
        /// </summary>
        static EstadoSala Obtener(string ambito, string sala)
        {
            var clave = Clave(ambito, sala);
            EstadoSala estado;
            if (!Salas.TryGetValue(clave, out estado))
            {
                estado = new EstadoSala();
                Salas[clave] = estado;
            }
            return estado;
        }

        /// <summary>
        /// With Confirmado 10 and a pending Seq of 15 the result is 15.
        /// </summary>
        static long Efectiva(EstadoSala estado) =>
            Math.Max(estado.Confirmado, estado.Pendiente == null ? 0L : estado.Pendiente.Seq);

        public static long LecturaConocida(string ambito, string sala)
        {
            if (string.IsNullOrEmpty(ambito))
                return 0L;
            lock (Gate)
                return Efectiva(Obtener(ambito, sala));
        }

        public static long LecturaConfirmada(string ambito, string sala)
        {
            if (string.IsNullOrEmpty(ambito))
                return 0L;
            lock (Gate)
                return Obtener(ambito, sala).Confirmado;
        }

        /// <summary>
        /// Ignores sequences not above the current one. Example: confirmed 5, pending 8, server
        /// confirms 8, so Confirmado becomes 8, the pending is cleared, the effective value stays 8
        /// and no event fires.
        /// </summary>
        public static void ConfirmarServidor(string ambito, string sala, long seq)
        {
            if (string.IsNullOrEmpty(ambito) || seq <= 0)
                return;

            long antes;
            long despues;
            lock (Gate)
            {
                var estado = Obtener(ambito, sala);
                antes = Efectiva(estado);
                if (seq > estado.Confirmado)
                    estado.Confirmado = seq;
                if (estado.Pendiente != null && estado.Pendiente.Seq <= estado.Confirmado)
                    estado.Pendiente = null;
                despues = Efectiva(estado);
            }
            // Raised after the lock is released, so handlers run without holding Gate.
            if (despues > antes)
                Avisar(ambito, sala, despues);
        }

        /// <summary>
        /// Returns null when the server already confirmed this far. A pending entry with an equal
        /// or higher Seq is reused with its idempotency key, so retries deduplicate; otherwise a
        /// new entry with a fresh key replaces it.
        /// </summary>
        public static ChatLecturaPendiente RegistrarLecturaLocal(string ambito, string sala, long seq)
        {
            if (string.IsNullOrEmpty(ambito) || seq <= 0)
                return null;
            ChatLecturaPendiente pendiente;
            long antes;
            long despues;
            lock (Gate)
            {
                var estado = Obtener(ambito, sala);
                antes = Efectiva(estado);
                if (seq <= estado.Confirmado)
                    return null;
                if (estado.Pendiente != null && estado.Pendiente.Seq >= seq)
                    pendiente = estado.Pendiente;
                else
                {
                    // Sala keeps the caller's casing, only trimmed; lookups normalise it again
                    // through Clave.
                    estado.Pendiente = new ChatLecturaPendiente
                    {
                        Sala = string.IsNullOrWhiteSpace(sala) ? "general" : sala.Trim(),
                        Seq = seq,
                        IdempotencyKey = Guid.NewGuid().ToString("D"),
                    };
                    pendiente = estado.Pendiente;
                }
                pendiente.Intentos++;
                despues = Efectiva(estado);
            }
            if (despues > antes)
                Avisar(ambito, sala, despues);
            return pendiente;
        }

        public static void ConfirmarPendiente(string ambito, ChatLecturaPendiente pendiente)
        {
            if (pendiente == null)
                return;
            ConfirmarServidor(ambito, pendiente.Sala, pendiente.Seq);
        }

        /// <summary>
        /// Returns a new list, but its items are the live pending objects.
        /// </summary>
        public static IList<ChatLecturaPendiente> Pendientes(string ambito)
        {
            if (string.IsNullOrEmpty(ambito))
                return new List<ChatLecturaPendiente>();
            var prefijo = ambito + "\n";
            lock (Gate)
                return Salas.Where(x => x.Key.StartsWith(prefijo, StringComparison.Ordinal) && x.Value.Pendiente != null)
                    .Select(x => x.Value.Pendiente)
                    .ToList();
        }

        public static bool YaNotificado(string ambito, string mensajeId)
        {
            if (string.IsNullOrEmpty(ambito) || string.IsNullOrWhiteSpace(mensajeId))
                return false;
            lock (Gate)
            {
                Notificados notificados;
                return Avisados.TryGetValue(ambito, out notificados)
                    && notificados.Ids.Contains(mensajeId.Trim());
            }
        }

        /// <summary>
        /// Returns true when the id is new and the caller should notify, false for a duplicate;
        /// blank input returns true. After 4000 ids the oldest is evicted and could notify again.
        /// </summary>
        public static bool MarcarNotificado(string ambito, string mensajeId)
        {
            if (string.IsNullOrEmpty(ambito) || string.IsNullOrWhiteSpace(mensajeId))
                return true;
            var id = mensajeId.Trim();
            lock (Gate)
            {
                Notificados notificados;
                if (!Avisados.TryGetValue(ambito, out notificados))
                {
                    notificados = new Notificados();
                    Avisados[ambito] = notificados;
                }
                if (!notificados.Ids.Add(id))
                    return false;
                notificados.Orden.Enqueue(id);
                while (notificados.Orden.Count > MaxNotificadosPorAmbito)
                    notificados.Ids.Remove(notificados.Orden.Dequeue());
                return true;
            }
        }

        public static void ReiniciarParaPruebas()
        {
            lock (Gate)
            {
                Salas.Clear();
                Avisados.Clear();
            }
        }

        /// <summary>
        /// Copies the delegate first so an unsubscription between check and call cannot null it;
        /// handler exceptions are swallowed.
        /// </summary>
        static void Avisar(string ambito, string sala, long seq)
        {
            var evento = LecturaCubierta;
            if (evento == null)
                return;
            try
            {
                evento(ambito, NormalizarSala(sala), seq);
            }
            catch
            {
                // Los efectos de interfaz no deciden el estado de lectura.
            }
        }

        /// <summary>
        /// Builds "tenant|sub" in lowercase, so tenant "T1" and subject "U7" give "t1|u7"; a
        /// missing claim or any parse failure gives null.
        /// </summary>
        public static string AmbitoDesdeJwt(string jwt)
        {
            if (string.IsNullOrWhiteSpace(jwt))
                return null;
            var partes = jwt.Split('.');
            if (partes.Length < 2)
                return null;
            try
            {
                var payloadB64 = partes[1].Replace('-', '+').Replace('_', '/');
                // Restores padding; a remainder of 1 is left as it is and fails decoding, which
                // the catch turns into null.
                switch (payloadB64.Length % 4)
                {
                    case 2: payloadB64 += "=="; break;
                    case 3: payloadB64 += "="; break;
                }
                var payload = Encoding.UTF8.GetString(Convert.FromBase64String(payloadB64));
                using (var doc = JsonDocument.Parse(payload))
                {
                    var tenant = Texto(doc.RootElement, "tenant_id");
                    var sujeto = Texto(doc.RootElement, "sub");
                    if (string.IsNullOrWhiteSpace(tenant) || string.IsNullOrWhiteSpace(sujeto))
                        return null;
                    return tenant.Trim().ToLowerInvariant() + "|" + sujeto.Trim().ToLowerInvariant();
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Non-string claims keep their raw JSON text, so a numeric 42 becomes "42".
        /// </summary>
        static string Texto(JsonElement root, string nombre)
        {
            JsonElement valor;
            if (!root.TryGetProperty(nombre, out valor)) return null;
            return valor.ValueKind == JsonValueKind.String ? valor.GetString() : valor.ToString();
        }
    }
}
