/*
 * Windows form that lists the bank-versus-ledger reconciliation queue for the current company. It
 * lets the user filter the queue by class and open state, mark selected entries as handled with a
 * note, and run a sweep over the current calendar year. The constructor builds a toolbar, a filter
 * panel and a read-only grid, then loads data on Load. Every filter change and action ends in
 * Refrescar. Refrescar asks the shared entity object _ent whether the module exists, reloads the
 * grid, rebuilds the class list and recomputes the summary label.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using Entidades;

namespace AplicacionContable.CajaBancos
{
    // ConciliacionPendiente
    // Ventana de la cola de descuadre banco/mayor.
    // Muestra lo marcado por los disparadores y detectado por el barrido, lo deja
    // atender, y fuerza un barrido del año en curso.
    public class FrmConciliacionPendiente : XtraForm
    {
        private GridControl grid;
        private GridView vista;
        private BarManager barra;
        private BarButtonItem btnRefrescar;
        private BarButtonItem btnBarrer;
        private BarButtonItem btnAtender;
        private BarStaticItem lblResumen;

        private LookUpEdit cboClase;
        private CheckEdit chkSoloAbiertos;

        /// <summary>
        /// Single entity instance shared by all actions; every query and update in the form goes
        /// through it with VariablesGlobales.CodEmpresa.
        /// </summary>
        private readonly Entidades.ConciliacionPendiente _ent = new Entidades.ConciliacionPendiente();

        //Pendiente de conciliación bancaria
        public FrmConciliacionPendiente()
        {
            this.Name = "FrmConciliacionPendiente";
            this.Text = "Conciliación pendiente (banco vs mayor)";
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(1180, 620);

            ConstruirBarra();
            ConstruirFiltros();
            ConstruirGrid();

            // Data is first read on Load, after all controls exist, rather than in the
            // constructor; the filter handlers attached earlier also call Refrescar.
            this.Load += (s, e) => Refrescar();
        }

        #region Construccion de componentes
        private void ConstruirBarra()
        {
            barra = new BarManager { Form = this };
            // UseWholeRow makes the toolbar span the form width, and quick customization and drag
            // borders are turned off so the layout stays fixed.
            Bar bar = new Bar(barra, "Acciones")
            {
                DockStyle = BarDockStyle.Top,
                OptionsBar = { AllowQuickCustomization = false, DrawDragBorder = false, UseWholeRow = true }
            };

            btnRefrescar = new BarButtonItem(barra, "Refrescar");
            btnRefrescar.ItemClick += (s, e) => Refrescar();

            btnBarrer = new BarButtonItem(barra, "Barrer y encolar");
            btnBarrer.ItemClick += (s, e) => Barrer();

            btnAtender = new BarButtonItem(barra, "Marcar atendido");
            btnAtender.ItemClick += (s, e) => Atender();

            lblResumen = new BarStaticItem { Caption = "" };
            barra.Items.Add(lblResumen);

            bar.AddItem(btnRefrescar);
            bar.AddItem(btnBarrer);
            // BeginGroup draws separators that set the marking action and the summary text apart
            // from refresh and sweep.
            bar.AddItem(btnAtender).BeginGroup = true;
            bar.AddItem(lblResumen).BeginGroup = true;
        }

        private void ConstruirFiltros()
        {
            PanelControl pnl = new PanelControl { Dock = DockStyle.Top, Height = 42, BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder };

            LabelControl lblClase = new LabelControl { Text = "Clase:", Location = new Point(10, 13), AutoSizeMode = LabelAutoSizeMode.None, Width = 40 };

            cboClase = new LookUpEdit { Location = new Point(55, 10), Width = 240 };
            cboClase.Properties.NullText = "(todas)";
            cboClase.Properties.ShowHeader = false;
            cboClase.Properties.DisplayMember = "clase";
            cboClase.Properties.ValueMember = "clase";
            // Any change of class reloads the grid; a null EditValue shows "(todas)", and
            // Refrescar passes it on as no class filter.
            cboClase.EditValueChanged += (s, e) => Refrescar();

            // Starts checked, so the first load is filtered to open entries.
            chkSoloAbiertos = new CheckEdit { Text = "Solo pendientes", Location = new Point(315, 11), Width = 140, Checked = true };
            chkSoloAbiertos.CheckedChanged += (s, e) => Refrescar();

            pnl.Controls.Add(lblClase);
            pnl.Controls.Add(cboClase);
            pnl.Controls.Add(chkSoloAbiertos);
            this.Controls.Add(pnl);
        }

        private void ConstruirGrid()
        {
            grid = new GridControl { Dock = DockStyle.Fill };
            vista = new GridView(grid);
            grid.MainView = vista;
            grid.ViewCollection.Add(vista);

            // The grid is read-only; all changes go through the toolbar actions.
            vista.OptionsBehavior.Editable = false;
            vista.OptionsView.ColumnAutoWidth = false;
            vista.OptionsView.ShowAutoFilterRow = true;
            vista.OptionsView.ShowFooter = true;
            vista.OptionsSelection.EnableAppearanceFocusedCell = false;
            // Row multi-selection lets Atender mark several entries with a single note.
            vista.OptionsSelection.MultiSelect = true;
            vista.OptionsSelection.MultiSelectMode = GridMultiSelectMode.RowSelect;

            this.Controls.Add(grid);
            // The fill-docked grid is brought to the front so it takes only the space left below
            // the top-docked bar and filter panel.
            grid.BringToFront();

            // Resalta en gris los atendidos y en ámbar los de años anteriores a 2026.
            vista.RowStyle += (s, e) =>
            {
                // Negative handles are group or special rows with no data cells.
                if (e.RowHandle < 0) return;
                object atendidoV = vista.GetRowCellValue(e.RowHandle, "atendido");
                // Checked first and returning early, so a handled row stays gray even when its
                // year would also make it amber.
                if (atendidoV != null && atendidoV != DBNull.Value && Convert.ToBoolean(atendidoV))
                {
                    e.Appearance.ForeColor = Color.Gray;
                    return;
                }
                object anioV = vista.GetRowCellValue(e.RowHandle, "anio");
                if (anioV != null && anioV != DBNull.Value && Convert.ToInt32(anioV) < 2026)
                    e.Appearance.BackColor = Color.FromArgb(255, 244, 214);
            };
        }
        #endregion

        #region Datos
        private void Refrescar()
        {
            try
            {
                // When the check fails, the grid is cleared and the sweep and marking buttons are
                // disabled.
                if (!_ent.ModuloInstalado())
                {
                    lblResumen.Caption = "El módulo no está instalado en esta base (falta SQL/ConciliacionBancoMayor/03_F2).";
                    grid.DataSource = null;
                    btnBarrer.Enabled = false;
                    btnAtender.Enabled = false;
                    return;
                }

                // A null EditValue means all classes; any other value is passed to Listar as text.
                string clase = cboClase.EditValue == null ? null : cboClase.EditValue.ToString();
                DataTable dt = _ent.Listar(VariablesGlobales.CodEmpresa, chkSoloAbiertos.Checked, clase);
                grid.DataSource = dt;
                // Columns are generated from the new table, so captions, widths and formats are
                // reapplied after each load.
                AjustarColumnas();
                // Classes are taken from the rows loaded without the class filter, so the list
                // follows the other filters and every class stays available.
                CargarClases(clase == null ? dt : _ent.Listar(VariablesGlobales.CodEmpresa, chkSoloAbiertos.Checked, null));

                // Resumen receives only the company code, so the counts and amount in the bar
                // ignore the class and open-only filters applied to the grid.
                ConciliacionPendienteResumen res = _ent.Resumen(VariablesGlobales.CodEmpresa);
                lblResumen.Caption = string.Format(
                    "Pendientes: {0}   |   Importe: {1:N2}   |   Del año abierto: {2}   |   De años cerrados: {3}",
                    res.Abiertos, res.MontoAbierto, res.AbiertosAnioAbierto, res.AbiertosAnioCerrado);
            }
            catch (Exception ex)
            {
                // Any failure in the check, listing or summary ends here; whatever was assigned
                // before the failing step stays on screen.
                XtraMessageBox.Show("No se pudo leer la cola de conciliación.\n\nAviso. " + ex.Message,
                    "Sistema Bradaren", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        // Las clases aparecen solas con los datos que llegan.
        private void CargarClases(DataTable dt)
        {
            // A null table leaves the previous class list in place.
            if (dt == null) return;
            // Distinct values of the clase column; rows with classes A, B, A give A and B.
            DataTable clases = dt.DefaultView.ToTable(true, "clase");
            clases.DefaultView.Sort = "clase";

            // The current selection is saved and set back after the data source is replaced, so
            // the chosen filter survives the rebuild.
            object actual = cboClase.EditValue;
            // Sorting a DefaultView does not reorder its table, so the sorted view is copied into
            // a new table for the editor.
            cboClase.Properties.DataSource = clases.DefaultView.ToTable();
            cboClase.EditValue = actual;
        }

        private void AjustarColumnas()
        {
            // With no generated columns, for example after a null data source, there is nothing to
            // adjust.
            if (vista.Columns.Count == 0) return;

            // Hidden columns remain in the view, so Atender can still read id by field name.
            OcultarSiExiste("id");
            OcultarSiExiste("codempresa");
            OcultarSiExiste("comp_nroorigen");
            OcultarSiExiste("mov_nroorigen");

            // Each rename is skipped if the query did not return that field, so the column set can
            // vary without errors.
            RenombrarSiExiste("clase", "Clase", 170);
            RenombrarSiExiste("origen_tabla", "Tabla", 120);
            RenombrarSiExiste("codcuentabancaria", "Cta. banco", 80);
            RenombrarSiExiste("codcuentacontable", "Cta. contable", 90);
            RenombrarSiExiste("codmovimiento", "Movim.", 70);
            RenombrarSiExiste("mov_origen", "Orig. mov", 70);
            RenombrarSiExiste("numerocomprobante", "Comprob.", 80);
            RenombrarSiExiste("comp_origen", "Orig. comp", 80);
            RenombrarSiExiste("monto", "Importe", 100);
            RenombrarSiExiste("fecha_documento", "Fecha doc.", 90);
            RenombrarSiExiste("anio", "Año", 55);
            RenombrarSiExiste("detalle", "Detalle", 380);
            RenombrarSiExiste("fecha_deteccion", "Detectado", 120);
            RenombrarSiExiste("usuario_deteccion", "Por", 90);
            RenombrarSiExiste("atendido", "Atend.", 55);
            RenombrarSiExiste("fecha_atencion", "Fecha atención", 120);
            RenombrarSiExiste("usuario_atencion", "Atendido por", 100);
            RenombrarSiExiste("nota_atencion", "Nota", 220);

            GridColumn colMonto = vista.Columns.ColumnByFieldName("monto");
            if (colMonto != null)
            {
                colMonto.DisplayFormat.FormatType = FormatType.Numeric;
                colMonto.DisplayFormat.FormatString = "N2";
                // The footer shows the sum of Importe over the rows that pass the grid's filters,
                // including the auto-filter row.
                colMonto.SummaryItem.SummaryType = SummaryItemType.Sum;
                colMonto.SummaryItem.DisplayFormat = "{0:N2}";
            }
        }

        private void OcultarSiExiste(string campo)
        {
            GridColumn col = vista.Columns.ColumnByFieldName(campo);
            if (col != null) col.Visible = false;
        }

        private void RenombrarSiExiste(string campo, string titulo, int ancho)
        {
            GridColumn col = vista.Columns.ColumnByFieldName(campo);
            if (col == null) return;
            col.Caption = titulo;
            col.Width = ancho;
        }
        #endregion

        #region Acciones
        private void Barrer()
        {
            try
            {
                // The sweep range is the whole calendar year of the machine's current date, from
                // January 1 to December 31.
                DateTime desde = new DateTime(DateTime.Today.Year, 1, 1);
                DateTime hasta = new DateTime(DateTime.Today.Year, 12, 31);

                // Primero mira cuántos casos hay, para no encolar a ciegas.
                DataTable hallados = _ent.Detectar(VariablesGlobales.CodEmpresa, desde, hasta, false);
                // A null result counts as zero cases.
                int cuantos = hallados == null ? 0 : hallados.Rows.Count;

                if (cuantos == 0)
                {
                    XtraMessageBox.Show("El barrido no encontró descuadres en " + desde.Year.ToString() + ".",
                        "Sistema Bradaren", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                DialogResult resp = XtraMessageBox.Show(
                    "El barrido encontró " + cuantos.ToString() + " caso(s) en " + desde.Year.ToString() + ".\n\n"
                    + "¿Desea encolarlos para que queden registrados como pendientes?\n"
                    + "Los que ya estén en la cola sin atender no se duplican.",
                    "Sistema Bradaren", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                // Any answer other than Yes leaves the queue untouched.
                if (resp != DialogResult.Yes) return;

                // The final argument true is the run that enqueues; it happens only after the user
                // confirms, and the grid is then reloaded.
                _ent.Detectar(VariablesGlobales.CodEmpresa, desde, hasta, true);
                Refrescar();
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show("No se pudo ejecutar el barrido.\n\nAviso. " + ex.Message,
                    "Sistema Bradaren", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void Atender()
        {
            try
            {
                int[] filas = vista.GetSelectedRows();
                if (filas == null || filas.Length == 0)
                {
                    XtraMessageBox.Show("Seleccione al menos una fila.", "Sistema Bradaren",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // The note starts empty, so a null from the input box falls into the required-note
                // check.
                string nota = "";
                // The note is asked for once and applied to every selected row.
                string ingresada = XtraInputBox.Show("¿Qué se hizo con este pendiente?", "Marcar atendido", "");
                if (ingresada != null) nota = ingresada;

                if (string.IsNullOrWhiteSpace(nota))
                {
                    XtraMessageBox.Show("La nota es obligatoria: deja constancia de cómo se resolvió.",
                        "Sistema Bradaren", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                int marcados = 0;
                foreach (int fila in filas)
                {
                    // Negative handles are group rows in the selection and carry no id.
                    if (fila < 0) continue;
                    object idV = vista.GetRowCellValue(fila, "id");
                    if (idV == null || idV == DBNull.Value) continue;
                    // The count reported is the sum of the values Atender returns, not the number
                    // of rows selected.
                    marcados += _ent.Atender(Convert.ToInt64(idV), VariablesGlobales.Usuario, nota);
                }

                XtraMessageBox.Show(marcados.ToString() + " pendiente(s) marcado(s) como atendido(s).",
                    "Sistema Bradaren", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // Reload so the grid, class list and summary reflect the marks.
                Refrescar();
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show("No se pudo marcar el pendiente.\n\nAviso. " + ex.Message,
                    "Sistema Bradaren", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion
    }
}
