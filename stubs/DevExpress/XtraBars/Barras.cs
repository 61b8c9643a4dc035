// Sustituto de los controles comerciales DevExpress WinForms: barras de comandos (BarManager, Bar,
// BarButtonItem, BarStaticItem) sobre un ToolStrip acoplado al formulario.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
    public enum BarDockStyle { None, Left, Top, Right, Bottom, Standalone }

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item) { Item = item; }

        public BarItem Item { get; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class BarItems : Collection<BarItem>
    {
        private readonly BarManager manager;

        internal BarItems(BarManager manager) { this.manager = manager; }

        protected override void InsertItem(int index, BarItem item)
        {
            if (Contains(item)) return;
            item.Manager = manager;
            base.InsertItem(index, item);
        }
    }

    public class BarManager : Component
    {
        private Control form;
        private readonly List<Bar> barras = new List<Bar>();

        public BarManager() { Items = new BarItems(this); }

        public BarItems Items { get; }

        /// <summary>El formulario (o control) donde se acoplan las barras.</summary>
        public Control Form
        {
            get => form;
            set
            {
                if (form != null) form.ControlAdded -= Form_ControlAdded;
                form = value;
                if (form == null) return;
                form.ControlAdded += Form_ControlAdded;
                foreach (var b in barras) Acoplar(b);
            }
        }

        internal void Registrar(Bar barra)
        {
            barras.Add(barra);
            if (form != null) Acoplar(barra);
        }

        internal void Acoplar(Bar barra)
        {
            if (form == null || barra.Tira.Parent == form) return;
            form.Controls.Add(barra.Tira);
            barra.Tira.SendToBack();
        }

        // Las barras quedan en el borde del formulario aunque después se agreguen otros controles acoplados.
        private void Form_ControlAdded(object sender, ControlEventArgs e)
        {
            if (barras.Exists(b => b.Tira == e.Control)) return;
            foreach (var b in barras) b.Tira.SendToBack();
        }
    }

    public class BarOptions
    {
        /// <summary>
        /// These three options are stored here and never read. The strip always fills its edge and
        /// shows no grip and no customization button. In DevExpress, DrawDragBorder true draws the
        /// drag grip and AllowQuickCustomization true adds the quick-customization button at the
        /// end of the bar.
        /// </summary>
        public bool AllowQuickCustomization { get; set; } = true;
        public bool DrawDragBorder { get; set; } = true;
        public bool UseWholeRow { get; set; }
    }

    public class BarItemLink
    {
        private readonly ToolStripSeparator separador;

        internal BarItemLink(BarItem item, ToolStripItem elemento, ToolStripSeparator separador)
        {
            Item = item;
            Elemento = elemento;
            this.separador = separador;
        }

        public BarItem Item { get; }

        internal ToolStripItem Elemento { get; }

        /// <summary>Dibuja un separador antes del elemento.</summary>
        public bool BeginGroup
        {
            get => separador.Visible;
            set => separador.Visible = value;
        }
    }

    public class Bar
    {
        private BarDockStyle dockStyle = BarDockStyle.Top;

        public Bar(BarManager manager, string name)
        {
            Tira = new ToolStrip { Dock = System.Windows.Forms.DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden, Text = name };
            Manager = manager;
            manager?.Registrar(this);
        }

        internal ToolStrip Tira { get; }

        public BarManager Manager { get; }

        public BarOptions OptionsBar { get; } = new BarOptions();

        public BarDockStyle DockStyle
        {
            get => dockStyle;
            set
            {
                dockStyle = value;
                switch (value)
                {
                    case BarDockStyle.Bottom: Tira.Dock = System.Windows.Forms.DockStyle.Bottom; break;
                    case BarDockStyle.Left: Tira.Dock = System.Windows.Forms.DockStyle.Left; break;
                    case BarDockStyle.Right: Tira.Dock = System.Windows.Forms.DockStyle.Right; break;
                    case BarDockStyle.Top: Tira.Dock = System.Windows.Forms.DockStyle.Top; break;
                    default: Tira.Dock = System.Windows.Forms.DockStyle.None; break;
                }
            }
        }

        public BarItemLink AddItem(BarItem item)
        {
            if (Manager != null) Manager.Items.Add(item);
            var separador = new ToolStripSeparator { Visible = false };
            var elemento = item.CrearElemento();
            Tira.Items.Add(separador);
            Tira.Items.Add(elemento);
            return new BarItemLink(item, elemento, separador);
        }
    }

    public abstract class BarItem : Component
    {
        private readonly List<ToolStripItem> elementos = new List<ToolStripItem>();
        private string caption = "";
        private bool enabled = true;

        public BarManager Manager { get; internal set; }

        public string Caption
        {
            get => caption;
            set { caption = value ?? ""; foreach (var e in elementos) e.Text = caption; }
        }

        public bool Enabled
        {
            get => enabled;
            set { enabled = value; foreach (var e in elementos) e.Enabled = value; }
        }

        public event ItemClickEventHandler ItemClick;

        internal ToolStripItem CrearElemento()
        {
            var e = CrearElementoBase();
            e.Text = caption;
            e.Enabled = enabled;
            e.Click += (s, a) => { if (enabled) OnItemClick(new ItemClickEventArgs(this)); };
            elementos.Add(e);
            return e;
        }

        protected abstract ToolStripItem CrearElementoBase();

        protected virtual void OnItemClick(ItemClickEventArgs e) => ItemClick?.Invoke(this, e);
    }

    public class BarButtonItem : BarItem
    {
        public BarButtonItem(BarManager manager, string caption)
        {
            Caption = caption;
            manager?.Items.Add(this);
        }

        protected override ToolStripItem CrearElementoBase() => new ToolStripButton { DisplayStyle = ToolStripItemDisplayStyle.Text };
    }

    public class BarStaticItem : BarItem
    {
        protected override ToolStripItem CrearElementoBase() => new ToolStripLabel();
    }
}
