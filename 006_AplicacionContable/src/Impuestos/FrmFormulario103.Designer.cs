namespace AplicacionContable.Impuestos
{
    partial class FrmFormulario103
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            lblEmpresa = new DevExpress.XtraEditors.LabelControl();
            lblMes = new DevExpress.XtraEditors.LabelControl();
            cboMes = new DevExpress.XtraEditors.ComboBoxEdit();
            lblAnio = new DevExpress.XtraEditors.LabelControl();
            spAnio = new DevExpress.XtraEditors.SpinEdit();
            lblPagoPrevio = new DevExpress.XtraEditors.LabelControl();
            spPagoPrevio = new DevExpress.XtraEditors.SpinEdit();
            lblInteresMora = new DevExpress.XtraEditors.LabelControl();
            spInteresMora = new DevExpress.XtraEditors.SpinEdit();
            lblMulta = new DevExpress.XtraEditors.LabelControl();
            spMulta = new DevExpress.XtraEditors.SpinEdit();
            lblRucContador = new DevExpress.XtraEditors.LabelControl();
            txtRucContador = new DevExpress.XtraEditors.TextEdit();
            btnCalcular = new DevExpress.XtraEditors.SimpleButton();
            btnXml = new DevExpress.XtraEditors.SimpleButton();
            btnJson = new DevExpress.XtraEditors.SimpleButton();
            gridCasilleros = new DevExpress.XtraGrid.GridControl();
            gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            ((System.ComponentModel.ISupportInitialize)cboMes.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)spAnio.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)spPagoPrevio.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)spInteresMora.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)spMulta.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)txtRucContador.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)gridCasilleros).BeginInit();
            ((System.ComponentModel.ISupportInitialize)gridView1).BeginInit();
            SuspendLayout();
            // 
            // lblEmpresa
            // 
            lblEmpresa.Location = new System.Drawing.Point(12, 12);
            lblEmpresa.Name = "lblEmpresa";
            lblEmpresa.Size = new System.Drawing.Size(46, 13);
            lblEmpresa.TabIndex = 0;
            lblEmpresa.Text = "Empresa:";
            // 
            // lblMes
            // 
            lblMes.Location = new System.Drawing.Point(12, 46);
            lblMes.Name = "lblMes";
            lblMes.Size = new System.Drawing.Size(20, 13);
            lblMes.TabIndex = 1;
            lblMes.Text = "Mes";
            // 
            // cboMes
            // 
            cboMes.Location = new System.Drawing.Point(50, 43);
            cboMes.Name = "cboMes";
            cboMes.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            cboMes.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            cboMes.Size = new System.Drawing.Size(70, 20);
            cboMes.TabIndex = 2;
            // 
            // lblAnio
            // 
            lblAnio.Location = new System.Drawing.Point(140, 46);
            lblAnio.Name = "lblAnio";
            lblAnio.Size = new System.Drawing.Size(20, 13);
            lblAnio.TabIndex = 3;
            lblAnio.Text = "Año";
            // 
            // spAnio
            // 
            spAnio.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            spAnio.Location = new System.Drawing.Point(170, 43);
            spAnio.Name = "spAnio";
            spAnio.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Minus), new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Plus) });
            spAnio.Properties.IsFloatValue = false;
            spAnio.Properties.MaxValue = new decimal(new int[] { 9999, 0, 0, 0 });
            spAnio.Properties.MinValue = new decimal(new int[] { 2000, 0, 0, 0 });
            spAnio.Size = new System.Drawing.Size(80, 20);
            spAnio.TabIndex = 4;
            // 
            // lblPagoPrevio
            // 
            lblPagoPrevio.Location = new System.Drawing.Point(12, 81);
            lblPagoPrevio.Name = "lblPagoPrevio";
            lblPagoPrevio.Size = new System.Drawing.Size(101, 13);
            lblPagoPrevio.TabIndex = 5;
            lblPagoPrevio.Text = "Pago previo (2230)";
            // 
            // spPagoPrevio
            // 
            spPagoPrevio.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            spPagoPrevio.Location = new System.Drawing.Point(180, 78);
            spPagoPrevio.Name = "spPagoPrevio";
            spPagoPrevio.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Minus), new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Plus) });
            spPagoPrevio.Properties.MinValue = new decimal(new int[] { 0, 0, 0, 0 });
            spPagoPrevio.Size = new System.Drawing.Size(110, 20);
            spPagoPrevio.TabIndex = 6;
            // 
            // lblInteresMora
            // 
            lblInteresMora.Location = new System.Drawing.Point(320, 81);
            lblInteresMora.Name = "lblInteresMora";
            lblInteresMora.Size = new System.Drawing.Size(108, 13);
            lblInteresMora.TabIndex = 7;
            lblInteresMora.Text = "Interés por mora (2280)";
            // 
            // spInteresMora
            // 
            spInteresMora.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            spInteresMora.Location = new System.Drawing.Point(440, 78);
            spInteresMora.Name = "spInteresMora";
            spInteresMora.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Minus), new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Plus) });
            spInteresMora.Properties.MinValue = new decimal(new int[] { 0, 0, 0, 0 });
            spInteresMora.Size = new System.Drawing.Size(110, 20);
            spInteresMora.TabIndex = 8;
            // 
            // lblMulta
            // 
            lblMulta.Location = new System.Drawing.Point(12, 111);
            lblMulta.Name = "lblMulta";
            lblMulta.Size = new System.Drawing.Size(63, 13);
            lblMulta.TabIndex = 9;
            lblMulta.Text = "Multa (2290)";
            // 
            // spMulta
            // 
            spMulta.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            spMulta.Location = new System.Drawing.Point(180, 108);
            spMulta.Name = "spMulta";
            spMulta.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Minus), new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Plus) });
            spMulta.Properties.MinValue = new decimal(new int[] { 0, 0, 0, 0 });
            spMulta.Size = new System.Drawing.Size(110, 20);
            spMulta.TabIndex = 10;
            // 
            // lblRucContador
            // 
            lblRucContador.Location = new System.Drawing.Point(320, 111);
            lblRucContador.Name = "lblRucContador";
            lblRucContador.Size = new System.Drawing.Size(95, 13);
            lblRucContador.TabIndex = 11;
            lblRucContador.Text = "RUC contador (120)";
            // 
            // txtRucContador
            // 
            txtRucContador.Location = new System.Drawing.Point(440, 108);
            txtRucContador.Name = "txtRucContador";
            txtRucContador.Properties.MaxLength = 13;
            txtRucContador.Size = new System.Drawing.Size(130, 20);
            txtRucContador.TabIndex = 12;
            // 
            // btnCalcular
            // 
            btnCalcular.Location = new System.Drawing.Point(620, 41);
            btnCalcular.Name = "btnCalcular";
            btnCalcular.Size = new System.Drawing.Size(120, 28);
            btnCalcular.TabIndex = 13;
            btnCalcular.Text = "Calcular";
            btnCalcular.Click += btnCalcular_Click;
            // 
            // btnXml
            // 
            btnXml.Location = new System.Drawing.Point(620, 75);
            btnXml.Name = "btnXml";
            btnXml.Size = new System.Drawing.Size(120, 28);
            btnXml.TabIndex = 14;
            btnXml.Text = "Generar XML";
            btnXml.Click += btnXml_Click;
            // 
            // btnJson
            // 
            btnJson.Location = new System.Drawing.Point(620, 109);
            btnJson.Name = "btnJson";
            btnJson.Size = new System.Drawing.Size(120, 28);
            btnJson.TabIndex = 15;
            btnJson.Text = "Generar JSON";
            btnJson.Click += btnJson_Click;
            // 
            // gridCasilleros
            // 
            gridCasilleros.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            gridCasilleros.Location = new System.Drawing.Point(12, 145);
            gridCasilleros.MainView = gridView1;
            gridCasilleros.Name = "gridCasilleros";
            gridCasilleros.Size = new System.Drawing.Size(860, 404);
            gridCasilleros.TabIndex = 16;
            gridCasilleros.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { gridView1 });
            // 
            // gridView1
            // 
            gridView1.GridControl = gridCasilleros;
            gridView1.Name = "gridView1";
            gridView1.OptionsBehavior.Editable = false;
            gridView1.OptionsView.ColumnAutoWidth = false;
            // 
            // FrmFormulario103
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(884, 561);
            Controls.Add(gridCasilleros);
            Controls.Add(btnJson);
            Controls.Add(btnXml);
            Controls.Add(btnCalcular);
            Controls.Add(txtRucContador);
            Controls.Add(lblRucContador);
            Controls.Add(spMulta);
            Controls.Add(lblMulta);
            Controls.Add(spInteresMora);
            Controls.Add(lblInteresMora);
            Controls.Add(spPagoPrevio);
            Controls.Add(lblPagoPrevio);
            Controls.Add(spAnio);
            Controls.Add(lblAnio);
            Controls.Add(cboMes);
            Controls.Add(lblMes);
            Controls.Add(lblEmpresa);
            Name = "FrmFormulario103";
            Text = "Formulario 103 - Retenciones en la Fuente del Impuesto a la Renta";
            Load += FrmFormulario103_Load;
            ((System.ComponentModel.ISupportInitialize)cboMes.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)spAnio.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)spPagoPrevio.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)spInteresMora.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)spMulta.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)txtRucContador.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)gridCasilleros).EndInit();
            ((System.ComponentModel.ISupportInitialize)gridView1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private DevExpress.XtraEditors.LabelControl lblEmpresa;
        private DevExpress.XtraEditors.LabelControl lblMes;
        private DevExpress.XtraEditors.ComboBoxEdit cboMes;
        private DevExpress.XtraEditors.LabelControl lblAnio;
        private DevExpress.XtraEditors.SpinEdit spAnio;
        private DevExpress.XtraEditors.LabelControl lblPagoPrevio;
        private DevExpress.XtraEditors.SpinEdit spPagoPrevio;
        private DevExpress.XtraEditors.LabelControl lblInteresMora;
        private DevExpress.XtraEditors.SpinEdit spInteresMora;
        private DevExpress.XtraEditors.LabelControl lblMulta;
        private DevExpress.XtraEditors.SpinEdit spMulta;
        private DevExpress.XtraEditors.LabelControl lblRucContador;
        private DevExpress.XtraEditors.TextEdit txtRucContador;
        private DevExpress.XtraEditors.SimpleButton btnCalcular;
        private DevExpress.XtraEditors.SimpleButton btnXml;
        private DevExpress.XtraEditors.SimpleButton btnJson;
        private DevExpress.XtraGrid.GridControl gridCasilleros;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
    }
}
