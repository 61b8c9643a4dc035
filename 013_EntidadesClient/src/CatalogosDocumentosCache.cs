using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// Catálogos de documentos (artículos + maestros) compartidos por todas las ventanas
    /// abiertas del proceso. Guarda UNA copia por sesión y empresa.
    ///
    /// <b>Coherencia</b>: se revalida cada <see cref="Ttl"/> contra el ETag (normalmente 304)
    /// y se avisa por <see cref="ArticulosCambiados"/>/<see cref="MaestrosCambiados"/> para que
    /// cada formulario refresque lo que muestra.
    /// </summary>
    public sealed class CatalogosDocumentosCache
    {
        private sealed class Slot<T> where T : class
        {
            public int CodEmpresa;
            public VersionCatalogoDocumentos<T> Version;
            /// <summary>Instante (UTC) en el que toca revalidar por TTL.</summary>
            public DateTime RevalidarDesdeUtc;
            /// <summary>Carga en vuelo: las demandas concurrentes esperan a la MISMA petición.</summary>
            public Task<VersionCatalogoDocumentos<T>> EnCurso;
        }

        /// <summary>Clave de configuración del TTL en minutos.</summary>
        public const string ClaveConfigTtl = "CatalogosDocumentos.TtlMinutos";

        private readonly CatalogosDocumentosApiClient _api;
        private readonly Func<DateTime> _ahoraUtc;

        private readonly object _sync = new object();
        private readonly Dictionary<string, Slot<CatalogoArticulosDto>> _articulos = new Dictionary<string, Slot<CatalogoArticulosDto>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Slot<CatalogoMaestrosDto>> _maestros = new Dictionary<string, Slot<CatalogoMaestrosDto>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Se dispara cuando cambia la versión de artículos de una empresa.</summary>
        public event EventHandler<CatalogoDocumentosCambiadoEventArgs<CatalogoArticulosDto>> ArticulosCambiados;

        /// <summary>Se dispara cuando cambia la versión de maestros de una empresa.</summary>
        public event EventHandler<CatalogoDocumentosCambiadoEventArgs<CatalogoMaestrosDto>> MaestrosCambiados;

        private static TimeSpan _ttl = TimeSpan.FromMinutes(30);

        /// <summary>TTL de revalidación contra ETag. Ajustable (mínimo 1 minuto; se lee al programar la siguiente revalidación).</summary>
        public static TimeSpan Ttl
        {
            get => _ttl;
            set
            {
                if (value >= TimeSpan.FromMinutes(1))
                    _ttl = value;
            }
        }

        /// <summary>
        /// Demora con la que un cambio REMOTO cierra su ventana de agrupación
        /// (<see cref="AplicarCambioRemoto"/>). Se relee al programar cada ventana.
        /// </summary>
        public static TimeSpan DemoraCambioRemoto { get; set; } = TimeSpan.FromSeconds(2);

        /// <summary>
        /// Demora entre una escritura propia confirmada (<see cref="HttpEscrituraConfirmada"/>)
        /// y la revalidación local del catálogo afectado. Agrupa las confirmaciones de una
        /// misma operación. Se relee al programar cada ventana.
        /// </summary>
        public static TimeSpan DemoraInvalidacionLocal { get; set; } = TimeSpan.FromMilliseconds(1500);

        private static readonly Lazy<CatalogosDocumentosCache> _instancia =
            new Lazy<CatalogosDocumentosCache>(CrearInstanciaDelProceso, System.Threading.LazyThreadSafetyMode.ExecutionAndPublication);

        public CatalogosDocumentosCache(CatalogosDocumentosApiClient api, Func<DateTime> ahoraUtc = null)
        {
            _api = api ?? throw new ArgumentNullException(nameof(api));
            _ahoraUtc = ahoraUtc ?? (() => DateTime.UtcNow);
        }

        /// <summary>
        /// Instancia del PROCESO (una por ejecutable). Al crearse se engancha UNA vez a
        /// los eventos de <c>HttpFactory</c> y <c>HttpEscrituraConfirmada</c> (ver
        /// <see cref="CrearInstanciaDelProceso"/>), sin que los formularios tengan que
        /// suscribirse nunca.
        /// </summary>
        public static CatalogosDocumentosCache Instancia => _instancia.Value;

        private static CatalogosDocumentosCache CrearInstanciaDelProceso()
        {
            CatalogosDocumentosCache cache = new CatalogosDocumentosCache(new CatalogosDocumentosApiClient());

            // Cambio de sesión: los ETags cacheados ya no sirven de marca de cordura;
            // todos los slots se marcan para revalidar.
            HttpFactory.SesionCambiada += (s, e) => cache.MarcarTodoParaRevalidar();

            // Escrituras propias confirmadas: revalida el catálogo de su dominio.
            HttpEscrituraConfirmada.Confirmada += (ruta) =>
            {
                if (CatalogosDocumentosCache.AfectaArticulos(ruta))
                    cache.ProgramarRevalidacionLocal(articulos: true, ruta);
                if (CatalogosDocumentosCache.AfectaMaestros(ruta))
                    cache.ProgramarRevalidacionLocal(articulos: false, ruta);
            };

            return cache;
        }

        /// <summary>
        /// True si la instancia del proceso ya se creó. Mirar este valor no fuerza la creación.
        /// </summary>
        public static bool InstanciaCreada => _instancia.IsValueCreated;

        /// <summary>
        /// Clave de sesión: base + usuario + empresa. Así un cambio de empresa o de
        /// usuario cae en una entrada distinta y nunca se sirve el catálogo de otro.
        /// </summary>
        public static string ClaveDeSesion(int codempresa)
        {
            HttpFactory.ContextoSesionParaCache(out string user, out int empresa,
                                                out bool licPermanente, out long ticksFin);
            string baseUrl = (HttpFactory.BaseUrl ?? "").Trim().TrimEnd('/').ToLowerInvariant();
            return baseUrl + "|" + (user ?? "").Trim().ToUpperInvariant() + "|" + codempresa.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>Versión de artículos ya en memoria para la empresa, sin cargar; null si no hay.</summary>
        public VersionCatalogoDocumentos<CatalogoArticulosDto> ArticulosEnMemoria(int codempresa)
        {
            string clave = ClaveDeSesion(codempresa);
            lock (_sync)
                return _articulos.TryGetValue(clave, out Slot<CatalogoArticulosDto> s) ? s.Version : null;
        }

        public VersionCatalogoDocumentos<CatalogoMaestrosDto> MaestrosEnMemoria(int codempresa)
        {
            string clave = ClaveDeSesion(codempresa);
            lock (_sync)
                return _maestros.TryGetValue(clave, out Slot<CatalogoMaestrosDto> s) ? s.Version : null;
        }

        /// <summary>
        /// Obtiene la versión compartida de artículos. Si no hay datos en memoria, carga (o
        /// espera a la carga en vuelo); si los hay y venció el TTL, devuelve lo que hay y
        /// revalida en segundo plano.
        /// </summary>
        public Task<VersionCatalogoDocumentos<CatalogoArticulosDto>> ObtenerArticulosAsync(int codempresa)
            => ObtenerAsync(_articulos, codempresa, CargarArticulosAsync, Avisar);

        public Task<VersionCatalogoDocumentos<CatalogoMaestrosDto>> ObtenerMaestrosAsync(int codempresa)
            => ObtenerAsync(_maestros, codempresa, CargarMaestrosAsync, Avisar);

        /// <summary>Fuerza una revalidación, p. ej. por un evento que anuncia cambios remotos.</summary>
        public Task RevalidarAsync(int codempresa, string motivo)
        {
            string clave = ClaveDeSesion(codempresa);
            return Task.WhenAll(
                RevalidarSlotAsync(_articulos, clave, codempresa, CargarArticulosAsync, Avisar, motivo),
                RevalidarSlotAsync(_maestros, clave, codempresa, CargarMaestrosAsync, Avisar, motivo));
        }

        /// <summary>Revalidación de todas las empresas conocidas en esta sesión.</summary>
        public Task RevalidarTodoAsync(string motivo)
        {
            List<int> empresas;
            lock (_sync)
                empresas = _articulos.Values.Select(s => s.CodEmpresa).Concat(_maestros.Values.Select(s => s.CodEmpresa)).Distinct().ToList();
            return Task.WhenAll(empresas.Select(e => RevalidarAsync(e, motivo)));
        }

        /// <summary>
        /// Resuelve artículos por código contra la API sin paginar. Si la ruta de la
        /// API no está disponible, devuelve null. No toca la versión en memoria.
        /// </summary>
        public async Task<CatalogoArticulosDto> ConsultarArticulosAsync(int codempresa, IEnumerable<string> codigos)
        {
            RespuestaCatalogoDocumentos<CatalogoArticulosDto> r = await _api.ObtenerArticulosPorCodigosAsync(codempresa, codigos, System.Threading.CancellationToken.None).ConfigureAwait(false);
            return r.RutaNoDisponible ? null : r.Datos;
        }

        /// <summary>Limpia toda la caché de catálogos.</summary>
        public void LimpiarTodo()
        {
            lock (_sync)
            {
                _articulos.Clear();
                _maestros.Clear();
            }
            CatalogosDocumentosTelemetria.Traza("limpieza", "todo");
        }

        // ------------------------------------------------------------- internas

        private async Task<VersionCatalogoDocumentos<T>> ObtenerAsync<T>(
            Dictionary<string, Slot<T>> slots,
            int codempresa,
            Func<string, int, VersionCatalogoDocumentos<T>, Task<VersionCatalogoDocumentos<T>>> cargar,
            Action<VersionCatalogoDocumentos<T>, VersionCatalogoDocumentos<T>, string> avisar)
            where T : class
        {
            string clave = ClaveDeSesion(codempresa);

            Task<VersionCatalogoDocumentos<T>> enCurso = null;
            bool hayQueRevalidarPorTtl = false;
            VersionCatalogoDocumentos<T> enMemoria = null;
            lock (_sync)
            {
                if (!slots.TryGetValue(clave, out Slot<T> slot))
                {
                    slot = new Slot<T> { CodEmpresa = codempresa };
                    slots[clave] = slot;
                }

                if (slot.Version != null)
                {
                    enMemoria = slot.Version;
                    if (_ahoraUtc() >= slot.RevalidarDesdeUtc && slot.EnCurso == null)
                        hayQueRevalidarPorTtl = true;
                }
                else
                {
                    // Sin datos en memoria: arranca la carga (o se une a la que ya está en vuelo).
                    enCurso = slot.EnCurso ?? (slot.EnCurso = EjecutarCargaAsync(slots, clave, slot, cargar, avisar, "carga"));
                }
            }

            if (enCurso == null)
            {
                if (hayQueRevalidarPorTtl)
                    // Revalidación en segundo plano; devolvemos ya lo que hay en memoria.
                    _ = RevalidarSlotAsync(slots, clave, codempresa, cargar, avisar, "ttl");
                lock (_sync)
                    return slots.TryGetValue(clave, out Slot<T> vigente) && vigente.Version != null ? vigente.Version : enMemoria;
            }

            return await enCurso.ConfigureAwait(false);
        }

        private Task RevalidarSlotAsync<T>(
            Dictionary<string, Slot<T>> slots,
            string clave,
            int codempresa,
            Func<string, int, VersionCatalogoDocumentos<T>, Task<VersionCatalogoDocumentos<T>>> cargar,
            Action<VersionCatalogoDocumentos<T>, VersionCatalogoDocumentos<T>, string> avisar,
            string motivo)
            where T : class
        {
            Task t;
            lock (_sync)
            {
                if (!slots.TryGetValue(clave, out Slot<T> slot) || slot.Version == null)
                    return Task.CompletedTask;
                t = slot.EnCurso ?? (slot.EnCurso = EjecutarCargaAsync(slots, clave, slot, cargar, avisar, motivo));
            }
            return ObservarAsync(t);
        }

        /// <summary>
        /// Observa una revalidación SIN cancelarla; absorbe CUALQUIER excepción y la traza.
        /// </summary>
        private static async Task ObservarAsync(Task t)
        {
            try
            {
                await t.ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                CatalogosDocumentosTelemetria.Traza("revalidacion-fallida", ex.GetType().Name);
            }
        }

        private async Task<VersionCatalogoDocumentos<T>> EjecutarCargaAsync<T>(
            Dictionary<string, Slot<T>> slots,
            string clave,
            Slot<T> slot,
            Func<string, int, VersionCatalogoDocumentos<T>, Task<VersionCatalogoDocumentos<T>>> cargar,
            Action<VersionCatalogoDocumentos<T>, VersionCatalogoDocumentos<T>, string> avisar,
            string motivo)
            where T : class
        {
            await Task.Yield();

            VersionCatalogoDocumentos<T> previa;
            lock (_sync)
                previa = slot.Version;

            try
            {
                VersionCatalogoDocumentos<T> nueva = await cargar(clave, slot.CodEmpresa, previa).ConfigureAwait(false);

                bool cambio;
                lock (_sync)
                {
                    cambio = !ReferenceEquals(nueva, previa);
                    slot.Version = nueva;
                    // Ruta anterior: sin ETag, no se revalida por TTL.
                    slot.RevalidarDesdeUtc = nueva.RutaAnterior ? DateTime.MaxValue : _ahoraUtc() + Ttl;
                    slot.EnCurso = null;

                    // Si la caché se vació durante la carga, este slot ya no está vigente:
                    // no avisamos.
                    if (!slots.TryGetValue(clave, out Slot<T> slotVigente) || !ReferenceEquals(slotVigente, slot))
                        cambio = false;
                }

                if (cambio && previa != null)
                    avisar(previa, nueva, motivo);

                return nueva;
            }
            catch
            {
                lock (_sync)
                {
                    slot.EnCurso = null;
                    if (slot.Version != null)
                        slot.RevalidarDesdeUtc = _ahoraUtc() + TimeSpan.FromMinutes(1);
                }
                throw;
            }
        }

        private async Task<VersionCatalogoDocumentos<CatalogoArticulosDto>> CargarArticulosAsync(string clave, int codempresa, VersionCatalogoDocumentos<CatalogoArticulosDto> previa)
        {
            RespuestaCatalogoDocumentos<CatalogoArticulosDto> r = await _api.ObtenerArticulosAsync(codempresa, previa?.ETag, System.Threading.CancellationToken.None).ConfigureAwait(false);

            if (r.NoModificado && previa != null)
            {
                CatalogosDocumentosTelemetria.Traza("articulos", "304 empresa=" + codempresa);
                return previa;
            }

            if (r.RutaNoDisponible)
            {
                CatalogoArticulosDto legacy = await CatalogosDocumentosApiClient.CargarArticulosRutaAnteriorAsync(codempresa).ConfigureAwait(false);
                CatalogosDocumentosTelemetria.Traza("articulos", "ruta-anterior empresa=" + codempresa + " filas=" + legacy.Articulos.Count);
                return new VersionCatalogoDocumentos<CatalogoArticulosDto>(clave, codempresa, legacy, null, rutaAnterior: true, _ahoraUtc());
            }

            CatalogosDocumentosTelemetria.Traza("articulos", string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "200 empresa={0} filas={1} fracciones={2} bytes={3} ms={4:0} servidor={5}",
                codempresa, r.Datos.Articulos.Count, r.Datos.Fracciones.Count, r.Bytes, r.HttpMs, r.OrigenServidor));

            string eTagFinal = r.ETag;
            // Mismo ETag que la versión previa: se conserva la referencia para no avisar
            // de un cambio que no lo hubo.
            if (previa != null && !string.IsNullOrEmpty(r.ETag) && r.ETag == previa.ETag)
                return previa;

            return new VersionCatalogoDocumentos<CatalogoArticulosDto>(clave, codempresa, r.Datos, eTagFinal, false, _ahoraUtc());
        }

        private async Task<VersionCatalogoDocumentos<CatalogoMaestrosDto>> CargarMaestrosAsync(string clave, int codempresa, VersionCatalogoDocumentos<CatalogoMaestrosDto> previa)
        {
            RespuestaCatalogoDocumentos<CatalogoMaestrosDto> r = await _api.ObtenerMaestrosAsync(codempresa, previa?.ETag, System.Threading.CancellationToken.None).ConfigureAwait(false);

            if (r.NoModificado && previa != null)
                return previa;

            if (r.RutaNoDisponible)
                return new VersionCatalogoDocumentos<CatalogoMaestrosDto>(clave, codempresa, new CatalogoMaestrosDto(), null, rutaAnterior: true, _ahoraUtc());

            CatalogosDocumentosTelemetria.Traza("maestros", string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "200 empresa={0} almacenes={1} series={2} ms={3:0} servidor={4}",
                codempresa, r.Datos.Almacenes.Count, r.Datos.Series.Count, r.HttpMs, r.OrigenServidor));

            string eTagFinal = r.ETag;
            if (previa != null && !string.IsNullOrEmpty(r.ETag) && r.ETag == previa.ETag)
                return previa;

            return new VersionCatalogoDocumentos<CatalogoMaestrosDto>(clave, codempresa, r.Datos, eTagFinal, false, _ahoraUtc());
        }

        /// <summary>
        /// Avisa de un cambio en artículos. Una excepción en un formulario suscrito no debe
        /// tumbar la carga (ni la coherencia de la caché).
        /// </summary>
        private void Avisar(VersionCatalogoDocumentos<CatalogoArticulosDto> anterior, VersionCatalogoDocumentos<CatalogoArticulosDto> nueva, string motivo)
        {
            try
            {
                ArticulosCambiados?.Invoke(this, new CatalogoDocumentosCambiadoEventArgs<CatalogoArticulosDto>(anterior, nueva, motivo));
            }
            catch (Exception ex)
            {
                // El fallo de un suscriptor no aborta la carga.
                CatalogosDocumentosTelemetria.Traza("aviso-fallido", ex.GetType().Name);
            }
        }

        /// <summary>Avisa de un cambio en maestros (almacenes/series/tipos doc). Tragado por el mismo motivo que <see cref="Avisar"/>.</summary>
        private void Avisar(VersionCatalogoDocumentos<CatalogoMaestrosDto> anterior, VersionCatalogoDocumentos<CatalogoMaestrosDto> nueva, string motivo)
        {
            try
            {
                MaestrosCambiados?.Invoke(this, new CatalogoDocumentosCambiadoEventArgs<CatalogoMaestrosDto>(anterior, nueva, motivo));
            }
            catch (Exception ex)
            {
                CatalogosDocumentosTelemetria.Traza("aviso-fallido", ex.GetType().Name);
            }
        }

        /// <summary>
        /// Marca todos los slots (salvo los de ruta anterior) como "revalidar ya". Se llama
        /// al cambiar la sesión. El dato en memoria se conserva como versión previa.
        /// </summary>
        public void MarcarTodoParaRevalidar()
        {
            lock (_sync)
            {
                foreach (Slot<CatalogoArticulosDto> s in _articulos.Values)
                    if (s.Version != null && !s.Version.RutaAnterior)
                        s.RevalidarDesdeUtc = DateTime.MinValue;

                foreach (Slot<CatalogoMaestrosDto> s in _maestros.Values)
                    if (s.Version != null && !s.Version.RutaAnterior)
                        s.RevalidarDesdeUtc = DateTime.MinValue;
            }
        }

        // ------------------------------------------------------ evento remoto

        private readonly object _syncRemoto = new object();
        private readonly Dictionary<int, HashSet<string>> _codigosRemotos = new Dictionary<int, HashSet<string>>();
        private readonly HashSet<int> _revalidarRemoto = new HashSet<int>();
        private readonly Queue<string> _eventosVistos = new Queue<string>();
        private readonly HashSet<string> _eventosVistosSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private bool _cambioRemotoProgramado;

        /// <summary>Avisa (fuera del hilo de UI) de que otro proceso ha cambiado artículos concretos de una empresa.</summary>
        public event Action<int, IReadOnlyList<string>> ArticulosCambiadosRemoto;

        /// <summary>Procesa un evento de cambio de otro proceso, agrupándolo durante <see cref="DemoraCambioRemoto"/>.</summary>
        public void AplicarCambioRemoto(string eventoId, string alias, int codempresa, string catalogo, IList<string> codigos)
        {
            try
            {
                string aliasSesion = null; int empresaSesion; bool permiteGlobal; long generacion;
                HttpFactory.ContextoSesionParaCache(out aliasSesion, out empresaSesion, out permiteGlobal, out generacion);
                if (!string.IsNullOrWhiteSpace(alias) && !string.IsNullOrWhiteSpace(aliasSesion) &&
                    !string.Equals(alias.Trim(), aliasSesion.Trim(), StringComparison.OrdinalIgnoreCase))
                    return;

                List<int> empresas;
                lock (_sync)
                    empresas = _articulos.Values.Select(s => s.CodEmpresa).Concat(_maestros.Values.Select(s => s.CodEmpresa)).Distinct().ToList();
                List<int> afectadas = codempresa > 0 ? empresas.Where(e => e == codempresa).ToList() : empresas;
                if (afectadas.Count == 0) return;

                bool articulos = string.Equals(catalogo, "articulos", StringComparison.OrdinalIgnoreCase);
                List<string> codes = (codigos ?? new List<string>()).Where(c => !string.IsNullOrWhiteSpace(c)).Select(c => c.Trim()).ToList();
                lock (_syncRemoto)
                {
                    if (!string.IsNullOrWhiteSpace(eventoId))
                    {
                        if (!_eventosVistosSet.Add(eventoId)) return;
                        _eventosVistos.Enqueue(eventoId);
                        while (_eventosVistos.Count > 500) _eventosVistosSet.Remove(_eventosVistos.Dequeue());
                    }
                    foreach (int emp in afectadas)
                    {
                        if (articulos && codes.Count > 0)
                        {
                            if (!_codigosRemotos.TryGetValue(emp, out HashSet<string> set))
                                _codigosRemotos[emp] = set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                            foreach (string c in codes) set.Add(c);
                        }
                        else
                            _revalidarRemoto.Add(emp);
                    }
                    if (_cambioRemotoProgramado) return;
                    _cambioRemotoProgramado = true;
                }

                CatalogosDocumentosTelemetria.Traza("cambio-remoto", catalogo + " emp " + codempresa + " codigos " + codes.Count);
                _ = Task.Run(async () =>
                {
                    await Task.Delay(DemoraCambioRemoto).ConfigureAwait(false);
                    Dictionary<int, List<string>> porEmpresa;
                    List<int> revalidar;
                    lock (_syncRemoto)
                    {
                        _cambioRemotoProgramado = false;
                        porEmpresa = _codigosRemotos.ToDictionary(kv => kv.Key, kv => kv.Value.ToList());
                        revalidar = _revalidarRemoto.ToList();
                        _codigosRemotos.Clear(); _revalidarRemoto.Clear();
                    }
                    foreach (int emp in revalidar)
                        await RevalidarAsync(emp, "evento-remoto").ConfigureAwait(false);
                    var handler = ArticulosCambiadosRemoto;
                    foreach (var kv in porEmpresa)
                        if (!revalidar.Contains(kv.Key)) try { handler?.Invoke(kv.Key, kv.Value); } catch { }
                });
            }
            catch (Exception ex)
            {
                CatalogosDocumentosTelemetria.Traza("cambio-remoto-error", ex.GetType().Name);
            }
        }

        // ------------------------------------- invalidación por escritura propia

        private int _invalidacionArticulosPendiente;
        private int _invalidacionMaestrosPendiente;

        /// <summary>
        /// Revalida SOLO el catálogo propio afectado por una escritura confirmada, tras
        /// <see cref="DemoraInvalidacionLocal"/>.
        ///
        /// <para>Diseño: debounce por catálogo. Las confirmaciones que llegan mientras hay
        /// una ventana abierta se agrupan en ella y producen una sola ráfaga de
        /// revalidaciones.</para>
        /// </summary>
        public void ProgramarRevalidacionLocal(bool articulos, string ruta)
        {
            if (articulos)
            {
                if (System.Threading.Interlocked.Exchange(ref _invalidacionArticulosPendiente, 1) == 1) return;
            }
            else
            {
                if (System.Threading.Interlocked.Exchange(ref _invalidacionMaestrosPendiente, 1) == 1) return;
            }

            _ = Task.Run(async () =>
            {
                await Task.Delay(DemoraInvalidacionLocal).ConfigureAwait(false);
                if (articulos) System.Threading.Interlocked.Exchange(ref _invalidacionArticulosPendiente, 0);
                else System.Threading.Interlocked.Exchange(ref _invalidacionMaestrosPendiente, 0);

                // Sesiones/empresas con versión cargada.
                List<KeyValuePair<string, int>> empresas;
                lock (_sync)
                    empresas = articulos
                        ? _articulos.Where(kv => kv.Value.Version != null).Select(kv => new KeyValuePair<string, int>(kv.Key, kv.Value.CodEmpresa)).ToList()
                        : _maestros.Where(kv => kv.Value.Version != null).Select(kv => new KeyValuePair<string, int>(kv.Key, kv.Value.CodEmpresa)).ToList();

                CatalogosDocumentosTelemetria.Traza("invalidacion-local", (articulos ? "articulos " : "maestros ") + RutaSegura(ruta));
                foreach (KeyValuePair<string, int> e in empresas)
                {
                    if (articulos)
                    {
                        VersionCatalogoDocumentos<CatalogoArticulosDto> v;
                        lock (_sync)
                            v = _articulos.TryGetValue(e.Key, out Slot<CatalogoArticulosDto> s) ? s.Version : null;
                        // En modo ruta-anterior la carga del slot ya va por ese modo.
                        if (v != null)
                            await RevalidarSlotAsync(_articulos, e.Key, e.Value, CargarArticulosRutaForzadaAsync(v), Avisar, "escritura-local").ConfigureAwait(false);
                    }
                    else
                        await RevalidarSlotAsync(_maestros, e.Key, e.Value, CargarMaestrosAsync, Avisar, "escritura-local").ConfigureAwait(false);
                }
            });
        }

        /// <summary>
        /// Si la versión en memoria nació por la ruta antigua, recarga por esa misma ruta;
        /// si no, carga normal con ETag.
        /// </summary>
        private Func<string, int, VersionCatalogoDocumentos<CatalogoArticulosDto>, Task<VersionCatalogoDocumentos<CatalogoArticulosDto>>> CargarArticulosRutaForzadaAsync(VersionCatalogoDocumentos<CatalogoArticulosDto> v)
        {
            if (v == null || !v.RutaAnterior)
                return CargarArticulosAsync;
            return async (clave, codempresa, previa) =>
            {
                CatalogoArticulosDto legacy = await CatalogosDocumentosApiClient.CargarArticulosRutaAnteriorAsync(codempresa).ConfigureAwait(false);
                return new VersionCatalogoDocumentos<CatalogoArticulosDto>(clave, codempresa, legacy, null, rutaAnterior: true, _ahoraUtc());
            };
        }

        private static string RutaSegura(string ruta)
        {
            if (string.IsNullOrEmpty(ruta)) return "-";
            string[] partes = ruta.Trim('/').Split('/');
            return string.Join("/", partes.Take(Math.Min(3, partes.Length)));
        }

        // ----------------------------------------- mapeo ruta de escritura → catálogo

        private static readonly string[] PrefijosArticulos = { "api/articulo/", "api/articulo-fraccion/", "api/articulo2/", "api/grupo/", "api/marca/" };
        private static readonly string[] PrefijosMaestros = { "api/almacen/", "api/serie/", "api/tipodoccc/", "api/tipodoccp/" };
        /// <summary>Segmentos finales que NO se consideran cambios del catálogo.</summary>
        private static readonly string[] SegmentosQueNoAfectan = { "buscar", "obtener", "paginado", "consultar", "existe", "listar",
            "actualizar-stock", "actualiza-costo", "actualiza-ret", "actualiza-liq", "actualiza-guia", "actualiza-fijo", "validar", "verificar" };

        /// <summary>Si una ruta escrita con éxito puede haber cambiado artículos (por empresa).</summary>
        public static bool AfectaArticulos(string ruta) => Afecta(ruta, PrefijosArticulos);

        /// <summary>Si una ruta escrita con éxito puede haber cambiado maestros (almacenes/series/tipos doc).</summary>
        public static bool AfectaMaestros(string ruta) => Afecta(ruta, PrefijosMaestros);

        private static bool Afecta(string ruta, string[] prefijos)
        {
            if (string.IsNullOrWhiteSpace(ruta)) return false;
            string r = ruta.Trim().TrimStart('/');
            int q = r.IndexOf('?');
            if (q >= 0) r = r.Substring(0, q);
            r = r.TrimEnd('/');
            if (!prefijos.Any(p => (r + "/").StartsWith(p, StringComparison.OrdinalIgnoreCase))) return false;
            string ultimo = r.Substring(r.LastIndexOf('/') + 1);
            return !SegmentosQueNoAfectan.Any(s => ultimo.StartsWith(s, StringComparison.OrdinalIgnoreCase));
        }
    }
}
