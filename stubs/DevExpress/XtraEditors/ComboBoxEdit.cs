// Sustituto de los controles comerciales DevExpress WinForms: lista desplegable sobre un ComboBox
// (Properties.Items; con TextEditStyle distinto de Standard solo se elige de la lista).
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class ComboBoxEdit : ButtonEdit
    {
        public ComboBoxEdit() : base(new ComboBox { DropDownStyle = ComboBoxStyle.DropDown }, new RepositoryItemComboBox())
        {
            Lista.SelectedIndexChanged += (s, e) =>
            {
                OnSelectedIndexChanged(EventArgs.Empty);
                AvisarValorCambiado();
            };
            Lista.TextChanged += (s, e) => { if (Lista.DropDownStyle == ComboBoxStyle.DropDown && Lista.SelectedIndex < 0) AvisarValorCambiado(); };
            // Los elementos se pasan a la lista al instante, también dentro de BeginInit/EndInit.
            Properties.Items.Cambiado += (s, e) => CopiarElementos();
        }

        public event EventHandler SelectedIndexChanged;

        public new RepositoryItemComboBox Properties => (RepositoryItemComboBox)PropiedadesBase;

        private ComboBox Lista => (ComboBox)Interno;

        public int SelectedIndex
        {
            get => Lista.SelectedIndex;
            set => Lista.SelectedIndex = value >= 0 && value < Lista.Items.Count ? value : -1;
        }

        protected virtual void OnSelectedIndexChanged(EventArgs e) => SelectedIndexChanged?.Invoke(this, e);

        protected override object LeerValor()
        {
            if (Lista.SelectedIndex >= 0) return Lista.SelectedItem;
            return string.IsNullOrEmpty(Lista.Text) ? null : Lista.Text;
        }

        /// <summary>
        /// A value missing from the list is added only to the inner ComboBox, not to
        /// Properties.Items; DevExpress shows such a value without changing the item list.
        /// </summary>
        protected override void EscribirValor(object valor)
        {
            if (valor == null || valor is DBNull)
            {
                Lista.SelectedIndex = -1;
                if (Lista.DropDownStyle == ComboBoxStyle.DropDown) Lista.Text = "";
                return;
            }
            for (int i = 0; i < Lista.Items.Count; i++)
            {
                var item = Lista.Items[i];
                if (Equals(item, valor) || Convert.ToString(item) == Convert.ToString(valor))
                {
                    Lista.SelectedIndex = i;
                    return;
                }
            }
            // Un valor fuera de la lista: se agrega para poder mostrarlo.
            if (Lista.DropDownStyle == ComboBoxStyle.DropDown) { Lista.SelectedIndex = -1; Lista.Text = Convert.ToString(valor); }
            else Lista.SelectedIndex = Lista.Items.Add(valor);
        }

        protected override void AplicarPropiedades()
        {
            PropiedadesBase.Appearance.AplicarA(Interno);
            var estilo = Properties.TextEditStyle == TextEditStyles.Standard ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
            if (Lista.DropDownStyle != estilo)
            {
                int indice = Lista.SelectedIndex;
                Lista.DropDownStyle = estilo;
                Lista.SelectedIndex = indice;
            }
            // ReadOnly disables the whole list here, so it greys out and cannot take focus; a
            // DevExpress ReadOnly editor stays enabled and only refuses edits.
            Lista.Enabled = !Properties.ReadOnly;
        }

        /// <summary>Copia Properties.Items a la lista, conservando el elemento elegido si sigue en ella.</summary>
        private void CopiarElementos()
        {
            var valor = Lista.SelectedItem;
            Lista.BeginUpdate();
            try
            {
                Lista.Items.Clear();
                foreach (var item in Properties.Items) Lista.Items.Add(item);
            }
            finally { Lista.EndUpdate(); }
            if (valor != null && Properties.Items.Contains(valor)) Lista.SelectedIndex = Properties.Items.IndexOf(valor);
        }
    }
}
