/*
 * Provides the design-time designer for Rect4. The Verbs property builds two verbs the first time
 * it is read. The first verb shows a message, opens a Form1 and then calls CambiarPropiedades,
 * which paints the component black, shows its name and hooks click and paint handlers onto it. The
 * second verb only shows a message.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Data;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;
using Localizablemente;
using WindowsControlLibrary5;

namespace Microsoft.Samples.Windows.Forms.TaskPane.Design
{
    [Serializable, System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
    public class Rect4Designer : ScrollableControlDesigner
    {
        DesignerVerbCollection m_Verbs;
        DesignerVerbCollection m_verbCollection;
        DesignerVerb m_CambiarVerb;
        private Rect4 rect;
        public Rect4 Rect
        {
            get { return rect; }
            set { rect = value; }
        }
        /// <summary>
        /// Handlers are added on each call and never removed, so after n calls a single click on
        /// the component shows the message n times.
        /// </summary>
        private void CambiarPropiedades(object sender, EventArgs e)
        {
            // Rect3 and Rect4 share this designer, so the component is used as a Control.
            Control myControl = (Control)Component;
            myControl.BackColor = Color.Black;
            System.Windows.Forms.MessageBox.Show ("eeee" + myControl.Name.ToString());
            myControl.Paint += new PaintEventHandler(this.tp_Paint);
            myControl.Click += new EventHandler(this.tp_Click_1);
        }
        private void tp_Click_1(Object o, EventArgs e)
        {
            System.Windows.Forms.MessageBox.Show("ABBABBBBB111");
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        private void tp_Paint(Object o, PaintEventArgs e)
        {
            
        }
        /// <summary>
        /// The collection is built only on the first read and kept in m_Verbs, so later reads
        /// return the same collection with the same two verbs.
        /// </summary>
        public override DesignerVerbCollection Verbs
        {
            get
            {
                if (m_Verbs == null)
                {
                    m_Verbs = new DesignerVerbCollection();
                    m_Verbs.Add(new DesignerVerb("First aaa Designer Verb",
                       new EventHandler(OnFirstItemSelected)));
                    m_Verbs.Add(new DesignerVerb("Second Designer Verb",
                          new EventHandler(OnSecondItemSelected)));
                    m_verbCollection = new DesignerVerbCollection();
                    m_CambiarVerb = new DesignerVerb(Rect4Main.GetResourceManager().GetString("Rect4"), new EventHandler(CambiarPropiedades));
                }
                return m_Verbs;
            }
        }
        public Rect4Designer()
        {
        }
        /// <summary>
        /// The steps run in this order: a message box, then a non-modal Form1, then
        /// CambiarPropiedades. CambiarPropiedades is called with null event args, which it never
        /// reads.
        /// </summary>
        private void OnFirstItemSelected(object sender, EventArgs args)
        {
            MessageBox.Show("The first designer verb was invoked.");

            // Show returns at once, so the method goes on to CambiarPropiedades while the new form
            // stays open. Building Form1 also builds a Rect4, which reads the shared resources
            // through Rect4Main.
            new WindowsControlLibrary6.Form1().Show();
            this.CambiarPropiedades(this, null);
        }
        private void OnSecondItemSelected(object sender, EventArgs args)
        {
            MessageBox.Show("The second designer verb was invoked.");
        }
    }
}
