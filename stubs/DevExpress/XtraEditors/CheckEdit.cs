// Sustituto de los controles comerciales DevExpress WinForms: casilla de verificación sobre un CheckBox.
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class CheckEdit : BaseEdit
    {
        public CheckEdit() : base(new CheckBox { AutoSize = false }, new RepositoryItemCheckEdit())
        {
            Casilla.CheckedChanged += (s, e) =>
            {
                OnCheckedChanged(EventArgs.Empty);
                AvisarValorCambiado();
            };
        }

        public event EventHandler CheckedChanged;

        public RepositoryItemCheckEdit Properties => (RepositoryItemCheckEdit)PropiedadesBase;

        private CheckBox Casilla => (CheckBox)Interno;

        public bool Checked
        {
            get => Casilla.Checked;
            set => Casilla.Checked = value;
        }

        protected virtual void OnCheckedChanged(EventArgs e) => CheckedChanged?.Invoke(this, e);

        protected override object LeerValor() => Casilla.Checked;

        /// <summary>
        /// Null or DBNull shows as unchecked, and EditValue then reads back false; DevExpress keeps
        /// the assigned value in EditValue.
        /// </summary>
        protected override void EscribirValor(object valor) =>
            Casilla.Checked = valor != null && !(valor is DBNull) && Convert.ToBoolean(valor);

        protected override void AplicarPropiedades()
        {
            base.AplicarPropiedades();
            Casilla.AutoCheck = !Properties.ReadOnly;
            if (!string.IsNullOrEmpty(Properties.Caption)) Casilla.Text = Properties.Caption;
        }
    }
}
