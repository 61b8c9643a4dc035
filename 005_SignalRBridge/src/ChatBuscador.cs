/*
 * Searches chat messages in a local index and on the server, and merges the hits into one answer.
 * BuscarAsync asks the local index first, when one exists and the filter names no conversation or
 * a direct one. It then lists the rooms to query: the filtered conversation alone, or the server's
 * searchable rooms after filtering. Each room is searched in turn, and a failure adds text to
 * Errores instead of ending the search. Server hits become results with a fragment and a UTC date,
 * then join the local hits, are sorted newest first and are cut to the limit.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SignalRBridge
{
    /// <summary>
    /// Motor del buscador global de mensajes. Busca en el indice local (directas) y,
    /// ademas, en el servidor sala por sala, y fusiona los resultados.
    /// </summary>
    public sealed class ChatBuscador
    {
        private readonly IChatBusquedaServidor _servidor;
        private readonly ChatIndiceDirectas _indice;

        public ChatBuscador(IChatBusquedaServidor servidor, ChatIndiceDirectas indice)
        {
            // The server is required because any search without a selected direct conversation
            // lists or queries rooms through it.
            _servidor = servidor ?? throw new System.ArgumentNullException("servidor");
            // The index may be null; then direct rooms are also sent to the server, as the checks
            // below on _indice show.
            _indice = indice;
        }

        public async Task<ChatBusquedaRespuesta> BuscarAsync(ChatBusquedaFiltro f, CancellationToken ct = default(CancellationToken))
        {
            f = f ?? new ChatBusquedaFiltro();
            // This condition mirrors the one below, so a selected direct conversation goes to the
            // server only when there is no index and is never searched twice.
            ChatBusquedaRespuesta respuesta = (_indice != null && (f.Conversacion == null || f.ConversacionEsDirecta))
                ? _indice.Buscar(f)
                : new ChatBusquedaRespuesta();

            // Salas en las que consultar al servidor.
            List<ChatRoomInfo> salas = new List<ChatRoomInfo>();
            if (f.Conversacion != null)
            {
                // La directa seleccionada ya se busco en el indice local: no se repite al servidor.
                if (!f.ConversacionEsDirecta || _indice == null)
                {
                    // The selected id also serves as the display name, and Tipo comes from
                    // ConversacionEsDirecta, which later sets EsDirecta on each result.
                    salas.Add(new ChatRoomInfo { RoomId = f.Conversacion, DisplayName = f.Conversacion, Tipo = f.ConversacionEsDirecta ? "Direct" : "Public" });
                }
            }
            else
            {
                List<ChatRoomInfo> listadas;
                // A null list counts as empty; if the listing throws, the search goes on with only
                // the local hits.
                try { listadas = await _servidor.SalasBuscablesAsync().ConfigureAwait(false) ?? new List<ChatRoomInfo>(); }
                catch (System.Exception ex)
                {
                    listadas = new List<ChatRoomInfo>();
                    respuesta.Errores.Add("No se pudo listar las salas: " + ex.Message);
                }
                foreach (var s in listadas)
                {
                    if (s == null) { continue; }
                    if (s.Archivada) { continue; }
                    if (string.IsNullOrWhiteSpace(s.RoomId)) { continue; }
                    // This room is never searched when listing all rooms, though it can still be
                    // searched by selecting it explicitly.
                    if (string.Equals(s.RoomId, "operaciones-corporativas", System.StringComparison.OrdinalIgnoreCase)) { continue; }
                    // Las directas ya se buscaron en el indice local.
                    if (string.Equals(s.Tipo, "Direct", System.StringComparison.OrdinalIgnoreCase) && _indice != null) { continue; }
                    salas.Add(s);
                }
            }

            List<ChatBusquedaResultado> delServidor = new List<ChatBusquedaResultado>();
            foreach (var s in salas)
            {
                // Cancellation is checked only between rooms, because the server call does not
                // receive ct.
                ct.ThrowIfCancellationRequested();
                ChatSearchResultado r;
                try { r = await _servidor.BuscarEnServidorAsync(s.RoomId, f).ConfigureAwait(false); }
                catch (System.Exception ex)
                {
                    // DetalleHub may return null, and then the raw exception message is used.
                    respuesta.Errores.Add((s.DisplayName ?? s.RoomId) + ": " + (ChatSalidaClasificador.DetalleHub(ex.Message) ?? ex.Message));
                    continue;
                }
                if (r == null) { continue; }
                // Encrypted omissions from every room are added together into one total.
                respuesta.OmitidosServidor += r.OmitidosCifrados;
                bool esDirecta = string.Equals(s.Tipo, "Direct", System.StringComparison.OrdinalIgnoreCase);
                foreach (var m in r.Resultados ?? new List<ChatMessagePayload>())
                {
                    if (m == null) { continue; }
                    if (m.Borrado) { continue; }
                    int comienzo, largo;
                    string fragmento = ChatBusquedaTexto.Fragmento(m.Mensaje, f.Texto, 60, out comienzo, out largo);
                    // Local times are converted to UTC, and other kinds are only relabelled as
                    // UTC. A missing date becomes MinValue, so those hits sort last.
                    var fecha = m.Fecha.HasValue
                        ? (m.Fecha.Value.Kind == System.DateTimeKind.Local ? m.Fecha.Value.ToUniversalTime() : System.DateTime.SpecifyKind(m.Fecha.Value, System.DateTimeKind.Utc))
                        : System.DateTime.MinValue;
                    delServidor.Add(new ChatBusquedaResultado
                    {
                        Sala = s.RoomId,
                        ConvId = m.ConvId,
                        Conversacion = s.DisplayName ?? s.RoomId,
                        EsDirecta = esDirecta,
                        Usuario = m.Usuario,
                        FechaUtc = fecha,
                        Seq = m.Seq,
                        MensajeId = m.MensajeId,
                        ClientMsgId = m.ClientMsgId,
                        Texto = m.Mensaje,
                        Fragmento = fragmento,
                        ResaltadoInicio = comienzo,
                        ResaltadoLargo = largo,
                        Fuente = "servidor"
                    });
                }
            }

            // Ties on date fall back to Seq descending. A Limite of 0 or less still keeps one
            // result, because of Math.Max(1, …).
            respuesta.Resultados = respuesta.Resultados
                .Concat(delServidor)
                .OrderByDescending(x => x.FechaUtc)
                .ThenByDescending(x => x.Seq)
                .Take(System.Math.Max(1, f.Limite))
                .ToList();
            return respuesta;
        }
    }
}
