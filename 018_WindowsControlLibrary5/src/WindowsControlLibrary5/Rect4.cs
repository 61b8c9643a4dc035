/*
 * Defines a UserControl that scales a six-point outline and four blue guide lines to its current
 * size. The outline is drawn in the ColorRect color. The setters of baset and bbbb reject
 * out-of-range enum values, and the setters of baset, bbbb and ColorRect repaint only when the
 * value changes. The constructor fills sample items into the child list box, combo box and
 * hashtable, loads a bitmap from resources and takes the starting color from ColorRect's
 * DefaultValue attribute. A click turns the color yellow.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Microsoft.Samples.Windows.Forms.TaskPane.Design;
using Localizablemente;
using Microsoft.Samples.Windows.Forms.TaskPane;

namespace WindowsControlLibrary5
{
    /// <summary>
    /// Rect4Designer supplies the verbs shown for this control at design time.
    /// </summary>
    [Serializable]
    [Designer(typeof(Rect4Designer))]
    public class Rect4 : UserControl
    {
        /// <summary>
        /// The values run 0 to 3 in the order listed; the range check in baset relies on abajo
        /// being first and arriba last.
        /// </summary>
        public enum basetriangulo
        {
            abajo,
            derecho,
            izquierdo,
            arriba
        }
        
        /// <summary>
        /// The bitmap is loaded once in the constructor from the "Dibujo" resource; the cast throws
        /// if that resource is not a Bitmap.
        /// </summary>
        Bitmap mpb;
        basetriangulo pbaset;

        public string[] aaa;
        public basetriangulo baset
        {
            get
            {
                return pbaset;
            }
            set
            {
                // A cast integer such as (basetriangulo)7 is rejected here, because an enum
                // variable can hold values outside its named members.
                if (value < basetriangulo.abajo || value > basetriangulo.arriba)
                {
                    throw new ArgumentOutOfRangeException("Value", "Valor no correcto juju");

                }
                // Assigning the current value again skips Refresh, so no redundant repaint
                // happens.
                if (value != pbaset)
                {
                    pbaset = value;
                    Refresh();
                }
            }
        }
        private Hashtable pht = new Hashtable();
        /// <summary>
        /// The setter replaces the whole table, so the "1" entry added in the constructor is lost;
        /// Form1 sets it from a resource.
        /// </summary>
        public Hashtable ht
        {
            get
            {
                return pht;
            }
            set 
            {
                pht = value;
            }
        }

        private Tipos.TipoForma pbbbb = Tipos.TipoForma.Circulo;
        /// <summary>
        /// The default names Circulo, and the field starts at Circulo, so a fresh control
        /// matches its declared default.
        /// </summary>
        [DefaultValue(typeof(Tipos.TipoForma), "Circulo")]
        public Tipos.TipoForma bbbb
        {
            get { return pbbbb;  }
            set 
            {
                // This uses the same range rule as baset, with Rectangulo and Triangulo as the
                // bounds. The message comes from the "validarcombo" resource.
                if (value < Tipos.TipoForma.Rectangulo || value > Tipos.TipoForma.Triangulo)
                {
                    throw new ArgumentOutOfRangeException("Value", Rect4Main.GetResourceManager().GetString("validarcombo"));
                
                }
                if (value != pbbbb)
                {

                    pbbbb = value;
                    Refresh();
                
                
                }
            }
        }
        /// <summary>
        /// Replacing the combo box through the setter discards the six items the constructor added.
        /// </summary>
        private ComboBox pcmb = new ComboBox();
        [Description("Yo Soy El Combo")]
        [Category("Appearance222")]
        public ComboBox cmb
        {
            
            get 
            {
                return pcmb;
            
            }
            set 
            { 
                pcmb = value;
            
            
            }
        }


        private Color pColorRect;
        [DefaultValue(typeof(Color), "Black")]
        [LocalisableDescription("ColorRect")]
        [Localizable(true)]
        [Category("Appearance")]
        public Color ColorRect
        {
            get 
            {
                return pColorRect;
            
            }
            set 
            {
                // Color.Equals also compares whether a color is named, so Color.Red and
                // FromArgb(255,255,0,0) count as different and still trigger a repaint.
                if (!value.Equals(pColorRect))
                {
                    pColorRect = value;
                    Refresh();


                }
            
            
            }
        }

        private string ptexto;
        public string texto
        {
            get 
            {
                return ptexto;
            
            }
            set 
            {
                // No Refresh is called, because paint never reads this text.
                ptexto = value;
            
            
            }
        
        }
        private ListBox yyy = new ListBox();
        /// <summary>
        /// Content visibility makes the designer write the list box's Items, Location, Name and
        /// TabIndex into the form's code, rather than replacing the list box itself.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ListBox zzz
        {
            
            get { return yyy;
            
            }
            set 
            {
                yyy = value;
            
            }
        
        
        }






        /// <summary>
        /// The 10 is only an initial capacity; the list starts with zero items.
        /// </summary>
        private ArrayList parreglo = new ArrayList(10);
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ArrayList arreglo
        {

            get
            {
                return parreglo;
            }
            set
            {
                parreglo = value;
            }


        }





        public Rect4()
        {
            // yyy and zzz are the same list box, so after these two lines it holds "aaa" and then
            // "www".
            yyy.Items.Add("aaa");
            zzz.Items.Add("www");
            pcmb.Items.AddRange(new object[] {
                                         "Item 1",
                                         "Item 2",
                                         "Item 3",
                                         "Item 4",
                                         "Item 5"});
            pcmb.Items.Add("zzzzzz");
            
            pht.Add("1", "www");
            mpb = (Bitmap)Rect4Main.GetResourceManager().GetObject("Dibujo");
 
            // The starting color is read from ColorRect's DefaultValue through TypeDescriptor,
            // which gives Black, so the starting value matches the declared default.
            AttributeCollection dameatributos =  TypeDescriptor.GetProperties(this)["ColorRect"].Attributes;
            DefaultValueAttribute myAttribute;
	        myAttribute = ( DefaultValueAttribute)(dameatributos[typeof(DefaultValueAttribute)]);
            // This assigns the field rather than the property, so no Refresh runs while the
            // control is still being constructed.
            pColorRect = (Color)myAttribute.Value;
            this.Paint += new PaintEventHandler(this.Rect4_Paint);
            this.Click += new EventHandler(this.Rect4_Click);
        }
        /// <summary>
        /// The order is "aaaa", then "ddd" from the Click event, then the repaint in yellow. After
        /// the first click the color is already yellow, so later clicks do not repaint.
        /// </summary>
        protected override void OnClick(System.EventArgs e)
        {
            System.Windows.Forms.MessageBox.Show("aaaa");
            base.OnClick(e);
            ColorRect = Color.Yellow;
        }
        private void Rect4_Click(Object o, EventArgs e)
        {
            System.Windows.Forms.MessageBox.Show("ddd");
        }
       
        private void Rect4_Paint(Object o, PaintEventArgs e)
        {
            Brush mipincel = new SolidBrush(pColorRect);
            Pen milapizconbrocha = new Pen(mipincel);
            Pen mioli = new Pen(mipincel);
            mioli.Color = Color.Blue;
            
            milapizconbrocha.Color = ColorRect;
            milapizconbrocha.Width = 1;
            float auxi = milapizconbrocha.Width/2;
            // With a pen width of 1, auxi is 0.5, whose text is "0.5" or "0,5" depending on
            // culture. Removing ".5" or ",5" leaves "0", so auxi2 becomes 0.
            int auxi2 =int.Parse(auxi.ToString().Replace(".5","").Replace(",5",""));

            milapizconbrocha.Width = 1;

            // Width/4 is an integer division done before the multiply. For a width of 270 that
            // gives 67, then 67*2.5 = 167.5, which Convert.ToInt32 rounds to the even number 168.
            double aux = this.Width/4*2.5;
            int x1 = Convert.ToInt32(aux);
            aux = this.Height/4*1.5;
            int y1 = Convert.ToInt32(aux);
            aux = this.Width/4*3.3333;
            int x3 = Convert.ToInt32(aux);
            aux = this.Height/4*2.41;
            int y2 = Convert.ToInt32(aux);
            aux = this.Width/4*2.8;
            int x4 = Convert.ToInt32(aux);
            aux = this.Width/4*.6666;
            int x5 = Convert.ToInt32(aux);





            // For a 270 by 174 control the guides run from (135,0) to (223,174) and (45,174), and
            // two lines cross between y1=64 on the edges and the bottom points.
            e.Graphics.DrawLine(mioli, this.Width/2,0, x3, this.Height);
            e.Graphics.DrawLine(mioli, this.Width/2, 0, x5, this.Height);
            e.Graphics.DrawLine(mioli, this.Width, y1, x5, this.Height);
            e.Graphics.DrawLine(mioli, x3, this.Height, 0, y1);
            int a = 6;
            Point[] ramones = new Point[a];
            // Every Point starts at (0,0), so each Offset simply moves it to the given
            // coordinates.
            ramones[0].Offset(this.Width/2,0);
            ramones[1].Offset(x1, y1);
            ramones[2].Offset(this.Width, y1);
            ramones[3].Offset(x4, y2);
            ramones[4].Offset(x3, this.Height);
            ramones[5].Offset(this.Width/2, this.Height/4*3);
            // For a 270 by 174 control the polygon's points are (135,0), (168,64), (270,64),
            // (188,104), (223,174) and (135,129).
            e.Graphics.DrawPolygon(milapizconbrocha, ramones);
            mioli.Dispose();
            milapizconbrocha.Dispose();
            mipincel.Dispose();
        }



        public void hola()
        {
        }
        private void InitializeComponent()
        {
            // 
            // Rect4
            // 
            this.SuspendLayout();
            this.BackColor = Color.Transparent;
            this.Name = "Rect4";
            this.Load += new EventHandler(this.Rect4_Load);
            this.ResumeLayout(false);

            

        }

        private void Rect4_Load(object sender, EventArgs e)
        {

        }
    }
}
