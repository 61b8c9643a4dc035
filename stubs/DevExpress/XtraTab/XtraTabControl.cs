// Sustituto de los controles comerciales DevExpress WinForms: pestañas sobre TabControl/TabPage.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraTab
{
    public class XtraTabPage : TabPage
    {
        public XtraTabPage() { UseVisualStyleBackColor = true; }
    }

    public class XtraTabControl : TabControl, ISupportInitialize
    {
        public XtraTabPage SelectedTabPage
        {
            get => SelectedTab as XtraTabPage;
            set => SelectedTab = value;
        }

        /// <summary>
        /// Empty in this stub; the DevExpress control defers layout until EndInit.
        /// </summary>
        public void BeginInit() { }

        public void EndInit() { }
    }
}
