using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Net;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraSplashScreen;
using Newtonsoft.Json.Linq;

namespace AplicacionContable
{
    /// <summary>
    /// Cliente del panel "Actualizar sistema" (pipe `BradarenUpdater`). Habla con el servicio
    /// Windows de actualización, que es quien realmente instala. El cliente solo consulta y
    /// pide: nunca instala nada él mismo.
    /// </summary>
    public static class ActualizadorLegacy
    {
        // --- Formato de respuesta. Un intercambio son dos líneas cortas UTF-8.
        //
        //     OK LISTO <version>            -> hay una actualización aplicable lista
        //     OK AL_DIA <version>           -> el servidor autoritativo al día
        //     OK AL_DIA_DISTINTA <loc> <srv> -> el equipo y el servidor tienen versiones distintas
        //     OK SIN_NOVEDAD <codigo>       -> no hay actualización aplicable
        //     ERROR <codigo>                -> el trabajo falló o el servicio no pudo atenderlo
        //
        //     OK                            -> instalación aceptada; Bradaren se cierra
        //     OK NADA_QUE_APLICAR           -> ya no hay nada aplicable
        //     ERROR NO_AUTORIZADO           -> la petición no vino de una sesión interactiva
        //     ERROR REQUIERE_INTERVENCION
        //     ERROR OPERACION_EN_CURSO
        //     ERROR <cualquier otro código>

        /// <summary>Nombre del pipe que expone el servicio en esta máquina.</summary>
        private const string NombrePipe = "BradarenUpdater";

        /// <summary>Nombre del servicio Windows de actualización.</summary>
        private const string NombreServicio = "BradarenUpdater";

        /// <summary>Título del panel: cabecera y mensajes del panel llevan el mismo texto.</summary>
        private const string Titulo = "Actualizar sistema";

        /// <summary>Tope de la consulta barata <c>STATUS</c> y del abrir la tubería. No
        /// alcanza a descargar ni verificar nada: mirar en disco y leer contadores.</summary>
        private const int TimeoutCortoMs = 4000;

        /// <summary>Tope de <c>APPLY</c> y <c>ROLLBACK</c>: el servicio trabaja antes de
        /// contestar.</summary>
        private const int TimeoutApplyMs = 60000;

        /// <summary>Marca de proceso: Bradaren se está cerrando a propósito para que el servicio
        /// instale y relance la versión nueva (o la anterior).</summary>
        private static int _cerrandoPorActualizacion;

        /// <summary>Una sola consulta a la vez: guarda para un doble clic o un segundo item.</summary>
        private static int _enCurso;

        /// <summary>Mensaje de "al día".</summary>
        public const string MensajeAlDia = "Bradaren se encuentra actualizado.";

        public static bool CerrandoPorActualizacion
        {
            get { return Volatile.Read(ref _cerrandoPorActualizacion) != 0; }
        }

        /// <summary>Envía una línea y devuelve la respuesta cruda (<c>null</c> si el pipe no
        /// responde en el tiempo pedido). Síncrono: el llamador lo corre fuera del hilo de
        /// dibujo (ver <see cref="EnviarAsync"/>).</summary>
        public static string Enviar(string cmd, int timeoutMs)
        {
            try
            {
                // Runs the work on a pool thread and waits for it. The call still blocks its
                // caller for the full timeout, but a UI synchronization context cannot deadlock
                // the wait.
                return Task.Run(() => EnviarCore(cmd, timeoutMs)).GetAwaiter().GetResult();
            }
            catch
            {
                // Any failure, including one the core method already turned into null, reaches
                // callers the same way: null means the service did not answer.
                return null;
            }
        }

        /// <summary>La misma petición sin bloquear el hilo de dibujo: el servicio puede tardar
        /// segundos y el sistema tiene que seguir vivo mientras tanto.</summary>
        public static Task<string> EnviarAsync(string cmd, int timeoutMs)
        {
            return Task.Run(() => EnviarCore(cmd, timeoutMs));
        }

        private static string EnviarCore(string cmd, int timeoutMs)
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                using (var pipe = new NamedPipeClientStream(".", NombrePipe, PipeDirection.InOut, PipeOptions.Asynchronous))
                {
                    // The connect wait is capped at 10 s and floored at 1 ms, so a 60 s APPLY
                    // timeout still waits at most 10 s for the pipe to open, and a zero or
                    // negative timeout does not become an infinite wait.
                    pipe.Connect(Math.Max(1, Math.Min(timeoutMs, 10000)));
                    // UTF-8 without a byte-order mark, so the service reads the command text
                    // exactly and gets no leading preamble bytes.
                    var enc = new UTF8Encoding(false);
                    // AutoFlush pushes the command line out immediately. Without it, the service
                    // would never see the line and the read below would wait until the timeout.
                    var sw1 = new StreamWriter(pipe, enc, 1024, true) { AutoFlush = true };
                    sw1.WriteLine(cmd);
                    // The reader is created after the command is written and leaves the pipe open
                    // (the last argument is true), so disposing it never closes the stream the
                    // writer shares.
                    var sr = new StreamReader(pipe, System.Text.Encoding.UTF8, false, 1024, true);
                    var readTask = sr.ReadLineAsync();
                    // The read only gets the time left after connecting and writing. For example,
                    // with 4000 ms total and 3500 ms spent connecting, the read waits 500 ms. The
                    // floor of 1 keeps Wait from receiving zero or a negative value.
                    int restante = Math.Max(1, timeoutMs - (int)sw.ElapsedMilliseconds);
                    if (!readTask.Wait(restante))
                    {
                        // Observar la excepción tardía: si no, puede tumbar el proceso por
                        // UnobservedTaskException cuando la tarea falle más adelante.
                        readTask.ContinueWith(t => { var _ = t.Exception; },
                            TaskContinuationOptions.OnlyOnFaulted);
                        // Returning null disposes the pipe under the pending read. That read then
                        // faults, which is why the continuation above observes its exception.
                        return null;
                    }
                    return readTask.Result;
                }
            }
            catch
            {
                return null;
            }
        }

        // --- Parseo y saneado: la respuesta es texto con contenido externo (nombres de archivo
        // --- de los artefactos, mensajes del servicio). Nada se pinta tal cual.

        private static JObject ParsearJson(string texto)
        {
            if (string.IsNullOrWhiteSpace(texto)) return null;
            string t = texto.Trim();
            if (!t.StartsWith("{", StringComparison.Ordinal)) return null;
            try { return JObject.Parse(t); } catch { return null; }
        }

        /// <summary>Código en mayúsculas: letras, dígitos, guiones y guiones bajos hasta el
        /// primer otro carácter, con la longitud acotada a 40.</summary>
        public static string SanearCodigo(string codigo)
        {
            if (string.IsNullOrWhiteSpace(codigo)) return "";
            var sb = new StringBuilder();
            foreach (char c in codigo.Trim())
            {
                bool letra = (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z');
                bool digito = c >= '0' && c <= '9';
                bool ok = letra || digito || c == '_' || c == '-';
                if (!ok) break;
                sb.Append(char.ToUpperInvariant(c));
                if (sb.Length >= 40) break;
            }
            return sb.ToString();
        }

        /// <summary>Versión saneada (p.ej. 3.4.2): letras, dígitos, puntos y guiones hasta el
        /// primer otro carácter, con la longitud acotada a 40. <c>null</c> si no queda nada.</summary>
        public static string SanearVersion(string v)
        {
            if (string.IsNullOrWhiteSpace(v)) return null;
            var sb = new StringBuilder();
            foreach (char c in v.Trim())
            {
                bool digito = c >= '0' && c <= '9';
                bool letra = (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z');
                bool ok = digito || c == '.' || letra || c == '-';
                if (!ok) break;
                sb.Append(c);
                if (sb.Length >= 40) break;
            }
            return sb.Length == 0 ? null : sb.ToString();
        }

        /// <summary>Respuesta de <c>STATUS</c>: "LISTO &lt;version&gt;".
        /// <paramref name="servicioVivo"/> distingue "no hay pendientes" (servicio arriba) de
        /// "el servicio no contesta".</summary>
        public static bool HayActualizacionLista(out string version, out bool servicioVivo)
        {
            version = null;
            string r = Enviar("STATUS", TimeoutCortoMs);
            servicioVivo = r != null;
            return EsStatusListo(r, out version);
        }

        /// <summary>Parseo puro de la respuesta de <c>STATUS</c>, separado de la
        /// petición por tubería para que se pruebe sin red ni servicio.</summary>
        public static bool EsStatusListo(string resp, out string version)
        {
            version = null;
            if (resp == null) return false;
            if (!resp.StartsWith("LISTO", StringComparison.OrdinalIgnoreCase)) return false;
            var partes = resp.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (partes.Length >= 2) version = SanearVersion(partes[1]);
            return true;
        }

        /// <summary>Texto del mensaje de escritorio de la versión lista, con la versión
        /// saneada por <see cref="SanearVersion"/>.</summary>
        public static string ConstruirGloboVersionLista(string version)
        {
            var v = SanearVersion(version);
            return "Versión " + (v ?? "nueva") + " lista para instalar. Cierre Bradaren para instalarla (tarda alrededor de un minuto) o haga clic aquí para instalarla ahora.";
        }

        /// <summary>Texto de la confirmación antes de cerrar el sistema para actualizar.</summary>
        public static string ConstruirConfirmacion(string version)
        {
            // Lo único variable es la versión saneada.
            var sb = new StringBuilder();
            sb.Append("Para actualizar, Bradaren se cerrará y se abrirá nuevamente cuando termine la actualización ")
              .Append("(tarda alrededor de un minuto). Si hay otras ventanas de Bradaren abiertas en este equipo, ")
              .Append("también se cerrarán y se volverán a abrir. Guarde sus documentos antes de continuar.\n");
            var v = SanearVersion(version);
            if (v != null) sb.Append("Versión a instalar: ").Append(v).Append(". ");
            sb.Append("¿Desea cerrar Bradaren y actualizar ahora?");
            return sb.ToString();
        }

        /// <summary>Interpreta la respuesta de <c>APPLY</c>. Un "OK" sin nada que aplicar es
        /// un fracaso visible: el panel estaba mostrando algo.</summary>
        public static bool InterpretarApply(string respuesta, out string mensaje)
        {
            mensaje = null;
            if (respuesta == null)
            {
                mensaje = "No se pudo contactar el servicio de actualización. Intente nuevamente.";
                return false;
            }
            var partes = respuesta.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string estado = partes.Length > 0 ? partes[0].ToUpperInvariant() : "";
            string codigo = partes.Length > 1 ? SanearCodigo(partes[1]) : "";
            if (estado == "OK")
            {
                if (codigo == "NADA_QUE_APLICAR")
                {
                    mensaje = "La actualización ya no está lista para aplicarse. Intente nuevamente en unos minutos.";
                    return false;
                }
                return true;
            }
            switch (codigo)
            {
                case "NO_AUTORIZADO":
                    mensaje = "El servicio rechazó la operación: solo puede pedirse desde una sesión iniciada directamente en este equipo.";
                    break;
                case "REQUIERE_INTERVENCION":
                    mensaje = "Una actualización anterior quedó incompleta. Comuníquese con su proveedor del sistema.";
                    break;
                case "OPERACION_EN_CURSO":
                    mensaje = "Ya hay una actualización en curso en este equipo. Intente nuevamente en unos minutos.";
                    break;
                default:
                    mensaje = codigo.Length == 0
                        ? "No fue posible completar la actualización."
                        : "No fue posible completar la actualización (" + codigo + ").";
                    break;
            }
            return false;
        }

        /// <summary>El item "Actualizar sistema": consulta el servicio, muestra su estado y,
        /// con confirmación explícita, pide instalar y cierra. Todo corre sin bloquear el hilo
        /// de dibujo: una consulta pendiente del servidor puede tardar.
        ///
        /// <paramref name="desdeAcceso"/>: cuando no hay nada pendiente, el mensaje de
        /// <see cref="ConstruirMensajeResultado"/> ofrece además volver a la versión anterior si
        /// el servicio la tiene disponible.</summary>
        public static async Task ActualizarAhoraAsync(IWin32Window owner, bool desdeAcceso = false)
        {
            // The flag is taken atomically from 0 to 1. A second click while a query is running
            // returns at once, and the finally block below is the only place that releases it.
            if (Interlocked.CompareExchange(ref _enCurso, 1, 0) != 0) return;
            var espera = new EsperaActualizacion(owner as Form);
            try
            {
                espera.Mostrar("Buscando actualizaciones…");
                var est = await ConsultarAsync(espera).ConfigureAwait(true);
                // The wait form is closed before any message box, so the dialog is not hidden
                // behind it.
                espera.Cerrar();

                if (est.Resultado != ResultadoActualizacion.Listo)
                {
                    System.Windows.Forms.MessageBoxIcon icono;
                    string texto = ConstruirMensajeResultado(est, out icono);
                    // The rollback offer only appears when the panel comes from the access screen
                    // and there is really nothing pending. An error never leads to offering a
                    // rollback.
                    if (desdeAcceso && EsResultadoSinPendientes(est.Resultado))
                    {
                        // Asks STATUSJSON again instead of reusing the one from the query, because
                        // the "STATUS listo" path does not fetch it. A null response yields
                        // Disponible false and falls through to the plain message.
                        var reg = InterpretarRegresion(await EnviarAsync("STATUSJSON", TimeoutCortoMs).ConfigureAwait(true));
                        if (reg.Disponible)
                        {
                            var dlg = Mostrar(owner, texto + "\n\n" + ConstruirOfertaRegresion(reg),
                                              System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
                            if (dlg == System.Windows.Forms.DialogResult.Yes) await RegresarAsync(owner).ConfigureAwait(true);
                            // Returns whether the answer was yes or no, so the result message is
                            // not shown a second time below.
                            return;
                        }
                    }
                    Mostrar(owner, texto, System.Windows.Forms.MessageBoxButtons.OK, icono);
                    return;
                }

                // Anything other than Yes, including closing the dialog, cancels without
                // contacting the service.
                if (Mostrar(owner, ConstruirConfirmacion(est.VersionServidor),
                            System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation) != System.Windows.Forms.DialogResult.Yes)
                    return;

                // The closing mark is set before APPLY is sent, so any close triggered while the
                // service acts already counts as intentional. Every failure path clears it again.
                Interlocked.Exchange(ref _cerrandoPorActualizacion, 1);
                var ok = InterpretarApply(await EnviarAsync("APPLY", TimeoutApplyMs).ConfigureAwait(true), out string msg);
                if (ok)
                {
                    // Bradaren se cierra para que el servicio lo reemplace y lo relance.
                    Application.Exit();
                }
                else
                {
                    // APPLY was not accepted and Bradaren stays open, so the mark must go back to
                    // 0. Otherwise, later closes would be treated as update closes.
                    Interlocked.Exchange(ref _cerrandoPorActualizacion, 0);
                    Mostrar(owner, msg, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
            }
            catch (Exception)
            {
                espera.Cerrar();
                // This clears the mark even if the exception happened after it was set, for
                // example while waiting for APPLY.
                Interlocked.Exchange(ref _cerrandoPorActualizacion, 0);
                Mostrar(owner, "No fue posible completar la actualización.", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
            }
            finally
            {
                // Ruta normal: los Cerrar de arriba ya cerraron esta espera. Esta red de
                // seguridad cierra cualquier caso raro (excepción entre abrir y cerrar) sin
                // dejar el panel tapado; manager null no hace nada.
                espera.Cerrar();
                // Releases the single-query guard last, after every dialog has closed, so a new
                // click cannot overlap an open message.
                Interlocked.Exchange(ref _enCurso, 0);
            }
        }

        // --- Espera visible del "Actualizar sistema" de escritorio: un fallo al abrirla o al
        // --- actualizar su texto nunca frena la consulta real.
        private sealed class EsperaActualizacion
        {
            private readonly Form _owner;
            private SplashScreenManager _manager;
            public EsperaActualizacion(Form owner) { _owner = owner != null && !owner.IsDisposed ? owner : null; }
            public void Mostrar(string descripcion)
            {
                try
                {
                    if (_manager != null) { Descripcion(descripcion); return; }
                    _manager = new SplashScreenManager(_owner, typeof(WaitForm1), true, true);
                    _manager.ShowWaitForm();
                    Descripcion(descripcion);
                }
                catch (Exception) { _manager = null; }
            }
            public void Descripcion(string descripcion)
            {
                try { if (_manager != null && _manager.IsSplashFormVisible) _manager.SetWaitFormDescription(descripcion); }
                catch (Exception) { }
            }
            public void Cerrar()
            {
                var m = _manager;
                _manager = null;
                if (m == null) return;
                try { if (m.IsSplashFormVisible) m.CloseWaitForm(); } catch (Exception) { }
                try { m.Dispose(); } catch { }
            }
        }

        /// <summary>Plazo de la consulta de <c>CHECK</c>. Se lee de la clave opcional
        /// <c>ActualizadorCheckTimeoutSegundos</c> del <c>AppSettings</c> (600 s de serie);
        /// valores fuera de 30..3600 caen al predeterminado.</summary>
        private static int TimeoutCheckMs
        {
            get
            {
                try
                {
                    // Parsed with InvariantCulture so that regional settings do not change how the
                    // number is read. For example, "120" gives 120000 ms, while "10" or "7200"
                    // fall back to 600000.
                    if (int.TryParse(System.Configuration.ConfigurationManager.AppSettings["ActualizadorCheckTimeoutSegundos"],
                        System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out int s)
                        && s >= 30 && s <= 3600)
                        return s * 1000;
                }
                catch { }
                // The default is 600 s (600000 ms), and it also covers a missing key or a
                // configuration read error.
                return 600000;
            }
        }

        /// <summary>Ruta de uso normal: una consulta barata y, si no hay nada listo, la
        /// consulta <c>CHECK</c> con su margen de espera. Ver primero si el servicio ya tiene
        /// algo aplicable no obliga al usuario a esperar una consulta remota innecesaria.</summary>
        private static async Task<EstadoActualizacion> ConsultarAsync(EsperaActualizacion espera)
        {
            // The cheap STATUS goes first. If it returns null, there is no point in waiting up to
            // minutes for CHECK.
            string statusResp = await EnviarAsync("STATUS", TimeoutCortoMs).ConfigureAwait(true);
            // No response to STATUS is treated as "service down" without trying CHECK.
            if (statusResp == null) return new EstadoActualizacion { Resultado = ResultadoActualizacion.SinServicio };
            if (EsStatusListo(statusResp, out string versionLista))
                return new EstadoActualizacion { Resultado = ResultadoActualizacion.Listo, VersionServidor = SanearVersion(versionLista) };

            // CHECK starts right away. The 5 s delay below only decides when the description
            // changes and never cancels the query.
            Task<string> check = EnviarAsync("CHECK", TimeoutCheckMs);
            // Si CHECK tarda más de 5 s, la espera avisa que se está descargando para que el
            // usuario entienda por qué demora.
            if (await Task.WhenAny(check, Task.Delay(5000)).ConfigureAwait(true) != check && espera != null)
                espera.Descripcion("Descargando actualización…");
            // Waits for CHECK to finish even after the description has changed. Its limit is
            // TimeoutCheckMs, although the pipe connection is capped at 10 s in EnviarCore.
            string respuestaCheck = await check.ConfigureAwait(true);

            // STATUSJSON is only requested if CHECK answered. With CHECK null, InterpretarCheck
            // classifies the result as SinServicio anyway.
            string statusJsonResp = respuestaCheck == null ? null : await EnviarAsync("STATUSJSON", TimeoutCortoMs).ConfigureAwait(true);
            return InterpretarCheck(respuestaCheck, statusJsonResp);
        }

        /// <summary>Códigos de <c>SIN_NOVEDAD</c> que no son un error técnico sino un estado
        /// conocido de la versión (bloqueada, fallida, retirada, revertida) o de una regresión.</summary>
        private static bool EsCodigoSinNovedadLegitima(string codigo)
        {
            return codigo == "VERSION_BLOQUEADA" || codigo == "VERSION_FALLIDA" ||
                   codigo == "VERSION_RETIRADA" || codigo == "VERSION_REVERTIDA" ||
                   codigo == "REGRESION_APLICADA" || codigo == "REGRESION_PENDIENTE";
        }

        /// <summary>Interpreta la respuesta de <c>CHECK</c> junto con <c>STATUSJSON</c>, que
        /// aporta las versiones y, cuando <c>SIN_NOVEDAD</c> llega sin código, el aviso de
        /// intervención pendiente (<c>RequiereIntervencion</c>) y el resultado de la última
        /// revisión (<c>ResultadoUltimaRevision</c>/<c>UltimoCodigoError</c>).</summary>
        public static EstadoActualizacion InterpretarCheck(string respuestaCheck, string respuestaStatusJson)
        {
            var est = new EstadoActualizacion();
            // Versions from STATUSJSON are filled in first. The CHECK branches below overwrite
            // them only when they bring their own token.
            JObject st = ParsearJson(respuestaStatusJson);
            if (st != null)
            {
                est.VersionLocal = SanearVersion((string)st["VersionLocal"]);
                est.VersionServidor = SanearVersion((string)st["VersionDisponible"]);
            }
            if (respuestaCheck == null)
            {
                est.Resultado = ResultadoActualizacion.SinServicio;
                return est;
            }
            var partes = respuestaCheck.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string estado = partes.Length > 0 ? partes[0].ToUpperInvariant() : "";
            string codigo = partes.Length > 1 ? SanearCodigo(partes[1]) : "";

            // The code is compared after sanitizing, so "OK listo" also counts: SanearCodigo
            // converts it to uppercase.
            if (estado == "OK" && codigo == "LISTO")
            {
                est.Resultado = ResultadoActualizacion.Listo;
                if (partes.Length > 2) est.VersionServidor = SanearVersion(partes[2]);
                return est;
            }
            if (estado == "ERROR")
            {
                // A bare "ERROR" keeps a non-empty code, so the message shows something
                // identifiable instead of the generic text.
                AsignarPorCodigo(est, codigo.Length == 0 ? "ERROR_DESCONOCIDO" : codigo);
                return est;
            }
            // Any first token other than OK or ERROR, including an empty line, is an invalid
            // response.
            if (estado != "OK")
            {
                est.Resultado = ResultadoActualizacion.Error;
                est.Codigo = "RESPUESTA_INVALIDA";
                return est;
            }

            // "OK" sin "LISTO": no hay nada aplicable ahora.
            if (codigo == "AL_DIA")
            {
                est.Resultado = ResultadoActualizacion.AlDia;
                if (partes.Length > 2) est.VersionLocal = SanearVersion(partes[2]);
                est.Codigo = "AL_DIA";
                return est;
            }
            if (codigo == "AL_DIA_DISTINTA")
            {
                est.Resultado = ResultadoActualizacion.AlDiaVersionDistinta;
                // The stored code is DOWNGRADE, not the one received. AsignarPorCodigo maps both
                // to the same result.
                est.Codigo = "DOWNGRADE";
                if (partes.Length > 2) est.VersionLocal = SanearVersion(partes[2]);
                if (partes.Length > 3) est.VersionServidor = SanearVersion(partes[3]);
                return est;
            }
            // With a third token, that code decides the result. The JSON counters only break the
            // tie when it is missing.
            if (codigo == "SIN_NOVEDAD" && partes.Length > 2)
            {
                AsignarPorCodigo(est, SanearCodigo(partes[2]));
                return est;
            }

            // "OK SIN_NOVEDAD" sin código: desempatar con los contadores.
            if (codigo == "SIN_NOVEDAD")
            {
                // Without readable STATUSJSON there is nothing to break the tie with, and the
                // result is shown as up to date rather than as an error.
                if (st == null)
                {
                    est.Resultado = ResultadoActualizacion.AlDia;
                    return est;
                }
                bool requiere = false;
                // A cast that fails because of an unexpected type, for example a text value,
                // counts as not requiring intervention instead of throwing.
                try { requiere = st["RequiereIntervencion"] != null && (bool)st["RequiereIntervencion"]; } catch { requiere = false; }
                if (requiere)
                {
                    est.Resultado = ResultadoActualizacion.RequiereIntervencion;
                    est.Codigo = "REQUIERE_INTERVENCION";
                    return est;
                }
                string resultadoUlt = ((string)st["ResultadoUltimaRevision"] ?? "").Trim();
                // These string comparisons ignore case. The codes sanitized with SanearCodigo are
                // compared exactly in uppercase.
                if (string.Equals(resultadoUlt, "sin-manifiesto", StringComparison.OrdinalIgnoreCase))
                {
                    est.Resultado = ResultadoActualizacion.SinManifiesto;
                    est.Codigo = "SIN_MANIFIESTO";
                    return est;
                }
                if (string.Equals(resultadoUlt, "novedad", StringComparison.OrdinalIgnoreCase))
                {
                    string res = SanearCodigo((string)st["UltimoCodigoError"]);
                    est.Resultado = ResultadoActualizacion.Error;
                    // A "novedad" with no error code shows DESCARGA_NO_COMPLETADA, so there is
                    // always a code in the message.
                    est.Codigo = res.Length == 0 ? "DESCARGA_NO_COMPLETADA" : res;
                    return est;
                }
                // Any other last-revision result passes through the same mapping as the codes.
                // Hyphens survive sanitizing, so "sin-manifiesto" would become SIN-MANIFIESTO, but
                // it was already handled above.
                string c2 = SanearCodigo(resultadoUlt);
                AsignarPorCodigo(est, c2.Length == 0 ? "SIN_ESTADO" : c2);
                return est;
            }

            // OK with an unknown code is shown as an error that carries that code. OK alone
            // becomes RESPUESTA_INVALIDA.
            est.Resultado = ResultadoActualizacion.Error;
            est.Codigo = codigo.Length == 0 ? "RESPUESTA_INVALIDA" : codigo;
            return est;
        }

        /// <summary>Mapea el código saneado suelto (segundo token de <c>ERROR ...</c>, tercero
        /// de <c>OK SIN_NOVEDAD ...</c>, o <c>ResultadoUltimaRevision</c> de STATUSJSON) al
        /// resultado correspondiente, preservando <c>Codigo</c> tal cual. Usado por
        /// <see cref="InterpretarCheck"/>.</summary>
        private static void AsignarPorCodigo(EstadoActualizacion e, string codigo)
        {
            // The code is kept even when the result is Error, so the default message can show it
            // in parentheses.
            e.Codigo = codigo;
            switch (codigo)
            {
                case "AL_DIA": e.Resultado = ResultadoActualizacion.AlDia; break;
                case "DOWNGRADE":
                case "AL_DIA_DISTINTA": e.Resultado = ResultadoActualizacion.AlDiaVersionDistinta; break;
                case "SIN_MANIFIESTO": e.Resultado = ResultadoActualizacion.SinManifiesto; break;
                case "REQUIERE_INTERVENCION": e.Resultado = ResultadoActualizacion.RequiereIntervencion; break;
                case "NO_AUTORIZADO": e.Resultado = ResultadoActualizacion.NoAutorizado; break;
                // Only the codes in the list count as a legitimate "no news" state. Any other
                // unknown code ends up as Error.
                default: e.Resultado = EsCodigoSinNovedadLegitima(codigo) ? ResultadoActualizacion.SinNovedad : ResultadoActualizacion.Error; break;
            }
        }

        /// <summary>Mensaje y severidad del resultado de la consulta de escritorio, para cuando
        /// no hay nada que instalar. Texto saneado: nada de salida cruda del servidor.</summary>
        public static string ConstruirMensajeResultado(EstadoActualizacion e, out MessageBoxIcon icono)
        {
            icono = MessageBoxIcon.Warning;
            if (e == null) return "No fue posible completar la actualización.";
            switch (e.Resultado)
            {
                case ResultadoActualizacion.SinServicio:
                    return "El servicio de actualización de este equipo no responde. Si el problema continúa, comuníquelo a su proveedor del sistema.";
                case ResultadoActualizacion.RequiereIntervencion:
                    return "Este equipo requiere revisión técnica antes de actualizarse. Comuníquese con su proveedor del sistema.";
                case ResultadoActualizacion.AlDia:
                    icono = MessageBoxIcon.Information;
                    if (!string.IsNullOrEmpty(e.VersionLocal)) return MensajeAlDia + "\nVersión instalada: " + e.VersionLocal;
                    return MensajeAlDia;
                case ResultadoActualizacion.AlDiaVersionDistinta:
                    icono = MessageBoxIcon.Information;
                    Version v1, v2;
                    // The detail is only added when both versions parse and the local one is
                    // higher. With equal, lower or unreadable versions, only the plain up-to-date
                    // message is shown.
                    if (Version.TryParse(e.VersionLocal ?? "", out v1) && Version.TryParse(e.VersionServidor ?? "", out v2) && v1 > v2)
                        return MensajeAlDia + "\nEste equipo tiene una versión distinta a la del servidor.\nVersión del equipo: " + e.VersionLocal + " — versión del servidor: " + e.VersionServidor + ".";
                    return MensajeAlDia;
                case ResultadoActualizacion.SinManifiesto:
                    return "No fue posible consultar el servidor de actualizaciones. Revise la conexión a internet e intente nuevamente.";
                case ResultadoActualizacion.SinNovedad:
                    icono = MessageBoxIcon.Information;
                    return "No hay una actualización aplicable para este equipo por ahora.";
                case ResultadoActualizacion.NoAutorizado:
                    return "El servicio rechazó la actualización: solo puede aplicarse desde una sesión iniciada directamente en este equipo.";
                case ResultadoActualizacion.Listo:
                    // "Listo" no llega a esta función desde el panel: pasa por la
                    // confirmación y el APPLY antes. Está cubierto por completitud.
                    icono = MessageBoxIcon.Information;
                    return "Hay una actualización lista para instalar.";
                default:
                {
                    // The code is sanitized again at display time, because EstadoActualizacion is
                    // public and could arrive with any text.
                    string c = SanearCodigo(e.Codigo);
                    return c.Length == 0 ? "No fue posible completar la actualización." : "No fue posible completar la actualización (" + c + ").";
                }
            }
        }

        private static bool EsResultadoSinPendientes(ResultadoActualizacion r)
        {
            return r == ResultadoActualizacion.AlDia ||
                   r == ResultadoActualizacion.AlDiaVersionDistinta ||
                   r == ResultadoActualizacion.SinNovedad;
        }

        public sealed class InfoRegresion
        {
            public bool Disponible { get; set; }
            public string VersionAnterior { get; set; }
            public string VersionActual { get; set; }
        }

        /// <summary>Saca de <c>STATUSJSON</c> lo que el ofrecimiento de retroceso necesita
        /// (<c>RegresionDisponible</c>, <c>VersionAnterior</c>, <c>VersionLocal</c>).</summary>
        public static InfoRegresion InterpretarRegresion(string respuestaStatusJson)
        {
            var info = new InfoRegresion();
            JObject jo = ParsearJson(respuestaStatusJson);
            if (jo == null) return info;
            // As with the other booleans, a non-boolean value counts as false.
            try { info.Disponible = jo["RegresionDisponible"] != null && (bool)jo["RegresionDisponible"]; } catch { info.Disponible = false; }
            info.VersionAnterior = SanearVersion((string)jo["VersionAnterior"]);
            info.VersionActual = SanearVersion((string)jo["VersionLocal"]);
            // A rollback without a known target version is never offered, even if the service
            // marks it as available.
            if (string.IsNullOrEmpty(info.VersionAnterior)) info.Disponible = false;
            return info;
        }

        public static string ConstruirOfertaRegresion(InfoRegresion reg)
        {
            // Defaults to the words "actual" and "anterior" when the versions are missing or
            // sanitizing empties them, so the text is always complete.
            string actual = SanearVersion(reg != null ? reg.VersionActual : null) ?? "actual";
            string anterior = SanearVersion(reg != null ? reg.VersionAnterior : null) ?? "anterior";
            return "¿La versión " + actual + " no funciona bien en este equipo? Puede volver a la versión anterior (" + anterior +
                   "). Solo cambia el programa de este equipo, no sus datos.\nBradaren se cerrará y volverá a abrirse. ¿Desea volver a la versión " + anterior + " ahora?";
        }

        /// <summary>Interpreta la respuesta de <c>ROLLBACK</c>.</summary>
        public static bool InterpretarRollback(string respuesta, out string mensaje)
        {
            mensaje = null;
            if (respuesta == null)
            {
                mensaje = "No se pudo contactar el servicio de actualización. Intente nuevamente.";
                return false;
            }
            var partes = respuesta.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string estado = partes.Length > 0 ? partes[0].ToUpperInvariant() : "";
            string codigo = partes.Length > 1 ? SanearCodigo(partes[1]) : "";
            // Only "OK ACEPTADO" is a success. A bare "OK" falls to the default and is reported as
            // a failure.
            if (estado == "OK" && codigo == "ACEPTADO") return true;
            switch (codigo)
            {
                case "SIN_VERSION_ANTERIOR":
                    mensaje = "Este equipo no tiene guardada una versión anterior a la que volver.";
                    break;
                case "INSTALACION_MODIFICADA":
                    mensaje = "Los archivos de Bradaren de este equipo cambiaron después de la última actualización (por ejemplo, por una reinstalación). No es seguro volver automáticamente: comuníquese con su proveedor del sistema.";
                    break;
                case "OPERACION_EN_CURSO":
                    mensaje = "Ya hay una actualización en curso en este equipo. Intente nuevamente en unos minutos.";
                    break;
                case "CMD_DESCONOCIDO":
                    // Un servicio anterior no reconoce el comando: se orienta a reinstalar.
                    mensaje = "El servicio de actualización de este equipo es anterior y no permite volver a la versión anterior. Reinstale Bradaren con el instalador nuevo.";
                    break;
                case "NO_AUTORIZADO":
                    mensaje = "El servicio rechazó la operación: solo puede pedirse desde una sesión iniciada directamente en este equipo.";
                    break;
                default:
                    mensaje = codigo.Length == 0
                        ? "No fue posible volver a la versión anterior."
                        : "No fue posible volver a la versión anterior (" + codigo + ").";
                    break;
            }
            return false;
        }

        private static async Task RegresarAsync(IWin32Window owner)
        {
            // Same order as APPLY: mark first, send next, and clear the mark if the service does
            // not accept.
            Interlocked.Exchange(ref _cerrandoPorActualizacion, 1);
            string msg;
            bool ok = InterpretarRollback(await EnviarAsync("ROLLBACK", TimeoutApplyMs).ConfigureAwait(true), out msg);
            if (ok)
            {
                Application.Exit();
            }
            else
            {
                Interlocked.Exchange(ref _cerrandoPorActualizacion, 0);
                Mostrar(owner, msg, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>Si el owner ya fue descartado, el mensaje se muestra sin owner.</summary>
        private static System.Windows.Forms.DialogResult Mostrar(IWin32Window owner, string texto, System.Windows.Forms.MessageBoxButtons botones, System.Windows.Forms.MessageBoxIcon icono)
        {
            // A disposed or closing owner would make showing the dialog fail. In that case, it is
            // shown without an owner.
            if (owner is Control c && (c.IsDisposed || c.Disposing)) owner = null;
            return DevExpress.XtraEditors.XtraMessageBox.Show(owner, texto, Titulo, botones, icono);
        }

        public sealed class InfoAtraso
        {
            public bool Atrasado { get; set; }
            public string Motivo { get; set; }
            public string VersionLocal { get; set; }
            public string VersionFeed { get; set; }
            public string IdEquipo { get; set; }
            public string Canal { get; set; }
        }

        /// <summary>Motivos de atraso cuando el servicio está detenido o deshabilitado: se
        /// asignan localmente cuando el pipe no contesta (<see cref="AtrasoSinServicio"/>).</summary>
        public const string MotivoServicioDetenido = "SERVICIO_DETENIDO";
        public const string MotivoServicioDeshabilitado = "SERVICIO_DESHABILITADO";

        /// <summary>Arma <see cref="InfoAtraso"/> desde un <c>STATUSJSON</c> del pipe
        /// <c>BradarenUpdater</c>. Solo lee — no toca estado.</summary>
        public static InfoAtraso InterpretarAtraso(string respuestaStatusJson)
        {
            var info = new InfoAtraso();
            JObject jo = ParsearJson(respuestaStatusJson);
            if (jo == null) return info;
            try { info.Atrasado = jo["Atrasado"] != null && (bool)jo["Atrasado"]; } catch { info.Atrasado = false; }
            info.Motivo = SanearCodigo((string)jo["MotivoAtraso"]);
            info.VersionLocal = SanearVersion((string)jo["VersionLocal"]);
            info.VersionFeed = SanearVersion((string)jo["VersionFeed"]);
            // The equipment ID and the channel use the version sanitizer, so they only keep
            // letters, digits, dots and hyphens up to 40 characters.
            info.IdEquipo = SanearVersion((string)jo["IdEquipo"]);
            info.Canal = SanearVersion((string)jo["Canal"]);
            // Sin motivo no hay atraso que avisar.
            if (string.IsNullOrEmpty(info.Motivo)) info.Atrasado = false;
            return info;
        }

        /// <summary>Texto explicativo de un motivo, para el aviso de atraso.</summary>
        public static string TextoMotivoAtraso(InfoAtraso info)
        {
            string ver = info != null ? SanearVersion(info.VersionFeed) : null;
            string verTxt = ver != null ? "la versión " + ver : "la versión nueva";
            // A null info ends up in the default case with an empty code and the generic text.
            switch (info != null ? info.Motivo : null)
            {
                case "VERSION_FALLIDA":
                    return "la instalación de " + verTxt + " no se completó y se deshizo; este equipo no la volverá a intentar solo.";
                case "REQUIERE_INTERVENCION":
                    return "una actualización quedó incompleta y el equipo necesita revisión técnica.";
                case "DESCARGA_O_VALIDACION":
                    return verTxt + " no se ha podido descargar o comprobar desde hace más de un día.";
                case "FEED_NO_AUTENTICO":
                    return "la información de actualizaciones del servidor no pasa la verificación de seguridad.";
                case "SIN_AVANCE":
                    return verTxt + " está publicada desde hace más de 3 días y no se ha podido instalar.";
                case MotivoServicioDetenido:
                    return "el servicio de actualizaciones de este equipo no está funcionando.";
                case MotivoServicioDeshabilitado:
                    return "el servicio de actualizaciones de este equipo está deshabilitado.";
                default:
                    string c = SanearCodigo(info != null ? info.Motivo : null);
                    return c.Length == 0 ? "no se pudo completar la actualización." : "no se pudo completar la actualización (" + c + ").";
            }
        }

        /// <summary>Texto del aviso, con saneado de todo lo variable.
        /// No muestra timestamps internos ni rutas de instalación.</summary>
        public static string ConstruirAvisoAtraso(InfoAtraso info)
        {
            string vLocal = SanearVersion(info != null ? info.VersionLocal : null);
            string vFeed = SanearVersion(info != null ? info.VersionFeed : null);
            string motivo = info != null ? info.Motivo : null;
            var sb = new StringBuilder();
            // With an unauthenticated feed, the versions are not shown because the published
            // version cannot be trusted.
            if (motivo == "FEED_NO_AUTENTICO")
                sb.Append("Bradaren no puede comprobar si hay actualizaciones.");
            else if (motivo == MotivoServicioDetenido || motivo == MotivoServicioDeshabilitado)
                sb.Append("Bradaren no se está actualizando en este equipo.");
            else
                sb.Append("Bradaren no pudo actualizarse.");
            if (vLocal != null && vFeed != null && motivo != "FEED_NO_AUTENTICO")
                sb.Append(" Este equipo tiene la versión ").Append(vLocal).Append(" y ya existe la versión ").Append(vFeed).Append('.');
            string idEquipo = SanearVersion(info != null ? info.IdEquipo : null);
            sb.Append("\n\nComuníquelo a su proveedor del sistema");
            if (idEquipo != null) sb.Append(" indicando el código de equipo ").Append(idEquipo);
            sb.Append(" y el motivo: ").Append(TextoMotivoAtraso(info));
            return sb.ToString();
        }

        /// <summary>Datos para soporte: sin texto del servidor copiado en crudo, sin secretos,
        /// sin rutas ni timestamps internos.</summary>
        public static string ConstruirDatosSoporte(InfoAtraso info, string equipo, DateTime ahora)
        {
            var sb = new StringBuilder();
            sb.Append("Bradaren - datos para soporte\r\n");
            sb.Append("Equipo: ").Append(equipo ?? "").Append("\r\n");
            sb.Append("Código de equipo: ").Append(SanearVersion(info != null ? info.IdEquipo : null) ?? "(desconocido)").Append("\r\n");
            sb.Append("Canal: ").Append(SanearVersion(info != null ? info.Canal : null) ?? "(desconocido)").Append("\r\n");
            sb.Append("Versión instalada: ").Append(SanearVersion(info != null ? info.VersionLocal : null) ?? "(desconocida)").Append("\r\n");
            sb.Append("Versión publicada: ").Append(SanearVersion(info != null ? info.VersionFeed : null) ?? "(desconocida)").Append("\r\n");
            // The reason code is written sanitized next to its explanation. With an empty reason,
            // the line starts with " - ".
            sb.Append("Motivo: ").Append(SanearCodigo(info != null ? info.Motivo : null)).Append(" - ").Append(TextoMotivoAtraso(info)).Append("\r\n");
            sb.Append("Fecha: ").Append(ahora.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture));
            return sb.ToString();
        }

        /// <summary>Clave dedup "YYYYMMDD|version|motivo" del aviso de atraso,
        /// para el marcador <c>%LOCALAPPDATA%\Bradaren\Marcas\aviso-atraso.dia</c>.</summary>
        public static string ClaveGloboAtraso(InfoAtraso info, DateTime hoy)
        {
            // Example: day 2024-03-05, feed 3.4.2, reason SIN_AVANCE gives
            // "20240305|3.4.2|SIN_AVANCE". The same day with another version or reason gives a
            // different key and warns again.
            return hoy.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "|" +
                   (SanearVersion(info != null ? info.VersionFeed : null) ?? "") + "|" +
                   SanearCodigo(info != null ? info.Motivo : null);
        }

        /// <summary>Marca el aviso del día si es el primero del día con esta misma clave.
        /// Si la marca no se puede escribir, no es seguro deduplicar: el aviso corre igual.</summary>
        public static bool TomarGloboAtrasoDeHoy(InfoAtraso info)
        {
            try
            {
                string clave = ClaveGloboAtraso(info, DateTime.Now);
                string carpeta = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Bradaren", "Marcas");
                string marca = Path.Combine(carpeta, "aviso-atraso.dia");
                // Only an exact match with the saved key suppresses the warning. A different key
                // overwrites the marker, so it only remembers the last key.
                if (File.Exists(marca) && File.ReadAllText(marca).Trim() == clave) return false;
                Directory.CreateDirectory(carpeta);
                File.WriteAllText(marca, clave);
                return true;
            }
            catch
            {
                // Any file error lets the warning through: it is preferable to repeat it rather
                // than lose it.
                return true;
            }
        }

        /// <summary>Consulta STATUSJSON y devuelve el aviso de atraso:
        /// lectura cruda del pipe + <see cref="InterpretarAtraso"/>. Solo lectura.</summary>
        public static InfoAtraso ConsultarAtraso()
        {
            // A 3 s limit instead of TimeoutCortoMs. A null result comes back as InfoAtraso with
            // Atrasado false.
            return InterpretarAtraso(Enviar("STATUSJSON", 3000));
        }

        /// <summary>El aviso es un único XtraMessageBox (Sí = copiar datos para soporte,
        /// No = cerrar), con el mismo lenguaje visual que el resto de Bradaren.</summary>
        public static void MostrarAvisoAtraso(IWin32Window owner, InfoAtraso info)
        {
            try
            {
                // Same owner check as Mostrar, but done here because this path calls
                // XtraMessageBox directly.
                if (owner is Control oc && (oc.IsDisposed || oc.Disposing)) owner = null;
                var args = new XtraMessageBoxArgs
                {
                    Owner = owner,
                    Caption = "Actualización con problemas",
                    Text = ConstruirAvisoAtraso(info),
                    Icon = System.Drawing.SystemIcons.Warning,
                    Buttons = new[] { System.Windows.Forms.DialogResult.Yes, System.Windows.Forms.DialogResult.No },
                    DefaultButtonIndex = 0
                };
                // The texts are changed on the buttons already created, matched by their
                // DialogResult. The Yes/No result is still what is compared below.
                args.Showing += (s, ev) =>
                {
                    foreach (Control ctl in ev.Form.Controls)
                    {
                        if (ctl is DevExpress.XtraEditors.SimpleButton sb)
                        {
                            if (sb.DialogResult == System.Windows.Forms.DialogResult.Yes) sb.Text = "Copiar datos para soporte";
                            else if (sb.DialogResult == System.Windows.Forms.DialogResult.No) sb.Text = "Cerrar";
                        }
                    }
                };
                if (DevExpress.XtraEditors.XtraMessageBox.Show(args) != System.Windows.Forms.DialogResult.Yes) return;

                string datos = ConstruirDatosSoporte(info, Environment.MachineName, DateTime.Now);
                try
                {
                    // If the clipboard is not available, the catch shows the data in a dialog so
                    // it can be copied by hand.
                    System.Windows.Forms.Clipboard.SetText(datos);
                    DevExpress.XtraEditors.XtraMessageBox.Show(owner,
                        "Los datos quedaron copiados. Péguelos en el mensaje a su proveedor del sistema.",
                        "Actualización con problemas", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
                catch
                {
                    DevExpress.XtraEditors.XtraMessageBox.Show(owner, datos, "Datos para soporte",
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
            }
            catch (Exception) { }
        }

        // --- Arranque del servicio: cuando está detenido se intenta arrancarlo, de forma
        // --- acotada: como máximo MaxIntentosArranquePorSesion intentos por proceso, con
        // --- PausaEntreIntentosArranque entre uno y otro, y ninguno más tras un acceso denegado.

        public enum EstadoServicio
        {
            /// <summary>No se pudo consultar el estado (p. ej. falta de acceso al SCM).</summary>
            Desconocido,
            NoInstalado,
            Deshabilitado,
            Detenido,
            Pendiente,
            Corriendo
        }

        public enum ResultadoArranque
        {
            Intentar,
            /// <summary>El pipe respondió tras arrancar el servicio.</summary>
            Arrancado,
            /// <summary>Ya está corriendo.</summary>
            YaCorriendo,
            NoInstalado,
            Deshabilitado,
            Pendiente,
            SinPermiso,
            /// <summary>Detenido pero no se intenta: se agotaron los intentos, o no
            /// pasaron los 5 minutos del intento anterior.</summary>
            Limite,
            Fallo,
            OtraInstancia
        }

        /// <summary>Piso entre dos intentos de arranque consecutivos: 5 minutos.</summary>
        public static readonly TimeSpan PausaEntreIntentosArranque = TimeSpan.FromMinutes(5);

        public const int MaxIntentosArranquePorSesion = 3;
        private static int _intentosArranque;
        private static DateTime? _ultimoIntentoArranqueUtc;
        private static bool _arranqueDenegado;

        private const string NombreMutexArranque = "Local\\BradarenArrancarUpdater";

        /// <summary>Traduce <c>ServiceControllerStatus</c> a la enumeración propia, sin mezclar
        /// tipos de System.ServiceProcess en el resto.</summary>
        public static EstadoServicio ConsultarEstadoServicio()
        {
            try
            {
                using (var sc = new ServiceController(NombreServicio))
                {
                    // StartType is checked before Status, so a disabled service is reported as
                    // disabled even if it happens to be stopped.
                    if (TipoInicio(sc) == ServiceStartMode.Disabled)
                        return EstadoServicio.Deshabilitado;
                    switch (sc.Status)
                    {
                        case ServiceControllerStatus.Stopped: return EstadoServicio.Detenido;
                        case ServiceControllerStatus.Running: return EstadoServicio.Corriendo;
                        // Any transitional state (starting, stopping, pausing) counts as pending,
                        // and no start is attempted.
                        default: return EstadoServicio.Pendiente;
                    }
                }
            }
            catch (InvalidOperationException ioe) when (!(ioe.InnerException is Win32Exception w32 && w32.NativeErrorCode == 5))
            {
                // ServiceController throws InvalidOperationException when the service does not
                // exist, and that case is treated as not installed. Access denied and other
                // exceptions give Desconocido.
                return EstadoServicio.NoInstalado;
            }
            catch
            {
                return EstadoServicio.Desconocido;
            }
        }

        /// <summary>Lee <c>StartType</c> en un método aparte: si el runtime no lo trae (Mono), la
        /// falta se lanza al llamarlo, dentro del <c>try</c> de <see cref="ConsultarEstadoServicio"/>.</summary>
        private static ServiceStartMode TipoInicio(ServiceController sc) { return sc.StartType; }

        /// <summary>Decide si corresponde intentar el arranque, sin tocar el SCM.
        /// Solo intenta con el servicio detenido. El resto (no instalado, deshabilitado,
        /// pendiente de transición, estado no determinable) clasifica sin reintentar.</summary>
        public static ResultadoArranque DecidirArranque(EstadoServicio estado, int intentos, DateTime? ultimoUtc, bool denegado, DateTime ahoraUtc)
        {
            switch (estado)
            {
                case EstadoServicio.Corriendo: return ResultadoArranque.YaCorriendo;
                case EstadoServicio.NoInstalado: return ResultadoArranque.NoInstalado;
                case EstadoServicio.Deshabilitado: return ResultadoArranque.Deshabilitado;
                case EstadoServicio.Pendiente: return ResultadoArranque.Pendiente;
                // An unknown state maps to Fallo without a start being attempted.
                case EstadoServicio.Desconocido: return ResultadoArranque.Fallo;
            }
            // Detenido.
            if (denegado) return ResultadoArranque.SinPermiso;
            if (intentos >= MaxIntentosArranquePorSesion) return ResultadoArranque.Limite;
            // Example: previous attempt at 10:00 UTC. At 10:04 it returns Limite; from 10:05 on it
            // may try again, as long as fewer than 3 attempts have been made.
            if (ultimoUtc.HasValue && (ahoraUtc - ultimoUtc.Value) < PausaEntreIntentosArranque)
                return ResultadoArranque.Limite;
            return ResultadoArranque.Intentar;
        }

        /// <summary>Intento acotado de arrancar el servicio cuando está detenido, de a una
        /// instancia por vez gracias a un mutex. No reintenta en segundo plano; un fallo no
        /// muestra nada ni escribe en ningún log: queda solo en el estado de la sesión.</summary>
        public static ResultadoArranque IntentarArrancarServicio()
        {
            Mutex mutex = null;
            bool tomado = false;
            try
            {
                mutex = new Mutex(false, NombreMutexArranque);
                // WaitOne(0) does not wait. If another process holds the mutex, this one gives up
                // with OtraInstancia instead of queuing.
                try { tomado = mutex.WaitOne(0); }
                catch (AbandonedMutexException) { tomado = true; }
                if (!tomado) return ResultadoArranque.OtraInstancia;

                ResultadoArranque r = DecidirArranque(ConsultarEstadoServicio(), _intentosArranque, _ultimoIntentoArranqueUtc, _arranqueDenegado, DateTime.UtcNow);
                if (r != ResultadoArranque.Intentar) return r;

                // Se cuenta el intento antes de pedir el arranque: también cuando falla,
                // así un servicio que se niega a arrancar no se reintenta en bucle
                // (hasta MaxIntentosArranquePorSesion en total).
                _intentosArranque++;
                _ultimoIntentoArranqueUtc = DateTime.UtcNow;
                try
                {
                    using (var sc = new ServiceController(NombreServicio))
                    {
                        sc.Start();
                        // If it does not reach Running in 30 s, WaitForStatus throws a timeout,
                        // which the generic catch turns into Fallo.
                        sc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                    }
                    // Running no garantiza que el pipe ya atienda: hasta 10 consultas
                    // STATUS, una por segundo, cortando en la primera que responda.
                    for (int i = 0; i < 10; i++)
                    {
                        if (Enviar("STATUS", 2000) != null)
                            return ResultadoArranque.Arrancado;
                        Thread.Sleep(1000);
                    }
                    return ResultadoArranque.Fallo;
                }
                catch (InvalidOperationException ioe) when (ioe.InnerException is Win32Exception w32 && w32.NativeErrorCode == 5)
                {
                    _arranqueDenegado = true;
                    return ResultadoArranque.SinPermiso;
                }
                catch
                {
                    return ResultadoArranque.Fallo;
                }
            }
            catch
            {
                return ResultadoArranque.Fallo;
            }
            finally
            {
                // It is only released if this thread owns it: ReleaseMutex without ownership would
                // throw.
                if (tomado)
                {
                    try { mutex.ReleaseMutex(); }
                    catch { }
                }
                mutex?.Dispose();
            }
        }

        /// <summary>Lee el bloque <c>Updater</c> (<c>Canal</c> y <c>BaseUrl</c>) del
        /// <c>appsettings.json</c> del servicio. Si el bloque o cualquiera de los dos campos
        /// faltan o el saneado los rechaza, la consulta directa del feed queda deshabilitada.</summary>
        public static bool LeerConfiguracionUpdater(string json, out string canal, out string baseUrl)
        {
            canal = null;
            baseUrl = null;
            JObject root = ParsearJson(json);
            JToken upd = root != null ? root["Updater"] : null;
            if (upd == null) return false;
            canal = SanearVersion((string)upd["Canal"]);
            string rawUrl = (string)upd["BaseUrl"];
            if (string.IsNullOrWhiteSpace(canal) || string.IsNullOrWhiteSpace(rawUrl)) return false;
            Uri uri;
            // Only absolute https addresses are accepted. http or relative addresses disable the
            // feed query.
            if (!Uri.TryCreate(rawUrl.Trim(), UriKind.Absolute, out uri) || uri.Scheme != Uri.UriSchemeHttps) return false;
            // Solo scheme://host[:puerto]: nunca path/user-info ni el texto crudo.
            baseUrl = uri.GetLeftPart(UriPartial.Authority);
            return true;
        }

        public sealed class InfoFeedPublico
        {
            public string Canal { get; set; }
            public string Version { get; set; }
            public DateTime? PublicadoUtc { get; set; }
        }

        /// <summary>Parseo de <c>latest.json</c> (<c>{ version, publishedAtUtc }</c>) con los
        /// mismos criterios de saneado que el resto del módulo (<see cref="SanearVersion"/>).
        /// Si falta la fecha, el registro sirve igual; sin versión, <c>null</c>.</summary>
        public static InfoFeedPublico InterpretarFeedPublico(string json, string canal)
        {
            JObject jo = ParsearJson(json);
            if (jo == null) return null;
            var f = new InfoFeedPublico { Canal = canal, Version = SanearVersion((string)jo["version"]) };
            // The date is normalized to UTC so it can be subtracted from ahoraUtc. An unreadable
            // date leaves it null without discarding the record.
            try { f.PublicadoUtc = jo["publishedAtUtc"] != null ? (DateTime?)jo["publishedAtUtc"].ToObject<DateTime>().ToUniversalTime() : null; }
            catch { f.PublicadoUtc = null; }
            // A feed with no valid version returns null, just like a failed read.
            return f.Version != null ? f : null;
        }

        /// <summary>Consulta directa del feed público: lee el <c>appsettings.json</c> del
        /// servicio, construye la URL del <c>latest.json</c> del canal y hace un <c>GET</c> con
        /// timeout de 10 s. <c>null</c> ante cualquier falta o error.</summary>
        public static InfoFeedPublico ConsultarFeedPublico()
        {
            try
            {
                string cfg = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Updater", "appsettings.json");
                if (!File.Exists(cfg)) return null;
                string canal, baseUrl;
                if (!LeerConfiguracionUpdater(File.ReadAllText(cfg), out canal, out baseUrl)) return null;
                // The channel is escaped as a path segment. It is already sanitized, but escaping
                // keeps it from altering the URL.
                var req = (HttpWebRequest)WebRequest.Create(baseUrl + "/" + Uri.EscapeDataString(canal) + "/latest.json");
                req.Timeout = 10000;
                req.ReadWriteTimeout = 10000;
                using (var resp = (HttpWebResponse)req.GetResponse())
                using (var sr = new StreamReader(resp.GetResponseStream(), System.Text.Encoding.UTF8))
                    return InterpretarFeedPublico(sr.ReadToEnd(), canal);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>Atraso evaluado localmente cuando el pipe no contesta: si el feed no es más
        /// nuevo que la versión instalada, al día; si es más nuevo y la publicación no tiene
        /// menos de 24 h, atraso; si no se puede determinar el feed, ningún aviso falso.</summary>
        public static InfoAtraso AtrasoSinServicio(InfoFeedPublico feed, string versionLocal, bool deshabilitado, DateTime ahoraUtc)
        {
            var info = new InfoAtraso { VersionLocal = SanearVersion(versionLocal) };
            Version vFeed;
            // Without a parseable feed version, an InfoAtraso with Atrasado false is returned: no
            // warning is ever raised without data.
            if (feed == null || feed.Version == null || !Version.TryParse(feed.Version, out vFeed)) return info;
            Version vLocal;
            // If the local version is missing or does not parse, the check is skipped and any
            // valid feed counts as newer.
            if (Version.TryParse(versionLocal ?? "", out vLocal) && vFeed <= vLocal) return info;
            // Example: published 10 hours ago, no warning; 30 hours ago, warning. With no date,
            // the 24 h margin is not applied.
            if (feed.PublicadoUtc.HasValue && (ahoraUtc - feed.PublicadoUtc.Value) < TimeSpan.FromHours(24)) return info;
            info.Atrasado = true;
            info.VersionFeed = feed.Version;
            info.Canal = feed.Canal;
            info.Motivo = deshabilitado ? MotivoServicioDeshabilitado : MotivoServicioDetenido;
            return info;
        }

        /// <summary>Lee la línea <c>VersionActual = &lt;versión&gt;</c> de <c>version.cfg</c>,
        /// junto al EXE. Devuelve la versión saneada o <c>null</c> si el archivo no existe o la
        /// clave falta.</summary>
        public static string LeerVersionInstalada()
        {
            try
            {
                string cfg = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "version.cfg");
                if (!File.Exists(cfg)) return null;
                foreach (string linea in File.ReadAllLines(cfg))
                {
                    string t = linea.Trim();
                    // The first line whose name starts this way wins, even if it is longer, such
                    // as "VersionActualX". The value is whatever follows the first "=".
                    if (t.StartsWith("VersionActual", StringComparison.OrdinalIgnoreCase) && t.Contains("="))
                    {
                        string rawVersion = t.Substring(t.IndexOf('=') + 1);
                        return SanearVersion(rawVersion);
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>Resolución del atraso al iniciar: pipe vivo → consulta al servicio
        /// (<see cref="ConsultarAtraso"/>); si no responde → un arranque acotado
        /// (<see cref="IntentarArrancarServicio"/>) y, si arranca, consulta al servicio; si no,
        /// consulta local del feed (<see cref="ConsultarFeedPublico"/> +
        /// <see cref="AtrasoSinServicio"/>). No usa DevExpress: puede correr en un hilo de
        /// trabajo.</summary>
        public static InfoAtraso EvaluarAtrasoAlIniciar()
        {
            bool vivo = Enviar("STATUS", TimeoutCortoMs) != null;
            if (!vivo)
            {
                // There is only a single start attempt here. It may wait up to 30 s plus about 10
                // s of STATUS checks, so it should not run on the drawing thread.
                if (IntentarArrancarServicio() == ResultadoArranque.Arrancado)
                    vivo = true;
            }
            if (vivo) return ConsultarAtraso();
            // The state is queried again after the failed start, so that a disabled service
            // reports its specific reason.
            var estado = ConsultarEstadoServicio();
            return AtrasoSinServicio(ConsultarFeedPublico(), LeerVersionInstalada(),
                estado == EstadoServicio.Deshabilitado, DateTime.UtcNow);
        }
    }
}
