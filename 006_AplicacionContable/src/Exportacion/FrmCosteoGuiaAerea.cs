/*
 * Queries a cost dashboard for a date range and the current company, shows the rows in a
 * DevExpress grid, and totals selected columns into six read-only summary boxes. On load the range
 * is set to the current month. Consultar validates the range and fetches a DataTable from
 * Entidades.CosteoGuiaAerea off the UI thread. It then binds the table, formats the columns the
 * binding generated, and recomputes the boxes from that same table. Cell styling colours margin
 * cells and highlights pending rows, and the export button writes the bound grid to an .xlsx file.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;

namespace AplicacionContable.Exportacion
{
    public class FrmCosteoGuiaAerea : XtraForm
    {
        private DateEdit dtDesde;
        private DateEdit dtHasta;
        private SimpleButton cmdConsultar;
        private SimpleButton cmdExcel;

        /// <summary>
        /// The box names do not match their captions: txtVentas shows the IngresoLibras sum,
        /// txtCompras shows OtrosIngresos, txtOtrosCostos shows VentaTotal, txtCostoTotal shows
        /// CostoTotal, txtMargen shows MargenPeso, and txtLibras shows LibrasFacturadas.
        /// </summary>
        private TextEdit txtVentas;
        private TextEdit txtCompras;
        private TextEdit txtOtrosCostos;
        private TextEdit txtCostoTotal;
        private TextEdit txtMargen;
        private TextEdit txtLibras;

        private DevExpress.XtraGrid.GridControl gridCosteo;
        private GridView viewCosteo;
        /// <summary>
        /// Bold font created on first use in viewCosteo_RowCellStyle and shared by every margin
        /// cell, so a new Font is not allocated on each repaint.
        /// </summary>
        private Font fuenteMargen;

        public FrmCosteoGuiaAerea()
        {
            InitializeComponent();
            // Releases the lazily created margin font, which no control owns.
            this.Disposed += delegate { fuenteMargen?.Dispose(); };
        }

        /// <summary>
        /// Docking follows reverse add order, so panelSuperior (added last) takes the top edge,
        /// panelKpi sits below it, and the grid fills what remains.
        /// </summary>
        private void InitializeComponent()
        {
            this.Text = "Costeo por guía aérea";
            this.Name = "FrmCosteoGuiaAerea";
            this.StartPosition = FormStartPosition.CenterParent;
            this.WindowState = FormWindowState.Maximized;
            this.MinimumSize = new Size(1000, 620);

            PanelControl panelSuperior = new PanelControl();
            panelSuperior.Dock = DockStyle.Top;
            panelSuperior.Height = 58;

            LabelControl lblDesde = new LabelControl();
            lblDesde.Text = "Desde:";
            lblDesde.Location = new Point(14, 21);

            dtDesde = new DateEdit();
            dtDesde.Location = new Point(58, 18);
            dtDesde.Size = new Size(120, 20);
            dtDesde.Properties.Mask.EditMask = "dd/MM/yyyy";
            dtDesde.Properties.Mask.UseMaskAsDisplayFormat = true;

            LabelControl lblHasta = new LabelControl();
            lblHasta.Text = "Hasta:";
            lblHasta.Location = new Point(194, 21);

            dtHasta = new DateEdit();
            dtHasta.Location = new Point(236, 18);
            dtHasta.Size = new Size(120, 20);
            dtHasta.Properties.Mask.EditMask = "dd/MM/yyyy";
            dtHasta.Properties.Mask.UseMaskAsDisplayFormat = true;

            cmdConsultar = new SimpleButton();
            cmdConsultar.Text = "Consultar";
            cmdConsultar.Location = new Point(375, 16);
            cmdConsultar.Size = new Size(95, 25);
            cmdConsultar.Click += cmdConsultar_Click;

            cmdExcel = new SimpleButton();
            cmdExcel.Text = "Exportar Excel";
            cmdExcel.Location = new Point(480, 16);
            cmdExcel.Size = new Size(105, 25);
            cmdExcel.Click += cmdExcel_Click;

            panelSuperior.Controls.Add(lblDesde);
            panelSuperior.Controls.Add(dtDesde);
            panelSuperior.Controls.Add(lblHasta);
            panelSuperior.Controls.Add(dtHasta);
            panelSuperior.Controls.Add(cmdConsultar);
            panelSuperior.Controls.Add(cmdExcel);

            PanelControl panelKpi = new PanelControl();
            panelKpi.Dock = DockStyle.Top;
            panelKpi.Height = 70;

            txtVentas = CrearKpi(panelKpi, "Ingreso por libras", 14);
            txtCompras = CrearKpi(panelKpi, "Otros ingresos", 180);
            txtOtrosCostos = CrearKpi(panelKpi, "Venta total", 346);
            txtCostoTotal = CrearKpi(panelKpi, "Costo total", 512);
            txtMargen = CrearKpi(panelKpi, "Margen por peso", 678);
            txtLibras = CrearKpi(panelKpi, "Libras facturadas", 844);

            gridCosteo = new DevExpress.XtraGrid.GridControl();
            gridCosteo.Dock = DockStyle.Fill;

            viewCosteo = new GridView();
            viewCosteo.GridControl = gridCosteo;
            viewCosteo.OptionsBehavior.Editable = false;
            viewCosteo.OptionsView.ShowAutoFilterRow = true;
            viewCosteo.OptionsView.ShowFooter = true;
            viewCosteo.OptionsView.ColumnAutoWidth = false;
            viewCosteo.RowCellStyle += viewCosteo_RowCellStyle;
            gridCosteo.MainView = viewCosteo;
            gridCosteo.ViewCollection.Add(viewCosteo);

            this.Controls.Add(gridCosteo);
            this.Controls.Add(panelKpi);
            this.Controls.Add(panelSuperior);
            this.Load += FrmCosteoGuiaAerea_Load;
        }

        /// <summary>
        /// Places a caption at y=10 and a right-aligned bold read-only box at y=30 in the given
        /// column; callers step izquierda by 166, the box width of 150 plus a 16-pixel gap.
        /// </summary>
        private static TextEdit CrearKpi(PanelControl contenedor, string titulo, int izquierda)
        {
            LabelControl lbl = new LabelControl();
            lbl.Text = titulo;
            lbl.Location = new Point(izquierda, 10);

            TextEdit txt = new TextEdit();
            txt.Location = new Point(izquierda, 30);
            txt.Size = new Size(150, 24);
            txt.Properties.ReadOnly = true;
            txt.Properties.Appearance.Font = new Font("Tahoma", 10F, FontStyle.Bold);
            txt.Properties.Appearance.Options.UseFont = true;
            txt.Properties.Appearance.Options.UseTextOptions = true;
            txt.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;

            contenedor.Controls.Add(lbl);
            contenedor.Controls.Add(txt);
            return txt;
        }

        private void FrmCosteoGuiaAerea_Load(object sender, EventArgs e)
        {
            DateTime hoy = DateTime.Today;
            // First day of the current month; adding one month and subtracting a day gives its
            // last day, for example 30 in a 30-day month or 28 in a non-leap February.
            dtDesde.DateTime = new DateTime(hoy.Year, hoy.Month, 1);
            dtHasta.DateTime = dtDesde.DateTime.AddMonths(1).AddDays(-1);
        }

        private async void cmdConsultar_Click(object sender, EventArgs e)
        {
            // Only the date parts are compared, so equal days with different times are accepted.
            if (dtDesde.DateTime.Date > dtHasta.DateTime.Date)
            {
                XtraMessageBox.Show("La fecha desde no puede ser mayor que la fecha hasta.",
                    "Costeo por guía aérea", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                // The button stays disabled until the finally block, which blocks a second query
                // while one is running and re-enables it even after an error.
                cmdConsultar.Enabled = false;
                Cursor.Current = Cursors.WaitCursor;

                DateTime desde = dtDesde.DateTime.Date;
                DateTime hasta = dtHasta.DateTime.Date;
                // The global is read on the UI thread before the lambda runs, so the background
                // query receives a fixed value.
                int codEmpresa = VariablesGlobales.CodEmpresa;

                // The query runs on the thread pool; the await resumes on the UI thread, where the
                // grid and text boxes may be touched.
                DataTable datos = await Task.Run(() => new Entidades.CosteoGuiaAerea().ObtenerDashboard(desde, hasta, codEmpresa));
                gridCosteo.DataSource = datos;
                // Runs after binding because the column lookups by field name only find columns
                // that the bound table created.
                ConfigurarColumnas();
                ActualizarKpis(datos);
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show("No se pudo consultar el costeo.\r\n" + ex.Message,
                    "Costeo por guía aérea", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                cmdConsultar.Enabled = true;
                Cursor.Current = Cursors.Default;
            }
        }

        private void ConfigurarColumnas()
        {
            // Best fit runs first so that the AWB minimum width applied afterwards is not
            // overwritten.
            viewCosteo.BestFitColumns();

            ConfigurarNumero("Libras", "n2", true);
            ConfigurarNumero("LibrasFacturadas", "n2", true);
            ConfigurarNumero("LibrasPendientes", "n2", true);
            ConfigurarNumero("TotalApi", "c2", true);
            ConfigurarNumero("IngresoLibras", "c2", true);
            ConfigurarNumero("OtrosIngresos", "c2", true);
            ConfigurarNumero("VentaTotal", "c2", true);
            ConfigurarNumero("CompraNeta", "c2", true);
            ConfigurarNumero("CostoContableAdicional", "c2", true);
            ConfigurarNumero("CostoTotal", "c2", true);
            ConfigurarNumero("MargenPeso", "c2", true);
            // Percentage and per-pound columns get no footer total, because summing ratios across
            // rows gives no meaningful figure.
            ConfigurarNumero("MargenPesoPct", "n2", false);
            ConfigurarNumero("CostoPorLibra", "c4", false);
            ConfigurarNumero("IngresoPorLibraFacturada", "c4", false);

            var colAwb = viewCosteo.Columns["AWB"];
            if (colAwb != null)
            {
                colAwb.Fixed = DevExpress.XtraGrid.Columns.FixedStyle.Left;
                // Keeps the best-fit width when it is wider, otherwise widens the column to 155
                // pixels.
                colAwb.Width = Math.Max(colAwb.Width, 155);
            }
        }

        private void ConfigurarNumero(string campo, string formato, bool totalizar)
        {
            var columna = viewCosteo.Columns[campo];
            // A field missing from the returned table is skipped.
            if (columna == null) return;

            columna.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            columna.DisplayFormat.FormatString = formato;
            // Cleared first because this runs on every query; without it, each new query would add
            // another footer sum to the same column.
            columna.Summary.Clear();
            if (totalizar)
                columna.Summary.Add(DevExpress.Data.SummaryItemType.Sum, campo, "{0:" + formato + "}");
        }

        /// <summary>
        /// Totals come from the whole table, not the grid view, so the auto-filter row does not
        /// change the boxes. A margin of exactly zero is shown in green.
        /// </summary>
        private void ActualizarKpis(DataTable datos)
        {
            decimal ventas = Sumar(datos, "IngresoLibras");
            decimal compras = Sumar(datos, "OtrosIngresos");
            decimal otrosCostos = Sumar(datos, "VentaTotal");
            decimal costoTotal = Sumar(datos, "CostoTotal");
            decimal margen = Sumar(datos, "MargenPeso");
            decimal libras = Sumar(datos, "LibrasFacturadas");

            txtVentas.Text = ventas.ToString("N2");
            txtCompras.Text = compras.ToString("N2");
            txtOtrosCostos.Text = otrosCostos.ToString("N2");
            txtCostoTotal.Text = costoTotal.ToString("N2");
            txtMargen.Text = margen.ToString("N2");
            txtLibras.Text = libras.ToString("N2");
            txtMargen.Properties.Appearance.ForeColor = margen < 0 ? Color.Red : Color.Green;
        }

        private static decimal Sumar(DataTable datos, string campo)
        {
            // Returns 0 when no table exists or the column is absent. Null cells are skipped, so
            // 10.5, null and 4 sum to 14.5. A non-numeric value throws, and cmdConsultar_Click
            // reports it.
            if (datos == null || !datos.Columns.Contains(campo)) return 0;
            return datos.AsEnumerable()
                .Where(fila => fila[campo] != DBNull.Value)
                .Sum(fila => Convert.ToDecimal(fila[campo]));
        }

        private void viewCosteo_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            // Negative handles belong to special rows such as the auto-filter row, which hold no
            // data to style.
            if (e.RowHandle < 0) return;
            if (e.Column.FieldName == "MargenPeso" || e.Column.FieldName == "MargenPesoPct")
            {
                object valor = viewCosteo.GetRowCellValue(e.RowHandle, e.Column);
                if (valor != null && valor != DBNull.Value)
                {
                    decimal numero = Convert.ToDecimal(valor);
                    e.Appearance.ForeColor = numero < 0 ? Color.Red : Color.Green;
                    // One bold font serves every margin cell and is released with the form.
                    if (fuenteMargen == null) fuenteMargen = new Font(e.Appearance.Font ?? gridCosteo.Font, FontStyle.Bold);
                    e.Appearance.Font = fuenteMargen;
                }
            }

            // A null state also converts to an empty string, so it is highlighted together with
            // every other value that is not COSTEADA.
            if (e.Column.FieldName == "EstadoCosteo" &&
                Convert.ToString(viewCosteo.GetRowCellValue(e.RowHandle, e.Column)) != "COSTEADA")
            {
                e.Appearance.BackColor = Color.LightYellow;
            }
        }

        private void cmdExcel_Click(object sender, EventArgs e)
        {
            // Nothing is exported until a query has bound a table.
            if (gridCosteo.DataSource == null) return;

            using (SaveFileDialog dialogo = new SaveFileDialog())
            {
                dialogo.Filter = "Excel (*.xlsx)|*.xlsx";
                // The suggested name embeds the range, for example Costeo_Guias_ followed by the
                // two dates in yyyyMMdd form.
                dialogo.FileName = "Costeo_Guias_" + dtDesde.DateTime.ToString("yyyyMMdd") + "_" + dtHasta.DateTime.ToString("yyyyMMdd") + ".xlsx";
                if (dialogo.ShowDialog() != DialogResult.OK) return;

                gridCosteo.ExportToXlsx(dialogo.FileName);
                XtraMessageBox.Show("Archivo exportado correctamente.", "Costeo por guía aérea",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
    }
}
