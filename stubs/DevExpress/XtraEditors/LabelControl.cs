// Sustituto de los controles comerciales DevExpress WinForms: etiqueta (Label) con apariencia y modo de autoajuste.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraEditors
{
    public enum LabelAutoSizeMode { Default, None, Horizontal, Vertical }

    /// <summary>
    /// This builds on the WinForms Label, so Label members such as TextAlign show here as well.
    /// DevExpress's LabelControl derives from its own base control instead.
    /// </summary>
    public class LabelControl : Label
    {
        private LabelAutoSizeMode autoSizeMode;

        public LabelControl()
        {
            AutoSize = true;
            Appearance = new AppearanceObject();
            Appearance.Changed += (s, e) => AplicarApariencia();
        }

        public AppearanceObject Appearance { get; }

        /// <summary>None: tamaño fijo; Vertical: ancho fijo y alto según el texto; Default/Horizontal: se ajusta al texto.</summary>
        public LabelAutoSizeMode AutoSizeMode
        {
            get => autoSizeMode;
            set
            {
                autoSizeMode = value;
                AutoSize = value == LabelAutoSizeMode.Default || value == LabelAutoSizeMode.Horizontal;
                AjustarAlto();
            }
        }

        private void AplicarApariencia()
        {
            Appearance.AplicarA(this);
            var alineacion = Appearance.AlineacionTexto;
            if (alineacion.HasValue) TextAlign = alineacion.Value;
            AjustarAlto();
        }

        private void AjustarAlto()
        {
            if (autoSizeMode != LabelAutoSizeMode.Vertical || Width <= 0) return;
            var medida = TextRenderer.MeasureText(Text ?? "", Font, new Size(Width, int.MaxValue), TextFormatFlags.WordBreak);
            Height = medida.Height + Padding.Vertical;
        }

        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); AjustarAlto(); }
        protected override void OnSizeChanged(EventArgs e) { base.OnSizeChanged(e); AjustarAlto(); }
    }
}
