namespace AplicacionContable.RecursosHumanos
{
    partial class FrmAprobarHorasExtrasJornada
    {
        private System.ComponentModel.IContainer components = null;

        private DevExpress.XtraEditors.PanelControl pnlFiltros;
        private DevExpress.XtraEditors.SpinEdit spnMes;
        private DevExpress.XtraEditors.SpinEdit spnAnio;
        private DevExpress.XtraEditors.ComboBoxEdit cboEstado;
        private DevExpress.XtraEditors.LabelControl lblMes;
        private DevExpress.XtraEditors.LabelControl lblAnio;
        private DevExpress.XtraEditors.LabelControl lblEstado;
        private DevExpress.XtraEditors.SimpleButton btnConsultar;
        private DevExpress.XtraEditors.SimpleButton btnPreparar;
        private DevExpress.XtraEditors.SimpleButton btnSugerencia;
        private DevExpress.XtraEditors.SimpleButton btnTodoE;
        private DevExpress.XtraEditors.SimpleButton btnTodoS;
        private DevExpress.XtraEditors.SimpleButton btnGuardar;
        private DevExpress.XtraEditors.SimpleButton btnAprobar;
        private DevExpress.XtraEditors.SimpleButton btnPreview;
        private DevExpress.XtraEditors.SimpleButton btnPromover;
        private DevExpress.XtraGrid.GridControl gridJornadas;
        private DevExpress.XtraGrid.Views.Grid.GridView gvJornadas;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit repHoras;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repTipoHora;
        private DevExpress.XtraEditors.SplitterControl splitter;
        private DevExpress.XtraEditors.PanelControl pnlPreview;
        private DevExpress.XtraEditors.LabelControl lblPreview;
        private DevExpress.XtraEditors.LabelControl lblElegibilidad;
        private DevExpress.XtraEditors.LabelControl lblFinSemana;
        private DevExpress.XtraGrid.GridControl gridPreview;
        private DevExpress.XtraGrid.Views.Grid.GridView gvPreview;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Código generado por el Diseñador de componentes

        private void InitializeComponent()
        {
            pnlFiltros = new DevExpress.XtraEditors.PanelControl();
            lblFinSemana = new DevExpress.XtraEditors.LabelControl();
            lblElegibilidad = new DevExpress.XtraEditors.LabelControl();
            btnPromover = new DevExpress.XtraEditors.SimpleButton();
            btnPreview = new DevExpress.XtraEditors.SimpleButton();
            btnAprobar = new DevExpress.XtraEditors.SimpleButton();
            btnGuardar = new DevExpress.XtraEditors.SimpleButton();
            btnTodoS = new DevExpress.XtraEditors.SimpleButton();
            btnTodoE = new DevExpress.XtraEditors.SimpleButton();
            btnSugerencia = new DevExpress.XtraEditors.SimpleButton();
            btnPreparar = new DevExpress.XtraEditors.SimpleButton();
            btnConsultar = new DevExpress.XtraEditors.SimpleButton();
            cboEstado = new DevExpress.XtraEditors.ComboBoxEdit();
            lblEstado = new DevExpress.XtraEditors.LabelControl();
            spnAnio = new DevExpress.XtraEditors.SpinEdit();
            lblAnio = new DevExpress.XtraEditors.LabelControl();
            spnMes = new DevExpress.XtraEditors.SpinEdit();
            lblMes = new DevExpress.XtraEditors.LabelControl();
            gridJornadas = new DevExpress.XtraGrid.GridControl();
            gvJornadas = new DevExpress.XtraGrid.Views.Grid.GridView();
            repHoras = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            repTipoHora = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            splitter = new DevExpress.XtraEditors.SplitterControl();
            pnlPreview = new DevExpress.XtraEditors.PanelControl();
            gridPreview = new DevExpress.XtraGrid.GridControl();
            gvPreview = new DevExpress.XtraGrid.Views.Grid.GridView();
            lblPreview = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)pnlFiltros).BeginInit();
            pnlFiltros.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)cboEstado.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)spnAnio.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)spnMes.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)gridJornadas).BeginInit();
            ((System.ComponentModel.ISupportInitialize)gvJornadas).BeginInit();
            ((System.ComponentModel.ISupportInitialize)repHoras).BeginInit();
            ((System.ComponentModel.ISupportInitialize)repTipoHora).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pnlPreview).BeginInit();
            pnlPreview.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)gridPreview).BeginInit();
            ((System.ComponentModel.ISupportInitialize)gvPreview).BeginInit();
            SuspendLayout();
            // 
            // pnlFiltros
            // 
            pnlFiltros.Controls.Add(lblFinSemana);
            pnlFiltros.Controls.Add(lblElegibilidad);
            pnlFiltros.Controls.Add(btnPromover);
            pnlFiltros.Controls.Add(btnPreview);
            pnlFiltros.Controls.Add(btnAprobar);
            pnlFiltros.Controls.Add(btnGuardar);
            pnlFiltros.Controls.Add(btnTodoS);
            pnlFiltros.Controls.Add(btnTodoE);
            pnlFiltros.Controls.Add(btnSugerencia);
            pnlFiltros.Controls.Add(btnPreparar);
            pnlFiltros.Controls.Add(btnConsultar);
            pnlFiltros.Controls.Add(cboEstado);
            pnlFiltros.Controls.Add(lblEstado);
            pnlFiltros.Controls.Add(spnAnio);
            pnlFiltros.Controls.Add(lblAnio);
            pnlFiltros.Controls.Add(spnMes);
            pnlFiltros.Controls.Add(lblMes);
            pnlFiltros.Dock = System.Windows.Forms.DockStyle.Top;
            pnlFiltros.Location = new System.Drawing.Point(0, 0);
            pnlFiltros.Name = "pnlFiltros";
            pnlFiltros.Size = new System.Drawing.Size(1370, 112);
            pnlFiltros.TabIndex = 0;
            // 
            // lblFinSemana
            // 
            lblFinSemana.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            lblFinSemana.Location = new System.Drawing.Point(12, 90);
            lblFinSemana.Name = "lblFinSemana";
            lblFinSemana.Size = new System.Drawing.Size(1345, 17);
            lblFinSemana.TabIndex = 15;
            lblFinSemana.Text = "Los sábados y domingos solo generan horas extras cuando la regla del área correspondiente está activada.";
            // 
            // lblElegibilidad
            // 
            lblElegibilidad.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            lblElegibilidad.Location = new System.Drawing.Point(12, 72);
            lblElegibilidad.Name = "lblElegibilidad";
            lblElegibilidad.Size = new System.Drawing.Size(1345, 17);
            lblElegibilidad.TabIndex = 16;
            lblElegibilidad.Text = "Solo aparecen empleados activos con área asignada y con horas extras activadas en su área.";
            // 
            // btnPromover
            // 
            btnPromover.Location = new System.Drawing.Point(395, 42);
            btnPromover.Name = "btnPromover";
            btnPromover.Size = new System.Drawing.Size(140, 25);
            btnPromover.TabIndex = 0;
            btnPromover.Text = "Registrar en RhHoras";
            btnPromover.Click += btnPromover_Click;
            // 
            // btnPreview
            // 
            btnPreview.Location = new System.Drawing.Point(264, 42);
            btnPreview.Name = "btnPreview";
            btnPreview.Size = new System.Drawing.Size(125, 25);
            btnPreview.TabIndex = 1;
            btnPreview.Text = "Preview de RhHoras";
            btnPreview.Click += btnPreview_Click;
            // 
            // btnAprobar
            // 
            btnAprobar.Location = new System.Drawing.Point(138, 42);
            btnAprobar.Name = "btnAprobar";
            btnAprobar.Size = new System.Drawing.Size(120, 25);
            btnAprobar.TabIndex = 2;
            btnAprobar.Text = "Aprobar seleccionadas";
            btnAprobar.Click += btnAprobar_Click;
            // 
            // btnGuardar
            // 
            btnGuardar.Location = new System.Drawing.Point(12, 42);
            btnGuardar.Name = "btnGuardar";
            btnGuardar.Size = new System.Drawing.Size(120, 25);
            btnGuardar.TabIndex = 3;
            btnGuardar.Text = "Guardar tipo E/S";
            btnGuardar.Click += btnGuardar_Click;
            // 
            // btnTodoS
            // 
            btnTodoS.Location = new System.Drawing.Point(219, 42);
            btnTodoS.Name = "btnTodoS";
            btnTodoS.Size = new System.Drawing.Size(85, 25);
            btnTodoS.TabIndex = 4;
            btnTodoS.Text = "Todo como S";
            btnTodoS.Visible = false;
            btnTodoS.Click += btnTodoS_Click;
            // 
            // btnTodoE
            // 
            btnTodoE.Location = new System.Drawing.Point(128, 42);
            btnTodoE.Name = "btnTodoE";
            btnTodoE.Size = new System.Drawing.Size(85, 25);
            btnTodoE.TabIndex = 5;
            btnTodoE.Text = "Todo como E";
            btnTodoE.Visible = false;
            btnTodoE.Click += btnTodoE_Click;
            // 
            // btnSugerencia
            // 
            btnSugerencia.Location = new System.Drawing.Point(12, 42);
            btnSugerencia.Name = "btnSugerencia";
            btnSugerencia.Size = new System.Drawing.Size(110, 25);
            btnSugerencia.TabIndex = 6;
            btnSugerencia.Text = "Usar sugerencia";
            btnSugerencia.Visible = false;
            btnSugerencia.Click += btnSugerencia_Click;
            // 
            // btnPreparar
            // 
            btnPreparar.Location = new System.Drawing.Point(442, 9);
            btnPreparar.Name = "btnPreparar";
            btnPreparar.Size = new System.Drawing.Size(110, 25);
            btnPreparar.TabIndex = 7;
            btnPreparar.Text = "Calcular";
            btnPreparar.Click += btnPreparar_Click;
            // 
            // btnConsultar
            // 
            btnConsultar.Location = new System.Drawing.Point(354, 9);
            btnConsultar.Name = "btnConsultar";
            btnConsultar.Size = new System.Drawing.Size(82, 25);
            btnConsultar.TabIndex = 8;
            btnConsultar.Text = "Consultar";
            btnConsultar.Click += btnConsultar_Click;
            // 
            // cboEstado
            // 
            cboEstado.Location = new System.Drawing.Point(266, 12);
            cboEstado.Name = "cboEstado";
            cboEstado.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            cboEstado.Size = new System.Drawing.Size(82, 20);
            cboEstado.TabIndex = 9;
            // 
            // lblEstado
            // 
            lblEstado.Location = new System.Drawing.Point(220, 15);
            lblEstado.Name = "lblEstado";
            lblEstado.Size = new System.Drawing.Size(37, 13);
            lblEstado.TabIndex = 10;
            lblEstado.Text = "Estado:";
            // 
            // spnAnio
            // 
            spnAnio.EditValue = new decimal(new int[] { 2026, 0, 0, 0 });
            spnAnio.Location = new System.Drawing.Point(145, 12);
            spnAnio.Name = "spnAnio";
            spnAnio.Properties.IsFloatValue = false;
            spnAnio.Properties.Mask.EditMask = "N00";
            spnAnio.Properties.MaxValue = new decimal(new int[] { 2100, 0, 0, 0 });
            spnAnio.Properties.MinValue = new decimal(new int[] { 2020, 0, 0, 0 });
            spnAnio.Size = new System.Drawing.Size(65, 20);
            spnAnio.TabIndex = 11;
            // 
            // lblAnio
            // 
            lblAnio.Location = new System.Drawing.Point(110, 15);
            lblAnio.Name = "lblAnio";
            lblAnio.Size = new System.Drawing.Size(23, 13);
            lblAnio.TabIndex = 12;
            lblAnio.Text = "Año:";
            // 
            // spnMes
            // 
            spnMes.EditValue = new decimal(new int[] { 1, 0, 0, 0 });
            spnMes.Location = new System.Drawing.Point(47, 12);
            spnMes.Name = "spnMes";
            spnMes.Properties.IsFloatValue = false;
            spnMes.Properties.Mask.EditMask = "N00";
            spnMes.Properties.MaxValue = new decimal(new int[] { 12, 0, 0, 0 });
            spnMes.Properties.MinValue = new decimal(new int[] { 1, 0, 0, 0 });
            spnMes.Size = new System.Drawing.Size(52, 20);
            spnMes.TabIndex = 13;
            // 
            // lblMes
            // 
            lblMes.Location = new System.Drawing.Point(12, 15);
            lblMes.Name = "lblMes";
            lblMes.Size = new System.Drawing.Size(23, 13);
            lblMes.TabIndex = 14;
            lblMes.Text = "Mes:";
            // 
            // gridJornadas
            // 
            gridJornadas.Dock = System.Windows.Forms.DockStyle.Fill;
            gridJornadas.Location = new System.Drawing.Point(0, 112);
            gridJornadas.MainView = gvJornadas;
            gridJornadas.Name = "gridJornadas";
            gridJornadas.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] { repHoras, repTipoHora });
            gridJornadas.Size = new System.Drawing.Size(1370, 400);
            gridJornadas.TabIndex = 1;
            gridJornadas.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { gvJornadas });
            // 
            // gvJornadas
            // 
            gvJornadas.GridControl = gridJornadas;
            gvJornadas.Name = "gvJornadas";
            gvJornadas.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
            gvJornadas.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
            gvJornadas.OptionsSelection.MultiSelect = true;
            gvJornadas.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.CheckBoxRowSelect;
            gvJornadas.OptionsView.ColumnAutoWidth = false;
            gvJornadas.OptionsView.ShowAutoFilterRow = true;
            gvJornadas.OptionsView.ShowGroupPanel = false;
            gvJornadas.RowStyle += gvJornadas_RowStyle;
            gvJornadas.ShowingEditor += gvJornadas_ShowingEditor;
            // 
            // repHoras
            // 
            repHoras.AutoHeight = false;
            repHoras.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton() });
            repHoras.Increment = new decimal(new int[] { 25, 0, 0, 131072 });
            repHoras.Mask.EditMask = "n2";
            repHoras.MaxValue = new decimal(new int[] { 24, 0, 0, 0 });
            repHoras.Name = "repHoras";
            // 
            // repTipoHora
            // 
            repTipoHora.AutoHeight = false;
            repTipoHora.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            repTipoHora.Items.AddRange(new object[] { "E", "S" });
            repTipoHora.Name = "repTipoHora";
            repTipoHora.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // splitter
            // 
            splitter.Dock = System.Windows.Forms.DockStyle.Bottom;
            splitter.Location = new System.Drawing.Point(0, 512);
            splitter.Name = "splitter";
            splitter.Size = new System.Drawing.Size(1370, 8);
            splitter.TabIndex = 2;
            splitter.TabStop = false;
            // 
            // pnlPreview
            // 
            pnlPreview.Controls.Add(gridPreview);
            pnlPreview.Controls.Add(lblPreview);
            pnlPreview.Dock = System.Windows.Forms.DockStyle.Bottom;
            pnlPreview.Location = new System.Drawing.Point(0, 520);
            pnlPreview.Name = "pnlPreview";
            pnlPreview.Size = new System.Drawing.Size(1370, 190);
            pnlPreview.TabIndex = 3;
            // 
            // gridPreview
            // 
            gridPreview.Dock = System.Windows.Forms.DockStyle.Fill;
            gridPreview.Location = new System.Drawing.Point(2, 23);
            gridPreview.MainView = gvPreview;
            gridPreview.Name = "gridPreview";
            gridPreview.Size = new System.Drawing.Size(1366, 165);
            gridPreview.TabIndex = 0;
            gridPreview.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { gvPreview });
            // 
            // gvPreview
            // 
            gvPreview.GridControl = gridPreview;
            gvPreview.Name = "gvPreview";
            gvPreview.OptionsBehavior.Editable = false;
            gvPreview.OptionsView.ColumnAutoWidth = false;
            gvPreview.OptionsView.ShowGroupPanel = false;
            // 
            // lblPreview
            // 
            lblPreview.Dock = System.Windows.Forms.DockStyle.Top;
            lblPreview.Location = new System.Drawing.Point(2, 2);
            lblPreview.Name = "lblPreview";
            lblPreview.Padding = new System.Windows.Forms.Padding(4);
            lblPreview.Size = new System.Drawing.Size(104, 21);
            lblPreview.TabIndex = 1;
            lblPreview.Text = "Resultado / Preview";
            // 
            // FrmAprobarHorasExtrasJornada
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(1370, 710);
            Controls.Add(gridJornadas);
            Controls.Add(splitter);
            Controls.Add(pnlPreview);
            Controls.Add(pnlFiltros);
            Name = "FrmAprobarHorasExtrasJornada";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Aprobar horas Extras";
            Load += FrmAprobarHorasExtrasJornada_Load;
            ((System.ComponentModel.ISupportInitialize)pnlFiltros).EndInit();
            pnlFiltros.ResumeLayout(false);
            pnlFiltros.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)cboEstado.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)spnAnio.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)spnMes.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)gridJornadas).EndInit();
            ((System.ComponentModel.ISupportInitialize)gvJornadas).EndInit();
            ((System.ComponentModel.ISupportInitialize)repHoras).EndInit();
            ((System.ComponentModel.ISupportInitialize)repTipoHora).EndInit();
            ((System.ComponentModel.ISupportInitialize)pnlPreview).EndInit();
            pnlPreview.ResumeLayout(false);
            pnlPreview.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)gridPreview).EndInit();
            ((System.ComponentModel.ISupportInitialize)gvPreview).EndInit();
            ResumeLayout(false);
        }

        #endregion
    }
}
