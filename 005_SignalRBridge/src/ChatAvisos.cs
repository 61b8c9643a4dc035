/*
 * Decides which incoming chat messages should raise a notice to the user, recovers missed messages
 * page by page, and keeps a bounded queue of pending notices. ChatPoliticaAviso maps each message
 * to the room its read mark is kept under, then compares the message's Seq against the read
 * position ChatEstadoLectura knows for that room. ChatColaAvisos.Cubierto reuses that same room
 * mapping, so the queue and the policy agree on what counts as already read. RecuperarAsync only
 * drives a page function supplied by the caller and removes duplicates; it does not look at read
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SignalRBridge
{
    /// <summary>Decide si un mensaje entrante merece un aviso al usuario.</summary>
    public static class ChatPoliticaAviso
    {
        /// <summary>Sala contra la que se mide la lectura: la conversación en los privados,
        /// la sala en el resto ("general" si no trae ninguna).</summary>
        public static string SalaLectura(ChatMessagePayload payload)
        {
            if (payload == null) return null;
            // The "privado" check ignores case. Example: Sala "Privado" with ConvId "c7" gives
            // "c7", Sala "ventas" gives "ventas", and a null Sala gives "general". Sala "privado"
            // with a blank ConvId gives null, and callers treat a null room as never covered by a
            // read.
            bool esPrivado = string.Equals(payload.Sala, "privado", StringComparison.OrdinalIgnoreCase);
            string sala = esPrivado ? payload.ConvId : payload.Sala;
            if (!string.IsNullOrWhiteSpace(sala)) return sala;
            return esPrivado ? null : "general";
        }

        public static bool CubiertoPorLectura(string ambito, ChatMessagePayload payload)
        {
            // A Seq of zero or less gives no position to compare, so such a message is never
            // treated as read.
            if (payload == null || payload.Seq <= 0) return false;
            var sala = SalaLectura(payload);
            if (sala == null) return false;
            // The message is covered when its Seq is at or below the read position known for this
            // scope and room. For example, a read mark of 120 hides a message with Seq 118 but not
            // one with Seq 121.
            return payload.Seq <= ChatEstadoLectura.LecturaConocida(ambito, sala);
        }

        public static bool Elegible(string ambito, ChatMessagePayload payload)
        {
            if (payload == null) return false;
            // History replays never notify. Of a recovered batch, only the message flagged
            // CierraLote can notify, so catching up yields at most one candidate instead of one
            // per message.
            if (payload.Origen == ChatOrigenMensaje.Historial) return false;
            if (payload.Origen == ChatOrigenMensaje.Recuperado && !payload.CierraLote) return false;
            if (CubiertoPorLectura(ambito, payload)) return false;
            // This is the last gate: the message passes only when ChatEstadoLectura.YaNotificado
            // does not report its MensajeId for this scope.
            return !ChatEstadoLectura.YaNotificado(ambito, payload.MensajeId);
        }
    }

    /// <summary>Recupera los mensajes perdidos desde un seq, página a página.</summary>
    public static class ChatSincronizacion
    {
        /// <summary>
        /// With the defaults, one recovery makes at most 50 calls asking for 200 messages each.
        /// </summary>
        public const int TamPagina = 200;
        public const int MaxPaginas = 50;

        public static async Task<List<ChatMessagePayload>> RecuperarAsync(
            Func<long, int, Task<List<ChatMessagePayload>>> syncSince,
            long desde,
            int tamPagina = TamPagina,
            int maxPaginas = MaxPaginas)
        {
            if (syncSince == null) throw new ArgumentNullException(nameof(syncSince));

            var resultado = new List<ChatMessagePayload>();
            var ids = new HashSet<string>(StringComparer.Ordinal);
            var seqs = new HashSet<long>();
            // A negative starting point is clamped to 0.
            long cursor = Math.Max(0, desde);

            for (int pagina = 0; pagina < maxPaginas; pagina++)
            {
                // Each call asks for up to tamPagina messages after cursor, and the next cursor is
                // the highest Seq seen in the page. Example: starting from 0, a full page whose
                // top Seq is 450 leads to syncSince(450, 200).
                var lote = await syncSince(cursor, tamPagina).ConfigureAwait(false);
                if (lote == null || lote.Count == 0) break;

                long mayorSeq = cursor;
                foreach (var mensaje in lote)
                {
                    if (mensaje == null) continue;
                    if (mensaje.Seq > mayorSeq) mayorSeq = mensaje.Seq;

                    // Messages that have an id are deduplicated by that id, compared ordinally.
                    // Messages without an id are deduplicated by Seq, and a message with neither
                    // an id nor a positive Seq is always kept.
                    bool nuevo = !string.IsNullOrEmpty(mensaje.MensajeId)
                        ? ids.Add(mensaje.MensajeId)
                        : (mensaje.Seq <= 0 || seqs.Add(mensaje.Seq));
                    if (nuevo) resultado.Add(mensaje);
                }

                // Paging stops on a short page, which marks the end. It also stops when the page's
                // highest Seq did not move past cursor, since continuing would request the same
                // page again until maxPaginas runs out.
                if (lote.Count < tamPagina || mayorSeq <= cursor) break;
                cursor = mayorSeq;
            }

            // The result is sorted by Seq; OrderBy is stable, so messages with equal Seq keep
            // their arrival order.
            return resultado.OrderBy(m => m.Seq).ToList();
        }
    }

    /// <summary>Cola acotada de avisos pendientes: al llenarse descarta los más viejos.</summary>
    public sealed class ChatColaAvisos<T> where T : class
    {
        private readonly int _maxPendientes;
        private readonly Func<T, ChatMessagePayload> _payload;
        private readonly LinkedList<T> _pendientes = new LinkedList<T>();

        public ChatColaAvisos(int maxPendientes, Func<T, ChatMessagePayload> payload)
        {
            // A capacity of zero or less becomes 1.
            _maxPendientes = Math.Max(1, maxPendientes);
            _payload = payload ?? throw new ArgumentNullException(nameof(payload));
        }

        public int Count => _pendientes.Count;

        public void Encolar(T item)
        {
            // When the queue is full, the oldest entries are dropped first. With capacity 3
            // holding A, B, C, enqueueing D leaves B, C, D.
            while (_pendientes.Count >= _maxPendientes)
                _pendientes.RemoveFirst();
            _pendientes.AddLast(item);
        }

        /// <summary>Saca el primer pendiente que siga vigente; los que no, se descartan.</summary>
        public T SacarVigente(Func<ChatMessagePayload, bool> vigente)
        {
            // Items that fail vigente are removed for good, not put back, and a null vigente
            // returns the first item. Returns null once the queue is empty.
            while (_pendientes.Count > 0)
            {
                var item = _pendientes.First.Value;
                _pendientes.RemoveFirst();
                if (vigente == null || vigente(_payload(item))) return item;
            }
            return null;
        }

        /// <summary>Retira los pendientes de la sala ya leídos hasta <paramref name="seq"/>.</summary>
        public int RetirarCubiertos(string sala, long seq)
        {
            int retirados = 0;
            var nodo = _pendientes.First;
            while (nodo != null)
            {
                // Next is read before Remove because a removed node no longer links into the list,
                // so walking on from it would end the loop early.
                var siguiente = nodo.Next;
                if (Cubierto(_payload(nodo.Value), sala, seq))
                {
                    _pendientes.Remove(nodo);
                    retirados++;
                }
                nodo = siguiente;
            }
            return retirados;
        }

        public void Limpiar() => _pendientes.Clear();

        public static bool Cubierto(ChatMessagePayload payload, string sala, long seq)
        {
            // This uses the same room mapping as ChatPoliticaAviso.SalaLectura, and both rooms
            // pass through NormalizarSala before an ordinal comparison. Example: a pending item
            // with Seq 40 in the read room is retired by seq 40 but not by seq 39.
            if (payload == null || payload.Seq <= 0) return false;
            var salaLectura = ChatPoliticaAviso.SalaLectura(payload);
            if (salaLectura == null) return false;
            return string.Equals(ChatEstadoLectura.NormalizarSala(salaLectura), ChatEstadoLectura.NormalizarSala(sala), StringComparison.Ordinal)
                && payload.Seq <= seq;
        }
    }
}
