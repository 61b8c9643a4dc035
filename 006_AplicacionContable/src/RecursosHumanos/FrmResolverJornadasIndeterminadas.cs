/*
 * Shows the work days detected for one month of the current company, filtered by state, with the
 * clock marks of the focused day listed below. Cargar fills the upper grid through
 * RhJornadaDetectada.ObtenerPeriodo, and each change of the focused row calls CargarMarcas to
 * refill the lower grid. The buttons assign turn D or N to the focused day, or run period
 * detection or calculation as a preview or as a definitive run. Every action reads month and year
 * from the spin editors when it runs, so editing them changes nothing until the next refresh or
 * action. Date columns get formatted text, and rows are coloured by their estado value.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;

namespace AplicacionContable.RecursosHumanos
{
    public class FrmResolverJornadasIndeterminadas : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Owns alertJornada, which is created with this container, so Dispose releases it along
        /// with the form.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private DevExpress.XtraEditors.PanelControl pnlCabecera;
        private DevExpress.XtraEditors.LabelControl lblMes;
        private DevExpress.XtraEditors.SpinEdit spMes;
        private DevExpress.XtraEditors.LabelControl lblAnio;
        private DevExpress.XtraEditors.SpinEdit spAnio;
        private DevExpress.XtraEditors.LabelControl lblEstado;
        private DevExpress.XtraEditors.ComboBoxEdit cboEstado;
        private DevExpress.XtraEditors.LabelControl lblMotivo;
        private DevExpress.XtraEditors.MemoEdit txtMotivo;
        private DevExpress.XtraEditors.SimpleButton btnRefrescar;
        private DevExpress.XtraEditors.SimpleButton btnD;
        private DevExpress.XtraEditors.SimpleButton btnN;
        private DevExpress.XtraEditors.SimpleButton btnDetectar;
        private DevExpress.XtraEditors.SimpleButton btnDetectarPreview;
        private DevExpress.XtraEditors.SimpleButton btnCalcular;
        private DevExpress.XtraEditors.SimpleButton btnCalcularPreview;
        private DevExpress.XtraEditors.LabelControl lblAyuda;

        private DevExpress.XtraEditors.PanelControl pnlJornadas;
        private DevExpress.XtraEditors.LabelControl lblJornadas;
        private DevExpress.XtraGrid.GridControl gridJornadas;
        private DevExpress.XtraGrid.Views.Grid.GridView gvJornadas;

        private DevExpress.XtraEditors.PanelControl pnlMarcas;
        private DevExpress.XtraEditors.LabelControl lblMarcas;
        private DevExpress.XtraGrid.GridControl gridMarcas;
        private DevExpress.XtraGrid.Views.Grid.GridView gvMarcas;
        /// <summary>
        /// Non-blocking popup that Resolver shows on success, in place of a modal message box.
        /// </summary>
        private DevExpress.XtraBars.Alerter.AlertControl alertJornada;

        /// <summary>
        /// InitializeComponent must run first because every handler below attaches to
        /// designer-created controls. The month and year are set after it, so the designer's limits
        /// of 1 to 12 and 2020 to 2100 already apply. The first load is deferred to Load, so it
        /// runs after any constructor that chains to this one.
        /// </summary>
        public FrmResolverJornadasIndeterminadas()
        {
            InitializeComponent();
            spMes.Value = DateTime.Today.Month;
            spAnio.Value = DateTime.Today.Year;
            btnRefrescar.Click += (a, b) => Cargar();
            btnD.Click += (a, b) => Resolver("D");
            btnN.Click += (a, b) => Resolver("N");
            btnDetectar.Click += (a, b) => Detectar(false);
            btnDetectarPreview.Click += (a, b) => Detectar(true);
            btnCalcular.Click += (a, b) => Calcular(false);
            btnCalcularPreview.Click += (a, b) => Calcular(true);
            gvJornadas.FocusedRowChanged += (a, b) => CargarMarcas();
            gvJornadas.RowStyle += GvJornadas_RowStyle;
            gvJornadas.CustomColumnDisplayText += FormatearFechaHora;
            gvMarcas.CustomColumnDisplayText += FormatearFechaHora;
            Load += (a, b) => Cargar();
        }

        /// <summary>
        /// Runs the default constructor first, so today's period is set and then replaced. Because
        /// Cargar waits for Load, the first query already uses the month and year passed in here.
        /// </summary>
        public FrmResolverJornadasIndeterminadas(int mes, int anio) : this()
        {
            spMes.Value = mes;
            spAnio.Value = anio;
            cboEstado.SelectedIndex = 0;
        }

        private void ConstruirControles()
        {
            var pnl = new DevExpress.XtraEditors.PanelControl { Dock = DockStyle.Top, Height = 78 };
            Controls.Add(pnl);
            var lblMes = new DevExpress.XtraEditors.LabelControl { Text = "Mes", Location = new Point(10, 12) };
            spMes.Location = new Point(45, 8);
            spMes.Size = new Size(60, 22);
            spMes.Properties.MinValue = 1; spMes.Properties.MaxValue = 12; spMes.Value = DateTime.Today.Month;
            var lblAnio = new DevExpress.XtraEditors.LabelControl { Text = "Año", Location = new Point(120, 12) };
            spAnio.Location = new Point(155, 8);
            spAnio.Size = new Size(75, 22);
            spAnio.Properties.MinValue = 2020; spAnio.Properties.MaxValue = 2100; spAnio.Value = DateTime.Today.Year;
            cboEstado.Location = new Point(245, 8);
            cboEstado.Size = new Size(205, 22);
            cboEstado.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            cboEstado.Properties.Items.AddRange(new object[] {
                "POR_RESOLVER","PENDIENTE","PATRON_CONTRADICTORIO",
                "MARCACION_INCOMPLETA","MARCACIONES_SOLAPADAS",
                "RESUELTA_AUTOMATICA","RESUELTA_MANUAL","TODOS"});
            cboEstado.SelectedIndex = 0;
            var btnRefrescar = new DevExpress.XtraEditors.SimpleButton { Text = "Refrescar", Location = new Point(465, 7), Size = new Size(90, 24) };
            btnRefrescar.Click += (a, b) => Cargar();
            var btnD = new DevExpress.XtraEditors.SimpleButton { Text = "Asignar D", Location = new Point(565, 7), Size = new Size(95, 24) };
            var btnN = new DevExpress.XtraEditors.SimpleButton { Text = "Asignar N", Location = new Point(670, 7), Size = new Size(95, 24) };
            btnD.Click += (a, b) => Resolver("D");
            btnN.Click += (a, b) => Resolver("N");
            var btnDetectar = new DevExpress.XtraEditors.SimpleButton { Text="Detectar jornadas", Location=new Point(780,7), Size=new Size(115,24) };
            var btnDetectarPreview = new DevExpress.XtraEditors.SimpleButton { Text="Preview detección", Location=new Point(905,7), Size=new Size(115,24) };
            var btnCalcular = new DevExpress.XtraEditors.SimpleButton { Text="Calcular definitivo", Location=new Point(780,40), Size=new Size(115,24) };
            var btnCalcularPrev = new DevExpress.XtraEditors.SimpleButton { Text="Preview cálculo", Location=new Point(905,40), Size=new Size(115,24) };
            btnDetectar.Click += (a,b)=> Detectar(false); btnDetectarPreview.Click += (a,b)=> Detectar(true);
            btnCalcular.Click += (a,b)=> Calcular(false); btnCalcularPrev.Click += (a,b)=> Calcular(true);
            var lblMotivo = new DevExpress.XtraEditors.LabelControl { Text = "Motivo obligatorio", Location = new Point(10, 47) };
            txtMotivo.Location = new Point(120,38); txtMotivo.Size=new Size(645,32);
            pnl.Controls.AddRange(new Control[] { lblMes, spMes, lblAnio, spAnio, cboEstado, btnRefrescar, btnD, btnN, lblMotivo, txtMotivo, btnDetectar, btnDetectarPreview, btnCalcular, btnCalcularPrev });

            gridMarcas.Dock = DockStyle.Bottom;
            gridMarcas.Height = 220;
            gridMarcas.MainView = gvMarcas;
            gridMarcas.ViewCollection.Add(gvMarcas);
            gridJornadas.Dock = DockStyle.Fill;
            gridJornadas.MainView = gvJornadas;
            gridJornadas.ViewCollection.Add(gvJornadas);
            Controls.Add(gridJornadas);
            Controls.Add(gridMarcas);
            gvJornadas.OptionsBehavior.Editable = false;
            gvJornadas.OptionsView.ColumnAutoWidth = false;
            gvMarcas.OptionsBehavior.Editable = false;
            gvMarcas.OptionsView.ColumnAutoWidth = false;
            gvJornadas.FocusedRowChanged += (a, b) => CargarMarcas();
            gvJornadas.RowStyle += GvJornadas_RowStyle;
        }

        /// <summary>
        /// Reloads the upper grid for the chosen period and state, then refreshes the lower grid,
        /// because the focused row may have changed after rebinding.
        /// </summary>
        private void Cargar()
        {
            try
            {
                string estado = cboEstado.Text == "TODOS" ? "" : cboEstado.Text;
                DataTable dt = new Entidades.RhJornadaDetectada().ObtenerPeriodo(
                    VariablesGlobales.CodEmpresa, Convert.ToInt32(spMes.Value), Convert.ToInt32(spAnio.Value), estado);
                // A null result is swapped for an empty table, so the grid clears instead of
                // keeping the previous period's rows.
                gridJornadas.DataSource = dt ?? new DataTable();
                // Best fit runs first and the fixed widths in ConfigurarColumnasJornadas run after
                // it, so the listed columns end with the fixed widths and only unlisted columns
                // keep the fitted ones.
                gvJornadas.BestFitColumns();
                ConfigurarColumnasJornadas();
                // Any exception from this call is caught below, but when the focused row changes,
                // CargarMarcas runs with no handler around it.
                CargarMarcas();
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show("No se pudieron cargar las jornadas:\n" + ex.Message,
                    "Jornadas", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Fills the lower grid with the marks of the focused day. It is called from Cargar and on
        /// every FocusedRowChanged.
        /// </summary>
        private void CargarMarcas()
        {
            var row = gvJornadas.GetFocusedDataRow();
            // The lower grid is cleared when no data row is focused or the row has no id, so marks
            // from an earlier day are never left on screen.
            if (row == null || row["id"] == DBNull.Value)
            {
                gridMarcas.DataSource = null;
                return;
            }

            gridMarcas.DataSource = new Entidades.RhJornadaMarcacion()
                .ObtenerPorJornada(Convert.ToInt64(row["id"]));
            gvMarcas.BestFitColumns();
            ConfigurarColumnasMarcas();
        }

        /// <summary>
        /// Only listed columns are captioned, ordered and sized. A column missing from the result
        /// set is skipped, and unlisted columns keep their default visibility.
        /// </summary>
        private void ConfigurarColumnasJornadas()
        {
            ConfigurarColumna(gvJornadas, "codempleado", "Código", 0, 65);
            ConfigurarColumna(gvJornadas, "empleado", "Empleado", 1, 240);
            ConfigurarColumna(gvJornadas, "codArea", "Área", 2, 55);
            ConfigurarColumna(gvJornadas, "fechaLaboral", "Fecha", 3, 85);
            ConfigurarColumna(gvJornadas, "entradaReal", "Entrada real", 4, 155);
            ConfigurarColumna(gvJornadas, "salidaReal", "Salida real", 5, 155);
            ConfigurarColumna(gvJornadas, "turnoSugerido", "Turno sugerido", 6, 95);
            ConfigurarColumna(gvJornadas, "codTurno", "Turno asignado", 7, 95);
            ConfigurarColumna(gvJornadas, "estado", "Estado", 8, 155);
            ConfigurarColumna(gvJornadas, "motivo", "Resultado de la detección", 9, 330);
            // Mantener oculta la llave técnica de la jornada.
            if (gvJornadas.Columns["id"] != null)
            {
                gvJornadas.Columns["id"].Visible = false;
            }
            FormatoFecha(gvJornadas, "fechaLaboral", "dd/MM/yyyy");
            FormatoFecha(gvJornadas, "entradaReal", "dd/MM/yyyy HH:mm:ss");
            FormatoFecha(gvJornadas, "salidaReal", "dd/MM/yyyy HH:mm:ss");
        }

        private void ConfigurarColumnasMarcas()
        {
            ConfigurarColumna(gvMarcas, "orden", "Orden", 0, 55);
            ConfigurarColumna(gvMarcas, "fechaHora", "Fecha y hora de la marcación", 1, 175);
            ConfigurarColumna(gvMarcas, "funcion", "Función detectada", 2, 180);
            ConfigurarColumna(gvMarcas, "MarcacionId", "Id marcación", 3, 90);
            FormatoFecha(gvMarcas, "fechaHora", "dd/MM/yyyy HH:mm:ss");
        }

        /// <summary>
        /// Missing fields are ignored, so both grids tolerate result sets without some columns.
        /// Setting Visible before VisibleIndex gives the column a position in the visible order.
        /// </summary>
        private static void ConfigurarColumna(GridView vista, string campo, string titulo, int indice, int ancho)
        {
            var col = vista.Columns[campo];
            if (col == null) return;
            col.Caption = titulo;
            col.Visible = true;
            col.VisibleIndex = indice;
            col.Width = ancho;
        }

        /// <summary>
        /// A DisplayFormat only takes effect for cells whose value is a DateTime. Text values are
        /// handled by FormatearFechaHora instead.
        /// </summary>
        private static void FormatoFecha(GridView vista, string campo, string formato)
        {
            var col = vista.Columns[campo];
            if (col == null) return;
            col.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            col.DisplayFormat.FormatString = formato;
        }

        /// <summary>
        /// Handles CustomColumnDisplayText for both grids and overrides their DisplayFormat text.
        /// It affects only fechaLaboral, which gets a date, and entradaReal, salidaReal and
        /// fechaHora, which get date and time.
        /// </summary>
        private static void FormatearFechaHora(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventArgs e)
        {
            if (e.Column == null) return;
            string campo = e.Column.FieldName;
            string formato;
            if (campo == "fechaLaboral") formato = "dd/MM/yyyy";
            else if (campo == "entradaReal" || campo == "salidaReal" || campo == "fechaHora")
                formato = "dd/MM/yyyy HH:mm:ss";
            else return;

            // Null and DBNull cells are shown blank.
            if (e.Value == null || e.Value == DBNull.Value)
            {
                e.DisplayText = "";
                return;
            }

            // A text value is parsed with the current culture. If it cannot be parsed, the method
            // returns without setting DisplayText and the grid's own text stays.
            DateTime valor;
            if (e.Value is DateTime) valor = (DateTime)e.Value;
            else if (!DateTime.TryParse(Convert.ToString(e.Value), out valor))
                return;

            e.DisplayText = valor.ToString(formato);
        }

        /// <summary>
        /// Assigns turn "D" or "N" to the focused day only, after a Yes/No confirmation. The reason
        /// sent with it is always this fixed sentence, so txtMotivo is never read. The call is not
        /// wrapped in try/catch, unlike Detectar and Calcular.
        /// </summary>
        private void Resolver(string turno)
        {
            var row = gvJornadas.GetFocusedDataRow();
            if (row == null) return;
            if (XtraMessageBox.Show("¿Asignar turno " + turno + " solamente al día seleccionado?",
                "Confirmar", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }
            string motivo = "Turno " + turno + " asignado manualmente por confirmación del usuario.";
            var resultado = new Entidades.RhJornadaDetectada().ResolverManual(Convert.ToInt64(row["id"]), turno, motivo,
                VariablesGlobales.Usuario, Environment.MachineName);
            // Success is an estado field equal to "OK", which shows the alert. Any other result
            // shows its mensaje field, and a null result shows a generic warning.
            if (resultado != null && Convert.ToString(resultado["estado"]) == "OK")
                alertJornada.Show(this, "Jornada resuelta", "Turno " + turno + " asignado correctamente.");
            else
                XtraMessageBox.Show(resultado == null ? "El proceso no devolvió resultados." : Convert.ToString(resultado["mensaje"]),
                    "Resolver jornada", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            // The grid reloads after both success and failure, so the state and row colour reflect
            // what the entity now reports.
            Cargar();
        }

        /// <summary>
        /// With soloPreview false the user must confirm, and the grid reloads afterwards. A preview
        /// skips the confirmation and leaves the grid untouched, showing only the returned summary.
        /// Exceptions are shown as errors rather than propagated.
        /// </summary>
        private void Detectar(bool soloPreview)
        {
            if (!soloPreview && XtraMessageBox.Show("¿Generar las jornadas detectadas para el período?","Detectar jornadas",MessageBoxButtons.YesNo,MessageBoxIcon.Question)!=DialogResult.Yes)
                return;
            try
            {
                var r = new Entidades.RhJornadaDetectada().DetectarPeriodo(VariablesGlobales.CodEmpresa,Convert.ToInt32(spMes.Value),Convert.ToInt32(spAnio.Value),soloPreview,VariablesGlobales.Usuario,Environment.MachineName);
                MostrarResultado(r,soloPreview?"Preview de detección":"Detectar jornadas"); if(!soloPreview) Cargar();
            }
            catch(Exception ex){XtraMessageBox.Show(ex.Message,"Detectar jornadas",MessageBoxButtons.OK,MessageBoxIcon.Error);}
        }
        /// <summary>
        /// Same flow as Detectar, but it calls RhJornadaCalculo.CalcularPeriodo with the preview
        /// flag passed through.
        /// </summary>
        private void Calcular(bool soloPreview)
        {
            if (!soloPreview && XtraMessageBox.Show("¿Guardar el cálculo definitivo de las jornadas resueltas?","Calcular jornadas",MessageBoxButtons.YesNo,MessageBoxIcon.Question)!=DialogResult.Yes)
                return;
            try
            {
                var r = new Entidades.RhJornadaCalculo().CalcularPeriodo(VariablesGlobales.CodEmpresa,Convert.ToInt32(spMes.Value),Convert.ToInt32(spAnio.Value),soloPreview,VariablesGlobales.Usuario,Environment.MachineName);
                MostrarResultado(r,soloPreview?"Preview de cálculo":"Calcular jornadas"); if(!soloPreview) Cargar();
            }
            catch(Exception ex){XtraMessageBox.Show(ex.Message,"Calcular jornadas",MessageBoxButtons.OK,MessageBoxIcon.Error);}
        }
        /// <summary>
        /// Shows only the first row of the result, one "column: value" line per column. For
        /// example, columns estado and total holding OK and 12 give "estado: OK" and "total: 12" on
        /// two lines. Trim drops the trailing line break, and a null or empty table gives a generic
        /// message.
        /// </summary>
        private static void MostrarResultado(DataTable resultado, string titulo)
        {
            if (resultado == null || resultado.Rows.Count == 0)
            {
                XtraMessageBox.Show("El proceso no devolvió resultados.", titulo);
                return;
            }
            var row = resultado.Rows[0]; string txt="";
            foreach (DataColumn c in resultado.Columns)
                txt += c.ColumnName + ": " + Convert.ToString(row[c]) + "\r\n";
            XtraMessageBox.Show(txt.Trim(), titulo);
        }
        /// <summary>
        /// Negative row handles belong to non-data rows such as the auto-filter row, so they are
        /// skipped. Automatic rows are green, manual rows blue and PENDIENTE rows yellow. Any other
        /// non-empty state, such as POR_RESOLVER or PATRON_CONTRADICTORIO, is pink, and an empty
        /// state keeps the default colour.
        /// </summary>
        private void GvJornadas_RowStyle(object sender, RowStyleEventArgs e)
        {
            if (e.RowHandle < 0) return;
            object estadoValor = gvJornadas.GetRowCellValue(e.RowHandle, "estado");
            string estado = estadoValor == null ? "" : estadoValor.ToString();
            if (estado == "RESUELTA_AUTOMATICA")
                e.Appearance.BackColor = Color.Honeydew;
            else if (estado == "RESUELTA_MANUAL")
                e.Appearance.BackColor = Color.AliceBlue;
            else if (estado == "PENDIENTE")
                e.Appearance.BackColor = Color.LightYellow;
            else if (estado.Length > 0)
                e.Appearance.BackColor = Color.MistyRose;
            e.Appearance.Options.UseBackColor = true;
        }


/// <summary>
/// Disposes the component container, and with it alertJornada, before the base form releases its
/// controls.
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
/// Creates and lays out every control field. The panels are added as Fill, then Bottom, then Top.
/// WinForms docks from the last added control backwards, so the header and marks panels take their
/// edges before the jornadas panel fills what is left. lblMotivo and txtMotivo are created but set
/// invisible and never added to a panel.
/// </summary>
private void InitializeComponent()
{
	this.components = new System.ComponentModel.Container();
	this.pnlCabecera = new DevExpress.XtraEditors.PanelControl();
	this.lblMes = new DevExpress.XtraEditors.LabelControl();
	this.spMes = new DevExpress.XtraEditors.SpinEdit();
	this.lblAnio = new DevExpress.XtraEditors.LabelControl();
	this.spAnio = new DevExpress.XtraEditors.SpinEdit();
	this.lblEstado = new DevExpress.XtraEditors.LabelControl();
	this.cboEstado = new DevExpress.XtraEditors.ComboBoxEdit();
	this.lblMotivo = new DevExpress.XtraEditors.LabelControl();
	this.txtMotivo = new DevExpress.XtraEditors.MemoEdit();
	this.btnRefrescar = new DevExpress.XtraEditors.SimpleButton();
	this.btnD = new DevExpress.XtraEditors.SimpleButton();
	this.btnN = new DevExpress.XtraEditors.SimpleButton();
	this.btnDetectar = new DevExpress.XtraEditors.SimpleButton();
	this.btnDetectarPreview = new DevExpress.XtraEditors.SimpleButton();
	this.btnCalcular = new DevExpress.XtraEditors.SimpleButton();
	this.btnCalcularPreview = new DevExpress.XtraEditors.SimpleButton();
	this.lblAyuda = new DevExpress.XtraEditors.LabelControl();
	this.pnlJornadas = new DevExpress.XtraEditors.PanelControl();
	this.gridJornadas = new DevExpress.XtraGrid.GridControl();
	this.gvJornadas = new DevExpress.XtraGrid.Views.Grid.GridView();
	this.lblJornadas = new DevExpress.XtraEditors.LabelControl();
	this.pnlMarcas = new DevExpress.XtraEditors.PanelControl();
	this.gridMarcas = new DevExpress.XtraGrid.GridControl();
	this.gvMarcas = new DevExpress.XtraGrid.Views.Grid.GridView();
	this.lblMarcas = new DevExpress.XtraEditors.LabelControl();
	this.alertJornada = new DevExpress.XtraBars.Alerter.AlertControl(this.components);

	((System.ComponentModel.ISupportInitialize)(this.pnlCabecera)).BeginInit();
	this.pnlCabecera.SuspendLayout();
	((System.ComponentModel.ISupportInitialize)(this.spMes.Properties)).BeginInit();
	((System.ComponentModel.ISupportInitialize)(this.spAnio.Properties)).BeginInit();
	((System.ComponentModel.ISupportInitialize)(this.cboEstado.Properties)).BeginInit();
	((System.ComponentModel.ISupportInitialize)(this.txtMotivo.Properties)).BeginInit();
	((System.ComponentModel.ISupportInitialize)(this.pnlJornadas)).BeginInit();
	this.pnlJornadas.SuspendLayout();
	((System.ComponentModel.ISupportInitialize)(this.gridJornadas)).BeginInit();
	((System.ComponentModel.ISupportInitialize)(this.gvJornadas)).BeginInit();
	((System.ComponentModel.ISupportInitialize)(this.pnlMarcas)).BeginInit();
	this.pnlMarcas.SuspendLayout();
	((System.ComponentModel.ISupportInitialize)(this.gridMarcas)).BeginInit();
	((System.ComponentModel.ISupportInitialize)(this.gvMarcas)).BeginInit();
	this.SuspendLayout();

	// 
	// pnlCabecera
	// 
	this.pnlCabecera.Controls.Add(this.lblMes);
	this.pnlCabecera.Controls.Add(this.spMes);
	this.pnlCabecera.Controls.Add(this.lblAnio);
	this.pnlCabecera.Controls.Add(this.spAnio);
	this.pnlCabecera.Controls.Add(this.lblEstado);
	this.pnlCabecera.Controls.Add(this.cboEstado);
	this.pnlCabecera.Controls.Add(this.btnRefrescar);
	this.pnlCabecera.Controls.Add(this.btnDetectar);
	this.pnlCabecera.Controls.Add(this.btnDetectarPreview);
	this.pnlCabecera.Controls.Add(this.btnCalcular);
	this.pnlCabecera.Controls.Add(this.btnCalcularPreview);
	this.pnlCabecera.Controls.Add(this.btnD);
	this.pnlCabecera.Controls.Add(this.btnN);
	this.pnlCabecera.Controls.Add(this.lblAyuda);
	this.pnlCabecera.Dock = System.Windows.Forms.DockStyle.Top;
	this.pnlCabecera.Location = new System.Drawing.Point(0, 0);
	this.pnlCabecera.Name = "pnlCabecera";
	this.pnlCabecera.Size = new System.Drawing.Size(1280, 82);
	this.pnlCabecera.TabIndex = 0;
	// 
	// lblMes
	// 
	this.lblMes.Location = new System.Drawing.Point(14, 17);
	this.lblMes.Name = "lblMes";
	this.lblMes.Size = new System.Drawing.Size(20, 13);
	this.lblMes.Text = "Mes";
	// 
	// spMes
	// 
	this.spMes.Location = new System.Drawing.Point(45, 13);
	this.spMes.Name = "spMes";
	this.spMes.Properties.IsFloatValue = false;
	this.spMes.Properties.Mask.EditMask = "N00";
	this.spMes.Properties.MaxValue = new decimal(new int[] {12, 0, 0, 0});
	this.spMes.Properties.MinValue = new decimal(new int[] {1, 0, 0, 0});
	this.spMes.Size = new System.Drawing.Size(65, 20);
	this.spMes.TabIndex = 0;
	// 
	// lblAnio
	// 
	this.lblAnio.Location = new System.Drawing.Point(126, 17);
	this.lblAnio.Name = "lblAnio";
	this.lblAnio.Size = new System.Drawing.Size(19, 13);
	this.lblAnio.Text = "Año";
	// 
	// spAnio
	// 
	this.spAnio.Location = new System.Drawing.Point(156, 13);
	this.spAnio.Name = "spAnio";
	this.spAnio.Properties.IsFloatValue = false;
	this.spAnio.Properties.Mask.EditMask = "N00";
	this.spAnio.Properties.MaxValue = new decimal(new int[] {2100, 0, 0, 0});
	this.spAnio.Properties.MinValue = new decimal(new int[] {2020, 0, 0, 0});
	this.spAnio.Size = new System.Drawing.Size(78, 20);
	this.spAnio.TabIndex = 1;
	// 
	// lblEstado
	// 
	this.lblEstado.Location = new System.Drawing.Point(252, 17);
	this.lblEstado.Name = "lblEstado";
	this.lblEstado.Size = new System.Drawing.Size(33, 13);
	this.lblEstado.Text = "Estado";
	// 
	// cboEstado
	// 
	this.cboEstado.Location = new System.Drawing.Point(296, 13);
	this.cboEstado.Name = "cboEstado";
	this.cboEstado.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
		new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)
	});
	this.cboEstado.Properties.Items.AddRange(new object[] {
		"POR_RESOLVER",
		"PENDIENTE",
		"PATRON_CONTRADICTORIO",
		"MARCACION_INCOMPLETA",
		"MARCACIONES_SOLAPADAS",
		"RESUELTA_AUTOMATICA",
		"RESUELTA_MANUAL",
		"TODOS"
	});
	this.cboEstado.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
	this.cboEstado.Size = new System.Drawing.Size(215, 20);
	this.cboEstado.SelectedIndex = 0;
	this.cboEstado.TabIndex = 2;
	// 
	// btnRefrescar
	// 
	this.btnRefrescar.Location = new System.Drawing.Point(528, 11);
	this.btnRefrescar.Name = "btnRefrescar";
	this.btnRefrescar.Size = new System.Drawing.Size(92, 25);
	this.btnRefrescar.Text = "Refrescar";
	// 
	// btnDetectar
	// 
	this.btnDetectar.Location = new System.Drawing.Point(631, 11);
	this.btnDetectar.Name = "btnDetectar";
	this.btnDetectar.Size = new System.Drawing.Size(120, 25);
	this.btnDetectar.Text = "Detectar jornadas";
	// 
	// btnDetectarPreview
	// 
	this.btnDetectarPreview.Location = new System.Drawing.Point(760, 11);
	this.btnDetectarPreview.Name = "btnDetectarPreview";
	this.btnDetectarPreview.Size = new System.Drawing.Size(122, 25);
	this.btnDetectarPreview.Text = "Preview detección";
	// 
	// btnCalcular
	// 
	this.btnCalcular.Location = new System.Drawing.Point(891, 11);
	this.btnCalcular.Name = "btnCalcular";
	this.btnCalcular.Size = new System.Drawing.Size(120, 25);
	this.btnCalcular.Text = "Calcular definitivo";
	// 
	// btnCalcularPreview
	// 
	this.btnCalcularPreview.Location = new System.Drawing.Point(1020, 11);
	this.btnCalcularPreview.Name = "btnCalcularPreview";
	this.btnCalcularPreview.Size = new System.Drawing.Size(122, 25);
	this.btnCalcularPreview.Text = "Preview cálculo";
	// 
	// lblMotivo
	// 
	this.lblMotivo.Visible = false;
	// 
	// txtMotivo
	// 
	this.txtMotivo.Visible = false;
	// 
	// btnD
	// 
	this.btnD.Location = new System.Drawing.Point(528, 45);
	this.btnD.Name = "btnD";
	this.btnD.Size = new System.Drawing.Size(125, 30);
	this.btnD.Text = "Asignar turno D";
	// 
	// btnN
	// 
	this.btnN.Location = new System.Drawing.Point(663, 45);
	this.btnN.Name = "btnN";
	this.btnN.Size = new System.Drawing.Size(125, 30);
	this.btnN.Text = "Asignar turno N";
	// 
	// lblAyuda
	// 
	this.lblAyuda.Appearance.ForeColor = System.Drawing.Color.DimGray;
	this.lblAyuda.Appearance.Options.UseForeColor = true;
	this.lblAyuda.Location = new System.Drawing.Point(805, 54);
	this.lblAyuda.Name = "lblAyuda";
	this.lblAyuda.Size = new System.Drawing.Size(315, 13);
	this.lblAyuda.Text = "Seleccione una jornada y asigne el turno D o N.";
	// 
	// pnlJornadas
	// 
	this.pnlJornadas.Controls.Add(this.gridJornadas);
	this.pnlJornadas.Controls.Add(this.lblJornadas);
	this.pnlJornadas.Dock = System.Windows.Forms.DockStyle.Fill;
	this.pnlJornadas.Location = new System.Drawing.Point(0, 82);
	this.pnlJornadas.Name = "pnlJornadas";
	this.pnlJornadas.Size = new System.Drawing.Size(1280, 438);
	this.pnlJornadas.TabIndex = 1;
	// 
	// gridJornadas
	// 
	this.gridJornadas.Dock = System.Windows.Forms.DockStyle.Fill;
	this.gridJornadas.Location = new System.Drawing.Point(2, 30);
	this.gridJornadas.MainView = this.gvJornadas;
	this.gridJornadas.Name = "gridJornadas";
	this.gridJornadas.Size = new System.Drawing.Size(1276, 366);
	this.gridJornadas.TabIndex = 1;
	this.gridJornadas.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
		this.gvJornadas
	});
	// 
	// gvJornadas
	// 
	this.gvJornadas.GridControl = this.gridJornadas;
	this.gvJornadas.Name = "gvJornadas";
	this.gvJornadas.OptionsBehavior.Editable = false;
	this.gvJornadas.OptionsSelection.EnableAppearanceFocusedCell = false;
	this.gvJornadas.OptionsView.ColumnAutoWidth = false;
	this.gvJornadas.OptionsView.EnableAppearanceEvenRow = true;
	this.gvJornadas.OptionsView.ShowAutoFilterRow = true;
	this.gvJornadas.OptionsView.ShowColumnHeaders = true;
	this.gvJornadas.OptionsView.ShowGroupPanel = false;
	// 
	// lblJornadas
	// 
	this.lblJornadas.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
	this.lblJornadas.Appearance.Options.UseFont = true;
	this.lblJornadas.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
	this.lblJornadas.Dock = System.Windows.Forms.DockStyle.Top;
	this.lblJornadas.Location = new System.Drawing.Point(2, 2);
	this.lblJornadas.Name = "lblJornadas";
	this.lblJornadas.Padding = new System.Windows.Forms.Padding(8, 6, 0, 0);
	this.lblJornadas.Size = new System.Drawing.Size(1276, 28);
	this.lblJornadas.Text = "Jornadas detectadas — seleccione una fila para revisar sus marcaciones";
	// 
	// pnlMarcas
	// 
	this.pnlMarcas.Controls.Add(this.gridMarcas);
	this.pnlMarcas.Controls.Add(this.lblMarcas);
	this.pnlMarcas.Dock = System.Windows.Forms.DockStyle.Bottom;
	this.pnlMarcas.Location = new System.Drawing.Point(0, 520);
	this.pnlMarcas.Name = "pnlMarcas";
	this.pnlMarcas.Size = new System.Drawing.Size(1280, 240);
	this.pnlMarcas.TabIndex = 2;
	// 
	// gridMarcas
	// 
	this.gridMarcas.Dock = System.Windows.Forms.DockStyle.Fill;
	this.gridMarcas.Location = new System.Drawing.Point(2, 30);
	this.gridMarcas.MainView = this.gvMarcas;
	this.gridMarcas.Name = "gridMarcas";
	this.gridMarcas.Size = new System.Drawing.Size(1276, 208);
	this.gridMarcas.TabIndex = 1;
	this.gridMarcas.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
		this.gvMarcas
	});
	// 
	// gvMarcas
	// 
	this.gvMarcas.GridControl = this.gridMarcas;
	this.gvMarcas.Name = "gvMarcas";
	this.gvMarcas.OptionsBehavior.Editable = false;
	this.gvMarcas.OptionsSelection.EnableAppearanceFocusedCell = false;
	this.gvMarcas.OptionsView.ColumnAutoWidth = false;
	this.gvMarcas.OptionsView.EnableAppearanceEvenRow = true;
	this.gvMarcas.OptionsView.ShowAutoFilterRow = false;
	this.gvMarcas.OptionsView.ShowColumnHeaders = true;
	this.gvMarcas.OptionsView.ShowGroupPanel = false;
	// 
	// lblMarcas
	// 
	this.lblMarcas.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
	this.lblMarcas.Appearance.Options.UseFont = true;
	this.lblMarcas.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
	this.lblMarcas.Dock = System.Windows.Forms.DockStyle.Top;
	this.lblMarcas.Location = new System.Drawing.Point(2, 2);
	this.lblMarcas.Name = "lblMarcas";
	this.lblMarcas.Padding = new System.Windows.Forms.Padding(8, 6, 0, 0);
	this.lblMarcas.Size = new System.Drawing.Size(1276, 28);
	this.lblMarcas.Text = "Marcaciones de la jornada seleccionada";
	// 
	// FrmResolverJornadasIndeterminadas
	// 
	this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
	this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
	this.ClientSize = new System.Drawing.Size(1280, 760);
	this.Controls.Add(this.pnlJornadas);
	this.Controls.Add(this.pnlMarcas);
	this.Controls.Add(this.pnlCabecera);
	this.MinimumSize = new System.Drawing.Size(1100, 650);
	this.Name = "FrmResolverJornadasIndeterminadas";
	this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
	this.Text = "Resolver jornadas indeterminadas";

	((System.ComponentModel.ISupportInitialize)(this.pnlCabecera)).EndInit();
	this.pnlCabecera.ResumeLayout(false);
	this.pnlCabecera.PerformLayout();
	((System.ComponentModel.ISupportInitialize)(this.spMes.Properties)).EndInit();
	((System.ComponentModel.ISupportInitialize)(this.spAnio.Properties)).EndInit();
	((System.ComponentModel.ISupportInitialize)(this.cboEstado.Properties)).EndInit();
	((System.ComponentModel.ISupportInitialize)(this.txtMotivo.Properties)).EndInit();
	((System.ComponentModel.ISupportInitialize)(this.pnlJornadas)).EndInit();
	this.pnlJornadas.ResumeLayout(false);
	((System.ComponentModel.ISupportInitialize)(this.gridJornadas)).EndInit();
	((System.ComponentModel.ISupportInitialize)(this.gvJornadas)).EndInit();
	((System.ComponentModel.ISupportInitialize)(this.pnlMarcas)).EndInit();
	this.pnlMarcas.ResumeLayout(false);
	((System.ComponentModel.ISupportInitialize)(this.gridMarcas)).EndInit();
	((System.ComponentModel.ISupportInitialize)(this.gvMarcas)).EndInit();
	this.ResumeLayout(false);
}

    }
}
