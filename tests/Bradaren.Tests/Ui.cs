using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using AplicacionContable;
using DBAccess;
using DevExpress.XtraEditors;
using Entidades.Client;
using Xunit;

// WinForms bajo Mono: un solo hilo de interfaz a la vez.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Bradaren.Tests
{
    /// <summary>
    /// Corre cada prueba en un hilo de interfaz propio (con su contexto WinForms, como la aplicación),
    /// con DBDatos en modo silencioso. Cierra cada ventana modal que aparezca y la anota en Dialogos
    /// ("Tipo: texto"); los cuadros de mensaje se contestan con su primer botón (OK / Sí).
    /// Las excepciones que escapan de un evento quedan en Excepciones.
    /// </summary>
    internal sealed class Ui
    {
        public const string Usuario = "admin", Clave = "clave123", Empresa = "1";
        /// <summary>El mensaje de conexión de DBDatos: SQL Server no corre en estas máquinas.</summary>
        public const string SinConexionSql = "ConnectionString property has not been initialized";

        public readonly List<string> Dialogos = new List<string>();
        public readonly List<Exception> Excepciones = new List<Exception>();

        static Ui()
        {
            ServiceLocator.Configurar("http://127.0.0.1:5080/");
        }

        // Un único hilo de interfaz para todas las pruebas: bajo Mono el contexto WinForms envía sus
        // continuaciones al primer hilo que lo creó.
        private static readonly BlockingCollection<Action> Cola = new BlockingCollection<Action>();
        private static readonly Thread HiloUi = IniciarHiloUi();

        private static Thread IniciarHiloUi()
        {
            var hilo = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                foreach (var accion in Cola.GetConsumingEnumerable()) accion();
            }) { IsBackground = true };
            hilo.SetApartmentState(ApartmentState.STA);
            hilo.Start();
            return hilo;
        }

        public static void Correr(Action<Ui> prueba)
        {
            Exception error = null;
            using (var listo = new ManualResetEventSlim())
            {
                Cola.Add(() =>
                {
                    UiAmbient.ModoSilencioso = true;
                    var ui = new Ui();
                    ThreadExceptionEventHandler anotar = (s, e) => ui.Excepciones.Add(e.Exception);
                    Application.ThreadException += anotar;
                    var cerrador = new System.Windows.Forms.Timer { Interval = 100 };
                    cerrador.Tick += (s, e) => ui.CerrarModales();
                    cerrador.Start();
                    try { prueba(ui); }
                    catch (Exception ex) { error = ex; }
                    finally
                    {
                        cerrador.Stop();
                        Application.ThreadException -= anotar;
                        foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) f.Dispose();
                        listo.Set();
                    }
                });
                listo.Wait();
            }
            if (error != null) throw new Exception(error.Message, error);
        }

        private void CerrarModales()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
            {
                Dialogos.Add(f.GetType().Name + ": " + string.Join(" ", f.Controls.OfType<Label>().Select(l => l.Text)));
                if (f.GetType() == typeof(XtraForm)) f.Controls.OfType<SimpleButton>().First().PerformClick();
                else f.DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>Procesa mensajes hasta que la condición se cumpla (o pase el tiempo).</summary>
        public static void Esperar(Func<bool> condicion, int ms = 20000)
        {
            var reloj = Stopwatch.StartNew();
            while (!condicion() && reloj.ElapsedMilliseconds < ms)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.True(condicion(), "Tiempo de espera agotado.");
        }

        public static void Bombear(int ms)
        {
            var reloj = Stopwatch.StartNew();
            while (reloj.ElapsedMilliseconds < ms) { Application.DoEvents(); Thread.Sleep(10); }
        }

        public static T Esperar<T>(Task<T> tarea)
        {
            Esperar(() => tarea.IsCompleted);
            return tarea.GetAwaiter().GetResult();
        }

        /// <summary>Acceso como lo hace Program: FrmAcceso con usuario, clave y empresa.</summary>
        public static FrmAcceso Ingresar(string clave, string usuario = Usuario)
        {
            var acceso = new FrmAcceso();
            acceso.txtUsuario.Text = usuario;
            acceso.txtClave.Text = clave;
            acceso.txtEmpresa.Text = Empresa;
            Esperar(acceso.IngresarAsync());
            return acceso;
        }

        public static IEnumerable<Control> Todos(Control raiz)
            => raiz.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Todos(c)));

        public static SimpleButton Boton(Control raiz, string texto)
            => Todos(raiz).OfType<SimpleButton>().Single(b => b.Text == texto);

        /// <summary>Los diálogos que no sean el mensaje de conexión de DBDatos.</summary>
        public IEnumerable<string> DialogosAjenosASql() => Dialogos.Where(d => !d.Contains(SinConexionSql));
    }
}
