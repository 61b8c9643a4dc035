/*
 * Lets the user review a month's overtime workdays, choose for each whether its available overtime
 * is booked as type E or S, approve those choices and then register the approved days in RhHoras.
 * The days grid is filled by horasDiarias.ConsultarConFinSemana for the company, month, year and
 * state filter. Each action then calls either horasDiarias or the jornadas object with the same
 * month and year, then reloads the grid through Consultar. Rows can be edited, saved or approved
 * only while their raw state is BORRADOR, which the grid shows as POR_APROBAR. Calls that write
 * data also pass the current user and machine name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace AplicacionContable.RecursosHumanos
{
    public partial class FrmAprobarHorasExtrasJornada : XtraForm
    {
        /// <summary>
        /// Backend object shared by every button for preparing, saving, approving and promoting
        /// workdays. One instance lives as long as the form.
        /// </summary>
        private readonly Entidades.RhJornadaNomina jornadas = new Entidades.RhJornadaNomina();
        /// <summary>
        /// Backend object used to calculate daily overtime with the weekend rules and to list the
        /// rows shown in the grid.
        /// </summary>
        private readonly Entidades.RhHorasExtrasDiarias horasDiarias = new Entidades.RhHorasExtrasDiarias();

        public FrmAprobarHorasExtrasJornada()
        {
            InitializeComponent();
            // The empty first item is passed unchanged to ConsultarConFinSemana, so that call
            // decides what an empty state filter returns.
            cboEstado.Properties.Items.AddRange(new object[] { "", "POR_PREPARAR", "POR_APROBAR", "APROBADO", "PROMOVIDO", "SIN_EXTRAS", "TURNO_PENDIENTE", "MARCACION_INCOMPLETA", "MAESTRO_FALTANTE", "ORDINARIA_FALTANTE", "ERROR" });
            // POR_APROBAR is only a display label; Consultar turns it into BORRADOR before
            // querying.
            cboEstado.EditValue = "POR_APROBAR";
            // These replace the designer defaults with today's month and year. The spin limits
            // keep the month within 1 to 12 and the year within 2020 to 2100.
            spnMes.EditValue = DateTime.Today.Month;
            spnAnio.EditValue = DateTime.Today.Year;
            // This handler makes stored BORRADOR values display as POR_APROBAR, matching the
            // filter label.
            gvJornadas.CustomColumnDisplayText += gvJornadas_CustomColumnDisplayText;
        }

        /// <summary>
        /// Mes and Anio read the spin editors on every use, so each backend call gets whatever
        /// period is on screen at that moment.
        /// </summary>
        private int Mes { get { return Convert.ToInt32(spnMes.EditValue); } }
        private int Anio { get { return Convert.ToInt32(spnAnio.EditValue); } }
        /// <summary>
        /// Usuario and Pc are passed to each write call.
        /// </summary>
        private string Usuario { get { return VariablesGlobales.Usuario; } }
        private string Pc { get { return Environment.MachineName; } }

        private void FrmAprobarHorasExtrasJornada_Load(object sender, EventArgs e)
        {
            // Loading runs a query right away, so the form opens on the current month's
            // POR_APROBAR rows.
            Consultar();
        }

        private void btnConsultar_Click(object sender, EventArgs e)
        {
            Consultar();
        }

        private void DetectarResolverYConsultar()
        {
            try
            {
                var deteccion = new Entidades.RhJornadaDetectada();
                DataTable resultado = deteccion.DetectarPeriodo(VariablesGlobales.CodEmpresa, Mes, Anio, false, Usuario, Pc);

                if (resultado != null && resultado.Rows.Count > 0
                    && resultado.Columns.Contains("estado")
                    && Convert.ToString(resultado.Rows[0]["estado"]) == "ERROR")
                {
                    throw new InvalidOperationException(Convert.ToString(resultado.Rows[0]["mensaje"]));
                }

                if (TieneJornadasPendientes(new Entidades.RhJornadaDetectada().ObtenerPeriodo(VariablesGlobales.CodEmpresa, Mes, Anio, "")))
                {
                    using (var frm = new FrmResolverJornadasIndeterminadas(Mes, Anio))
                    {
                        frm.ShowDialog(this);
                    }
                }

                Consultar();
            }
            catch (Exception ex)
            {
                MostrarError("Detectar jornadas", ex);
            }
        }

        private static bool TieneJornadasPendientes(DataTable jornadasPeriodo)
        {
            if (jornadasPeriodo == null)
            {
                return false;
            }

            foreach (DataRow fila in jornadasPeriodo.Rows)
            {
                string estado = Convert.ToString(fila["estado"]);
                if (estado != "RESUELTA_AUTOMATICA" && estado != "RESUELTA_MANUAL")
                {
                    return true;
                }
            }

            return false;
        }

        private void Consultar()
        {
            try
            {
                string estado = Convert.ToString(cboEstado.EditValue);
                // Example: choosing POR_APROBAR sends BORRADOR to the backend, while APROBADO or
                // any other choice is sent as it is.
                if (estado == "POR_APROBAR")
                {
                    estado = "BORRADOR";
                }

                // The legends are refreshed inside the same try block. A rule row with a null flag
                // makes Convert.ToInt32 throw, and that stops the grid reload too.
                CargarLeyendasReglas();
                gridJornadas.DataSource = horasDiarias.ConsultarConFinSemana(VariablesGlobales.CodEmpresa, Mes, Anio, estado);
                // Columns are set up again after every rebind, so captions, the E/S editor and the
                // hidden fields apply to whatever columns the grid has now.
                ConfigurarColumnas();
                gvJornadas.BestFitColumns();
            }
            catch (Exception ex)
            {
                MostrarError("Consultar jornadas", ex);
            }
        }

        /// <summary>
        /// Every column is locked first and then only tipoHora is reopened. The helpers ignore
        /// field names that are missing from the result set.
        /// </summary>
        private void ConfigurarColumnas()
        {
            foreach (GridColumn col in gvJornadas.Columns)
            {
                col.OptionsColumn.AllowEdit = false;
            }

            HabilitarTipo("tipoHora", "Tipo E/S");
            CambiarTitulo("codempleado", "Código");
            CambiarTitulo("empleado", "Empleado");
            CambiarTitulo("fechaLaboral", "Fecha");
            CambiarTitulo("codArea", "Área");
            CambiarTitulo("codTurno", "Turno");
            CambiarTitulo("marcaciones", "Marcaciones del día");
            CambiarTitulo("minutosBrutos", "Min. brutos");
            CambiarTitulo("descansoMaestro", "Descanso maestro");
            CambiarTitulo("descansoMarcado", "Descanso marcado");
            CambiarTitulo("descansoAplicado", "Descanso aplicado");
            CambiarTitulo("origenDescanso", "Origen descanso");
            CambiarTitulo("minutosNetos", "Min. trabajados");
            CambiarTitulo("minutosOrdinarios", "Min. ordinarios");
            CambiarTitulo("minutosExtras", "Min. extras");
            CambiarTitulo("reglaFinSemana", "Regla aplicada");
            CambiarTitulo("estado", "Estado");
            // Hidden columns stay in the data source, and the code still reads id,
            // horasSobretiempoDisponibles, tipoSugerido and estado from them by field name.
            Ocultar("id", "idJornada", "idJornadaCalculo", "entrada", "salida", "origenTurno", "estadoJornada",
                "horasTrabajadas", "horasAtraso", "horasSobretiempoDisponibles", "tipoSugerido", "factorE", "factorS",
                "estadoCalculo", "usuarioSelecciona", "fechaSelecciona", "usuarioAprueba", "fechaAprueba",
                "usuarioPromueve", "fechaPromueve", "registroRhHorasE", "registroRhHorasS");
        }

        /// <summary>
        /// Attaches the E/S combo, whose text editor is disabled, so a user can only pick E or S
        /// from the list.
        /// </summary>
        private void HabilitarTipo(string campo, string titulo)
        {
            GridColumn col = gvJornadas.Columns.ColumnByFieldName(campo);
            if (col == null) return;
            col.Caption = titulo;
            col.OptionsColumn.AllowEdit = true;
            col.ColumnEdit = repTipoHora;
        }

        private void CambiarTitulo(string campo, string titulo)
        {
            GridColumn col = gvJornadas.Columns.ColumnByFieldName(campo);
            if (col != null) col.Caption = titulo;
        }

        private void Ocultar(params string[] campos)
        {
            foreach (string campo in campos)
            {
                GridColumn col = gvJornadas.Columns.ColumnByFieldName(campo);
                if (col != null) col.Visible = false;
            }
        }

        private int[] FilasSeleccionadas()
        {
            // Returns the handles of the rows whose checkbox is ticked. EsBorrador rejects
            // negative handles before anything uses one.
            return gvJornadas.GetSelectedRows();
        }

        /// <summary>
        /// Copies tipoSugerido into tipoHora for ticked BORRADOR rows only. The change stays in the
        /// grid until it is saved.
        /// </summary>
        private void btnSugerencia_Click(object sender, EventArgs e)
        {
            foreach (int fila in FilasSeleccionadas())
            {
                if (EsBorrador(fila))
                    gvJornadas.SetRowCellValue(fila, "tipoHora", gvJornadas.GetRowCellValue(fila, "tipoSugerido"));
            }
        }

        private void btnTodoE_Click(object sender, EventArgs e)
        {
            DistribuirTodo("E");
        }

        private void btnTodoS_Click(object sender, EventArgs e)
        {
            DistribuirTodo("S");
        }

        /// <summary>
        /// Sets the same type on every ticked BORRADOR row. As with the suggestion, nothing is
        /// saved here.
        /// </summary>
        private void DistribuirTodo(string tipo)
        {
            foreach (int fila in FilasSeleccionadas())
            {
                if (EsBorrador(fila))
                    gvJornadas.SetRowCellValue(fila, "tipoHora", tipo);
            }
        }

        private void btnPreparar_Click(object sender, EventArgs e)
        {
            try
            {
                // This calculation runs before Preparar. If it throws, Preparar is never called
                // and the preview grid keeps its old content.
                horasDiarias.CalcularConFinSemana(VariablesGlobales.CodEmpresa, Mes, Anio, "", Usuario, Pc);
                gridPreview.DataSource = jornadas.Preparar(VariablesGlobales.CodEmpresa, Mes, Anio, false, Usuario, Pc);
                gvPreview.BestFitColumns();
                // The filter moves to POR_APROBAR so the reload shows the rows that were just
                // prepared and can now be approved.
                cboEstado.EditValue = "POR_APROBAR";
                Consultar();
            }
            catch (Exception ex)
            {
                MostrarError("Calcular horas extras", ex);
            }
        }

        /// <summary>
        /// Only rules with activo = 1 and permiteExtras = 1 count, so the Saturday and Sunday lists
        /// are subsets of the overtime list. Example: area A has overtime and Saturday, area B has
        /// overtime only and area C is inactive. That gives "A, B", then "A", then "ninguna", in
        /// green.
        /// </summary>
        private void CargarLeyendasReglas()
        {
            lblElegibilidad.Text = "Solo aparecen empleados activos con área asignada y cuya regla de área tiene activado \"Permite horas extras\".";
            DataTable dtReglas = new Entidades.RhReglaArea().ObtenerTodos(VariablesGlobales.CodEmpresa);
            List<string> areasConExtras = new List<string>();
            List<string> areasConSabado = new List<string>();
            List<string> areasConDomingo = new List<string>();

            if (dtReglas != null)
            {
                foreach (DataRow regla in dtReglas.Rows)
                {
                    if (Convert.ToInt32(regla["activo"]) != 1 || Convert.ToInt32(regla["permiteExtras"]) != 1)
                    {
                        continue;
                    }

                    string area = Convert.ToString(regla["codArea"]);
                    areasConExtras.Add(area);

                    if (Convert.ToInt32(regla["sabadoComoHoraExtra"]) == 1)
                    {
                        areasConSabado.Add(area);
                    }
                    if (Convert.ToInt32(regla["domingoComoHoraExtra"]) == 1)
                    {
                        areasConDomingo.Add(area);
                    }
                }
            }

            lblFinSemana.Text = "Áreas con horas extras: " + ListaAreas(areasConExtras) +
                "  |  Sábado como hora extra: " + ListaAreas(areasConSabado) +
                "  |  Domingo como hora extra: " + ListaAreas(areasConDomingo) +
                ". Los fines de semana desactivados no generan sobretiempo.";
            // Maroon means no area counts any weekend day as overtime.
            lblFinSemana.Appearance.ForeColor = areasConSabado.Count == 0 && areasConDomingo.Count == 0
                ? Color.Maroon
                : Color.DarkGreen;
        }

        private static string ListaAreas(List<string> areas)
        {
            return areas.Count == 0 ? "ninguna" : string.Join(", ", areas.ToArray());
        }

        private void btnGuardar_Click(object sender, EventArgs e)
        {
            GuardarSeleccionadas(false);
        }

        /// <summary>
        /// CloseEditor and UpdateCurrentRow push a combo value still being edited into its row;
        /// without them, the last choice would not be read. With detenerEnError the loop stops at
        /// the first failed save and returns false. Without it, each failure is reported and the
        /// loop goes on.
        /// </summary>
        private bool GuardarSeleccionadas(bool detenerEnError)
        {
            gvJornadas.CloseEditor();
            gvJornadas.UpdateCurrentRow();
            bool ok = true;
            foreach (int fila in FilasSeleccionadas())
            {
                if (!EsBorrador(fila))
                {
                    continue;
                }

                DataRow resultado = GuardarTipoFila(fila);
                if (!EsRespuestaOk(resultado))
                {
                    ok = false;
                    XtraMessageBox.Show(Mensaje(resultado), "Guardar tipo E/S", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    if (detenerEnError)
                    {
                        break;
                    }
                }
            }

            // The grid is reloaded unless stop mode hit a failure, in which case the unsaved
            // choices stay on screen.
            if (!detenerEnError || ok)
            {
                Consultar();
            }

            return ok;
        }

        private void btnAprobar_Click(object sender, EventArgs e)
        {
            // A missing selection is reported before anything is sent to the backend.
            int[] seleccionadas = FilasSeleccionadas();
            if (seleccionadas.Length == 0)
            {
                XtraMessageBox.Show("Marque la casilla de una o más filas POR_APROBAR.", "Aprobar horas extras", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            gvJornadas.CloseEditor();
            gvJornadas.UpdateCurrentRow();

            int aprobables = 0;
            int aprobadas = 0;
            // Each BORRADOR row is saved and then approved, and the loop stops at the first
            // failure of either step. Rows handled before that stay approved. Example: 3 rows
            // ticked, 2 of them BORRADOR, and the second fails to approve. That leaves aprobables
            // = 2 and aprobadas = 1, shown as a warning followed by "Se aprobaron 1".
            foreach (int fila in seleccionadas)
            {
                if (!EsBorrador(fila))
                {
                    continue;
                }

                aprobables++;
                // Row handles stay valid through the loop because Consultar, which rebinds the
                // grid, runs only after it ends.
                long id = Convert.ToInt64(gvJornadas.GetRowCellValue(fila, "id"));
                DataRow guardado = GuardarTipoFila(fila);
                if (!EsRespuestaOk(guardado))
                {
                    XtraMessageBox.Show(Mensaje(guardado), "Aprobar jornadas", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    break;
                }

                DataRow aprobado = jornadas.Aprobar(id, Usuario, Pc);
                if (!EsRespuestaOk(aprobado))
                {
                    XtraMessageBox.Show(Mensaje(aprobado), "Aprobar jornadas", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    break;
                }

                aprobadas++;
            }

            // Zero here means no ticked row was BORRADOR, which is different from a failure.
            if (aprobables == 0)
            {
                XtraMessageBox.Show("Las filas marcadas no están POR_APROBAR. Solo se aprueban jornadas calculadas con horas extras.", "Aprobar horas extras", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else if (aprobadas > 0)
            {
                XtraMessageBox.Show("Se aprobaron " + aprobadas.ToString() + " jornada(s). Para revisarlas seleccione APROBADO y pulse Consultar.", "Aprobar horas extras", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            Consultar();
        }

        private void gvJornadas_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            // This changes only the text shown. The cell value stays BORRADOR, which EsBorrador
            // and the row colors compare against.
            if (e.Column != null && e.Column.FieldName == "estado" && Convert.ToString(e.Value) == "BORRADOR")
            {
                e.DisplayText = "POR_APROBAR";
            }
        }

        private void btnPreview_Click(object sender, EventArgs e)
        {
            try
            {
                // The same Promover call with true is what btnPromover_Click uses to build its
                // confirmation summary before it calls Promover with false.
                gridPreview.DataSource = jornadas.Promover(VariablesGlobales.CodEmpresa, Mes, Anio, true, Usuario, Pc);
                gvPreview.BestFitColumns();
            }
            catch (Exception ex)
            {
                MostrarError("Preview de RhHoras", ex);
            }
        }

        private void btnPromover_Click(object sender, EventArgs e)
        {
            DataTable preview;
            try
            {
                preview = jornadas.Promover(VariablesGlobales.CodEmpresa, Mes, Anio, true, Usuario, Pc);
            }
            catch (Exception ex)
            {
                MostrarError("Registrar en RhHoras", ex);
                return;
            }
            // An empty result means there is nothing to register, so the user is told and the
            // confirmation is never shown.
            if (preview == null || preview.Rows.Count == 0)
            {
                XtraMessageBox.Show("No existen jornadas aprobadas pendientes de registrar.", "RhHoras");
                return;
            }

            decimal horasE = 0;
            decimal horasS = 0;
            // Hours are added up per type. Example: rows E 2.5, E 1.0 and S 3.0 give 3.50 hours E
            // and 3.00 hours S across 3 records. Rows with any other type still count toward
            // Rows.Count. The factors in the message are fixed text and are not computed here.
            foreach (DataRow row in preview.Rows)
            {
                if (Convert.ToString(row["tipo"]) == "E") horasE += Convert.ToDecimal(row["horas"]);
                if (Convert.ToString(row["tipo"]) == "S") horasS += Convert.ToDecimal(row["horas"]);
            }

            DialogResult accion = XtraMessageBox.Show(
                "Se crearán " + preview.Rows.Count.ToString() + " registros en RhHoras.\r\n" +
                "E, factor 1.5: " + horasE.ToString("N2") + " horas.\r\n" +
                "S, factor 2.0: " + horasS.ToString("N2") + " horas.\r\n\r\n" +
                "Esta operación afectará el próximo cálculo de nómina. ¿Continuar?",
                "Registrar en RhHoras", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (accion != DialogResult.Yes)
                return;

            try
            {
                // The false call is the one the confirmation message describes as creating
                // records. Its result replaces the preview, and Consultar then shows the new row
                // states.
                gridPreview.DataSource = jornadas.Promover(VariablesGlobales.CodEmpresa, Mes, Anio, false, Usuario, Pc);
                gvPreview.BestFitColumns();
                Consultar();
            }
            catch (Exception ex)
            {
                MostrarError("Registrar en RhHoras", ex);
            }
        }

        private bool EsBorrador(int fila)
        {
            // Negative handles return false, and the check uses the raw state value, not the
            // POR_APROBAR display text.
            return fila >= 0 && Convert.ToString(gvJornadas.GetRowCellValue(fila, "estado")) == "BORRADOR";
        }

        /// <summary>
        /// All available overtime hours go into one bucket chosen by tipoHora. Example: 3.5 hours
        /// with E sends Guardar(id, 3.5, 0). An empty or other type sends 0 for both, and a null
        /// hours value becomes 0 through Valor.
        /// </summary>
        private DataRow GuardarTipoFila(int fila)
        {
            long id = Convert.ToInt64(gvJornadas.GetRowCellValue(fila, "id"));
            decimal horas = Valor(fila, "horasSobretiempoDisponibles");
            string tipo = Convert.ToString(gvJornadas.GetRowCellValue(fila, "tipoHora"));
            return jornadas.Guardar(id, tipo == "E" ? horas : 0, tipo == "S" ? horas : 0, Usuario, Pc);
        }

        private decimal Valor(int fila, string campo)
        {
            object valor = gvJornadas.GetRowCellValue(fila, campo);
            // Both null and DBNull become 0, so a row with no available hours saves zeros and does
            // not throw.
            if (valor == null || valor == DBNull.Value) return 0;
            return Convert.ToDecimal(valor);
        }

        private static bool EsRespuestaOk(DataRow respuesta)
        {
            // A reply counts as success only if the row exists, has an estado column and that
            // column equals "OK". A null reply is a failure.
            return respuesta != null && respuesta.Table.Columns.Contains("estado")
                   && Convert.ToString(respuesta["estado"]) == "OK";
        }

        private static string Mensaje(DataRow respuesta)
        {
            // This fallback covers a missing reply row or one without a mensaje column.
            if (respuesta == null || !respuesta.Table.Columns.Contains("mensaje"))
            {
                return "No se recibió respuesta del servidor.";
            }
            return Convert.ToString(respuesta["mensaje"]);
        }

        private void gvJornadas_RowStyle(object sender, RowStyleEventArgs e)
        {
            // Negative handles are skipped. Any state not listed, such as TURNO_PENDIENTE or
            // ERROR, gets MistyRose.
            if (e.RowHandle < 0) return;
            string estado = Convert.ToString(gvJornadas.GetRowCellValue(e.RowHandle, "estado"));
            if (estado == "PROMOVIDO") e.Appearance.BackColor = Color.Gainsboro;
            else if (estado == "APROBADO") e.Appearance.BackColor = Color.LightGreen;
            else if (estado == "BORRADOR") e.Appearance.BackColor = Color.LightYellow;
            else if (estado == "POR_PREPARAR") e.Appearance.BackColor = Color.LightBlue;
            else if (estado == "SIN_EXTRAS") e.Appearance.BackColor = Color.WhiteSmoke;
            else e.Appearance.BackColor = Color.MistyRose;
        }

        private void gvJornadas_ShowingEditor(object sender, CancelEventArgs e)
        {
            // This is a second guard besides AllowEdit: the editor opens only on the tipoHora cell
            // of a BORRADOR row. An APROBADO or PROMOVIDO row therefore can't be edited even
            // though its column allows editing.
            if (!EsBorrador(gvJornadas.FocusedRowHandle) || gvJornadas.FocusedColumn == null || gvJornadas.FocusedColumn.FieldName != "tipoHora")
                e.Cancel = true;
        }

        private static void MostrarError(string titulo, Exception ex)
        {
            // Only the exception message is shown, under the title of the action that failed.
            XtraMessageBox.Show(ex.Message, titulo, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
