/*
 * Runs the monthly overtime workflow for one company, month and year on a DevExpress form with
 * five tabs: summary, incidents, workdays to resolve, hours to approve, and approved or promoted
 * hours. Every server call goes through the single `proceso` instance, and the period is read from
 * the two spin editors on each call. Consult, download, resolve, approve and register each call
 * their backend method and then reload the affected grids plus the summary. The long download runs
 * on a worker thread with the controls locked. The other calls run on the UI thread behind a wait
 * cursor, and each shows its own errors in a message box.
 */
using System;
using System.Data;
using System.Drawing;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace AplicacionContable.RecursosHumanos
{
    /// <summary>
    /// Pantalla principal de Procesar Horas Extras. Orquesta el proceso del período
    /// usando Entidades.RhProcesoHorasExtras y muestra los resultados en pestañas.
    /// </summary>
    public class FrmProcesoHorasExtras : XtraForm
    {
        /// <summary>
        /// Shared backend object for every tab. It is also called from the worker thread during the
        /// download, while the form's controls are disabled.
        /// </summary>
        private readonly Entidades.RhProcesoHorasExtras proceso = new Entidades.RhProcesoHorasExtras();

        /// <summary>
        /// InitializeComponent must run first because it creates the spin editors. The month and
        /// year are then set from today's date, replacing the designer defaults.
        /// </summary>
        public FrmProcesoHorasExtras()
        {
            InitializeComponent();
            spnMes.EditValue = DateTime.Today.Month;
            spnAnio.EditValue = DateTime.Today.Year;
        }

        // ------------------------------------------------------------------
        // Contexto
        // ------------------------------------------------------------------
        private int CodEmpresa { get { return VariablesGlobales.CodEmpresa; } }
        /// <summary>
        /// The SpinEdit holds a decimal. Convert.ToInt32 turns it into the month number, kept
        /// within 1–12 by the designer range.
        /// </summary>
        private int Mes { get { return Convert.ToInt32(spnMes.EditValue); } }
        /// <summary>
        /// Year limited by the designer range of 2000–2100.
        /// </summary>
        private int Anio { get { return Convert.ToInt32(spnAnio.EditValue); } }
        private string Usuario { get { return VariablesGlobales.Usuario; } }
        private string Pc { get { return Environment.MachineName; } }

        /// <summary>
        /// Fills the read-only header, detects the clock mode, and loads every tab once when the
        /// form is first shown.
        /// </summary>
        private void FrmProcesoHorasExtras_Load(object sender, EventArgs e)
        {
            // Falls back to "Empresa " plus the company code when no company name is stored. For
            // example, code 3 with an empty name shows "Empresa 3".
            txtEmpresa.EditValue = string.IsNullOrEmpty(VariablesGlobales.NombreEmpresa)
                ? ("Empresa " + CodEmpresa.ToString())
                : VariablesGlobales.NombreEmpresa;
            txtUsuario.EditValue = Usuario;
            try
            {
                // The mode query can fail, for example if the server is unreachable. The label
                // then shows "-" instead of stopping the form from loading.
                lblModo.Text = "Modo: " + (proceso.EsCompartido(CodEmpresa) ? "reloj compartido" : "staging");
            }
            catch
            {
                lblModo.Text = "Modo: -";
            }
            ConsultarEstado();
        }

        private void btnConsultar_Click(object sender, EventArgs e)
        {
            ConsultarEstado();
        }

        /// <summary>
        /// Loads the summary first and then each tab. If the summary query throws, the tabs are not
        /// loaded and one error box appears. Each tab loader catches its own errors, so one failing
        /// tab does not stop the tabs after it.
        /// </summary>
        private void ConsultarEstado()
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                DataTable resumen = proceso.Resumen(CodEmpresa, Mes, Anio);
                MostrarResumen(resumen, null);
                CargarIncidencias();
                CargarPorResolver();
                CargarAprobar();
                CargarRhHoras();
            }
            catch (Exception ex)
            {
                MostrarError("Consultar estado", ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// The handler is async void so the UI thread stays free while DescargarYProcesar runs
        /// under Task.Run. Everything after the await runs back on the UI thread.
        /// </summary>
        private async void btnDescargar_Click(object sender, EventArgs e)
        {
            Entidades.RhProcesoResultado res = null;
            // Company, period, user and machine are copied into locals on the UI thread before
            // Task.Run. The properties read controls and globals, which are not read from the
            // worker. The copy also means changing the spinners mid-run cannot change the period
            // being processed.
            int ce = CodEmpresa, mes = Mes, anio = Anio;
            string usuario = Usuario, pc = Pc;
            try
            {
                // Both buttons and the tabs are disabled so another download, a query or a tab
                // action cannot run against the same period while the background process is running.
                btnDescargar.Enabled = false;
                btnConsultar.Enabled = false;
                xtabs.Enabled = false;
                Cursor = Cursors.WaitCursor;
                res = await Task.Run(() => proceso.DescargarYProcesar(ce, mes, anio, usuario, pc));
            }
            catch (Exception ex)
            {
                MostrarError("Descargar y procesar", ex);
                // Returning here skips the refresh below. The finally block still runs first and
                // re-enables the controls.
                return;
            }
            finally
            {
                btnDescargar.Enabled = true;
                btnConsultar.Enabled = true;
                xtabs.Enabled = true;
                Cursor = Cursors.Default;
            }

            // The grids refresh only when the process returned a result. A result whose ok flag is
            // false is still shown, so the stage "semaforo" rows explain where it stopped.
            if (res != null)
            {
                // Any mode other than the exact text "COMPARTIDO" is labelled staging.
                lblModo.Text = "Modo: " + (res.modo == "COMPARTIDO" ? "reloj compartido" : "staging");
                MostrarResumen(res.resumen, res);
                // Uses the diagnostic table returned with the result when present. Otherwise the
                // incidents tab is queried again.
                if (res.incidencias != null) BindIncidencias(res.incidencias);
                else CargarIncidencias();
                CargarPorResolver();
                CargarAprobar();
                CargarRhHoras();
                if (!res.ok)
                    XtraMessageBox.Show("El proceso se detuvo en una etapa con error. "
                        + "Revise el semaforo en la pestaña Resumen.", "Descargar y procesar",
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Warning);
            }
        }

        // ------------------------------------------------------------------
        // Pestaña 1: Resumen
        // ------------------------------------------------------------------
        private void MostrarResumen(DataTable resumen, Entidades.RhProcesoResultado etapasResultado)
        {
            // A fresh three-column table is built on every call. Rows are added in display order:
            // stage rows, then API counters, then the summary indicators.
            DataTable t = new DataTable();
            t.Columns.Add("Indicador", typeof(string));
            t.Columns.Add("Valor", typeof(string));
            t.Columns.Add("Semaforo", typeof(string));

            // Stage rows and API counters appear only after a download. Plain queries pass null
            // here and show only the summary indicators.
            if (etapasResultado != null)
            {
                foreach (Entidades.RhProcesoEtapa e in etapasResultado.etapas)
                    t.Rows.Add(e.titulo, e.mensaje ?? "", e.semaforo);

                // The API block is skipped when nothing was received or new. Omitted records turn
                // AMARILLO only when there are any, for example 3 gives AMARILLO and 0 gives GRIS.
                if (etapasResultado.apiRecibidas > 0 || etapasResultado.apiNuevas > 0)
                {
                    Agregar(t, "API recibidas", etapasResultado.apiRecibidas, "VERDE");
                    Agregar(t, "API nuevas", etapasResultado.apiNuevas, "VERDE");
                    Agregar(t, "API duplicadas", etapasResultado.apiDuplicadas, "GRIS");
                    Agregar(t, "API omitidas", etapasResultado.apiOmitidas,
                        etapasResultado.apiOmitidas > 0 ? "AMARILLO" : "GRIS");
                }
            }

            // Only the first row of the summary table is read. Entero returns 0 for a missing or
            // null column, so a partial summary still renders with zeros.
            if (resumen != null && resumen.Rows.Count > 0)
            {
                DataRow r = resumen.Rows[0];
                Agregar(t, "En staging", Entero(r, "enStaging"), "VERDE");
                // The origin count row is shown only when it is above zero.
                if (Entero(r, "enOrigen") > 0)
                    Agregar(t, "En origen (compartido)", Entero(r, "enOrigen"), "VERDE");
                Agregar(t, "Marcaciones validas", Entero(r, "marcacionesValidas"), "VERDE");
                AgregarAlerta(t, "PIN sin vincular", Entero(r, "pinSinVincular"));
                AgregarAlerta(t, "Empleados inactivos", Entero(r, "empleadosInactivos"));
                AgregarAlerta(t, "Empleados sin area", Entero(r, "empleadosSinArea"));
                AgregarAlerta(t, "Areas sin regla", Entero(r, "areasSinRegla"));
                AgregarAlerta(t, "Dispositivos pendientes", Entero(r, "dispositivosPendientes"));
                Agregar(t, "Jornadas detectadas", Entero(r, "jornadasDetectadas"), "VERDE");
                Agregar(t, "Jornadas automaticas", Entero(r, "jornadasAutomaticas"), "VERDE");
                AgregarAlerta(t, "Jornadas por resolver", Entero(r, "jornadasPorResolver"));
                AgregarAlerta(t, "Jornadas solapadas", Entero(r, "jornadasSolapadas"));
                Agregar(t, "Jornadas calculadas", Entero(r, "jornadasCalculadas"), "VERDE");
                Agregar(t, "Jornadas sin extras", Entero(r, "jornadasSinExtras"), "GRIS");
                Agregar(t, "Listas para aprobar", Entero(r, "listasAprobar"), "VERDE");
                Agregar(t, "Aprobadas (pend. RhHoras)", Entero(r, "aprobadasPendientes"), "VERDE");
                Agregar(t, "Promovidas a RhHoras", Entero(r, "promovidasRhHoras"), "VERDE");
            }

            gridResumen.DataSource = t;
            gvResumen.BestFitColumns();
        }

        /// <summary>
        /// Adds an indicator row with a fixed state, whatever the value is.
        /// </summary>
        private static void Agregar(DataTable t, string ind, int valor, string sem)
        {
            t.Rows.Add(ind, valor.ToString(), sem);
        }

        /// <summary>
        /// Warning indicator: any count above zero is AMARILLO, and zero is VERDE. For example, 2
        /// unlinked PINs gives AMARILLO.
        /// </summary>
        private static void AgregarAlerta(DataTable t, string ind, int valor)
        {
            t.Rows.Add(ind, valor.ToString(), valor > 0 ? "AMARILLO" : "VERDE");
        }

        /// <summary>
        /// Colours each summary row from its Semaforo cell. Negative handles belong to special rows
        /// such as group rows, which have no data cell and are skipped.
        /// </summary>
        private void gvResumen_RowStyle(object sender, RowStyleEventArgs e)
        {
            if (e.RowHandle < 0) return;
            string sem = Convert.ToString(gvResumen.GetRowCellValue(e.RowHandle, "Semaforo"));
            e.Appearance.BackColor = ColorSemaforo(sem);
            e.Appearance.ForeColor = Color.Black;
            e.Appearance.Options.UseBackColor = true;
            e.Appearance.Options.UseForeColor = true;
        }

        /// <summary>
        /// Maps the state text to a fixed background colour. GRIS, empty text and any unknown value
        /// all fall to the default colour.
        /// </summary>
        private static Color ColorSemaforo(string sem)
        {
            switch (sem)
            {
                case "VERDE": return Color.FromArgb(198, 239, 206);
                case "AMARILLO": return Color.FromArgb(255, 235, 156);
                case "ROJO": return Color.FromArgb(255, 199, 206);
                default: return Color.FromArgb(230, 230, 230);
            }
        }

        // ------------------------------------------------------------------
        // Pestaña 2: Incidencias
        // ------------------------------------------------------------------
        private void CargarIncidencias()
        {
            try
            {
                BindIncidencias(proceso.DiagnosticoAreas(CodEmpresa, Mes, Anio));
            }
            catch (Exception ex)
            {
                MostrarError("Incidencias", ex);
            }
        }

        /// <summary>
        /// Also used directly with the table returned by the download. Captions change only for
        /// columns present in the table.
        /// </summary>
        private void BindIncidencias(DataTable dt)
        {
            gridIncidencias.DataSource = dt;
            RenombrarColumna(gvIncidencias, "codempleado", "Código");
            RenombrarColumna(gvIncidencias, "empleado", "Empleado");
            RenombrarColumna(gvIncidencias, "Id_enReloj", "PIN");
            RenombrarColumna(gvIncidencias, "area", "Área");
            RenombrarColumna(gvIncidencias, "cantidadMarcaciones", "Marcaciones");
            RenombrarColumna(gvIncidencias, "estadoConfiguracion", "Estado");
            RenombrarColumna(gvIncidencias, "mensaje", "Mensaje");
            gvIncidencias.BestFitColumns();
        }

        /// <summary>
        /// Rows whose configuration state is exactly "OK" get the VERDE colour. Every other state,
        /// including empty, gets AMARILLO.
        /// </summary>
        private void gvIncidencias_RowStyle(object sender, RowStyleEventArgs e)
        {
            if (e.RowHandle < 0) return;
            string est = Convert.ToString(gvIncidencias.GetRowCellValue(e.RowHandle, "estadoConfiguracion"));
            e.Appearance.BackColor = est == "OK"
                ? ColorSemaforo("VERDE")
                : ColorSemaforo("AMARILLO");
            e.Appearance.ForeColor = Color.Black;
            e.Appearance.Options.UseBackColor = true;
            e.Appearance.Options.UseForeColor = true;
        }

        // ------------------------------------------------------------------
        // Pestaña 3: Jornadas por resolver
        // ------------------------------------------------------------------
        private void CargarPorResolver()
        {
            try
            {
                gridPorResolver.DataSource = proceso.JornadasPorResolver(CodEmpresa, Mes, Anio);
                RenombrarColumna(gvPorResolver, "empleado", "Empleado");
                RenombrarColumna(gvPorResolver, "fechaLaboral", "Fecha");
                RenombrarColumna(gvPorResolver, "codTurno", "Turno");
                RenombrarColumna(gvPorResolver, "estado", "Estado");
                RenombrarColumna(gvPorResolver, "motivo", "Motivo");
                // Repeats the "Fecha" caption and also sets the date-only display format. Only
                // this second step locks editing on the date column.
                ConfigurarFecha(gvPorResolver, "fechaLaboral", "Fecha", "dd/MM/yyyy");
                ConfigurarFecha(gvPorResolver, "entradaReal", "Entrada", "dd/MM/yyyy HH:mm");
                ConfigurarFecha(gvPorResolver, "salidaReal", "Salida", "dd/MM/yyyy HH:mm");
                gvPorResolver.BestFitColumns();
            }
            catch (Exception ex)
            {
                MostrarError("Jornadas por resolver", ex);
            }
        }

        private void btnAsignarD_Click(object sender, EventArgs e)
        {
            ResolverSeleccionada("D", "diurno");
        }

        private void btnAsignarN_Click(object sender, EventArgs e)
        {
            ResolverSeleccionada("N", "nocturno");
        }

        /// <summary>
        /// The turn code and its label come from the D and N buttons. The row under focus is the
        /// only one resolved, because this grid has no multi-select.
        /// </summary>
        private void ResolverSeleccionada(string turno, string etiqueta)
        {
            DataRow r = gvPorResolver.GetFocusedDataRow();
            if (r == null)
            {
                XtraMessageBox.Show("Seleccione una jornada por resolver.", "Resolver jornada");
                return;
            }

            long id = Convert.ToInt64(r["id"]);
            string empleado = Convert.ToString(r["empleado"]);
            string fecha = FechaCorta(r["fechaLaboral"]);

            // A missing or null marcaciones column counts as 0. With fewer than two punches the
            // workday is handled as incomplete. For example, 1 punch goes to ResolverIncompleta,
            // while 2 or more assign the shift directly after confirmation.
            int marcaciones = r.Table.Columns.Contains("cantidadMarcaciones")
                && r["cantidadMarcaciones"] != DBNull.Value
                ? Convert.ToInt32(r["cantidadMarcaciones"]) : 0;
            if (marcaciones < 2)
            {
                ResolverIncompleta(r, id, turno, empleado, fecha);
                return;
            }

            if (XtraMessageBox.Show(
                "¿Asignar turno " + turno + " (" + etiqueta + ") a la jornada de " + empleado + " del " + fecha + "?\r\n"
                + "Se recalculará automáticamente si queda elegible.",
                "Resolver jornada", System.Windows.Forms.MessageBoxButtons.YesNo,
                System.Windows.Forms.MessageBoxIcon.Question)
                != System.Windows.Forms.DialogResult.Yes) return;

            string motivo = "Resolucion manual " + turno + " desde Proceso Horas Extras.";
            try
            {
                Cursor = Cursors.WaitCursor;
                // The server answers with a row. Success is only the state "OK", checked by EsOk.
                // Any other answer shows its message and leaves the grids as they are.
                DataRow res = proceso.ResolverJornada(id, turno, motivo, Usuario, Pc, CodEmpresa, Mes, Anio);
                if (!EsOk(res))
                {
                    XtraMessageBox.Show(Msg(res), "Resolver jornada",
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return;
                }
                // A resolved workday can become eligible for approval. That is why the approval
                // tab is reloaded along with this one.
                CargarPorResolver();
                CargarAprobar();
                ConsultarResumenSilencioso();
            }
            catch (Exception ex)
            {
                MostrarError("Resolver jornada", ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Handles workdays with fewer than two punches. The user picks the incident type and
        /// worked or unworked minutes in a modal dialog, and nothing is sent if it is not closed
        /// with OK.
        /// </summary>
        private void ResolverIncompleta(DataRow fila, long id, string turno, string empleado, string fecha)
        {
            string estado = Convert.ToString(fila["estado"]);
            // Overlapping-punch workdays are blocked here before the dialog opens.
            if (estado == "MARCACIONES_SOLAPADAS")
            {
                XtraMessageBox.Show("Esta jornada tiene marcaciones solapadas. Revise primero sus marcaciones; "
                    + "no se puede convertir el solapamiento en una falta o permiso.",
                    "Resolver jornada", System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }

            using (FrmIncidenciaJornadaIncompleta frm = new FrmIncidenciaJornadaIncompleta(empleado, fecha, turno))
            {
                if (frm.ShowDialog(this) != System.Windows.Forms.DialogResult.OK) return;
                try
                {
                    Cursor = Cursors.WaitCursor;
                    // Sends the dialog's values as they are. On success the server message is
                    // shown as information, and this tab and the summary are reloaded.
                    DataRow res = proceso.ConfirmarJornadaIncompleta(
                        id, turno, frm.TipoIncidencia, frm.MinutosTrabajados, frm.MinutosNoTrabajados,
                        frm.Motivo, Usuario, Pc);
                    if (!EsOk(res))
                    {
                        XtraMessageBox.Show(Msg(res), "Resolver jornada",
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                        return;
                    }
                    XtraMessageBox.Show(Msg(res), "Resolver jornada",
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    CargarPorResolver();
                    ConsultarResumenSilencioso();
                }
                catch (Exception ex)
                {
                    MostrarError("Resolver jornada incompleta", ex);
                }
                finally
                {
                    Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Shows the focused row's fields in a message box. No server call is made.
        /// </summary>
        private void btnVerMarcaciones_Click(object sender, EventArgs e)
        {
            DataRow r = gvPorResolver.GetFocusedDataRow();
            if (r == null)
            {
                XtraMessageBox.Show("Seleccione una jornada.", "Ver marcaciones");
                return;
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Empleado: " + Convert.ToString(r["empleado"]));
            sb.AppendLine("Fecha: " + FechaCorta(r["fechaLaboral"]));
            sb.AppendLine("Turno sugerido: " + Convert.ToString(r["turnoSugerido"]));
            // FechaHora prints "(sin marca)" for null values and for years up to 1900, so
            // placeholder dates are not shown as real punches.
            sb.AppendLine("Entrada: " + FechaHora(r["entradaReal"]));
            sb.AppendLine("Salida: " + FechaHora(r["salidaReal"]));
            sb.AppendLine("Estado: " + Convert.ToString(r["estado"]));
            sb.AppendLine("Motivo: " + Convert.ToString(r["motivo"]));
            XtraMessageBox.Show(sb.ToString(), "Marcaciones de la jornada",
                System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
        }

        private void btnReprocesar_Click(object sender, EventArgs e)
        {
            // Reaplica la detección sobre el período sin volver a descargar.
            try
            {
                Cursor = Cursors.WaitCursor;
                // A new detector instance is created for each run. It reads the period from the
                // spinners at click time.
                Entidades.RhJornadaDetectada det = new Entidades.RhJornadaDetectada();
                det.DetectarPeriodo(CodEmpresa, Mes, Anio, false, Usuario, Pc);
                CargarPorResolver();
                CargarAprobar();
                ConsultarResumenSilencioso();
            }
            catch (Exception ex)
            {
                MostrarError("Reprocesar", ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        // ------------------------------------------------------------------
        // Pestaña 4: Horas por aprobar
        // ------------------------------------------------------------------
        private void CargarAprobar()
        {
            try
            {
                DataTable dt = proceso.HorasPorAprobar(CodEmpresa, Mes, Anio);

                // Columna de clasificación E/S, editable por el usuario.
                if (dt != null && !dt.Columns.Contains("tipoSel"))
                {
                    // The default for each row is S only when there are suggested S hours and no
                    // suggested E hours, otherwise E. For example, E=0 and S=1.5 gives S, E=2 and
                    // S=1 gives E, and both 0 gives E.
                    dt.Columns.Add("tipoSel", typeof(string));
                    foreach (DataRow rw in dt.Rows)
                        rw["tipoSel"] = (ValorDecimal(rw, "horasSugeridasS") > 0m
                                         && ValorDecimal(rw, "horasSugeridasE") <= 0m) ? "S" : "E";
                }

                gridAprobar.DataSource = dt;
                gvAprobar.OptionsBehavior.Editable = true;
                foreach (DevExpress.XtraGrid.Columns.GridColumn col in gvAprobar.Columns)
                    col.OptionsColumn.AllowEdit = false;

                RenombrarColumna(gvAprobar, "empleado", "Empleado");
                RenombrarColumna(gvAprobar, "fechaLaboral", "Fecha");
                RenombrarColumna(gvAprobar, "codTurno", "Turno");
                RenombrarColumna(gvAprobar, "horasTrabajadas", "Horas trab.");
                RenombrarColumna(gvAprobar, "horasSobretiempoDisponibles", "Sobretiempo disp.");
                RenombrarColumna(gvAprobar, "horasSugeridasE", "Sug. E");
                RenombrarColumna(gvAprobar, "horasSugeridasS", "Sug. S");
                RenombrarColumna(gvAprobar, "estado", "Estado");

                DevExpress.XtraGrid.Columns.GridColumn colTipo = gvAprobar.Columns.ColumnByFieldName("tipoSel");
                if (colTipo != null)
                {
                    colTipo.Caption = "Tipo E/S";
                    colTipo.ColumnEdit = repTipoSel;
                    colTipo.OptionsColumn.AllowEdit = true;
                    // VisibleIndex 0 moves the E/S selector to the first data column.
                    colTipo.VisibleIndex = 0;
                }

                // Hides internal ids, factors and audit fields. Names not present in the table are
                // ignored.
                OcultarColumnas(gvAprobar, "id", "idJornada", "idJornadaCalculo", "codempleado",
                    "origenTurno", "estadoJornada", "horasAtraso", "horasTipoE", "horasTipoS",
                    "factorE", "factorS", "usuarioResuelve", "usuarioSelecciona", "fechaSelecciona",
                    "usuarioAprueba", "fechaAprueba", "usuarioPromueve", "fechaPromueve",
                    "registroRhHorasE", "registroRhHorasS");

                gvAprobar.BestFitColumns();
            }
            catch (Exception ex)
            {
                MostrarError("Horas por aprobar", ex);
            }
        }

        /// <summary>
        /// For each checked row, sets E whenever suggested E hours are above zero, otherwise S.
        /// Here both zero gives S.
        /// </summary>
        private void btnUsarSugerencia_Click(object sender, EventArgs e)
        {
            // CloseEditor commits any open cell edit first, so it cannot write its value back over
            // the values set below.
            gvAprobar.CloseEditor();
            int[] filas = gvAprobar.GetSelectedRows();
            foreach (int fila in filas)
            {
                // Negative handles are non-data rows and are skipped.
                if (fila < 0) continue;
                decimal sE = FilaDecimal(fila, "horasSugeridasE");
                gvAprobar.SetRowCellValue(fila, "tipoSel", sE > 0m ? "E" : "S");
            }
        }

        private void btnTodoE_Click(object sender, EventArgs e)
        {
            FijarTipo("E");
        }

        private void btnTodoS_Click(object sender, EventArgs e)
        {
            FijarTipo("S");
        }

        /// <summary>
        /// Applies the same type to every checked data row. Other rows are left unchanged.
        /// </summary>
        private void FijarTipo(string tipo)
        {
            gvAprobar.CloseEditor();
            int[] filas = gvAprobar.GetSelectedRows();
            foreach (int fila in filas)
                if (fila >= 0) gvAprobar.SetRowCellValue(fila, "tipoSel", tipo);
        }

        private void btnAprobar_Click(object sender, EventArgs e)
        {
            // Cierra el editor y confirma el valor actual de la fila antes de leer las casillas.
            gvAprobar.CloseEditor();
            gvAprobar.UpdateCurrentRow();

            // With CheckBoxRowSelect, GetSelectedRows returns the checked rows.
            int[] filas = gvAprobar.GetSelectedRows();
            if (filas.Length == 0)
            {
                XtraMessageBox.Show("Marque la casilla de una o más jornadas a aprobar.",
                    "Aprobar horas extras", System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Information);
                return;
            }

            if (XtraMessageBox.Show("Se guardará el tipo E/S y se aprobarán " + filas.Length
                + " jornada(s) seleccionada(s). ¿Continuar?",
                "Aprobar horas extras", System.Windows.Forms.MessageBoxButtons.YesNo,
                System.Windows.Forms.MessageBoxIcon.Question)
                != System.Windows.Forms.DialogResult.Yes) return;

            // Counts the rows where both calls succeeded. The count is reported even if a later
            // row fails.
            int aprobadas = 0;
            try
            {
                Cursor = Cursors.WaitCursor;
                foreach (int fila in filas)
                {
                    if (fila < 0) continue;
                    long id = Convert.ToInt64(gvAprobar.GetRowCellValue(fila, "id"));
                    decimal sobretiempo = FilaDecimal(fila, "horasSobretiempoDisponibles");
                    string tipo = Convert.ToString(gvAprobar.GetRowCellValue(fila, "tipoSel"));

                    // All available overtime goes to the chosen type. For example, 3.5 hours with
                    // S gives E=0 and S=3.5. A value other than E or S sends 0 for both.
                    decimal horasE = tipo == "E" ? sobretiempo : 0m;
                    decimal horasS = tipo == "S" ? sobretiempo : 0m;

                    // The classification must be saved before approving the same id. If either
                    // call fails, the loop stops, and rows already processed stay approved.
                    DataRow resClas = proceso.GuardarClasificacion(id, horasE, horasS, Usuario, Pc);
                    if (!EsOk(resClas))
                    {
                        XtraMessageBox.Show(Msg(resClas), "Aprobar",
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                        break;
                    }

                    DataRow res = proceso.Aprobar(id, Usuario, Pc);
                    if (!EsOk(res))
                    {
                        XtraMessageBox.Show(Msg(res), "Aprobar",
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                        break;
                    }
                    aprobadas++;
                }
            }
            catch (Exception ex)
            {
                MostrarError("Aprobar", ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }

            if (aprobadas > 0)
                XtraMessageBox.Show("Se aprobaron " + aprobadas + " jornada(s).",
                    "Aprobar horas extras", System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Information);

            // The grids reload even after a failure, so approved rows leave this tab and appear in
            // tab 5.
            CargarAprobar();
            CargarRhHoras();
            ConsultarResumenSilencioso();
        }

        // ------------------------------------------------------------------
        // Pestaña 5: Aprobadas / RhHoras
        // ------------------------------------------------------------------
        private void CargarRhHoras()
        {
            try
            {
                gridRhHoras.DataSource = proceso.Aprobadas(CodEmpresa, Mes, Anio);
                RenombrarColumna(gvRhHoras, "empleado", "Empleado");
                RenombrarColumna(gvRhHoras, "fechaLaboral", "Fecha");
                RenombrarColumna(gvRhHoras, "codTurno", "Turno");
                RenombrarColumna(gvRhHoras, "horasTipoE", "Horas E");
                RenombrarColumna(gvRhHoras, "horasTipoS", "Horas S");
                RenombrarColumna(gvRhHoras, "estado", "Estado");
                RenombrarColumna(gvRhHoras, "registroRhHorasE", "Reg. RhHoras E");
                RenombrarColumna(gvRhHoras, "registroRhHorasS", "Reg. RhHoras S");
                gvRhHoras.BestFitColumns();
            }
            catch (Exception ex)
            {
                MostrarError("Aprobadas / RhHoras", ex);
            }
        }

        private void btnPreviewRhHoras_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                // The preview table is shown while the modal message is open. CargarRhHoras then
                // puts the approved list back in the grid.
                DataTable preview = proceso.PreviewPromocionRhHoras(CodEmpresa, Mes, Anio, Usuario, Pc);
                gridRhHoras.DataSource = preview;
                gvRhHoras.BestFitColumns();
                XtraMessageBox.Show(ResumenPreview(preview), "Preview de RhHoras",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Information);
                CargarRhHoras();
            }
            catch (Exception ex)
            {
                MostrarError("Preview de RhHoras", ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Fetches a fresh preview before writing anything. An empty preview ends without calling
        /// the promotion.
        /// </summary>
        private void btnRegistrarRhHoras_Click(object sender, EventArgs e)
        {
            DataTable preview;
            try
            {
                preview = proceso.PreviewPromocionRhHoras(CodEmpresa, Mes, Anio, Usuario, Pc);
            }
            catch (Exception ex)
            {
                MostrarError("Registrar en RhHoras", ex);
                return;
            }

            if (preview == null || preview.Rows.Count == 0)
            {
                XtraMessageBox.Show("No existen jornadas aprobadas pendientes de registrar.", "RhHoras");
                return;
            }

            // The confirmation shows the same totals as the preview, plus a warning that payroll
            // will be affected.
            if (XtraMessageBox.Show(
                ResumenPreview(preview)
                + "\r\n\r\nEsta operación afectará el próximo cálculo de nómina. ¿Continuar?",
                "Registrar en RhHoras", System.Windows.Forms.MessageBoxButtons.YesNo,
                System.Windows.Forms.MessageBoxIcon.Warning)
                != System.Windows.Forms.DialogResult.Yes) return;

            try
            {
                Cursor = Cursors.WaitCursor;
                // The result table is bound briefly and then replaced by the reloaded approved
                // list.
                DataTable resultado = proceso.PromoverARhHoras(CodEmpresa, Mes, Anio, Usuario, Pc);
                gridRhHoras.DataSource = resultado;
                gvRhHoras.BestFitColumns();
                CargarRhHoras();
                ConsultarResumenSilencioso();
                XtraMessageBox.Show("Registro en RhHoras completado.", "RhHoras",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MostrarError("Registrar en RhHoras", ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Counts rows, and sums hours per type only when both "tipo" and "horas" columns exist.
        /// For example, rows E 2 and S 1.5 give 2 rows, E 2.00 and S 1.50. The factors in the text
        /// are fixed labels, not values read from the rows.
        /// </summary>
        private static string ResumenPreview(DataTable preview)
        {
            if (preview == null || preview.Rows.Count == 0)
                return "No hay filas para registrar.";
            decimal e = 0m, s = 0m;
            bool hayTipoHoras = preview.Columns.Contains("tipo") && preview.Columns.Contains("horas");
            if (hayTipoHoras)
            {
                foreach (DataRow r in preview.Rows)
                {
                    string tipo = Convert.ToString(r["tipo"]);
                    if (tipo == "E") e += ADecimal(r["horas"]);
                    if (tipo == "S") s += ADecimal(r["horas"]);
                }
            }
            string texto = "Se registrarán " + preview.Rows.Count + " fila(s) en RhHoras.";
            if (hayTipoHoras)
                texto += "\r\nE (factor 1.5): " + e.ToString("N2") + " horas.\r\n"
                    + "S (factor 2.0): " + s.ToString("N2") + " horas.";
            return texto;
        }

        /// <summary>
        /// Refreshes only the summary tab after an action. A failure here is ignored so it does not
        /// hide the outcome of the action.
        /// </summary>
        private void ConsultarResumenSilencioso()
        {
            try { MostrarResumen(proceso.Resumen(CodEmpresa, Mes, Anio), null); }
            catch { /* No interrumpe la operación principal. */ }
        }

        // ------------------------------------------------------------------
        // Helpers de grilla
        // ------------------------------------------------------------------
        private static void RenombrarColumna(GridView gv, string campo, string titulo)
        {
            DevExpress.XtraGrid.Columns.GridColumn col = gv.Columns.ColumnByFieldName(campo);
            if (col != null) col.Caption = titulo;
        }

        /// <summary>
        /// Sets caption, display format and read-only state together. An absent column is skipped.
        /// </summary>
        private static void ConfigurarFecha(GridView gv, string campo, string titulo, string formato)
        {
            DevExpress.XtraGrid.Columns.GridColumn col = gv.Columns.ColumnByFieldName(campo);
            if (col == null) return;
            col.Caption = titulo;
            col.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            col.DisplayFormat.FormatString = formato;
            col.OptionsColumn.AllowEdit = false;
        }

        private static void OcultarColumnas(GridView gv, params string[] campos)
        {
            foreach (string c in campos)
            {
                DevExpress.XtraGrid.Columns.GridColumn col = gv.Columns.ColumnByFieldName(c);
                if (col != null) col.Visible = false;
            }
        }

        /// <summary>
        /// Reads through the approval view by row handle, so it sees the view's current values.
        /// Null and DBNull become 0.
        /// </summary>
        private decimal FilaDecimal(int fila, string campo)
        {
            object v = gvAprobar.GetRowCellValue(fila, campo);
            return (v == null || v == DBNull.Value) ? 0m : Convert.ToDecimal(v);
        }

        /// <summary>
        /// Returns 0 when the column is missing or null, so optional suggestion columns need not
        /// exist.
        /// </summary>
        private static decimal ValorDecimal(DataRow r, string campo)
        {
            return (r.Table.Columns.Contains(campo) && r[campo] != DBNull.Value)
                ? Convert.ToDecimal(r[campo]) : 0m;
        }

        /// <summary>
        /// Returns 0 for a null row, a missing column or DBNull, so summary tables without some
        /// indicators still render.
        /// </summary>
        private static int Entero(DataRow r, string campo)
        {
            return (r != null && r.Table.Columns.Contains(campo) && r[campo] != DBNull.Value)
                ? Convert.ToInt32(r[campo]) : 0;
        }

        /// <summary>
        /// Treats null and DBNull as 0 when summing preview hours.
        /// </summary>
        private static decimal ADecimal(object o)
        {
            return (o == null || o == DBNull.Value) ? 0m : Convert.ToDecimal(o);
        }

        /// <summary>
        /// Formats a date-only value, or returns empty text for missing values.
        /// </summary>
        private static string FechaCorta(object o)
        {
            return (o == null || o == DBNull.Value) ? ""
                : Convert.ToDateTime(o).ToString("dd/MM/yyyy");
        }

        private static string FechaHora(object o)
        {
            if (o == null || o == DBNull.Value) return "(sin marca)";
            DateTime d = Convert.ToDateTime(o);
            return (d.Year > 1900) ? d.ToString("dd/MM/yyyy HH:mm") : "(sin marca)";
        }

        /// <summary>
        /// Success requires an "estado" column whose text is exactly "OK". A null row or missing
        /// column counts as failure.
        /// </summary>
        private static bool EsOk(DataRow r)
        {
            return r != null && r.Table.Columns.Contains("estado")
                && Convert.ToString(r["estado"]) == "OK";
        }

        /// <summary>
        /// Returns the server's "mensaje" text, or a fixed no-response text when the row or the
        /// column is missing.
        /// </summary>
        private static string Msg(DataRow r)
        {
            return (r == null || !r.Table.Columns.Contains("mensaje"))
                ? "No se recibió respuesta del servidor." : Convert.ToString(r["mensaje"]);
        }

        /// <summary>
        /// Shows only the exception message, titled with the action that failed.
        /// </summary>
        private static void MostrarError(string titulo, Exception ex)
        {
            XtraMessageBox.Show(ex.Message, titulo,
                System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
        }

        #region Dispose / Designer

        /// <summary>
        /// Disposes the components container when present, then the base form and its child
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

        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.PanelControl pnlTop;
        private DevExpress.XtraEditors.LabelControl lblEmpresa;
        private DevExpress.XtraEditors.TextEdit txtEmpresa;
        private DevExpress.XtraEditors.LabelControl lblMes;
        /// <summary>
        /// Month spinner limited to whole values 1–12 in the designer.
        /// </summary>
        private DevExpress.XtraEditors.SpinEdit spnMes;
        private DevExpress.XtraEditors.LabelControl lblAnio;
        /// <summary>
        /// Year spinner limited to whole values 2000–2100.
        /// </summary>
        private DevExpress.XtraEditors.SpinEdit spnAnio;
        private DevExpress.XtraEditors.LabelControl lblUsuario;
        private DevExpress.XtraEditors.TextEdit txtUsuario;
        private DevExpress.XtraEditors.SimpleButton btnConsultar;
        private DevExpress.XtraEditors.SimpleButton btnDescargar;
        /// <summary>
        /// Shows the clock mode. It is set at load and after each download.
        /// </summary>
        private DevExpress.XtraEditors.LabelControl lblModo;
        /// <summary>
        /// Holds the five tabs. It is disabled during the download so no tab action runs at the
        /// same time.
        /// </summary>
        private DevExpress.XtraTab.XtraTabControl xtabs;
        private DevExpress.XtraTab.XtraTabPage tabResumen;
        private DevExpress.XtraGrid.GridControl gridResumen;
        private DevExpress.XtraGrid.Views.Grid.GridView gvResumen;
        private DevExpress.XtraTab.XtraTabPage tabIncidencias;
        private DevExpress.XtraGrid.GridControl gridIncidencias;
        private DevExpress.XtraGrid.Views.Grid.GridView gvIncidencias;
        private DevExpress.XtraTab.XtraTabPage tabPorResolver;
        private DevExpress.XtraGrid.GridControl gridPorResolver;
        private DevExpress.XtraGrid.Views.Grid.GridView gvPorResolver;
        private DevExpress.XtraEditors.PanelControl pnlResolver;
        private DevExpress.XtraEditors.SimpleButton btnAsignarD;
        private DevExpress.XtraEditors.SimpleButton btnAsignarN;
        private DevExpress.XtraEditors.SimpleButton btnVerMarcaciones;
        private DevExpress.XtraEditors.SimpleButton btnReprocesar;
        private DevExpress.XtraTab.XtraTabPage tabAprobar;
        private DevExpress.XtraGrid.GridControl gridAprobar;
        /// <summary>
        /// The only editable grid view. It uses checkbox multi-select, so the approval buttons act
        /// on the checked rows.
        /// </summary>
        private DevExpress.XtraGrid.Views.Grid.GridView gvAprobar;
        /// <summary>
        /// Combo limited to E and S, with text editing disabled, so only those two values can be
        /// chosen.
        /// </summary>
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repTipoSel;
        private DevExpress.XtraEditors.PanelControl pnlAprobar;
        private DevExpress.XtraEditors.SimpleButton btnUsarSugerencia;
        private DevExpress.XtraEditors.SimpleButton btnTodoE;
        private DevExpress.XtraEditors.SimpleButton btnTodoS;
        private DevExpress.XtraEditors.SimpleButton btnAprobar;
        private DevExpress.XtraTab.XtraTabPage tabRhHoras;
        private DevExpress.XtraGrid.GridControl gridRhHoras;
        private DevExpress.XtraGrid.Views.Grid.GridView gvRhHoras;
        private DevExpress.XtraEditors.PanelControl pnlRhHoras;
        private DevExpress.XtraEditors.SimpleButton btnPreviewRhHoras;
        private DevExpress.XtraEditors.SimpleButton btnRegistrarRhHoras;

        /// <summary>
        /// Builds and places every control and wires the click, RowStyle and Load handlers. Every
        /// grid view except the approval view is set read-only.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlTop = new DevExpress.XtraEditors.PanelControl();
            this.btnDescargar = new DevExpress.XtraEditors.SimpleButton();
            this.btnConsultar = new DevExpress.XtraEditors.SimpleButton();
            this.txtUsuario = new DevExpress.XtraEditors.TextEdit();
            this.lblUsuario = new DevExpress.XtraEditors.LabelControl();
            this.spnAnio = new DevExpress.XtraEditors.SpinEdit();
            this.lblAnio = new DevExpress.XtraEditors.LabelControl();
            this.spnMes = new DevExpress.XtraEditors.SpinEdit();
            this.lblMes = new DevExpress.XtraEditors.LabelControl();
            this.txtEmpresa = new DevExpress.XtraEditors.TextEdit();
            this.lblEmpresa = new DevExpress.XtraEditors.LabelControl();
            this.lblModo = new DevExpress.XtraEditors.LabelControl();
            this.xtabs = new DevExpress.XtraTab.XtraTabControl();
            this.tabResumen = new DevExpress.XtraTab.XtraTabPage();
            this.gridResumen = new DevExpress.XtraGrid.GridControl();
            this.gvResumen = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.tabIncidencias = new DevExpress.XtraTab.XtraTabPage();
            this.gridIncidencias = new DevExpress.XtraGrid.GridControl();
            this.gvIncidencias = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.tabPorResolver = new DevExpress.XtraTab.XtraTabPage();
            this.gridPorResolver = new DevExpress.XtraGrid.GridControl();
            this.gvPorResolver = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.pnlResolver = new DevExpress.XtraEditors.PanelControl();
            this.btnReprocesar = new DevExpress.XtraEditors.SimpleButton();
            this.btnVerMarcaciones = new DevExpress.XtraEditors.SimpleButton();
            this.btnAsignarN = new DevExpress.XtraEditors.SimpleButton();
            this.btnAsignarD = new DevExpress.XtraEditors.SimpleButton();
            this.tabAprobar = new DevExpress.XtraTab.XtraTabPage();
            this.gridAprobar = new DevExpress.XtraGrid.GridControl();
            this.gvAprobar = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.repTipoSel = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.pnlAprobar = new DevExpress.XtraEditors.PanelControl();
            this.btnAprobar = new DevExpress.XtraEditors.SimpleButton();
            this.btnTodoS = new DevExpress.XtraEditors.SimpleButton();
            this.btnTodoE = new DevExpress.XtraEditors.SimpleButton();
            this.btnUsarSugerencia = new DevExpress.XtraEditors.SimpleButton();
            this.tabRhHoras = new DevExpress.XtraTab.XtraTabPage();
            this.gridRhHoras = new DevExpress.XtraGrid.GridControl();
            this.gvRhHoras = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.pnlRhHoras = new DevExpress.XtraEditors.PanelControl();
            this.btnRegistrarRhHoras = new DevExpress.XtraEditors.SimpleButton();
            this.btnPreviewRhHoras = new DevExpress.XtraEditors.SimpleButton();

            ((System.ComponentModel.ISupportInitialize)(this.pnlTop)).BeginInit();
            this.pnlTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtEmpresa.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnMes.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnAnio.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtUsuario.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.xtabs)).BeginInit();
            this.xtabs.SuspendLayout();
            this.tabResumen.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridResumen)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvResumen)).BeginInit();
            this.tabIncidencias.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridIncidencias)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvIncidencias)).BeginInit();
            this.tabPorResolver.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridPorResolver)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvPorResolver)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlResolver)).BeginInit();
            this.pnlResolver.SuspendLayout();
            this.tabAprobar.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridAprobar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvAprobar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repTipoSel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlAprobar)).BeginInit();
            this.pnlAprobar.SuspendLayout();
            this.tabRhHoras.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridRhHoras)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvRhHoras)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlRhHoras)).BeginInit();
            this.pnlRhHoras.SuspendLayout();
            this.SuspendLayout();

            // pnlTop
            this.pnlTop.Controls.Add(this.lblModo);
            this.pnlTop.Controls.Add(this.btnDescargar);
            this.pnlTop.Controls.Add(this.btnConsultar);
            this.pnlTop.Controls.Add(this.txtUsuario);
            this.pnlTop.Controls.Add(this.lblUsuario);
            this.pnlTop.Controls.Add(this.spnAnio);
            this.pnlTop.Controls.Add(this.lblAnio);
            this.pnlTop.Controls.Add(this.spnMes);
            this.pnlTop.Controls.Add(this.lblMes);
            this.pnlTop.Controls.Add(this.txtEmpresa);
            this.pnlTop.Controls.Add(this.lblEmpresa);
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTop.Location = new System.Drawing.Point(0, 0);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Size = new System.Drawing.Size(1008, 84);
            this.pnlTop.TabIndex = 0;

            // lblEmpresa
            this.lblEmpresa.Location = new System.Drawing.Point(12, 15);
            this.lblEmpresa.Name = "lblEmpresa";
            this.lblEmpresa.Size = new System.Drawing.Size(46, 13);
            this.lblEmpresa.TabIndex = 0;
            this.lblEmpresa.Text = "Empresa:";

            // txtEmpresa
            this.txtEmpresa.Location = new System.Drawing.Point(70, 12);
            this.txtEmpresa.Name = "txtEmpresa";
            this.txtEmpresa.Properties.ReadOnly = true;
            this.txtEmpresa.Size = new System.Drawing.Size(220, 20);
            this.txtEmpresa.TabIndex = 1;

            // lblMes
            this.lblMes.Location = new System.Drawing.Point(310, 15);
            this.lblMes.Name = "lblMes";
            this.lblMes.Size = new System.Drawing.Size(24, 13);
            this.lblMes.TabIndex = 2;
            this.lblMes.Text = "Mes:";

            // spnMes
            this.spnMes.EditValue = new decimal(new int[] { 1, 0, 0, 0 });
            this.spnMes.Location = new System.Drawing.Point(340, 12);
            this.spnMes.Name = "spnMes";
            this.spnMes.Properties.IsFloatValue = false;
            this.spnMes.Properties.MaxValue = new decimal(new int[] { 12, 0, 0, 0 });
            this.spnMes.Properties.MinValue = new decimal(new int[] { 1, 0, 0, 0 });
            this.spnMes.Size = new System.Drawing.Size(60, 20);
            this.spnMes.TabIndex = 3;

            // lblAnio
            this.lblAnio.Location = new System.Drawing.Point(415, 15);
            this.lblAnio.Name = "lblAnio";
            this.lblAnio.Size = new System.Drawing.Size(24, 13);
            this.lblAnio.TabIndex = 4;
            this.lblAnio.Text = "Año:";

            // spnAnio
            this.spnAnio.EditValue = new decimal(new int[] { 2026, 0, 0, 0 });
            this.spnAnio.Location = new System.Drawing.Point(445, 12);
            this.spnAnio.Name = "spnAnio";
            this.spnAnio.Properties.IsFloatValue = false;
            this.spnAnio.Properties.MaxValue = new decimal(new int[] { 2100, 0, 0, 0 });
            this.spnAnio.Properties.MinValue = new decimal(new int[] { 2000, 0, 0, 0 });
            this.spnAnio.Size = new System.Drawing.Size(70, 20);
            this.spnAnio.TabIndex = 5;

            // lblUsuario
            this.lblUsuario.Location = new System.Drawing.Point(530, 15);
            this.lblUsuario.Name = "lblUsuario";
            this.lblUsuario.Size = new System.Drawing.Size(44, 13);
            this.lblUsuario.TabIndex = 6;
            this.lblUsuario.Text = "Usuario:";

            // txtUsuario
            this.txtUsuario.Location = new System.Drawing.Point(580, 12);
            this.txtUsuario.Name = "txtUsuario";
            this.txtUsuario.Properties.ReadOnly = true;
            this.txtUsuario.Size = new System.Drawing.Size(160, 20);
            this.txtUsuario.TabIndex = 7;

            // btnConsultar
            this.btnConsultar.Location = new System.Drawing.Point(760, 11);
            this.btnConsultar.Name = "btnConsultar";
            this.btnConsultar.Size = new System.Drawing.Size(110, 23);
            this.btnConsultar.TabIndex = 8;
            this.btnConsultar.Text = "Consultar estado";
            this.btnConsultar.Click += new System.EventHandler(this.btnConsultar_Click);

            // btnDescargar
            this.btnDescargar.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.btnDescargar.Appearance.Options.UseFont = true;
            this.btnDescargar.Location = new System.Drawing.Point(12, 45);
            this.btnDescargar.Name = "btnDescargar";
            this.btnDescargar.Size = new System.Drawing.Size(220, 30);
            this.btnDescargar.TabIndex = 9;
            this.btnDescargar.Text = "Descargar y procesar";
            this.btnDescargar.Click += new System.EventHandler(this.btnDescargar_Click);

            // lblModo
            this.lblModo.Location = new System.Drawing.Point(250, 54);
            this.lblModo.Name = "lblModo";
            this.lblModo.Size = new System.Drawing.Size(30, 13);
            this.lblModo.TabIndex = 10;
            this.lblModo.Text = "Modo: -";

            // xtabs
            this.xtabs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xtabs.Location = new System.Drawing.Point(0, 84);
            this.xtabs.Name = "xtabs";
            this.xtabs.SelectedTabPage = this.tabResumen;
            this.xtabs.Size = new System.Drawing.Size(1008, 545);
            this.xtabs.TabIndex = 1;
            this.xtabs.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
                this.tabResumen, this.tabIncidencias, this.tabPorResolver, this.tabAprobar, this.tabRhHoras });

            // tabResumen
            this.tabResumen.Controls.Add(this.gridResumen);
            this.tabResumen.Name = "tabResumen";
            this.tabResumen.Size = new System.Drawing.Size(1002, 517);
            this.tabResumen.Text = "1. Resumen";

            this.gridResumen.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridResumen.Location = new System.Drawing.Point(0, 0);
            this.gridResumen.MainView = this.gvResumen;
            this.gridResumen.Name = "gridResumen";
            this.gridResumen.Size = new System.Drawing.Size(1002, 517);
            this.gridResumen.TabIndex = 0;
            this.gridResumen.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gvResumen });

            this.gvResumen.GridControl = this.gridResumen;
            this.gvResumen.Name = "gvResumen";
            this.gvResumen.OptionsBehavior.Editable = false;
            this.gvResumen.OptionsView.ShowGroupPanel = false;
            this.gvResumen.RowStyle += new DevExpress.XtraGrid.Views.Grid.RowStyleEventHandler(this.gvResumen_RowStyle);

            // tabIncidencias
            this.tabIncidencias.Controls.Add(this.gridIncidencias);
            this.tabIncidencias.Name = "tabIncidencias";
            this.tabIncidencias.Size = new System.Drawing.Size(1002, 517);
            this.tabIncidencias.Text = "2. Incidencias";

            this.gridIncidencias.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridIncidencias.Location = new System.Drawing.Point(0, 0);
            this.gridIncidencias.MainView = this.gvIncidencias;
            this.gridIncidencias.Name = "gridIncidencias";
            this.gridIncidencias.Size = new System.Drawing.Size(1002, 517);
            this.gridIncidencias.TabIndex = 0;
            this.gridIncidencias.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gvIncidencias });

            this.gvIncidencias.GridControl = this.gridIncidencias;
            this.gvIncidencias.Name = "gvIncidencias";
            this.gvIncidencias.OptionsBehavior.Editable = false;
            this.gvIncidencias.OptionsView.ShowGroupPanel = false;
            this.gvIncidencias.RowStyle += new DevExpress.XtraGrid.Views.Grid.RowStyleEventHandler(this.gvIncidencias_RowStyle);

            // tabPorResolver
            this.tabPorResolver.Controls.Add(this.gridPorResolver);
            this.tabPorResolver.Controls.Add(this.pnlResolver);
            this.tabPorResolver.Name = "tabPorResolver";
            this.tabPorResolver.Size = new System.Drawing.Size(1002, 517);
            this.tabPorResolver.Text = "3. Jornadas por resolver";

            this.gridPorResolver.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridPorResolver.Location = new System.Drawing.Point(0, 0);
            this.gridPorResolver.MainView = this.gvPorResolver;
            this.gridPorResolver.Name = "gridPorResolver";
            this.gridPorResolver.Size = new System.Drawing.Size(1002, 477);
            this.gridPorResolver.TabIndex = 0;
            this.gridPorResolver.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gvPorResolver });

            this.gvPorResolver.GridControl = this.gridPorResolver;
            this.gvPorResolver.Name = "gvPorResolver";
            this.gvPorResolver.OptionsBehavior.Editable = false;
            this.gvPorResolver.OptionsView.ShowGroupPanel = false;

            this.pnlResolver.Controls.Add(this.btnReprocesar);
            this.pnlResolver.Controls.Add(this.btnVerMarcaciones);
            this.pnlResolver.Controls.Add(this.btnAsignarN);
            this.pnlResolver.Controls.Add(this.btnAsignarD);
            this.pnlResolver.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlResolver.Location = new System.Drawing.Point(0, 477);
            this.pnlResolver.Name = "pnlResolver";
            this.pnlResolver.Size = new System.Drawing.Size(1002, 40);
            this.pnlResolver.TabIndex = 1;

            this.btnAsignarD.Location = new System.Drawing.Point(12, 8);
            this.btnAsignarD.Name = "btnAsignarD";
            this.btnAsignarD.Size = new System.Drawing.Size(120, 24);
            this.btnAsignarD.TabIndex = 0;
            this.btnAsignarD.Text = "Asignar D (diurno)";
            this.btnAsignarD.Click += new System.EventHandler(this.btnAsignarD_Click);

            this.btnAsignarN.Location = new System.Drawing.Point(140, 8);
            this.btnAsignarN.Name = "btnAsignarN";
            this.btnAsignarN.Size = new System.Drawing.Size(130, 24);
            this.btnAsignarN.TabIndex = 1;
            this.btnAsignarN.Text = "Asignar N (nocturno)";
            this.btnAsignarN.Click += new System.EventHandler(this.btnAsignarN_Click);

            this.btnVerMarcaciones.Location = new System.Drawing.Point(280, 8);
            this.btnVerMarcaciones.Name = "btnVerMarcaciones";
            this.btnVerMarcaciones.Size = new System.Drawing.Size(120, 24);
            this.btnVerMarcaciones.TabIndex = 2;
            this.btnVerMarcaciones.Text = "Ver marcaciones";
            this.btnVerMarcaciones.Click += new System.EventHandler(this.btnVerMarcaciones_Click);

            this.btnReprocesar.Location = new System.Drawing.Point(408, 8);
            this.btnReprocesar.Name = "btnReprocesar";
            this.btnReprocesar.Size = new System.Drawing.Size(120, 24);
            this.btnReprocesar.TabIndex = 3;
            this.btnReprocesar.Text = "Reprocesar";
            this.btnReprocesar.Click += new System.EventHandler(this.btnReprocesar_Click);

            // tabAprobar
            this.tabAprobar.Controls.Add(this.gridAprobar);
            this.tabAprobar.Controls.Add(this.pnlAprobar);
            this.tabAprobar.Name = "tabAprobar";
            this.tabAprobar.Size = new System.Drawing.Size(1002, 517);
            this.tabAprobar.Text = "4. Horas por aprobar";

            this.gridAprobar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridAprobar.Location = new System.Drawing.Point(0, 0);
            this.gridAprobar.MainView = this.gvAprobar;
            this.gridAprobar.Name = "gridAprobar";
            this.gridAprobar.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] { this.repTipoSel });
            this.gridAprobar.Size = new System.Drawing.Size(1002, 477);
            this.gridAprobar.TabIndex = 0;
            this.gridAprobar.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gvAprobar });

            this.gvAprobar.GridControl = this.gridAprobar;
            this.gvAprobar.Name = "gvAprobar";
            this.gvAprobar.OptionsSelection.MultiSelect = true;
            this.gvAprobar.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.CheckBoxRowSelect;
            this.gvAprobar.OptionsView.ShowGroupPanel = false;

            this.repTipoSel.AutoHeight = false;
            this.repTipoSel.Items.AddRange(new object[] { "E", "S" });
            this.repTipoSel.Name = "repTipoSel";
            this.repTipoSel.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;

            this.pnlAprobar.Controls.Add(this.btnAprobar);
            this.pnlAprobar.Controls.Add(this.btnTodoS);
            this.pnlAprobar.Controls.Add(this.btnTodoE);
            this.pnlAprobar.Controls.Add(this.btnUsarSugerencia);
            this.pnlAprobar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlAprobar.Location = new System.Drawing.Point(0, 477);
            this.pnlAprobar.Name = "pnlAprobar";
            this.pnlAprobar.Size = new System.Drawing.Size(1002, 40);
            this.pnlAprobar.TabIndex = 1;

            this.btnUsarSugerencia.Location = new System.Drawing.Point(12, 8);
            this.btnUsarSugerencia.Name = "btnUsarSugerencia";
            this.btnUsarSugerencia.Size = new System.Drawing.Size(120, 24);
            this.btnUsarSugerencia.TabIndex = 0;
            this.btnUsarSugerencia.Text = "Usar sugerencia";
            this.btnUsarSugerencia.Click += new System.EventHandler(this.btnUsarSugerencia_Click);

            this.btnTodoE.Location = new System.Drawing.Point(140, 8);
            this.btnTodoE.Name = "btnTodoE";
            this.btnTodoE.Size = new System.Drawing.Size(90, 24);
            this.btnTodoE.TabIndex = 1;
            this.btnTodoE.Text = "Todo E";
            this.btnTodoE.Click += new System.EventHandler(this.btnTodoE_Click);

            this.btnTodoS.Location = new System.Drawing.Point(236, 8);
            this.btnTodoS.Name = "btnTodoS";
            this.btnTodoS.Size = new System.Drawing.Size(90, 24);
            this.btnTodoS.TabIndex = 2;
            this.btnTodoS.Text = "Todo S";
            this.btnTodoS.Click += new System.EventHandler(this.btnTodoS_Click);

            this.btnAprobar.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.btnAprobar.Appearance.Options.UseFont = true;
            this.btnAprobar.Location = new System.Drawing.Point(340, 8);
            this.btnAprobar.Name = "btnAprobar";
            this.btnAprobar.Size = new System.Drawing.Size(180, 24);
            this.btnAprobar.TabIndex = 3;
            this.btnAprobar.Text = "Aprobar seleccionadas";
            this.btnAprobar.Click += new System.EventHandler(this.btnAprobar_Click);

            // tabRhHoras
            this.tabRhHoras.Controls.Add(this.gridRhHoras);
            this.tabRhHoras.Controls.Add(this.pnlRhHoras);
            this.tabRhHoras.Name = "tabRhHoras";
            this.tabRhHoras.Size = new System.Drawing.Size(1002, 517);
            this.tabRhHoras.Text = "5. Aprobadas / RhHoras";

            this.gridRhHoras.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridRhHoras.Location = new System.Drawing.Point(0, 0);
            this.gridRhHoras.MainView = this.gvRhHoras;
            this.gridRhHoras.Name = "gridRhHoras";
            this.gridRhHoras.Size = new System.Drawing.Size(1002, 477);
            this.gridRhHoras.TabIndex = 0;
            this.gridRhHoras.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gvRhHoras });

            this.gvRhHoras.GridControl = this.gridRhHoras;
            this.gvRhHoras.Name = "gvRhHoras";
            this.gvRhHoras.OptionsBehavior.Editable = false;
            this.gvRhHoras.OptionsView.ShowGroupPanel = false;

            this.pnlRhHoras.Controls.Add(this.btnRegistrarRhHoras);
            this.pnlRhHoras.Controls.Add(this.btnPreviewRhHoras);
            this.pnlRhHoras.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlRhHoras.Location = new System.Drawing.Point(0, 477);
            this.pnlRhHoras.Name = "pnlRhHoras";
            this.pnlRhHoras.Size = new System.Drawing.Size(1002, 40);
            this.pnlRhHoras.TabIndex = 1;

            this.btnPreviewRhHoras.Location = new System.Drawing.Point(12, 8);
            this.btnPreviewRhHoras.Name = "btnPreviewRhHoras";
            this.btnPreviewRhHoras.Size = new System.Drawing.Size(150, 24);
            this.btnPreviewRhHoras.TabIndex = 0;
            this.btnPreviewRhHoras.Text = "Preview de RhHoras";
            this.btnPreviewRhHoras.Click += new System.EventHandler(this.btnPreviewRhHoras_Click);

            this.btnRegistrarRhHoras.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.btnRegistrarRhHoras.Appearance.Options.UseFont = true;
            this.btnRegistrarRhHoras.Location = new System.Drawing.Point(170, 8);
            this.btnRegistrarRhHoras.Name = "btnRegistrarRhHoras";
            this.btnRegistrarRhHoras.Size = new System.Drawing.Size(220, 24);
            this.btnRegistrarRhHoras.TabIndex = 1;
            this.btnRegistrarRhHoras.Text = "Registrar aprobadas en RhHoras";
            this.btnRegistrarRhHoras.Click += new System.EventHandler(this.btnRegistrarRhHoras_Click);

            // FrmProcesoHorasExtras
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1008, 629);
            this.Controls.Add(this.xtabs);
            this.Controls.Add(this.pnlTop);
            this.Name = "FrmProcesoHorasExtras";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Procesar Horas Extras";
            this.Load += new System.EventHandler(this.FrmProcesoHorasExtras_Load);

            ((System.ComponentModel.ISupportInitialize)(this.pnlTop)).EndInit();
            this.pnlTop.ResumeLayout(false);
            this.pnlTop.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtEmpresa.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnMes.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnAnio.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtUsuario.Properties)).EndInit();
            this.tabResumen.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gvResumen)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridResumen)).EndInit();
            this.tabIncidencias.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gvIncidencias)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridIncidencias)).EndInit();
            this.tabPorResolver.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gvPorResolver)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridPorResolver)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlResolver)).EndInit();
            this.pnlResolver.ResumeLayout(false);
            this.tabAprobar.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gvAprobar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridAprobar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repTipoSel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlAprobar)).EndInit();
            this.pnlAprobar.ResumeLayout(false);
            this.tabRhHoras.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gvRhHoras)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridRhHoras)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlRhHoras)).EndInit();
            this.pnlRhHoras.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.xtabs)).EndInit();
            this.xtabs.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
