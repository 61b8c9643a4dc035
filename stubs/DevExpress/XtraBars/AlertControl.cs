// Sustituto de los controles comerciales DevExpress WinForms: aviso emergente (título y texto) en la
// esquina inferior derecha de la pantalla, que se cierra solo a los pocos segundos o con un clic.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraBars.Alerter
{
    public class AlertControl : Component
    {
        public AlertControl(IContainer container) { container?.Add(this); }

        /// <summary>Milisegundos que el aviso queda visible.</summary>
        private const int Duracion = 5000;

        public void Show(Form owner, string caption, string text)
        {
            var aviso = new Form
            {
                FormBorderStyle = FormBorderStyle.FixedToolWindow,
                ShowInTaskbar = false,
                TopMost = true,
                StartPosition = FormStartPosition.Manual,
                Text = caption ?? "",
                Size = new Size(320, 110),
                BackColor = SystemColors.Info
            };
            var etiqueta = new Label
            {
                Text = text ?? "",
                Dock = DockStyle.Fill,
                Padding = new Padding(8),
                ForeColor = SystemColors.InfoText
            };
            aviso.Controls.Add(etiqueta);
            var zona = (owner != null && !owner.IsDisposed ? Screen.FromControl(owner) : Screen.PrimaryScreen).WorkingArea;
            aviso.Location = new Point(zona.Right - aviso.Width - 12, zona.Bottom - aviso.Height - 12);
            var reloj = new Timer { Interval = Duracion };
            reloj.Tick += (s, e) => aviso.Close();
            etiqueta.Click += (s, e) => aviso.Close();
            aviso.FormClosed += (s, e) => { reloj.Dispose(); aviso.Dispose(); };
            if (owner != null && !owner.IsDisposed) aviso.Show(owner);
            else aviso.Show();
            reloj.Start();
        }
    }
}
