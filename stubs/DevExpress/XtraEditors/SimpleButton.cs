// Sustituto de los controles comerciales DevExpress WinForms: botón. Deriva de Button, así sirve de
// AcceptButton/CancelButton (IButtonControl) y devuelve su DialogResult al formulario.
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraEditors
{
    public class SimpleButton : Button
    {
        private readonly ToolTip ayuda = new ToolTip();
        private string toolTip;

        public SimpleButton()
        {
            Appearance = new AppearanceObject();
            Appearance.Changed += (s, e) =>
            {
                Appearance.AplicarA(this);
                var alineacion = Appearance.AlineacionTexto;
                if (alineacion.HasValue) TextAlign = alineacion.Value;
            };
        }

        public AppearanceObject Appearance { get; }

        public string ToolTip
        {
            get => toolTip;
            set { toolTip = value; ayuda.SetToolTip(this, value); }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) ayuda.Dispose();
            base.Dispose(disposing);
        }
    }
}
