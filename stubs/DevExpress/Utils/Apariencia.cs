// Sustituto de los controles comerciales DevExpress WinForms: apariencia (colores, fuente, alineación)
// y formato de presentación, con solo los miembros que usa el código.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { Default, True, False }

    public enum HorzAlignment { Default, Near, Center, Far }

    public enum WordWrap { Default, Wrap, NoWrap }

    public enum FormatType { None, Numeric, DateTime, Custom }

    public class AppearanceOptions
    {
        private readonly AppearanceObject duenio;
        private bool useBackColor, useForeColor, useFont, useTextOptions;

        internal AppearanceOptions(AppearanceObject duenio) { this.duenio = duenio; }

        public bool UseBackColor { get => useBackColor; set { useBackColor = value; duenio.AvisarCambio(); } }
        public bool UseForeColor { get => useForeColor; set { useForeColor = value; duenio.AvisarCambio(); } }
        public bool UseFont { get => useFont; set { useFont = value; duenio.AvisarCambio(); } }
        public bool UseTextOptions { get => useTextOptions; set { useTextOptions = value; duenio.AvisarCambio(); } }
    }

    public class TextOptions
    {
        private readonly AppearanceObject duenio;
        private HorzAlignment hAlignment;
        private WordWrap wordWrap;

        internal TextOptions(AppearanceObject duenio) { this.duenio = duenio; }

        public HorzAlignment HAlignment { get => hAlignment; set { hAlignment = value; duenio.AvisarCambio(); } }
        public WordWrap WordWrap { get => wordWrap; set { wordWrap = value; duenio.AvisarCambio(); } }
    }

    /// <summary>Colores, fuente y opciones de texto de un control o de una fila/celda de la grilla.</summary>
    public class AppearanceObject
    {
        private Color backColor = Color.Empty, foreColor = Color.Empty;
        private Font font;

        public AppearanceObject()
        {
            Options = new AppearanceOptions(this);
            TextOptions = new TextOptions(this);
        }

        /// <summary>Se dispara cuando cambia cualquier valor; el control dueño lo aplica.</summary>
        public event EventHandler Changed;

        public AppearanceOptions Options { get; }
        public TextOptions TextOptions { get; }

        // Asignar un valor lo activa, como hacen los diseñadores de formularios.
        public Color BackColor { get => backColor; set { backColor = value; Options.UseBackColor = !value.IsEmpty; } }
        public Color ForeColor { get => foreColor; set { foreColor = value; Options.UseForeColor = !value.IsEmpty; } }
        public Font Font { get => font; set { font = value; Options.UseFont = value != null; } }

        internal void AvisarCambio() => Changed?.Invoke(this, EventArgs.Empty);

        internal bool HayBackColor => Options.UseBackColor && !backColor.IsEmpty;
        internal bool HayForeColor => Options.UseForeColor && !foreColor.IsEmpty;
        internal bool HayFont => Options.UseFont && font != null;

        /// <summary>Alineación de contenido equivalente para controles WinForms.</summary>
        internal DataGridViewContentAlignment? AlineacionCelda
        {
            get
            {
                switch (TextOptions.HAlignment)
                {
                    case HorzAlignment.Near: return DataGridViewContentAlignment.MiddleLeft;
                    case HorzAlignment.Center: return DataGridViewContentAlignment.MiddleCenter;
                    case HorzAlignment.Far: return DataGridViewContentAlignment.MiddleRight;
                    default: return null;
                }
            }
        }

        internal ContentAlignment? AlineacionTexto
        {
            get
            {
                switch (TextOptions.HAlignment)
                {
                    case HorzAlignment.Near: return ContentAlignment.MiddleLeft;
                    case HorzAlignment.Center: return ContentAlignment.MiddleCenter;
                    case HorzAlignment.Far: return ContentAlignment.MiddleRight;
                    default: return null;
                }
            }
        }

        /// <summary>Aplica colores y fuente a un control (los no activados vuelven a heredarse).</summary>
        internal void AplicarA(Control control)
        {
            control.BackColor = HayBackColor ? backColor : Color.Empty;
            control.ForeColor = HayForeColor ? foreColor : Color.Empty;
            control.Font = HayFont ? font : null;
        }
    }

    /// <summary>Formato con que se muestra un valor (columna de grilla, editor).</summary>
    public class FormatInfo
    {
        public FormatType FormatType { get; set; }
        public string FormatString { get; set; } = "";

        /// <summary>
        /// Unlike DevExpress, where FormatType None leaves FormatString unused, this stub ignores
        /// FormatType and applies FormatString to any IFormattable value. A string with a brace
        /// goes through string.Format, so both "{0:N2}" and "N2" turn 1234.5 into 1,234.50 under an
        /// en-US culture.
        /// </summary>
        internal string Formatear(object valor)
        {
            if (valor == null || valor is DBNull) return "";
            if (string.IsNullOrEmpty(FormatString) || !(valor is IFormattable f)) return Convert.ToString(valor);
            return FormatString.Contains("{") ? string.Format(FormatString, valor) : f.ToString(FormatString, null);
        }
    }
}
