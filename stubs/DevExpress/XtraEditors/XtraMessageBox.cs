// Sustituto de los controles comerciales DevExpress WinForms: cuadro de mensaje propio (un Form con
// SimpleButtons, uno por resultado), de modo que el evento Showing pueda cambiar sus botones antes de mostrarse.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// A message box built as an ordinary fixed dialog with a label, an optional system icon and
    /// one SimpleButton per result. Showing handlers receive that form before it appears, and the
    /// buttons are sized and placed on Load, so captions those handlers change still fit.
    /// </summary>
    public class XtraMessageShowingArgs : EventArgs
    {
        internal XtraMessageShowingArgs(XtraForm form) { Form = form; }

        public XtraForm Form { get; }
    }

    public class XtraMessageBoxArgs
    {
        public IWin32Window Owner { get; set; }
        public string Caption { get; set; } = "";
        public string Text { get; set; } = "";
        public Icon Icon { get; set; }
        public DialogResult[] Buttons { get; set; } = { DialogResult.OK };
        public int DefaultButtonIndex { get; set; }

        public event EventHandler<XtraMessageShowingArgs> Showing;

        internal void AvisarShowing(XtraForm form) => Showing?.Invoke(this, new XtraMessageShowingArgs(form));
    }

    public static class XtraMessageBox
    {
        public static DialogResult Show(string text, string caption) => Show(null, text, caption, MessageBoxButtons.OK, MessageBoxIcon.None);

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) =>
            Show(null, text, caption, buttons, icon);

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) =>
            Show(owner, text, caption, buttons, icon, MessageBoxDefaultButton.Button1);

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons,
            MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            var resultados = Resultados(buttons);
            int indice = defaultButton == MessageBoxDefaultButton.Button3 ? 2 : defaultButton == MessageBoxDefaultButton.Button2 ? 1 : 0;
            return Show(new XtraMessageBoxArgs
            {
                Owner = owner,
                Text = text,
                Caption = caption,
                Icon = Icono(icon),
                Buttons = resultados,
                DefaultButtonIndex = Math.Min(indice, resultados.Length - 1)
            });
        }

        public static DialogResult Show(XtraMessageBoxArgs args)
        {
            using (var form = Construir(args))
            {
                args.AvisarShowing(form);
                var duenio = args.Owner;
                if (duenio is Control c && (c.IsDisposed || !c.IsHandleCreated || !c.Visible)) duenio = null;
                return duenio != null ? form.ShowDialog(duenio) : form.ShowDialog();
            }
        }

        private static XtraForm Construir(XtraMessageBoxArgs args)
        {
            var form = new XtraForm
            {
                Text = args.Caption ?? "",
                FormBorderStyle = FormBorderStyle.FixedDialog,
                MinimizeBox = false,
                MaximizeBox = false,
                ShowInTaskbar = false,
                StartPosition = args.Owner != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen
            };
            int x = 12;
            if (args.Icon != null)
            {
                form.Controls.Add(new PictureBox { Image = args.Icon.ToBitmap(), Size = new Size(32, 32), Location = new Point(12, 12) });
                x = 56;
            }
            var texto = new Label { Text = args.Text ?? "", AutoSize = false, Location = new Point(x, 16) };
            var medida = TextRenderer.MeasureText(texto.Text, form.Font, new Size(AnchoTexto, 0), TextFormatFlags.WordBreak);
            texto.Size = new Size(medida.Width + 4, medida.Height + 4);
            form.Controls.Add(texto);
            var botones = args.Buttons == null || args.Buttons.Length == 0 ? new[] { DialogResult.OK } : args.Buttons;
            for (int i = 0; i < botones.Length; i++)
            {
                var boton = new SimpleButton { Text = TextoBoton(botones[i]), DialogResult = botones[i] };
                form.Controls.Add(boton);
                if (i == args.DefaultButtonIndex) form.AcceptButton = boton;
                if (botones[i] == DialogResult.Cancel || botones[i] == DialogResult.No || botones.Length == 1) form.CancelButton = boton;
            }
            // Los botones se ubican al cargar, después de Showing, que puede cambiar sus textos.
            form.Load += (s, e) => Ubicar(form, texto);
            form.Shown += (s, e) => (form.AcceptButton as Control)?.Focus();
            return form;
        }

        private const int AnchoTexto = 460;

        /// <summary>Dimensiona los botones según su texto, los alinea bajo el mensaje y ajusta el formulario.</summary>
        private static void Ubicar(Form form, Label texto)
        {
            int y = Math.Max(texto.Bottom, 44) + 14;
            int bx = texto.Left, derecha = texto.Right;
            foreach (Control c in form.Controls)
            {
                if (!(c is SimpleButton b)) continue;
                b.Size = new Size(Math.Max(80, TextRenderer.MeasureText(b.Text, b.Font).Width + 24), 26);
                b.Location = new Point(bx, y);
                bx += b.Width + 8;
                derecha = Math.Max(derecha, b.Right);
            }
            form.ClientSize = new Size(derecha + 16, y + 26 + 12);
        }

        private static DialogResult[] Resultados(MessageBoxButtons botones)
        {
            switch (botones)
            {
                case MessageBoxButtons.OKCancel: return new[] { DialogResult.OK, DialogResult.Cancel };
                case MessageBoxButtons.AbortRetryIgnore: return new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
                case MessageBoxButtons.YesNoCancel: return new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
                case MessageBoxButtons.YesNo: return new[] { DialogResult.Yes, DialogResult.No };
                case MessageBoxButtons.RetryCancel: return new[] { DialogResult.Retry, DialogResult.Cancel };
                default: return new[] { DialogResult.OK };
            }
        }

        private static Icon Icono(MessageBoxIcon icono)
        {
            switch (icono)
            {
                case MessageBoxIcon.Error: return SystemIcons.Error;
                case MessageBoxIcon.Warning: return SystemIcons.Warning;
                case MessageBoxIcon.Question: return SystemIcons.Question;
                case MessageBoxIcon.Information: return SystemIcons.Information;
                default: return null;
            }
        }

        /// <summary>
        /// Button captions are fixed Spanish words here, whatever localizer is active. The library
        /// takes them from its active localizer, so replacing that localizer changes nothing in
        /// this box.
        /// </summary>
        private static string TextoBoton(DialogResult resultado)
        {
            switch (resultado)
            {
                case DialogResult.OK: return "Aceptar";
                case DialogResult.Cancel: return "Cancelar";
                case DialogResult.Yes: return "Sí";
                case DialogResult.No: return "No";
                case DialogResult.Abort: return "Anular";
                case DialogResult.Retry: return "Reintentar";
                case DialogResult.Ignore: return "Omitir";
                default: return resultado.ToString();
            }
        }
    }
}
