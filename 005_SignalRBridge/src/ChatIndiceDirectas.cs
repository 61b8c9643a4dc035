using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace SignalRBridge
{
    /// <summary>Indice local de historiales directos (cache de perfomance).</summary>
    public sealed class ChatIndiceDirectas
    {
        // --- coordinacion compartida (SPEC 4.6) ---

        private static readonly object RegistroLock = new object();
        private static readonly Dictionary<string, ChatIndiceDirectas> PorAmbito =
            new Dictionary<string, ChatIndiceDirectas>(StringComparer.Ordinal);

        /// <summary>Indice unico del ambito; se crea en la primera llamada con el
        /// almacen que da ChatAlmacenLocal para ese ambito.</summary>
        public static ChatIndiceDirectas DeAmbito(string ambito)
        {
            string clave = ambito ?? string.Empty;
            lock (RegistroLock)
            {
                ChatIndiceDirectas idx;
                if (!PorAmbito.TryGetValue(clave, out idx))
                {
                    idx = new ChatIndiceDirectas(ChatAlmacenLocal.AlmacenIndice(clave));
                    PorAmbito[clave] = idx;
                }
                return idx;
            }
        }

        /// <summary>Indice ya creado del ambito, sin crearlo aqui.
        /// Null si aun nadie lo ha materializado.</summary>
        public static ChatIndiceDirectas Existente(string ambito)
        {
            lock (RegistroLock)
            {
                ChatIndiceDirectas idx;
                return PorAmbito.TryGetValue(ambito ?? string.Empty, out idx) ? idx : null;
            }
        }

        private readonly IChatIndiceAlmacen _almacen;
        private readonly object _sync = new object();
        private readonly Dictionary<string, ChatIndiceConversacion> _conv =
            new Dictionary<string, ChatIndiceConversacion>(StringComparer.OrdinalIgnoreCase);
        private readonly SemaphoreSlim _gate = new SemaphoreSlim(1, 1);

        /// <summary>Tamano de pagina pedido a la fuente; 500 por defecto.</summary>
        public int TamanoPagina { get; set; } = 500;

        public ChatIndiceDirectas(IChatIndiceAlmacen almacen)
        {
            _almacen = almacen ?? new ChatIndiceAlmacenMemoria();
            IEnumerable<ChatIndiceConversacion> cargadas;
            try { cargadas = _almacen.CargarTodas() ?? Enumerable.Empty<ChatIndiceConversacion>(); }
            catch (Exception) { cargadas = Enumerable.Empty<ChatIndiceConversacion>(); }
            foreach (ChatIndiceConversacion c in cargadas)
            {
                if (c == null || string.IsNullOrWhiteSpace(c.ConvId)) continue;
                c.Mensajes = c.Mensajes ?? new List<ChatIndiceMensaje>();
                c.NoRevisables = c.NoRevisables ?? new List<ChatIndicePendiente>();
                // Normalizado no se persiste: se recalcula una vez aqui (SPEC 4.2).
                foreach (ChatIndiceMensaje m in c.Mensajes)
                    m.Normalizado = ChatBusquedaTexto.Normalizar(m.Texto);
                _conv[c.ConvId] = c;
            }
        }

        /// <summary>True solo con la lectura hasta el inicio de TODAS las conversaciones.</summary>
        public bool Completo { get { return _completo; } }
        private volatile bool _completo;
        private int _generacion;

        public bool Indexando { get { return _indexando; } }
        private volatile bool _indexando;

        public long TamanoEnDisco { get { return _almacen.TamanoBytes(); } }

        /// <summary>Totales para la UI (SPEC 4.5): mensajes buscables y no revisables.</summary>
        public int MensajesIndexados
        {
            get { lock (_sync) return _conv.Values.Sum(c => c.Mensajes.Count); }
        }

        public int NoRevisables
        {
            get { lock (_sync) return _conv.Values.Sum(c => c.NoRevisables.Count); }
        }

        /// <summary>Pasada de indexado (SPEC 4.2): por CADA conversacion directa desde su
        /// ultimo_seq guardado hasta el mas alto del servidor. Un registro no legible NO se
        /// salta en silencio: queda pendiente con su sobre cifrado y se reintenta (4.4).
        /// Avanza el ultimo_seq por pagina para que la siguiente sea un resume.</summary>
        public async Task<ChatIndiceProgreso> ActualizarAsync(
            IChatIndiceFuente fuente, IProgress<ChatIndiceProgreso> progreso = null,
            CancellationToken ct = default)
        {
            if (fuente == null) throw new ArgumentNullException(nameof(fuente));
            var p = new ChatIndiceProgreso();
            await _gate.WaitAsync(ct).ConfigureAwait(false);
            _indexando = true;
            int generacion;
            lock (_sync) generacion = _generacion;
            try
            {
                List<ChatIndiceDirecta> directas = await fuente.ListarDirectasAsync()
                    .ConfigureAwait(false) ?? new List<ChatIndiceDirecta>();
                // Una conversacion puede aparecer dos veces (convert in place): se une por
                // conv_id y se conserva una sola vez (SPEC 4.1).
                directas = directas
                    .Where(d => d != null && !string.IsNullOrWhiteSpace(d.ConvId))
                    .GroupBy(d => d.ConvId, StringComparer.OrdinalIgnoreCase)
                    .Select(g => g.First()).ToList();

                var ultimos = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
                foreach (ChatIndiceDirecta d in directas)
                {
                    ct.ThrowIfCancellationRequested();
                    long servidor;
                    try { servidor = await fuente.UltimoSeqAsync(d.ConvId).ConfigureAwait(false); }
                    catch (Exception) { servidor = -1; }   // "leer hasta agotar": no se estima
                    ultimos[d.ConvId] = servidor;
                    ChatIndiceConversacion c = Obtener(d.ConvId, d.Titulo, generacion);
                    if (servidor > c.UltimoSeq)
                        p.Total += (int)Math.Min(int.MaxValue, servidor - c.UltimoSeq);
                }
                p.ConversacionesTotal = directas.Count;
                Reportar(progreso, p);

                foreach (ChatIndiceDirecta d in directas)
                {
                    ct.ThrowIfCancellationRequested();
                    ChatIndiceConversacion c = Obtener(d.ConvId, d.Titulo, generacion);
                    // Reintento de los no revisables antes de pedir paginas nuevas: si tienen
                    // sobre y se pueden descifrar ya, salen de ahi (SPEC 4.4).
                    await ReintentarNoRevisablesAsync(fuente, c).ConfigureAwait(false);

                    long ultimoServidor = ultimos[d.ConvId];
                    long despues = c.UltimoSeq;
                    int paginas = 0;
                    while (ultimoServidor < 0 || despues < ultimoServidor)
                    {
                        ct.ThrowIfCancellationRequested();
                        List<ChatMessagePayload> lote = await fuente
                            .PaginaAsync(d.ConvId, despues, TamanoPagina).ConfigureAwait(false)
                            ?? new List<ChatMessagePayload>();
                        if (lote.Count == 0) break;

                        long maximo = despues;
                        lock (_sync)
                        {
                            foreach (ChatMessagePayload m in lote.Where(x => x != null)
                                                                  .OrderBy(x => x.Seq))
                            {
                                Absorber(c, m);
                                if (m.Seq > maximo) maximo = m.Seq;
                            }
                            if (maximo <= despues) break;       // sin avance: no entrar en bucle
                            // Avanzar por pagina: si paso algo, el resume arranca aqui (4.2).
                            c.UltimoSeq = maximo;
                        }
                        despues = maximo;
                        p.Revisados += lote.Count;
                        Reportar(progreso, p);
                        if (++paginas % 10 == 0) Guardar(c);     // no reescribir por mensaje
                        if (lote.Count < TamanoPagina) break;   // la pagina no estaba llena
                    }

                    await AplicarRetencionAsync(fuente, c).ConfigureAwait(false);
                    Guardar(c);
                    p.Conversaciones++;
                    Reportar(progreso, p);
                }
                lock (_sync) if (generacion == _generacion) _completo = true;
                p.Terminado = true;
                Reportar(progreso, p);
                return p;
            }
            catch (OperationCanceledException)
            {
                p.Cancelado = true;     // se guarda lo indexado (SPEC 4.2)
                GuardarTodo();
                Reportar(progreso, p);
                return p;
            }
            catch (Exception ex)
            {
                // La red puede fallar: se guarda el progreso y el resume retoma.
                p.Error = ex.Message;
                GuardarTodo();
                Reportar(progreso, p);
                return p;
            }
            finally
            {
                _indexando = false;
                _gate.Release();
            }
        }

        /// <summary>Incluye el Total corregido: puede crecer a mitad del indexado.</summary>
        private static void Reportar(IProgress<ChatIndiceProgreso> progreso, ChatIndiceProgreso p)
        {
            if (progreso == null) return;
            progreso.Report(new ChatIndiceProgreso
            {
                Revisados = p.Revisados, Total = Math.Max(p.Total, p.Revisados),
                Conversaciones = p.Conversaciones, ConversacionesTotal = p.ConversacionesTotal,
                Terminado = p.Terminado, Cancelado = p.Cancelado, Error = p.Error
            });
        }

        private ChatIndiceConversacion Obtener(string convId, string titulo, int generacion)
        {
            lock (_sync)
            {
                // Tras Olvidar la pasada en curso no vuelve a crear conversaciones.
                if (generacion != _generacion) throw new OperationCanceledException();
                ChatIndiceConversacion c;
                if (!_conv.TryGetValue(convId, out c))
                    _conv[convId] = c = new ChatIndiceConversacion { ConvId = convId };
                if (!string.IsNullOrWhiteSpace(titulo)) c.Titulo = titulo;
                return c;
            }
        }

        /// <summary>Guarda legible por message_id, o lo pasa a pendiente o lo quita.
        /// Un mensaje borrado o no descifrable no queda buscable.</summary>
        private static void Absorber(ChatIndiceConversacion c, ChatMessagePayload m)
        {
            string id = m.MensajeId;
            ChatIndiceMensaje existente;
            int posMensaje = !string.IsNullOrEmpty(id) && c.PorId.TryGetValue(id, out existente)
                ? c.Mensajes.IndexOf(existente) : -1;
            int posPend = c.NoRevisables.Count == 0 ? -1
                : string.IsNullOrEmpty(id)
                    ? c.NoRevisables.FindIndex(x => string.IsNullOrEmpty(x.MensajeId) && x.Seq == m.Seq)
                    : c.NoRevisables.FindIndex(x => string.Equals(x.MensajeId, id, StringComparison.Ordinal));

            // El estado mas fuerte gana siempre: un mensaje ya no revisable deja de ser
            // buscable y un legible deja de estar pendiente (nunca esta en los dos).
            if (posMensaje >= 0 &&
                (m.Borrado || m.EstadoE2ee == ChatEstadoE2ee.EsperandoClave
                           || m.EstadoE2ee == ChatEstadoE2ee.NoDescifrable))
            {
                c.Mensajes.RemoveAt(posMensaje);
                c.PorId.Remove(id);
                posMensaje = -1;
            }
            if (m.Borrado)
            {
                // Un mensaje borrado en el servidor nunca es buscable (SPEC 4.3).
                if (posPend >= 0) c.NoRevisables.RemoveAt(posPend);
                return;
            }
            if (m.EstadoE2ee == ChatEstadoE2ee.EsperandoClave ||
                m.EstadoE2ee == ChatEstadoE2ee.NoDescifrable)
            {
                var pendiente = new ChatIndicePendiente
                {
                    Seq = m.Seq, MensajeId = id, ClientMsgId = m.ClientMsgId,
                    Usuario = m.Usuario, RemitenteId = m.RemitenteId,
                    FechaUtc = FechaUtc(m), Sobre = m.SobreOriginal,
                    ClaveVersion = m.ClaveVersion,
                    SinClave = m.EstadoE2ee == ChatEstadoE2ee.EsperandoClave
                };
                if (posPend >= 0) c.NoRevisables[posPend] = pendiente;
                else c.NoRevisables.Add(pendiente);
                return;
            }
            // Legible: sale de los pendientes.
            if (posPend >= 0) c.NoRevisables.RemoveAt(posPend);
            string texto = m.Mensaje ?? string.Empty;
            if (texto.Length == 0)
            {
                // Un mensaje vacio no es buscable: se quita si estaba guardado.
                if (posMensaje >= 0) { c.Mensajes.RemoveAt(posMensaje); c.PorId.Remove(id); }
                return;
            }
            var limpio = new ChatIndiceMensaje
            {
                Seq = m.Seq, MensajeId = id, ClientMsgId = m.ClientMsgId,
                Usuario = m.Usuario, RemitenteId = m.RemitenteId,
                FechaUtc = FechaUtc(m), Texto = texto,
                Normalizado = ChatBusquedaTexto.Normalizar(texto)
            };
            if (posMensaje >= 0) c.Mensajes[posMensaje] = limpio;
            else c.Mensajes.Add(limpio);
            if (!string.IsNullOrEmpty(id)) c.PorId[id] = limpio;
        }

        /// <summary>El indice guarda UTC real siempre (SPEC 7): un Local se convierte
        /// a UTC y un Unspecified se toma por UTC, con esa asuncion explicita.</summary>
        private static DateTime FechaUtc(ChatMessagePayload m)
        {
            if (!m.Fecha.HasValue) return DateTime.MinValue;
            DateTime d = m.Fecha.Value;
            return d.Kind == DateTimeKind.Local ? d.ToUniversalTime()
                                                 : DateTime.SpecifyKind(d, DateTimeKind.Utc);
        }

        /// <summary>Reintenta descifrar los pendientes sin clave que guardan su sobre;
        /// los que se descifran pasan al indice.</summary>
        private async Task ReintentarNoRevisablesAsync(IChatIndiceFuente fuente, ChatIndiceConversacion c)
        {
            List<ChatIndicePendiente> conSobre;
            lock (_sync)
                conSobre = c.NoRevisables.Where(x => x.SinClave && !string.IsNullOrEmpty(x.Sobre)).ToList();
            if (conSobre.Count == 0) return;

            var lote = conSobre.Select(x => new ChatMessagePayload
            {
                Sala = c.ConvId, ConvId = c.ConvId, Seq = x.Seq, MensajeId = x.MensajeId,
                ClientMsgId = x.ClientMsgId, Usuario = x.Usuario, RemitenteId = x.RemitenteId,
                Fecha = x.FechaUtc, Mensaje = x.Sobre, Cifrado = true, ClaveVersion = x.ClaveVersion
            }).ToList();
            try { await fuente.DescifrarAsync(lote).ConfigureAwait(false); }
            catch (Exception) { return; }   // sin red ahora: siguen pendientes

            lock (_sync)
                foreach (ChatMessagePayload m in lote.Where(m => m.EstadoE2ee == ChatEstadoE2ee.Descifrado))
                    Absorber(c, m);
        }

        /// <summary>Con dias de retencion de la fuente se quita lo guardado antiguo:
        /// del indice y de los no revisables.</summary>
        private async Task AplicarRetencionAsync(IChatIndiceFuente fuente, ChatIndiceConversacion c)
        {
            int? dias;
            try { dias = await fuente.DiasRetencionAsync(c.ConvId).ConfigureAwait(false); }
            catch (Exception) { return; }
            if (!dias.HasValue || dias.Value <= 0) return;
            DateTime corte = DateTime.UtcNow.AddDays(-dias.Value);
            lock (_sync)
            {
                if (c.Mensajes.RemoveAll(m => m.FechaUtc != DateTime.MinValue && m.FechaUtc < corte) > 0)
                    c.ReiniciarPorId();
                c.NoRevisables.RemoveAll(m => m.FechaUtc != DateTime.MinValue && m.FechaUtc < corte);
            }
        }

        // --- correcciones incrementales de mensajes ya indexados (SPEC 10) ---

        /// <summary>Reemplaza el texto indexado de un mensaje ya guardado.
        /// No abre pasada: el mensaje ya esta en el indice y su seq no cambia.</summary>
        public void AplicarEdicion(string convId, string mensajeId, string texto,
                                   ChatEstadoE2ee estado)
        {
            if (string.IsNullOrWhiteSpace(convId) || string.IsNullOrWhiteSpace(mensajeId)) return;
            ChatIndiceConversacion c;
            lock (_sync)
            {
                if (!_conv.TryGetValue(convId, out c)) return;
                ChatIndiceMensaje conocido = c.Mensajes
                    .FirstOrDefault(x => string.Equals(x.MensajeId, mensajeId, StringComparison.Ordinal));
                ChatIndicePendiente pend = c.NoRevisables
                    .FirstOrDefault(x => string.Equals(x.MensajeId, mensajeId, StringComparison.Ordinal));
                if (conocido == null && pend == null) return;
                // Reconstruye el payload con los datos que el indice ya tiene y delega
                // en Absorber: asi el estado fuerte gana igual que en cualquier absorcion.
                var editado = new ChatMessagePayload
                {
                    MensajeId = mensajeId,
                    Seq = conocido != null ? conocido.Seq : pend.Seq,
                    ClientMsgId = conocido != null ? conocido.ClientMsgId : pend.ClientMsgId,
                    Usuario = conocido != null ? conocido.Usuario : pend.Usuario,
                    RemitenteId = conocido != null ? conocido.RemitenteId : pend.RemitenteId,
                    Fecha = conocido != null ? conocido.FechaUtc : pend.FechaUtc,
                    Mensaje = texto,
                    EstadoE2ee = estado == ChatEstadoE2ee.EsperandoClave ||
                                 estado == ChatEstadoE2ee.NoDescifrable
                                     ? estado : ChatEstadoE2ee.Descifrado
                };
                Absorber(c, editado);
            }
            Guardar(c);
        }

        /// <summary>Quita un mensaje borrado del indice y lo guarda.</summary>
        public void AplicarBorrado(string convId, string mensajeId)
        {
            if (string.IsNullOrWhiteSpace(convId) || string.IsNullOrWhiteSpace(mensajeId)) return;
            ChatIndiceConversacion c;
            lock (_sync)
            {
                if (!_conv.TryGetValue(convId, out c)) return;
                int antes = c.Mensajes.Count + c.NoRevisables.Count;
                Absorber(c, new ChatMessagePayload { MensajeId = mensajeId, Borrado = true });
                if (antes == c.Mensajes.Count + c.NoRevisables.Count) return; // no estaba
            }
            Guardar(c);
        }

        /// <summary>Busca localmente sin red (SPEC 4.5). Los resultados salen del mas
        /// reciente al mas antiguo y marcados con la fuente "local".</summary>
        public ChatBusquedaRespuesta Buscar(ChatBusquedaFiltro f)
        {
            f = f ?? new ChatBusquedaFiltro();
            string filtro = ChatBusquedaTexto.Normalizar((f.Texto ?? string.Empty).Trim());
            string usuario = ChatBusquedaTexto.Normalizar((f.Usuario ?? string.Empty).Trim());
            var r = new ChatBusquedaRespuesta { IndiceCompleto = _completo };
            // Las coincidencias se recogen dentro del lock; los resultados se arman despues.
            var coincidencias = new List<Tuple<ChatIndiceConversacion, ChatIndiceMensaje>>();
            lock (_sync)
            {
                foreach (ChatIndiceConversacion c in _conv.Values)
                {
                    if (f.Conversacion != null &&
                        !(f.ConversacionEsDirecta &&
                          string.Equals(c.ConvId, f.Conversacion, StringComparison.OrdinalIgnoreCase)))
                        continue;
                    foreach (ChatIndiceMensaje m in c.Mensajes)
                    {
                        if (!EnRango(m.FechaUtc, f) || !DeUsuario(m.Usuario, m.RemitenteId, usuario)) continue;
                        r.RevisadosLocal++;
                        if (ChatBusquedaTexto.Contiene(m.Normalizado, filtro))
                            coincidencias.Add(Tuple.Create(c, m));
                    }
                    foreach (ChatIndicePendiente m in c.NoRevisables)
                        if (EnRango(m.FechaUtc, f) && DeUsuario(m.Usuario, m.RemitenteId, usuario))
                            r.NoRevisables++;
                }
            }
            foreach (Tuple<ChatIndiceConversacion, ChatIndiceMensaje> par in
                     coincidencias.OrderByDescending(x => x.Item2.FechaUtc)
                                  .ThenByDescending(x => x.Item2.Seq).Take(Math.Max(1, f.Limite)))
            {
                int inicio, largo;
                string frag = ChatBusquedaTexto.Fragmento(par.Item2.Texto, f.Texto, 60,
                                                          out inicio, out largo);
                r.Resultados.Add(new ChatBusquedaResultado
                {
                    Sala = par.Item1.ConvId, ConvId = par.Item1.ConvId,
                    Conversacion = par.Item1.Titulo ?? par.Item1.ConvId,
                    EsDirecta = true, Usuario = par.Item2.Usuario, FechaUtc = par.Item2.FechaUtc,
                    Seq = par.Item2.Seq, MensajeId = par.Item2.MensajeId,
                    ClientMsgId = par.Item2.ClientMsgId, Texto = par.Item2.Texto,
                    Fragmento = frag, ResaltadoInicio = inicio, ResaltadoLargo = largo,
                    Fuente = "local"
                });
            }
            return r;
        }

        /// <summary>Filtros de fecha y usuario (SPEC 4.5); sin ellos no filtran.
        /// El desde es inclusivo y el hasta exclusivo, ambos comparados en UTC.</summary>
        private static bool EnRango(DateTime fechaUtc, ChatBusquedaFiltro f)
        {
            if (f.DesdeUtc.HasValue && fechaUtc < f.DesdeUtc.Value.ToUniversalTime()) return false;
            if (f.HastaUtc.HasValue && fechaUtc >= f.HastaUtc.Value.ToUniversalTime()) return false;
            return true;
        }

        private static bool DeUsuario(string usuario, string remitenteId, string filtroNormalizado)
        {
            if (string.IsNullOrEmpty(filtroNormalizado)) return true;
            if (ChatBusquedaTexto.Normalizar(usuario).Contains(filtroNormalizado)) return true;
            string user = remitenteId;
            if (!string.IsNullOrEmpty(user))
            {
                int dos = user.LastIndexOf(':');
                if (dos >= 0) user = user.Substring(dos + 1);
            }
            return ChatBusquedaTexto.Normalizar(user).Contains(filtroNormalizado);
        }

        // --- persistencia ---

        /// <summary>Vuelca la copia y la guarda. Nunca tumba el chat por errores de disco
        /// (SPEC 4.3 y 15).</summary>
        private void Guardar(ChatIndiceConversacion c)
        {
            if (c == null) return;
            ChatIndiceConversacion copia;
            lock (_sync)
            {
                ChatIndiceConversacion actual;
                if (!_conv.TryGetValue(c.ConvId, out actual) || !ReferenceEquals(actual, c)) return;
                c.ActualizadoUtc = DateTime.UtcNow;
                copia = new ChatIndiceConversacion
                {
                    Formato = c.Formato, ConvId = c.ConvId, Titulo = c.Titulo,
                    UltimoSeq = c.UltimoSeq, ActualizadoUtc = c.ActualizadoUtc,
                    Mensajes = c.Mensajes.ToList(), NoRevisables = c.NoRevisables.ToList()
                };
                try { _almacen.Guardar(copia); } catch (Exception) { }
            }
        }

        private void GuardarTodo()
        {
            List<ChatIndiceConversacion> todas;
            lock (_sync) todas = _conv.Values.ToList();
            foreach (ChatIndiceConversacion c in todas) Guardar(c);
        }

        /// <summary>Borra el indice y sus cursores (SPEC 8.2).
        /// El siguiente ciclo parte de cero.</summary>
        public void Olvidar()
        {
            lock (_sync)
            {
                _conv.Clear(); _completo = false; _generacion++;
                try { _almacen.BorrarTodo(); } catch (Exception) { }
            }
        }
    }
}
