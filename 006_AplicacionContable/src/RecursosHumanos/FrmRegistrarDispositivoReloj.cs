/*
 * Windows form that registers a clock device serial for the session's company in two steps. First,
 * RegistrarTienda creates or synchronizes a store. Then Registrar registers the serial against a
 * local store that already has a central store mapping. On load it shows the session company and
 * the central company read from ConfigApiReloj, and fills both the local store lookup and the
 * device grid. Choosing a store copies its TiendaIdCentral into a read-only spin editor, and
 * Registrar will not proceed while that value is 0. Both registrations call RhDispositivoRegistro
 * on a worker thread with their button disabled, then turn the result into status text, a message
 * box and a reload; the _tiendas table is the state shared between loading stores and resolving
 * the mapping.
 */
using System;
using System.Data;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using Entidades;

namespace AplicacionContable.RecursosHumanos
{
    /// <summary>
    /// Alta manual de dispositivos (relojes biometricos) locales.
    /// Flujo: resolver la empresa central (ConfigApiReloj), seleccionar la tienda local
    /// (con su mapeo a la tienda central), registrar el serial en la API y replicar el
    /// resultado localmente.
    /// </summary>
    public class FrmRegistrarDispositivoReloj : XtraForm
    {
        /// <summary>
        /// Last table returned by ObtenerTiendasLocales. AplicarMapeoTiendaSeleccionada searches it
        /// by TiendaId to find TiendaIdCentral. It is null until the first load succeeds, which is
        /// why the mapping code checks it before use.
        /// </summary>
        private DataTable _tiendas;
        /// <summary>
        /// A single data-access instance serves every call the form makes, including the ones run
        /// inside Task.Run on worker threads.
        /// </summary>
        private readonly RhDispositivoRegistro _en = new RhDispositivoRegistro();

        private readonly TextEdit txtEmpresaLocal = new TextEdit();
        private readonly TextEdit txtEmpresaCentral = new TextEdit();
        private readonly TextEdit txtSerial = new TextEdit();
        private readonly TextEdit txtModelo = new TextEdit();
        private readonly SpinEdit spTiendaCentral = new SpinEdit();
        private readonly LookUpEdit luTiendaLocal = new LookUpEdit();
        private readonly TextEdit txtEstado = new TextEdit();
        private readonly TextEdit txtDispositivoId = new TextEdit();
        private readonly TextEdit txtNombreTienda = new TextEdit();
        private readonly TextEdit txtCiudadTienda = new TextEdit();
        private readonly TextEdit txtDireccionTienda = new TextEdit();
        private readonly SimpleButton btnRegistrarTienda = new SimpleButton();
        private readonly SimpleButton btnRegistrar = new SimpleButton();
        private readonly SimpleButton btnRefrescar = new SimpleButton();
        private readonly GridControl grid = new GridControl();
        private readonly GridView gv = new GridView();
        private readonly LabelControl lblInfo = new LabelControl();

        /// <summary>
        /// Controls are built in the constructor, while reading the session context and the
        /// database waits for Load. Each Load step catches its own errors, so a failure reading the
        /// configuration still lets the device grid load.
        /// </summary>
        public FrmRegistrarDispositivoReloj()
        {
            Text = "Registrar / sincronizar reloj";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(1000, 560);

            ConstruirControles();
            Load += (s, e) =>
            {
                CargarContexto();
                RefrescarLocales();
            };
        }

        private void ConstruirControles()
        {
            // Editors sit at fixed pixel positions; a height of 196 leaves room for the lowest
            // row, the address editor at y=156 with height 22.
            var pnlTop = new PanelControl { Dock = DockStyle.Top, Height = 196 };
            Controls.Add(pnlTop);

            // Empresa local (solo lectura, del contexto de sesion)
            var lblEmpLocal = new LabelControl { Text = "Empresa local", Location = new Point(10, 12) };
            txtEmpresaLocal.Location = new Point(150, 8);
            txtEmpresaLocal.Size = new Size(230, 22);
            txtEmpresaLocal.Properties.ReadOnly = true;

            // Empresa central configurada (ConfigApiReloj, solo lectura)
            var lblEmpCentral = new LabelControl { Text = "Empresa central configurada", Location = new Point(10, 40) };
            txtEmpresaCentral.Location = new Point(150, 36);
            txtEmpresaCentral.Size = new Size(230, 22);
            txtEmpresaCentral.Properties.ReadOnly = true;

            // SerialNumber
            var lblSerial = new LabelControl { Text = "SerialNumber (*)", Location = new Point(410, 12) };
            txtSerial.Location = new Point(540, 8);
            txtSerial.Size = new Size(200, 22);
            txtSerial.Properties.MaxLength = 50;

            var lblModelo = new LabelControl { Text = "Modelo", Location = new Point(410, 40) };
            txtModelo.Location = new Point(540, 36);
            txtModelo.Size = new Size(200, 22);
            txtModelo.Properties.MaxLength = 80;
            txtModelo.Text = "ZKTeco";

            // Tienda central: DERIVADA del mapeo (TiendaIdCentral) de la tienda local.
            var lblTiendaC = new LabelControl { Text = "Tienda central (0=pred.)", Location = new Point(390, 68) };
            // Only whole, non-negative values are allowed, and the user cannot edit it.
            // AplicarMapeoTiendaSeleccionada is the only writer, and a value of 0 means the
            // selected store has no central mapping, which Registrar rejects.
            spTiendaCentral.Location = new Point(540, 64);
            spTiendaCentral.Size = new Size(200, 22);
            spTiendaCentral.Properties.IsFloatValue = false;
            spTiendaCentral.Properties.MinValue = 0;
            spTiendaCentral.Properties.MaxValue = int.MaxValue;
            spTiendaCentral.Properties.ReadOnly = true; // se llena al elegir tienda local
            spTiendaCentral.EditValue = 0;

            // Tienda local (activa) - destino de la insercion local
            var lblTiendaL = new LabelControl { Text = "Tienda local (*)", Location = new Point(410, 96) };
            luTiendaLocal.Location = new Point(540, 92);
            luTiendaLocal.Size = new Size(200, 22);
            // The lookup binds to columns of _tiendas: TiendaId becomes EditValue and Descripcion
            // is displayed. The loaded table must therefore carry both columns, plus
            // TiendaIdCentral for the mapping.
            luTiendaLocal.Properties.ValueMember = "TiendaId";
            luTiendaLocal.Properties.DisplayMember = "Descripcion";
            luTiendaLocal.Properties.NullText = "(seleccione)";
            luTiendaLocal.Properties.ShowHeader = false;

            // Estado y DispositivoId canonico devueltos
            var lblEstado = new LabelControl { Text = "Estado del registro", Location = new Point(10, 68) };
            txtEstado.Location = new Point(150, 64);
            txtEstado.Size = new Size(230, 22);
            txtEstado.Properties.ReadOnly = true;

            var lblDispId = new LabelControl { Text = "DispositivoId canonico", Location = new Point(10, 96) };
            txtDispositivoId.Location = new Point(150, 92);
            txtDispositivoId.Size = new Size(230, 22);
            txtDispositivoId.Properties.ReadOnly = true;

            // ---- Alta de TIENDA (nueva) en la API central + replica local ----
            var lblNomTienda = new LabelControl { Text = "Nombre tienda (*)", Location = new Point(10, 132) };
            txtNombreTienda.Location = new Point(110, 128);
            txtNombreTienda.Size = new Size(240, 22);
            txtNombreTienda.Properties.MaxLength = 150;

            var lblCiudadT = new LabelControl { Text = "Ciudad", Location = new Point(365, 132) };
            txtCiudadTienda.Location = new Point(415, 128);
            txtCiudadTienda.Size = new Size(160, 22);
            txtCiudadTienda.Properties.MaxLength = 120;

            var lblDirT = new LabelControl { Text = "Direccion", Location = new Point(10, 160) };
            txtDireccionTienda.Location = new Point(110, 156);
            txtDireccionTienda.Size = new Size(465, 22);
            txtDireccionTienda.Properties.MaxLength = 250;

            btnRegistrarTienda.Text = "1) Registrar / sincronizar tienda";
            btnRegistrarTienda.Location = new Point(590, 128);
            btnRegistrarTienda.Size = new Size(240, 30);

            btnRegistrar.Text = "2) Validar y registrar reloj";
            btnRegistrar.Location = new Point(760, 8);
            btnRegistrar.Size = new Size(220, 30);

            btnRefrescar.Text = "Refrescar dispositivos locales";
            btnRefrescar.Location = new Point(760, 44);
            btnRefrescar.Size = new Size(220, 30);

            // Events are wired once. RegistrarTienda and Registrar are async void, so each handler
            // returns at its first await; disabling the button inside them is what blocks a second
            // click while a call is still pending.
            btnRegistrarTienda.Click += (s, e) => RegistrarTienda();
            btnRegistrar.Click += (s, e) => Registrar();
            btnRefrescar.Click += (s, e) => RefrescarLocales();
            // Any change of the selected store, whether made by the user or by
            // CargarTiendasLocales setting EditValue, rewrites the central store editor.
            luTiendaLocal.EditValueChanged += (s, e) => AplicarMapeoTiendaSeleccionada();

            pnlTop.Controls.AddRange(new Control[]
            {
                lblEmpLocal, txtEmpresaLocal, lblEmpCentral, txtEmpresaCentral, lblSerial, txtSerial,
                lblModelo, txtModelo, lblTiendaC, spTiendaCentral, lblTiendaL, luTiendaLocal,
                lblEstado, txtEstado, lblDispId, txtDispositivoId,
                lblNomTienda, txtNombreTienda, lblCiudadT, txtCiudadTienda, lblDirT, txtDireccionTienda,
                btnRegistrarTienda, btnRegistrar, btnRefrescar
            });

            var pnlInfo = new PanelControl { Dock = DockStyle.Bottom, Height = 24 };
            lblInfo.Dock = DockStyle.Fill;
            lblInfo.AutoSizeMode = LabelAutoSizeMode.Horizontal;
            pnlInfo.Controls.Add(lblInfo);
            Controls.Add(pnlInfo);

            // WinForms docks controls in reverse z-order, so bringing the Fill grid to the front
            // lays it out last and gives it only the area left between the top and bottom panels.
            grid.Dock = DockStyle.Fill;
            grid.MainView = gv;
            grid.ViewCollection.Add(gv);
            Controls.Add(grid);
            grid.BringToFront();
            // Columns come from whatever table RefrescarLocales binds; with auto width off,
            // BestFitColumns is what sizes them after each bind.
            gv.OptionsView.ColumnAutoWidth = false;
            gv.OptionsBehavior.Editable = false;
            gv.OptionsSelection.MultiSelect = false;
        }

        private void CargarContexto()
        {
            int codEmp = VariablesGlobales.CodEmpresa;
            txtEmpresaLocal.Text = "Empresa " + codEmp;
            try
            {
                // A null result is handled below. Any exception, including one thrown later by
                // CargarTiendasLocales inside this same try, lands in the catch and replaces the
                // central company text with "(error)".
                ConfigApiReloj cfg = ConfigApiReloj.Obtener(codEmp);
                if (cfg == null)
                {
                    txtEmpresaCentral.Text = "(sin ConfigApiReloj)";
                    lblInfo.Text = "Esta empresa no tiene ConfigApiReloj: configure clientId/secret/codempresaCentral antes de registrar.";
                }
                else
                {
                    // A configuration whose codempresaCentral is 0 or below is shown as missing
                    // but does not stop the stores from loading.
                    txtEmpresaCentral.Text = cfg.codempresaCentral > 0
                        ? "Empresa central " + cfg.codempresaCentral
                        : "(sin codempresaCentral)";
                }
                // Passing 0 forces no selection: a lone store is selected automatically, and
                // otherwise the lookup keeps its current value.
                CargarTiendasLocales(0);
            }
            catch (Exception ex)
            {
                txtEmpresaCentral.Text = "(error)";
                lblInfo.Text = "No se pudo leer ConfigApiReloj: " + ex.Message;
            }
        }

        /// <summary>
        /// Carga las tiendas locales con su mapeo ya resuelto al central (TiendaIdCentral).
        /// Si solo hay UNA tienda local, la selecciona automaticamente. Si se indica
        /// seleccionarTiendaId (recien sincronizada), la selecciona despues de refrescar.
        /// </summary>
        private void CargarTiendasLocales(int seleccionarTiendaId)
        {
            // The table is re-read on every call and replaces the previous one, both as the lookup
            // source and as the table the mapping searches.
            _tiendas = _en.ObtenerTiendasLocales(VariablesGlobales.CodEmpresa);
            luTiendaLocal.Properties.DataSource = _tiendas;
            // Selection priority, worked through: seleccionarTiendaId 7 selects store 7 even when
            // several exist. With 0 and a single row whose TiendaId is 3, store 3 is selected.
            // With 0 and two rows, the selection is left unchanged.
            if (seleccionarTiendaId > 0)
            {
                luTiendaLocal.EditValue = seleccionarTiendaId;
            }
            else if (_tiendas.Rows.Count == 1)
            {
                luTiendaLocal.EditValue = _tiendas.Rows[0]["TiendaId"];
            }
            // This overwrites any status text set just before, such as the missing-configuration
            // message written by CargarContexto.
            if (_tiendas.Rows.Count == 0)
            {
                lblInfo.Text = "No hay tiendas locales sincronizadas. Complete los datos y pulse '1) Registrar / sincronizar tienda'.";
            }
            // The explicit call is needed because setting EditValue to the value it already holds,
            // as after re-synchronizing the selected store, may not raise EditValueChanged, yet
            // the reloaded row can carry a new TiendaIdCentral.
            AplicarMapeoTiendaSeleccionada();
        }

        /// <summary>
        /// Al elegir una tienda local, completa la tienda central del mapeo (o 0 si no
        /// hay mapeo).
        /// </summary>
        private void AplicarMapeoTiendaSeleccionada()
        {
            // Resetting first means every early return leaves 0, which Registrar then rejects.
            // That covers no table, no selection, a value that cannot be converted, and a TiendaId
            // absent from _tiendas.
            spTiendaCentral.EditValue = 0;
            if (_tiendas == null || luTiendaLocal.EditValue == null) return;
            int tiendaId;
            try { tiendaId = Convert.ToInt32(luTiendaLocal.EditValue); } catch { return; }
            foreach (DataRow r in _tiendas.Rows)
            {
                if (Convert.ToInt32(r["TiendaId"]) == tiendaId)
                {
                    // Example: a row with TiendaId 3 and TiendaIdCentral 12 sets the editor to 12,
                    // while DBNull leaves it at 0 for an unmapped store.
                    if (r["TiendaIdCentral"] != DBNull.Value)
                        spTiendaCentral.EditValue = Convert.ToInt32(r["TiendaIdCentral"]);
                    return;
                }
            }
        }

        /// <summary>
        /// Alta unificada de tienda: primero en el CENTRAL (obtiene TiendaIdCentral) y
        /// luego sincroniza la tienda LOCAL.
        /// </summary>
        private async void RegistrarTienda()
        {
            // Inputs are read on the UI thread before Task.Run. Only the name is required; city
            // and address may be empty strings.
            string nombre = (txtNombreTienda.Text ?? "").Trim();
            string ciudad = (txtCiudadTienda.Text ?? "").Trim();
            string direccion = (txtDireccionTienda.Text ?? "").Trim();
            if (nombre.Length == 0)
            {
                XtraMessageBox.Show("Ingrese el nombre de la tienda.", "Registrar tienda",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtNombreTienda.Focus();
                return;
            }
            try
            {
                // The button stays disabled until the finally block, which also runs for the
                // return inside this try, so it is re-enabled on every path.
                btnRegistrarTienda.Enabled = false;
                lblInfo.Text = "Registrando tienda en el API y sincronizando la tienda local...";
                // The call runs on a worker thread, and the code after await resumes on the UI
                // thread, where the controls below are updated. A null user name is sent as an
                // empty string.
                ResultadoRegistroTienda r = await Task.Run(() =>
                    _en.RegistrarYSincronizarTienda(
                        VariablesGlobales.CodEmpresa, nombre, ciudad, direccion,
                        VariablesGlobales.Usuario ?? ""));

                if (!r.Exito)
                {
                    // ApiOk tells which step failed. When ApiOk is true but Exito is false, the
                    // central step passed and the message is EstadoLocal followed by MensajeLocal;
                    // otherwise it is EstadoApi followed by MensajeApi.
                    string msg = r.ApiOk ? (r.EstadoLocal + ": " + r.MensajeLocal)
                                         : (r.EstadoApi + ": " + r.MensajeApi);
                    lblInfo.Text = "No se completo la tienda: " + msg;
                    XtraMessageBox.Show(
                        "No se completo el registro de la tienda:\n" + msg,
                        "Registrar tienda", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // Reloads the stores and selects the new local one; through the mapping this fills
                // the central store editor, so the clock can be registered next.
                CargarTiendasLocales(r.TiendaIdLocal);
                lblInfo.Text = "Tienda sincronizada. Central " + r.TiendaIdCentral + " / Local " + r.TiendaIdLocal + ". Ahora registre el reloj.";
                XtraMessageBox.Show(
                    "Tienda registrada y sincronizada.\n\nTienda central: " + r.TiendaIdCentral
                    + "\nTienda local: " + r.TiendaIdLocal,
                    "Registrar tienda", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                lblInfo.Text = "Error al registrar tienda: " + ex.Message;
                XtraMessageBox.Show("No se pudo registrar la tienda:\n" + ex.Message,
                    "Registrar tienda", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                btnRegistrarTienda.Enabled = true;
            }
        }

        private async void Registrar()
        {
            // The serial is required. The model is optional and is sent as typed, even if the user
            // empties the default text.
            string serial = (txtSerial.Text ?? "").Trim();
            if (serial.Length == 0)
            {
                XtraMessageBox.Show("Ingrese el SerialNumber del reloj.", "Registrar reloj",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtSerial.Focus();
                return;
            }
            int codempresaLocal = VariablesGlobales.CodEmpresa;
            string usuario = VariablesGlobales.Usuario ?? "";
            string modelo = (txtModelo.Text ?? "").Trim();

            // Convert.ToInt32 turns a null EditValue into 0, and a non-numeric value throws into
            // the catch, so both cases end as 0 and fail the checks below.
            int tiendaIdCentral = 0;
            int tiendaIdLocal = 0;
            try { tiendaIdCentral = Convert.ToInt32(spTiendaCentral.Value); } catch { tiendaIdCentral = 0; }
            try { tiendaIdLocal = Convert.ToInt32(luTiendaLocal.EditValue); } catch { tiendaIdLocal = 0; }
            // The two preconditions are checked in order: first a local store must be chosen, then
            // that store must have a central mapping. Example: a store whose TiendaIdCentral is
            // DBNull passes the first check and stops at the second.
            if (tiendaIdLocal <= 0)
            {
                XtraMessageBox.Show("Seleccione la tienda LOCAL a la que pertenece el reloj.",
                    "Registrar reloj", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                luTiendaLocal.Focus();
                return;
            }
            if (tiendaIdCentral <= 0)
            {
                XtraMessageBox.Show(
                    "La tienda local seleccionada aun no esta sincronizada con el API.\n" +
                    "Use primero '1) Registrar / sincronizar tienda'.",
                    "Registrar reloj", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                // The button stays disabled until the finally block, so it cannot be clicked again
                // while the worker call is pending.
                btnRegistrar.Enabled = false;
                txtEstado.Text = "Procesando...";
                lblInfo.Text = "Autenticando y registrando el reloj en la API central...";
                // Every input was copied into locals beforehand, so the worker-thread lambda reads
                // no controls.
                ResultadoRegistroReloj r = await Task.Run(() =>
                    _en.RegistrarYSincronizar(codempresaLocal, serial, modelo,
                        tiendaIdCentral, tiendaIdLocal, usuario));
                // The grid is reloaded after every call that returns, whatever the result, so a
                // device the API accepted shows up as soon as it exists locally.
                MostrarResultado(r);
                RefrescarLocales();
            }
            catch (Exception ex)
            {
                txtEstado.Text = "ERROR";
                lblInfo.Text = "Error: " + ex.Message;
                XtraMessageBox.Show("No se pudo registrar el reloj:\n" + ex.Message,
                    "Registrar reloj", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                btnRegistrar.Enabled = true;
            }
        }

        /// <summary>
        /// Turns the result into one of four displays. A null result shows only ERROR. An API
        /// rejection shows the API state, clears the id and reports that nothing was inserted. Full
        /// success shows both states and the canonical id. API success with a local failure shows
        /// the id and asks the user to retry.
        /// </summary>
        private void MostrarResultado(ResultadoRegistroReloj r)
        {
            if (r == null)
            {
                txtEstado.Text = "ERROR";
                return;
            }
            if (!r.ApiOk)
            {
                txtEstado.Text = r.EstadoApi;
                txtDispositivoId.Text = "";
                // REGISTRADO_OTRA_EMPRESA is the only API state with its own text; every other
                // rejection shows MensajeApi.
                if (r.EstadoApi == "REGISTRADO_OTRA_EMPRESA")
                {
                    lblInfo.Text = "El serial ya esta registrado por OTRA empresa. No se cambio el dueno ni se inserto localmente.";
                    XtraMessageBox.Show("El serial ya esta registrado por otra empresa.\nNo se realiza ningun cambio.",
                        "Registrar reloj", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    lblInfo.Text = "La API no confirmo el registro: " + r.MensajeApi + " (no se inserto nada local).";
                    XtraMessageBox.Show("La API no confirmo el registro:\n" + r.MensajeApi
                        + "\n\nNo se inserto nada localmente.",
                        "Registrar reloj", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                return;
            }

            // From here on ApiOk is true, so the canonical id is shown in both branches; Exito
            // then separates a local success from a local failure.
            txtDispositivoId.Text = r.DispositivoId.ToString();
            if (r.Exito)
            {
                txtEstado.Text = "API " + r.EstadoApi + " / LOCAL " + r.EstadoLocal;
                lblInfo.Text = "DispositivoId canonico " + r.DispositivoId +
                               " (central: empresa " + r.CodempresaDispositivo + ", tienda " + r.TiendaIdCentral +
                               "; local: empresa " + r.CodempresaLocal + ", tienda " + r.TiendaIdLocal +
                               "). Ya disponible para enrolamientos.";
                XtraMessageBox.Show("Reloj registrado y sincronizado.\n\nDispositivoId canonico: " + r.DispositivoId +
                                    "\nAPI: " + r.EstadoApi + "\nLocal: " + r.EstadoLocal,
                    "Registrar reloj", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                txtEstado.Text = "API " + r.EstadoApi + " / LOCAL " + r.EstadoLocal;
                lblInfo.Text = "La API registro el dispositivo (id " + r.DispositivoId +
                               ") pero la replica local no quedo: " + r.EstadoLocal + ". " + r.MensajeLocal +
                               " Puede reintentar (la API devolvera EXISTENTE).";
                XtraMessageBox.Show("La API registro el dispositivo (DispositivoId " + r.DispositivoId +
                                    "),\npero la replica LOCAL no se completo:\n\n" + r.EstadoLocal + ": " + r.MensajeLocal +
                                    "\n\nCorrija la causa y pulse 'Validar y registrar' de nuevo (es idempotente).",
                    "Registrar reloj", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Binds whatever table ObtenerDispositivosLocales returns. On error the grid keeps its
        /// previous content and only the status line changes.
        /// </summary>
        private void RefrescarLocales()
        {
            try
            {
                DataTable t = _en.ObtenerDispositivosLocales();
                grid.DataSource = t;
                gv.BestFitColumns();
            }
            catch (Exception ex)
            {
                lblInfo.Text = "No se pudieron leer los dispositivos locales: " + ex.Message;
            }
        }
    }
}
