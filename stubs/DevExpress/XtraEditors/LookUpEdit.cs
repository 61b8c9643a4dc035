// Sustituto de los controles comerciales DevExpress WinForms: lista de búsqueda sobre un ComboBox que
// se llena con las filas de Properties.DataSource; muestra DisplayMember y su EditValue es el
// ValueMember de la fila elegida (null si no hay ninguna).
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class LookUpEdit : ButtonEdit
    {
        private IList filasEnlazadas;
        private bool llenando;

        public LookUpEdit() : base(new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, new RepositoryItemLookUpEdit())
        {
            Lista.SelectedIndexChanged += (s, e) => { if (!llenando) AvisarValorCambiado(); };
        }

        public new RepositoryItemLookUpEdit Properties => (RepositoryItemLookUpEdit)PropiedadesBase;

        private ComboBox Lista => (ComboBox)Interno;

        protected override object LeerValor() => (Lista.SelectedItem as Entrada)?.Valor;

        protected override void EscribirValor(object valor)
        {
            if (valor == null || valor is DBNull) { Lista.SelectedIndex = -1; return; }
            for (int i = 0; i < Lista.Items.Count; i++)
            {
                var v = ((Entrada)Lista.Items[i]).Valor;
                // Tipos distintos (int frente a long, por ejemplo) se comparan por texto.
                if (Equals(v, valor) || Convert.ToString(v) == Convert.ToString(valor)) { Lista.SelectedIndex = i; return; }
            }
            Lista.SelectedIndex = -1;
        }

        /// <summary>
        /// The stub's drop-down lists only the display texts and ignores Columns, ShowHeader and
        /// NullText. DevExpress opens a popup grid of the chosen columns and shows NullText when
        /// nothing is selected.
        /// </summary>
        protected override void AplicarPropiedades()
        {
            PropiedadesBase.Appearance.AplicarA(Interno);
            Lista.MaxDropDownItems = Math.Max(1, Properties.DropDownRows);
            Lista.Enabled = !Properties.ReadOnly;
            Llenar();
        }

        /// <summary>Vuelve a llenar la lista con las filas del origen, conservando el valor elegido si sigue en ella.</summary>
        private void Llenar()
        {
            var filas = Properties.Filas();
            if (!ReferenceEquals(filas, filasEnlazadas))
            {
                if (filasEnlazadas is IBindingList anterior) anterior.ListChanged -= Filas_ListChanged;
                filasEnlazadas = filas;
                if (filas is IBindingList nueva) nueva.ListChanged += Filas_ListChanged;
            }
            var valor = LeerValor();
            var props = Properties.Propiedades();
            var pValor = string.IsNullOrEmpty(Properties.ValueMember) ? null : props.Find(Properties.ValueMember, true);
            var pTexto = string.IsNullOrEmpty(Properties.DisplayMember) ? null : props.Find(Properties.DisplayMember, true);
            llenando = true;
            try
            {
                Lista.BeginUpdate();
                Lista.Items.Clear();
                if (filas != null)
                    foreach (var fila in filas)
                    {
                        var v = pValor != null ? pValor.GetValue(fila) : fila;
                        var t = pTexto != null ? pTexto.GetValue(fila) : v;
                        Lista.Items.Add(new Entrada(v, Convert.ToString(t)));
                    }
                Lista.EndUpdate();
                EscribirValor(valor);
            }
            finally { llenando = false; }
            if (!Equals(valor, LeerValor())) AvisarValorCambiado();
        }

        private void Filas_ListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType != ListChangedType.ItemChanged || e.PropertyDescriptor == null) Llenar();
        }

        private sealed class Entrada
        {
            public Entrada(object valor, string texto) { Valor = valor is DBNull ? null : valor; Texto = texto; }

            public object Valor { get; }
            public string Texto { get; }

            public override string ToString() => Texto;
        }
    }
}
