/*
 * Punto de control del período de nómina (solo lectura).
 * Muestra la modalidad configurada por mes/año y el resultado del diagnóstico.
 * No recalcula nada ni modifica datos.
 */

using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using Entidades;

namespace AplicacionContable.RecursosHumanos
{
    /// <summary>
    /// Read-only form that runs the payroll period diagnostic for the global company and the chosen
    /// month and year. It shows the result as a header (mode, coloured state, counters) plus eight
    /// grids, each bound to one table of the returned DataSet.
    /// </summary>
    public class FrmNominaUnificada : XtraForm
    {
        /// <summary>
        /// Designer container; Dispose releases it only when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.PanelControl pnlTop;
        private DevExpress.XtraEditors.LabelControl lblEmpresa;
        private DevExpress.XtraEditors.TextEdit txtEmpresa;
        private DevExpress.XtraEditors.LabelControl lblMes;
        private DevExpress.XtraEditors.SpinEdit spnMes;
        private DevExpress.XtraEditors.LabelControl lblAnio;
        private DevExpress.XtraEditors.SpinEdit spnAnio;
        private DevExpress.XtraEditors.SimpleButton btnActualizar;
        private DevExpress.XtraEditors.LabelControl lblModalidadTit;
        private DevExpress.XtraEditors.LabelControl lblModalidad;
        private DevExpress.XtraEditors.LabelControl lblSemaforoTit;
        private DevExpress.XtraEditors.LabelControl lblSemaforo;
        private DevExpress.XtraEditors.LabelControl lblDetalle;
        private DevExpress.XtraTab.XtraTabControl xtabs;
        private DevExpress.XtraTab.XtraTabPage tabResumen;
        private DevExpress.XtraGrid.GridControl gridResumen;
        private DevExpress.XtraGrid.Views.Grid.GridView gvResumen;
        private DevExpress.XtraTab.XtraTabPage tabMotivos;
        private DevExpress.XtraGrid.GridControl gridMotivos;
        private DevExpress.XtraGrid.Views.Grid.GridView gvMotivos;
        private DevExpress.XtraTab.XtraTabPage tabRoles;
        private DevExpress.XtraGrid.GridControl gridRoles;
        private DevExpress.XtraGrid.Views.Grid.GridView gvRoles;
        private DevExpress.XtraTab.XtraTabPage tabEmpleados;
        private DevExpress.XtraGrid.GridControl gridEmpleados;
        private DevExpress.XtraGrid.Views.Grid.GridView gvEmpleados;
        private DevExpress.XtraTab.XtraTabPage tabHoras;
        private DevExpress.XtraGrid.GridControl gridHoras;
        private DevExpress.XtraGrid.Views.Grid.GridView gvHoras;
        private DevExpress.XtraTab.XtraTabPage tabSalidas;
        private DevExpress.XtraGrid.GridControl gridSalidas;
        private DevExpress.XtraGrid.Views.Grid.GridView gvSalidas;
        private DevExpress.XtraTab.XtraTabPage tabLicencias;
        private DevExpress.XtraGrid.GridControl gridLicencias;
        private DevExpress.XtraGrid.Views.Grid.GridView gvLicencias;
        private DevExpress.XtraTab.XtraTabPage tabDependencias;
        private DevExpress.XtraGrid.GridControl gridDependencias;
        private DevExpress.XtraGrid.Views.Grid.GridView gvDependencias;

        /// <summary>
        /// One diagnostic instance is reused on every refresh; each Consultar call passes company,
        /// month and year fresh, so the form keeps no period state here.
        /// </summary>
        private readonly RhNominaPeriodoDiagnostico diagnostico = new RhNominaPeriodoDiagnostico();

        public FrmNominaUnificada()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Read from VariablesGlobales on every access, so each query uses whatever company is
        /// global at that moment.
        /// </summary>
        private int CodEmpresa { get { return VariablesGlobales.CodEmpresa; } }
        /// <summary>
        /// The designer limits this editor to whole values from 1 to 12.
        /// </summary>
        private int Mes { get { return Convert.ToInt32(spnMes.EditValue); } }
        /// <summary>
        /// The designer limits this editor to whole values from 2000 to 2100.
        /// </summary>
        private int Anio { get { return Convert.ToInt32(spnAnio.EditValue); } }

        /// <summary>
        /// Wired to Load in InitializeComponent: adds the history button, fills the company box,
        /// picks the default period, then prepares the grids and runs the first query, so the form
        /// opens already populated.
        /// </summary>
        private void FrmNominaUnificada_Load(object sender, EventArgs e)
        {
            // Built in code and anchored top-right; with the designer client width of 1008 it
            // lands at x = 1008 - 120 - 12 = 876. BringToFront keeps it above pnlTop, which also
            // sits at the top.
            var btnHistorial = new SimpleButton();
            btnHistorial.Text = "Historial laboral";
            btnHistorial.Width = 120;
            btnHistorial.Height = 28;
            btnHistorial.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnHistorial.Location = new Point(ClientSize.Width - btnHistorial.Width - 12, 8);
            // The history form opens modal over this one and is disposed by the using block once
            // closed.
            btnHistorial.Click += delegate { using (var frm = new FrmHistorialLaboral()) { frm.ShowDialog(this); } };
            Controls.Add(btnHistorial);
            btnHistorial.BringToFront();
            // With no company name set, this falls back to "Empresa " plus the code, e.g. "Empresa
            // 3".
            txtEmpresa.EditValue = string.IsNullOrEmpty(VariablesGlobales.NombreEmpresa)
                ? ("Empresa " + CodEmpresa)
                : VariablesGlobales.NombreEmpresa;

            // Primer arranque: el periodo anterior al actual
            if (DateTime.Today.Month > 1)
            {
                // In March, for example, this selects month 2 of the same year.
                spnMes.EditValue = DateTime.Today.Month - 1;
                spnAnio.EditValue = DateTime.Today.Year;
            }
            else
            {
                // January has no earlier month in its year, so month 12 of the previous year is
                // selected instead.
                spnMes.EditValue = 12;
                spnAnio.EditValue = DateTime.Today.Year - 1;
            }

            // Grid options are set once here; Consultar only rebinds data, so it can run
            // repeatedly.
            PrepararVistas();
            Consultar();
        }

        /// <summary>
        /// Re-runs the diagnostic with whatever month and year the spin editors hold now.
        /// </summary>
        private void btnActualizar_Click(object sender, EventArgs e)
        {
            Consultar();
        }

        /// <summary>Grillas de solo lectura con filtro y ajuste de columnas.</summary>
        private void PrepararVistas()
        {
            // Every view gets the same options: not editable, no group panel, auto-filter row on,
            // and no auto column width, so columns keep the widths BestFitColumns gives them.
            var vistas = new[] {
                gvResumen, gvMotivos, gvRoles, gvEmpleados,
                gvHoras, gvSalidas, gvLicencias, gvDependencias };
            foreach (var v in vistas)
            {
                v.OptionsBehavior.Editable = false;
                v.OptionsView.ShowGroupPanel = false;
                v.OptionsView.ShowAutoFilterRow = true;
                v.OptionsView.ColumnAutoWidth = false;
            }
        }

        private void Consultar()
        {
            try
            {
                // The finally block restores the default cursor even when the diagnostic throws.
                Cursor = Cursors.WaitCursor;
                // Any exception from the diagnostic or from binding is shown by MostrarError.
                // After that, the header is not updated and any grid not yet rebound keeps its
                // previous data.
                DataSet ds = diagnostico.Diagnosticar(CodEmpresa, Mes, Anio);

                // Tables are taken by position. The Motivos tab is second but reads table 7, while
                // the other tabs read tables 1 to 6 in tab order.
                gridResumen.DataSource = RhNominaPeriodoDiagnostico.Tabla(ds, 0);
                gridMotivos.DataSource = RhNominaPeriodoDiagnostico.Tabla(ds, 7);
                gridRoles.DataSource = RhNominaPeriodoDiagnostico.Tabla(ds, 1);
                gridEmpleados.DataSource = RhNominaPeriodoDiagnostico.Tabla(ds, 2);
                gridHoras.DataSource = RhNominaPeriodoDiagnostico.Tabla(ds, 3);
                gridSalidas.DataSource = RhNominaPeriodoDiagnostico.Tabla(ds, 4);
                gridLicencias.DataSource = RhNominaPeriodoDiagnostico.Tabla(ds, 5);
                gridDependencias.DataSource = RhNominaPeriodoDiagnostico.Tabla(ds, 6);

                // Fitting runs after binding so that widths are measured against the newly loaded
                // rows.
                AjustarColumnas();
                // Runs last because it may switch the selected tab to Motivos.
                MostrarCabecera(ds);
            }
            catch (Exception ex)
            {
                MostrarError("Consultar diagnóstico", ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Reads summary fields by column name through the diagnostic's static helpers. Text fields
        /// default to "?", and the state string drives both the label colour and the tab choice.
        /// </summary>
        private void MostrarCabecera(DataSet ds)
        {
            string modalidad = RhNominaPeriodoDiagnostico.ResumenTexto(ds, "modalidadConfigurada", "?");
            string semaforo = RhNominaPeriodoDiagnostico.ResumenTexto(ds, "estadoGeneral", "?");
            int bloqueos = RhNominaPeriodoDiagnostico.ResumenEntero(ds, "motivosBloqueo");
            int advertencias = RhNominaPeriodoDiagnostico.ResumenEntero(ds, "motivosAdvertencia");

            lblModalidad.Text = modalidad;
            lblSemaforo.Text = semaforo;
            lblSemaforo.Appearance.ForeColor = ColorSemaforo(semaforo);
            // For example, an empty rolQ1 shows as "—", and the overlap column shows "SÍ" only
            // when its integer value is exactly 1.
            lblDetalle.Text = string.Format(
                "Rol mensual: {0}   |   Q1: {1}   |   Q2: {2}   |   Solapamiento: {3}   |   " +
                "Bloqueos: {4}   |   Advertencias: {5}   |   Ejercicio: {6}   |   Período: {7}",
                TextoRol(ds, "rolMensual"),
                TextoRol(ds, "rolQ1"),
                TextoRol(ds, "rolQ2"),
                RhNominaPeriodoDiagnostico.ResumenEntero(ds, "haySolapamientoModalidades") == 1 ? "SÍ" : "no",
                bloqueos,
                advertencias,
                RhNominaPeriodoDiagnostico.ResumenTexto(ds, "ejercicioStatus", "?"),
                RhNominaPeriodoDiagnostico.ResumenTexto(ds, "periodoStatus", "?"));

            // Si el período no está listo, llevar de entrada al administrador a los motivos
            if (semaforo != "LISTO")
                xtabs.SelectedTabPage = tabMotivos;
        }

        /// <summary>
        /// The "" default makes a missing or empty role value display as an em dash.
        /// </summary>
        private static string TextoRol(DataSet ds, string columna)
        {
            string valor = RhNominaPeriodoDiagnostico.ResumenTexto(ds, columna, "");
            return string.IsNullOrEmpty(valor) ? "—" : valor;
        }

        /// <summary>
        /// Exact, case-sensitive match on the state text; any other value, including the "?"
        /// default, is shown in gray.
        /// </summary>
        private static Color ColorSemaforo(string estado)
        {
            if (estado == "BLOQUEADO") return Color.Firebrick;
            if (estado == "ADVERTENCIA") return Color.DarkOrange;
            if (estado == "LISTO") return Color.SeaGreen;
            return Color.Gray;
        }

        /// <summary>
        /// Called after each rebind in Consultar.
        /// </summary>
        private void AjustarColumnas()
        {
            gvResumen.BestFitColumns();
            gvMotivos.BestFitColumns();
            gvRoles.BestFitColumns();
            gvEmpleados.BestFitColumns();
            gvHoras.BestFitColumns();
            gvSalidas.BestFitColumns();
            gvLicencias.BestFitColumns();
            gvDependencias.BestFitColumns();
        }

        /// <summary>
        /// Shows the context and the exception message only, in a warning box with a single OK
        /// button.
        /// </summary>
        private void MostrarError(string contexto, Exception ex)
        {
            XtraMessageBox.Show(contexto + ":" + Environment.NewLine + ex.Message,
                "Nómina - punto de control", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Releases the designer container, then lets the base form dispose its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a 92 px top panel holds the period filters and header labels, and a tab
        /// control fills the rest with one docked grid per tab, starting on Resumen. This method
        /// also wires the Load event and the refresh button click.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlTop = new DevExpress.XtraEditors.PanelControl();
            this.lblEmpresa = new DevExpress.XtraEditors.LabelControl();
            this.txtEmpresa = new DevExpress.XtraEditors.TextEdit();
            this.lblMes = new DevExpress.XtraEditors.LabelControl();
            this.spnMes = new DevExpress.XtraEditors.SpinEdit();
            this.lblAnio = new DevExpress.XtraEditors.LabelControl();
            this.spnAnio = new DevExpress.XtraEditors.SpinEdit();
            this.btnActualizar = new DevExpress.XtraEditors.SimpleButton();
            this.lblModalidadTit = new DevExpress.XtraEditors.LabelControl();
            this.lblModalidad = new DevExpress.XtraEditors.LabelControl();
            this.lblSemaforoTit = new DevExpress.XtraEditors.LabelControl();
            this.lblSemaforo = new DevExpress.XtraEditors.LabelControl();
            this.lblDetalle = new DevExpress.XtraEditors.LabelControl();
            this.xtabs = new DevExpress.XtraTab.XtraTabControl();
            this.tabResumen = new DevExpress.XtraTab.XtraTabPage();
            this.gridResumen = new DevExpress.XtraGrid.GridControl();
            this.gvResumen = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.tabMotivos = new DevExpress.XtraTab.XtraTabPage();
            this.gridMotivos = new DevExpress.XtraGrid.GridControl();
            this.gvMotivos = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.tabRoles = new DevExpress.XtraTab.XtraTabPage();
            this.gridRoles = new DevExpress.XtraGrid.GridControl();
            this.gvRoles = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.tabEmpleados = new DevExpress.XtraTab.XtraTabPage();
            this.gridEmpleados = new DevExpress.XtraGrid.GridControl();
            this.gvEmpleados = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.tabHoras = new DevExpress.XtraTab.XtraTabPage();
            this.gridHoras = new DevExpress.XtraGrid.GridControl();
            this.gvHoras = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.tabSalidas = new DevExpress.XtraTab.XtraTabPage();
            this.gridSalidas = new DevExpress.XtraGrid.GridControl();
            this.gvSalidas = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.tabLicencias = new DevExpress.XtraTab.XtraTabPage();
            this.gridLicencias = new DevExpress.XtraGrid.GridControl();
            this.gvLicencias = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.tabDependencias = new DevExpress.XtraTab.XtraTabPage();
            this.gridDependencias = new DevExpress.XtraGrid.GridControl();
            this.gvDependencias = new DevExpress.XtraGrid.Views.Grid.GridView();
            ((System.ComponentModel.ISupportInitialize)(this.pnlTop)).BeginInit();
            this.pnlTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtEmpresa.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnMes.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnAnio.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.xtabs)).BeginInit();
            this.xtabs.SuspendLayout();
            this.tabResumen.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridResumen)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvResumen)).BeginInit();
            this.tabMotivos.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridMotivos)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvMotivos)).BeginInit();
            this.tabRoles.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridRoles)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvRoles)).BeginInit();
            this.tabEmpleados.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridEmpleados)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvEmpleados)).BeginInit();
            this.tabHoras.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridHoras)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvHoras)).BeginInit();
            this.tabSalidas.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridSalidas)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvSalidas)).BeginInit();
            this.tabLicencias.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridLicencias)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvLicencias)).BeginInit();
            this.tabDependencias.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridDependencias)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvDependencias)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlTop
            // 
            this.pnlTop.Controls.Add(this.lblDetalle);
            this.pnlTop.Controls.Add(this.lblSemaforo);
            this.pnlTop.Controls.Add(this.lblSemaforoTit);
            this.pnlTop.Controls.Add(this.lblModalidad);
            this.pnlTop.Controls.Add(this.lblModalidadTit);
            this.pnlTop.Controls.Add(this.btnActualizar);
            this.pnlTop.Controls.Add(this.spnAnio);
            this.pnlTop.Controls.Add(this.lblAnio);
            this.pnlTop.Controls.Add(this.spnMes);
            this.pnlTop.Controls.Add(this.lblMes);
            this.pnlTop.Controls.Add(this.txtEmpresa);
            this.pnlTop.Controls.Add(this.lblEmpresa);
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTop.Location = new System.Drawing.Point(0, 0);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Size = new System.Drawing.Size(1008, 92);
            this.pnlTop.TabIndex = 0;
            // 
            // lblEmpresa
            // 
            this.lblEmpresa.Location = new System.Drawing.Point(12, 15);
            this.lblEmpresa.Name = "lblEmpresa";
            this.lblEmpresa.Size = new System.Drawing.Size(46, 13);
            this.lblEmpresa.TabIndex = 0;
            this.lblEmpresa.Text = "Empresa:";
            // 
            // txtEmpresa
            // 
            this.txtEmpresa.Location = new System.Drawing.Point(70, 12);
            this.txtEmpresa.Name = "txtEmpresa";
            this.txtEmpresa.Properties.ReadOnly = true;
            this.txtEmpresa.Size = new System.Drawing.Size(220, 20);
            this.txtEmpresa.TabIndex = 1;
            // 
            // lblMes
            // 
            this.lblMes.Location = new System.Drawing.Point(310, 15);
            this.lblMes.Name = "lblMes";
            this.lblMes.Size = new System.Drawing.Size(24, 13);
            this.lblMes.TabIndex = 2;
            this.lblMes.Text = "Mes:";
            // 
            // spnMes
            // 
            this.spnMes.Location = new System.Drawing.Point(340, 12);
            this.spnMes.Name = "spnMes";
            this.spnMes.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.spnMes.Properties.IsFloatValue = false;
            this.spnMes.Properties.MaxValue = new decimal(new int[] { 12, 0, 0, 0 });
            this.spnMes.Properties.MinValue = new decimal(new int[] { 1, 0, 0, 0 });
            this.spnMes.Properties.Mask.EditMask = "N00";
            this.spnMes.Size = new System.Drawing.Size(60, 20);
            this.spnMes.TabIndex = 3;
            // 
            // lblAnio
            // 
            this.lblAnio.Location = new System.Drawing.Point(415, 15);
            this.lblAnio.Name = "lblAnio";
            this.lblAnio.Size = new System.Drawing.Size(23, 13);
            this.lblAnio.TabIndex = 4;
            this.lblAnio.Text = "Año:";
            // 
            // spnAnio
            // 
            this.spnAnio.Location = new System.Drawing.Point(445, 12);
            this.spnAnio.Name = "spnAnio";
            this.spnAnio.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.spnAnio.Properties.IsFloatValue = false;
            this.spnAnio.Properties.MaxValue = new decimal(new int[] { 2100, 0, 0, 0 });
            this.spnAnio.Properties.MinValue = new decimal(new int[] { 2000, 0, 0, 0 });
            this.spnAnio.Properties.Mask.EditMask = "N00";
            this.spnAnio.Size = new System.Drawing.Size(80, 20);
            this.spnAnio.TabIndex = 5;
            // 
            // btnActualizar
            // 
            this.btnActualizar.Location = new System.Drawing.Point(545, 11);
            this.btnActualizar.Name = "btnActualizar";
            this.btnActualizar.Size = new System.Drawing.Size(150, 23);
            this.btnActualizar.TabIndex = 6;
            this.btnActualizar.Text = "Actualizar diagnóstico";
            this.btnActualizar.Click += new System.EventHandler(this.btnActualizar_Click);
            // 
            // lblModalidadTit
            // 
            this.lblModalidadTit.Location = new System.Drawing.Point(12, 48);
            this.lblModalidadTit.Name = "lblModalidadTit";
            this.lblModalidadTit.Size = new System.Drawing.Size(54, 13);
            this.lblModalidadTit.TabIndex = 7;
            this.lblModalidadTit.Text = "Modalidad:";
            // 
            // lblModalidad
            // 
            this.lblModalidad.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblModalidad.Location = new System.Drawing.Point(70, 47);
            this.lblModalidad.Name = "lblModalidad";
            this.lblModalidad.Size = new System.Drawing.Size(100, 14);
            this.lblModalidad.TabIndex = 8;
            this.lblModalidad.Text = "-";
            // 
            // lblSemaforoTit
            // 
            this.lblSemaforoTit.Location = new System.Drawing.Point(310, 48);
            this.lblSemaforoTit.Name = "lblSemaforoTit";
            this.lblSemaforoTit.Size = new System.Drawing.Size(41, 13);
            this.lblSemaforoTit.TabIndex = 9;
            this.lblSemaforoTit.Text = "Estado:";
            // 
            // lblSemaforo
            // 
            this.lblSemaforo.Appearance.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold);
            this.lblSemaforo.Location = new System.Drawing.Point(360, 44);
            this.lblSemaforo.Name = "lblSemaforo";
            this.lblSemaforo.Size = new System.Drawing.Size(120, 18);
            this.lblSemaforo.TabIndex = 10;
            this.lblSemaforo.Text = "-";
            // 
            // lblDetalle
            // 
            this.lblDetalle.Location = new System.Drawing.Point(12, 70);
            this.lblDetalle.Name = "lblDetalle";
            this.lblDetalle.Size = new System.Drawing.Size(900, 13);
            this.lblDetalle.TabIndex = 11;
            this.lblDetalle.Text = "";
            // 
            // xtabs
            // 
            this.xtabs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xtabs.Location = new System.Drawing.Point(0, 92);
            this.xtabs.Name = "xtabs";
            this.xtabs.SelectedTabPage = this.tabResumen;
            this.xtabs.Size = new System.Drawing.Size(1008, 477);
            this.xtabs.TabIndex = 1;
            this.xtabs.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
                this.tabResumen, this.tabMotivos, this.tabRoles, this.tabEmpleados,
                this.tabHoras, this.tabSalidas, this.tabLicencias, this.tabDependencias});
            // 
            // tabResumen
            // 
            this.tabResumen.Controls.Add(this.gridResumen);
            this.tabResumen.Name = "tabResumen";
            this.tabResumen.Size = new System.Drawing.Size(1002, 449);
            this.tabResumen.Text = "Resumen";
            // 
            // gridResumen
            // 
            this.gridResumen.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridResumen.Location = new System.Drawing.Point(0, 0);
            this.gridResumen.MainView = this.gvResumen;
            this.gridResumen.Name = "gridResumen";
            this.gridResumen.Size = new System.Drawing.Size(1002, 449);
            this.gridResumen.TabIndex = 0;
            this.gridResumen.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gvResumen });
            // 
            // gvResumen
            // 
            this.gvResumen.GridControl = this.gridResumen;
            this.gvResumen.Name = "gvResumen";
            // 
            // tabMotivos
            // 
            this.tabMotivos.Controls.Add(this.gridMotivos);
            this.tabMotivos.Name = "tabMotivos";
            this.tabMotivos.Size = new System.Drawing.Size(1002, 449);
            this.tabMotivos.Text = "Motivos";
            // 
            // gridMotivos
            // 
            this.gridMotivos.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridMotivos.Location = new System.Drawing.Point(0, 0);
            this.gridMotivos.MainView = this.gvMotivos;
            this.gridMotivos.Name = "gridMotivos";
            this.gridMotivos.Size = new System.Drawing.Size(1002, 449);
            this.gridMotivos.TabIndex = 0;
            this.gridMotivos.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gvMotivos });
            // 
            // gvMotivos
            // 
            this.gvMotivos.GridControl = this.gridMotivos;
            this.gvMotivos.Name = "gvMotivos";
            // 
            // tabRoles
            // 
            this.tabRoles.Controls.Add(this.gridRoles);
            this.tabRoles.Name = "tabRoles";
            this.tabRoles.Size = new System.Drawing.Size(1002, 449);
            this.tabRoles.Text = "Roles";
            // 
            // gridRoles
            // 
            this.gridRoles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridRoles.Location = new System.Drawing.Point(0, 0);
            this.gridRoles.MainView = this.gvRoles;
            this.gridRoles.Name = "gridRoles";
            this.gridRoles.Size = new System.Drawing.Size(1002, 449);
            this.gridRoles.TabIndex = 0;
            this.gridRoles.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gvRoles });
            // 
            // gvRoles
            // 
            this.gvRoles.GridControl = this.gridRoles;
            this.gvRoles.Name = "gvRoles";
            // 
            // tabEmpleados
            // 
            this.tabEmpleados.Controls.Add(this.gridEmpleados);
            this.tabEmpleados.Name = "tabEmpleados";
            this.tabEmpleados.Size = new System.Drawing.Size(1002, 449);
            this.tabEmpleados.Text = "Empleados";
            // 
            // gridEmpleados
            // 
            this.gridEmpleados.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridEmpleados.Location = new System.Drawing.Point(0, 0);
            this.gridEmpleados.MainView = this.gvEmpleados;
            this.gridEmpleados.Name = "gridEmpleados";
            this.gridEmpleados.Size = new System.Drawing.Size(1002, 449);
            this.gridEmpleados.TabIndex = 0;
            this.gridEmpleados.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gvEmpleados });
            // 
            // gvEmpleados
            // 
            this.gvEmpleados.GridControl = this.gridEmpleados;
            this.gvEmpleados.Name = "gvEmpleados";
            // 
            // tabHoras
            // 
            this.tabHoras.Controls.Add(this.gridHoras);
            this.tabHoras.Name = "tabHoras";
            this.tabHoras.Size = new System.Drawing.Size(1002, 449);
            this.tabHoras.Text = "Horas / Jornadas";
            // 
            // gridHoras
            // 
            this.gridHoras.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridHoras.Location = new System.Drawing.Point(0, 0);
            this.gridHoras.MainView = this.gvHoras;
            this.gridHoras.Name = "gridHoras";
            this.gridHoras.Size = new System.Drawing.Size(1002, 449);
            this.gridHoras.TabIndex = 0;
            this.gridHoras.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gvHoras });
            // 
            // gvHoras
            // 
            this.gvHoras.GridControl = this.gridHoras;
            this.gvHoras.Name = "gvHoras";
            // 
            // tabSalidas
            // 
            this.tabSalidas.Controls.Add(this.gridSalidas);
            this.tabSalidas.Name = "tabSalidas";
            this.tabSalidas.Size = new System.Drawing.Size(1002, 449);
            this.tabSalidas.Text = "Salidas / Finiquitos";
            // 
            // gridSalidas
            // 
            this.gridSalidas.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridSalidas.Location = new System.Drawing.Point(0, 0);
            this.gridSalidas.MainView = this.gvSalidas;
            this.gridSalidas.Name = "gridSalidas";
            this.gridSalidas.Size = new System.Drawing.Size(1002, 449);
            this.gridSalidas.TabIndex = 0;
            this.gridSalidas.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gvSalidas });
            // 
            // gvSalidas
            // 
            this.gvSalidas.GridControl = this.gridSalidas;
            this.gvSalidas.Name = "gvSalidas";
            // 
            // tabLicencias
            // 
            this.tabLicencias.Controls.Add(this.gridLicencias);
            this.tabLicencias.Name = "tabLicencias";
            this.tabLicencias.Size = new System.Drawing.Size(1002, 449);
            this.tabLicencias.Text = "Licencias";
            // 
            // gridLicencias
            // 
            this.gridLicencias.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridLicencias.Location = new System.Drawing.Point(0, 0);
            this.gridLicencias.MainView = this.gvLicencias;
            this.gridLicencias.Name = "gridLicencias";
            this.gridLicencias.Size = new System.Drawing.Size(1002, 449);
            this.gridLicencias.TabIndex = 0;
            this.gridLicencias.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gvLicencias });
            // 
            // gvLicencias
            // 
            this.gvLicencias.GridControl = this.gridLicencias;
            this.gvLicencias.Name = "gvLicencias";
            // 
            // tabDependencias
            // 
            this.tabDependencias.Controls.Add(this.gridDependencias);
            this.tabDependencias.Name = "tabDependencias";
            this.tabDependencias.Size = new System.Drawing.Size(1002, 449);
            this.tabDependencias.Text = "Dependencias";
            // 
            // gridDependencias
            // 
            this.gridDependencias.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridDependencias.Location = new System.Drawing.Point(0, 0);
            this.gridDependencias.MainView = this.gvDependencias;
            this.gridDependencias.Name = "gridDependencias";
            this.gridDependencias.Size = new System.Drawing.Size(1002, 449);
            this.gridDependencias.TabIndex = 0;
            this.gridDependencias.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gvDependencias });
            // 
            // gvDependencias
            // 
            this.gvDependencias.GridControl = this.gridDependencias;
            this.gvDependencias.Name = "gvDependencias";
            // 
            // FrmNominaUnificada
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1008, 569);
            this.Controls.Add(this.xtabs);
            this.Controls.Add(this.pnlTop);
            this.Name = "FrmNominaUnificada";
            this.Text = "Nómina - Punto de control del período (solo lectura)";
            this.Load += new System.EventHandler(this.FrmNominaUnificada_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pnlTop)).EndInit();
            this.pnlTop.ResumeLayout(false);
            this.pnlTop.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtEmpresa.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnMes.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnAnio.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.xtabs)).EndInit();
            this.xtabs.ResumeLayout(false);
            this.tabResumen.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridResumen)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvResumen)).EndInit();
            this.tabMotivos.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridMotivos)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvMotivos)).EndInit();
            this.tabRoles.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridRoles)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvRoles)).EndInit();
            this.tabEmpleados.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridEmpleados)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvEmpleados)).EndInit();
            this.tabHoras.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridHoras)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvHoras)).EndInit();
            this.tabSalidas.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridSalidas)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvSalidas)).EndInit();
            this.tabLicencias.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridLicencias)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvLicencias)).EndInit();
            this.tabDependencias.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridDependencias)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvDependencias)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
