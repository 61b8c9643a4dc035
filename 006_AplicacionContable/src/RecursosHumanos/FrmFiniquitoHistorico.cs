/*
 * Windows form that records an employee's earlier employment relation and runs the settlement acta
 * built on it. The steps run in order: save the relation, fill or calculate the rubros, choose a
 * loan or mark none, save a draft or generate, then post and pay, revert, or void. Every read and
 * write goes through one RhFiniquitoHistorico instance. After each write the form reloads the
 * acta, the loans and the history from it, so the screen shows stored state. The handlers share
 * _idRelacion, _idActa, _estadoActa and the loan-choice fields, and _cargando silences change
 * handlers while code fills editors. Totals are recomputed live as amounts change.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Entidades;
using System;
using System.Data;
using System.Windows.Forms;

namespace AplicacionContable.RecursosHumanos
{
    /// <summary>
    /// Proceso de finiquito HISTORICO sobre una relacion laboral ANTERIOR.
    /// </summary>
    public partial class FrmFiniquitoHistorico : XtraForm
    {
        /// <summary>
        /// Read once when the form is created, so every query and write in this form uses that
        /// company code even if the global changes later.
        /// </summary>
        private readonly int _codEmpresa = VariablesGlobales.CodEmpresa;
        private string _codEmpleado = "";
        private string _nombreEmpleado = "";
        /// <summary>
        /// Only shown in the warning label in Load; the form never writes the employee's status
        /// anywhere.
        /// </summary>
        private string _statusEmpleado = "";

        /// <summary>
        /// The single data-access object behind every list, calculation and write in the form.
        /// </summary>
        private readonly RhFiniquitoHistorico _ent = new RhFiniquitoHistorico();

        /// <summary>
        /// 0 means no relation saved yet; GuardarActa refuses to save an acta while it is 0, and
        /// both save buttons stay disabled.
        /// </summary>
        private int _idRelacion = 0;
        /// <summary>
        /// 0 means a new, unsaved acta. It is set by GuardarActa or by picking a row in
        /// gridViewActas, and it is passed to ListarPrestamos and Bitacora.
        /// </summary>
        private int _idActa = 0;
        /// <summary>
        /// Stored status as read by RecargarActa; ActualizarBotones compares it with BORRADOR,
        /// GENERADO, REVERTIDO, CONTABILIZADO, PAGADO and ANULADO, and empty means no acta is
        /// loaded.
        /// </summary>
        private string _estadoActa = "";
        /// <summary>
        /// Amount deducted for the chosen loan: the row's saldoActual when picked in the grid, or
        /// the acta's stored descuentoPrestamo when an acta is reloaded.
        /// </summary>
        private decimal _saldoPrestamo = 0m;
        private int _cuotasPrestamo = 0;
        /// <summary>
        /// Three-way choice: -1 means nothing decided and saving is blocked, 0 means an explicit
        /// 'sin prestamo', and a positive value is the chosen loan code. Only positive values add
        /// _saldoPrestamo to the deductions.
        /// </summary>
        private int _codigoPrestamo = -1;         // SIN eleccion

        /// <summary>
        /// True while code fills editors or rebinds grids. The EditValueChanged, CheckedChanged and
        /// FocusedRowChanged handlers then return at once, so the change is not taken as a user
        /// choice and totals are not redrawn.
        /// </summary>
        private bool _cargando = false;

        /// <summary>
        /// Operation ids sent with each write. A click creates one only when the field is Empty,
        /// and clears it after success. _opPago and _opReversa keep their value when the call
        /// throws, so the next attempt sends the same id.
        /// </summary>
        private Guid _opRelacion = Guid.Empty;
        private Guid _opActa = Guid.Empty;
        private Guid _opPago = Guid.Empty;
        private Guid _opReversa = Guid.Empty;

        public FrmFiniquitoHistorico()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Load reads these fields, so this must be called before the form is shown. Otherwise the
        /// labels stay blank and the acta and loan lists are queried with an empty employee code.
        /// Null arguments become empty strings.
        /// </summary>
        public void SetEmpleado(string codEmpleado, string nombreEmpleado, string statusEmpleado)
        {
            _codEmpleado = codEmpleado ?? "";
            _nombreEmpleado = nombreEmpleado ?? "";
            _statusEmpleado = statusEmpleado ?? "";
        }

        /// <summary>
        /// Null globals become empty strings, so the user and machine passed to every write are
        /// never null.
        /// </summary>
        private static string Usuario { get { return VariablesGlobales.Usuario ?? ""; } }
        private static string Equipo { get { return Environment.MachineName ?? ""; } }

        // ==============================================================
        #region Carga

        private void FrmFiniquitoHistorico_Load(object sender, EventArgs e)
        {
            try
            {
                // Stays true through the whole setup, so the default values and grid rebinds below
                // trigger no recalculation; it is cleared just before the single RecalcularTotales
                // call.
                _cargando = true;

                ConfigurarEditoresNumericos();
                cboCausa.Properties.DataSource = RhFiniquitoHistorico.CausasDisponibles();
                cboCausa.Properties.DisplayMember = "Texto";
                cboCausa.Properties.ValueMember = "Codigo";
                // PopulateColumns builds columns from the data source, so DataSource and the
                // members must be set first. Hiding Codigo then leaves only Texto visible in the
                // dropdown.
                cboCausa.Properties.PopulateColumns();
                cboCausa.Properties.Columns["Codigo"].Visible = false;

                lblEmpresa.Text = _codEmpresa.ToString();
                lblEmpleado.Text = _codEmpleado;
                lblNombre.Text = _nombreEmpleado;
                lblAvisoActivo.Text = "Este proceso registra una relacion laboral ANTERIOR. NO da de baja al empleado: no "
                    + "toca status, fechaEntrada, fechaSalida ni salida en el maestro. Estado actual del empleado en el "
                    + "maestro: " + (_statusEmpleado == "" ? "(no informado)" : _statusEmpleado) + ".";

                // Both historical dates start as today, so they pass the entrada-not-after-salida
                // check until the user edits them.
                dtpEntrada.EditValue = DateTime.Today;
                dtpSalida.EditValue = DateTime.Today;
                dtpFechaPago.EditValue = DateTime.Today;
                // Assigned after ConfigurarEditoresNumericos, so the 1900..2999 range already
                // applies to the global year.
                spEjercicio.EditValue = (decimal)VariablesGlobales.Ejercicio;

                // Combos and grid handlers are set up before the first data loads. CargarHistorial
                // runs with _idActa still 0, so no bitacora is bound yet.
                CargarCombos();
                ConfigurarGrids();
                CargarHistorial();
                CargarPrestamos();

                lblNotaCalculo.Text = "El calculo es una SUGERENCIA. Solo llena los campos cuando usted lo pide, y no "
                    + "vuelve a pisar un valor que usted haya escrito.";

                _cargando = false;
                RecalcularTotales();
                ActualizarBotones();
            }
            catch (Exception ex)
            {
                // Cleared on failure too; otherwise every change handler would stay silenced for
                // the life of the form.
                _cargando = false;
                Aviso(ex);
            }
        }

        private void ConfigurarEditoresNumericos()
        {
            // The ten money editors share a two-decimal mask, a 0..99999999 range and the totals
            // handler. spAnios, spDias, spNroCheque and spEjercicio are not hooked, so changing
            // them never redraws the totals.
            SpinEdit[] montos = { spSueldo, spSueldoProp, spD13, spD14, spVac, spB185, spI188, spOtrosIng, spOtrosDesc, spRetencionIR };
            foreach (SpinEdit sp in montos)
            {
                sp.Properties.Mask.EditMask = "n2";
                sp.Properties.Mask.UseMaskAsDisplayFormat = true;
                sp.Properties.MinValue = 0m;
                sp.Properties.MaxValue = 99999999m;
                sp.Properties.Increment = 1m;
                sp.EditValueChanged += Rubro_EditValueChanged;
            }
            // Years of service keep four decimals, so a fraction of a year fits; days of the month
            // are whole numbers from 0 to 31.
            spAnios.Properties.Mask.EditMask = "n4";
            spAnios.Properties.Mask.UseMaskAsDisplayFormat = true;
            spAnios.Properties.MinValue = 0m;
            spAnios.Properties.MaxValue = 99m;
            spDias.Properties.Mask.EditMask = "n0";
            spDias.Properties.Mask.UseMaskAsDisplayFormat = true;
            spDias.Properties.MinValue = 0m;
            spDias.Properties.MaxValue = 31m;
            spNroCheque.Properties.Mask.EditMask = "n0";
            spNroCheque.Properties.Mask.UseMaskAsDisplayFormat = true;
            spNroCheque.Properties.MinValue = 0m;
            spNroCheque.Properties.MaxValue = 999999999m;
            spEjercicio.Properties.Mask.EditMask = "n0";
            spEjercicio.Properties.Mask.UseMaskAsDisplayFormat = true;
            spEjercicio.Properties.MinValue = 1900m;
            spEjercicio.Properties.MaxValue = 2999m;
        }

        private void CargarCombos()
        {
            // Expected layout: table 0 holds bank accounts and table 1 holds voucher types, each
            // with Nombre and Codigo columns. A null set or a missing table leaves the matching
            // combo without a source.
            DataSet ds = _ent.Combos(_codEmpresa);
            if (ds == null) return;

            if (ds.Tables.Count > 0)
            {
                cboCuentaBancaria.Properties.DataSource = ds.Tables[0];
                cboCuentaBancaria.Properties.DisplayMember = "Nombre";
                cboCuentaBancaria.Properties.ValueMember = "Codigo";
                cboCuentaBancaria.Properties.PopulateColumns();
                cboCuentaBancaria.Properties.NullText = "(seleccione)";
            }
            if (ds.Tables.Count > 1)
            {
                cboTipoComprobante.Properties.DataSource = ds.Tables[1];
                cboTipoComprobante.Properties.DisplayMember = "Nombre";
                cboTipoComprobante.Properties.ValueMember = "Codigo";
                cboTipoComprobante.Properties.PopulateColumns();
                cboTipoComprobante.Properties.NullText = "(seleccione)";
            }
        }

        private void ConfigurarGrids()
        {
            // The handlers are attached here, after InitializeComponent, and single selection
            // keeps one focused row as the loan choice.
            gridViewPrestamos.OptionsSelection.MultiSelect = false;
            gridViewPrestamos.FocusedRowChanged += gridViewPrestamos_FocusedRowChanged;
            gridViewActas.FocusedRowChanged += gridViewActas_FocusedRowChanged;
        }

        #endregion

        // ==============================================================
        #region Prestamos

        private void CargarPrestamos()
        {
            // The previous flag value is saved and restored, so a caller that is itself filling
            // the form, such as Load, stays guarded after the rebind.
            bool cargandoPrevio = _cargando;
            _cargando = true;
            try
            {
                // The current _idActa is passed along with the employee, so callers re-query this
                // list whenever the acta changes.
                DataTable dt = _ent.ListarPrestamos(_codEmpresa, _codEmpleado, _idActa);
                gridPrestamos.DataSource = dt;
                // Captions are applied only when binding produced columns.
                if (gridViewPrestamos.Columns.Count > 0)
                {
                    TituloColumna("codigoPrestamo", "Codigo");
                    TituloColumna("movimientoOriginal", "Mov. original");
                    TituloColumna("fecha", "Fecha");
                    TituloColumna("descripcion", "Descripcion");
                    TituloColumna("montoOriginal", "Monto original");
                    TituloColumna("montoPagado", "Pagado");
                    TituloColumna("saldoActual", "Saldo");
                    TituloColumna("cuotasPagadas", "Cuotas pagadas");
                    TituloColumna("cuotasPendientes", "Cuotas pendientes");
                    TituloColumna("ultimoPago", "Ultimo pago");
                    TituloColumna("estado", "Estado");
                    TituloColumna("seleccionable", "Seleccionable");
                    TituloColumna("motivoBloqueo", "Motivo del bloqueo");
                }
                gridViewPrestamos.BestFitColumns();
                // Focus is cleared under the guard, so the rebind never picks a loan by itself.
                // The existing choice in _codigoPrestamo and _saldoPrestamo is kept even though no
                // row is highlighted.
                gridViewPrestamos.FocusedRowHandle = GridControl.InvalidRowHandle;
            }
            finally
            {
                _cargando = cargandoPrevio;
            }
        }

        private void TituloColumna(string fieldName, string titulo)
        {
            GridColumn c = gridViewPrestamos.Columns.ColumnByFieldName(fieldName);
            // A field missing from the returned table is skipped rather than throwing.
            if (c != null) c.Caption = titulo;
        }

        #endregion

        // ==============================================================
        #region Historial

        private void CargarHistorial()
        {
            // The rebind focuses the first row; _cargando keeps the focus handler from loading that
            // acta in place of the current one, and the focus is cleared so any acta can be picked.
            bool cargandoPrevio = _cargando;
            _cargando = true;
            try
            {
                gridActas.DataSource = _ent.ListarActas(_codEmpresa, _codEmpleado);
                gridViewActas.FocusedRowHandle = GridControl.InvalidRowHandle;
            }
            finally { _cargando = cargandoPrevio; }
            gridViewActas.BestFitColumns();
            // The bitacora grid is rebound only when an acta is current; with _idActa 0 it keeps
            // whatever it showed before.
            if (_idActa != 0)
            {
                gridBitacora.DataSource = _ent.Bitacora(_codEmpresa, _idActa);
                gridViewBitacora.BestFitColumns();
            }
        }

        #endregion

        // ==============================================================
        #region Totales del acta (en VIVO)

        private decimal Val(SpinEdit sp)
        {
            // Null, DBNull or text that does not parse all read as 0, so an empty editor adds
            // nothing. The value goes through its string form and decimal.TryParse.
            if (sp == null || sp.EditValue == null || sp.EditValue == DBNull.Value) return 0m;
            decimal d;
            return decimal.TryParse(Convert.ToString(sp.EditValue), out d) ? d : 0m;
        }

        private void Rubro_EditValueChanged(object sender, EventArgs e)
        {
            // Ignored during programmatic fills; whoever fills the editors calls RecalcularTotales
            // once at the end.
            if (_cargando) return;
            RecalcularTotales();
        }

        /// <summary>
        /// El prestamo se descuenta POR SU SALDO TOTAL (no por cuota), y solo
        /// si existe y es seleccionable.
        /// </summary>
        private void RecalcularTotales()
        {
            // Income adds the proportional salary and six other income fields; spSueldo, spAnios
            // and spDias are not summed. Example: 400 + 100 + 50 + 200 + 0 + 0 + 0 = 750.
            decimal ing = Val(spSueldoProp) + Val(spD13) + Val(spD14) + Val(spVac)
                        + Val(spB185) + Val(spI188) + Val(spOtrosIng);

            // Only a positive loan code deducts, and it deducts the whole saldo. With saldo 300
            // and otros descuentos 50, desc is 350 and liquido is 750 - 350 = 400. With -1 or 0
            // the loan adds nothing.
            decimal descPrestamo = _codigoPrestamo > 0 ? _saldoPrestamo : 0m;
            decimal desc = Val(spOtrosDesc) + descPrestamo;
            decimal liquido = ing - desc;

            lblTotIng.Text = ing.ToString("N2");
            lblDescPrest.Text = descPrestamo.ToString("N2");
            lblTotDesc.Text = desc.ToString("N2");
            lblLiquido.Text = liquido.ToString("N2");

            // The warning label uses liquido before the income tax retention; the payment summary
            // below subtracts it.
            if (liquido < 0)
                lblAvisoLiquido.Text = "LIQUIDO NEGATIVO: " + Math.Abs(liquido).ToString("N2")
                    + " queda como SALDO A COBRAR AL EMPLEADO. No se emite cheque.";
            else if (liquido == 0)
                lblAvisoLiquido.Text = "Liquido cero: se contabiliza el acta sin emitir cheque.";
            else
                lblAvisoLiquido.Text = "";

            // Example: liquido 400 with retention 20 leaves 380 to pay by cheque, while liquido 10
            // with retention 20 leaves 10 to collect from the employee. btnContabilizar recomputes
            // this same figure.
            decimal aPagar = liquido - Val(spRetencionIR);
            lblResumenPago.Text =
                "Total ingresos      : " + ing.ToString("N2") + Environment.NewLine +
                "Otros descuentos    : " + Val(spOtrosDesc).ToString("N2") + Environment.NewLine +
                "Liquidacion prestamo: " + descPrestamo.ToString("N2")
                    + (_codigoPrestamo > 0 ? "   (prestamo " + _codigoPrestamo + ", saldo TOTAL)" : "   (sin prestamo)") + Environment.NewLine +
                "Retencion IR        : " + Val(spRetencionIR).ToString("N2") + Environment.NewLine +
                "-----------------------------------------------" + Environment.NewLine +
                (aPagar > 0 ? "A PAGAR con cheque  : " + aPagar.ToString("N2")
                 : aPagar == 0 ? "NETO CERO: no se emite cheque."
                 : "A COBRAR al empleado: " + Math.Abs(aPagar).ToString("N2") + " (no se emite cheque)")
                + Environment.NewLine + Environment.NewLine
                + "El prestamo elegido queda en saldo 0 y cuotas 0 UNICAMENTE al contabilizar/pagar,"
                + Environment.NewLine
                + "en la misma transaccion del comprobante y del cheque.";
        }

        #endregion

        // ==============================================================
        #region Botones

        private void ActualizarBotones()
        {
            bool hayRelacion = _idRelacion != 0;
            bool hayActa = _idActa != 0;
            // PAGADO counts as CONTABILIZADO: both lock editing and leave reversal as the only
            // action.
            bool contabilizado = _estadoActa == "CONTABILIZADO" || _estadoActa == "PAGADO";
            bool anulado = _estadoActa == "ANULADO";

            // The relation can still be saved while the acta is ANULADO; only a posted or paid
            // acta blocks it.
            btnGuardarRelacion.Enabled = !contabilizado;            // se puede corregir mientras no se pague
            btnCalcular.Enabled = true;
            btnGuardarBorrador.Enabled = hayRelacion && !contabilizado && !anulado;
            btnGenerar.Enabled = hayRelacion && !contabilizado && !anulado;
            // Posting is allowed only from BORRADOR, GENERADO or REVERTIDO, so a reverted acta can
            // be posted again.
            btnContabilizar.Enabled = hayActa && (_estadoActa == "GENERADO" || _estadoActa == "BORRADOR" || _estadoActa == "REVERTIDO");
            btnRevertir.Enabled = hayActa && contabilizado;
            btnAnularActa.Enabled = hayActa && !contabilizado && !anulado;

            // The payment-tab fields (date, year, voucher type, cost centre, bank account, cheque
            // number, retention) are not in this list and stay editable in every state.
            bool editable = !contabilizado;
            spSueldoProp.Enabled = editable;
            spD13.Enabled = editable;
            spD14.Enabled = editable;
            spVac.Enabled = editable;
            spB185.Enabled = editable;
            spI188.Enabled = editable;
            spOtrosIng.Enabled = editable;
            spOtrosDesc.Enabled = editable;
            spAnios.Enabled = editable;
            spDias.Enabled = editable;
            spSueldo.Enabled = editable;
            dtpEntrada.Enabled = editable;
            dtpSalida.Enabled = editable;
            cboCausa.Enabled = editable;
            txtObservacion.Enabled = editable;
            gridPrestamos.Enabled = editable;
            chkSinPrestamo.Enabled = editable;

            // The window title shows the acta id and status, or 'acta nueva' while _idActa is 0.
            this.Text = "Finiquito historico" + (hayActa ? "  -  acta " + _idActa + " [" + _estadoActa + "]" : "  -  acta nueva");
        }

        #endregion

        // ==============================================================
        #region Eventos de botones

        private string CausaSeleccionada()
        {
            // Returns an empty string when nothing is chosen, and callers treat that as a missing
            // cause.
            return cboCausa.EditValue == null ? "" : cboCausa.EditValue.ToString();
        }

        private void btnGuardarRelacion_Click(object sender, EventArgs e)
        {
            try
            {
                // Convert.ToDateTime turns a cleared date editor (null) into DateTime.MinValue
                // instead of throwing.
                DateTime fen = Convert.ToDateTime(dtpEntrada.EditValue);
                DateTime fsa = Convert.ToDateTime(dtpSalida.EditValue);
                // Entry and exit on the same day is allowed; only an entrada after the salida is
                // rejected.
                if (fen > fsa)
                {
                    Info("La fecha de entrada historica no puede ser posterior a la de salida.");
                    return;
                }
                if (CausaSeleccionada() == "")
                {
                    Info("Seleccione la causa de terminacion.");
                    return;
                }
                if (txtObservacion.Text.Trim() == "")
                {
                    Info("La observacion / motivo es obligatoria.");
                    return;
                }
                if (_opRelacion == Guid.Empty) _opRelacion = Guid.NewGuid();

                bool reintento;
                // Sends the current _idRelacion, which is 0 before the first save, and keeps the
                // id returned. The cause goes both as a code and as the text from TextoDeCausa.
                _idRelacion = _ent.GuardarRelacion(
                    _opRelacion, _idRelacion, _codEmpresa, _codEmpleado,
                    fen, fsa, CausaSeleccionada(), RhFiniquitoHistorico.TextoDeCausa(CausaSeleccionada()),
                    txtObservacion.Text.Trim(), Usuario, Equipo, out reintento);
                // Cleared on success here and on failure in the catch, so every click of this
                // button sends a fresh operation id.
                _opRelacion = Guid.Empty;

                Info(reintento
                    ? "La relacion ya estaba registrada con esa misma operacion (idrelacion " + _idRelacion + ")."
                    : "Relacion historica guardada (idrelacion " + _idRelacion + "). "
                      + "El empleado NO cambio de estado.");

                // Only the history is reloaded; no acta is read, so the typed rubros and the loan
                // choice stay as they are.
                CargarHistorial();
                ActualizarBotones();
            }
            catch (Exception ex)
            {
                _opRelacion = Guid.Empty;
                Aviso(ex);
            }
        }

        private void btnCalcular_Click(object sender, EventArgs e)
        {
            try
            {
                DateTime fen = Convert.ToDateTime(dtpEntrada.EditValue);
                DateTime fsa = Convert.ToDateTime(dtpSalida.EditValue);
                // The dates are passed to the calculation without the order check that the
                // relation save applies.
                if (CausaSeleccionada() == "")
                {
                    Info("Seleccione la causa de terminacion antes de calcular.");
                    return;
                }

                // Only the six calculated income fields count as typed values. Otros ingresos and
                // otros descuentos are never overwritten, so they do not trigger the prompt.
                bool hayDigitados = Val(spSueldoProp) != 0 || Val(spD13) != 0 || Val(spD14) != 0
                                 || Val(spVac) != 0 || Val(spB185) != 0 || Val(spI188) != 0;
                if (hayDigitados)
                {
                    DialogResult r = XtraMessageBox.Show(
                        "Ya hay rubros digitados. El calculo sugerido los va a REEMPLAZAR."
                        + Environment.NewLine + "Desea continuar?", "Sistema Bradaren",
                        System.Windows.Forms.MessageBoxButtons.YesNo,
                        System.Windows.Forms.MessageBoxIcon.Question);
                    if (r != DialogResult.Yes) return;
                }

                DataRow row = _ent.CalcularSugerido(_codEmpresa, _codEmpleado, fen, fsa, CausaSeleccionada());
                if (row == null)
                {
                    Info("El calculo no devolvio resultados.");
                    return;
                }

                // Guarded so the nine assignments below do not recalculate nine times; a single
                // RecalcularTotales runs after them.
                _cargando = true;

                // Se CARGA como sugerencia editable. Solo se llenan estos campos.
                spAnios.EditValue = RhFiniquitoHistorico.LeerDecimal(row, "aniosServicio");
                // The integer is cast to decimal because the spin editors hold decimal values.
                spDias.EditValue = (decimal)RhFiniquitoHistorico.LeerInt(row, "diasTrabajadosMes");
                spSueldo.EditValue = RhFiniquitoHistorico.LeerDecimal(row, "sueldo");
                spSueldoProp.EditValue = RhFiniquitoHistorico.LeerDecimal(row, "sueldoProporcional");
                spD13.EditValue = RhFiniquitoHistorico.LeerDecimal(row, "decimoTercero");
                spD14.EditValue = RhFiniquitoHistorico.LeerDecimal(row, "decimoCuarto");
                spVac.EditValue = RhFiniquitoHistorico.LeerDecimal(row, "vacaciones");
                spB185.EditValue = RhFiniquitoHistorico.LeerDecimal(row, "bonifDesahucio");
                spI188.EditValue = RhFiniquitoHistorico.LeerDecimal(row, "indemnizacion");
                // OJO: NO se escriben spOtrosIng / spOtrosDesc.

                _cargando = false;

                lblNotaCalculo.Text = "Sugerido cargado. Puede reemplazar cualquier rubro: el sistema NO vuelve a pisarlo"
                    + Environment.NewLine + "salvo que usted pulse otra vez Calcular sugerido.";
                RecalcularTotales();
            }
            catch (Exception ex)
            {
                // Reset in the catch so a failure part-way through the fill does not leave the
                // handlers silenced.
                _cargando = false;
                Aviso(ex);
            }
        }

        private void btnRefrescarPrestamos_Click(object sender, EventArgs e)
        {
            try { CargarPrestamos(); }
            catch (Exception ex) { Aviso(ex); }
        }

        private void chkSinPrestamo_CheckedChanged(object sender, EventArgs e)
        {
            if (_cargando) return;
            // Checked means an explicit no-loan choice (code 0). Clearing focus fires
            // gridViewPrestamos_FocusedRowChanged with no data row, and that handler returns
            // without changing the choice.
            if (chkSinPrestamo.Checked)
            {
                _codigoPrestamo = 0;
                _saldoPrestamo = 0m;
                _cuotasPrestamo = 0;
                gridViewPrestamos.FocusedRowHandle = GridControl.InvalidRowHandle;
                lblPrestamoSeleccionado.Text = "Sin prestamo. Este finiquito no liquida ningun prestamo.";
            }
            else
            {
                // Unchecking goes back to -1 rather than to an earlier loan, so a loan must be
                // picked again before saving.
                _codigoPrestamo = -1;
                _saldoPrestamo = 0m;
                _cuotasPrestamo = 0;
                lblPrestamoSeleccionado.Text = "Seleccione un prestamo en la lista, o marque 'Sin prestamo'.";
            }
            RecalcularTotales();
        }

        private void gridViewPrestamos_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            if (_cargando) return;
            try
            {
                // The invalid handle set when focus is cleared gives no data row, and that case
                // changes nothing.
                DataRow row = gridViewPrestamos.GetDataRow(e.FocusedRowHandle);
                if (row == null) return;

                int seleccionable = RhFiniquitoHistorico.LeerInt(row, "seleccionable");
                int cod = RhFiniquitoHistorico.LeerInt(row, "codigoPrestamo");
                // A blocked loan resets the choice to -1 (undecided), not 0, so saving still
                // demands a decision; the label shows motivoBloqueo.
                if (seleccionable != 1)
                {
                    _codigoPrestamo = -1;
                    _saldoPrestamo = 0m;
                    _cuotasPrestamo = 0;
                    lblPrestamoSeleccionado.Text = "El prestamo " + cod + " NO es seleccionable. "
                        + RhFiniquitoHistorico.LeerTexto(row, "motivoBloqueo");
                    RecalcularTotales();
                    return;
                }

                // This must come before _codigoPrestamo is set. If the box was checked, unchecking
                // it runs chkSinPrestamo_CheckedChanged, which writes -1 and zeroes the saldo, and
                // the lines below then replace that with the picked loan.
                chkSinPrestamo.Checked = false;
                _codigoPrestamo = cod;
                _saldoPrestamo = RhFiniquitoHistorico.LeerDecimal(row, "saldoActual");
                _cuotasPrestamo = RhFiniquitoHistorico.LeerInt(row, "cuotasPendientes");

                lblPrestamoSeleccionado.Text =
                    "Prestamo " + _codigoPrestamo + "  |  " + RhFiniquitoHistorico.LeerTexto(row, "descripcion")
                    + "  |  mov. original " + RhFiniquitoHistorico.LeerInt(row, "movimientoOriginal")
                    + "  |  fecha " + RhFiniquitoHistorico.LeerTexto(row, "fecha") + Environment.NewLine
                    + "Se descuenta el SALDO TOTAL " + _saldoPrestamo.ToString("N2")
                    + " (" + _cuotasPrestamo + " cuotas pendientes). No es una cuota mensual y no se puede escribir parcialmente.";
                RecalcularTotales();
            }
            catch (Exception ex)
            {
                Aviso(ex);
            }
        }

        private bool ValidarPrestamoElegido()
        {
            // Only -1 fails and 0 (no loan) passes. The loan tab is brought forward so the user
            // lands where the choice is made.
            if (_codigoPrestamo < 0)
            {
                Info("Debe elegir explicitamente un prestamo de la lista, o marcar 'Sin prestamo'."
                     + Environment.NewLine + "El sistema no elige por usted.");
                tabPrincipal.SelectedTabPage = pagePrestamo;
                return false;
            }
            return true;
        }

        private void GuardarActa(bool generar)
        {
            // The relation is checked first, then the loan choice. The operation id is created
            // only after both pass, so a refused save leaves no id behind.
            if (_idRelacion == 0)
            {
                Info("Primero guarde la relacion historica.");
                return;
            }
            if (!ValidarPrestamoElegido()) return;

            if (_opActa == Guid.Empty) _opActa = Guid.NewGuid();

            bool reintento;
            // generar false stores a draft and true a generated acta. The returned id replaces
            // _idActa, which is 0 on the first save.
            _idActa = _ent.GuardarActa(
                _opActa, _idRelacion, _codEmpresa, _codEmpleado,
                Val(spAnios), (int)Val(spDias), Val(spSueldo), Val(spSueldoProp), Val(spD13), Val(spD14), Val(spVac),
                Val(spB185), Val(spI188), Val(spOtrosIng), Val(spOtrosDesc),
                _codigoPrestamo, _saldoPrestamo, generar,
                Usuario, Equipo, out reintento);
            // Cleared on success; on an exception both button handlers clear it, so each click
            // sends a new id.
            _opActa = Guid.Empty;

            // RecargarActa runs first so _estadoActa and the editors hold stored values before
            // ActualizarBotones and the message read them. CargarPrestamos then queries with the
            // new _idActa.
            RecargarActa();
            CargarPrestamos();
            CargarHistorial();
            ActualizarBotones();
            Info(reintento
                ? "El acta ya estaba guardada con esa misma operacion (idacta " + _idActa + ")."
                : "Acta guardada (idacta " + _idActa + ", estado " + _estadoActa + ")."
                  + Environment.NewLine
                  + (_codigoPrestamo > 0
                        ? "El prestamo " + _codigoPrestamo + " quedo RESERVADO. Todavia conserva su saldo: se pone en cero solo al contabilizar/pagar."
                        : "Sin prestamo asociado."));
        }

        private void RecargarActa()
        {
            // With no acta, or when Obtener finds none, only the status is cleared; the editors
            // and the loan choice keep their current values.
            if (_idActa == 0) { _estadoActa = ""; return; }
            DataRow a = _ent.Obtener(_codEmpresa, _idActa);
            if (a == null) { _estadoActa = ""; return; }

            _cargando = true;
            _estadoActa = RhFiniquitoHistorico.LeerTexto(a, "estado");
            // The relation id comes from the acta, so loading an older acta also switches the
            // relation that later saves use.
            _idRelacion = RhFiniquitoHistorico.LeerInt(a, "idrelacion");

            // The acta row also carries the relation fields, so loading an acta restores the
            // header; a missing date falls back to today.
            dtpEntrada.EditValue = RhFiniquitoHistorico.LeerFecha(a, "fechaEntrada", DateTime.Today);
            dtpSalida.EditValue = RhFiniquitoHistorico.LeerFecha(a, "fechaSalida", DateTime.Today);
            cboCausa.EditValue = RhFiniquitoHistorico.LeerTexto(a, "codCausa");
            txtObservacion.Text = RhFiniquitoHistorico.LeerTexto(a, "relObservacion");

            spAnios.EditValue = RhFiniquitoHistorico.LeerDecimal(a, "aniosServicio");
            spDias.EditValue = (decimal)RhFiniquitoHistorico.LeerInt(a, "diasTrabajadosMes");
            spSueldo.EditValue = RhFiniquitoHistorico.LeerDecimal(a, "sueldo");
            spSueldoProp.EditValue = RhFiniquitoHistorico.LeerDecimal(a, "sueldoProporcional");
            spD13.EditValue = RhFiniquitoHistorico.LeerDecimal(a, "decimoTercero");
            spD14.EditValue = RhFiniquitoHistorico.LeerDecimal(a, "decimoCuarto");
            spVac.EditValue = RhFiniquitoHistorico.LeerDecimal(a, "vacaciones");
            spB185.EditValue = RhFiniquitoHistorico.LeerDecimal(a, "bonifDesahucio");
            spI188.EditValue = RhFiniquitoHistorico.LeerDecimal(a, "indemnizacion");
            spOtrosIng.EditValue = RhFiniquitoHistorico.LeerDecimal(a, "otrosIngresos");
            spOtrosDesc.EditValue = RhFiniquitoHistorico.LeerDecimal(a, "otrosDescuentos");

            _codigoPrestamo = RhFiniquitoHistorico.LeerInt(a, "codigoPrestamo");
            // The loan amount is the descuentoPrestamo stored on the acta, not the loan's current
            // saldoActual.
            _saldoPrestamo = RhFiniquitoHistorico.LeerDecimal(a, "descuentoPrestamo");
            _cuotasPrestamo = RhFiniquitoHistorico.LeerInt(a, "vinCuotasReservadas");
            // Set while _cargando is true, so chkSinPrestamo_CheckedChanged returns early and
            // cannot overwrite the loan code just read.
            chkSinPrestamo.Checked = (_codigoPrestamo == 0);
            lblPrestamoSeleccionado.Text = _codigoPrestamo > 0
                ? "Prestamo " + _codigoPrestamo + " reservado por " + _saldoPrestamo.ToString("N2")
                  + " (" + RhFiniquitoHistorico.LeerTexto(a, "vinEstado") + ")."
                : "Sin prestamo.";

            // The flag is set to false rather than restored, so handlers are active again when
            // this method returns.
            _cargando = false;
            RecalcularTotales();
        }

        private void btnGuardarBorrador_Click(object sender, EventArgs e)
        {
            // The catch clears _opActa, so a failed save gets a fresh id on the next click.
            try { GuardarActa(false); }
            catch (Exception ex) { _opActa = Guid.Empty; Aviso(ex); }
        }

        private void btnGenerar_Click(object sender, EventArgs e)
        {
            try { GuardarActa(true); }
            catch (Exception ex) { _opActa = Guid.Empty; Aviso(ex); }
        }

        private void btnAnularActa_Click(object sender, EventArgs e)
        {
            try
            {
                if (_idActa == 0) { Info("No hay acta que anular."); return; }
                string motivo = PedirMotivo("Motivo de la anulacion del acta:");
                // A null result means the input was blank or cancelled, and PedirMotivo has
                // already told the user.
                if (motivo == null) return;

                // A new Guid is made for every call, so voiding carries no operation id over from
                // an earlier failed click.
                _ent.AnularActa(Guid.NewGuid(), _codEmpresa, _idActa, motivo, Usuario, Equipo);
                RecargarActa();
                CargarPrestamos();
                CargarHistorial();
                ActualizarBotones();
                Info("Acta anulada. La reserva del prestamo quedo liberada.");
            }
            catch (Exception ex)
            {
                Aviso(ex);
            }
        }

        private void btnContabilizar_Click(object sender, EventArgs e)
        {
            try
            {
                if (_idActa == 0) { Info("Primero guarde el acta."); return; }
                // The voucher type is required even when no cheque will be issued; the payment tab
                // is brought forward to show where it is picked.
                if (cboTipoComprobante.EditValue == null)
                {
                    Info("Seleccione el tipo de comprobante.");
                    tabPrincipal.SelectedTabPage = pagePago;
                    return;
                }

                // Same totals as RecalcularTotales with the retention also subtracted. Example:
                // 750 income, 50 otros, loan 300 and retention 20 give 380, which needs a bank
                // account. At 0 or below, the account may stay blank and "" is sent.
                decimal ingTot = Val(spSueldoProp) + Val(spD13) + Val(spD14) + Val(spVac)
                               + Val(spB185) + Val(spI188) + Val(spOtrosIng);
                decimal descPrest = _codigoPrestamo > 0 ? _saldoPrestamo : 0m;
                decimal liquido = ingTot - Val(spOtrosDesc) - descPrest - Val(spRetencionIR);
                string cta = cboCuentaBancaria.EditValue == null ? "" : cboCuentaBancaria.EditValue.ToString();
                if (liquido > 0 && cta == "")
                {
                    Info("El liquido a pagar es positivo: seleccione la cuenta bancaria del cheque.");
                    tabPrincipal.SelectedTabPage = pagePago;
                    return;
                }

                string msg = (liquido > 0
                        ? "Se emitira un cheque por " + liquido.ToString("N2") + "."
                        : liquido == 0 ? "Neto cero: no se emite cheque."
                        : "Neto negativo: se registrara un SALDO A COBRAR al empleado por "
                          + Math.Abs(liquido).ToString("N2") + ". No se emite cheque.")
                    + Environment.NewLine
                    + (_codigoPrestamo > 0
                        ? "El prestamo " + _codigoPrestamo + " quedara en SALDO 0 y CUOTAS 0 (PAGADO)."
                        : "No se liquida ningun prestamo.");

                if (XtraMessageBox.Show("Confirma contabilizar y pagar el acta " + _idActa + "?"
                    + Environment.NewLine + Environment.NewLine + msg
                    + Environment.NewLine + Environment.NewLine
                    + "Todo se aplica en una sola transaccion.",
                    "Sistema Bradaren", System.Windows.Forms.MessageBoxButtons.YesNo,
                    System.Windows.Forms.MessageBoxIcon.Question) != DialogResult.Yes) return;

                // The catch does not clear _opPago, so retrying after a failure sends the same id;
                // when r.reintento is true the message reports that the acta was already posted.
                if (_opPago == Guid.Empty) _opPago = Guid.NewGuid();

                // The rubros are not passed, only the acta id, payment data and retention, so
                // edits to the amounts that were not saved as the acta do not reach this call.
                RhFiniquitoHistorico.ResultadoPago r = _ent.Contabilizar(
                    _opPago, _codEmpresa, _idActa,
                    Convert.ToDateTime(dtpFechaPago.EditValue), (int)Val(spEjercicio),
                    cboTipoComprobante.EditValue.ToString(), txtCentroCostos.Text.Trim(),
                    cta, (int)Val(spNroCheque), Val(spRetencionIR),
                    Usuario, Equipo);
                _opPago = Guid.Empty;

                // Reloaded from storage so the screen shows the status after posting;
                // ActualizarBotones then locks the editors.
                RecargarActa();
                CargarPrestamos();
                CargarHistorial();
                ActualizarBotones();
                Info((r.reintento ? "Reintento: el acta ya estaba contabilizada, no se duplico nada." + Environment.NewLine : "Acta contabilizada." + Environment.NewLine)
                    + "Comprobante  : " + r.numeroComprobante + Environment.NewLine
                    + "Mov. banco   : " + r.codmovimientoBanco + Environment.NewLine
                    + "Orden de pago: " + r.codordenPago + Environment.NewLine
                    + "Liquido pagado: " + r.liquidoPagado.ToString("N2") + Environment.NewLine
                    + "Saldo a cobrar: " + r.saldoACobrar.ToString("N2") + Environment.NewLine
                    + "Estado del acta: " + r.estado);
            }
            catch (Exception ex)
            {
                // El prestamo pudo quedar RESERVADO aunque el pago fallo: se
                // recarga la grilla para que se vea la reserva real de la base.
                CargarPrestamos();
                Aviso(ex);
            }
        }

        private void btnRevertir_Click(object sender, EventArgs e)
        {
            try
            {
                if (_idActa == 0) { Info("No hay acta que revertir."); return; }
                string motivo = PedirMotivo("Motivo de la reversa de la contabilizacion:");
                if (motivo == null) return;

                if (XtraMessageBox.Show("Confirma revertir la contabilizacion del acta " + _idActa + "?"
                    + Environment.NewLine + "Se anulara el comprobante y el cheque, y el prestamo volvera a su saldo y cuotas anteriores.",
                    "Sistema Bradaren", System.Windows.Forms.MessageBoxButtons.YesNo,
                    System.Windows.Forms.MessageBoxIcon.Warning) != DialogResult.Yes) return;

                // Like _opPago, this id is kept when Revertir throws, so a retry reuses it.
                if (_opReversa == Guid.Empty) _opReversa = Guid.NewGuid();
                _ent.Revertir(_opReversa, _codEmpresa, _idActa, motivo, Usuario, Equipo);
                _opReversa = Guid.Empty;

                RecargarActa();
                CargarPrestamos();
                CargarHistorial();
                ActualizarBotones();
                Info("Reversa aplicada. El prestamo quedo restaurado a su saldo y cuotas anteriores.");
            }
            catch (Exception ex)
            {
                // Loans are reloaded on failure too, so the grid shows their stored state after a
                // partial or failed reversal.
                CargarPrestamos();
                Aviso(ex);
            }
        }

        private void btnRefrescarHistorial_Click(object sender, EventArgs e)
        {
            try { CargarHistorial(); }
            catch (Exception ex) { Aviso(ex); }
        }

        private void gridViewActas_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            // Ignored during CargarHistorial's rebind, so the automatic first-row focus does not
            // replace the current acta.
            if (_cargando) return;
            try
            {
                DataRow row = gridViewActas.GetDataRow(e.FocusedRowHandle);
                if (row == null) return;
                // _idActa is set before CargarPrestamos because that list is queried with it; the
                // bitacora is rebound here for the same acta.
                _idActa = RhFiniquitoHistorico.LeerInt(row, "idacta");
                RecargarActa();
                CargarPrestamos();
                gridBitacora.DataSource = _ent.Bitacora(_codEmpresa, _idActa);
                gridViewBitacora.BestFitColumns();
                ActualizarBotones();
            }
            catch (Exception ex)
            {
                Aviso(ex);
            }
        }

        private void btnCerrar_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private string PedirMotivo(string titulo)
        {
            string m = DevExpress.XtraEditors.XtraInputBox.Show(titulo, "Sistema Bradaren", "");
            m = (m ?? "").Trim();
            if (m == "")
            {
                Info("El motivo es obligatorio.");
                return null;
            }
            // Trimmed input longer than 250 characters keeps only its first 250; a 300-character
            // motive is cut to 250.
            return m.Length > 250 ? m.Substring(0, 250) : m;
        }

        private static void Info(string mensaje)
        {
            XtraMessageBox.Show(mensaje, "Sistema Bradaren", System.Windows.Forms.MessageBoxButtons.OK,
                System.Windows.Forms.MessageBoxIcon.Information);
        }

        private static void Aviso(Exception ex)
        {
            // Only ex.Message is shown; the exception type and any inner exception are not
            // displayed.
            XtraMessageBox.Show("Aviso. " + ex.Message, "Sistema Bradaren", System.Windows.Forms.MessageBoxButtons.OK,
                System.Windows.Forms.MessageBoxIcon.Hand);
        }

        #endregion
    }
}
