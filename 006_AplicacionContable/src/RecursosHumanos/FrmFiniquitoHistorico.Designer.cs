namespace AplicacionContable.RecursosHumanos
{
    partial class FrmFiniquitoHistorico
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
            this.grpCabecera = new DevExpress.XtraEditors.GroupControl();
            this.lblEmpresaCap = new DevExpress.XtraEditors.LabelControl();
            this.lblEmpresa = new DevExpress.XtraEditors.LabelControl();
            this.lblEmpleadoCap = new DevExpress.XtraEditors.LabelControl();
            this.lblEmpleado = new DevExpress.XtraEditors.LabelControl();
            this.lblNombre = new DevExpress.XtraEditors.LabelControl();
            this.lblFechaEntradaCap = new DevExpress.XtraEditors.LabelControl();
            this.dtpEntrada = new DevExpress.XtraEditors.DateEdit();
            this.lblFechaSalidaCap = new DevExpress.XtraEditors.LabelControl();
            this.dtpSalida = new DevExpress.XtraEditors.DateEdit();
            this.lblCausaCap = new DevExpress.XtraEditors.LabelControl();
            this.cboCausa = new DevExpress.XtraEditors.LookUpEdit();
            this.lblObsCap = new DevExpress.XtraEditors.LabelControl();
            this.txtObservacion = new DevExpress.XtraEditors.MemoEdit();
            this.lblAvisoActivo = new DevExpress.XtraEditors.LabelControl();
            this.btnGuardarRelacion = new DevExpress.XtraEditors.SimpleButton();
            this.tabPrincipal = new DevExpress.XtraTab.XtraTabControl();
            this.pageRubros = new DevExpress.XtraTab.XtraTabPage();
            this.lblAniosCap = new DevExpress.XtraEditors.LabelControl();
            this.spAnios = new DevExpress.XtraEditors.SpinEdit();
            this.lblDiasCap = new DevExpress.XtraEditors.LabelControl();
            this.spDias = new DevExpress.XtraEditors.SpinEdit();
            this.lblSueldoCap = new DevExpress.XtraEditors.LabelControl();
            this.spSueldo = new DevExpress.XtraEditors.SpinEdit();
            this.lblSueldoPropCap = new DevExpress.XtraEditors.LabelControl();
            this.spSueldoProp = new DevExpress.XtraEditors.SpinEdit();
            this.lblD13Cap = new DevExpress.XtraEditors.LabelControl();
            this.spD13 = new DevExpress.XtraEditors.SpinEdit();
            this.lblD14Cap = new DevExpress.XtraEditors.LabelControl();
            this.spD14 = new DevExpress.XtraEditors.SpinEdit();
            this.lblVacCap = new DevExpress.XtraEditors.LabelControl();
            this.spVac = new DevExpress.XtraEditors.SpinEdit();
            this.lblB185Cap = new DevExpress.XtraEditors.LabelControl();
            this.spB185 = new DevExpress.XtraEditors.SpinEdit();
            this.lblI188Cap = new DevExpress.XtraEditors.LabelControl();
            this.spI188 = new DevExpress.XtraEditors.SpinEdit();
            this.lblOtrosIngCap = new DevExpress.XtraEditors.LabelControl();
            this.spOtrosIng = new DevExpress.XtraEditors.SpinEdit();
            this.lblOtrosDescCap = new DevExpress.XtraEditors.LabelControl();
            this.spOtrosDesc = new DevExpress.XtraEditors.SpinEdit();
            this.btnCalcular = new DevExpress.XtraEditors.SimpleButton();
            this.lblNotaCalculo = new DevExpress.XtraEditors.LabelControl();
            this.grpTotales = new DevExpress.XtraEditors.GroupControl();
            this.lblTotIngCap = new DevExpress.XtraEditors.LabelControl();
            this.lblTotIng = new DevExpress.XtraEditors.LabelControl();
            this.lblDescPrestCap = new DevExpress.XtraEditors.LabelControl();
            this.lblDescPrest = new DevExpress.XtraEditors.LabelControl();
            this.lblTotDescCap = new DevExpress.XtraEditors.LabelControl();
            this.lblTotDesc = new DevExpress.XtraEditors.LabelControl();
            this.lblLiquidoCap = new DevExpress.XtraEditors.LabelControl();
            this.lblLiquido = new DevExpress.XtraEditors.LabelControl();
            this.lblAvisoLiquido = new DevExpress.XtraEditors.LabelControl();
            this.pagePrestamo = new DevExpress.XtraTab.XtraTabPage();
            this.chkSinPrestamo = new DevExpress.XtraEditors.CheckEdit();
            this.btnRefrescarPrestamos = new DevExpress.XtraEditors.SimpleButton();
            this.gridPrestamos = new DevExpress.XtraGrid.GridControl();
            this.gridViewPrestamos = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.lblPrestamoSeleccionado = new DevExpress.XtraEditors.LabelControl();
            this.pagePago = new DevExpress.XtraTab.XtraTabPage();
            this.lblFechaPagoCap = new DevExpress.XtraEditors.LabelControl();
            this.dtpFechaPago = new DevExpress.XtraEditors.DateEdit();
            this.lblEjercicioCap = new DevExpress.XtraEditors.LabelControl();
            this.spEjercicio = new DevExpress.XtraEditors.SpinEdit();
            this.lblTipoCompCap = new DevExpress.XtraEditors.LabelControl();
            this.cboTipoComprobante = new DevExpress.XtraEditors.LookUpEdit();
            this.lblCentroCap = new DevExpress.XtraEditors.LabelControl();
            this.txtCentroCostos = new DevExpress.XtraEditors.TextEdit();
            this.lblCtaBancoCap = new DevExpress.XtraEditors.LabelControl();
            this.cboCuentaBancaria = new DevExpress.XtraEditors.LookUpEdit();
            this.lblChequeCap = new DevExpress.XtraEditors.LabelControl();
            this.spNroCheque = new DevExpress.XtraEditors.SpinEdit();
            this.lblRetIRCap = new DevExpress.XtraEditors.LabelControl();
            this.spRetencionIR = new DevExpress.XtraEditors.SpinEdit();
            this.lblResumenPago = new DevExpress.XtraEditors.LabelControl();
            this.pageHistorial = new DevExpress.XtraTab.XtraTabPage();
            this.gridActas = new DevExpress.XtraGrid.GridControl();
            this.gridViewActas = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridBitacora = new DevExpress.XtraGrid.GridControl();
            this.gridViewBitacora = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.btnRefrescarHistorial = new DevExpress.XtraEditors.SimpleButton();
            this.panelBotones = new DevExpress.XtraEditors.PanelControl();
            this.btnGuardarBorrador = new DevExpress.XtraEditors.SimpleButton();
            this.btnGenerar = new DevExpress.XtraEditors.SimpleButton();
            this.btnContabilizar = new DevExpress.XtraEditors.SimpleButton();
            this.btnRevertir = new DevExpress.XtraEditors.SimpleButton();
            this.btnAnularActa = new DevExpress.XtraEditors.SimpleButton();
            this.btnCerrar = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.grpCabecera)).BeginInit();
            this.grpCabecera.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dtpEntrada.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtpEntrada.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtpSalida.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtpSalida.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboCausa.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtObservacion.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tabPrincipal)).BeginInit();
            this.tabPrincipal.SuspendLayout();
            this.pageRubros.SuspendLayout();
            this.pagePrestamo.SuspendLayout();
            this.pagePago.SuspendLayout();
            this.pageHistorial.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spAnios.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spDias.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spSueldo.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spSueldoProp.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spD13.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spD14.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spVac.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spB185.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spI188.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spOtrosIng.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spOtrosDesc.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpTotales)).BeginInit();
            this.grpTotales.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkSinPrestamo.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridPrestamos)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewPrestamos)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtpFechaPago.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtpFechaPago.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spEjercicio.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboTipoComprobante.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCentroCostos.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboCuentaBancaria.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spNroCheque.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spRetencionIR.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridActas)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewActas)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridBitacora)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewBitacora)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelBotones)).BeginInit();
            this.panelBotones.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpCabecera
            // 
            this.grpCabecera.Controls.Add(this.lblEmpresaCap);
            this.grpCabecera.Controls.Add(this.lblEmpresa);
            this.grpCabecera.Controls.Add(this.lblEmpleadoCap);
            this.grpCabecera.Controls.Add(this.lblEmpleado);
            this.grpCabecera.Controls.Add(this.lblNombre);
            this.grpCabecera.Controls.Add(this.lblFechaEntradaCap);
            this.grpCabecera.Controls.Add(this.dtpEntrada);
            this.grpCabecera.Controls.Add(this.lblFechaSalidaCap);
            this.grpCabecera.Controls.Add(this.dtpSalida);
            this.grpCabecera.Controls.Add(this.lblCausaCap);
            this.grpCabecera.Controls.Add(this.cboCausa);
            this.grpCabecera.Controls.Add(this.lblObsCap);
            this.grpCabecera.Controls.Add(this.txtObservacion);
            this.grpCabecera.Controls.Add(this.lblAvisoActivo);
            this.grpCabecera.Controls.Add(this.btnGuardarRelacion);
            this.grpCabecera.Location = new System.Drawing.Point(8, 8);
            this.grpCabecera.Name = "grpCabecera";
            this.grpCabecera.Size = new System.Drawing.Size(1076, 168);
            this.grpCabecera.TabIndex = 0;
            this.grpCabecera.Text = "Relacion laboral historica (anterior al reingreso)";
            // 
            // lblEmpresaCap
            // 
            this.lblEmpresaCap.Location = new System.Drawing.Point(14, 28);
            this.lblEmpresaCap.Name = "lblEmpresaCap";
            this.lblEmpresaCap.Size = new System.Drawing.Size(46, 13);
            this.lblEmpresaCap.TabIndex = 1;
            this.lblEmpresaCap.Text = "Empresa:";
            // 
            // lblEmpresa
            // 
            this.lblEmpresa.Location = new System.Drawing.Point(95, 28);
            this.lblEmpresa.Name = "lblEmpresa";
            this.lblEmpresa.Size = new System.Drawing.Size(60, 13);
            this.lblEmpresa.TabIndex = 2;
            this.lblEmpresa.Text = "-";
            // 
            // lblEmpleadoCap
            // 
            this.lblEmpleadoCap.Location = new System.Drawing.Point(180, 28);
            this.lblEmpleadoCap.Name = "lblEmpleadoCap";
            this.lblEmpleadoCap.Size = new System.Drawing.Size(51, 13);
            this.lblEmpleadoCap.TabIndex = 3;
            this.lblEmpleadoCap.Text = "Empleado:";
            // 
            // lblEmpleado
            // 
            this.lblEmpleado.Location = new System.Drawing.Point(245, 28);
            this.lblEmpleado.Name = "lblEmpleado";
            this.lblEmpleado.Size = new System.Drawing.Size(60, 13);
            this.lblEmpleado.TabIndex = 4;
            this.lblEmpleado.Text = "-";
            // 
            // lblNombre
            // 
            this.lblNombre.Location = new System.Drawing.Point(330, 28);
            this.lblNombre.Name = "lblNombre";
            this.lblNombre.Size = new System.Drawing.Size(400, 13);
            this.lblNombre.TabIndex = 5;
            this.lblNombre.Text = "-";
            // 
            // lblFechaEntradaCap
            // 
            this.lblFechaEntradaCap.Location = new System.Drawing.Point(14, 62);
            this.lblFechaEntradaCap.Name = "lblFechaEntradaCap";
            this.lblFechaEntradaCap.Size = new System.Drawing.Size(120, 13);
            this.lblFechaEntradaCap.TabIndex = 6;
            this.lblFechaEntradaCap.Text = "Fecha entrada historica:";
            // 
            // dtpEntrada
            // 
            this.dtpEntrada.EditValue = null;
            this.dtpEntrada.Location = new System.Drawing.Point(148, 59);
            this.dtpEntrada.Name = "dtpEntrada";
            this.dtpEntrada.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dtpEntrada.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dtpEntrada.Size = new System.Drawing.Size(120, 20);
            this.dtpEntrada.TabIndex = 7;
            // 
            // lblFechaSalidaCap
            // 
            this.lblFechaSalidaCap.Location = new System.Drawing.Point(290, 62);
            this.lblFechaSalidaCap.Name = "lblFechaSalidaCap";
            this.lblFechaSalidaCap.Size = new System.Drawing.Size(112, 13);
            this.lblFechaSalidaCap.TabIndex = 8;
            this.lblFechaSalidaCap.Text = "Fecha salida historica:";
            // 
            // dtpSalida
            // 
            this.dtpSalida.EditValue = null;
            this.dtpSalida.Location = new System.Drawing.Point(416, 59);
            this.dtpSalida.Name = "dtpSalida";
            this.dtpSalida.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dtpSalida.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dtpSalida.Size = new System.Drawing.Size(120, 20);
            this.dtpSalida.TabIndex = 9;
            // 
            // lblCausaCap
            // 
            this.lblCausaCap.Location = new System.Drawing.Point(560, 62);
            this.lblCausaCap.Name = "lblCausaCap";
            this.lblCausaCap.Size = new System.Drawing.Size(118, 13);
            this.lblCausaCap.TabIndex = 10;
            this.lblCausaCap.Text = "Causa de terminacion:";
            // 
            // cboCausa
            // 
            this.cboCausa.Location = new System.Drawing.Point(686, 59);
            this.cboCausa.Name = "cboCausa";
            this.cboCausa.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboCausa.Size = new System.Drawing.Size(220, 20);
            this.cboCausa.TabIndex = 11;
            // 
            // lblObsCap
            // 
            this.lblObsCap.Location = new System.Drawing.Point(14, 94);
            this.lblObsCap.Name = "lblObsCap";
            this.lblObsCap.Size = new System.Drawing.Size(110, 13);
            this.lblObsCap.TabIndex = 12;
            this.lblObsCap.Text = "Observacion / motivo:";
            // 
            // txtObservacion
            // 
            this.txtObservacion.Location = new System.Drawing.Point(148, 91);
            this.txtObservacion.Name = "txtObservacion";
            this.txtObservacion.Properties.MaxLength = 250;
            this.txtObservacion.Size = new System.Drawing.Size(758, 40);
            this.txtObservacion.TabIndex = 13;
            // 
            // lblAvisoActivo
            // 
            this.lblAvisoActivo.Location = new System.Drawing.Point(14, 140);
            this.lblAvisoActivo.Name = "lblAvisoActivo";
            this.lblAvisoActivo.Size = new System.Drawing.Size(900, 13);
            this.lblAvisoActivo.TabIndex = 14;
            this.lblAvisoActivo.Text = "-";
            this.lblAvisoActivo.Appearance.ForeColor = System.Drawing.Color.Firebrick;
            this.lblAvisoActivo.Appearance.Options.UseForeColor = true;
            // 
            // btnGuardarRelacion
            // 
            this.btnGuardarRelacion.Location = new System.Drawing.Point(920, 57);
            this.btnGuardarRelacion.Name = "btnGuardarRelacion";
            this.btnGuardarRelacion.Size = new System.Drawing.Size(140, 30);
            this.btnGuardarRelacion.TabIndex = 15;
            this.btnGuardarRelacion.Text = "Guardar relacion";
            this.btnGuardarRelacion.Click += new System.EventHandler(this.btnGuardarRelacion_Click);
            // 
            // tabPrincipal
            // 
            this.tabPrincipal.Location = new System.Drawing.Point(8, 182);
            this.tabPrincipal.Name = "tabPrincipal";
            this.tabPrincipal.SelectedTabPage = this.pageRubros;
            this.tabPrincipal.Size = new System.Drawing.Size(1076, 452);
            this.tabPrincipal.TabIndex = 16;
            this.tabPrincipal.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.pageRubros,
            this.pagePrestamo,
            this.pagePago,
            this.pageHistorial});
            // 
            // pageRubros
            // 
            this.pageRubros.Controls.Add(this.lblAniosCap);
            this.pageRubros.Controls.Add(this.spAnios);
            this.pageRubros.Controls.Add(this.lblDiasCap);
            this.pageRubros.Controls.Add(this.spDias);
            this.pageRubros.Controls.Add(this.lblSueldoCap);
            this.pageRubros.Controls.Add(this.spSueldo);
            this.pageRubros.Controls.Add(this.lblSueldoPropCap);
            this.pageRubros.Controls.Add(this.spSueldoProp);
            this.pageRubros.Controls.Add(this.lblD13Cap);
            this.pageRubros.Controls.Add(this.spD13);
            this.pageRubros.Controls.Add(this.lblD14Cap);
            this.pageRubros.Controls.Add(this.spD14);
            this.pageRubros.Controls.Add(this.lblVacCap);
            this.pageRubros.Controls.Add(this.spVac);
            this.pageRubros.Controls.Add(this.lblB185Cap);
            this.pageRubros.Controls.Add(this.spB185);
            this.pageRubros.Controls.Add(this.lblI188Cap);
            this.pageRubros.Controls.Add(this.spI188);
            this.pageRubros.Controls.Add(this.lblOtrosIngCap);
            this.pageRubros.Controls.Add(this.spOtrosIng);
            this.pageRubros.Controls.Add(this.lblOtrosDescCap);
            this.pageRubros.Controls.Add(this.spOtrosDesc);
            this.pageRubros.Controls.Add(this.btnCalcular);
            this.pageRubros.Controls.Add(this.lblNotaCalculo);
            this.pageRubros.Controls.Add(this.grpTotales);
            this.pageRubros.Name = "pageRubros";
            this.pageRubros.Size = new System.Drawing.Size(1070, 423);
            this.pageRubros.Text = "1. Rubros del acta";
            // 
            // lblAniosCap
            // 
            this.lblAniosCap.Location = new System.Drawing.Point(14, 18);
            this.lblAniosCap.Name = "lblAniosCap";
            this.lblAniosCap.Size = new System.Drawing.Size(90, 13);
            this.lblAniosCap.TabIndex = 0;
            this.lblAniosCap.Text = "Anios de servicio";
            // 
            // spAnios
            // 
            this.spAnios.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spAnios.Location = new System.Drawing.Point(190, 15);
            this.spAnios.Name = "spAnios";
            this.spAnios.Size = new System.Drawing.Size(120, 20);
            this.spAnios.TabIndex = 1;
            // 
            // lblDiasCap
            // 
            this.lblDiasCap.Location = new System.Drawing.Point(14, 45);
            this.lblDiasCap.Name = "lblDiasCap";
            this.lblDiasCap.Size = new System.Drawing.Size(130, 13);
            this.lblDiasCap.TabIndex = 2;
            this.lblDiasCap.Text = "Dias trabajados del mes";
            // 
            // spDias
            // 
            this.spDias.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spDias.Location = new System.Drawing.Point(190, 42);
            this.spDias.Name = "spDias";
            this.spDias.Size = new System.Drawing.Size(120, 20);
            this.spDias.TabIndex = 3;
            // 
            // lblSueldoCap
            // 
            this.lblSueldoCap.Location = new System.Drawing.Point(14, 72);
            this.lblSueldoCap.Name = "lblSueldoCap";
            this.lblSueldoCap.Size = new System.Drawing.Size(60, 13);
            this.lblSueldoCap.TabIndex = 4;
            this.lblSueldoCap.Text = "Sueldo base";
            // 
            // spSueldo
            // 
            this.spSueldo.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spSueldo.Location = new System.Drawing.Point(190, 69);
            this.spSueldo.Name = "spSueldo";
            this.spSueldo.Size = new System.Drawing.Size(120, 20);
            this.spSueldo.TabIndex = 5;
            // 
            // lblSueldoPropCap
            // 
            this.lblSueldoPropCap.Location = new System.Drawing.Point(14, 99);
            this.lblSueldoPropCap.Name = "lblSueldoPropCap";
            this.lblSueldoPropCap.Size = new System.Drawing.Size(96, 13);
            this.lblSueldoPropCap.TabIndex = 6;
            this.lblSueldoPropCap.Text = "Sueldo proporcional";
            // 
            // spSueldoProp
            // 
            this.spSueldoProp.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spSueldoProp.Location = new System.Drawing.Point(190, 96);
            this.spSueldoProp.Name = "spSueldoProp";
            this.spSueldoProp.Size = new System.Drawing.Size(120, 20);
            this.spSueldoProp.TabIndex = 7;
            // 
            // lblD13Cap
            // 
            this.lblD13Cap.Location = new System.Drawing.Point(14, 126);
            this.lblD13Cap.Name = "lblD13Cap";
            this.lblD13Cap.Size = new System.Drawing.Size(76, 13);
            this.lblD13Cap.TabIndex = 8;
            this.lblD13Cap.Text = "Decimo tercero";
            // 
            // spD13
            // 
            this.spD13.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spD13.Location = new System.Drawing.Point(190, 123);
            this.spD13.Name = "spD13";
            this.spD13.Size = new System.Drawing.Size(120, 20);
            this.spD13.TabIndex = 9;
            // 
            // lblD14Cap
            // 
            this.lblD14Cap.Location = new System.Drawing.Point(14, 153);
            this.lblD14Cap.Name = "lblD14Cap";
            this.lblD14Cap.Size = new System.Drawing.Size(72, 13);
            this.lblD14Cap.TabIndex = 10;
            this.lblD14Cap.Text = "Decimo cuarto";
            // 
            // spD14
            // 
            this.spD14.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spD14.Location = new System.Drawing.Point(190, 150);
            this.spD14.Name = "spD14";
            this.spD14.Size = new System.Drawing.Size(120, 20);
            this.spD14.TabIndex = 11;
            // 
            // lblVacCap
            // 
            this.lblVacCap.Location = new System.Drawing.Point(14, 180);
            this.lblVacCap.Name = "lblVacCap";
            this.lblVacCap.Size = new System.Drawing.Size(56, 13);
            this.lblVacCap.TabIndex = 12;
            this.lblVacCap.Text = "Vacaciones";
            // 
            // spVac
            // 
            this.spVac.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spVac.Location = new System.Drawing.Point(190, 177);
            this.spVac.Name = "spVac";
            this.spVac.Size = new System.Drawing.Size(120, 20);
            this.spVac.TabIndex = 13;
            // 
            // lblB185Cap
            // 
            this.lblB185Cap.Location = new System.Drawing.Point(14, 207);
            this.lblB185Cap.Name = "lblB185Cap";
            this.lblB185Cap.Size = new System.Drawing.Size(160, 13);
            this.lblB185Cap.TabIndex = 14;
            this.lblB185Cap.Text = "Bonificacion desahucio (Art.185)";
            // 
            // spB185
            // 
            this.spB185.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spB185.Location = new System.Drawing.Point(190, 204);
            this.spB185.Name = "spB185";
            this.spB185.Size = new System.Drawing.Size(120, 20);
            this.spB185.TabIndex = 15;
            // 
            // lblI188Cap
            // 
            this.lblI188Cap.Location = new System.Drawing.Point(14, 234);
            this.lblI188Cap.Name = "lblI188Cap";
            this.lblI188Cap.Size = new System.Drawing.Size(150, 13);
            this.lblI188Cap.TabIndex = 16;
            this.lblI188Cap.Text = "Indemnizacion (Art.188)";
            // 
            // spI188
            // 
            this.spI188.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spI188.Location = new System.Drawing.Point(190, 231);
            this.spI188.Name = "spI188";
            this.spI188.Size = new System.Drawing.Size(120, 20);
            this.spI188.TabIndex = 17;
            // 
            // lblOtrosIngCap
            // 
            this.lblOtrosIngCap.Location = new System.Drawing.Point(14, 261);
            this.lblOtrosIngCap.Name = "lblOtrosIngCap";
            this.lblOtrosIngCap.Size = new System.Drawing.Size(66, 13);
            this.lblOtrosIngCap.TabIndex = 18;
            this.lblOtrosIngCap.Text = "Otros ingresos";
            // 
            // spOtrosIng
            // 
            this.spOtrosIng.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spOtrosIng.Location = new System.Drawing.Point(190, 258);
            this.spOtrosIng.Name = "spOtrosIng";
            this.spOtrosIng.Size = new System.Drawing.Size(120, 20);
            this.spOtrosIng.TabIndex = 19;
            // 
            // lblOtrosDescCap
            // 
            this.lblOtrosDescCap.Location = new System.Drawing.Point(14, 288);
            this.lblOtrosDescCap.Name = "lblOtrosDescCap";
            this.lblOtrosDescCap.Size = new System.Drawing.Size(160, 13);
            this.lblOtrosDescCap.TabIndex = 20;
            this.lblOtrosDescCap.Text = "Otros descuentos (sin prestamo)";
            // 
            // spOtrosDesc
            // 
            this.spOtrosDesc.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spOtrosDesc.Location = new System.Drawing.Point(190, 285);
            this.spOtrosDesc.Name = "spOtrosDesc";
            this.spOtrosDesc.Size = new System.Drawing.Size(120, 20);
            this.spOtrosDesc.TabIndex = 21;
            // 
            // btnCalcular
            // 
            this.btnCalcular.Location = new System.Drawing.Point(14, 322);
            this.btnCalcular.Name = "btnCalcular";
            this.btnCalcular.Size = new System.Drawing.Size(296, 30);
            this.btnCalcular.TabIndex = 22;
            this.btnCalcular.Text = "Calcular sugerido (no reemplaza sin confirmar)";
            this.btnCalcular.Click += new System.EventHandler(this.btnCalcular_Click);
            // 
            // lblNotaCalculo
            // 
            this.lblNotaCalculo.Location = new System.Drawing.Point(14, 360);
            this.lblNotaCalculo.Name = "lblNotaCalculo";
            this.lblNotaCalculo.Size = new System.Drawing.Size(300, 50);
            this.lblNotaCalculo.TabIndex = 23;
            this.lblNotaCalculo.Text = "-";
            // 
            // grpTotales
            // 
            this.grpTotales.Controls.Add(this.lblTotIngCap);
            this.grpTotales.Controls.Add(this.lblTotIng);
            this.grpTotales.Controls.Add(this.lblDescPrestCap);
            this.grpTotales.Controls.Add(this.lblDescPrest);
            this.grpTotales.Controls.Add(this.lblTotDescCap);
            this.grpTotales.Controls.Add(this.lblTotDesc);
            this.grpTotales.Controls.Add(this.lblLiquidoCap);
            this.grpTotales.Controls.Add(this.lblLiquido);
            this.grpTotales.Controls.Add(this.lblAvisoLiquido);
            this.grpTotales.Location = new System.Drawing.Point(340, 15);
            this.grpTotales.Name = "grpTotales";
            this.grpTotales.Size = new System.Drawing.Size(430, 200);
            this.grpTotales.TabIndex = 24;
            this.grpTotales.Text = "Totales (calculados, no editables)";
            // 
            // lblTotIngCap
            // 
            this.lblTotIngCap.Location = new System.Drawing.Point(16, 32);
            this.lblTotIngCap.Name = "lblTotIngCap";
            this.lblTotIngCap.Size = new System.Drawing.Size(80, 13);
            this.lblTotIngCap.TabIndex = 0;
            this.lblTotIngCap.Text = "Total ingresos";
            // 
            // lblTotIng
            // 
            this.lblTotIng.Location = new System.Drawing.Point(250, 32);
            this.lblTotIng.Name = "lblTotIng";
            this.lblTotIng.Size = new System.Drawing.Size(160, 13);
            this.lblTotIng.TabIndex = 1;
            this.lblTotIng.Text = "0.00";
            // 
            // lblDescPrestCap
            // 
            this.lblDescPrestCap.Location = new System.Drawing.Point(16, 58);
            this.lblDescPrestCap.Name = "lblDescPrestCap";
            this.lblDescPrestCap.Size = new System.Drawing.Size(200, 13);
            this.lblDescPrestCap.TabIndex = 2;
            this.lblDescPrestCap.Text = "Descuento por liquidacion de prestamo";
            // 
            // lblDescPrest
            // 
            this.lblDescPrest.Location = new System.Drawing.Point(250, 58);
            this.lblDescPrest.Name = "lblDescPrest";
            this.lblDescPrest.Size = new System.Drawing.Size(160, 13);
            this.lblDescPrest.TabIndex = 3;
            this.lblDescPrest.Text = "0.00";
            // 
            // lblTotDescCap
            // 
            this.lblTotDescCap.Location = new System.Drawing.Point(16, 84);
            this.lblTotDescCap.Name = "lblTotDescCap";
            this.lblTotDescCap.Size = new System.Drawing.Size(90, 13);
            this.lblTotDescCap.TabIndex = 4;
            this.lblTotDescCap.Text = "Total descuentos";
            // 
            // lblTotDesc
            // 
            this.lblTotDesc.Location = new System.Drawing.Point(250, 84);
            this.lblTotDesc.Name = "lblTotDesc";
            this.lblTotDesc.Size = new System.Drawing.Size(160, 13);
            this.lblTotDesc.TabIndex = 5;
            this.lblTotDesc.Text = "0.00";
            // 
            // lblLiquidoCap
            // 
            this.lblLiquidoCap.Location = new System.Drawing.Point(16, 116);
            this.lblLiquidoCap.Name = "lblLiquidoCap";
            this.lblLiquidoCap.Size = new System.Drawing.Size(40, 13);
            this.lblLiquidoCap.TabIndex = 6;
            this.lblLiquidoCap.Text = "LIQUIDO";
            // 
            // lblLiquido
            // 
            this.lblLiquido.Location = new System.Drawing.Point(250, 116);
            this.lblLiquido.Name = "lblLiquido";
            this.lblLiquido.Size = new System.Drawing.Size(160, 13);
            this.lblLiquido.TabIndex = 7;
            this.lblLiquido.Text = "0.00";
            // 
            // lblAvisoLiquido
            // 
            this.lblAvisoLiquido.Location = new System.Drawing.Point(16, 146);
            this.lblAvisoLiquido.Name = "lblAvisoLiquido";
            this.lblAvisoLiquido.Size = new System.Drawing.Size(400, 40);
            this.lblAvisoLiquido.TabIndex = 8;
            this.lblAvisoLiquido.Text = "";
            this.lblAvisoLiquido.Appearance.ForeColor = System.Drawing.Color.Firebrick;
            this.lblAvisoLiquido.Appearance.Options.UseForeColor = true;
            // 
            // pagePrestamo
            // 
            this.pagePrestamo.Controls.Add(this.chkSinPrestamo);
            this.pagePrestamo.Controls.Add(this.btnRefrescarPrestamos);
            this.pagePrestamo.Controls.Add(this.gridPrestamos);
            this.pagePrestamo.Controls.Add(this.lblPrestamoSeleccionado);
            this.pagePrestamo.Name = "pagePrestamo";
            this.pagePrestamo.Size = new System.Drawing.Size(1070, 423);
            this.pagePrestamo.Text = "2. Prestamo a liquidar";
            // 
            // chkSinPrestamo
            // 
            this.chkSinPrestamo.Location = new System.Drawing.Point(14, 12);
            this.chkSinPrestamo.Name = "chkSinPrestamo";
            this.chkSinPrestamo.Properties.Caption = "Sin prestamo (eleccion explicita: este finiquito no liquida ningun prestamo)";
            this.chkSinPrestamo.Size = new System.Drawing.Size(480, 20);
            this.chkSinPrestamo.TabIndex = 0;
            this.chkSinPrestamo.CheckedChanged += new System.EventHandler(this.chkSinPrestamo_CheckedChanged);
            // 
            // btnRefrescarPrestamos
            // 
            this.btnRefrescarPrestamos.Location = new System.Drawing.Point(900, 8);
            this.btnRefrescarPrestamos.Name = "btnRefrescarPrestamos";
            this.btnRefrescarPrestamos.Size = new System.Drawing.Size(150, 26);
            this.btnRefrescarPrestamos.TabIndex = 1;
            this.btnRefrescarPrestamos.Text = "Recargar prestamos";
            this.btnRefrescarPrestamos.Click += new System.EventHandler(this.btnRefrescarPrestamos_Click);
            // 
            // gridPrestamos
            // 
            this.gridPrestamos.Location = new System.Drawing.Point(14, 40);
            this.gridPrestamos.MainView = this.gridViewPrestamos;
            this.gridPrestamos.Name = "gridPrestamos";
            this.gridPrestamos.Size = new System.Drawing.Size(1036, 300);
            this.gridPrestamos.TabIndex = 2;
            this.gridPrestamos.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewPrestamos});
            this.gridViewPrestamos.GridControl = this.gridPrestamos;
            this.gridViewPrestamos.Name = "gridViewPrestamos";
            this.gridViewPrestamos.OptionsBehavior.Editable = false;
            this.gridViewPrestamos.OptionsView.ShowGroupPanel = false;
            // 
            // lblPrestamoSeleccionado
            // 
            this.lblPrestamoSeleccionado.Location = new System.Drawing.Point(14, 352);
            this.lblPrestamoSeleccionado.Name = "lblPrestamoSeleccionado";
            this.lblPrestamoSeleccionado.Size = new System.Drawing.Size(1000, 50);
            this.lblPrestamoSeleccionado.TabIndex = 3;
            this.lblPrestamoSeleccionado.Text = "-";
            // 
            // pagePago
            // 
            this.pagePago.Controls.Add(this.lblFechaPagoCap);
            this.pagePago.Controls.Add(this.dtpFechaPago);
            this.pagePago.Controls.Add(this.lblEjercicioCap);
            this.pagePago.Controls.Add(this.spEjercicio);
            this.pagePago.Controls.Add(this.lblTipoCompCap);
            this.pagePago.Controls.Add(this.cboTipoComprobante);
            this.pagePago.Controls.Add(this.lblCentroCap);
            this.pagePago.Controls.Add(this.txtCentroCostos);
            this.pagePago.Controls.Add(this.lblCtaBancoCap);
            this.pagePago.Controls.Add(this.cboCuentaBancaria);
            this.pagePago.Controls.Add(this.lblChequeCap);
            this.pagePago.Controls.Add(this.spNroCheque);
            this.pagePago.Controls.Add(this.lblRetIRCap);
            this.pagePago.Controls.Add(this.spRetencionIR);
            this.pagePago.Controls.Add(this.lblResumenPago);
            this.pagePago.Name = "pagePago";
            this.pagePago.Size = new System.Drawing.Size(1070, 423);
            this.pagePago.Text = "3. Contabilizacion y pago";
            // 
            // lblFechaPagoCap
            // 
            this.lblFechaPagoCap.Location = new System.Drawing.Point(14, 20);
            this.lblFechaPagoCap.Name = "lblFechaPagoCap";
            this.lblFechaPagoCap.Size = new System.Drawing.Size(80, 13);
            this.lblFechaPagoCap.TabIndex = 0;
            this.lblFechaPagoCap.Text = "Fecha contable";
            // 
            // dtpFechaPago
            // 
            this.dtpFechaPago.EditValue = null;
            this.dtpFechaPago.Location = new System.Drawing.Point(190, 17);
            this.dtpFechaPago.Name = "dtpFechaPago";
            this.dtpFechaPago.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dtpFechaPago.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dtpFechaPago.Size = new System.Drawing.Size(140, 20);
            this.dtpFechaPago.TabIndex = 1;
            // 
            // lblEjercicioCap
            // 
            this.lblEjercicioCap.Location = new System.Drawing.Point(14, 47);
            this.lblEjercicioCap.Name = "lblEjercicioCap";
            this.lblEjercicioCap.Size = new System.Drawing.Size(48, 13);
            this.lblEjercicioCap.TabIndex = 2;
            this.lblEjercicioCap.Text = "Ejercicio";
            // 
            // spEjercicio
            // 
            this.spEjercicio.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spEjercicio.Location = new System.Drawing.Point(190, 44);
            this.spEjercicio.Name = "spEjercicio";
            this.spEjercicio.Size = new System.Drawing.Size(140, 20);
            this.spEjercicio.TabIndex = 3;
            // 
            // lblTipoCompCap
            // 
            this.lblTipoCompCap.Location = new System.Drawing.Point(14, 74);
            this.lblTipoCompCap.Name = "lblTipoCompCap";
            this.lblTipoCompCap.Size = new System.Drawing.Size(104, 13);
            this.lblTipoCompCap.TabIndex = 4;
            this.lblTipoCompCap.Text = "Tipo de comprobante";
            // 
            // cboTipoComprobante
            // 
            this.cboTipoComprobante.Location = new System.Drawing.Point(190, 71);
            this.cboTipoComprobante.Name = "cboTipoComprobante";
            this.cboTipoComprobante.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboTipoComprobante.Size = new System.Drawing.Size(320, 20);
            this.cboTipoComprobante.TabIndex = 5;
            // 
            // lblCentroCap
            // 
            this.lblCentroCap.Location = new System.Drawing.Point(14, 101);
            this.lblCentroCap.Name = "lblCentroCap";
            this.lblCentroCap.Size = new System.Drawing.Size(88, 13);
            this.lblCentroCap.TabIndex = 6;
            this.lblCentroCap.Text = "Centro de costos";
            // 
            // txtCentroCostos
            // 
            this.txtCentroCostos.Location = new System.Drawing.Point(190, 98);
            this.txtCentroCostos.Name = "txtCentroCostos";
            this.txtCentroCostos.Properties.MaxLength = 5;
            this.txtCentroCostos.Size = new System.Drawing.Size(140, 20);
            this.txtCentroCostos.TabIndex = 7;
            // 
            // lblCtaBancoCap
            // 
            this.lblCtaBancoCap.Location = new System.Drawing.Point(14, 128);
            this.lblCtaBancoCap.Name = "lblCtaBancoCap";
            this.lblCtaBancoCap.Size = new System.Drawing.Size(84, 13);
            this.lblCtaBancoCap.TabIndex = 8;
            this.lblCtaBancoCap.Text = "Cuenta bancaria";
            // 
            // cboCuentaBancaria
            // 
            this.cboCuentaBancaria.Location = new System.Drawing.Point(190, 125);
            this.cboCuentaBancaria.Name = "cboCuentaBancaria";
            this.cboCuentaBancaria.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboCuentaBancaria.Size = new System.Drawing.Size(420, 20);
            this.cboCuentaBancaria.TabIndex = 9;
            // 
            // lblChequeCap
            // 
            this.lblChequeCap.Location = new System.Drawing.Point(14, 155);
            this.lblChequeCap.Name = "lblChequeCap";
            this.lblChequeCap.Size = new System.Drawing.Size(62, 13);
            this.lblChequeCap.TabIndex = 10;
            this.lblChequeCap.Text = "Nro. cheque";
            // 
            // spNroCheque
            // 
            this.spNroCheque.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spNroCheque.Location = new System.Drawing.Point(190, 152);
            this.spNroCheque.Name = "spNroCheque";
            this.spNroCheque.Size = new System.Drawing.Size(140, 20);
            this.spNroCheque.TabIndex = 11;
            // 
            // lblRetIRCap
            // 
            this.lblRetIRCap.Location = new System.Drawing.Point(14, 182);
            this.lblRetIRCap.Name = "lblRetIRCap";
            this.lblRetIRCap.Size = new System.Drawing.Size(150, 13);
            this.lblRetIRCap.TabIndex = 12;
            this.lblRetIRCap.Text = "Retencion IR relacion dependencia";
            // 
            // spRetencionIR
            // 
            this.spRetencionIR.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spRetencionIR.Location = new System.Drawing.Point(190, 179);
            this.spRetencionIR.Name = "spRetencionIR";
            this.spRetencionIR.Size = new System.Drawing.Size(140, 20);
            this.spRetencionIR.TabIndex = 13;
            // 
            // lblResumenPago
            // 
            this.lblResumenPago.Location = new System.Drawing.Point(14, 220);
            this.lblResumenPago.Name = "lblResumenPago";
            this.lblResumenPago.Size = new System.Drawing.Size(1000, 180);
            this.lblResumenPago.TabIndex = 14;
            this.lblResumenPago.Text = "-";
            // 
            // pageHistorial
            // 
            this.pageHistorial.Controls.Add(this.gridActas);
            this.pageHistorial.Controls.Add(this.gridBitacora);
            this.pageHistorial.Controls.Add(this.btnRefrescarHistorial);
            this.pageHistorial.Name = "pageHistorial";
            this.pageHistorial.Size = new System.Drawing.Size(1070, 423);
            this.pageHistorial.Text = "4. Actas y bitacora";
            // 
            // gridActas
            // 
            this.gridActas.Location = new System.Drawing.Point(14, 12);
            this.gridActas.MainView = this.gridViewActas;
            this.gridActas.Name = "gridActas";
            this.gridActas.Size = new System.Drawing.Size(1036, 180);
            this.gridActas.TabIndex = 0;
            this.gridActas.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewActas});
            this.gridViewActas.GridControl = this.gridActas;
            this.gridViewActas.Name = "gridViewActas";
            this.gridViewActas.OptionsBehavior.Editable = false;
            this.gridViewActas.OptionsView.ShowGroupPanel = false;
            // 
            // gridBitacora
            // 
            this.gridBitacora.Location = new System.Drawing.Point(14, 200);
            this.gridBitacora.MainView = this.gridViewBitacora;
            this.gridBitacora.Name = "gridBitacora";
            this.gridBitacora.Size = new System.Drawing.Size(1036, 180);
            this.gridBitacora.TabIndex = 1;
            this.gridBitacora.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewBitacora});
            this.gridViewBitacora.GridControl = this.gridBitacora;
            this.gridViewBitacora.Name = "gridViewBitacora";
            this.gridViewBitacora.OptionsBehavior.Editable = false;
            this.gridViewBitacora.OptionsView.ShowGroupPanel = false;
            // 
            // btnRefrescarHistorial
            // 
            this.btnRefrescarHistorial.Location = new System.Drawing.Point(900, 388);
            this.btnRefrescarHistorial.Name = "btnRefrescarHistorial";
            this.btnRefrescarHistorial.Size = new System.Drawing.Size(150, 26);
            this.btnRefrescarHistorial.TabIndex = 2;
            this.btnRefrescarHistorial.Text = "Recargar historial";
            this.btnRefrescarHistorial.Click += new System.EventHandler(this.btnRefrescarHistorial_Click);
            // 
            // panelBotones
            // 
            this.panelBotones.Controls.Add(this.btnGuardarBorrador);
            this.panelBotones.Controls.Add(this.btnGenerar);
            this.panelBotones.Controls.Add(this.btnContabilizar);
            this.panelBotones.Controls.Add(this.btnRevertir);
            this.panelBotones.Controls.Add(this.btnAnularActa);
            this.panelBotones.Controls.Add(this.btnCerrar);
            this.panelBotones.Location = new System.Drawing.Point(8, 640);
            this.panelBotones.Name = "panelBotones";
            this.panelBotones.Size = new System.Drawing.Size(1076, 48);
            this.panelBotones.TabIndex = 17;
            // 
            // btnGuardarBorrador
            // 
            this.btnGuardarBorrador.Location = new System.Drawing.Point(10, 9);
            this.btnGuardarBorrador.Name = "btnGuardarBorrador";
            this.btnGuardarBorrador.Size = new System.Drawing.Size(150, 30);
            this.btnGuardarBorrador.TabIndex = 0;
            this.btnGuardarBorrador.Text = "Guardar borrador";
            this.btnGuardarBorrador.Click += new System.EventHandler(this.btnGuardarBorrador_Click);
            // 
            // btnGenerar
            // 
            this.btnGenerar.Location = new System.Drawing.Point(168, 9);
            this.btnGenerar.Name = "btnGenerar";
            this.btnGenerar.Size = new System.Drawing.Size(150, 30);
            this.btnGenerar.TabIndex = 1;
            this.btnGenerar.Text = "Generar acta";
            this.btnGenerar.Click += new System.EventHandler(this.btnGenerar_Click);
            // 
            // btnContabilizar
            // 
            this.btnContabilizar.Location = new System.Drawing.Point(326, 9);
            this.btnContabilizar.Name = "btnContabilizar";
            this.btnContabilizar.Size = new System.Drawing.Size(190, 30);
            this.btnContabilizar.TabIndex = 2;
            this.btnContabilizar.Text = "Contabilizar y pagar";
            this.btnContabilizar.Click += new System.EventHandler(this.btnContabilizar_Click);
            // 
            // btnRevertir
            // 
            this.btnRevertir.Location = new System.Drawing.Point(524, 9);
            this.btnRevertir.Name = "btnRevertir";
            this.btnRevertir.Size = new System.Drawing.Size(190, 30);
            this.btnRevertir.TabIndex = 3;
            this.btnRevertir.Text = "Revertir contabilizacion";
            this.btnRevertir.Click += new System.EventHandler(this.btnRevertir_Click);
            // 
            // btnAnularActa
            // 
            this.btnAnularActa.Location = new System.Drawing.Point(722, 9);
            this.btnAnularActa.Name = "btnAnularActa";
            this.btnAnularActa.Size = new System.Drawing.Size(150, 30);
            this.btnAnularActa.TabIndex = 4;
            this.btnAnularActa.Text = "Anular acta";
            this.btnAnularActa.Click += new System.EventHandler(this.btnAnularActa_Click);
            // 
            // btnCerrar
            // 
            this.btnCerrar.Location = new System.Drawing.Point(920, 9);
            this.btnCerrar.Name = "btnCerrar";
            this.btnCerrar.Size = new System.Drawing.Size(140, 30);
            this.btnCerrar.TabIndex = 5;
            this.btnCerrar.Text = "Cerrar";
            this.btnCerrar.Click += new System.EventHandler(this.btnCerrar_Click);
            // 
            // FrmFiniquitoHistorico
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1092, 698);
            this.Controls.Add(this.grpCabecera);
            this.Controls.Add(this.tabPrincipal);
            this.Controls.Add(this.panelBotones);
            this.MinimizeBox = false;
            this.Name = "FrmFiniquitoHistorico";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Finiquito historico de relacion laboral anterior";
            this.Load += new System.EventHandler(this.FrmFiniquitoHistorico_Load);
            ((System.ComponentModel.ISupportInitialize)(this.grpCabecera)).EndInit();
            this.grpCabecera.ResumeLayout(false);
            this.grpCabecera.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dtpEntrada.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtpEntrada.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtpSalida.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtpSalida.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboCausa.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtObservacion.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tabPrincipal)).EndInit();
            this.tabPrincipal.ResumeLayout(false);
            this.pageRubros.ResumeLayout(false);
            this.pageRubros.PerformLayout();
            this.pagePrestamo.ResumeLayout(false);
            this.pagePago.ResumeLayout(false);
            this.pagePago.PerformLayout();
            this.pageHistorial.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spAnios.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spDias.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spSueldo.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spSueldoProp.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spD13.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spD14.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spVac.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spB185.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spI188.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spOtrosIng.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spOtrosDesc.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpTotales)).EndInit();
            this.grpTotales.ResumeLayout(false);
            this.grpTotales.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkSinPrestamo.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridPrestamos)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewPrestamos)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtpFechaPago.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtpFechaPago.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spEjercicio.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboTipoComprobante.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCentroCostos.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboCuentaBancaria.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spNroCheque.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spRetencionIR.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridActas)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewActas)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridBitacora)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewBitacora)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelBotones)).EndInit();
            this.panelBotones.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private DevExpress.XtraEditors.GroupControl grpCabecera;
        private DevExpress.XtraEditors.LabelControl lblEmpresaCap;
        private DevExpress.XtraEditors.LabelControl lblEmpresa;
        private DevExpress.XtraEditors.LabelControl lblEmpleadoCap;
        private DevExpress.XtraEditors.LabelControl lblEmpleado;
        private DevExpress.XtraEditors.LabelControl lblNombre;
        private DevExpress.XtraEditors.LabelControl lblFechaEntradaCap;
        private DevExpress.XtraEditors.DateEdit dtpEntrada;
        private DevExpress.XtraEditors.LabelControl lblFechaSalidaCap;
        private DevExpress.XtraEditors.DateEdit dtpSalida;
        private DevExpress.XtraEditors.LabelControl lblCausaCap;
        private DevExpress.XtraEditors.LookUpEdit cboCausa;
        private DevExpress.XtraEditors.LabelControl lblObsCap;
        private DevExpress.XtraEditors.MemoEdit txtObservacion;
        private DevExpress.XtraEditors.LabelControl lblAvisoActivo;
        private DevExpress.XtraEditors.SimpleButton btnGuardarRelacion;

        private DevExpress.XtraTab.XtraTabControl tabPrincipal;
        private DevExpress.XtraTab.XtraTabPage pageRubros;
        private DevExpress.XtraTab.XtraTabPage pagePrestamo;
        private DevExpress.XtraTab.XtraTabPage pagePago;
        private DevExpress.XtraTab.XtraTabPage pageHistorial;

        private DevExpress.XtraEditors.LabelControl lblAniosCap;
        private DevExpress.XtraEditors.SpinEdit spAnios;
        private DevExpress.XtraEditors.LabelControl lblDiasCap;
        private DevExpress.XtraEditors.SpinEdit spDias;
        private DevExpress.XtraEditors.LabelControl lblSueldoCap;
        private DevExpress.XtraEditors.SpinEdit spSueldo;
        private DevExpress.XtraEditors.LabelControl lblSueldoPropCap;
        private DevExpress.XtraEditors.SpinEdit spSueldoProp;
        private DevExpress.XtraEditors.LabelControl lblD13Cap;
        private DevExpress.XtraEditors.SpinEdit spD13;
        private DevExpress.XtraEditors.LabelControl lblD14Cap;
        private DevExpress.XtraEditors.SpinEdit spD14;
        private DevExpress.XtraEditors.LabelControl lblVacCap;
        private DevExpress.XtraEditors.SpinEdit spVac;
        private DevExpress.XtraEditors.LabelControl lblB185Cap;
        private DevExpress.XtraEditors.SpinEdit spB185;
        private DevExpress.XtraEditors.LabelControl lblI188Cap;
        private DevExpress.XtraEditors.SpinEdit spI188;
        private DevExpress.XtraEditors.LabelControl lblOtrosIngCap;
        private DevExpress.XtraEditors.SpinEdit spOtrosIng;
        private DevExpress.XtraEditors.LabelControl lblOtrosDescCap;
        private DevExpress.XtraEditors.SpinEdit spOtrosDesc;
        private DevExpress.XtraEditors.SimpleButton btnCalcular;
        private DevExpress.XtraEditors.LabelControl lblNotaCalculo;
        private DevExpress.XtraEditors.GroupControl grpTotales;
        private DevExpress.XtraEditors.LabelControl lblTotIngCap;
        private DevExpress.XtraEditors.LabelControl lblTotIng;
        private DevExpress.XtraEditors.LabelControl lblDescPrestCap;
        private DevExpress.XtraEditors.LabelControl lblDescPrest;
        private DevExpress.XtraEditors.LabelControl lblTotDescCap;
        private DevExpress.XtraEditors.LabelControl lblTotDesc;
        private DevExpress.XtraEditors.LabelControl lblLiquidoCap;
        private DevExpress.XtraEditors.LabelControl lblLiquido;
        private DevExpress.XtraEditors.LabelControl lblAvisoLiquido;

        private DevExpress.XtraEditors.CheckEdit chkSinPrestamo;
        private DevExpress.XtraEditors.SimpleButton btnRefrescarPrestamos;
        private DevExpress.XtraGrid.GridControl gridPrestamos;
        private DevExpress.XtraGrid.Views.Grid.GridView gridViewPrestamos;
        private DevExpress.XtraEditors.LabelControl lblPrestamoSeleccionado;

        private DevExpress.XtraEditors.LabelControl lblFechaPagoCap;
        private DevExpress.XtraEditors.DateEdit dtpFechaPago;
        private DevExpress.XtraEditors.LabelControl lblEjercicioCap;
        private DevExpress.XtraEditors.SpinEdit spEjercicio;
        private DevExpress.XtraEditors.LabelControl lblTipoCompCap;
        private DevExpress.XtraEditors.LookUpEdit cboTipoComprobante;
        private DevExpress.XtraEditors.LabelControl lblCentroCap;
        private DevExpress.XtraEditors.TextEdit txtCentroCostos;
        private DevExpress.XtraEditors.LabelControl lblCtaBancoCap;
        private DevExpress.XtraEditors.LookUpEdit cboCuentaBancaria;
        private DevExpress.XtraEditors.LabelControl lblChequeCap;
        private DevExpress.XtraEditors.SpinEdit spNroCheque;
        private DevExpress.XtraEditors.LabelControl lblRetIRCap;
        private DevExpress.XtraEditors.SpinEdit spRetencionIR;
        private DevExpress.XtraEditors.LabelControl lblResumenPago;

        private DevExpress.XtraGrid.GridControl gridActas;
        private DevExpress.XtraGrid.Views.Grid.GridView gridViewActas;
        private DevExpress.XtraGrid.GridControl gridBitacora;
        private DevExpress.XtraGrid.Views.Grid.GridView gridViewBitacora;
        private DevExpress.XtraEditors.SimpleButton btnRefrescarHistorial;

        private DevExpress.XtraEditors.PanelControl panelBotones;
        private DevExpress.XtraEditors.SimpleButton btnGuardarBorrador;
        private DevExpress.XtraEditors.SimpleButton btnGenerar;
        private DevExpress.XtraEditors.SimpleButton btnContabilizar;
        private DevExpress.XtraEditors.SimpleButton btnRevertir;
        private DevExpress.XtraEditors.SimpleButton btnAnularActa;
        private DevExpress.XtraEditors.SimpleButton btnCerrar;
    }
}
