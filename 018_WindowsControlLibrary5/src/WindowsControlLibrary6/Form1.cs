/*
 * Holds a form that shows one Rect4 set up by generated code, and a strongly typed wrapper over
 * the "WindowsControlLibrary6.Resource1" resources. The form's code sets baset and bbbb through
 * their validating setters and loads the hashtable from the form's own resources. Rect4Main builds
 * a separate ResourceManager over the same resource name, so both read the same strings and
 * bitmap.
 */
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Samples.Windows.Forms.TaskPane.Design;
using WindowsControlLibrary5;

namespace WindowsControlLibrary6
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private Rect4 rect41;
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// InitializeComponent must run here, before the form is shown, because it creates rect41
		/// and adds it to Controls.
		/// </summary>
		public Form1()
		{
			InitializeComponent();
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The null check matters here because InitializeComponent never assigns components.
			if( disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.rect41 = new WindowsControlLibrary5.Rect4();
            this.SuspendLayout();
            // 
            // rect41
            // 
            this.rect41.baset = WindowsControlLibrary5.Rect4.basetriangulo.abajo;
            this.rect41.bbbb = Tipos.TipoForma.Rectangulo;
            this.rect41.ht = ((System.Collections.Hashtable)(resources.GetObject("rect41.ht")));
            this.rect41.Location = new System.Drawing.Point(105, 104);
            this.rect41.Name = "rect41";
            this.rect41.Size = new System.Drawing.Size(270, 174);
            this.rect41.TabIndex = 0;
            this.rect41.texto = null;
            this.rect41.zzz.Items.AddRange(new object[] {
                    "aaa",
                    "www"});
            this.rect41.zzz.Location = new System.Drawing.Point(0, 0);
            this.rect41.zzz.Name = "";
            this.rect41.zzz.TabIndex = 0;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(585, 401);
            this.Controls.Add(this.rect41);
            this.Name = "Form1";
            this.Text = "Form1";
            this.ResumeLayout(false);

		}
		#endregion
	}
	/// <summary>
	/// A typed wrapper whose properties fetch each resource by key through one shared manager.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0"), global::System.Diagnostics.DebuggerNonUserCodeAttribute(), global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource1
    {

        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// While this stays null, ResourceManager lookups use the current UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource1()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // The manager is created on the first read and then reused by every property
                // below.
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("WindowsControlLibrary6.Resource1", typeof(Resource1).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        /// <summary>
        /// ColorRect is also the key that LocalisableDescription uses for Rect4's ColorRect
        /// property.
        /// </summary>
        internal static string ColorRect
        {
            get
            {
                return ResourceManager.GetString("ColorRect", resourceCulture);
            }
        }

        /// <summary>
        /// GetObject returns null when the resource is missing; the cast throws if the resource is
        /// present but is not a Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap Dibujo
        {
            get
            {
                object obj = ResourceManager.GetObject("Dibujo", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string Rect4
        {
            get
            {
                return ResourceManager.GetString("Rect4", resourceCulture);
            }
        }

        /// <summary>
        /// validarcombo is the message Rect4 uses when bbbb rejects a value.
        /// </summary>
        internal static string validarcombo
        {
            get
            {
                return ResourceManager.GetString("validarcombo", resourceCulture);
            }
        }
    }
}
