// Sustituto de los controles comerciales DevExpress WinForms: paneles, grupo con título, contenedor
// dividido y divisor, sobre Panel, GroupBox, SplitContainer y Splitter.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { Default, NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003 }
}

namespace DevExpress.XtraEditors
{
    public class PanelControl : Panel, ISupportInitialize
    {
        private BorderStyles borderStyle;

        public PanelControl()
        {
            base.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        }

        public new BorderStyles BorderStyle
        {
            get => borderStyle;
            set
            {
                borderStyle = value;
                // Every style except NoBorder and Style3D becomes a single line here, so Default,
                // Simple, Flat, HotFlat, UltraFlat and Office2003 all look the same in this stub,
                // whereas DevExpress draws them with different borders.
                base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None
                    : value == BorderStyles.Style3D ? System.Windows.Forms.BorderStyle.Fixed3D : System.Windows.Forms.BorderStyle.FixedSingle;
            }
        }

        public void BeginInit() { }

        public void EndInit() { }
    }

    public class GroupControl : GroupBox, ISupportInitialize
    {
        /// <summary>El marco del grupo siempre se dibuja; NoBorder se acepta sin efecto.</summary>
        public BorderStyles BorderStyle { get; set; }

        public void BeginInit() { }

        public void EndInit() { }
    }

    /// <summary>Dos paneles con un divisor; Horizontal = paneles lado a lado; SplitterPosition = tamaño del Panel1.</summary>
    public class SplitContainerControl : SplitContainer
    {
        private int splitterPosition = -1;

        public SplitContainerControl()
        {
            FixedPanel = FixedPanel.Panel1;
            Orientation = Orientation.Vertical;
            SplitterMoved += AlMoverDivisor;
        }

        public bool Horizontal
        {
            get => Orientation == Orientation.Vertical;
            set { Orientation = value ? Orientation.Vertical : Orientation.Horizontal; AplicarPosicion(); }
        }

        public int SplitterPosition
        {
            get => splitterPosition < 0 ? SplitterDistance : splitterPosition;
            set { splitterPosition = value; AplicarPosicion(); }
        }

        // La posición se aplica cuando el tamaño del contenedor la admite.
        private void AplicarPosicion()
        {
            if (splitterPosition < 0) return;
            int total = Orientation == Orientation.Vertical ? Width : Height;
            if (splitterPosition >= Panel1MinSize && splitterPosition <= total - Panel2MinSize - SplitterWidth)
            {
                try { SplitterDistance = splitterPosition; } catch (InvalidOperationException) { }
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (splitterPosition >= 0 && SplitterDistance != splitterPosition) AplicarPosicion();
        }

        private void AlMoverDivisor(object sender, SplitterEventArgs e)
        {
            int total = Orientation == Orientation.Vertical ? Width : Height;
            if (total > splitterPosition + Panel2MinSize + SplitterWidth) splitterPosition = SplitterDistance;
        }
    }

    public class SplitterControl : Splitter
    {
    }
}
