// Sustituto de los controles comerciales DevExpress WinForms: editor de texto con botones a la derecha
// (Properties.Buttons); un clic en un botón levanta ButtonClick.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class ButtonEdit : TextEdit
    {
        private readonly Panel botones;

        public ButtonEdit() : this(new Panel(), new TextBox { BorderStyle = BorderStyle.None }, new RepositoryItemButtonEdit())
        {
        }

        private ButtonEdit(Panel raiz, TextBox caja, RepositoryItemButtonEdit propiedades) : base(raiz, caja, propiedades)
        {
            raiz.BorderStyle = BorderStyle.Fixed3D;
            raiz.BackColor = SystemColors.Window;
            botones = new Panel { Dock = DockStyle.Right, Width = 0 };
            caja.Dock = DockStyle.Fill;
            raiz.Controls.Add(caja);
            raiz.Controls.Add(botones);
            CrearBotones();
        }

        /// <summary>Para los editores derivados que alojan otro control (lista, fecha, número).</summary>
        protected ButtonEdit(Control interno, RepositoryItemButtonEdit propiedades) : base(interno, propiedades)
        {
        }

        public event ButtonPressedEventHandler ButtonClick;

        public new RepositoryItemButtonEdit Properties => (RepositoryItemButtonEdit)PropiedadesBase;

        protected virtual void OnButtonClick(ButtonPressedEventArgs e) => ButtonClick?.Invoke(this, e);

        protected override void AplicarPropiedades()
        {
            base.AplicarPropiedades();
            if (botones == null) return;
            if (Interno is TextBox caja)
            {
                caja.ReadOnly = Properties.ReadOnly || Properties.TextEditStyle != TextEditStyles.Standard;
                caja.Visible = Properties.TextEditStyle != TextEditStyles.HideTextEditor;
            }
            CrearBotones();
        }

        private void CrearBotones()
        {
            botones.Controls.Clear();
            // When Buttons is empty, this stub still draws one default button; in DevExpress,
            // clearing Buttons leaves the editor with no button.
            var lista = Properties.Buttons.Count > 0 ? (System.Collections.Generic.IList<EditorButton>)Properties.Buttons : new[] { new EditorButton() };
            int ancho = 0;
            // Se agregan al revés porque Dock = Right apila de derecha a izquierda.
            for (int i = lista.Count - 1; i >= 0; i--)
            {
                var definicion = lista[i];
                var boton = new BotonEditor
                {
                    Text = definicion.Rotulo,
                    Dock = DockStyle.Left,
                    Width = 20,
                    Cursor = Cursors.Hand
                };
                boton.Click += (s, e) => OnButtonClick(new ButtonPressedEventArgs(definicion));
                botones.Controls.Add(boton);
                ancho += boton.Width;
            }
            botones.Width = ancho;
        }

        /// <summary>Botón pintado a mano: su texto cabe aunque el editor tenga el alto de una línea.</summary>
        private sealed class BotonEditor : Control
        {
            public BotonEditor()
            {
                SetStyle(ControlStyles.Selectable, false);
                SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                ControlPaint.DrawButton(e.Graphics, ClientRectangle, ButtonState.Normal);
                TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, SystemColors.ControlText,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding | TextFormatFlags.NoClipping);
            }
        }
    }
}
