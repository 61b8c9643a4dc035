/*
 * Exercises the support agent in process. The desk form requests support, shows a code, asks for
 * consent and streams JPEG captures to a technician socket, and the technician console logs in
 * with two factors and draws the remote screen. All forms run on one background STA thread that
 * runs each queued form with Application.Run in turn. The test thread reaches the forms through
 * Control.Invoke and polls with Esperar, which retries for thirty seconds. Other tests start the
 * agent executable twice to check launch forwarding, drive the launch pipe through reflection, and
 * check that bad arguments and bad configuration files are refused.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using TorsaTor.Core;
using TorsaTor.Desktop;
using Xunit;

namespace TorsaTor.Tests
{
    public class AgentTests
    {
        [Fact]
        public void PideSoporteMuestraElCodigoYTrasElConsentimientoEnviaCapturas()
        {
            var form = AbrirAgente();
            // The technician socket joins with the code read from the form.
            var codigo = PedirSoporte(form);
            using var tecnico = Soporte.Unirse(codigo).Result;
            // Yes answers the consent dialog; from then on the socket receives a text message
            // followed by captures.
            Responder(DialogResult.Yes);

            // The first message is text granting control, and the second must be a capture.
            Assert.Contains("\"control\":true", Soporte.Texto(Soporte.Recibir(tecnico).Result.Datos));
            AssertCaptura(Soporte.Recibir(tecnico).Result);
            // El equipo no puede aplicar la entrada aquí: lo dice y la sesión sigue.
            tecnico.SendAsync(new ArraySegment<byte>(Protocol.Encode(new WireMessage("input", X: 100, Y: 100, Action: "move"))),
                WebSocketMessageType.Text, true, CancellationToken.None).Wait();
            Esperar(() => EnRegistro("No se puede aplicar teclado y ratón"));
            AssertCaptura(Soporte.Recibir(tecnico).Result);

            // Closing the technician socket ends the session. The form leaves Busy before it is
            // closed, and Outcome then reads Completed.
            tecnico.CloseAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None).Wait();
            Esperar(() => EnUi(form, () => !form.Busy));
            Cerrar(form);
            Assert.Equal(AgentExitCode.Completed, form.Outcome);
        }

        [Fact]
        public void SiElEquipoRechazaElTecnicoNoRecibeCapturas()
        {
            var form = AbrirAgente();
            using var tecnico = Soporte.Unirse(PedirSoporte(form)).Result;
            Responder(DialogResult.No);

            // After No, the technician gets only a text message containing closed, and the form's
            // Outcome becomes Denied.
            Assert.Contains("\"closed\"", Soporte.Texto(Soporte.Recibir(tecnico).Result.Datos));
            Esperar(() => EnUi(form, () => !form.Busy));
            Cerrar(form);
            Assert.Equal(AgentExitCode.Denied, form.Outcome);
        }

        [Fact]
        public void LaConsolaEntraConDosFactoresSeConectaConElCodigoYDibujaLaPantallaDelEquipo()
        {
            var agente = AbrirAgente();
            var codigo = PedirSoporte(agente);
            // La consola del técnico, como examples/TorsaTorConsola, en el mismo hilo de ventanas.
            var consola = EnUi(agente, () => { var f = new DeskForm(false); f.Show(); return f; });
            // The status label is the only LabelControl docked at the bottom, and later waits read
            // its Text.
            var estado = EnUi(consola, () => Controles(consola).OfType<LabelControl>().Single(l => l.Dock == DockStyle.Bottom));
            EnUi(consola, () =>
            {
                // The four text fields are taken in the depth-first order of Controles: server
                // URL, user, password, one-time code. Reordering the console's controls changes
                // which field gets which value.
                var campos = Controles(consola).OfType<TextEdit>().ToList();
                campos[0].Text = Soporte.Url;
                campos[1].Text = "soporte";
                campos[2].Text = "clave-tecnico";
                campos[3].Text = Soporte.Totp();
                Controles(consola).OfType<SimpleButton>().Single(b => b.Text == "Entrar").PerformClick();
                return 0;
            });
            // Login counts as complete when the status starts with the connected-technician text.
            Esperar(() => EnUi(consola, () => estado.Text.StartsWith("Técnico soporte conectado")));
            EnUi(consola, () =>
            {
                // The last TextEdit in traversal order takes the support code.
                Controles(consola).OfType<TextEdit>().Last().Text = codigo;
                Controles(consola).OfType<SimpleButton>().Single(b => b.Text == "Conectar").PerformClick();
                return 0;
            });
            Responder(DialogResult.Yes);

            var lienzo = EnUi(consola, () => Controles(consola).OfType<RemoteCanvas>().Single());
            // Sin captura el lienzo queda negro; con ella dibuja las ventanas del equipo.
            Esperar(() => EnUi(consola, () =>
            {
                using var imagen = new System.Drawing.Bitmap(lienzo.Width, lienzo.Height);
                lienzo.DrawToBitmap(imagen, new System.Drawing.Rectangle(0, 0, imagen.Width, imagen.Height));
                // Samples every eighth pixel in both directions and stops at the first one that is
                // not black.
                for (var x = 0; x < imagen.Width; x += 8)
                    for (var y = 0; y < imagen.Height; y += 8)
                        if (imagen.GetPixel(x, y).ToArgb() != System.Drawing.Color.Black.ToArgb()) return true;
                return false;
            }));
            // The console closes first. The test then waits for the agent to leave Busy before
            // closing the agent's form, which also ends the Application.Run on the UI thread.
            Cerrar(consola);
            Esperar(() => EnUi(agente, () => !agente.Busy));
            Cerrar(agente);
        }

        [Fact]
        public void UnSegundoArranqueEntregaSusParametrosAlPrimero()
        {
            // Builds a separate agent folder with every DLL and each TorsaTor.Agent.exe* file from
            // the test output, plus agent.json, and runs both agents from there.
            Soporte.Preparar();
            var carpeta = Path.Combine(Soporte.Carpeta, "agente");
            Directory.CreateDirectory(carpeta);
            var origen = Path.GetDirectoryName(typeof(AgentTests).Assembly.Location);
            foreach (var f in Directory.GetFiles(origen, "*.dll").Concat(Directory.GetFiles(origen, "TorsaTor.Agent.exe*")))
                File.Copy(f, Path.Combine(carpeta, Path.GetFileName(f)), true);
            EscribirConfiguracion(Path.Combine(carpeta, "agent.json"));
            // Local helper that starts mono in that folder with the given arguments.
            Process Agente(string args) => Process.Start(new ProcessStartInfo("mono", "TorsaTor.Agent.exe " + args) { WorkingDirectory = carpeta, UseShellExecute = false });

            using var primero = Agente("");
            try
            {
                // The first agent counts as up once some log file contains its pid, and one more
                // second passes before the second launch.
                Esperar(() => EnRegistro("(pid " + primero.Id + ","));
                Thread.Sleep(1000);
                using var segundo = Agente("--request --empresa ACME");
                // The second launch must exit within sixty seconds with the Forwarded code while
                // the first keeps running.
                Assert.True(segundo.WaitForExit(60000));
                Assert.Equal((int)AgentExitCode.Forwarded, segundo.ExitCode);
                Assert.False(primero.HasExited);
            }
            finally
            {
                // The first agent is killed and awaited before its folder is deleted.
                primero.Kill();
                primero.WaitForExit();
                Directory.Delete(carpeta, true);
            }
        }

        [Fact]
        public void UnClienteQueCallaNoDejaAlResidenteSinTuberia()
        {
            // LaunchPipe is reached by name through reflection, and passing true makes an
            // unresolved type throw at once.
            var tuberia = Type.GetType("TorsaTor.Agent.LaunchPipe, TorsaTor.Agent", true);
            var recibidas = new System.Collections.Concurrent.BlockingCollection<AgentLaunch>();
            using var parar = new CancellationTokenSource();
            // ServeAsync is static and takes a callback and a cancellation token. Each launch it
            // accepts is added to recibidas.
            var servidor = (System.Threading.Tasks.Task)tuberia.GetMethod("ServeAsync")
                .Invoke(null, new object[] { (Action<AgentLaunch>)recibidas.Add, parar.Token });

            // Conecta y no escribe: la lectura del residente agota su plazo de 3 segundos.
            using (var mudo = new System.IO.Pipes.NamedPipeClientStream(".", LaunchForwarding.PipeName(Process.GetCurrentProcess().SessionId), System.IO.Pipes.PipeDirection.InOut))
            {
                // Four seconds of silence outlast the server's read limit. Disposing the client
                // then drops the connection.
                mudo.Connect(10000);
                Thread.Sleep(4000);
            }

            // TryForward must return true and ACME must arrive within ten seconds, which shows the
            // server still accepts connections after the silent client.
            Assert.True((bool)tuberia.GetMethod("TryForward").Invoke(null, new object[] { new[] { "--request", "--empresa", "ACME" } }));
            Assert.True(recibidas.TryTake(out var entregada, 10000));
            Assert.Equal("ACME", entregada.Empresa);

            // Apagado con un cliente a medias: el bucle sale.
            using var otro = new System.IO.Pipes.NamedPipeClientStream(".", LaunchForwarding.PipeName(Process.GetCurrentProcess().SessionId), System.IO.Pipes.PipeDirection.InOut);
            otro.Connect(10000);
            // Cancelling while a client is connected and silent must let ServeAsync finish within
            // ten seconds.
            parar.Cancel();
            Assert.True(servidor.Wait(10000));
        }

        /// <summary>
        /// Each row breaks a different rule: a company without --request, a repeated flag, a blank
        /// user, a value with a line break, a flag without its value, and an unknown option.
        /// </summary>
        [Theory]
        [InlineData("--empresa", "ACME")]
        [InlineData("--request", "--request")]
        [InlineData("--request", "--usuario", " ")]
        [InlineData("--request", "--sucursal", "a\nb")]
        [InlineData("--request", "--empresa")]
        [InlineData("--ventana")]
        public void LosParametrosInvalidosSeRechazan(params string[] args) =>
            Assert.Throws<ArgumentException>(() => AgentLaunch.Parse(args));

        [Fact]
        public void LaBandejaNoSeReenvia()
        {
            // --tray is refused on decode, while a request round-trips with its company.
            Assert.Throws<ArgumentException>(() => LaunchForwarding.Decode(LaunchForwarding.Encode(new[] { "--tray" })));
            Assert.Equal("ACME", LaunchForwarding.Decode(LaunchForwarding.Encode(new[] { "--request", "--empresa", "ACME" })).Empresa);
        }

        [Theory]
        [InlineData("{\"serverUrl\":\"http://127.0.0.1:5084\",\"enrollmentKey\":\"" + Soporte.ClaveEnrolamiento + "\"}")]
        [InlineData("{\"serverUrl\":\"https://127.0.0.1:5084/ruta\",\"enrollmentKey\":\"" + Soporte.ClaveEnrolamiento + "\"}")]
        [InlineData("{\"serverUrl\":\"https://127.0.0.1:5084\",\"enrollmentKey\":\"corta\"}")]
        [InlineData("{\"serverUrl\":\"https://127.0.0.1:5084\",\"enrollmentKey\":\"" + Soporte.ClaveEnrolamiento + "\",\"otro\":1}")]
        public void LaConfiguracionInvalidaSeRechaza(string json)
        {
            var archivo = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
            File.WriteAllText(archivo, json);
            // The temporary file is deleted whether or not the assertion passes.
            try { Assert.Throws<InvalidDataException>(() => AgentConfiguration.Load(archivo)); }
            finally { File.Delete(archivo); }
        }

        /// <summary>
        /// Reads every file in the agent's log folder in full, and returns false while the folder
        /// does not exist.
        /// </summary>
        private static bool EnRegistro(string texto) =>
            Directory.Exists(AgentLog.Folder) && Directory.GetFiles(AgentLog.Folder).Any(f => File.ReadAllText(f).Contains(texto));

        private static void EscribirConfiguracion(string archivo) =>
            File.WriteAllText(archivo, "{\"serverUrl\":\"" + Soporte.Url + "\",\"enrollmentKey\":\"" + Soporte.ClaveEnrolamiento + "\"}");

        // Mono enlaza el contexto de sincronización de WinForms al primer hilo de ventanas: todas
        // las ventanas de estas pruebas corren, una tras otra, en el mismo hilo STA.
        private static readonly System.Collections.Concurrent.BlockingCollection<Func<Form>> Ventanas = IniciarHiloUi();

        private static System.Collections.Concurrent.BlockingCollection<Func<Form>> IniciarHiloUi()
        {
            var cola = new System.Collections.Concurrent.BlockingCollection<Func<Form>>();
            // Application.Run blocks until its form closes, so queued forms open one at a time,
            // and a form queued while another is open waits until Cerrar closes the first.
            // IsBackground lets the test process exit while the loop is still waiting.
            var ui = new Thread(() => { foreach (var crear in cola.GetConsumingEnumerable()) Application.Run(crear()); }) { IsBackground = true };
            // WinForms needs a single-threaded apartment for its UI thread.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            return cola;
        }

        // Como ShowDesk del Agent: agent.json y la ventana con Application.Run.
        private static DeskForm AbrirAgente()
        {
            Soporte.Preparar();
            var archivo = Path.Combine(Soporte.Carpeta, "agent.json");
            EscribirConfiguracion(archivo);
            var configuracion = AgentConfiguration.Load(archivo);
            DeskForm form = null;
            var mostrado = new ManualResetEventSlim();
            // The factory runs on the UI thread, where it assigns the form, and Shown signals the
            // waiting test thread.
            Ventanas.Add(() =>
            {
                form = new DeskForm(true, configuracion.ServerUrl, configuracion.EnrollmentKey);
                form.Shown += (_, _) => mostrado.Set();
                return form;
            });
            // Fails if the form is not shown within thirty seconds, for example while an earlier
            // form is still open on the UI thread.
            Assert.True(mostrado.Wait(30000));
            return form;
        }

        // El usuario permite teclado y ratón, pide soporte y lee el código de 9 dígitos.
        private static string PedirSoporte(DeskForm form)
        {
            EnUi(form, () =>
            {
                // Single fails unless the form holds exactly one CheckEdit and exactly one button
                // with that text.
                Controles(form).OfType<CheckEdit>().Single().Checked = true;
                Controles(form).OfType<SimpleButton>().Single(b => b.Text == "Solicitar soporte").PerformClick();
                return 0;
            });
            // FirstOrDefault gives null until some control's text passes Protocol.ValidCode, and
            // Esperar keeps polling while the result is null.
            return Esperar(() => EnUi(form, () => Controles(form).Select(c => c.Text).FirstOrDefault(Protocol.ValidCode)));
        }

        // La respuesta del usuario en el diálogo de consentimiento del Agent.
        private static void Responder(DialogResult respuesta) => Esperar(() =>
        {
            // Finds the consent dialog by its title among all open forms. Until the dialog appears
            // the lookup gives null and Esperar retries.
            var dialogo = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Autorizar soporte");
            // Picks the first standard Button whose DialogResult matches the wanted answer and
            // clicks it on the dialog's thread. Returning the button ends the wait.
            var boton = dialogo == null ? null : EnUi(dialogo, () => Controles(dialogo).OfType<Button>().First(b => b.DialogResult == respuesta));
            if (boton != null) EnUi(dialogo, () => { boton.PerformClick(); return 0; });
            return boton;
        });

        private static void AssertCaptura((WebSocketMessageType Tipo, byte[] Datos) mensaje)
        {
            Assert.Equal(WebSocketMessageType.Binary, mensaje.Tipo);
            // 0xFF 0xD8 is the JPEG start-of-image marker, and the length check comes before the
            // two index reads.
            Assert.True(mensaje.Datos.Length > 2 && mensaje.Datos[0] == 0xFF && mensaje.Datos[1] == 0xD8, "no es JPEG");
        }

        private static void Cerrar(DeskForm form)
        {
            // Close runs on the UI thread. Waiting for IsDisposed confirms the form is gone, which
            // for a form run by Application.Run also ends that loop and frees the thread for the
            // next queued form.
            EnUi(form, () => { form.Close(); return 0; });
            Esperar(() => form.IsDisposed);
        }

        /// <summary>
        /// Depth-first, pre-order: each control is followed by all of its descendants before its
        /// next sibling. This sets the order that the field lookups above rely on.
        /// </summary>
        private static IEnumerable<Control> Controles(Control raiz) =>
            raiz.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controles(c)));

        /// <summary>
        /// Invoke runs the delegate on the thread that owns the control and blocks until it
        /// returns; the boxed result is cast back to T.
        /// </summary>
        private static T EnUi<T>(Control control, Func<T> accion) => (T)control.Invoke(accion);

        /// <summary>
        /// Polls every 200 ms for up to thirty seconds. A bool result must be true, and any other
        /// result must be non-null. On timeout the message identifies which call was waiting.
        /// </summary>
        private static T Esperar<T>(Func<T> condicion, [System.Runtime.CompilerServices.CallerLineNumber] int linea = 0)
        {
            var fin = DateTime.UtcNow.AddSeconds(30);
            while (true)
            {
                var valor = condicion();
                if (valor is bool b ? b : valor != null) return valor;
                if (DateTime.UtcNow > fin) throw new TimeoutException("La condición de la línea " + linea + " no se cumplió a tiempo.");
                Thread.Sleep(200);
            }
        }
    }
}
