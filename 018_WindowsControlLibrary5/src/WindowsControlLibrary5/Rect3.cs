namespace WindowsControlLibrary5
{
    using System;
    using Microsoft.Samples.Windows.Forms.TaskPane.Design;
    using System.ComponentModel.Design;
    using System.Drawing;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;

    /// <summary>
    /// Uses Rect4Designer as its designer; that designer's CambiarPropiedades works on the
    /// component as a Control, so it applies to Rect3 as well as Rect4.
    /// </summary>
    [Designer(typeof(Rect4Designer))]
    public class Rect3 : ContainerControl
    {
        private System.ComponentModel.IContainer components = null;

        public Rect3()
        {
            this.Paint += new PaintEventHandler(this.Rect_Paint);
            this.Click += new EventHandler(this.Rect_Click);
        }
        /// <summary>
        /// Both messages appear on a click: this one before base.OnClick raises Click, then "ddd"
        /// from the handler attached in the constructor.
        /// </summary>
        protected override void OnClick(System.EventArgs e)
        {
            System.Windows.Forms.MessageBox.Show("aaaa");
            base.OnClick(e);

        }
        private void Rect_Click(Object o, EventArgs e)
        {
            System.Windows.Forms.MessageBox.Show("ddd");
        }

        /// <summary>
        /// A new brush and pen are made on every paint and disposed after drawing.
        /// </summary>
        private void Rect_Paint(Object o, PaintEventArgs e)
        {
           
            Brush mipincel = new SolidBrush(Color.Black);
            Pen milapizconbrocha = new Pen(mipincel);
            milapizconbrocha.Color = Color.Black;
            milapizconbrocha.Width = 2;
            // Starting at 1 keeps the 2-pixel pen inside the top and left edges; a 100x50 control
            // gives a 98x48 rectangle reaching x=99, y=51, so the bottom edge falls partly outside
            // the client area.
            e.Graphics.DrawRectangle(milapizconbrocha, new Rectangle(1, 1, this.Width - 2, this.Height-2));
            milapizconbrocha.Dispose();
            mipincel.Dispose();
        }

        private void Rect_Load(object sender, System.EventArgs e)
        {
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
       
    }
}
