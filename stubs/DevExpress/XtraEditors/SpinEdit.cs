// Sustituto de los controles comerciales DevExpress WinForms: editor numérico sobre un NumericUpDown
// (Value decimal, Increment, MinValue/MaxValue, enteros o decimales según IsFloatValue y la máscara).
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class SpinEdit : ButtonEdit
    {
        public SpinEdit() : base(new NumericUpDown { Minimum = decimal.MinValue, Maximum = decimal.MaxValue }, new RepositoryItemSpinEdit())
        {
            Numero.ValueChanged += (s, e) => AvisarValorCambiado();
            AplicarPropiedades();
        }

        public new RepositoryItemSpinEdit Properties => (RepositoryItemSpinEdit)PropiedadesBase;

        private NumericUpDown Numero => (NumericUpDown)Interno;

        public decimal Value
        {
            get => Numero.Value;
            set => Numero.Value = Acotar(value);
        }

        protected override object LeerValor() => Numero.Value;

        /// <summary>
        /// A null, DBNull or unparsable value becomes 0 and shows as 0. DevExpress leaves the
        /// editor empty for a null EditValue.
        /// </summary>
        protected override void EscribirValor(object valor)
        {
            decimal v = 0m;
            if (valor != null && !(valor is DBNull))
            {
                if (valor is string s) decimal.TryParse(s, out v);
                else v = Convert.ToDecimal(valor);
            }
            Numero.Value = Acotar(v);
        }

        private decimal Acotar(decimal v)
        {
            if (!Properties.IsFloatValue) v = decimal.Round(v, 0, MidpointRounding.AwayFromZero);
            return Math.Max(Numero.Minimum, Math.Min(Numero.Maximum, v));
        }

        protected override void AplicarPropiedades()
        {
            PropiedadesBase.Appearance.AplicarA(Interno);
            var p = Properties;
            var n = Numero;
            bool conLimites = p.MinValue != 0m || p.MaxValue != 0m;
            n.Minimum = conLimites ? p.MinValue : decimal.MinValue;
            n.Maximum = conLimites ? Math.Max(p.MinValue, p.MaxValue) : decimal.MaxValue;
            n.Increment = p.Increment;
            n.ReadOnly = p.ReadOnly;
            n.InterceptArrowKeys = !p.ReadOnly;
            // Decimales según la máscara ("n2" = 2, "N00"/"n0" = 0); sin máscara, 2 si admite decimales.
            int decimales = p.IsFloatValue ? 2 : 0;
            var mascara = p.Mask.EditMask ?? "";
            if (mascara.Length > 0 && (mascara[0] == 'n' || mascara[0] == 'N' || mascara[0] == 'f' || mascara[0] == 'F'))
            {
                int.TryParse(mascara.Substring(1), out decimales);
                if (!p.IsFloatValue) decimales = 0;
            }
            n.DecimalPlaces = Math.Max(0, Math.Min(10, decimales));
            // Los separadores de miles se muestran solo en importes con decimales (un año no se ve "2,025").
            n.ThousandsSeparator = decimales > 0 && (mascara.StartsWith("n") || mascara.StartsWith("N"));
            n.Value = Acotar(n.Value);
        }
    }
}
