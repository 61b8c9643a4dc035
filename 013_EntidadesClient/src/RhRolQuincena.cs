/*
 * Forwards the payroll roll operations (list, find, generate, save, pay, revert, monthly posting
 * and provisioning, parameters, activation checks, closing data) to ServiceLocator.RhRolQuincena
 * and turns the GalvefenTablaDto results into ADO.NET DataTable and DataSet objects. Most
 * operations exist twice: an async form that awaits the service, and a blocking form that waits on
 * the same task with GetAwaiter().GetResult(). The class also carries one roll's header fields,
 * which Copy fills from an RhRolQuincenaDto through the constructor, CreateAsync or BuscarActivo.
 * For detailed payments, ToPagoRequest turns caller-edited DataTable rows into a request DTO, and
 * the async paths then confirm the operation through ConfirmarOperacionAplicada. JSON cell values
 * are unwrapped by Unwrap before they reach any table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// None of the service-call methods read the instance's own properties, so an empty instance is
    /// enough to call them.
    /// </summary>
    public class RhRolQuincena
    {
        /// <summary>
        /// ToDtTipado does the conversion, so text columns and all-null columns come back typed as
        /// string and the rest as object.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
            => ToDtTipado(await ServiceLocator.RhRolQuincena.ObtenerTodosAsync(codempresa).ConfigureAwait(false));
        /// <summary>
        /// This method never returns null. When the service finds nothing, the result keeps the
        /// constructor defaults, with codRolQuincena 0.
        /// </summary>
        public async Task<RhRolQuincena> BuscarActivoAsync(int codempresa, int mes, int anio, int quincena)
        {
            var d = await ServiceLocator.RhRolQuincena.BuscarActivoAsync(codempresa, mes, anio, quincena).ConfigureAwait(false);
            if (d == null) return new RhRolQuincena();
            var r = new RhRolQuincena();
            r.Copy(d);
            return r;
        }
        public async Task<DataTable> GenerarQuincenaAsync(int codempresa, int mes, int anio, int quincena, int diaCorte)
            => ToDtTipado(await ServiceLocator.RhRolQuincena.GenerarQuincenaAsync(codempresa, mes, anio, quincena, diaCorte).ConfigureAwait(false));
        /// <summary>
        /// Returns the service's result DTO unchanged. The blocking GuardarQuincena keeps only its
        /// CodRolQuincena.
        /// </summary>
        public async Task<RhRolQuincenaOperacionResultDto> GuardarQuincenaAsync(
            int codempresa,
            int mes,
            int anio,
            int quincena,
            int diaCorte,
            string usuario)
            => await ServiceLocator.RhRolQuincena.GuardarQuincenaAsync(
                codempresa,
                mes,
                anio,
                quincena,
                diaCorte,
                usuario).ConfigureAwait(false);
        /// <summary>
        /// A null fechaCorte is forwarded as is. The blocking PagarQuincena returns only the
        /// result's Tablas, as a DataSet.
        /// </summary>
        public async Task<RhRolQuincenaOperacionResultDto> PagarQuincenaAsync(
            int codRolQuincena,
            string forma,
            string cuenta,
            string codcuentaingresoegreso,
            DateTime? fechaCorte,
            string usuario)
            => await ServiceLocator.RhRolQuincena.PagarQuincenaAsync(
                codRolQuincena,
                forma,
                cuenta,
                codcuentaingresoegreso,
                fechaCorte,
                usuario).ConfigureAwait(false);
        public async Task<RhRolQuincenaOperacionResultDto> RevertirQuincenaAsync(
            int codRolQuincena,
            string usuario)
            => await ServiceLocator.RhRolQuincena.RevertirQuincenaAsync(
                codRolQuincena,
                usuario).ConfigureAwait(false);
        /// <summary>
        /// Here the service returns a list of tables rather than a result DTO. TablasToDataSet
        /// turns each one into an object-typed DataTable, in list order.
        /// </summary>
        public async Task<DataSet> ContabilizarMensualQuincenaAsync(int codempresa, int mes, int anio, int ejercicio, string codtipocomprobante, string codcentrocostos, string numeracion, string auxiliarc, string usuario)
            => TablasToDataSet(await ServiceLocator.RhRolQuincena.ContabilizarMensualQuincenaAsync(codempresa, mes, anio, ejercicio, codtipocomprobante, codcentrocostos, numeracion, auxiliarc, usuario).ConfigureAwait(false));
        public async Task<DataSet> ProvisionarMensualQuincenaAsync(int codempresa, int mes, int anio, int ejercicio, string codtipocomprobante, string codcentrocostos, string numeracion, string auxiliarc, string usuario)
            => TablasToDataSet(await ServiceLocator.RhRolQuincena.ProvisionarMensualQuincenaAsync(codempresa, mes, anio, ejercicio, codtipocomprobante, codcentrocostos, numeracion, auxiliarc, usuario).ConfigureAwait(false));
        public async Task<DataTable> ObtenerQuincenaAsync(int codRolQuincena, int codempresa)
            => ToDtTipado(await ServiceLocator.RhRolQuincena.ObtenerQuincenaAsync(codRolQuincena, codempresa).ConfigureAwait(false));
        public async Task<int> LeerParametroAsync(int codempresa, string codigo)
            => await ServiceLocator.RhRolQuincena.LeerParametroAsync(codempresa, codigo).ConfigureAwait(false);
        public async Task GuardarActivacionAsync(int codempresa, bool activo)
            => await ServiceLocator.RhRolQuincena.GuardarActivacionAsync(codempresa, activo).ConfigureAwait(false);
        public async Task<bool> ExisteQuincenaPendienteAsync(int codempresa)
            => await ServiceLocator.RhRolQuincena.ExisteQuincenaPendienteAsync(codempresa).ConfigureAwait(false);
        /// <summary>
        /// The V2 methods call separate V2 service operations with the same parameters. Nothing in
        /// this class routes between V1 and V2.
        /// </summary>
        public async Task<DataTable> GenerarQuincenaV2Async(int codempresa, int mes, int anio, int quincena, int diaCorte)
            => ToDtTipado(await ServiceLocator.RhRolQuincena.GenerarQuincenaV2Async(codempresa, mes, anio, quincena, diaCorte).ConfigureAwait(false));
        public async Task<RhRolQuincenaOperacionResultDto> GuardarQuincenaV2Async(int codempresa, int mes, int anio, int quincena, int diaCorte, string usuario)
            => await ServiceLocator.RhRolQuincena.GuardarQuincenaV2Async(codempresa, mes, anio, quincena, diaCorte, usuario).ConfigureAwait(false);
        public async Task<RhRolQuincenaOperacionResultDto> RevertirQuincenaV2Async(int codRolQuincena, string usuario)
            => await ServiceLocator.RhRolQuincena.RevertirQuincenaV2Async(codRolQuincena, usuario).ConfigureAwait(false);
        public async Task<DataTable> ObtenerEmpleadosParaPagoAsync(int codRolQuincena, int codempresa)
            => ToDtTipado(await ServiceLocator.RhRolQuincena.ObtenerEmpleadosParaPagoAsync(codRolQuincena, codempresa).ConfigureAwait(false));
        /// <summary>
        /// After the service returns, the result's IdempotencyKey goes to
        /// ConfirmarOperacionAplicada. If that returns false, which includes the case where the
        /// locator's service is not an RhRolQuincenaApiClient, an InvalidOperationException is
        /// raised and the result never reaches the caller.
        /// </summary>
        public async Task<RhRolQuincenaOperacionResultDto> PagarQuincenaDetalladoAsync(int codRolQuincena, DataTable pagos, string codcuentaingresoegreso, string usuario)
        {
            var r = await ServiceLocator.RhRolQuincena.PagarQuincenaDetalladoAsync(ToPagoRequest(codRolQuincena, pagos, codcuentaingresoegreso, usuario)).ConfigureAwait(false);
            if (!ConfirmarOperacionAplicada(r.IdempotencyKey))
                throw new InvalidOperationException("El pago confirmado no pudo marcarse aplicado.");
            return r;
        }
        /// <summary>
        /// Follows the same confirm-or-throw sequence as PagarQuincenaDetalladoAsync, but against
        /// the V2 payment operation.
        /// </summary>
        public async Task<RhRolQuincenaOperacionResultDto> PagarQuincenaDetalladoV2Async(int codRolQuincena, DataTable pagos, string codcuentaingresoegreso, string usuario)
        {
            var r = await ServiceLocator.RhRolQuincena.PagarQuincenaDetalladoV2Async(ToPagoRequest(codRolQuincena, pagos, codcuentaingresoegreso, usuario)).ConfigureAwait(false);
            if (!ConfirmarOperacionAplicada(r.IdempotencyKey))
                throw new InvalidOperationException("El pago confirmado no pudo marcarse aplicado.");
            return r;
        }
        /// <summary>
        /// Yields null when the table has no rows and otherwise the first row; any further rows are
        /// ignored.
        /// </summary>
        public async Task<DataRow> ObtenerCierreQuincenaAsync(int codempresa, int mes, int anio)
        {
            var dt = ToDtTipado(await ServiceLocator.RhRolQuincena.ObtenerCierreQuincenaAsync(codempresa, mes, anio).ConfigureAwait(false));
            return dt != null && dt.Rows.Count > 0 ? dt.Rows[0] : null;
        }


        /// <summary>
        /// Leaves the constructor defaults in place when no roll matches the code.
        /// </summary>
        private async Task InitializeFromApiAsync1(int codRolQuincena)
        {
            var dto = await ServiceLocator.RhRolQuincena.Top1ByCodRolQuincenaAsync(codRolQuincena).ConfigureAwait(false);
            if (dto != null)
                Copy(dto);
        }

        /// <summary>
        /// Async alternative to the RhRolQuincena(int) constructor, which blocks on the same
        /// lookup. A missing roll gives a default instance, not null.
        /// </summary>
        public static async Task<RhRolQuincena> CreateAsync(int codRolQuincena)
        {
            var inst = new RhRolQuincena();
            await inst.InitializeFromApiAsync1(codRolQuincena).ConfigureAwait(false);
            return inst;
        }
        public int codRolQuincena { get; set; }
        public int codempresa { get; set; }
        public int mes { get; set; }
        public int anio { get; set; }
        public int quincena { get; set; }
        public int diaCorte { get; set; }
        public DateTime fechaDesde { get; set; }
        public DateTime fechaHasta { get; set; }
        public DateTime fecha { get; set; }
        public decimal total { get; set; }
        public int contabilizado { get; set; }
        public int numeroComprobante { get; set; }
        public string tipo { get; set; }
        public int anulado { get; set; }
        public string usuario { get; set; }
        public int pagado { get; set; }
        public DateTime fechaPago { get; set; }




        /// <summary>
        /// Only Copy sets this, from the service DTO. UsaModeloRolAsync queries the service but
        /// does not update it.
        /// </summary>
        public bool UsaModeloRol { get; set; }

        public Task<bool> UsaModeloRolAsync(int codempresa, int anio, int mes)
            => ServiceLocator.RhRolQuincena.UsaModeloRolAsync(codempresa, anio, mes);

        /// <summary>
        /// Builds the same request as the other detailed payments and then sets FechaPago. Unlike
        /// PagarQuincenaDetalladoAsync and its V2 twin, it returns the service task directly,
        /// without awaiting and without calling ConfirmarOperacionAplicada.
        /// </summary>
        public Task<RhRolQuincenaOperacionResultDto> PagarQuincenaDetalladoV2OperacionAsync(int rol, DataTable pagos, string cie, string usuario, DateTime? fechaPago)
        {
            var request = ToPagoRequest(rol, pagos, cie, usuario);
            request.FechaPago = fechaPago;
            return ServiceLocator.RhRolQuincena.PagarQuincenaDetalladoV2Async(request);
        }

        /// <summary>
        /// Starts as an empty list, and Copy replaces a null DTO list with an empty one, so it
        /// stays non-null unless a caller assigns null.
        /// </summary>
        public List<RhNominaAvisoDto> Avisos { get; set; } = new List<RhNominaAvisoDto>();

        /// <summary>
        /// Numbers default to 0, diaCorte to 15, strings to empty, and all four dates to the same
        /// fixed value. A not-found lookup therefore still yields a fully populated object.
        /// </summary>
        public RhRolQuincena()
        {
            codRolQuincena = 0;
            codempresa = 0;
            mes = 0;
            anio = 0;
            quincena = 0;
            diaCorte = 15;
            fechaDesde = new DateTime(1901, 01, 01);
            fechaHasta = new DateTime(1901, 01, 01);
            fecha = new DateTime(1901, 01, 01);
            total = 0m;
            contabilizado = 0;
            numeroComprobante = 0;
            tipo = "";
            anulado = 0;
            usuario = "";
            pagado = 0;
            fechaPago = new DateTime(1901, 01, 01);
        }

        /// <summary>
        /// GetAwaiter().GetResult() blocks and rethrows the service's exception directly rather
        /// than wrapped in an AggregateException. When nothing is found, the defaults set by this()
        /// stay.
        /// </summary>
        public RhRolQuincena(int codRolQuincena)
            : this()
        {
            var d = ServiceLocator.RhRolQuincena.Top1ByCodRolQuincenaAsync(codRolQuincena)
                .GetAwaiter().GetResult();
            if (d != null) Copy(d);
        }

        /// <summary>
        /// Copies every header field plus UsaModeloRol and Avisos from the DTO; a field added to
        /// the DTO is lost unless it is also copied here. Every caller checks d for null before
        /// calling.
        /// </summary>
        private void Copy(RhRolQuincenaDto d)
        {
            this.codRolQuincena = d.codRolQuincena;
            this.codempresa = d.codempresa;
            this.mes = d.mes;
            this.anio = d.anio;
            this.quincena = d.quincena;
            this.diaCorte = d.diaCorte;
            this.fechaDesde = d.fechaDesde;
            this.fechaHasta = d.fechaHasta;
            this.fecha = d.fecha;
            this.total = d.total;
            this.contabilizado = d.contabilizado;
            this.numeroComprobante = d.numeroComprobante;
            this.tipo = d.tipo;
            this.anulado = d.anulado;
            this.usuario = d.usuario;
            this.pagado = d.pagado;
            this.fechaPago = d.fechaPago;
            this.UsaModeloRol = d.UsaModeloRol;
            this.Avisos = d.Avisos ?? new List<RhNominaAvisoDto>();
        }


        /// <summary>
        /// The blocking counterparts start here. Each waits on the same service task as its async
        /// twin and applies the same conversion, except where a comment says otherwise.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
            => ToDtTipado(ServiceLocator.RhRolQuincena.ObtenerTodosAsync(codempresa)
                .GetAwaiter().GetResult());

        public RhRolQuincena BuscarActivo(int codempresa, int mes, int anio, int quincena)
        {
            var d = ServiceLocator.RhRolQuincena.BuscarActivoAsync(codempresa, mes, anio, quincena)
                .GetAwaiter().GetResult();
            if (d == null) return new RhRolQuincena();
            var r = new RhRolQuincena();
            r.Copy(d);
            return r;
        }

        public DataTable GenerarQuincena(int codempresa, int mes, int anio, int quincena, int diaCorte)
            => ToDtTipado(ServiceLocator.RhRolQuincena.GenerarQuincenaAsync(
                codempresa, mes, anio, quincena, diaCorte)
                .GetAwaiter().GetResult());

        /// <summary>
        /// Returns only CodRolQuincena from the result DTO; Tablas and any other result fields are
        /// dropped.
        /// </summary>
        public int GuardarQuincena(
            int codempresa,
            int mes,
            int anio,
            int quincena,
            int diaCorte,
            string usuario)
            => ServiceLocator.RhRolQuincena.GuardarQuincenaAsync(
                    codempresa,
                    mes,
                    anio,
                    quincena,
                    diaCorte,
                    usuario)
                .GetAwaiter()
                .GetResult()
                .CodRolQuincena;

        /// <summary>
        /// Converts the result's Tablas with ToDt, so every column in the returned DataSet is typed
        /// as object.
        /// </summary>
        public DataSet PagarQuincena(
            int codRolQuincena,
            string forma,
            string cuenta,
            string codcuentaingresoegreso,
            DateTime? fechaCorte,
            string usuario)
            => TablasToDataSet(ServiceLocator.RhRolQuincena.PagarQuincenaAsync(
                    codRolQuincena,
                    forma,
                    cuenta,
                    codcuentaingresoegreso,
                    fechaCorte,
                    usuario)
                .GetAwaiter()
                .GetResult()
                .Tablas);

        public DataSet RevertirQuincena(int codRolQuincena, string usuario)
            => TablasToDataSet(ServiceLocator.RhRolQuincena.RevertirQuincenaAsync(
                    codRolQuincena,
                    usuario)
                .GetAwaiter()
                .GetResult()
                .Tablas);

        public DataSet ContabilizarMensualQuincena(int codempresa, int mes, int anio, int ejercicio, string codtipocomprobante, string codcentrocostos, string numeracion, string auxiliarc, string usuario)
            => TablasToDataSet(ServiceLocator.RhRolQuincena.ContabilizarMensualQuincenaAsync(codempresa, mes, anio, ejercicio, codtipocomprobante, codcentrocostos, numeracion, auxiliarc, usuario)
                .GetAwaiter().GetResult());
        public DataSet ProvisionarMensualQuincena(int codempresa, int mes, int anio, int ejercicio, string codtipocomprobante, string codcentrocostos, string numeracion, string auxiliarc, string usuario)
            => TablasToDataSet(ServiceLocator.RhRolQuincena.ProvisionarMensualQuincenaAsync(codempresa, mes, anio, ejercicio, codtipocomprobante, codcentrocostos, numeracion, auxiliarc, usuario)
                .GetAwaiter().GetResult());
        public DataTable ObtenerQuincena(int codRolQuincena, int codempresa)
            => ToDtTipado(ServiceLocator.RhRolQuincena.ObtenerQuincenaAsync(codRolQuincena, codempresa)
                .GetAwaiter().GetResult());
        public int LeerParametro(int codempresa, string codigo)
            => ServiceLocator.RhRolQuincena.LeerParametroAsync(codempresa, codigo)
                .GetAwaiter().GetResult();

        /// <summary>
        /// True only when the parameter value is exactly 1; any other value counts as inactive.
        /// </summary>
        public bool EstaActivo(int codempresa) => LeerParametro(codempresa, "QUIN_ACT") == 1;

        public void GuardarActivacion(int codempresa, bool activo)
            => ServiceLocator.RhRolQuincena.GuardarActivacionAsync(codempresa, activo)
                .GetAwaiter().GetResult();

        public bool ExisteQuincenaPendiente(int codempresa)
            => ServiceLocator.RhRolQuincena.ExisteQuincenaPendienteAsync(codempresa)
                .GetAwaiter().GetResult();

        /// <summary>
        /// The checks run in order and stop at the first failure: first ExisteQuincenaPendiente,
        /// then the previous month's RhRol. motivo is empty on success and otherwise holds the
        /// Spanish message of the check that failed.
        /// </summary>
        public bool PuedeActivar(int codempresa, out string motivo)
        {
            motivo = "";
            if (ExisteQuincenaPendiente(codempresa))
            {
                motivo = "Existe al menos un rol de quincena guardado/pagado SIN contabilizar " +
                         "(cierre de fin de mes pendiente). Contabilice o revierta esas quincenas " +
                         "antes de activar.";
                return false;
            }
            // The previous month is taken from the machine's current date. AddMonths handles the
            // year change, so running in month 1 checks month 12 of the year before.
            var mesAnt = DateTime.Today.AddMonths(-1);
            // Activation is refused when the RhRol built from month, year and company has a codRol
            // that is not positive or a contabilizado value other than 1.
            var rolMensual = new RhRol(mesAnt.Month, mesAnt.Year, codempresa);
            if (rolMensual.codRol <= 0 || rolMensual.contabilizado != 1)
            {
                // The month is padded to two digits, so 3 becomes 03.
                motivo = "El mes anterior (" + mesAnt.Month.ToString("00") + "/" + mesAnt.Year +
                         ") no esta cerrado con rol mensual contabilizado. Genere y contabilice " +
                         "el rol de fin de mes anterior antes de activar.";
                return false;
            }
            return true;
        }

        public DataTable GenerarQuincenaV2(int codempresa, int mes, int anio, int quincena, int diaCorte)
            => ToDtTipado(ServiceLocator.RhRolQuincena.GenerarQuincenaV2Async(codempresa, mes, anio, quincena, diaCorte)
                .GetAwaiter().GetResult());

        public int GuardarQuincenaV2(int codempresa, int mes, int anio, int quincena, int diaCorte, string usuario)
            => ServiceLocator.RhRolQuincena.GuardarQuincenaV2Async(codempresa, mes, anio, quincena, diaCorte, usuario)
                .GetAwaiter().GetResult().CodRolQuincena;

        public DataSet RevertirQuincenaV2(int codRolQuincena, string usuario)
            => TablasToDataSet(ServiceLocator.RhRolQuincena.RevertirQuincenaV2Async(codRolQuincena, usuario)
                .GetAwaiter().GetResult().Tablas);

        public DataTable ObtenerEmpleadosParaPago(int codRolQuincena, int codempresa)
            => ToDtTipado(ServiceLocator.RhRolQuincena.ObtenerEmpleadosParaPagoAsync(codRolQuincena, codempresa)
                .GetAwaiter().GetResult());

        public DataSet PagarQuincenaDetallado(int codRolQuincena, DataTable pagos, string codcuentaingresoegreso, string usuario)
            => TablasToDataSet(ServiceLocator.RhRolQuincena.PagarQuincenaDetalladoAsync(
                    ToPagoRequest(codRolQuincena, pagos, codcuentaingresoegreso, usuario))
                .GetAwaiter().GetResult().Tablas);

        public DataSet PagarQuincenaDetalladoV2(int codRolQuincena, DataTable pagos, string codcuentaingresoegreso, string usuario)
            => TablasToDataSet(ServiceLocator.RhRolQuincena.PagarQuincenaDetalladoV2Async(
                    ToPagoRequest(codRolQuincena, pagos, codcuentaingresoegreso, usuario))
                .GetAwaiter().GetResult().Tablas);

        /// <summary>
        /// Returns false when the locator's service is not an RhRolQuincenaApiClient, so the
        /// marking only happens through that concrete client.
        /// </summary>
        public static bool ConfirmarOperacionAplicada(string operationId)
        {
            var client = ServiceLocator.RhRolQuincena as RhRolQuincenaApiClient;
            return client != null && client.MarkAtomicOperationApplied(operationId);
        }

        /// <summary>
        /// Every detailed payment path builds its request here. A null account code or user becomes
        /// an empty string.
        /// </summary>
        private static RhRolQuincenaPagoDetalladoRequestDto ToPagoRequest(
            int codRolQuincena, DataTable pagos, string codcuentaingresoegreso, string usuario)
        {
            var r = new RhRolQuincenaPagoDetalladoRequestDto
            {
                CodRolQuincena = codRolQuincena,
                CodCuentaIngresoEgreso = codcuentaingresoegreso ?? "",
                Usuario = usuario ?? ""
            };
            if (pagos != null)
                foreach (DataRow row in pagos.Rows)
                {
                    // Deleted rows are skipped before any value is read, because reading a field
                    // of a Deleted DataRow throws.
                    if (row.RowState == DataRowState.Deleted)
                        continue;
                    // When a Visto column exists, only rows with a non-null true value are sent.
                    // Without that column, every remaining row is included.
                    if (row.Table.Columns.Contains("Visto")
                        && (row["Visto"] == DBNull.Value
                            || !Convert.ToBoolean(row["Visto"])))
                        continue;

                    // IdPago is required: a missing column makes the indexer throw, and a DBNull
                    // value makes Convert.ToInt32 throw. The text fields fall back to empty
                    // strings through Txt.
                    r.Detalles.Add(new RhRolQuincenaPagoDetalleDto
                    {
                        IdPago = Convert.ToInt32(row["IdPago"]),
                        FormaPago = Txt(row, "FormaPago"),
                        Cuenta = Txt(row, "Cuenta"),
                        Documento = Txt(row, "Documento"),
                        Comentario = Txt(row, "Comentario"),
                    });
                }
            return r;
        }

        /// <summary>
        /// Returns an empty string for a missing column, null or DBNull, and otherwise the value's
        /// ToString().
        /// </summary>
        private static string Txt(DataRow r, string col)
        {
            if (!r.Table.Columns.Contains(col)) return "";
            var v = r[col];
            return v == null || v == DBNull.Value ? "" : v.ToString();
        }

        /// <summary>
        /// A null verdict from the service counts as not allowed, with an empty motivo. Otherwise
        /// motivo is the service's Motivo, or empty if that is null.
        /// </summary>
        public bool PuedeGenerar(int codempresa, int mes, int anio, int quincena, out string motivo)
        {
            var v = ServiceLocator.RhRolQuincena.PuedeGenerarAsync(codempresa, mes, anio, quincena).GetAwaiter().GetResult();
            motivo = v?.Motivo ?? "";
            return v != null && v.Puede;
        }
        public bool PuedeContabilizar(int codempresa, int mes, int anio, out string motivo)
        {
            var v = ServiceLocator.RhRolQuincena.PuedeContabilizarAsync(codempresa, mes, anio).GetAwaiter().GetResult();
            motivo = v?.Motivo ?? "";
            return v != null && v.Puede;
        }
        public DataRow ObtenerCierreQuincena(int codempresa, int mes, int anio)
        {
            var dt = ToDtTipado(ServiceLocator.RhRolQuincena.ObtenerCierreQuincenaAsync(codempresa, mes, anio).GetAwaiter().GetResult());
            return dt != null && dt.Rows.Count > 0 ? dt.Rows[0] : null;
        }

        /// <summary>
        /// GalvefenTablaDto -> DataTable con columnas string (texto o todo nulo) u object,
        /// segun los valores que vienen de la API.
        /// </summary>
        private static DataTable ToDtTipado(GalvefenTablaDto src)
        {
            var dt = new DataTable();
            // A null source gives an empty table with no columns, never null.
            if (src == null) return dt;
            // n, the header count, fixes the width. A shorter row leaves trailing nulls that later
            // become DBNull, and a longer row loses its extra values.
            int n = src.Columnas.Count;

            // materializa (desenvuelve JsonElement) fila a fila
            var rows = new List<object[]>();
            foreach (var f in src.Filas)
            {
                var o = new object[n];
                for (int i = 0; i < n && i < f.Count; i++) o[i] = Unwrap(f[i]);
                rows.Add(o);
            }
            // infiere tipo por columna (primer valor no nulo); string si es texto o todo nulo
            for (int i = 0; i < n; i++)
            {
                bool any = false, anyStr = false;
                // Only the first non-null value decides the column type. For example, values null,
                // 7L, "x" give an object column, while null, "x", 7L give a string column. Because
                // Unwrap turns date-like strings into DateTime, a column whose first value parses
                // as a date becomes object.
                foreach (var o in rows) if (o[i] != null) { any = true; anyStr = o[i] is string; break; }
                dt.Columns.AddDedup(src.Columnas[i], anyStr || !any ? typeof(string) : typeof(object));
            }
            foreach (var o in rows) { var r = dt.NewRow(); for (int i = 0; i < n; i++) r[i] = o[i] ?? DBNull.Value; dt.Rows.Add(r); }
            // AcceptChanges marks every row Unchanged. Without it, deleting a freshly added row
            // removes it outright; with it, the row stays in Rows marked Deleted, which is the
            // state ToPagoRequest skips.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Untyped variant used for DataSet results: every column is object, and rows stay in the
        /// Added state because AcceptChanges is not called. Cells beyond a short row stay DBNull,
        /// and extra values in a long row are dropped.
        /// </summary>
        private static DataTable ToDt(GalvefenTablaDto dto)
        {
            var dt = new DataTable();
            if (dto == null) return dt;
            foreach (var col in dto.Columnas) dt.Columns.AddDedup(col, typeof(object));
            foreach (var row in dto.Filas)
            {
                var r = dt.NewRow();
                for (int i = 0; i < row.Count && i < dt.Columns.Count; i++)
                    r[i] = Unwrap(row[i]) ?? DBNull.Value;
                dt.Rows.Add(r);
            }
            return dt;
        }

        /// <summary>
        /// A null list yields an empty DataSet, and the tables keep the list's order.
        /// </summary>
        private static DataSet TablasToDataSet(List<GalvefenTablaDto> tablas)
        {
            var ds = new DataSet();
            if (tablas != null) foreach (var t in tablas) ds.Tables.Add(ToDt(t));
            return ds;
        }

        /// <summary>Desenvuelve JsonElement (valores groseros en List&lt;object&gt;).</summary>
        private static object Unwrap(object v)
        {
            if (v == null) return null;
            // Values that are not JsonElement pass through unchanged; only a JsonElement is
            // converted, according to its ValueKind.
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.String:
                        var s = je.GetString();
                        // Strings that TryGetDateTime accepts come back as DateTime; all other
                        // strings come back as their text.
                        return je.TryGetDateTime(out var dt) ? (object)dt : s;
                    case JsonValueKind.Number:
                        // A number with no '.', 'e' or 'E' that fits in Int64 becomes a long, so
                        // 42 gives 42L. 42.0 moves on to decimal, and so does a 20-digit integer,
                        // which fails TryGetInt64. Anything decimal cannot hold is returned as its
                        // raw text.
                        if (je.GetRawText().IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDecimal(out var dec)) return dec;
                        return je.GetRawText();
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    case JsonValueKind.Null: return null;
                    // Objects, arrays and any other kind come back as their raw JSON text.
                    default: return je.GetRawText();
                }
            }
            return v;
        }
    }
}
