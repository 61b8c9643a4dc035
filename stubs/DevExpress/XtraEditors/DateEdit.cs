// Sustituto de los controles comerciales DevExpress WinForms: editor de fecha sobre un DateTimePicker.
// EditValue es un DateTime, o null (fecha vacía: al inicio, al asignar null o al borrar con Supr).
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class DateEdit : ButtonEdit
    {
        private const string FormatoPredeterminado = "dd/MM/yyyy";
        private bool vacia = true;

        public DateEdit() : base(new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = " " }, new RepositoryItemDateEdit())
        {
            Selector.ValueChanged += (s, e) => Elegida();
            // Elegir en el calendario la misma fecha que ya tenía el selector también llena una fecha vacía.
            Selector.CloseUp += (s, e) => { if (vacia) Elegida(); };
            Selector.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Delete && !Properties.ReadOnly) EditValue = null;
            };
        }

        public new RepositoryItemDateEdit Properties => (RepositoryItemDateEdit)PropiedadesBase;

        private DateTimePicker Selector => (DateTimePicker)Interno;

        /// <summary>La fecha elegida; vacía vale DateTime.MinValue.</summary>
        public DateTime DateTime
        {
            get => vacia ? DateTime.MinValue : Selector.Value;
            set => EditValue = value;
        }

        protected override object LeerValor() => vacia ? null : Selector.Value;

        protected override void EscribirValor(object valor)
        {
            bool esNula = valor == null || valor is DBNull || (Properties.NullDate != null && Equals(valor, Properties.NullDate));
            if (esNula)
            {
                vacia = true;
                MostrarFormato();
                return;
            }
            var fecha = valor is DateTime d ? d : Convert.ToDateTime(valor);
            if (fecha < Selector.MinDate) fecha = Selector.MinDate;
            if (fecha > Selector.MaxDate) fecha = Selector.MaxDate;
            vacia = false;
            Selector.Value = fecha;
            MostrarFormato();
        }

        private void Elegida()
        {
            if (vacia) { vacia = false; MostrarFormato(); }
            AvisarValorCambiado();
        }

        private void MostrarFormato()
        {
            var mascara = Properties.Mask.EditMask;
            Selector.CustomFormat = vacia ? " " : string.IsNullOrEmpty(mascara) ? FormatoPredeterminado : mascara;
        }

        protected override void AplicarPropiedades()
        {
            PropiedadesBase.Appearance.AplicarA(Interno);
            Selector.Enabled = !Properties.ReadOnly;
            MostrarFormato();
        }
    }
}
