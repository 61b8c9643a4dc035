/*
 * Lists, creates, edits the validity dates of, and deactivates links between an employee of a
 * labor company, a shared clock device and the PIN used on it, and shows clock markings that could
 * not be assigned. Filter values flow through Refrescar into one query whose table fills the grid.
 * The focused grid row or a pending marking is turned into a Prefill that seeds the nested editor
 * dialog, and that dialog saves through the same data-access object. The catalogs loaded on Load
 * are kept in fields and passed to every nested dialog, so they must load before any dialog opens.
 * Each dialog that closes with OK, and the pending-markings dialog whenever it closes, makes the
 * main grid query again.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using Entidades;
using DevExpress.XtraGrid;

namespace AplicacionContable.RecursosHumanos
{
    /// <summary>
    /// Enrolamiento de relojes compartidos (multiempresa).
    /// Un dispositivo se comparte entre empresas: el PIN no identifica solo a la empresa laboral.
    /// Este modulo:
    ///   1) Busca vinculos por empresa LABORAL + empresa RELOJ + dispositivo + codigo/PIN y
    ///      muestra el vinculo (codigo interno, PIN, fechas, activo).
    ///   2) Crea vinculos nuevos.
    ///   3) Modifica la vigencia de un vinculo existente.
    ///   4) Desactiva (cierra) vinculos sin borrar.
    ///   5) Muestra marcaciones pendientes de la empresa actual y permite resolver una
    ///      creando el vinculo correspondiente.
    /// </summary>
    public class FrmEnrolamientoRelojEmpresa : XtraForm
    {
        /// <summary>
        /// Single data-access instance, also handed to the editor and pending-markings dialogs so
        /// all of them query and save through the same object.
        /// </summary>
        private readonly RhEmpleadoEnrolamientoEmpresa _en = new RhEmpleadoEnrolamientoEmpresa();
        /// <summary>
        /// Company catalog shared by both company lookups and passed to every editor; it stays null
        /// if CargarCombos fails.
        /// </summary>
        private DataTable _empresas;
        private DataTable _dispositivos;

        private readonly LookUpEdit luEmpLaboral = new LookUpEdit();
        private readonly LookUpEdit luEmpReloj = new LookUpEdit();
        private readonly LookUpEdit luDispositivo = new LookUpEdit();
        private readonly TextEdit txtEmpleado = new TextEdit();
        private readonly TextEdit txtPin = new TextEdit();
        private readonly CheckEdit chkSoloActivos = new CheckEdit();
        private readonly DateEdit deFechaConsulta = new DateEdit();
        private readonly SimpleButton btnRefrescar = new SimpleButton();
        private readonly SimpleButton btnNuevo = new SimpleButton();
        private readonly SimpleButton btnEditar = new SimpleButton();
        private readonly SimpleButton btnDesactivar = new SimpleButton();
        private readonly SimpleButton btnVerPendientes = new SimpleButton();
        private readonly SimpleButton btnResolver = new SimpleButton();
        private readonly GridControl grid = new GridControl();
        private readonly GridView gv = new GridView();
        private readonly LabelControl lblInfo = new LabelControl();

        public FrmEnrolamientoRelojEmpresa()
        {
            Text = "Enrolamiento de relojes compartidos";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(1200, 680);

            ConstruirControles();
            // Catalogs load before the first query so the shared tables are filled before any
            // button can open an editor that needs them.
            Load += (_, __) => { CargarCombos(); Refrescar(); };
        }

        private void ConstruirControles()
        {
            // --- Filtros superiores --------------------------------------
            PanelControl filtros = new PanelControl { Dock = DockStyle.Top, Height = 92 };
            // The top panel is added first and the grid last; together with grid.BringToFront
            // below, this lets the Fill-docked grid take only the space left between the top and
            // bottom panels.
            Controls.Add(filtros);

            LabelControl l1 = new LabelControl { Text = "Empresa laboral", Location = new Point(10, 10) };
            luEmpLaboral.Location = new Point(110, 6); luEmpLaboral.Size = new Size(190, 22);
            ConfigLookup(luEmpLaboral, "codempresa", "nombre");

            LabelControl l2 = new LabelControl { Text = "Empresa reloj", Location = new Point(10, 38) };
            luEmpReloj.Location = new Point(110, 34); luEmpReloj.Size = new Size(190, 22);
            ConfigLookup(luEmpReloj, "codempresa", "nombre");

            LabelControl l3 = new LabelControl { Text = "Dispositivo", Location = new Point(315, 10) };
            luDispositivo.Location = new Point(390, 6); luDispositivo.Size = new Size(260, 22);
            ConfigLookup(luDispositivo, "DispositivoId", "Descripcion");

            LabelControl l4 = new LabelControl { Text = "Empleado", Location = new Point(315, 38) };
            txtEmpleado.Location = new Point(390, 34); txtEmpleado.Size = new Size(70, 22);
            // Caps the typed employee code at five characters; the text is trimmed and passed as
            // the employee filter in Refrescar.
            txtEmpleado.Properties.MaxLength = 5;

            LabelControl l5 = new LabelControl { Text = "PIN", Location = new Point(475, 38) };
            txtPin.Location = new Point(505, 34); txtPin.Size = new Size(90, 22);
            txtPin.Properties.MaxLength = 30;

            LabelControl l6 = new LabelControl { Text = "Fecha consulta", Location = new Point(665, 10) };
            deFechaConsulta.Location = new Point(760, 6); deFechaConsulta.Size = new Size(120, 22);
            // Starts empty so Refrescar sends a null query date until the user picks one.
            deFechaConsulta.Properties.NullDate = null; deFechaConsulta.EditValue = null;

            chkSoloActivos.Text = "Solo activos"; chkSoloActivos.Location = new Point(665, 36); chkSoloActivos.Size = new Size(110, 22);
            // Checked by default, so the first query sends 1 for the active-only flag.
            chkSoloActivos.Checked = true;

            btnRefrescar.Text = "1) Refrescar"; btnRefrescar.Location = new Point(900, 6); btnRefrescar.Size = new Size(140, 24);
            btnNuevo.Text = "2) Nuevo vinculo"; btnNuevo.Location = new Point(1045, 6); btnNuevo.Size = new Size(140, 24);
            btnEditar.Text = "3) Editar vigencia"; btnEditar.Location = new Point(900, 34); btnEditar.Size = new Size(140, 24);
            btnDesactivar.Text = "4) Desactivar vinculo"; btnDesactivar.Location = new Point(1045, 34); btnDesactivar.Size = new Size(140, 24);
            btnVerPendientes.Text = "5) Ver pendientes"; btnVerPendientes.Location = new Point(900, 62); btnVerPendientes.Size = new Size(140, 24);
            btnResolver.Text = "6) Resolver pendientes"; btnResolver.Location = new Point(1045, 62); btnResolver.Size = new Size(140, 24);

            // Each button runs one action; every action that changes data ends by calling
            // Refrescar, so the grid reflects the change.
            btnRefrescar.Click += (_, __) => Refrescar();
            btnNuevo.Click += (_, __) => NuevoVinculo(null);
            btnEditar.Click += (_, __) => EditarVigencia();
            btnDesactivar.Click += (_, __) => DesactivarVinculo();
            btnVerPendientes.Click += (_, __) => VerPendientes();
            btnResolver.Click += (_, __) => VerPendientes();

            filtros.Controls.AddRange(new Control[] {
                l1, luEmpLaboral, l2, luEmpReloj, l3, luDispositivo, l4, txtEmpleado, l5, txtPin,
                l6, deFechaConsulta, chkSoloActivos,
                btnRefrescar, btnNuevo, btnEditar, btnDesactivar, btnVerPendientes, btnResolver
            });

            // --- Grilla -------------------------------------------------
            // Mantener panel fijo de confirmaciones abajo para evitar clipping real en Windows.
            PanelControl confirmaciones = new PanelControl { Dock = DockStyle.Bottom, Height = 24 };
            lblInfo.Dock = DockStyle.Fill; lblInfo.AutoSizeMode = LabelAutoSizeMode.None;
            confirmaciones.Controls.Add(lblInfo);
            Controls.Add(confirmaciones);

            grid.Dock = DockStyle.Fill;
            grid.MainView = gv;
            grid.ViewCollection.Add(gv);
            Controls.Add(grid);
            grid.BringToFront();
            gv.OptionsView.ColumnAutoWidth = false;
            gv.OptionsBehavior.Editable = false;
            gv.OptionsSelection.MultiSelect = false;
        }

        /// <summary>
        /// Applies the shared lookup setup; with nothing selected the editor shows "(todas)" and
        /// its EditValue stays null, which ToInt turns into 0.
        /// </summary>
        private static void ConfigLookup(LookUpEdit lu, string valueMember, string displayMember)
        {
            lu.Properties.ValueMember = valueMember;
            lu.Properties.DisplayMember = displayMember;
            lu.Properties.NullText = "(todas)";
            lu.Properties.ShowHeader = false;
            lu.Properties.DropDownRows = 14;
        }

        private void CargarCombos()
        {
            try
            {
                // Both catalogs load inside one try, so a failure on either leaves the lookups
                // without data and shows a warning instead of closing the form.
                _empresas = _en.ObtenerEmpresas();
                _dispositivos = _en.ObtenerDispositivos();
                luEmpLaboral.Properties.DataSource = _empresas;
                // The same table backs both company lookups, so the labor company and the clock
                // company are chosen from one list.
                luEmpReloj.Properties.DataSource = _empresas;
                luDispositivo.Properties.DataSource = _dispositivos;
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show("No se pudieron cargar los catalogos: " + ex.Message, "Enrolamiento", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Reads every filter, sends them to Consultar, and rebinds the grid with the result; an
        /// error shows a message and leaves the previous grid contents in place.
        /// </summary>
        private void Refrescar()
        {
            try
            {
                // An unselected lookup has a null EditValue, so ToInt sends 0 for that filter; for
                // example, with only a device chosen the call gets 0, 0 and that device's id.
                int empLab = ToInt(luEmpLaboral.EditValue);
                int empRel = ToInt(luEmpReloj.EditValue);
                int disp = ToInt(luDispositivo.EditValue);
                string emp = (txtEmpleado.Text ?? "").Trim();
                string pin = (txtPin.Text ?? "").Trim();
                // The check box is sent as an integer, 1 when checked and 0 otherwise.
                int soloActivos = chkSoloActivos.Checked ? 1 : 0;
                // Only the date part is sent, so a query date keeps no time of day; an empty
                // editor sends null.
                DateTime? fecha = deFechaConsulta.EditValue == null ? null : (DateTime?)deFechaConsulta.DateTime.Date;

                DataTable dt = _en.Consultar(empLab, empRel, disp, emp, pin, soloActivos, fecha);
                grid.DataSource = dt;
                gv.BestFitColumns();
                // The id column is hidden but still in the row, where the edit and deactivate
                // actions read it.
                if (gv.Columns["EnrolamientoId"] != null) gv.Columns["EnrolamientoId"].Visible = false;
                // Both validity columns are shown as day/month/year when the result contains them.
                foreach (string c in new[] { "fechaDesde", "fechaHasta" })
                {
                    if (gv.Columns[c] != null) { gv.Columns[c].DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime; gv.Columns[c].DisplayFormat.FormatString = "dd/MM/yyyy"; }
                }
                // A null table is counted as zero links, so the label reads "0 vinculo(s).".
                lblInfo.Text = (dt == null ? 0 : dt.Rows.Count) + " vinculo(s).";
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show("Error al consultar: " + ex.Message, "Enrolamiento", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Opens the editor in new mode by passing id 0; a null prefill leaves the editor defaults,
        /// and a prefill from a pending marking seeds the device, PIN and dates.
        /// </summary>
        private void NuevoVinculo(FrmVinculoEditor.Prefill prefill)
        {
            using (FrmVinculoEditor f = new FrmVinculoEditor(_en, _empresas, _dispositivos, prefill, 0))
            {
                // The grid queries again only when the editor closes with OK, which happens only
                // after a successful save.
                if (f.ShowDialog(this) == DialogResult.OK) Refrescar();
            }
        }

        private void EditarVigencia()
        {
            // Requires a focused row; with none a notice is shown and nothing opens.
            DataRow r = gv.GetFocusedDataRow();
            if (r == null) { XtraMessageBox.Show("Seleccione un vinculo.", "Aviso"); return; }
            // Copies the focused link into a Prefill with Bloqueado set, so the editor locks
            // company, employee, device and PIN and only the dates and observation can change.
            FrmVinculoEditor.Prefill pre = new FrmVinculoEditor.Prefill
            {
                EmpresaLaboral = ToInt(r["EmpresaLaboral"]),
                DispositivoId = ToInt(r["DispositivoId"]),
                Codempleado = r["codempleado"].ToString(),
                Pin = r["PinEnReloj"].ToString(),
                FechaDesde = Convert.ToDateTime(r["fechaDesde"]),
                FechaHasta = Convert.ToDateTime(r["fechaHasta"]),
                Observacion = r["observacion"].ToString(),
                Bloqueado = true
            };
            // Passing the hidden EnrolamientoId above 0 switches the editor to edit mode, so its
            // save updates this link instead of creating one.
            using (FrmVinculoEditor f = new FrmVinculoEditor(_en, _empresas, _dispositivos, pre, ToInt(r["EnrolamientoId"])))
            {
                if (f.ShowDialog(this) == DialogResult.OK) Refrescar();
            }
        }

        private void DesactivarVinculo()
        {
            DataRow r = gv.GetFocusedDataRow();
            if (r == null) { XtraMessageBox.Show("Seleccione un vinculo.", "Aviso"); return; }
            // A link whose activo value is 0 is rejected before asking for confirmation; ToInt
            // also turns a null activo into 0.
            if (ToInt(r["activo"]) == 0)
            {
                XtraMessageBox.Show("El vinculo ya esta inactivo.", "Aviso"); return;
            }
            // Any answer other than Yes stops here without calling the data layer.
            if (XtraMessageBox.Show("Se desactivara el vinculo (no se borra, se cierra la vigencia). Continuar?", "Desactivar", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            // The reason stays empty if the text dialog is cancelled; deactivation still goes
            // ahead with an empty reason.
            string motivo = "";
            using (FrmPedirTextoLocal f = new FrmPedirTextoLocal("Motivo (opcional):"))
            {
                if (f.ShowDialog(this) == DialogResult.OK) motivo = f.Texto;
            }
            try
            {
                // The reply row is checked only when present: a null reply shows no message and
                // the grid just refreshes.
                DataRow resp = _en.Desactivar(ToInt(r["EnrolamientoId"]), Usuario(), motivo);
                // A reply whose estado is not "OK" shows its mensaje as a warning; the grid is
                // refreshed either way.
                if (resp != null && resp["estado"].ToString() != "OK")
                    XtraMessageBox.Show(resp["mensaje"].ToString(), "Desactivar", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Refrescar();
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show("Error: " + ex.Message, "Error");
            }
        }

        /// <summary>
        /// Opens the pending-markings dialog and queries again after it closes whatever its result,
        /// since links may have been created from it.
        /// </summary>
        private void VerPendientes()
        {
            using (FrmPendientesReloj f = new FrmPendientesReloj(this, _en, _empresas, _dispositivos))
            {
                f.ShowDialog(this);
            }
            Refrescar();
        }

        /// <summary>
        /// Entry point the pending-markings dialog uses to open the new-link editor with a prefill
        /// built from a marking.
        /// </summary>
        internal void ResolverDesdePendiente(FrmVinculoEditor.Prefill prefill)
        {
            NuevoVinculo(prefill);
        }

        // ------------------------------------------------------------------
        // Editor de vinculo (prefill opcional, modo edicion opcional)
        // ------------------------------------------------------------------
        internal class FrmVinculoEditor : XtraForm
        {
            /// <summary>
            /// Data-access object received from the owner form; the editor does not create its own.
            /// </summary>
            private readonly RhEmpleadoEnrolamientoEmpresa _en;
            /// <summary>
            /// Zero means a new link and a positive value means the link being edited; Guardar
            /// passes it through unchanged.
            /// </summary>
            private readonly int _enrolamientoId;
            private readonly LookUpEdit luEmp = new LookUpEdit();
            private readonly LookUpEdit luEmpleado = new LookUpEdit();
            /// <summary>
            /// Bound to the device catalog from the owner; its value is sent to the save as an
            /// integer id.
            /// </summary>
            private readonly LookUpEdit luDisp = new LookUpEdit();
            private readonly TextEdit txtPin = new TextEdit();
            private readonly DateEdit deDesde = new DateEdit();
            private readonly DateEdit deHasta = new DateEdit();
            private readonly MemoEdit txtObs = new MemoEdit();

            // Prefill para pasar empleado/PIN/dispositivo desde la edicion o desde pendientes
            internal class Prefill
            {
                /// <summary>
                /// Zero in either integer means not supplied, and the editor then leaves that
                /// lookup empty.
                /// </summary>
                public int EmpresaLaboral, DispositivoId;
                public string Codempleado = "";
                public string Pin = "";
                /// <summary>
                /// A null date keeps the editor's default, today for the start and the far-future
                /// value for the end.
                /// </summary>
                public DateTime? FechaDesde, FechaHasta;
                public string Observacion = "";
                /// <summary>
                /// When true, the constructor disables the company, employee, device and PIN
                /// editors.
                /// </summary>
                public bool Bloqueado;
            }

            public FrmVinculoEditor(RhEmpleadoEnrolamientoEmpresa en, DataTable empresas, DataTable dispositivos, Prefill pre, int enrolamientoId)
            {
                _en = en; _enrolamientoId = enrolamientoId;
                // The window title follows the id: above 0 it is the edit-validity caption,
                // otherwise the new-link caption.
                Text = enrolamientoId > 0 ? "Editar vigencia del vinculo" : "Nuevo vinculo de reloj compartido";
                StartPosition = FormStartPosition.CenterParent;
                ClientSize = new Size(520, 330);
                FormBorderStyle = FormBorderStyle.FixedDialog; MaximizeBox = false; MinimizeBox = false;

                Add("Empresa laboral", 12, luEmp, 150, 8, 340); ConfigLookup(luEmp, "codempresa", "nombre");
                // NullText is set after ConfigLookup so this dialog shows "(elija)" instead of
                // "(todas)".
                luEmp.Properties.DataSource = empresas; luEmp.Properties.NullText = "(elija)";

                Add("Empleado", 44, luEmpleado, 150, 40, 340); ConfigLookup(luEmpleado, "codempleado", "Descripcion");
                // Has no data source here; CargarEmpleados fills it once a labor company is
                // chosen.
                luEmpleado.Properties.NullText = "(elija)";

                Add("Dispositivo", 76, luDisp, 150, 72, 340); ConfigLookup(luDisp, "DispositivoId", "Descripcion");
                luDisp.Properties.DataSource = dispositivos; luDisp.Properties.NullText = "(elija)";

                Add("PIN en reloj", 108, txtPin, 150, 104, 120); txtPin.Properties.MaxLength = 30;
                Add("Vigencia desde", 140, deDesde, 150, 136, 120);
                Add("Vigencia hasta", 172, deHasta, 150, 168, 120);
                Add("Observacion", 204, txtObs, 150, 200, 340); txtObs.Height = 60;

                SimpleButton btnGuardar = new SimpleButton { Text = "Guardar", Location = new Point(300, 280), Size = new Size(90, 26) };
                SimpleButton btnCancelar = new SimpleButton { Text = "Cancelar", Location = new Point(400, 280), Size = new Size(90, 26) };
                btnGuardar.Click += (_, __) => Guardar();
                btnCancelar.Click += (_, __) => { DialogResult = DialogResult.Cancel; Close(); };
                Controls.Add(btnGuardar); Controls.Add(btnCancelar);

                // The handler is attached before the prefill is applied, so setting the company
                // below already reloads the employee list.
                luEmp.EditValueChanged += (_, __) => CargarEmpleados();

                // vigencia por defecto
                deDesde.DateTime = DateTime.Today;
                // Default end of validity is a far-future date, so a new link stays open-ended
                // unless the user or a prefill sets another end.
                deHasta.DateTime = new DateTime(2999, 12, 31);

                if (pre != null)
                {
                    // A company of 0 in the prefill, as sent from a pending marking, leaves the
                    // lookup empty for the user to pick.
                    if (pre.EmpresaLaboral > 0) luEmp.EditValue = pre.EmpresaLaboral;
                    // Explicit load so the employee list matches the current company before the
                    // employee value is assigned on the next line.
                    CargarEmpleados();
                    if (!string.IsNullOrEmpty(pre.Codempleado)) luEmpleado.EditValue = pre.Codempleado;
                    if (pre.DispositivoId > 0) luDisp.EditValue = pre.DispositivoId;
                    txtPin.Text = pre.Pin ?? "";
                    if (pre.FechaDesde.HasValue) deDesde.DateTime = pre.FechaDesde.Value;
                    if (pre.FechaHasta.HasValue) deHasta.DateTime = pre.FechaHasta.Value;
                    txtObs.Text = pre.Observacion ?? "";
                    // Only the identifying fields are disabled; the dates and observation stay
                    // editable.
                    if (pre.Bloqueado) { luEmp.Enabled = false; luEmpleado.Enabled = false; luDisp.Enabled = false; txtPin.Enabled = false; }
                }
            }

            /// <summary>
            /// Rebuilds the employee list for the chosen labor company; with no company (ToInt
            /// gives 0) the list is cleared without calling the data layer.
            /// </summary>
            private void CargarEmpleados()
            {
                int empLab = ToInt(luEmp.EditValue);
                // Keeps the current employee so that a reload does not drop a prefilled or already
                // chosen value.
                object prev = luEmpleado.EditValue;
                luEmpleado.Properties.DataSource = empLab > 0 ? _en.ObtenerEmpleados(empLab) : null;
                // Restoring the value after the data source changes lets the lookup show the
                // employee again when it exists in the new list.
                luEmpleado.EditValue = prev;
            }

            /// <summary>
            /// Places a caption at x 12 and row y, then the editor at the given position and width;
            /// every row in this dialog is built through here.
            /// </summary>
            private void Add(string label, int y, Control c, int cx, int cy, int cw)
            {
                Controls.Add(new LabelControl { Text = label, Location = new Point(12, y) });
                c.Location = new Point(cx, cy); c.Width = cw; Controls.Add(c);
            }

            /// <summary>
            /// Validates, then saves through the data layer; the dialog closes with OK only when
            /// the reply estado is "OK", which is what makes the caller refresh.
            /// </summary>
            private void Guardar()
            {
                int empLab = ToInt(luEmp.EditValue);
                string codEmp = luEmpleado.EditValue == null ? "" : luEmpleado.EditValue.ToString();
                int disp = ToInt(luDisp.EditValue);
                // The PIN is trimmed, so a PIN made only of spaces counts as empty and is
                // rejected.
                string pin = (txtPin.Text ?? "").Trim();
                // Company and device must be positive and employee and PIN non-empty; any miss
                // shows one combined notice and stops.
                if (empLab <= 0 || string.IsNullOrEmpty(codEmp) || disp <= 0 || pin == "")
                { XtraMessageBox.Show("Empresa, empleado, dispositivo y PIN son obligatorios.", "Aviso"); return; }
                // Only the date parts are compared, so equal start and end dates pass as a one-day
                // validity.
                if (deHasta.DateTime.Date < deDesde.DateTime.Date)
                { XtraMessageBox.Show("La vigencia 'hasta' no puede ser menor que 'desde'.", "Aviso"); return; }

                try
                {
                    // The same call serves both modes; _enrolamientoId tells the data layer
                    // whether to insert or update, and both dates are sent without time.
                    DataRow resp = _en.Guardar(_enrolamientoId, empLab, disp, codEmp, pin,
                        deDesde.DateTime.Date, deHasta.DateTime.Date, Usuario(), (txtObs.Text ?? "").Trim());
                    // A null reply is reported as an error and the dialog stays open.
                    if (resp == null) { XtraMessageBox.Show("Sin respuesta del procedimiento.", "Error"); return; }
                    string estado = resp["estado"].ToString();
                    string msg = resp["mensaje"].ToString();
                    // A reply other than "OK" shows the data layer's message and keeps the dialog
                    // open so the user can correct the values.
                    if (estado != "OK") { XtraMessageBox.Show(msg, "No se pudo guardar", MessageBoxButtons.OK, MessageBoxIcon.Warning); return; }
                    DialogResult = DialogResult.OK;
                    Close();
                }
                catch (Exception ex)
                {
                    XtraMessageBox.Show("Error: " + ex.Message, "Error");
                }
            }
        }

        // ------------------------------------------------------------------
        // Pendientes de digitacion
        // ------------------------------------------------------------------
        internal class FrmPendientesReloj : XtraForm
        {
            /// <summary>
            /// States that count as pending; they are joined into the IN list of the row filter,
            /// for example "Estado IN ('SIN_VINCULAR','AMBIGUA', ...)".
            /// </summary>
            private static readonly string[] EstadosPendientes = new[] { "SIN_VINCULAR", "AMBIGUA", "SIN_DISPOSITIVO", "VINCULO_VENCIDO", "EMPLEADO_INACTIVO", "DISPOSITIVO_DESCONOCIDO", "ESTADO_INVALIDO" };
            /// <summary>
            /// The main form, used to open the new-link editor when a marking is resolved.
            /// </summary>
            private readonly FrmEnrolamientoRelojEmpresa _owner;
            /// <summary>
            /// Own routing object, used both for the preview query and for reprocessing.
            /// </summary>
            private readonly RhMarcacionEnrutamiento _rut = new RhMarcacionEnrutamiento();
            private readonly SpinEdit spMes = new SpinEdit();
            private readonly SpinEdit spAnio = new SpinEdit();
            private readonly GridControl grid = new GridControl();
            private readonly GridView gv = new GridView();
            private readonly LabelControl lbl = new LabelControl();

            public FrmPendientesReloj(FrmEnrolamientoRelojEmpresa owner, RhEmpleadoEnrolamientoEmpresa en, DataTable empresas, DataTable dispositivos)
            {
                _owner = owner;
                // The title shows the current company code read when the dialog is built.
                Text = "Marcaciones pendientes - empresa " + EmpresaActual();
                StartPosition = FormStartPosition.CenterParent;
                ClientSize = new Size(1000, 560);

                PanelControl filtros = new PanelControl { Dock = DockStyle.Top, Height = 40 };
                Controls.Add(filtros);
                filtros.Controls.Add(new LabelControl { Text = "Mes", Location = new Point(10, 12) });
                // Month is limited to 1 through 12 and starts at the current month.
                spMes.Location = new Point(40, 8); spMes.Size = new Size(55, 22); spMes.Properties.MinValue = 1; spMes.Properties.MaxValue = 12; spMes.Value = DateTime.Today.Month;
                filtros.Controls.Add(spMes);
                filtros.Controls.Add(new LabelControl { Text = "Anio", Location = new Point(105, 12) });
                // Year is limited to 2020 through 2100 and starts at the current year.
                spAnio.Location = new Point(135, 8); spAnio.Size = new Size(70, 22); spAnio.Properties.MinValue = 2020; spAnio.Properties.MaxValue = 2100; spAnio.Value = DateTime.Today.Year;
                filtros.Controls.Add(spAnio);
                SimpleButton btnRef = new SimpleButton { Text = "Refrescar", Location = new Point(220, 7), Size = new Size(100, 24) };
                SimpleButton btnReproc = new SimpleButton { Text = "Reprocesar", Location = new Point(325, 7), Size = new Size(100, 24) };
                SimpleButton btnResolver = new SimpleButton { Text = "Resolver seleccionada", Location = new Point(430, 7), Size = new Size(160, 24) };
                btnRef.Click += (_, __) => Cargar();
                btnReproc.Click += (_, __) => Reprocesar();
                btnResolver.Click += (_, __) => Resolver();
                filtros.Controls.AddRange(new Control[] { btnRef, btnReproc, btnResolver });

                PanelControl confirmaciones = new PanelControl { Dock = DockStyle.Bottom, Height = 24 };
                lbl.Dock = DockStyle.Fill;
                confirmaciones.Controls.Add(lbl);
                Controls.Add(confirmaciones);

                grid.Dock = DockStyle.Fill;
                grid.MainView = gv;
                grid.ViewCollection.Add(gv);
                Controls.Add(grid);
                grid.BringToFront();
                gv.OptionsView.ColumnAutoWidth = false;
                gv.OptionsBehavior.Editable = false;
                // Tints every data row whose Estado is neither "ASIGNADA" nor "EMPRESA_DISTINTA";
                // negative handles, which are not data rows, are skipped.
                gv.RowStyle += (s, e) =>
                {
                    if (e.RowHandle < 0) return;
                    object est = gv.GetRowCellValue(e.RowHandle, "Estado");
                    if (est != null && est.ToString() != "ASIGNADA" && est.ToString() != "EMPRESA_DISTINTA")
                    { e.Appearance.BackColor = Color.MistyRose; e.Appearance.Options.UseBackColor = true; }
                };

                Load += (_, __) => Cargar();
            }

            /// <summary>
            /// Loads the preview for the current company and the chosen month and year, keeps the
            /// unpromoted rows in a pending state, and binds a copy of them to the grid.
            /// </summary>
            private void Cargar()
            {
                try
                {
                    DataSet ds = _rut.ObtenerPreview(EmpresaActual(), (int)spMes.Value, (int)spAnio.Value);
                    // Only the second table of the preview is used; if the DataSet is null or has
                    // fewer than two tables, an empty table is shown instead.
                    DataView dv = new DataView(ds != null && ds.Tables.Count > 1 ? ds.Tables[1] : new DataTable());
                    // A row is kept when Promovida is 0 and its Estado is one of the pending
                    // states.
                    string sql = "Promovida = 0 AND Estado IN ('" + string.Join("','", EstadosPendientes) + "')";
                    try { dv.RowFilter = sql; } catch { }
                    // ToTable copies the filtered rows into a new table, so the grid holds only
                    // those rows and GetFocusedDataRow returns rows of that copy.
                    grid.DataSource = dv.ToTable();
                    gv.BestFitColumns();
                    if (gv.Columns["FechaHora"] != null) { gv.Columns["FechaHora"].DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime; gv.Columns["FechaHora"].DisplayFormat.FormatString = "dd/MM/yyyy HH:mm"; }
                    if (gv.Columns["id"] != null) gv.Columns["id"].Visible = false;
                    // Counts the rows bound to the grid view, not the rows of the whole preview.
                    lbl.Text = gv.RowCount + " marcacion(es) pendiente(s).";
                }
                catch (Exception ex)
                {
                    XtraMessageBox.Show("Error: " + ex.Message, "Pendientes");
                }
            }

            private void Reprocesar()
            {
                // Reprocesses the current company for the chosen month and year, then reloads the
                // list so the new states show; an error skips the reload.
                try { _rut.Reprocesar(EmpresaActual(), 0, "", (int)spMes.Value, (int)spAnio.Value); Cargar(); }
                catch (Exception ex) { XtraMessageBox.Show("Error: " + ex.Message, "Reprocesar"); }
            }

            /// <summary>
            /// Builds a prefill from the focused marking and opens the owner's new-link editor,
            /// then reloads the list whether or not a link was saved.
            /// </summary>
            private void Resolver()
            {
                DataRow r = gv.GetFocusedDataRow();
                if (r == null) { XtraMessageBox.Show("Seleccione una marcacion.", "Aviso"); return; }

                // Prefill para el editor de vinculo: dispositivo, PIN y fecha sugerida
                // la empresa laboral se elige en el editor (puede ser distinta a la del usuario)
                FrmVinculoEditor.Prefill pre = new FrmVinculoEditor.Prefill
                {
                    DispositivoId = ToInt(r["Dispositivo"]),
                    Pin = r["Pin"].ToString(),
                    FechaDesde = r["FechaHora"] == DBNull.Value ? DateTime.Today : Convert.ToDateTime(r["FechaHora"]).Date,
                    FechaHasta = new DateTime(2999, 12, 31)
                };
                // The call blocks until the editor closes, so Cargar runs afterwards and shows the
                // states as they are then.
                _owner.ResolverDesdePendiente(pre);
                Cargar();
            }
        }

        // Dialogo simple que pide un texto (motivo)
        internal class FrmPedirTextoLocal : XtraForm
        {
            /// <summary>
            /// Stays empty unless the user presses OK, so a cancelled dialog returns an empty
            /// string and never null.
            /// </summary>
            public string Texto { get; private set; }
            public FrmPedirTextoLocal(string label)
            {
                Texto = "";
                Text = label;
                StartPosition = FormStartPosition.CenterParent;
                ClientSize = new Size(380, 110);
                FormBorderStyle = FormBorderStyle.FixedDialog;
                TextEdit txt = new TextEdit { Location = new Point(12, 36), Size = new Size(356, 22) };
                SimpleButton btn = new SimpleButton { Text = "OK", Location = new Point(200, 70), Size = new Size(80, 25) };
                SimpleButton btnC = new SimpleButton { Text = "Cancelar", Location = new Point(285, 70), Size = new Size(80, 25) };
                // The typed text is copied only on OK; closing with Cancel or the window button
                // keeps the empty value.
                btn.Click += (_, __) => { Texto = txt.Text; DialogResult = DialogResult.OK; Close(); };
                btnC.Click += (_, __) => { DialogResult = DialogResult.Cancel; Close(); };
                Controls.AddRange(new Control[] { new LabelControl { Text = label, Location = new Point(12, 12) }, txt, btn, btnC });
            }
        }

        // ------------------------------------------------------------------
        // Utilidades
        // ------------------------------------------------------------------
        internal static int ToInt(object o) { return (o == null || o == DBNull.Value) ? 0 : Convert.ToInt32(o); }
        /// <summary>
        /// A null global user name is turned into an empty string before it reaches the data layer.
        /// </summary>
        internal static string Usuario() { return VariablesGlobales.Usuario ?? ""; }
        /// <summary>
        /// Company code of the current session, used to scope the pending markings and
        /// reprocessing.
        /// </summary>
        internal static int EmpresaActual() { return VariablesGlobales.CodEmpresa; }

    }
}
