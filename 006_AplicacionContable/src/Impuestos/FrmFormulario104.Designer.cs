using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;

namespace AplicacionContable.Impuestos
{
    partial class FrmFormulario104
    {
        private System.ComponentModel.IContainer components = null;
        private LabelControl lblEmpresa;
        private LabelControl lblMes;
        private ComboBoxEdit cboMes;
        private LabelControl lblAnio;
        private SpinEdit spAnio;
        private CheckEdit chkVentas0ConCredito;
        private LabelControl lblCredAdq;
        private SpinEdit spCredAdq;
        private LabelControl lblCredRet;
        private SpinEdit spCredRet;
        private LabelControl lblPagoPrevio;
        private SpinEdit spPagoPrevio;
        private LabelControl lblRucContador;
        private TextEdit txtRucContador;
        private SimpleButton btnCalcular;
        private SimpleButton btnXml;
        private SimpleButton btnJson;
        private GridControl gridCasilleros;
        private GridView gridView1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblEmpresa = new LabelControl();
            this.lblMes = new LabelControl();
            this.cboMes = new ComboBoxEdit();
            this.lblAnio = new LabelControl();
            this.spAnio = new SpinEdit();
            this.chkVentas0ConCredito = new CheckEdit();
            this.lblCredAdq = new LabelControl();
            this.spCredAdq = new SpinEdit();
            this.lblCredRet = new LabelControl();
            this.spCredRet = new SpinEdit();
            this.lblPagoPrevio = new LabelControl();
            this.spPagoPrevio = new SpinEdit();
            this.lblRucContador = new LabelControl();
            this.txtRucContador = new TextEdit();
            this.btnCalcular = new SimpleButton();
            this.btnXml = new SimpleButton();
            this.btnJson = new SimpleButton();
            this.gridCasilleros = new GridControl();
            this.gridView1 = new GridView();

            ((System.ComponentModel.ISupportInitialize)(this.cboMes.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spAnio.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkVentas0ConCredito.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spCredAdq.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spCredRet.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spPagoPrevio.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtRucContador.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridCasilleros)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            this.SuspendLayout();
            // lblEmpresa
            this.lblEmpresa.Location = new System.Drawing.Point(12, 12);
            this.lblEmpresa.Name = "lblEmpresa";
            this.lblEmpresa.Size = new System.Drawing.Size(46, 13);
            this.lblEmpresa.TabIndex = 0;
            this.lblEmpresa.Text = "Empresa:";
            // lblMes
            this.lblMes.Location = new System.Drawing.Point(12, 46);
            this.lblMes.Name = "lblMes";
            this.lblMes.Size = new System.Drawing.Size(20, 13);
            this.lblMes.TabIndex = 1;
            this.lblMes.Text = "Mes";
            // cboMes
            this.cboMes.Location = new System.Drawing.Point(50, 43);
            this.cboMes.Name = "cboMes";
            this.cboMes.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboMes.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cboMes.Size = new System.Drawing.Size(70, 20);
            this.cboMes.TabIndex = 2;
            // lblAnio
            this.lblAnio.Location = new System.Drawing.Point(140, 46);
            this.lblAnio.Name = "lblAnio";
            this.lblAnio.Size = new System.Drawing.Size(20, 13);
            this.lblAnio.TabIndex = 3;
            this.lblAnio.Text = "Año";
            // spAnio
            this.spAnio.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spAnio.Location = new System.Drawing.Point(170, 43);
            this.spAnio.Name = "spAnio";
            this.spAnio.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.SpinDown),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.SpinUp)});
            this.spAnio.Properties.IsFloatValue = false;
            this.spAnio.Properties.MaxValue = new decimal(new int[] { 9999, 0, 0, 0 });
            this.spAnio.Properties.MinValue = new decimal(new int[] { 2000, 0, 0, 0 });
            this.spAnio.Size = new System.Drawing.Size(80, 20);
            this.spAnio.TabIndex = 4;
            // chkVentas0ConCredito
            this.chkVentas0ConCredito.Location = new System.Drawing.Point(280, 44);
            this.chkVentas0ConCredito.Name = "chkVentas0ConCredito";
            this.chkVentas0ConCredito.Properties.Caption = "Ventas 0% dan derecho a crédito";
            this.chkVentas0ConCredito.Size = new System.Drawing.Size(230, 19);
            this.chkVentas0ConCredito.TabIndex = 5;
            // lblCredAdq
            this.lblCredAdq.Location = new System.Drawing.Point(12, 81);
            this.lblCredAdq.Name = "lblCredAdq";
            this.lblCredAdq.Size = new System.Drawing.Size(151, 13);
            this.lblCredAdq.TabIndex = 6;
            this.lblCredAdq.Text = "Créd. trib. mes ant. (adquis.)";
            // spCredAdq
            this.spCredAdq.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spCredAdq.Location = new System.Drawing.Point(180, 78);
            this.spCredAdq.Name = "spCredAdq";
            this.spCredAdq.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.SpinDown),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.SpinUp)});
            this.spCredAdq.Properties.MinValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spCredAdq.Size = new System.Drawing.Size(110, 20);
            this.spCredAdq.TabIndex = 7;
            // lblCredRet
            this.lblCredRet.Location = new System.Drawing.Point(12, 111);
            this.lblCredRet.Name = "lblCredRet";
            this.lblCredRet.Size = new System.Drawing.Size(148, 13);
            this.lblCredRet.TabIndex = 8;
            this.lblCredRet.Text = "Créd. trib. mes ant. (retenc.)";
            // spCredRet
            this.spCredRet.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spCredRet.Location = new System.Drawing.Point(180, 108);
            this.spCredRet.Name = "spCredRet";
            this.spCredRet.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.SpinDown),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.SpinUp)});
            this.spCredRet.Properties.MinValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spCredRet.Size = new System.Drawing.Size(110, 20);
            this.spCredRet.TabIndex = 9;
            // lblPagoPrevio
            this.lblPagoPrevio.Location = new System.Drawing.Point(320, 81);
            this.lblPagoPrevio.Name = "lblPagoPrevio";
            this.lblPagoPrevio.Size = new System.Drawing.Size(57, 13);
            this.lblPagoPrevio.TabIndex = 10;
            this.lblPagoPrevio.Text = "Pago previo";
            // spPagoPrevio
            this.spPagoPrevio.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spPagoPrevio.Location = new System.Drawing.Point(410, 78);
            this.spPagoPrevio.Name = "spPagoPrevio";
            this.spPagoPrevio.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.SpinDown),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.SpinUp)});
            this.spPagoPrevio.Properties.MinValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spPagoPrevio.Size = new System.Drawing.Size(110, 20);
            this.spPagoPrevio.TabIndex = 11;
            // lblRucContador
            this.lblRucContador.Location = new System.Drawing.Point(320, 111);
            this.lblRucContador.Name = "lblRucContador";
            this.lblRucContador.Size = new System.Drawing.Size(101, 13);
            this.lblRucContador.TabIndex = 12;
            this.lblRucContador.Text = "RUC contador (2810)";
            // txtRucContador
            this.txtRucContador.Location = new System.Drawing.Point(440, 108);
            this.txtRucContador.Name = "txtRucContador";
            this.txtRucContador.Properties.MaxLength = 13;
            this.txtRucContador.Size = new System.Drawing.Size(130, 20);
            this.txtRucContador.TabIndex = 13;
            // btnCalcular
            this.btnCalcular.Location = new System.Drawing.Point(620, 41);
            this.btnCalcular.Name = "btnCalcular";
            this.btnCalcular.Size = new System.Drawing.Size(120, 28);
            this.btnCalcular.TabIndex = 14;
            this.btnCalcular.Text = "Calcular";
            this.btnCalcular.Click += new System.EventHandler(this.btnCalcular_Click);
            // btnXml
            this.btnXml.Location = new System.Drawing.Point(620, 75);
            this.btnXml.Name = "btnXml";
            this.btnXml.Size = new System.Drawing.Size(120, 28);
            this.btnXml.TabIndex = 15;
            this.btnXml.Text = "Generar XML";
            this.btnXml.Click += new System.EventHandler(this.btnXml_Click);
            // btnJson
            this.btnJson.Location = new System.Drawing.Point(620, 109);
            this.btnJson.Name = "btnJson";
            this.btnJson.Size = new System.Drawing.Size(120, 28);
            this.btnJson.TabIndex = 16;
            this.btnJson.Text = "Generar JSON";
            this.btnJson.Click += new System.EventHandler(this.btnJson_Click);
            // gridCasilleros
            this.gridCasilleros.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
            | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.gridCasilleros.Location = new System.Drawing.Point(12, 145);
            this.gridCasilleros.MainView = this.gridView1;
            this.gridCasilleros.Name = "gridCasilleros";
            this.gridCasilleros.Size = new System.Drawing.Size(860, 404);
            this.gridCasilleros.TabIndex = 17;
            this.gridCasilleros.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            // gridView1
            this.gridView1.GridControl = this.gridCasilleros;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsBehavior.Editable = false;
            this.gridView1.OptionsView.ColumnAutoWidth = false;
            // FrmFormulario104
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(884, 561);
            this.Controls.Add(this.gridCasilleros);
            this.Controls.Add(this.btnJson);
            this.Controls.Add(this.btnXml);
            this.Controls.Add(this.btnCalcular);
            this.Controls.Add(this.txtRucContador);
            this.Controls.Add(this.lblRucContador);
            this.Controls.Add(this.spPagoPrevio);
            this.Controls.Add(this.lblPagoPrevio);
            this.Controls.Add(this.spCredRet);
            this.Controls.Add(this.lblCredRet);
            this.Controls.Add(this.spCredAdq);
            this.Controls.Add(this.lblCredAdq);
            this.Controls.Add(this.chkVentas0ConCredito);
            this.Controls.Add(this.spAnio);
            this.Controls.Add(this.lblAnio);
            this.Controls.Add(this.cboMes);
            this.Controls.Add(this.lblMes);
            this.Controls.Add(this.lblEmpresa);
            this.Name = "FrmFormulario104";
            this.Text = "Formulario 104 - Declaración de IVA";
            this.Load += new System.EventHandler(this.FrmFormulario104_Load);
            ((System.ComponentModel.ISupportInitialize)(this.cboMes.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spAnio.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkVentas0ConCredito.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spCredAdq.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spCredRet.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spPagoPrevio.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtRucContador.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridCasilleros)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
