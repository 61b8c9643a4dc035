/*
 * Defines a Panel that outlines itself in red on every paint. A click shows two message boxes:
 * OnClick shows "aaaa" and then calls base.OnClick, which raises Click and so runs Rect_Click.
 */
namespace WindowsControlLibrary5
{
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    public class Rect2 : Panel
    {
        private System.ComponentModel.IContainer components = null;

        public Rect2()
        {
            this.Paint += new PaintEventHandler(this.Rect_Paint);
            this.Click += new EventHandler(this.Rect_Click);
        }
        /// <summary>
        /// Because base.OnClick raises the Click event, the "aaaa" box always appears before the
        /// "ddd" box.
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

        private void Rect_Paint(Object o, PaintEventArgs e)
        {
           
            Brush mipincel = new SolidBrush(Color.Red);
            Pen milapizconbrocha = new Pen(mipincel);
            milapizconbrocha.Color = Color.Red;
            milapizconbrocha.Width = 2;
            // The inset is uneven: for a 100 by 50 panel the outline runs from (1,1) to (91,41),
            // leaving a wider gap on the right and bottom than on the left and top.
            e.Graphics.DrawRectangle(milapizconbrocha, new Rectangle(1, 1, this.Width - 10, this.Height - 10));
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
