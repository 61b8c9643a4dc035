// Sustituto de los controles comerciales DevExpress WinForms: editor de texto sobre un TextBox.
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class TextEdit : BaseEdit
    {
        public TextEdit() : this(new TextBox(), new RepositoryItemTextEdit())
        {
        }

        protected TextEdit(Control interno, RepositoryItemTextEdit propiedades) : this(interno, interno, propiedades)
        {
        }

        protected TextEdit(Control raiz, Control interno, RepositoryItemTextEdit propiedades) : base(raiz, interno, propiedades)
        {
            interno.TextChanged += (s, e) => { if (interno is TextBoxBase) AvisarValorCambiado(); };
        }

        public RepositoryItemTextEdit Properties => (RepositoryItemTextEdit)PropiedadesBase;

        protected TextBox Caja => Interno as TextBox;

        protected override object LeerValor() => Interno.Text;

        protected override void EscribirValor(object valor) => Interno.Text = valor == null || valor is DBNull ? "" : Convert.ToString(valor);

        protected override void AplicarPropiedades()
        {
            base.AplicarPropiedades();
            // Here a MaxLength of 0 falls back to the TextBox limit of 32767 characters, where
            // DevExpress treats 0 as no limit. Mask and DisplayFormat are never applied to the
            // box.
            if (Interno is TextBoxBase caja)
            {
                caja.ReadOnly = Properties.ReadOnly;
                caja.MaxLength = Properties.MaxLength > 0 ? Properties.MaxLength : 32767;
            }
            if (Caja != null)
            {
                Caja.UseSystemPasswordChar = Properties.UseSystemPasswordChar;
                var alineacion = Properties.Appearance.AlineacionTexto;
                if (alineacion.HasValue)
                    Caja.TextAlign = alineacion == System.Drawing.ContentAlignment.MiddleRight ? HorizontalAlignment.Right
                        : alineacion == System.Drawing.ContentAlignment.MiddleCenter ? HorizontalAlignment.Center : HorizontalAlignment.Left;
            }
        }
    }

    public class MemoEdit : TextEdit
    {
        public MemoEdit() : base(new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, AcceptsReturn = true }, new RepositoryItemTextEdit())
        {
        }
    }
}
