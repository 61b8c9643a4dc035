/*
 * Client-side wrapper for an employee reimbursement that turns each operation into a call on
 * ServiceLocator.Reembolso, or on the ServiceLocator.ReembolsoPagoCaja client for petty-cash
 * payments. An instance keeps one reimbursement header in private fields. Those fields are filled
 * from the API header by CreateAsync or the two-argument constructor, or by the property setters
 * before InsertarAsync/Insertar, which stores the new id. The workflow, payment and attachment
 * calls send the stored pcodreembolso and pcodempresa, so one of those steps must come first, and
 * none of them refreshes the fields afterwards. Read methods take their keys as arguments, and API
 * tables pass through GalvefenToDt and GalvefenUnwrap to become DataTables of plain CLR values.
 */
using System;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.CajaChicaCircuitos.C;
using Entidades.Client.CajaChicaCircuitos.C;

namespace Entidades.Client
{
    /// <summary>
    /// Reembolso de empleado: cabecera, flujo de aprobación, pagos, contabilización,
    /// liquidación y adjuntos, todo a través de la API (ServiceLocator.Reembolso).
    /// </summary>
    public class ReembolsoEmpleado
    {
        /// <summary>
        /// Id of the loaded or newly inserted reimbursement. It is 0 when nothing was loaded or the
        /// header lookup found no row. Every instance operation except insertion sends it as
        /// codreembolso.
        /// </summary>
        private int pcodreembolso;
        /// <summary>
        /// Company key sent with every instance call, including insertion.
        /// </summary>
        private int pcodempresa;
        private string pcodempleado;
        /// <summary>
        /// When this is null or empty, the insert methods send "R" instead. The load paths also set
        /// "R" when no header row exists.
        /// </summary>
        private string ptipo;
        /// <summary>
        /// Sent as an eight-digit yyyyMMdd string formatted with the invariant culture, so the time
        /// of day is dropped. It is DateTime.MinValue when the header has no date or no header was
        /// found.
        /// </summary>
        private DateTime pfecha;
        /// <summary>
        /// Filled only from the header on load; no method in this class sends or recalculates it.
        /// </summary>
        private decimal pmontototal;
        private string pdescripcion;
        /// <summary>
        /// Read from the header on load. Workflow calls return the API's reply but do not write
        /// here, so the value stays as loaded until the header is read again.
        /// </summary>
        private string pestado;
        private string pformaPagoFinal;
        private string pcodcaja;
        private string pcodbanco;
        /// <summary>
        /// The insert methods send "001" when this is null or empty.
        /// </summary>
        private string psucursal;
        /// <summary>
        /// Integer flag read from the header; 0 when the cell is DBNull or no row was found.
        /// </summary>
        private int panulado;

        // ── Cabecera ───────────────────────────────────────────────────────

        public async Task<int> InsertarAsync(string usuarioRegistra)
        {
            // Null strings become "" and an empty type or branch takes its default before sending.
            // The API's integer reply is treated as the new reimbursement id.
            int r = await ServiceLocator.Reembolso.Insertar(new ReembolsoInsertDto
            {
                codempresa = pcodempresa,
                codempleado = pcodempleado ?? "",
                tipo = string.IsNullOrEmpty(ptipo) ? "R" : ptipo,
                fecha = pfecha.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture),
                descripcion = pdescripcion ?? "",
                sucursal = string.IsNullOrEmpty(psucursal) ? "001" : psucursal,
                usuarioRegistra = usuarioRegistra ?? ""
            }).ConfigureAwait(false);
            // Keeping the returned id is what ties later workflow, payment and attachment calls on
            // this instance to the inserted record. Without it they would keep sending the
            // previous value, 0 on a fresh instance.
            pcodreembolso = r;
            return r;
        }

        /// <summary>
        /// Takes employee, type, date and description from its arguments, not from the fields, and
        /// does not copy them back. After a successful update the properties still show the old
        /// values. An empty type falls back to "R" as on insert, and the branch is not sent.
        /// </summary>
        public async Task ActualizarCabeceraAsync(string codempleado, string tipo, DateTime fecha,
            string descripcion)
        {
            await ServiceLocator.Reembolso.ActualizarCabecera(new ReembolsoActualizarCabeceraDto
            {
                codreembolso = pcodreembolso,
                codempresa = pcodempresa,
                codempleado = codempleado ?? "",
                tipo = string.IsNullOrEmpty(tipo) ? "R" : tipo,
                fecha = fecha.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture),
                descripcion = descripcion ?? ""
            }).ConfigureAwait(false);
        }

        // ── Workflow ───────────────────────────────────────────────────────

        public async Task<string> AprobarAsync(string usuarioAprueba, string observacion)
        {
            // Returns the API's string reply unchanged; this class does not interpret it. A null
            // user or note becomes "" before sending.
            return await ServiceLocator.Reembolso.Aprobar(new ReembolsoAccionDto
            {
                codreembolso = pcodreembolso,
                codempresa = pcodempresa,
                usuario = usuarioAprueba ?? "",
                observacion = observacion ?? ""
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Uses the same action DTO as Aprobar and Rechazar but sets no observacion, so that member
        /// keeps the DTO's default.
        /// </summary>
        public async Task<string> SolicitarAsync(string usuarioSolicita)
        {
            return await ServiceLocator.Reembolso.Solicitar(new ReembolsoAccionDto
            {
                codreembolso = pcodreembolso,
                codempresa = pcodempresa,
                usuario = usuarioSolicita ?? ""
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Same shape as AprobarAsync: the stored ids plus the user and note, with nulls turned
        /// into "".
        /// </summary>
        public async Task<string> RechazarAsync(string usuarioRechaza, string observacion)
        {
            return await ServiceLocator.Reembolso.Rechazar(new ReembolsoAccionDto
            {
                codreembolso = pcodreembolso,
                codempresa = pcodempresa,
                usuario = usuarioRechaza ?? "",
                observacion = observacion ?? ""
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Records a payment made outside the petty-cash path further down. Movement id and origin
        /// pass through as given, and null strings become "".
        /// </summary>
        public async Task<string> RegistrarPagoOtrosAsync(string formaPagoFinal, string codbanco,
            int codmovimientopago, string origenpago, string usuarioPaga)
        {
            return await ServiceLocator.Reembolso.RegistrarPagoOtros(new ReembolsoPagoOtrosDto
            {
                codreembolso = pcodreembolso,
                codempresa = pcodempresa,
                formaPagoFinal = formaPagoFinal ?? "",
                codbanco = codbanco ?? "",
                codmovimientopago = codmovimientopago,
                origenpago = origenpago ?? "",
                usuarioPaga = usuarioPaga ?? ""
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends only the two stored keys; the API's string reply is returned as is.
        /// </summary>
        public async Task<string> AnularAsync()
        {
            return await ServiceLocator.Reembolso.Anular(pcodreembolso, pcodempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the stored ids and the user only.
        /// </summary>
        public async Task<string> RendirAsync(string usuarioRinde)
        {
            return await ServiceLocator.Reembolso.Rendir(new ReembolsoRendirDto
            {
                codreembolso = pcodreembolso,
                codempresa = pcodempresa,
                usuario = usuarioRinde ?? ""
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns a typed result DTO instead of a string. Amount, movement id and reference are
        /// forwarded without checks in this class.
        /// </summary>
        public async Task<ReembolsoPrestamoCobroResultDto> RegistrarAbonoPrestamoAsync(decimal monto,
            string formaPago, string origen, int codmovimiento, string referencia, string usuario)
        {
            return await ServiceLocator.Reembolso.RegistrarCobroPrestamo(new ReembolsoPrestamoCobroDto
            {
                codreembolso = pcodreembolso,
                codempresa = pcodempresa,
                monto = monto,
                formaPago = formaPago ?? "",
                origen = origen ?? "",
                codmovimiento = codmovimiento,
                referencia = referencia ?? "",
                usuario = usuario ?? ""
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Voucher number, month, year and fiscal year are forwarded as given; only the string
        /// arguments are normalised, with null becoming "".
        /// </summary>
        public async Task<string> ContabilizarAsync(int numeroComprobante, int mesComprobante,
            int anioComprobante, int ejercicioComprobante, string referenciaManual, string usuario,
            string observacion)
        {
            return await ServiceLocator.Reembolso.Contabilizar(new ReembolsoContabilizarDto
            {
                codreembolso = pcodreembolso,
                codempresa = pcodempresa,
                numeroComprobante = numeroComprobante,
                mesComprobante = mesComprobante,
                anioComprobante = anioComprobante,
                ejercicioComprobante = ejercicioComprobante,
                referenciaManual = referenciaManual ?? "",
                usuario = usuario ?? "",
                observacion = observacion ?? ""
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Forwards the rendered amount and the settlement movement as given and returns the API's
        /// typed result DTO.
        /// </summary>
        public async Task<ReembolsoLiquidarResultDto> LiquidarAsync(decimal montoRendido,
            string origenLiquidacion, int codmovimientoLiquidacion, string usuario, string observacion)
        {
            return await ServiceLocator.Reembolso.Liquidar(new ReembolsoLiquidarDto
            {
                codreembolso = pcodreembolso,
                codempresa = pcodempresa,
                montoRendido = montoRendido,
                origenLiquidacion = origenLiquidacion ?? "",
                codmovimientoLiquidacion = codmovimientoLiquidacion,
                usuario = usuario ?? "",
                observacion = observacion ?? ""
            }).ConfigureAwait(false);
        }

        // ── Adjuntos ───────────────────────────────────────────────────────

        public async Task<int> AdjuntoAgregarAsync(int codlinea, string nombreArchivo, string tipoContenido,
            long tamanoBytes, string url, string hashSha256, string usuario)
        {
            // Registers attachment metadata only: name, content type, size, URL and a hash the
            // caller supplies. No file bytes travel in this call. Returns the int the API replies
            // with.
            return await ServiceLocator.Reembolso.AdjuntoAgregar(new ReembolsoAdjuntoInsertDto
            {
                codreembolso = pcodreembolso,
                codempresa = pcodempresa,
                codlinea = codlinea,
                nombreArchivo = nombreArchivo ?? "",
                tipoContenido = tipoContenido ?? "",
                tamanoBytes = tamanoBytes,
                url = url ?? "",
                hashSha256 = hashSha256 ?? "",
                usuario = usuario ?? ""
            }).ConfigureAwait(false);
        }

        public async Task AdjuntoEliminarAsync(int registro)
        {
            // Argument order here is reimbursement id, attachment record, company, unlike the
            // (codreembolso, codempresa) order used by the read calls.
            await ServiceLocator.Reembolso.AdjuntoEliminar(pcodreembolso, registro, pcodempresa)
                .ConfigureAwait(false);
        }

        // ── Lectura (async) ────────────────────────────────────────────────

        public async Task<DataTable> ObtenerCabeceraAsync(int codreembolso, int codempresa)
        {
            // Only returns the table and does not load it into this instance's fields, unlike
            // CreateAsync.
            return GalvefenToDt(await ServiceLocator.Reembolso.ObtenerCabecera(codreembolso, codempresa)
                .ConfigureAwait(false));
        }

        public async Task<DataTable> ObtenerBusPerAsync(int codempresa, string codempleado, string tipo,
            string estado, DateTime desde, DateTime hasta)
        {
            // Null filters become "" before sending. Both date bounds are formatted yyyyMMdd with
            // the invariant culture, so only the calendar day of each bound reaches the API.
            return GalvefenToDt(await ServiceLocator.Reembolso.BuscarPersonalizado(
                    codempresa, codempleado ?? "", tipo ?? "", estado ?? "",
                    desde.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture), hasta.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture))
                .ConfigureAwait(false));
        }

        /// <summary>
        /// Like the other list readers, this ignores instance state and converts the API table with
        /// GalvefenToDt. A null reply from the API gives an empty table with no columns.
        /// </summary>
        public async Task<DataTable> ObtenerPendientesAprobacionAsync(int codempresa)
        {
            return GalvefenToDt(await ServiceLocator.Reembolso.ObtenerPendientesAprobacion(codempresa)
                .ConfigureAwait(false));
        }

        /// <summary>
        /// Same pattern as the other list readers: a company key in, a DataTable out.
        /// </summary>
        public async Task<DataTable> ObtenerAprobadosPendientesPagoAsync(int codempresa)
        {
            return GalvefenToDt(await ServiceLocator.Reembolso.ObtenerAprobadosPendientesPago(codempresa)
                .ConfigureAwait(false));
        }

        /// <summary>
        /// Same pattern: the company key is forwarded and the reply is converted with GalvefenToDt.
        /// </summary>
        public async Task<DataTable> ObtenerPendientesContabilizacionAsync(int codempresa)
        {
            return GalvefenToDt(await ServiceLocator.Reembolso.ObtenerPendientesContabilizacion(codempresa)
                .ConfigureAwait(false));
        }

        /// <summary>
        /// A null type or state filter becomes "" before sending.
        /// </summary>
        public async Task<DataTable> ObtenerMisSolicitudesAsync(int codempresa, string tipo, string estado)
        {
            return GalvefenToDt(await ServiceLocator.Reembolso.ObtenerMisSolicitudes(codempresa, tipo ?? "", estado ?? "")
                .ConfigureAwait(false));
        }

        /// <summary>
        /// Takes its keys as arguments, so it can list attachments of any reimbursement, not just
        /// the one held by this instance.
        /// </summary>
        public async Task<DataTable> ObtenerAdjuntosAsync(int codreembolso, int codempresa)
        {
            return GalvefenToDt(await ServiceLocator.Reembolso.ObtenerAdjuntos(codreembolso, codempresa)
                .ConfigureAwait(false));
        }

        /// <summary>
        /// Returns the API's decimal directly; no table conversion is involved.
        /// </summary>
        public async Task<decimal> MontoMaxSinAprobacionAsync(int codempresa)
        {
            return await ServiceLocator.Reembolso.MontoMaxSinAprobacion(codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// The combo sources each return a DataTable whose column names come straight from the
        /// API's column list.
        /// </summary>
        public async Task<DataTable> ObtenerEmpleadosComboAsync()
        {
            return GalvefenToDt(await ServiceLocator.Reembolso.ComboEmpleados().ConfigureAwait(false));
        }

        /// <summary>
        /// Company-scoped combo source, converted with GalvefenToDt.
        /// </summary>
        public async Task<DataTable> ObtenerCuentasComboAsync(int codempresa)
        {
            return GalvefenToDt(await ServiceLocator.Reembolso.ComboCuentasIngresoEgreso(codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Company-scoped list of petty-cash boxes for a combo. This is separate from
        /// ObtenerCajasPagadorasAsync, which goes through the payment client.
        /// </summary>
        public async Task<DataTable> ObtenerCajasChicaComboAsync(int codempresa)
        {
            return GalvefenToDt(await ServiceLocator.Reembolso.ComboCajasChica(codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Combo source with no parameters.
        /// </summary>
        public async Task<DataTable> ObtenerTiposMovEgresoComboAsync()
        {
            return GalvefenToDt(await ServiceLocator.Reembolso.ComboTiposMovEgreso().ConfigureAwait(false));
        }

        /// <summary>
        /// Company-scoped bank list, converted with GalvefenToDt.
        /// </summary>
        public async Task<DataTable> ObtenerBancosComboAsync(int codempresa)
        {
            return GalvefenToDt(await ServiceLocator.Reembolso.ComboBancos(codempresa).ConfigureAwait(false));
        }

        public async Task<DataTable> ObtenerLineaAsync(int codreembolso, int registro, int codempresa)
        {
            // Arguments are reimbursement, line record and company, in that order.
            return GalvefenToDt(await ServiceLocator.Reembolso.ObtenerLinea(codreembolso, registro, codempresa)
                .ConfigureAwait(false));
        }

        /// <summary>
        /// Loads the header into the fields. It is called only from CreateAsync, right after the
        /// parameterless constructor.
        /// </summary>
        private async Task InitializeFromApiAsync(int codreembolso, int codempresa)
        {
            DataTable dt = GalvefenToDt(
                await ServiceLocator.Reembolso.ObtenerCabecera(codreembolso, codempresa).ConfigureAwait(false));
            // Only the first row is used. An empty table sends control to the reset branch.
            if (dt != null && dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];
                // These direct indexers require the codreembolso, codempresa, fecha, montototal
                // and anulado columns to exist; only the string fields go through S, which accepts
                // a missing column. Numbers arrive as long or double from GalvefenUnwrap, which
                // Convert accepts: for example, a JSON 150.75 arrives as double 150.75 and becomes
                // decimal 150.75.
                pcodreembolso = Convert.ToInt32(dr["codreembolso"]);
                pcodempresa = Convert.ToInt32(dr["codempresa"]);
                pcodempleado = S(dr, "codempleado");
                ptipo = S(dr, "tipo");
                // A JSON string in ISO date form has already become a DateTime in GalvefenUnwrap.
                // Any other string is parsed by Convert.ToDateTime using the current culture.
                pfecha = dr["fecha"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(dr["fecha"]);
                pmontototal = dr["montototal"] == DBNull.Value ? 0 : Convert.ToDecimal(dr["montototal"]);
                pdescripcion = S(dr, "descripcion");
                pestado = S(dr, "estado");
                pformaPagoFinal = S(dr, "formaPagoFinal");
                pcodcaja = S(dr, "codcaja");
                pcodbanco = S(dr, "codbanco");
                psucursal = S(dr, "sucursal");
                panulado = dr["anulado"] == DBNull.Value ? 0 : Convert.ToInt32(dr["anulado"]);
            }
            else
            {
                // Reset values when no header is found: id and company 0, type "R", empty strings
                // rather than null and DateTime.MinValue. Later instance calls would then send 0
                // as the id.
                pcodreembolso = 0; pcodempresa = 0; pcodempleado = ""; ptipo = "R";
                pfecha = DateTime.MinValue; pmontototal = 0; pdescripcion = "";
                pestado = ""; pformaPagoFinal = ""; pcodcaja = ""; pcodbanco = ""; psucursal = "";
                panulado = 0;
            }
        }

        /// <summary>Carga async de un reembolso existente.</summary>
        public static async Task<ReembolsoEmpleado> CreateAsync(int codreembolso, int codempresa)
        {
            // Constructing first and loading afterwards keeps the network call out of the
            // constructor, which cannot be awaited.
            var r = new ReembolsoEmpleado();
            await r.InitializeFromApiAsync(codreembolso, codempresa).ConfigureAwait(false);
            return r;
        }

        // ── Propiedades ─────────────────────────────────────────────────

        public int codreembolso { get { return pcodreembolso; } set { pcodreembolso = value; } }
        /// <summary>
        /// Plain pass-through properties: the setters write the fields directly. A caller can set
        /// codreembolso and codempresa and run workflow calls without loading the header first.
        /// </summary>
        public int codempresa { get { return pcodempresa; } set { pcodempresa = value; } }
        public string codempleado { get { return pcodempleado; } set { pcodempleado = value; } }
        public string tipo { get { return ptipo; } set { ptipo = value; } }
        public DateTime fecha { get { return pfecha; } set { pfecha = value; } }
        public decimal montototal { get { return pmontototal; } set { pmontototal = value; } }
        public string descripcion { get { return pdescripcion; } set { pdescripcion = value; } }
        public string estado { get { return pestado; } set { pestado = value; } }
        public string formaPagoFinal { get { return pformaPagoFinal; } set { pformaPagoFinal = value; } }
        public string codcaja { get { return pcodcaja; } set { pcodcaja = value; } }
        public string codbanco { get { return pcodbanco; } set { pcodbanco = value; } }
        public string sucursal { get { return psucursal; } set { psucursal = value; } }
        public int anulado { get { return panulado; } set { panulado = value; } }

        /// <summary>
        /// Leaves every field at its language default: 0, null strings and DateTime.MinValue. The
        /// null strings are covered by the null handling in the insert methods.
        /// </summary>
        public ReembolsoEmpleado() { }

        /// <summary>Sincrónico = .GetAwaiter().GetResult(): en UI Windows bloquea el hilo visual — preferir CreateAsync.</summary>
        public ReembolsoEmpleado(int codreembolso, int codempresa)
        {
            // Same mapping as InitializeFromApiAsync, but blocking. Both copies have to change
            // together when a header column is added or renamed.
            DataTable dt = GalvefenToDt(
                ServiceLocator.Reembolso.ObtenerCabecera(codreembolso, codempresa).GetAwaiter().GetResult());
            if (dt != null && dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];
                pcodreembolso = Convert.ToInt32(dr["codreembolso"]);
                pcodempresa = Convert.ToInt32(dr["codempresa"]);
                pcodempleado = S(dr, "codempleado");
                ptipo = S(dr, "tipo");
                pfecha = dr["fecha"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(dr["fecha"]);
                pmontototal = dr["montototal"] == DBNull.Value ? 0 : Convert.ToDecimal(dr["montototal"]);
                pdescripcion = S(dr, "descripcion");
                pestado = S(dr, "estado");
                pformaPagoFinal = S(dr, "formaPagoFinal");
                pcodcaja = S(dr, "codcaja");
                pcodbanco = S(dr, "codbanco");
                psucursal = S(dr, "sucursal");
                panulado = dr["anulado"] == DBNull.Value ? 0 : Convert.ToInt32(dr["anulado"]);
            }
            else
            {
                pcodreembolso = 0; pcodempresa = 0; pcodempleado = ""; ptipo = "R";
                pfecha = DateTime.MinValue; pmontototal = 0; pdescripcion = "";
                pestado = ""; pformaPagoFinal = ""; pcodcaja = ""; pcodbanco = ""; psucursal = "";
                panulado = 0;
            }
        }

        // ── Cabecera ───────────────────────────────────────────────────

        /// <summary>Sincrónico = .GetAwaiter().GetResult(): en UI Windows bloquea el hilo visual — preferir las variantes Async y awaitarlas.</summary>
        public int Insertar(string usuarioRegistra)
        {
            // Blocking form of InsertarAsync with the same defaults ("R" for type, "001" for
            // branch). GetResult rethrows the original exception rather than an
            // AggregateException.
            int r = ServiceLocator.Reembolso.Insertar(new ReembolsoInsertDto
            {
                codempresa = pcodempresa,
                codempleado = pcodempleado ?? "",
                tipo = string.IsNullOrEmpty(ptipo) ? "R" : ptipo,
                fecha = pfecha.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture),
                descripcion = pdescripcion ?? "",
                sucursal = string.IsNullOrEmpty(psucursal) ? "001" : psucursal,
                usuarioRegistra = usuarioRegistra ?? ""
            }).GetAwaiter().GetResult();
            // Kept for the same reason as in InsertarAsync: later calls on this instance use this
            // id.
            pcodreembolso = r;
            return r;
        }

        public void ActualizarCabecera(string codempleado, string tipo, DateTime fecha,
            string descripcion)
        {
            // As in the async version, the arguments are not written back into the fields.
            ServiceLocator.Reembolso.ActualizarCabecera(new ReembolsoActualizarCabeceraDto
            {
                codreembolso = pcodreembolso,
                codempresa = pcodempresa,
                codempleado = codempleado ?? "",
                tipo = string.IsNullOrEmpty(tipo) ? "R" : tipo,
                fecha = fecha.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture),
                descripcion = descripcion ?? ""
            }).GetAwaiter().GetResult();
        }

        // ── Workflow ───────────────────────────────────────────────────

        /// <summary>Sincrónico = .GetAwaiter().GetResult(): en UI Windows bloquea el hilo visual — preferir las variantes Async y awaitarlas.</summary>
        public string Aprobar(string usuarioAprueba, string observacion)
        {
            // Blocking form of AprobarAsync, with the same DTO and null handling.
            return ServiceLocator.Reembolso.Aprobar(new ReembolsoAccionDto
            {
                codreembolso = pcodreembolso,
                codempresa = pcodempresa,
                usuario = usuarioAprueba ?? "",
                observacion = observacion ?? ""
            }).GetAwaiter().GetResult();
        }

        /// <summary>Sincrónico = .GetAwaiter().GetResult(): en UI Windows bloquea el hilo visual — preferir las variantes Async y awaitarlas.</summary>
        public string Solicitar(string usuarioSolicita)
        {
            // Blocking form of SolicitarAsync; observacion is again left unset.
            return ServiceLocator.Reembolso.Solicitar(new ReembolsoAccionDto
            {
                codreembolso = pcodreembolso,
                codempresa = pcodempresa,
                usuario = usuarioSolicita ?? ""
            }).GetAwaiter().GetResult();
        }

        /// <summary>Sincrónico = .GetAwaiter().GetResult(): en UI Windows bloquea el hilo visual — preferir las variantes Async y awaitarlas.</summary>
        public string Rechazar(string usuarioRechaza, string observacion)
        {
            // Blocking form of RechazarAsync.
            return ServiceLocator.Reembolso.Rechazar(new ReembolsoAccionDto
            {
                codreembolso = pcodreembolso,
                codempresa = pcodempresa,
                usuario = usuarioRechaza ?? "",
                observacion = observacion ?? ""
            }).GetAwaiter().GetResult();
        }

        // ── Pago desde caja chica ──
        private static ReembolsoPagoCajaApiClient PagoCaja
        {
            // Reads ServiceLocator.ReembolsoPagoCaja on first use and caches it in the static
            // _pagoCaja, so every instance shares one client. If the locator returned null, it
            // would be read again on the next access.
            get { return _pagoCaja ?? (_pagoCaja = ServiceLocator.ReembolsoPagoCaja); }
        }

        /// <summary>
        /// Static, so it works without a loaded reimbursement; only the company key is sent.
        /// </summary>
        public static Task<ReembolsoCajasPagadorasResultDto> ObtenerCajasPagadorasAsync(int codempresa)
        {
            return PagoCaja.CajasPagadorasAsync(codempresa);
        }

        public Task<ReembolsoEvaluacionPagoDto> EvaluarPagoCajaAsync(string codcaja)
        {
            // Returns the client's task directly, without await or ConfigureAwait, so any
            // exception surfaces where the caller awaits it. Sends the stored company and
            // reimbursement plus the chosen cash box.
            return PagoCaja.EvaluarPagoAsync(pcodempresa, pcodreembolso, codcaja);
        }

        public Task<ReembolsoAutorizarPagoResultDto> AutorizarPagoCajaAsync(string codcaja, string hashCondiciones)
        {
            // The caller's hash is sent as HashCondicionesEsperado; a null box code or hash
            // becomes "".
            return PagoCaja.AutorizarPagoAsync(new ReembolsoAutorizarPagoInputDto
            {
                Codempresa = pcodempresa,
                Codreembolso = pcodreembolso,
                Codcaja = codcaja ?? "",
                HashCondicionesEsperado = hashCondiciones ?? ""
            });
        }

        public Task<ReembolsoPagoCajaAtomicoResultDto> PagarCajaAsync(string codcaja, string codtipo,
            string documento, string descripcion)
        {
            // Sends the stored ids with the box, movement type, document and description. Nulls
            // become "" and the task is returned unawaited.
            return PagoCaja.PagarAsync(new ReembolsoPagoCajaAtomicoInputDto
            {
                Codempresa = pcodempresa,
                Codreembolso = pcodreembolso,
                Codcaja = codcaja ?? "",
                Codtipo = codtipo ?? "",
                Documento = documento ?? "",
                Descripcion = descripcion ?? ""
            });
        }

        public Task<ReembolsoAnularPagoCajaResultDto> AnularPagoCajaAsync(string motivo)
        {
            // Identifies the payment only through the stored company and reimbursement ids plus a
            // reason.
            return PagoCaja.AnularPagoAsync(new ReembolsoAnularPagoCajaInputDto
            {
                Codempresa = pcodempresa,
                Codreembolso = pcodreembolso,
                Motivo = motivo ?? ""
            });
        }

        public static bool MarcarPagoCajaAplicado(string idempotencyKey)
        {
            // Static and synchronous: it works from the idempotency key alone, uses no instance
            // ids, and passes the key through without a null check.
            return PagoCaja.MarcarAplicada(idempotencyKey);
        }
        /// <summary>
        /// Backing field for PagoCaja. Because it is static, the cached client stays set for the
        /// life of the process.
        /// </summary>
        private static ReembolsoPagoCajaApiClient _pagoCaja;

        /// <summary>Sincrónico = .GetAwaiter().GetResult(): en UI Windows bloquea el hilo visual — preferir las variantes Async y awaitarlas.</summary>
        public string RegistrarPagoOtros(string formaPagoFinal, string codbanco, int codmovimientopago,
            string origenpago, string usuarioPaga)
        {
            // Blocking form of RegistrarPagoOtrosAsync with the same null handling.
            return ServiceLocator.Reembolso.RegistrarPagoOtros(new ReembolsoPagoOtrosDto
            {
                codreembolso = pcodreembolso,
                codempresa = pcodempresa,
                formaPagoFinal = formaPagoFinal ?? "",
                codbanco = codbanco ?? "",
                codmovimientopago = codmovimientopago,
                origenpago = origenpago ?? "",
                usuarioPaga = usuarioPaga ?? ""
            }).GetAwaiter().GetResult();
        }

        /// <summary>Sincrónico = .GetAwaiter().GetResult(): en UI Windows bloquea el hilo visual — preferir las variantes Async y awaitarlas.</summary>
        public string Anular()
        {
            // Blocking form of AnularAsync; it sends only the two stored keys.
            return ServiceLocator.Reembolso.Anular(pcodreembolso, pcodempresa).GetAwaiter().GetResult();
        }

        /// <summary>Sincrónico = .GetAwaiter().GetResult(): en UI Windows bloquea el hilo visual — preferir las variantes Async y awaitarlas.</summary>
        public string Rendir(string usuarioRinde)
        {
            // Blocking form of RendirAsync.
            return ServiceLocator.Reembolso.Rendir(new ReembolsoRendirDto
            {
                codreembolso = pcodreembolso,
                codempresa = pcodempresa,
                usuario = usuarioRinde ?? ""
            }).GetAwaiter().GetResult();
        }

        /// <summary>Sincrónico = .GetAwaiter().GetResult(): en UI Windows bloquea el hilo visual — preferir las variantes Async y awaitarlas.</summary>
        public ReembolsoPrestamoCobroResultDto RegistrarAbonoPrestamo(decimal monto, string formaPago,
            string origen, int codmovimiento, string referencia, string usuario)
        {
            // Blocking form of RegistrarAbonoPrestamoAsync, returning the same typed result.
            return ServiceLocator.Reembolso.RegistrarCobroPrestamo(new ReembolsoPrestamoCobroDto
            {
                codreembolso = pcodreembolso,
                codempresa = pcodempresa,
                monto = monto,
                formaPago = formaPago ?? "",
                origen = origen ?? "",
                codmovimiento = codmovimiento,
                referencia = referencia ?? "",
                usuario = usuario ?? ""
            }).GetAwaiter().GetResult();
        }

        /// <summary>Sincrónico = .GetAwaiter().GetResult(): en UI Windows bloquea el hilo visual — preferir las variantes Async y awaitarlas.</summary>
        public string Contabilizar(int numeroComprobante, int mesComprobante, int anioComprobante,
            int ejercicioComprobante, string referenciaManual, string usuario, string observacion)
        {
            // Blocking form of ContabilizarAsync; the voucher numbers are forwarded as given.
            return ServiceLocator.Reembolso.Contabilizar(new ReembolsoContabilizarDto
            {
                codreembolso = pcodreembolso,
                codempresa = pcodempresa,
                numeroComprobante = numeroComprobante,
                mesComprobante = mesComprobante,
                anioComprobante = anioComprobante,
                ejercicioComprobante = ejercicioComprobante,
                referenciaManual = referenciaManual ?? "",
                usuario = usuario ?? "",
                observacion = observacion ?? ""
            }).GetAwaiter().GetResult();
        }

        /// <summary>Sincrónico = .GetAwaiter().GetResult(): en UI Windows bloquea el hilo visual — preferir las variantes Async y awaitarlas.</summary>
        public ReembolsoLiquidarResultDto Liquidar(decimal montoRendido, string origenLiquidacion,
            int codmovimientoLiquidacion, string usuario, string observacion)
        {
            // Blocking form of LiquidarAsync.
            return ServiceLocator.Reembolso.Liquidar(new ReembolsoLiquidarDto
            {
                codreembolso = pcodreembolso,
                codempresa = pcodempresa,
                montoRendido = montoRendido,
                origenLiquidacion = origenLiquidacion ?? "",
                codmovimientoLiquidacion = codmovimientoLiquidacion,
                usuario = usuario ?? "",
                observacion = observacion ?? ""
            }).GetAwaiter().GetResult();
        }

        // ── Adjuntos ───────────────────────────────────────────────────

        /// <summary>Sincrónico = .GetAwaiter().GetResult(): en UI Windows bloquea el hilo visual — preferir las variantes Async y awaitarlas.</summary>
        public int AdjuntoAgregar(int codlinea, string nombreArchivo, string tipoContenido,
            long tamanoBytes, string url, string hashSha256, string usuario)
        {
            // Blocking form of AdjuntoAgregarAsync; only metadata is sent.
            return ServiceLocator.Reembolso.AdjuntoAgregar(new ReembolsoAdjuntoInsertDto
            {
                codreembolso = pcodreembolso,
                codempresa = pcodempresa,
                codlinea = codlinea,
                nombreArchivo = nombreArchivo ?? "",
                tipoContenido = tipoContenido ?? "",
                tamanoBytes = tamanoBytes,
                url = url ?? "",
                hashSha256 = hashSha256 ?? "",
                usuario = usuario ?? ""
            }).GetAwaiter().GetResult();
        }

        public void AdjuntoEliminar(int registro)
        {
            // Blocks the calling thread until the deletion call completes; argument order matches
            // the async version.
            ServiceLocator.Reembolso.AdjuntoEliminar(pcodreembolso, registro, pcodempresa)
                .GetAwaiter().GetResult();
        }

        // ── Lectura ────────────────────────────────────────────────────

        /// <summary>Sincrónico = .GetAwaiter().GetResult(): en UI Windows bloquea el hilo visual — preferir las variantes Async y awaitarlas.</summary>
        public DataTable ObtenerCabecera(int codreembolso, int codempresa)
        {
            // Returns the table only; use the two-argument constructor or CreateAsync to fill the
            // fields.
            return GalvefenToDt(ServiceLocator.Reembolso.ObtenerCabecera(codreembolso, codempresa)
                .GetAwaiter().GetResult());
        }

        public DataTable ObtenerBusPer(int codempresa, string codempleado, string tipo, string estado,
            DateTime desde, DateTime hasta)
        {
            // Same filter normalisation and yyyyMMdd date formatting as ObtenerBusPerAsync.
            return GalvefenToDt(ServiceLocator.Reembolso.BuscarPersonalizado(codempresa, codempleado ?? "",
                    tipo ?? "", estado ?? "", desde.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture), hasta.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture))
                .GetAwaiter().GetResult());
        }

        public DataTable ObtenerPendientesAprobacion(int codempresa)
        {
            // Blocking list reader; it ignores instance state.
            return GalvefenToDt(ServiceLocator.Reembolso.ObtenerPendientesAprobacion(codempresa)
                .GetAwaiter().GetResult());
        }

        public DataTable ObtenerAprobadosPendientesPago(int codempresa)
        {
            // Blocking list reader; it ignores instance state.
            return GalvefenToDt(ServiceLocator.Reembolso.ObtenerAprobadosPendientesPago(codempresa)
                .GetAwaiter().GetResult());
        }

        public DataTable ObtenerPendientesContabilizacion(int codempresa)
        {
            // Blocking list reader; it ignores instance state.
            return GalvefenToDt(ServiceLocator.Reembolso.ObtenerPendientesContabilizacion(codempresa)
                .GetAwaiter().GetResult());
        }

        public DataTable ObtenerMisSolicitudes(int codempresa, string tipo, string estado)
        {
            // A null type or state becomes "" as in the async form.
            return GalvefenToDt(ServiceLocator.Reembolso.ObtenerMisSolicitudes(codempresa, tipo ?? "", estado ?? "")
                .GetAwaiter().GetResult());
        }

        /// <summary>Sincrónico = .GetAwaiter().GetResult(): en UI Windows bloquea el hilo visual — preferir las variantes Async y awaitarlas.</summary>
        public DataTable ObtenerAdjuntos(int codreembolso, int codempresa)
        {
            // Blocking form of ObtenerAdjuntosAsync.
            return GalvefenToDt(ServiceLocator.Reembolso.ObtenerAdjuntos(codreembolso, codempresa)
                .GetAwaiter().GetResult());
        }

        /// <summary>Sincrónico = .GetAwaiter().GetResult(): en UI Windows bloquea el hilo visual — preferir las variantes Async y awaitarlas.</summary>
        public decimal MontoMaxSinAprobacion(int codempresa)
        {
            // Returns the API's decimal directly.
            return ServiceLocator.Reembolso.MontoMaxSinAprobacion(codempresa).GetAwaiter().GetResult();
        }

        /// <summary>Sincrónico = .GetAwaiter().GetResult(): en UI Windows bloquea el hilo visual — preferir las variantes Async y awaitarlas.</summary>
        public DataTable ObtenerEmpleadosCombo()
        {
            // Blocking combo source with no parameters.
            return GalvefenToDt(ServiceLocator.Reembolso.ComboEmpleados().GetAwaiter().GetResult());
        }

        /// <summary>Sincrónico = .GetAwaiter().GetResult(): en UI Windows bloquea el hilo visual — preferir las variantes Async y awaitarlas.</summary>
        public DataTable ObtenerCuentasCombo(int codempresa)
        {
            // Blocking combo source keyed by company.
            return GalvefenToDt(ServiceLocator.Reembolso.ComboCuentasIngresoEgreso(codempresa).GetAwaiter().GetResult());
        }

        /// <summary>Sincrónico = .GetAwaiter().GetResult(): en UI Windows bloquea el hilo visual — preferir las variantes Async y awaitarlas.</summary>
        public DataTable ObtenerCajasChicaCombo(int codempresa)
        {
            // Blocking combo source keyed by company.
            return GalvefenToDt(ServiceLocator.Reembolso.ComboCajasChica(codempresa).GetAwaiter().GetResult());
        }

        /// <summary>Sincrónico = .GetAwaiter().GetResult(): en UI Windows bloquea el hilo visual — preferir las variantes Async y awaitarlas.</summary>
        public DataTable ObtenerTiposMovEgresoCombo()
        {
            // Blocking combo source with no parameters.
            return GalvefenToDt(ServiceLocator.Reembolso.ComboTiposMovEgreso().GetAwaiter().GetResult());
        }

        /// <summary>Sincrónico = .GetAwaiter().GetResult(): en UI Windows bloquea el hilo visual — preferir las variantes Async y awaitarlas.</summary>
        public DataTable ObtenerBancosCombo(int codempresa)
        {
            // Blocking combo source keyed by company.
            return GalvefenToDt(ServiceLocator.Reembolso.ComboBancos(codempresa).GetAwaiter().GetResult());
        }

        /// <summary>Sincrónico = .GetAwaiter().GetResult(): en UI Windows bloquea el hilo visual — preferir las variantes Async y awaitarlas.</summary>
        public DataTable ObtenerLinea(int codreembolso, int registro, int codempresa)
        {
            // Blocking form of ObtenerLineaAsync, with the same argument order.
            return GalvefenToDt(ServiceLocator.Reembolso.ObtenerLinea(codreembolso, registro, codempresa)
                .GetAwaiter().GetResult());
        }

        // ── Helpers ────────────────────────────────────────────────────

        private static string S(DataRow dr, string col)
        {
            // Returns "" for both a missing column and DBNull, so callers cannot tell the two
            // apart. Other values go through ToString; for example, a long 7 becomes "7".
            if (!dr.Table.Columns.Contains(col) || dr[col] == DBNull.Value) return "";
            return dr[col].ToString();
        }

        /// <summary>GalvefenTablaDto (filas = arrays de celdas alineados con columnas) → DataTable.</summary>
        private static DataTable GalvefenToDt(GalvefenTablaDto t)
        {
            // Turns the API's column list and rows of cells into a DataTable.
            DataTable dt = new DataTable();
            // A null DTO yields an empty table with no columns rather than null, so callers can
            // read Rows.Count without a null check.
            if (t == null) return dt;
            // Every column is typed object, so cells keep the CLR type GalvefenUnwrap produced:
            // long, double, bool, DateTime or string. Names are added in API order through
            // AddDedup.
            foreach (string c in t.Columnas) dt.Columns.AddDedup(c, typeof(object));
            foreach (System.Collections.Generic.List<object> fila in t.Filas)
            {
                // The row array is sized by the column count, not by the row. With columns a, b, c
                // and a row [1, "x"], the third slot stays null, and cells beyond the column count
                // are never read.
                object[] vals = new object[t.Columnas.Count];
                for (int i = 0; i < t.Columnas.Count && i < fila.Count; i++)
                    vals[i] = GalvefenUnwrap(fila[i]);
                dt.Rows.Add(vals);
            }
            // Marks the loaded rows Unchanged, so a later GetChanges reports only edits made after
            // loading.
            dt.AcceptChanges();
            return dt;
        }

        private static object GalvefenUnwrap(object v)
        {
            // A plain null cell becomes DBNull.Value, which is what the == DBNull.Value checks in
            // the load code and in S look for.
            if (v == null) return DBNull.Value;
            // Cells that are not JsonElement skip the switch and are returned unchanged.
            if (v is JsonElement)
            {
                JsonElement je = (JsonElement)v;
                switch (je.ValueKind)
                {
                    case JsonValueKind.Null:
                        return DBNull.Value;
                    case JsonValueKind.True:
                        return true;
                    case JsonValueKind.False:
                        return false;
                    case JsonValueKind.Number:
                        long l;
                        // Integers that fit in a long come back as long, for example 42 becomes
                        // 42L. Fractions or values beyond long fall back to double, for example
                        // 12.5 becomes 12.5d.
                        if (je.TryGetInt64(out l)) return l;
                        return je.GetDouble();
                    case JsonValueKind.String:
                        DateTime d;
                        // Strings that System.Text.Json accepts as ISO 8601 dates become DateTime;
                        // any other text stays a string.
                        if (je.TryGetDateTime(out d)) return d;
                        return je.GetString() ?? "";
                    default:
                        // Objects and arrays are returned as their raw JSON text, not parsed
                        // further.
                        return je.GetRawText() ?? "";
                }
            }
            return v;
        }

    }
}
