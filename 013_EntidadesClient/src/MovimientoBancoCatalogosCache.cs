/*
 * Caches catalog tables per MovimientoBancoCatalogosClave for a fixed lifetime and merges
 * concurrent requests for the same key into one load. ObtenerAsync decides under one lock whether
 * to serve a live entry, join a running load or start a new one. The starter runs
 * EjecutarCargaAsync without awaiting it, and every caller waits on that load's
 * TaskCompletionSource. A load publishes only if the generation counter has not moved since it
 * began, and both invalidation methods move it. Expired entries are pruned on each lookup and
 * publication, the entry count is capped at MaxEntradas, and each caller receives its own copy of
 * the tables.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>Fuente remota de catalogos y vigencia configurable; una instancia del proceso.</summary>
    public sealed class MovimientoBancoCatalogosCache
    {
        /// <summary>
        /// Default cap on published entries; the constructor raises anything below 1 to 1.
        /// </summary>
        public const int MaxEntradasPorDefecto = 8;
        public const string ClaveConfigVigencia = "MovimientoBancoCatalogos.CacheVigenciaSegundos";

        /// <summary>
        /// Lifetime used by the process-wide instance, read once when that instance is created.
        /// </summary>
        private static TimeSpan _vigenciaConfigurada = TimeSpan.FromMinutes(2);

        /// <summary>
        /// ExecutionAndPublication runs the factory once even under concurrent first access, so the
        /// event handlers in CrearInstanciaDelProceso are subscribed only once.
        /// </summary>
        private static readonly Lazy<MovimientoBancoCatalogosCache> _instancia =
            new Lazy<MovimientoBancoCatalogosCache>(CrearInstanciaDelProceso,
                                                    LazyThreadSafetyMode.ExecutionAndPublication);

        /// <summary>
        /// Loads one company and user; the token it receives belongs to the load, not to any
        /// caller.
        /// </summary>
        private readonly Func<int, string, CancellationToken, Task<MovimientoBancoCatalogosRespuesta>> _cargador;
        /// <summary>
        /// Injectable clock; every expiry comparison uses it, so a test can move time without
        /// waiting.
        /// </summary>
        private readonly Func<DateTime> _ahoraUtc;
        /// <summary>
        /// Guards _entradas, _enCurso, _vencidasRecientes, _generacion, _secuencia and each load's
        /// AbortadaPorSesion.
        /// </summary>
        private readonly object _sync = new object();
        /// <summary>
        /// Published results, one per key, each with its own expiry.
        /// </summary>
        private readonly Dictionary<MovimientoBancoCatalogosClave, Entrada> _entradas =
            new Dictionary<MovimientoBancoCatalogosClave, Entrada>();
        /// <summary>
        /// At most one load per key is registered here; a forced load can replace a non-forced one.
        /// </summary>
        private readonly Dictionary<MovimientoBancoCatalogosClave, Carga> _enCurso =
            new Dictionary<MovimientoBancoCatalogosClave, Carga>();
        /// <summary>
        /// Keys whose entry was purged for expiry; the next miss on such a key is labelled
        /// CargaPorVencimiento.
        /// </summary>
        private readonly HashSet<MovimientoBancoCatalogosClave> _vencidasRecientes =
            new HashSet<MovimientoBancoCatalogosClave>();
        /// <summary>
        /// Bumped by every invalidation. A load remembers the value it started under and publishes
        /// only if it still matches.
        /// </summary>
        private long _generacion;
        /// <summary>
        /// Strictly increasing load number, so an older load never overwrites an entry published by
        /// a newer one.
        /// </summary>
        private long _secuencia;

        public static MovimientoBancoCatalogosCache Instancia => _instancia.Value;

        public static TimeSpan VigenciaConfigurada
        {
            get => _vigenciaConfigurada;
            // Zero or negative values are ignored; only an instance created after the change uses
            // the new value.
            set { if (value > TimeSpan.Zero) _vigenciaConfigurada = value; }
        }

        public MovimientoBancoCatalogosCache(
            Func<int, string, CancellationToken, Task<MovimientoBancoCatalogosRespuesta>> cargador,
            TimeSpan vigencia,
            int maxEntradas = MaxEntradasPorDefecto,
            Func<DateTime> ahoraUtc = null)
        {
            _cargador = cargador ?? throw new ArgumentNullException(nameof(cargador));
            // Non-positive lifetimes fall back to two minutes.
            Vigencia = vigencia > TimeSpan.Zero ? vigencia : TimeSpan.FromMinutes(2);
            MaxEntradas = maxEntradas < 1 ? 1 : maxEntradas;
            _ahoraUtc = ahoraUtc ?? (() => DateTime.UtcNow);
        }

        public static void InvalidarInstanciaSiExiste(string motivo)
        {
            // Checks IsValueCreated so invalidating does not create the instance and subscribe its
            // handlers as a side effect.
            if (_instancia.IsValueCreated) _instancia.Value.InvalidarTodo(motivo);
        }

        public TimeSpan Vigencia { get; }

        public int MaxEntradas { get; }

        public int EntradasPublicadas
        {
            get { lock (_sync) return _entradas.Count; }
        }

        public int CargasEnCurso
        {
            get { lock (_sync) return _enCurso.Count; }
        }

        private static MovimientoBancoCatalogosCache CrearInstanciaDelProceso()
        {
            var cache = new MovimientoBancoCatalogosCache(
                (empresa, usuario, ct) =>
                    new MovimientoBancoCatalogosApiClient().ObtenerAsync(empresa, usuario, ct),
                VigenciaConfigurada);
            // A session change aborts and cancels running loads, whereas a confirmed write to a
            // catalog route only invalidates.
            HttpFactory.SesionCambiada += (s, e) => cache.InvalidarTodo("sesion");
            HttpEscrituraConfirmada.Confirmada += (ruta) =>
            {
                if (AfectaCatalogos(ruta)) cache.InvalidarPorCambioDeDatos(ruta);
            };
            return cache;
        }

        public async Task<MovimientoBancoCatalogosResultado> ObtenerAsync(
            MovimientoBancoCatalogosClave clave, bool forzar, CancellationToken cancellationToken)
        {
            if (clave == null) throw new ArgumentNullException(nameof(clave));
            // A token cancelled before entry throws before any lock or telemetry.
            cancellationToken.ThrowIfCancellationRequested();

            Entrada vigente = null;
            Carga carga;
            bool esLider = false;
            MovimientoBancoCatalogosOrigen origen;

            lock (_sync)
            {
                var ahora = _ahoraUtc();
                // Purging first moves expired keys into _vencidasRecientes before the lookup. An
                // entry expiring at 10:00:00 and read at 10:00:00 is purged, since VenceUtc <=
                // ahora, and the miss is labelled as expiry.
                PurgarVencidasSinLock(ahora);
                var vieneDeVencimiento = false;
                if (!forzar && _entradas.TryGetValue(clave, out var actual) && actual.VenceUtc > ahora)
                {
                    vigente = actual;
                }
                // Remove consumes the mark, so only the first miss after an expiry gets that
                // label.
                if (vigente == null && !forzar && _vencidasRecientes.Remove(clave))
                {
                    // La entrada no esta: este miss se origino por vencimiento.
                    vieneDeVencimiento = true;
                }
                if (vigente != null)
                {
                    carga = null;
                    origen = MovimientoBancoCatalogosOrigen.CacheVigente;
                }
                else
                {
                    // A normal request joins any running load, while a forced one joins only
                    // another forced load. Otherwise the new load replaces the old one in
                    // _enCurso, and the old load still finishes for its own waiters.
                    if (_enCurso.TryGetValue(clave, out var actualEnCurso) &&
                        (!forzar || actualEnCurso.Forzada))
                    {
                        carga = actualEnCurso;
                        origen = MovimientoBancoCatalogosOrigen.CargaCompartida;
                    }
                    else
                    {
                        // Takes the next sequence number and snapshots the current generation for
                        // the publish check.
                        carga = new Carga(clave, forzar, ++_secuencia, _generacion);
                        _enCurso[clave] = carga;
                        esLider = true;
                        origen = forzar ? MovimientoBancoCatalogosOrigen.Refresco
                            : vieneDeVencimiento ? MovimientoBancoCatalogosOrigen.CargaPorVencimiento
                            : MovimientoBancoCatalogosOrigen.CargaNueva;
                    }
                }
            }

            if (vigente != null)
            {
                MovimientoBancoCatalogosTelemetria.RegistrarHit();
                // A hit reports zero HTTP and materialization time and zero requests.
                return Entregar(vigente, MovimientoBancoCatalogosOrigen.CacheVigente, 0, 0);
            }
            switch (origen)
            {
                case MovimientoBancoCatalogosOrigen.CargaCompartida:
                    MovimientoBancoCatalogosTelemetria.RegistrarCompartida(); break;
                case MovimientoBancoCatalogosOrigen.Refresco:
                    MovimientoBancoCatalogosTelemetria.RegistrarRefresco(); break;
                case MovimientoBancoCatalogosOrigen.CargaPorVencimiento:
                    MovimientoBancoCatalogosTelemetria.RegistrarVencida();
                    MovimientoBancoCatalogosTelemetria.RegistrarMiss(); break;
                default:
                    MovimientoBancoCatalogosTelemetria.RegistrarMiss(); break;
            }
            // Not awaited, so the load keeps running even if this caller stops waiting; its
            // outcome, including any exception, reaches everyone through carga.Resultado.
            if (esLider) EjecutarCargaAsync(carga);
            var entrada = await EsperarAsync(carga.Resultado.Task, cancellationToken)
                .ConfigureAwait(false);
            // Callers that joined someone else's load report zero requests and retries, so the
            // real counts are not added twice.
            var propia = origen != MovimientoBancoCatalogosOrigen.CargaCompartida;
            return Entregar(entrada, origen, propia ? entrada.Peticiones : 0, propia ? entrada.Reintentos : 0);
        }

        private static MovimientoBancoCatalogosResultado Entregar(
            Entrada e, MovimientoBancoCatalogosOrigen origen, int peticiones, int reintentos)
        {
            // Each caller gets its own copy, so changing the returned tables affects neither the
            // cached entry nor other callers; CopiaMs measures that copy.
            var sw = Stopwatch.StartNew();
            var tablas = e.CopiarTablas();
            sw.Stop();
            var hit = origen == MovimientoBancoCatalogosOrigen.CacheVigente;
            return new MovimientoBancoCatalogosResultado(
                tablas, origen,
                hit ? 0 : e.HttpMs,
                hit ? 0 : e.MaterializacionMs,
                sw.Elapsed.TotalMilliseconds,
                peticiones, reintentos, e.VenceUtc,
                e.MedicionServidor1, e.MedicionServidor2);
        }

        private async Task EjecutarCargaAsync(Carga carga)
        {
            try
            {
                // Only InvalidarTodo cancels this token; a caller abandoning its wait does not.
                var respuesta = await _cargador(
                    carga.Clave.CodEmpresa, carga.Clave.Usuario, carga.Cancelacion.Token)
                    .ConfigureAwait(false);
                var sw = Stopwatch.StartNew();
                // 200 OK con datos null o pieza con centinela ausente de forma: error de carga.
                var tablas = MovimientoBancoCatalogosMaterializador.Materializar(respuesta.Grupo1, respuesta.Grupo2);
                sw.Stop();
                var ahora = _ahoraUtc();
                // Expiry counts from completion, not from start: a load finishing at 10:00:05 with
                // a two-minute lifetime expires at 10:02:05.
                var entrada = new Entrada(tablas, ahora + Vigencia, carga.Secuencia,
                    httpMs: respuesta.HttpMs,
                    materializacionMs: sw.Elapsed.TotalMilliseconds,
                    respuesta.Peticiones, respuesta.Reintentos,
                    respuesta.MedicionServidorGrupo1, respuesta.MedicionServidorGrupo2);
                var abortada = false;
                lock (_sync)
                {
                    // Removing the load before publishing, in the same lock, means a caller
                    // arriving afterwards finds the entry rather than a finished load.
                    QuitarDeEnCursoSinLock(carga);
                    abortada = carga.AbortadaPorSesion;
                    // Solo publica si la generacion sigue vigente: no seria correcto entregar
                    // datos del usuario anterior ni publicarlos para el nuevo.
                    if (carga.Generacion == _generacion && !abortada
                        && (!_entradas.TryGetValue(carga.Clave, out var previa) || previa.Secuencia < carga.Secuencia))
                    {
                        _entradas[carga.Clave] = entrada;
                        // Trims by expiry and the entry cap right after adding.
                        AcotarSinLock();
                    }
                }
                // A load aborted by a session change fails its waiters with the Invalidada
                // exception even though its data arrived.
                if (abortada) { carga.Resultado.TrySetException(Invalidada()); return; }
                MovimientoBancoCatalogosTelemetria.Traza("carga",
                    string.Format(CultureInfo.InvariantCulture,
                        "{0};peticiones={1};reintentos={2};httpMs={3:0.0};materializacionMs={4:0.0};filas={5};srv1=[{6}];srv2=[{7}]",
                        carga.Clave, respuesta.Peticiones, respuesta.Reintentos, respuesta.HttpMs,
                        entrada.MaterializacionMs, tablas.TotalFilas,
                        respuesta.MedicionServidorGrupo1, respuesta.MedicionServidorGrupo2));
                // Completed outside the lock; RunContinuationsAsynchronously keeps waiters' code
                // from running inside this call.
                carga.Resultado.TrySetResult(entrada);
            }
            catch (Exception ex)
            {
                // Identificar la carga por referencia evita invalidar un refresco posterior que
                // reutilizo la misma clave despues de una sesion o invalidacion explicita.
                bool abortada;
                // Removes only this exact load, by reference, and reads the abort flag under the
                // same lock that InvalidarTodo writes it under.
                lock (_sync) { QuitarDeEnCursoSinLock(carga); abortada = carga.AbortadaPorSesion; }
                MovimientoBancoCatalogosTelemetria.RegistrarFallo();
                MovimientoBancoCatalogosTelemetria.Traza("fallo", carga.Clave + ";tipo=" + ex.GetType().Name);
                // Waiters of a session-aborted load get the Invalidada exception instead of the
                // cancellation or error that the abort produced.
                carga.Resultado.TrySetException(abortada ? Invalidada() : ex);
            }
            finally
            {
                // Disposed once the load ends; InvalidarTodo catches ObjectDisposedException when
                // it races with this.
                carga.Cancelacion.Dispose();
            }
        }

        private static MovimientoBancoCatalogosException Invalidada() =>
            new MovimientoBancoCatalogosException(0, null, null,
                "La carga de catalogos se descarto porque la sesion cambio mientras se obtenia.",
                null) { Invalidada = true };

        private void QuitarDeEnCursoSinLock(Carga carga)
        {
            // Reference check: a newer load that replaced this one under the same key stays
            // registered.
            if (_enCurso.TryGetValue(carga.Clave, out var actual) &&
                ReferenceEquals(actual, carga))
            {
                _enCurso.Remove(carga.Clave);
            }
        }

        /// <summary>Espera abandonable: cancelar no detiene la carga compartida ni debe fallarla.</summary>
        private static async Task<T> EsperarAsync<T>(Task<T> tarea, CancellationToken ct)
        {
            // Without a cancellable token, or with the load already done, the wait is direct.
            if (!ct.CanBeCanceled || tarea.IsCompleted) return await tarea.ConfigureAwait(false);
            var espera = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The callback completes a private signal instead of touching the load, so cancelling
            // one caller leaves the shared load and its other waiters alone; disposing the
            // registration stops the callback from outliving the wait.
            using (ct.Register(o => ((TaskCompletionSource<bool>)o).TrySetResult(true), espera))
            {
                var ganador = await Task.WhenAny(tarea, espera.Task).ConfigureAwait(false);
                // Only this caller gives up; the load continues and may still publish.
                if (ganador != tarea) throw new OperationCanceledException(ct);
            }
            return await tarea.ConfigureAwait(false);
        }

        // ---------------------- Invalidacion ----------------------

        public void InvalidarTodo(string motivo)
        {
            List<Carga> cargas;
            lock (_sync)
            {
                // Bumping the generation stops any load started before this point from publishing,
                // whether or not it reacts to the cancel.
                _generacion++;
                _entradas.Clear();
                _vencidasRecientes.Clear();
                cargas = _enCurso.Values.ToList();
                foreach (var c in cargas) c.AbortadaPorSesion = true;
                _enCurso.Clear();
            }
            foreach (var c in cargas)
            {
                // Cancel runs registered callbacks synchronously, so it is called outside the
                // lock.
                try { c.Cancelacion.Cancel(); } catch (ObjectDisposedException) { }
            }
            MovimientoBancoCatalogosTelemetria.RegistrarInvalidacion();
            MovimientoBancoCatalogosTelemetria.Traza("invalidacion", "motivo=" + (motivo ?? "-"));
        }

        /// <summary>Invalida por un DML confirmado sobre un maestro. No cancela cargas
        /// en curso y avanza la generacion para que una carga en vuelo
        /// que termine despues no republique datos previos al cambio.</summary>
        public void InvalidarPorCambioDeDatos(string ruta)
        {
            lock (_sync)
            {
                // The same generation bump as InvalidarTodo, but running loads are not marked
                // aborted or cancelled. Their current waiters still receive data, yet it is not
                // published, and the next request for that key starts a fresh load.
                _generacion++;
                _entradas.Clear();
                _vencidasRecientes.Clear();
                _enCurso.Clear();
            }
            MovimientoBancoCatalogosTelemetria.RegistrarInvalidacion();
            MovimientoBancoCatalogosTelemetria.Traza("invalidacion", "motivo=maestro;ruta=" + RutaSegura(ruta));
        }

        /// <summary>Solo los dos primeros segmentos de la ruta.</summary>
        private static string RutaSegura(string ruta)
        {
            if (string.IsNullOrEmpty(ruta)) return "-";
            // "/api/proveedor/agregar" gives "api/proveedor".
            var p = ruta.Trim('/').Split('/');
            return string.Join("/", p.Take(Math.Min(2, p.Length)));
        }

        /// <summary>Clasifica una ruta escrita como maestro de catalogo. No invalida los
        /// segmentos de solo lectura de esos prefijos.</summary>
        public static bool AfectaCatalogos(string ruta)
        {
            if (string.IsNullOrWhiteSpace(ruta)) return false;
            // Query text is cut before matching, and leading and trailing slashes are removed.
            var path = ruta.Trim().TrimStart('/');
            var q = path.IndexOf('?');
            if (q >= 0) path = path.Substring(0, q);
            path = path.TrimEnd('/');
            // Adding "/" before matching lets "api/caja" match the prefix "api/caja/" while
            // "api/cajas" does not.
            if (!PrefijosQueAfectan.Any(p =>
                    (path + "/").StartsWith(p, StringComparison.OrdinalIgnoreCase))) return false;
            // "api/proveedor/buscar" ends in a read-only segment and returns false, while
            // "api/proveedor/agregar" returns true.
            var ultimoSegmento = path.Substring(path.LastIndexOf('/') + 1);
            return !SegmentosSoloLectura.Contains(ultimoSegmento);
        }

        private static readonly string[] PrefijosQueAfectan =
        {
            "api/cuenta-bancaria/",
            "api/tipo-movimiento-banco/",
            "api/tipo-movimiento-caja/",
            "api/dui-gastos/", "api/dui/",
            "api/proveedor/",
            "api/centro-costos/", "api/sucursal/", "api/v2/sucursal",
            "api/plan-contable/", "api/caja/", "api/guia-aerea/", "api/auxiliar/",
            "api/movimiento-banco/", "api/movimiento-caja/"
        };

        /// <summary>Lecturas de un sistema maestro, solo como ultimo segmento.</summary>
        private static readonly HashSet<string> SegmentosSoloLectura = new HashSet<string>(
            StringComparer.OrdinalIgnoreCase)
        {
            "buscar", "obtener-grid-paginado", "existe-cuenta-4", "obtener-paginado"
        };

        // ---------------------- Acotado y poda ----------------------

        private void PurgarVencidasSinLock(DateTime ahora)
        {
            if (_entradas.Count == 0) return;
            foreach (var clave in _entradas.Where(kv => kv.Value.VenceUtc <= ahora).Select(kv => kv.Key).ToList())
            {
                _entradas.Remove(clave);
                _vencidasRecientes.Add(clave);
            }
            // Caps the expiry marks at four times MaxEntradas (32 with the default of 8). After a
            // clear, misses on those keys are labelled as new loads.
            if (_vencidasRecientes.Count > MaxEntradas * 4) _vencidasRecientes.Clear();
        }

        private void AcotarSinLock()
        {
            PurgarVencidasSinLock(_ahoraUtc());
            // Evicts the earliest expiry first, which with a fixed lifetime is the entry published
            // longest ago.
            while (_entradas.Count > MaxEntradas)
            {
                var masAntigua = _entradas.OrderBy(kv => kv.Value.VenceUtc).First().Key;
                _entradas.Remove(masAntigua);
            }
        }

        // ---------------------- Tipos internos ----------------------

        private sealed class Entrada
        {
            private readonly MovimientoBancoCatalogosTablas _tablas;
            /// <summary>
            /// Serializes copies of one entry when several callers read it at once.
            /// </summary>
            private readonly object _lectura = new object();

            public Entrada(MovimientoBancoCatalogosTablas tablas, DateTime venceUtc, long secuencia,
                double httpMs, double materializacionMs, int peticiones, int reintentos,
                string medicion1, string medicion2)
            {
                _tablas = tablas;
                VenceUtc = venceUtc;
                Secuencia = secuencia;
                HttpMs = httpMs;
                MaterializacionMs = materializacionMs;
                Peticiones = peticiones;
                Reintentos = reintentos;
                MedicionServidor1 = medicion1;
                MedicionServidor2 = medicion2;
            }

            public DateTime VenceUtc { get; }
            public long Secuencia { get; }
            public double HttpMs { get; }
            public double MaterializacionMs { get; }
            public int Peticiones { get; }
            public int Reintentos { get; }
            public string MedicionServidor1 { get; }
            public string MedicionServidor2 { get; }

            public MovimientoBancoCatalogosTablas CopiarTablas()
            {
                lock (_lectura) return _tablas.Copiar();
            }
        }

        private sealed class Carga
        {
            public Carga(MovimientoBancoCatalogosClave clave, bool forzada, long secuencia, long generacion)
            {
                Clave = clave;
                Forzada = forzada;
                Secuencia = secuencia;
                Generacion = generacion;
                // Waiters' continuations run asynchronously rather than inline inside TrySetResult
                // or TrySetException.
                Resultado = new TaskCompletionSource<Entrada>(TaskCreationOptions.RunContinuationsAsynchronously);
                // Owned by the load and disposed in EjecutarCargaAsync's finally block.
                Cancelacion = new CancellationTokenSource();
            }

            public MovimientoBancoCatalogosClave Clave { get; }
            public bool Forzada { get; }
            public long Secuencia { get; }
            public long Generacion { get; }
            public TaskCompletionSource<Entrada> Resultado { get; }
            public CancellationTokenSource Cancelacion { get; }
            /// <summary>
            /// Written by InvalidarTodo and read by the load, both under the cache's _sync lock.
            /// </summary>
            public bool AbortadaPorSesion { get; set; }
        }
    }
}
