/*
 * Defines a form with two buttons that have no click handlers and a Rect4 set up the same way as
 * in Form1. The form's code sets the control's properties and then adds all three controls to the
 * form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WindowsControlLibrary5;


namespace WindowsControlLibrary6
{
    public class Form2 : Form
    {
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private WindowsControlLibrary5.Rect4 rect41;
        private System.ComponentModel.IContainer components = null;

        public Form2()
        {
            InitializeComponent();
           
        }

        private void Form2_Load(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// components is never assigned in InitializeComponent, so only base.Dispose does real work
        /// here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form2));
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.rect41 = new WindowsControlLibrary5.Rect4();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(27, 49);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(142, 54);
            this.button1.TabIndex = 0;
            this.button1.Text = "button1";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(66, 156);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(183, 69);
            this.button2.TabIndex = 1;
            this.button2.Text = "button2";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // rect41
            // 
            this.rect41.baset = WindowsControlLibrary5.Rect4.basetriangulo.abajo;
            this.rect41.bbbb = Tipos.TipoForma.Rectangulo;
            this.rect41.ht = ((System.Collections.Hashtable)(resources.GetObject("rect41.ht")));
            this.rect41.Location = new System.Drawing.Point(298, 61);
            this.rect41.Name = "rect41";
            this.rect41.Size = new System.Drawing.Size(136, 232);
            this.rect41.TabIndex = 2;
            this.rect41.texto = null;
            this.rect41.zzz.Items.AddRange(new object[] {
            "aaa",
            "www"});
            this.rect41.zzz.Location = new System.Drawing.Point(0, 0);
            this.rect41.zzz.Name = "";
            this.rect41.zzz.TabIndex = 0;
            // 
            // Form2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(480, 370);
            this.Controls.Add(this.rect41);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Name = "Form2";
            this.Text = "Form2";
            this.Load += new System.EventHandler(this.Form2_Load);
            this.ResumeLayout(false);

        }

        
        #endregion
    }
}
