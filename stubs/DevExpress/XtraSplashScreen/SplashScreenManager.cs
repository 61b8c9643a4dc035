// Sustituto de los controles comerciales DevExpress WinForms: ventana de espera. SplashScreenManager
// muestra (sin bloquear) una instancia del formulario de espera indicado, centrada sobre su dueño,
// y le pasa la descripción del paso en curso.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraWaitForm;

namespace DevExpress.XtraWaitForm
{
    /// <summary>Base de los formularios de espera (el WaitForm1 del programa): un título y la descripción del paso.</summary>
    public class WaitForm : XtraForm
    {
        private readonly Label titulo = new Label { Dock = DockStyle.Top, Height = 28, Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold), Text = "Espere por favor" };
        private readonly Label descripcion = new Label { Dock = DockStyle.Fill, Text = "Cargando..." };

        public WaitForm()
        {
            FormBorderStyle = FormBorderStyle.FixedSingle;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Size = new Size(300, 90);
            Padding = new Padding(12, 8, 12, 8);
            Controls.Add(descripcion);
            Controls.Add(titulo);
        }

        public virtual void SetDescription(string description) => descripcion.Text = description ?? "";
    }
}

namespace DevExpress.XtraSplashScreen
{
    public class SplashScreenManager : IDisposable
    {
        private readonly Form duenio;
        private readonly Type tipoFormulario;
        private Form ventana;

        /// <summary>
        /// useFadeIn and useFadeOut are ignored in this stub, while DevExpress fades the wait form
        /// in and out.
        /// </summary>
        public SplashScreenManager(Form parentForm, Type splashFormType, bool useFadeIn, bool useFadeOut)
        {
            if (splashFormType == null || !typeof(Form).IsAssignableFrom(splashFormType))
                throw new ArgumentException("El tipo de la ventana de espera debe ser un Form.", nameof(splashFormType));
            duenio = parentForm;
            tipoFormulario = splashFormType;
        }

        public bool IsSplashFormVisible => ventana != null && !ventana.IsDisposed && ventana.Visible;

        public void ShowWaitForm()
        {
            if (IsSplashFormVisible) throw new InvalidOperationException("La ventana de espera ya se muestra.");
            // This stub creates and shows the form on the calling thread, unlike DevExpress, which
            // runs its wait form on a separate thread, so here it repaints only on the Refresh
            // calls that follow.
            ventana = (Form)Activator.CreateInstance(tipoFormulario);
            ventana.StartPosition = FormStartPosition.Manual;
            ventana.TopMost = duenio == null;
            var zona = duenio != null && !duenio.IsDisposed && duenio.Visible ? duenio.Bounds : Screen.PrimaryScreen.WorkingArea;
            ventana.Location = new Point(zona.Left + (zona.Width - ventana.Width) / 2, zona.Top + (zona.Height - ventana.Height) / 2);
            if (duenio != null && !duenio.IsDisposed && duenio.Visible) ventana.Show(duenio);
            else ventana.Show();
            ventana.Refresh();
        }

        public void SetWaitFormDescription(string description)
        {
            if (!IsSplashFormVisible) throw new InvalidOperationException("La ventana de espera no se muestra.");
            if (ventana is WaitForm espera) espera.SetDescription(description);
            else ventana.Text = description ?? "";
            ventana.Refresh();
        }

        public void CloseWaitForm()
        {
            if (ventana == null) throw new InvalidOperationException("La ventana de espera no se muestra.");
            var v = ventana;
            ventana = null;
            v.Close();
            v.Dispose();
        }

        public void Dispose()
        {
            if (ventana != null && !ventana.IsDisposed) ventana.Dispose();
            ventana = null;
        }
    }
}
