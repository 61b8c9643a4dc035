// Sustituto de los controles comerciales DevExpress WinForms: base de los editores. Cada editor es un
// contenedor con un control WinForms interno (TextBox, NumericUpDown, DateTimePicker, ComboBox, CheckBox)
// que guarda el valor; EditValue/EditValueChanged y sus Properties se aplican a ese control.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public abstract class BaseEdit : Control, ISupportInitialize
    {
        private bool cargandoValor;

        protected BaseEdit(Control interno, RepositoryItem propiedades) : this(interno, interno, propiedades)
        {
        }

        /// <param name="raiz">Lo que se aloja en el editor.</param>
        /// <param name="interno">El control (dentro de la raíz) que guarda y edita el valor.</param>
        protected BaseEdit(Control raiz, Control interno, RepositoryItem propiedades)
        {
            SetStyle(ControlStyles.Selectable, false);
            Interno = interno;
            Raiz = raiz;
            PropiedadesBase = propiedades;
            raiz.Dock = DockStyle.Fill;
            Controls.Add(raiz);
            interno.KeyDown += (s, e) => OnKeyDown(e);
            interno.KeyUp += (s, e) => OnKeyUp(e);
            interno.KeyPress += (s, e) => OnKeyPress(e);
            interno.Click += (s, e) => OnClick(e);
            interno.DoubleClick += (s, e) => OnDoubleClick(e);
            interno.TextChanged += (s, e) => OnTextChanged(e);
            propiedades.Cambiado += (s, e) => AplicarPropiedades();
            Size = new Size(100, 20);
        }

        /// <summary>El control WinForms que muestra y edita el valor.</summary>
        protected Control Interno { get; }

        /// <summary>El control alojado (el interno, o un panel que lo contiene con botones).</summary>
        protected Control Raiz { get; }

        internal RepositoryItem PropiedadesBase { get; }

        public event EventHandler EditValueChanged;

        /// <summary>El valor del editor (null si está vacío).</summary>
        [Browsable(false)]
        public object EditValue
        {
            get => LeerValor();
            set
            {
                var anterior = LeerValor();
                cargandoValor = true;
                try { EscribirValor(value); }
                finally { cargandoValor = false; }
                if (!Equals(anterior, LeerValor())) AvisarValorCambiado();
            }
        }

        public override string Text
        {
            get => Interno == null ? base.Text : Interno.Text;
            set { if (Interno == null) base.Text = value; else Interno.Text = value; }
        }

        protected abstract object LeerValor();
        protected abstract void EscribirValor(object valor);

        /// <summary>Lo llama el editor cuando su control interno cambia el valor.</summary>
        protected void AvisarValorCambiado()
        {
            if (cargandoValor) return;
            OnEditValueChanged(EventArgs.Empty);
        }

        protected virtual void OnEditValueChanged(EventArgs e) => EditValueChanged?.Invoke(this, e);

        /// <summary>Vuelve a aplicar las Properties al control interno.</summary>
        protected virtual void AplicarPropiedades()
        {
            PropiedadesBase.Appearance.AplicarA(Interno);
        }

        public new bool Focus() => Interno.Focus();

        public new void Select() => Interno.Select();

        public void BeginInit() => PropiedadesBase.BeginInit();

        public void EndInit() => PropiedadesBase.EndInit();

        /// <summary>Alto natural de una línea del control alojado (con su borde).</summary>
        protected virtual int AltoNatural
        {
            get
            {
                switch (Interno)
                {
                    case TextBoxBase caja when Raiz == Interno: return caja.PreferredHeight;
                    case TextBoxBase caja: return caja.PreferredHeight + 2 * SystemInformation.Border3DSize.Height;
                    case UpDownBase numero: return numero.PreferredHeight;
                    case DateTimePicker fecha: return fecha.PreferredHeight;
                    case ComboBox lista: return lista.PreferredHeight;
                    default: return Interno.PreferredSize.Height;
                }
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            AjustarAlto();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            AjustarAlto();
        }

        // Alto de una línea, como los editores originales (AutoHeight).
        private void AjustarAlto()
        {
            if (!PropiedadesBase.AutoHeight || (Interno is TextBoxBase caja && caja.Multiline)
                || Dock == DockStyle.Fill || Dock == DockStyle.Left || Dock == DockStyle.Right) return;
            var alto = AltoNatural;
            if (alto > 0 && Height != alto) Height = alto;
        }
    }
}
