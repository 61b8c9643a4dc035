// Sustituto de los controles comerciales DevExpress WinForms: cuadro para pedir un texto al usuario.
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public static class XtraInputBox
    {
        /// <summary>Devuelve el texto escrito, o null si el usuario cancela.</summary>
        public static string Show(string prompt, string title, string defaultResponse)
        {
            using (var form = new XtraForm
            {
                Text = title ?? "",
                FormBorderStyle = FormBorderStyle.FixedDialog,
                MinimizeBox = false,
                MaximizeBox = false,
                ShowInTaskbar = false,
                StartPosition = FormStartPosition.CenterParent,
                ClientSize = new Size(380, 120)
            })
            {
                var etiqueta = new LabelControl { Text = prompt ?? "", Location = new Point(12, 12), AutoSizeMode = LabelAutoSizeMode.Vertical, Width = 356 };
                var texto = new TextEdit { Location = new Point(12, 44), Width = 356, Text = defaultResponse ?? "" };
                // The button captions are fixed Spanish texts. DevExpress takes them from its
                // localizer.
                var aceptar = new SimpleButton { Text = "Aceptar", DialogResult = DialogResult.OK, Location = new Point(212, 82), Size = new Size(75, 26) };
                var cancelar = new SimpleButton { Text = "Cancelar", DialogResult = DialogResult.Cancel, Location = new Point(293, 82), Size = new Size(75, 26) };
                form.Controls.AddRange(new Control[] { etiqueta, texto, aceptar, cancelar });
                form.AcceptButton = aceptar;
                form.CancelButton = cancelar;
                form.Shown += (s, e) => texto.Focus();
                return form.ShowDialog() == DialogResult.OK ? texto.Text : null;
            }
        }
    }
}
