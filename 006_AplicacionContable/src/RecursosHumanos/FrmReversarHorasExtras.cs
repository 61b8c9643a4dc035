/*
 * Previews and then reverses the overtime records of one company for a month and year, optionally
 * narrowed by a date range and an employee code. Refrescar calls
 * RhReversaHorasExtras.ObtenerPreview, shows the first returned table as a summary line in the
 * bottom label and binds the second table to the grid as the detail. The user ticks reversible
 * rows, and Reversar sends their idJornada values with a mandatory reason to
 * RhReversaHorasExtras.Reversar and then reloads the preview. _puedeReversar holds the
 * period-level verdict of the last preview and is cleared whenever a query filter changes, so
 * reversing needs a fresh preview.
 */
using Entidades;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace AplicacionContable.RecursosHumanos
{
    public class FrmReversarHorasExtras : XtraForm
    {
        /// <summary>
        /// Detail table (second table) of the last preview, bound to the grid; its DefaultView
        /// carries the estado filter. It is set to null when the preview returns fewer than two
        /// tables.
        /// </summary>
        private DataTable _detalle;
        /// <summary>
        /// Period-level permission from the summary row of the last preview; reset to false by
        /// every refresh and by every query filter change.
        /// </summary>
        private bool _puedeReversar;
        /// <summary>
        /// Set once the grid columns have been captioned, so later previews keep the first
        /// configuration instead of adding another checkbox repository item.
        /// </summary>
        private bool _columnasListas;

        private readonly SpinEdit spMes = new SpinEdit();
        private readonly SpinEdit spAnio = new SpinEdit();
        private readonly TextEdit txtEmpleado = new TextEdit();
        private readonly CheckEdit chkRango = new CheckEdit();
        private readonly DateEdit deDesde = new DateEdit();
        private readonly DateEdit deHasta = new DateEdit();
        private readonly ComboBoxEdit cboEstado = new ComboBoxEdit();
        private readonly MemoEdit txtMotivo = new MemoEdit();
        private readonly LabelControl lblResumen = new LabelControl();

        private readonly GridControl grid = new GridControl();
        private readonly GridView gv = new GridView();

        private readonly SimpleButton btnRefrescar = new SimpleButton();
        private readonly SimpleButton btnPreview = new SimpleButton();
        private readonly SimpleButton btnSelTodo = new SimpleButton();
        private readonly SimpleButton btnSelNada = new SimpleButton();
        private readonly SimpleButton btnReversar = new SimpleButton();

        public FrmReversarHorasExtras()
        {
            Text = "Reversar horas extras";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(1240, 720);
            ConstruirControles();

            // The first preview runs on Load with the default month and year, which are today's.
            Load += delegate { Refrescar(); };
        }

        private void ConstruirControles()
        {
            var top = new PanelControl { Dock = DockStyle.Top, Height = 96 };
            Controls.Add(top);

            var lblMes = new LabelControl { Text = "Mes", Location = new Point(10, 12) };
            spMes.Location = new Point(45, 8); spMes.Size = new Size(55, 22);
            spMes.Properties.MinValue = 1; spMes.Properties.MaxValue = 12;
            spMes.Value = DateTime.Today.Month;

            var lblAño = new LabelControl { Text = "Año", Location = new Point(112, 12) };
            spAnio.Location = new Point(140, 8); spAnio.Size = new Size(70, 22);
            // The year spinner only accepts 2020 through 2100, so periods before 2020 cannot be
            // queried.
            spAnio.Properties.MinValue = 2020; spAnio.Properties.MaxValue = 2100;
            spAnio.Value = DateTime.Today.Year;

            var lblEmp = new LabelControl { Text = "Empleado", Location = new Point(225, 12) };
            txtEmpleado.Location = new Point(285, 8); txtEmpleado.Size = new Size(60, 22);
            // The employee text goes to the service as typed, including an empty string when
            // nothing is entered.
            txtEmpleado.Properties.MaxLength = 5;

            chkRango.Text = "Usar rango de fechas";
            chkRango.Location = new Point(360, 8); chkRango.Size = new Size(140, 22);

            deDesde.Location = new Point(505, 8); deDesde.Size = new Size(105, 22);
            // Both date editors start empty, so FechaDesde and FechaHasta return null until a date
            // is picked.
            deDesde.Properties.NullDate = null; deDesde.EditValue = null;
            deHasta.Location = new Point(615, 8); deHasta.Size = new Size(105, 22);
            deHasta.Properties.NullDate = null; deHasta.EditValue = null;
            deDesde.Enabled = false; deHasta.Enabled = false;
            // Unticking the range only disables the editors and keeps their values; FechaDesde and
            // FechaHasta ignore those values while the box is unticked.
            chkRango.CheckedChanged += delegate { deDesde.Enabled = chkRango.Checked; deHasta.Enabled = chkRango.Checked; };

            var lblEst = new LabelControl { Text = "Estado", Location = new Point(735, 12) };
            cboEstado.Location = new Point(780, 8); cboEstado.Size = new Size(160, 22);
            cboEstado.Properties.TextEditStyle = TextEditStyles.HideTextEditor;
            cboEstado.Properties.Items.AddRange(new object[] { "TODOS", "PROMOVIDO", "NO_PROMOVIDO", "SIN_NOMINA" });
            cboEstado.SelectedIndex = 0;
            // The estado combo only filters the rows already loaded and does not touch the query,
            // so it does not invalidate the preview.
            cboEstado.SelectedIndexChanged += delegate { AplicarFiltroEstado(); };

            var lblMot = new LabelControl { Text = "Motivo obligatorio", Location = new Point(10, 44) };
            txtMotivo.Location = new Point(120, 40); txtMotivo.Size = new Size(600, 46);

            btnRefrescar.Text = "Refrescar"; btnRefrescar.Location = new Point(955, 7); btnRefrescar.Size = new Size(110, 24);
            btnPreview.Text = "Preview de reversa"; btnPreview.Location = new Point(955, 35); btnPreview.Size = new Size(130, 24);
            btnSelTodo.Text = "Seleccionar todo"; btnSelTodo.Location = new Point(1090, 7); btnSelTodo.Size = new Size(120, 24);
            btnSelNada.Text = "Quitar selección"; btnSelNada.Location = new Point(1090, 35); btnSelNada.Size = new Size(120, 24);
            btnReversar.Text = "Reversar circuito"; btnReversar.Location = new Point(1090, 63); btnReversar.Size = new Size(120, 26);
            // Stays disabled until a preview reports the period as reversible and at least one row
            // can be reversed.
            btnReversar.Enabled = false;
            btnReversar.Appearance.BackColor = Color.MistyRose;
            btnReversar.Appearance.Options.UseBackColor = true;

            btnRefrescar.Click += delegate { Refrescar(); };
            // The preview button runs exactly the same reload as Refrescar.
            btnPreview.Click += delegate { Refrescar(); };
            btnSelTodo.Click += delegate { MarcarTodo(true); };
            btnSelNada.Click += delegate { MarcarTodo(false); };
            btnReversar.Click += delegate { Reversar(); };
            // Every input that feeds ObtenerPreview and Reversar invalidates the preview, so
            // Reversar always sends the filters the user last previewed.
            spMes.EditValueChanged += delegate { InvalidarPreview(); };
            spAnio.EditValueChanged += delegate { InvalidarPreview(); };
            txtEmpleado.EditValueChanged += delegate { InvalidarPreview(); };
            chkRango.CheckedChanged += delegate { InvalidarPreview(); };
            deDesde.EditValueChanged += delegate { InvalidarPreview(); };
            deHasta.EditValueChanged += delegate { InvalidarPreview(); };

            lblResumen.Location = new Point(120, 88);
            lblResumen.AutoSizeMode = LabelAutoSizeMode.Horizontal;
            lblResumen.Size = new Size(800, 6);
            lblResumen.Appearance.TextOptions.WordWrap = WordWrap.NoWrap;

            top.Controls.AddRange(new Control[] {
                lblMes, spMes, lblAño, spAnio, lblEmp, txtEmpleado, chkRango, deDesde, deHasta,
                lblEst, cboEstado, lblMot, txtMotivo, btnRefrescar, btnPreview, btnSelTodo, btnSelNada, btnReversar });

            var bottom = new PanelControl { Dock = DockStyle.Bottom, Height = 26 };
            lblResumen.Dock = DockStyle.Fill;
            bottom.Controls.Add(lblResumen);
            Controls.Add(bottom);

            grid.Dock = DockStyle.Fill;
            grid.MainView = gv;
            grid.ViewCollection.Add(gv);
            Controls.Add(grid);
            // The fill-docked grid is brought to the front of the z-order so it is docked last and
            // takes the space left between the top and bottom panels.
            grid.BringToFront();
            gv.OptionsView.ColumnAutoWidth = false;
            gv.OptionsBehavior.Editable = true;
            gv.OptionsSelection.EnableAppearanceFocusedCell = false;
            // Rows are coloured by their own PuedeReversar value in Gv_RowStyle.
            gv.RowStyle += Gv_RowStyle;
        }

        private DateTime? FechaDesde()
        {
            // Returns only the date part, and only when the range is ticked and a date is set; a
            // ticked range with an empty Desde sends null for that bound.
            return chkRango.Checked && deDesde.EditValue != null ? (DateTime?)deDesde.DateTime.Date : null;
        }

        private DateTime? FechaHasta()
        {
            return chkRango.Checked && deHasta.EditValue != null ? (DateTime?)deHasta.DateTime.Date : null;
        }

        private void InvalidarPreview()
        {
            // A filter change makes the last preview stale until it is refreshed.
            _puedeReversar = false;
            btnReversar.Enabled = false;
        }

        private void Refrescar()
        {
            // Disabled before the call, so a failed or empty preview leaves reversal blocked.
            btnReversar.Enabled = false;
            _puedeReversar = false;
            try
            {
                var ds = new RhReversaHorasExtras().ObtenerPreview(
                    VariablesGlobales.CodEmpresa, Convert.ToInt32(spMes.Value), Convert.ToInt32(spAnio.Value),
                    FechaDesde(), FechaHasta(), txtEmpleado.Text);

                // The preview must return both a summary table and a detail table; otherwise the
                // grid is cleared and _puedeReversar stays false.
                if (ds == null || ds.Tables.Count < 2)
                {
                    lblResumen.Text = "El preview no devolvió resultados.";
                    grid.DataSource = null; _detalle = null;
                    return;
                }

                // With an empty summary table the label keeps its previous text and _puedeReversar
                // stays false.
                var r = ds.Tables[0].Rows.Count > 0 ? ds.Tables[0].Rows[0] : null;
                _detalle = ds.Tables[1];
                grid.DataSource = _detalle;
                // Columns are configured after binding because the view generates them from the
                // bound table; if none exist yet, ConfigurarColumnas returns without setting its
                // flag and tries again on the next preview.
                ConfigurarColumnas();
                AplicarFiltroEstado();
                gv.BestFitColumns();

                if (r != null)
                {
                    // The summary flag is compared as an integer equal to 1, while the detail rows
                    // read PuedeReversar through Convert.ToBoolean.
                    _puedeReversar = Convert.ToInt32(r["PuedeReversar"]) == 1;
                    lblResumen.Text =
                        string.Format("Jornadas: {0}  |  Marcaciones: {1}  |  Cálculos: {2}  |  Nómina: {3}  |  RhHoras: {4}  |  Rol mensual: {5}  |  {6}",
                            r["CantJornadas"], r["CantMarcaciones"], r["CantCalculos"], r["CantJornadaNomina"],
                            r["CantRhHoras"], r["RolMensualCod"], Convert.ToString(r["Mensaje"]));
                }

                // Requires both the period verdict and at least one reversible detail row, counted
                // over all rows, not just the rows visible under the estado filter.
                btnReversar.Enabled = _puedeReversar && HayFilasReversables();
            }
            catch (Exception ex)
            {
                // On failure the grid keeps the previous data, but reversal stays blocked because
                // _puedeReversar was already cleared.
                XtraMessageBox.Show("No se pudo obtener el preview:\n" + ex.Message, "Reversar horas extras",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void ConfigurarColumnas()
        {
            if (_columnasListas || gv.Columns.Count == 0)
            {
                return;
            }

            var chk = new RepositoryItemCheckEdit();
            grid.RepositoryItems.Add(chk);

            foreach (GridColumn c in gv.Columns)
            {
                // Every column is made read-only first, so the Seleccionar checkbox ends up as the
                // only editable column.
                c.OptionsColumn.AllowEdit = false;
            }

            // idJornada is hidden but still read from the table by Seleccionadas.
            Ocultar("idJornada");
            Renombrar("Empleado_cod", "Cód.");
            Renombrar("Empleado", "Empleado");
            Renombrar("FechaLaboral", "Fecha laboral");
            Renombrar("Turno", "Turno");
            Renombrar("EstadoJornada", "Est. jornada");
            Renombrar("EstadoCalculo", "Est. cálculo");
            Renombrar("EstadoAprobacion", "Est. aprobación");
            Renombrar("EstadoPromocion", "Est. promoción");
            Renombrar("RegistroRhHorasE", "Reg. RhHoras E");
            Renombrar("HorasE", "Horas E");
            Renombrar("RegistroRhHorasS", "Reg. RhHoras S");
            Renombrar("HorasS", "Horas S");
            Renombrar("RolMensual", "Rol mensual");
            Renombrar("EstadoRolMensual", "Est. rol mensual");
            Renombrar("RolQuincena", "Rol quincena");
            Renombrar("NumeroQuincena", "N° quincena");
            Renombrar("EstadoRolQuincena", "Est. rol quincena");
            Renombrar("Pagado", "Pagado");
            Renombrar("Contabilizado", "Contabilizado");
            Renombrar("PuedeReversar", "Puede reversar");
            Renombrar("AccionRequerida", "Acción requerida");
            Renombrar("MensajeBloqueo", "Mensaje de bloqueo");

            // Only when the detail includes a Seleccionar column does the grid get a checkbox
            // column, shown first and 40 pixels wide.
            GridColumn sel = gv.Columns.ColumnByFieldName("Seleccionar");
            if (sel != null)
            {
                sel.Caption = "Sel.";
                sel.ColumnEdit = chk;
                sel.OptionsColumn.AllowEdit = true;
                sel.VisibleIndex = 0;
                sel.Width = 40;
            }

            _columnasListas = true;
        }

        private void Ocultar(string field)
        {
            // A field missing from the detail table returns null and is skipped, so a different
            // column set does not throw here.
            GridColumn c = gv.Columns.ColumnByFieldName(field);
            if (c != null)
            {
                c.Visible = false;
            }
        }

        private void Renombrar(string field, string caption)
        {
            GridColumn c = gv.Columns.ColumnByFieldName(field);
            if (c != null)
            {
                c.Caption = caption;
            }
        }

        private void AplicarFiltroEstado()
        {
            if (_detalle == null)
            {
                return;
            }

            string v = cboEstado.Text;
            _detalle.DefaultView.RowFilter = v == "TODOS" || string.IsNullOrEmpty(v)
                ? ""
                : "EstadoPromocion = '" + v.Replace("'", "''") + "'";
        }

        private void MarcarTodo(bool valor)
        {
            // Commits any checkbox still being edited before values are written over it.
            gv.CloseEditor();
            gv.PostEditor();
            if (_detalle == null)
            {
                return;
            }
            // Walks only the rows the view currently shows, so select-all affects just the rows
            // left by the estado filter; rows already ticked but hidden keep their value.
            for (int i = 0; i < gv.RowCount; i++)
            {
                object p = gv.GetRowCellValue(i, "PuedeReversar");
                bool puede = p != null && p != DBNull.Value && Convert.ToBoolean(p);
                // A row that cannot be reversed is always set to false, even when selecting all.
                gv.SetRowCellValue(i, "Seleccionar", valor && puede);
            }
            gv.RefreshData();
        }

        private bool HayFilasReversables()
        {
            if (_detalle == null)
            {
                return false;
            }
            foreach (DataRow row in _detalle.Rows)
            {
                // A null PuedeReversar counts as not reversible; the first reversible row ends the
                // scan.
                if (row["PuedeReversar"] != DBNull.Value && Convert.ToBoolean(row["PuedeReversar"]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Collects the ids of ticked, reversible rows and counts distinct days, distinct employees
        /// and RhHoras entry and exit registros. For example, two such rows for one employee on
        /// days 3 and 4, one with both registros and one with only the entry, give two ids, two
        /// days, one employee and three registros.
        /// </summary>
        private List<long> Seleccionadas(out int diasDistintos, out int empleadosDistintos, out int regRhHoras)
        {
            List<long> ids = new List<long>();
            HashSet<DateTime> dias = new HashSet<DateTime>();
            HashSet<string> emp = new HashSet<string>();
            regRhHoras = 0;

            gv.CloseEditor();
            // Commits a pending checkbox edit so a tick the user just made is included.
            gv.PostEditor();

            if (_detalle != null)
            {
                // Reads the underlying rows rather than the view, so rows ticked and then hidden
                // by the estado filter are still sent.
                foreach (DataRow row in _detalle.Rows)
                {
                    bool sel = row["Seleccionar"] != DBNull.Value && Convert.ToBoolean(row["Seleccionar"]);
                    // PuedeReversar is checked again, so a ticked row that cannot be reversed is
                    // never sent.
                    bool puede = row["PuedeReversar"] != DBNull.Value && Convert.ToBoolean(row["PuedeReversar"]);
                    if (sel && puede)
                    {
                        ids.Add(Convert.ToInt64(row["idJornada"]));
                        if (row["FechaLaboral"] != DBNull.Value)
                        {
                            dias.Add(Convert.ToDateTime(row["FechaLaboral"]).Date);
                        }
                        emp.Add(Convert.ToString(row["Empleado_cod"]));
                        if (row["RegistroRhHorasE"] != DBNull.Value)
                        {
                            regRhHoras++;
                        }
                        if (row["RegistroRhHorasS"] != DBNull.Value)
                        {
                            regRhHoras++;
                        }
                    }
                }
            }

            diasDistintos = dias.Count;
            empleadosDistintos = emp.Count;
            return ids;
        }

        private void Reversar()
        {
            // A reason made only of spaces is rejected after trimming.
            string motivo = (txtMotivo.Text ?? "").Trim();
            if (motivo.Length == 0)
            {
                XtraMessageBox.Show("El motivo es obligatorio para reversar.", "Reversar horas extras", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The period-level check comes from the last preview. Changing a filter clears it
            // until the preview is refreshed.
            if (!_puedeReversar)
            {
                XtraMessageBox.Show("Existen bloqueos en el período. Resuélvalos y ejecute Preview de nuevo.", "Reversar horas extras", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            int dias, emps, reg;
            List<long> ids = Seleccionadas(out dias, out emps, out reg);
            if (ids.Count == 0)
            {
                XtraMessageBox.Show("Seleccione al menos una jornada reversable.", "Reversar horas extras", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The same local registro count is shown both as original RhHoras registros and as
            // compensatory registros to be created.
            string msg =
                "Se reversará el circuito de horas extras con estos alcances:\r\n\r\n" +
                "  • Empleados afectados: " + emps + "\r\n" +
                "  • Días afectados: " + dias + "\r\n" +
                "  • Jornadas afectadas: " + ids.Count + "\r\n" +
                "  • Registros RhHoras originales: " + reg + "\r\n" +
                "  • Registros compensatorios que se crearán: " + reg + "\r\n\r\n" +
                "IMPORTANTE: deberá recalcularse el rol correspondiente después de reversar.\r\n\r\n" +
                "¿Confirma la reversa?";

            // Nothing is sent unless the user answers Yes.
            if (XtraMessageBox.Show(msg, "Confirmar reversa", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
            {
                return;
            }

            try
            {
                // Sends the same filters as the last preview plus the selected ids, the reason,
                // the current user and the machine name.
                var ds = new RhReversaHorasExtras().Reversar(
                    VariablesGlobales.CodEmpresa, Convert.ToInt32(spMes.Value), Convert.ToInt32(spAnio.Value),
                    FechaDesde(), FechaHasta(), txtEmpleado.Text, ids, motivo, VariablesGlobales.Usuario, Environment.MachineName);

                // An empty answer still reloads the preview so the grid reflects whatever the
                // service changed.
                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                {
                    XtraMessageBox.Show("La reversa no devolvió respuesta.", "Reversar horas extras");
                    Refrescar();
                    return;
                }

                DataRow row = ds.Tables[0].Rows[0];
                string estado = Convert.ToString(row["estado"]);
                string mensaje = Convert.ToString(row["mensaje"]);

                // Only the status text OK counts as success; any other value is shown with the
                // service message as a failure.
                if (estado == "OK")
                {
                    XtraMessageBox.Show(mensaje + "\r\nReversa N° " + Convert.ToString(row["idReversa"]) +
                                        "\r\nCompensaciones creadas: " + Convert.ToString(row["cantidadRhHorasCompensacion"]) +
                                        "\r\n\r\nRecuerde recalcular el rol del período.",
                        "Reversa completada", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // The reason is cleared only after a successful reversal, so a failed attempt
                    // can be retried with the same text.
                    txtMotivo.Text = "";
                }
                else
                {
                    XtraMessageBox.Show("No se pudo reversar:\r\n" + mensaje, "Reversar horas extras", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }

                // Reloading recomputes _puedeReversar and the row states after any answer, so the
                // button reflects the new state.
                Refrescar();
            }
            catch (Exception ex)
            {
                // After an exception the grid is not reloaded, and the previous preview and
                // selection stay on screen.
                XtraMessageBox.Show("Error al reversar:\r\n" + ex.Message, "Reversar horas extras", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void Gv_RowStyle(object sender, RowStyleEventArgs e)
        {
            // Negative handles are not data rows, so they keep the default style.
            if (e.RowHandle < 0)
            {
                return;
            }
            object p = gv.GetRowCellValue(e.RowHandle, "PuedeReversar");
            bool puede = p != null && p != DBNull.Value && Convert.ToBoolean(p);
            // Reversible rows are shown in Honeydew and blocked rows in MistyRose, the same colour
            // as the reverse button.
            e.Appearance.BackColor = puede ? Color.Honeydew : Color.MistyRose;
            e.Appearance.Options.UseBackColor = true;
        }
    }
}
