using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SignalRBridge
{
    /// <summary>
    /// Cola de mensajes salientes que sobrevive a la falta de conexión y al reinicio.
    ///
    /// El mensaje se guarda en disco antes del primer intento y solo se elimina cuando el
    /// servidor lo confirma o cuando se descarta. Los rechazos definitivos no se reintentan.
    ///
    /// El temporizador se puede desactivar y el reloj se puede sustituir.
    /// </summary>
    public sealed class ChatSalidaCola
    {
        /// <summary>
        /// Antigüedad máxima que se sigue reintentando, por defecto.
        /// </summary>
        public static readonly TimeSpan TopeAntiguedadPorDefecto = TimeSpan.FromDays(7);

        /// <summary>Esperas entre intentos, en orden. Se repite la última.</summary>
        private static readonly TimeSpan[] Espera = new[]
        {
            TimeSpan.FromSeconds(2),
            TimeSpan.FromSeconds(5),
            TimeSpan.FromSeconds(15),
            TimeSpan.FromSeconds(30),
            TimeSpan.FromSeconds(60)
        };

        private readonly object _sync = new object();
        private readonly List<ChatSalidaEntrada> _entradas = new List<ChatSalidaEntrada>();
        private readonly List<IChatSalidaTransporte> _transportes = new List<IChatSalidaTransporte>();
        private readonly SemaphoreSlim _gate = new SemaphoreSlim(1, 1);
        private readonly Dictionary<string, List<TaskCompletionSource<ChatSalidaEntrada>>> _esperas
            = new Dictionary<string, List<TaskCompletionSource<ChatSalidaEntrada>>>(StringComparer.Ordinal);
        private readonly IChatSalidaAlmacen _almacen;
        private readonly Func<DateTime> _reloj;
        private readonly bool _temporizador;
        private Timer _timer;
        private long _orden;
        private int _pedido;
        private int _forzar;

        private static readonly object RegistroLock = new object();
        private static readonly Dictionary<string, ChatSalidaCola> PorAmbito
            = new Dictionary<string, ChatSalidaCola>(StringComparer.Ordinal);

        /// <summary>
        /// La cola que comparten las ventanas de una misma sesión. Hay una por ámbito en
        /// cada proceso.
        /// </summary>
        public static ChatSalidaCola DeAmbito(string ambito)
        {
            var clave = ambito ?? string.Empty;
            lock (RegistroLock)
            {
                ChatSalidaCola cola;
                if (!PorAmbito.TryGetValue(clave, out cola))
                {
                    cola = new ChatSalidaCola(ChatAlmacenLocal.AlmacenSalida(clave));
                    PorAmbito[clave] = cola;
                }
                return cola;
            }
        }

        /// <summary>Antigüedad máxima que se sigue reintentando.</summary>
        public TimeSpan TopeAntiguedad { get; set; }

        public ChatSalidaCola(IChatSalidaAlmacen almacen, Func<DateTime> reloj = null, bool temporizador = true)
        {
            _almacen = almacen ?? new ChatSalidaAlmacenMemoria();
            _reloj = reloj ?? (() => DateTime.UtcNow);
            _temporizador = temporizador;
            TopeAntiguedad = TopeAntiguedadPorDefecto;

            // Lo que quedó pendiente en el almacén de una sesión anterior.
            IEnumerable<ChatSalidaEntrada> guardadas;
            try
            {
                guardadas = _almacen.CargarTodas() ?? Enumerable.Empty<ChatSalidaEntrada>();
            }
            catch (Exception)
            {
                guardadas = Enumerable.Empty<ChatSalidaEntrada>();
            }
            foreach (var e in guardadas)
            {
                if (e == null || string.IsNullOrEmpty(e.ClientMsgId)) continue;
                if (!e.Activa && e.Estado != ChatSalidaEstado.Fallida)
                {
                    // Ya resuelta o descartada: no queda nada que reintentar.
                    try { _almacen.Quitar(e.ClientMsgId); } catch (Exception) { }
                    continue;
                }
                if (e.Estado == ChatSalidaEstado.Enviando) e.Estado = ChatSalidaEstado.Pendiente;
                // Una fecha que viene del disco está en el reloj de otra sesión: se reprograma
                // en la próxima pasada.
                e.ProximoIntentoUtc = null;
                _entradas.Add(e);
                if (e.Orden > _orden) _orden = e.Orden;
            }
        }

        /// <summary>Avisa de los cambios de estado para que lo muestre la interfaz.</summary>
        public event Action<ChatSalidaEntrada> EntradaCambiada;

        /// <summary>Las entradas de la cola, en el orden en que se encolaron.</summary>
        public IReadOnlyList<ChatSalidaEntrada> Entradas()
        {
            lock (_sync) return _entradas.OrderBy(e => e.Orden).ToList();
        }

        public ChatSalidaEntrada Buscar(string clientMsgId)
        {
            if (string.IsNullOrEmpty(clientMsgId)) return null;
            lock (_sync) return _entradas.FirstOrDefault(e => string.Equals(e.ClientMsgId, clientMsgId, StringComparison.Ordinal));
        }

        /// <summary>Mensajes que todavía no llegaron al servidor.</summary>
        public int ContarActivas()
        {
            lock (_sync) return _entradas.Count(e => e.Activa);
        }

        /// <summary>Los que quedaron como fallidos.</summary>
        public int ContarFallidas()
        {
            lock (_sync) return _entradas.Count(e => e.Estado == ChatSalidaEstado.Fallida);
        }

        /// <summary>
        /// Agrega una conexión por la que enviar. Adjuntar no quita las demás.
        /// </summary>
        public void Adjuntar(IChatSalidaTransporte transporte)
        {
            if (transporte == null) return;
            lock (_sync)
            {
                _transportes.Remove(transporte);
                _transportes.Insert(0, transporte);    // la última que se adjuntó tiene prioridad
            }
        }

        /// <summary>Deja de usar una conexión que se cierra.</summary>
        public void Soltar(IChatSalidaTransporte transporte)
        {
            if (transporte == null) return;
            lock (_sync) _transportes.Remove(transporte);
        }

        private IChatSalidaTransporte TransporteConectado()
        {
            lock (_sync)
            {
                foreach (var t in _transportes)
                {
                    bool conectado;
                    try { conectado = t.Conectado; }
                    catch (Exception) { conectado = false; }
                    if (conectado) return t;
                }
                return null;
            }
        }

        /// <summary>Encola sin esperar a la red.</summary>
        public ChatSalidaEntrada Encolar(ChatSalidaEntrada entrada)
        {
            if (entrada == null) throw new ArgumentNullException("entrada");
            if (string.IsNullOrEmpty(entrada.ClientMsgId))
                entrada.ClientMsgId = Guid.NewGuid().ToString("N");
            if (!ChatAlmacenLocal.EsNombreSeguro(entrada.ClientMsgId))
                throw new ArgumentException("clientMsgId invalido.", "entrada");
            entrada.CreadoUtc = entrada.CreadoUtc == default(DateTime) ? _reloj() : entrada.CreadoUtc;
            entrada.Estado = ChatSalidaEstado.Enviando;
            entrada.Intentos = 0;

            lock (_sync)
            {
                entrada.Orden = ++_orden;
                _entradas.Add(entrada);
            }
            // Se guarda en disco antes de cualquier intento de envío.
            Persistir(entrada);
            Notificar(entrada);
            return entrada;
        }

        /// <summary>Encola y deja avanzar la cola en este momento.</summary>
        public async Task<ChatSalidaEntrada> EnviarAsync(ChatSalidaEntrada entrada)
        {
            Encolar(entrada);
            await ProcesarAsync(forzar: true).ConfigureAwait(false);
            return Buscar(entrada.ClientMsgId) ?? entrada;
        }

        /// <summary>
        /// Espera a que el mensaje deje de estar enviándose o a que se acabe el tiempo, y
        /// devuelve la entrada en su estado de ese momento. La cola sigue trabajando.
        ///
        /// Ya guardado en el servidor → Persistido es true.
        /// No hay conexión → Pendiente. Nunca devuelve "guardado" que no lo esté.
        /// </summary>
        public Task<ChatSalidaEntrada> EsperarResultadoAsync(string clientMsgId, TimeSpan tiempo)
        {
            var tcs = new TaskCompletionSource<ChatSalidaEntrada>(TaskCreationOptions.RunContinuationsAsynchronously);
            lock (_sync)
            {
                var actual = _entradas.FirstOrDefault(e => string.Equals(e.ClientMsgId, clientMsgId, StringComparison.Ordinal));
                if (actual == null || actual.Estado != ChatSalidaEstado.Enviando)
                {
                    tcs.TrySetResult(actual);
                    return tcs.Task;
                }
                List<TaskCompletionSource<ChatSalidaEntrada>> lista;
                if (!_esperas.TryGetValue(clientMsgId, out lista))
                {
                    lista = new List<TaskCompletionSource<ChatSalidaEntrada>>();
                    _esperas[clientMsgId] = lista;
                }
                lista.Add(tcs);
            }
            Task.Delay(tiempo).ContinueWith(_ => tcs.TrySetResult(BuscarEsperado(clientMsgId, tcs)), TaskScheduler.Default);
            return tcs.Task;
        }

        /// <summary>La entrada que la espera sigue aguardando, aunque haya pasado a un reemplazo.</summary>
        private ChatSalidaEntrada BuscarEsperado(string clientMsgId, TaskCompletionSource<ChatSalidaEntrada> tcs)
        {
            lock (_sync)
            {
                foreach (var par in _esperas)
                    if (par.Value.Contains(tcs)) return Buscar(par.Key);
            }
            return Buscar(clientMsgId);
        }

        /// <summary>
        /// Avanza la cola. Solo hay una pasada a la vez; si llega otro pedido durante la
        /// pasada, se vuelve a pasar.
        /// </summary>
        public async Task ProcesarAsync(bool forzar = false)
        {
            if (forzar) Interlocked.Exchange(ref _forzar, 1);
            Interlocked.Exchange(ref _pedido, 1);

            while (true)
            {
                if (!await _gate.WaitAsync(0).ConfigureAwait(false)) return;   // ya está trabajando
                try
                {
                    // Solo se consume un pedido cuando ya se va a hacer caso: si otro llega
                    // durante la pasada, se vuelve a mirar al terminar.
                    while (Interlocked.Exchange(ref _pedido, 0) == 1)
                        await UnaVueltaAsync(Interlocked.Exchange(ref _forzar, 0) == 1).ConfigureAwait(false);
                }
                finally { _gate.Release(); }
                // Un pedido puede haber llegado justo al salir: se revisa antes de quedarse quieto.
                if (Volatile.Read(ref _pedido) == 0) break;
            }
            Programar();
        }

        private async Task UnaVueltaAsync(bool forzar)
        {
            List<IGrouping<string, ChatSalidaEntrada>> porConversacion;
            lock (_sync)
            {
                // Por conversación y en orden: un mensaje no se adelanta al anterior.
                porConversacion = _entradas.Where(e => e.Activa)
                    .OrderBy(e => e.Orden).GroupBy(e => e.ClaveConversacion).ToList();
            }
            foreach (var grupo in porConversacion)
            foreach (var e in grupo.ToList())
            {
                if (!e.Activa) continue;
                var ahora = _reloj();
                var inicio = (e.ReintentoManualUtc.HasValue && e.ReintentoManualUtc.Value > e.CreadoUtc)
                    ? e.ReintentoManualUtc.Value : e.CreadoUtc;
                if (ahora - inicio > TopeAntiguedad)
                {
                    // Demasiado tiempo sin poder enviar: se deja de intentar.
                    Fallar(e, "No se pudo enviar en " + ((int)TopeAntiguedad.TotalDays) + " días; se dejó de reintentar.");
                    continue;
                }

                var transporte = TransporteConectado();
                if (transporte == null)
                {
                    // Sin conexión se puede marcar todo lo que tenga algo en curso: no se envió nada.
                    foreach (var otra in grupo.Where(x => x.Estado == ChatSalidaEstado.Enviando))
                        Reprogramar(otra, "Sin conexión con el servidor.", contarIntento: false);
                    break;
                }
                var aunNo = !forzar && e.ProximoIntentoUtc.HasValue && e.ProximoIntentoUtc.Value > ahora;

                // Uno por conversación: si todavía no le toca o hay que reintentarlo, los que
                // siguen quedan en espera.
                if (aunNo || await IntentarAsync(e, transporte).ConfigureAwait(false) == ChatSalidaDecision.Reintentar)
                {
                    foreach (var otra in grupo.Where(x => !ReferenceEquals(x, e) && x.Estado == ChatSalidaEstado.Enviando))
                        Reprogramar(otra, "En espera del mensaje anterior.", contarIntento: false);
                    break;
                }
            }
        }

        private async Task<ChatSalidaDecision> IntentarAsync(ChatSalidaEntrada e, IChatSalidaTransporte t)
        {
            e.Intentos++;
            e.UltimoIntentoUtc = _reloj();
            if (e.Estado != ChatSalidaEstado.Enviando) { e.Estado = ChatSalidaEstado.Enviando; Notificar(e); }

            try
            {
                // Un mensaje directo que todavía no tiene sobre se cifra antes del envío.
                if (e.EsDirectaLogica && e.Sobre == null && !string.IsNullOrEmpty(e.Texto))
                {
                    var preparado = await t.PrepararSobreAsync(e, e.RotacionPendiente).ConfigureAwait(false);
                    if (preparado != null)
                    {
                        e.ConvId = preparado.ConvId;
                        e.Sobre = preparado.Sobre;
                        e.ClaveVersion = preparado.Version;
                        e.TextoLocal = e.Texto;
                        e.Texto = null;
                        e.RotacionPendiente = false;
                        Persistir(e);
                    }
                }

                var ack = await t.EnviarAsync(e).ConfigureAwait(false);
                Entregar(e, ack, yaGuardado: false);
                return ChatSalidaDecision.YaGuardado;
            }
            catch (Exception ex)
            {
                var clasificado = ChatSalidaClasificador.Clasificar(ex);
                switch (clasificado.Key)
                {
                    case ChatSalidaDecision.YaGuardado:
                        // El servidor ya lo tenía: se busca lo que guardó para completar la
                        // entrada, sin volver a mandarlo.
                        ChatMessagePayload guardado = null;
                        try { guardado = await t.SincronizarAsync(e).ConfigureAwait(false); }
                        catch (Exception) { }
                        e.Payload = guardado;
                        Entregar(e, guardado == null ? null : new ChatAck
                        {
                            Seq = guardado.Seq, MensajeId = guardado.MensajeId, ClientMsgId = e.ClientMsgId,
                            ConvId = guardado.ConvId, YaExistia = true, Persistido = true
                        }, yaGuardado: true);
                        return ChatSalidaDecision.YaGuardado;

                    case ChatSalidaDecision.VersionObsoleta:
                        if (e.Sobre == null) break;   // era en claro: volver a cifrar no sirve
                        return await ReemplazarAsync(e, t, clasificado.Value).ConfigureAwait(false);

                    case ChatSalidaDecision.Definitivo:
                        Fallar(e, clasificado.Value);
                        return ChatSalidaDecision.Definitivo;
                }

                // Todo lo demás se reintenta más tarde.
                Reprogramar(e, clasificado.Value, contarIntento: true);
                return ChatSalidaDecision.Reintentar;
            }
        }

        /// <summary>
        /// Cambió la clave de la conversación mientras el mensaje se reintentaba: se vuelve a
        /// cifrar el texto una sola vez, como un mensaje nuevo. Si vuelve a pasar, el mensaje
        /// queda fallido.
        /// </summary>
        private async Task<ChatSalidaDecision> ReemplazarAsync(ChatSalidaEntrada e, IChatSalidaTransporte t, string motivo)
        {
            if (e.RotacionHecha)
            {
                // Segunda vez seguida: queda fallido y el sobre se marca como obsoleto.
                e.SobreObsoleto = true;
                Fallar(e, "La clave de la conversación cambió otra vez (" + motivo + "). Use \"Reintentar ahora\".");
                return ChatSalidaDecision.Definitivo;
            }

            // El texto local o, si no lo hay, el que se pueda abrir del sobre propio. Sin eso
            // no hay nada que volver a cifrar y queda fallido.
            var texto = e.TextoLocal;
            if (texto == null)
            {
                try { texto = await t.AbrirSobrePropioAsync(e).ConfigureAwait(false); }
                catch (Exception) { texto = null; }
            }
            if (texto == null)
            {
                Fallar(e, "La clave de la conversación cambió y este equipo no puede volver a cifrar el mensaje.");
                return ChatSalidaDecision.Definitivo;
            }

            // El reemplazo es un mensaje nuevo con su propio clientMsgId.
            var nueva = e.Copia();
            nueva.ClientMsgId = Guid.NewGuid().ToString("N");
            nueva.Sobre = null;
            nueva.ClaveVersion = null;
            nueva.Texto = texto;
            nueva.TextoLocal = null;
            nueva.Intentos = 0;
            nueva.RotacionHecha = true;
            nueva.RotacionPendiente = true;
            nueva.SobreObsoleto = false;
            nueva.ReemplazaA = e.ClientMsgId;
            nueva.ReemplazadaPor = null;
            nueva.Estado = ChatSalidaEstado.Enviando;
            nueva.Motivo = null;
            nueva.ProximoIntentoUtc = null;

            e.Estado = ChatSalidaEstado.Reemplazada;
            e.ReemplazadaPor = nueva.ClientMsgId;
            e.Motivo = motivo;
            lock (_sync)
            {
                var pos = _entradas.IndexOf(e);
                if (pos >= 0) _entradas[pos] = nueva; else _entradas.Add(nueva);
            }
            Persistir(nueva);
            Quitar(e.ClientMsgId);
            Notificar(e);
            Notificar(nueva);
            return await IntentarAsync(nueva, t).ConfigureAwait(false);
        }

        private void Entregar(ChatSalidaEntrada e, ChatAck ack, bool yaGuardado)
        {
            e.Estado = ChatSalidaEstado.Guardado;
            e.Motivo = null;
            e.ProximoIntentoUtc = null;
            e.YaExistia = yaGuardado || (ack != null && ack.YaExistia);
            if (ack != null)
            {
                e.Seq = ack.Seq;
                e.MensajeId = ack.MensajeId;
                e.Persistido = ack.Persistido;
                if (!string.IsNullOrWhiteSpace(ack.ConvId) && e.ConvId == null) e.ConvId = ack.ConvId;
            }
            else
            {
                // Sin aviso del servidor se da por guardado.
                e.Persistido = true;
            }
            lock (_sync) _entradas.Remove(e);
            Quitar(e.ClientMsgId);
            Notificar(e);
        }

        private void Reprogramar(ChatSalidaEntrada e, string motivo, bool contarIntento)
        {
            e.Estado = ChatSalidaEstado.Pendiente;
            e.Motivo = motivo;
            var n = Math.Max(1, e.Intentos);
            // Sin contar intento queda sin fecha hasta la próxima pasada.
            e.ProximoIntentoUtc = contarIntento ? _reloj() + Espera[Math.Min(n, Espera.Length) - 1] : null;
            Persistir(e);
            Notificar(e);
        }

        private void Fallar(ChatSalidaEntrada e, string motivo)
        {
            e.Estado = ChatSalidaEstado.Fallida;
            e.Motivo = string.IsNullOrWhiteSpace(motivo) ? "Rechazado por el servidor." : motivo;
            e.ProximoIntentoUtc = null;
            Persistir(e);
            Notificar(e);
        }

        /// <summary>Botón «Reintentar ahora». Devuelve false si no había nada que reintentar.</summary>
        public bool ReintentarAhora(string clientMsgId)
        {
            var e = Buscar(clientMsgId);
            if (e == null || (!e.Activa && e.Estado != ChatSalidaEstado.Fallida)) return false;
            if (e.Estado == ChatSalidaEstado.Fallida)
            {
                e.Estado = ChatSalidaEstado.Pendiente;
                e.Intentos = 0;
                e.ReintentoManualUtc = _reloj();
                // Con un sobre de una clave anterior se permite volver a cifrarlo.
                if (e.SobreObsoleto)
                {
                    e.SobreObsoleto = false;
                    e.RotacionHecha = false;
                }
            }
            e.ProximoIntentoUtc = null;
            e.Motivo = null;
            Persistir(e);
            Notificar(e);
            ProcesarAsync(forzar: true);
            return true;
        }

        /// <summary>Descartar uno que falló del todo.</summary>
        public bool Descartar(string clientMsgId)
        {
            var e = Buscar(clientMsgId);
            if (e == null || e.Estado != ChatSalidaEstado.Fallida) return false;
            e.Estado = ChatSalidaEstado.Descartada;
            lock (_sync) _entradas.Remove(e);
            Quitar(e.ClientMsgId);
            Notificar(e);
            return true;
        }

        /// <summary>
        /// Recupera el texto de las entradas que solo tienen el sobre, si se puede abrir.
        /// </summary>
        public async Task RecuperarTextosAsync()
        {
            var t = TransporteConectado();
            if (t == null) return;
            List<ChatSalidaEntrada> sinTexto;
            lock (_sync) sinTexto = _entradas.Where(e => e.Sobre != null && e.TextoLocal == null).ToList();
            foreach (var e in sinTexto)
            {
                string texto = null;
                try { texto = await t.AbrirSobrePropioAsync(e).ConfigureAwait(false); } catch (Exception) { }
                if (texto == null) continue;
                e.TextoLocal = texto;
                Notificar(e);
                texto = null;
            }
        }

        private void Programar()
        {
            if (!_temporizador) return;
            IReadOnlyList<ChatSalidaEntrada> activas;
            lock (_sync) activas = _entradas.Where(e => e.Activa && e.ProximoIntentoUtc.HasValue).ToList();
            if (activas.Count == 0 || TransporteConectado() == null) return;
            var proximo = activas.Min(e => e.ProximoIntentoUtc.Value);
            var espera = proximo - _reloj();
            if (espera < TimeSpan.Zero) espera = TimeSpan.Zero;
            lock (_sync)
            {
                if (_timer == null) _timer = new Timer(_ => _ = ProcesarAsync(), null, Timeout.Infinite, Timeout.Infinite);
                _timer.Change(espera, Timeout.InfiniteTimeSpan);
            }
        }

        private void Persistir(ChatSalidaEntrada e)
        {
            try { _almacen.Guardar(e); } catch (Exception) { }
        }

        private void Quitar(string clientMsgId)
        {
            try { _almacen.Quitar(clientMsgId); } catch (Exception) { }
        }

        private void Notificar(ChatSalidaEntrada e)
        {
            if (e.Estado != ChatSalidaEstado.Enviando)
            {
                // Suelta las esperas de este mensaje; si fue reemplazado, pasan a esperar al
                // reemplazo.
                List<TaskCompletionSource<ChatSalidaEntrada>> espera = null;
                lock (_sync)
                {
                    if (_esperas.TryGetValue(e.ClientMsgId, out espera)) _esperas.Remove(e.ClientMsgId);
                    if (espera != null && e.Estado == ChatSalidaEstado.Reemplazada && !string.IsNullOrEmpty(e.ReemplazadaPor))
                    {
                        // No se suelta todavía: seguirá esperando por el reemplazo.
                        List<TaskCompletionSource<ChatSalidaEntrada>> resto;
                        if (!_esperas.TryGetValue(e.ReemplazadaPor, out resto))
                        {
                            resto = new List<TaskCompletionSource<ChatSalidaEntrada>>();
                            _esperas[e.ReemplazadaPor] = resto;
                        }
                        resto.AddRange(espera);
                        espera = null;
                    }
                }
                if (espera != null)
                    foreach (var tcs in espera) tcs.TrySetResult(e);
            }
            var notificar = EntradaCambiada;
            if (notificar == null) return;
            try { notificar(e); } catch (Exception) { }
        }
    }

    /// <summary>
    /// Almacén en memoria: guarda cada entrada como JSON, sin protegerla.
    /// </summary>
    public sealed class ChatSalidaAlmacenMemoria : IChatSalidaAlmacen
    {
        private readonly Dictionary<string, string> _json
            = new Dictionary<string, string>(StringComparer.Ordinal);

        public IEnumerable<ChatSalidaEntrada> CargarTodas()
        {
            lock (_json) return _json.Values.Select(j => System.Text.Json.JsonSerializer.Deserialize<ChatSalidaEntrada>(j)).ToList();
        }
        public void Guardar(ChatSalidaEntrada entrada)
        {
            lock (_json) _json[entrada.ClientMsgId] = System.Text.Json.JsonSerializer.Serialize(entrada);
        }
        public void Quitar(string clientMsgId)
        {
            lock (_json) _json.Remove(clientMsgId ?? string.Empty);
        }
        public int Cantidad { get { lock (_json) return _json.Count; } }
    }

    /// <summary>
    /// Almacén en disco: un archivo protegido por mensaje.
    /// </summary>
    public sealed class ChatSalidaAlmacenArchivos : IChatSalidaAlmacen
    {
        private readonly string _directorio;
        private readonly IChatProtectorLocal _protector;
        private readonly object _sync = new object();

        public ChatSalidaAlmacenArchivos(string directorio, IChatProtectorLocal protector)
        {
            if (string.IsNullOrWhiteSpace(directorio)) throw new ArgumentException("Directorio vacio.", "directorio");
            _directorio = directorio;
            _protector = protector ?? throw new ArgumentNullException("protector");
        }
        public string Directorio { get { return _directorio; } }

        /// <summary>Cuántos archivos ilegibles se saltó en la última carga.</summary>
        public int Ilegibles { get; private set; }

        private string Ruta(string clientMsgId)
        {
            if (!ChatAlmacenLocal.EsNombreSeguro(clientMsgId)) throw new ArgumentException("clientMsgId invalido.");
            return System.IO.Path.Combine(_directorio, clientMsgId + ".bin");
        }

        public IEnumerable<ChatSalidaEntrada> CargarTodas()
        {
            var salida = new List<ChatSalidaEntrada>();
            lock (_sync)
            {
                Ilegibles = 0;
                if (!System.IO.Directory.Exists(_directorio)) return salida;
                foreach (var f in System.IO.Directory.GetFiles(_directorio, "*.bin"))
                {
                    try
                    {
                        var e = System.Text.Json.JsonSerializer.Deserialize<ChatSalidaEntrada>(_protector.Desproteger(System.IO.File.ReadAllBytes(f)));
                        if (e == null || !string.Equals(System.IO.Path.GetFileNameWithoutExtension(f), e.ClientMsgId, StringComparison.Ordinal))
                            throw new System.IO.InvalidDataException();
                        salida.Add(e);
                    }
                    catch (Exception)
                    {
                        // Un archivo dañado o ilegible se borra y no bloquea los buenos.
                        Ilegibles++;
                        ChatAlmacenLocal.BorrarSilencioso(f);
                    }
                }
            }
            return salida;
        }

        public void Guardar(ChatSalidaEntrada entrada)
        {
            if (entrada == null) return;
            // Se protege después de serializar: nunca se escribe en claro.
            var protegido = _protector.Proteger(System.Text.Json.JsonSerializer.SerializeToUtf8Bytes(entrada));
            lock (_sync) ChatAlmacenLocal.EscribirAtomico(Ruta(entrada.ClientMsgId), protegido);
        }

        public void Quitar(string clientMsgId)
        {
            if (!ChatAlmacenLocal.EsNombreSeguro(clientMsgId)) return;
            lock (_sync) ChatAlmacenLocal.BorrarSilencioso(Ruta(clientMsgId));
        }
    }
}
