/*
 * Client-side model of one cash movement that sends every read and write to the service reached
 * through ServiceLocator.MovimientoCaja. Each operation comes in two forms: an async one, which
 * awaits with ConfigureAwait(false), and a blocking one, which waits on the same call with
 * GetAwaiter().GetResult(). Add and modify calls build their request from the instance's business
 * properties. Those properties must be filled first, either by hand or by loading a record through
 * CreateAsync or the two-argument constructor; the other operations take all their data as
 * parameters. Null strings are sent as empty strings. Tabular replies become DataTable or DataSet
 * objects, either with plain object columns and unwrapped JSON values or with int, DateTime and
 * decimal columns for known names.
 */
using System;
using System.Data;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class MovimientoCaja
    {
        /// <summary>
        /// The async wrappers return the service result unchanged apart from table conversion.
        /// ConfigureAwait(false) means the code after each await does not resume on the caller's
        /// synchronization context.
        /// </summary>
        public async Task<int> CantRegAsync(int codempresa)
        {
            return await ServiceLocator.MovimientoCaja.CantReg(codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Typed conversion: columns listed in TipoColumnaMovimientoCajaGrid come back as int,
        /// DateTime or decimal rather than object, which is the form the grids and filters expect.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            return TablaToDtTipado(await ServiceLocator.MovimientoCaja.ObtenerTodos(codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Same name as the one-argument overload, but it calls ObtenerTodosPorCaja with a date
        /// range. A null codcaja is sent as an empty string, not rejected.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(string codcaja, DateTime inicio, DateTime fin, int codempresa)
        {
            return TablaToDtTipado(await ServiceLocator.MovimientoCaja.ObtenerTodosPorCaja(codcaja ?? "", inicio, fin, codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Uses the untyped TablaToDt, so every column is object and each cell holds whatever
        /// Unwrap made of the JSON value, for example a long for 15 or a string for free text.
        /// </summary>
        public async Task<DataTable> ObtenerUnMovimientoAsync(int codmovimiento, int codempresa)
        {
            return TablaToDt(await ServiceLocator.MovimientoCaja.ObtenerUnMovimiento(codmovimiento, codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Same parameters and typed conversion as the per-box ObtenerTodosAsync, but it goes to a
        /// different service method.
        /// </summary>
        public async Task<DataTable> ObtenerTodosNoVinculadosAsync(string codcaja, DateTime inicio, DateTime fin, int codempresa)
        {
            return TablaToDtTipado(await ServiceLocator.MovimientoCaja.ObtenerTodosNoVinculados(codcaja ?? "", inicio, fin, codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// fecha is passed as a string, not a DateTime, and no parsing or format check happens on
        /// this side.
        /// </summary>
        public async Task<DataTable> IngresoNoJustificadoAsync(string fecha, string sucursal, int codempresa)
        {
            return TablaToDtTipado(await ServiceLocator.MovimientoCaja.IngresoNoJustificado(fecha ?? "", sucursal ?? "", codempresa).ConfigureAwait(false));
        }

        public async Task<int> ObtenerNumeroAsync(int codempresa)
        {
            return await ServiceLocator.MovimientoCaja.ObtenerNumero(codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Acts on the codmovimiento and codempresa arguments, not on the instance properties of
        /// the same names, which stay unchanged.
        /// </summary>
        public async Task AnularMovimientoCajaAsync(int codmovimiento, int codempresa)
        {
            await ServiceLocator.MovimientoCaja.AnularMovimientoCaja(codmovimiento, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Like the other parameterised calls, this ignores the instance's own codmovimiento, so
        /// checking a loaded record means passing its values explicitly.
        /// </summary>
        public async Task<bool> ExisteRegAsync(int codmovimiento, int codempresa)
        {
            return await ServiceLocator.MovimientoCaja.ExisteReg(codmovimiento, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the current property values through BuildAgregarInput, so set them before calling.
        /// cliente, NC and fechainc are not part of that request.
        /// </summary>
        public async Task AgregarAsync()
        {
            await ServiceLocator.MovimientoCaja.Agregar(BuildAgregarInput()).ConfigureAwait(false);
        }

        /// <summary>
        /// factura and codfactura travel together with the full property set built by
        /// BuildAgregarSpInput, which includes cliente and NC.
        /// </summary>
        public async Task AgregarSpAsync(string factura, int codfactura)
        {
            await ServiceLocator.MovimientoCaja.AgregarSp(BuildAgregarSpInput(factura, codfactura)).ConfigureAwait(false);
        }

        /// <summary>
        /// Modification by this route reuses the AgregarSp request shape, so it carries exactly the
        /// same fields as AgregarSpAsync.
        /// </summary>
        public async Task ModificarSpAsync(string factura, int codfactura)
        {
            await ServiceLocator.MovimientoCaja.ModificarSp(BuildAgregarSpInput(factura, codfactura)).ConfigureAwait(false);
        }

        /// <summary>
        /// This overload carries valor3; the matching ModificarMov2Async has only valor1 and
        /// valor2.
        /// </summary>
        public async Task AgregarMov2Async(int codmovimiento, int codempresa, string tipoMov, double valor1, double valor2, double valor3, string codcliente, string nrodoc, string detalle)
        {
            await ServiceLocator.MovimientoCaja.AgregarMov2(new MovimientoCajaAgregarMov2InputDto { codmovimiento = codmovimiento, codempresa = codempresa, tipoMov = tipoMov ?? "", valor1 = valor1, valor2 = valor2, valor3 = valor3, codcliente = codcliente ?? "", nrodoc = nrodoc ?? "", detalle = detalle ?? "" }).ConfigureAwait(false);
        }

        /// <summary>
        /// valor is decimal here while monto and the other amounts in this class are double, so
        /// callers passing monto must convert it.
        /// </summary>
        public async Task<bool> VerificarMovimientoAdicionalRegistradoAsync(int codempresa, string codcliente, decimal valor, DateTime fecha)
        {
            return await ServiceLocator.MovimientoCaja.VerificarMovimientoAdicionalRegistrado(codempresa, codcliente ?? "", valor, fecha).ConfigureAwait(false);
        }

        public async Task<DataTable> PremiosporVendedorAsync(int codempresa, DateTime fecha, string sucursal, string vendedor)
        {
            return TablaToDtTipado(await ServiceLocator.MovimientoCaja.PremiosporVendedor(codempresa, fecha, sucursal ?? "", vendedor ?? "").ConfigureAwait(false));
        }

        public async Task ModificarAsync()
        {
            // Built inline rather than through a helper. Unlike BuildAgregarInput it includes
            // cliente and NC; fechainc is not sent.
            var input = new MovimientoCajaModificarInputDto { codmovimiento = codmovimiento, codcaja = codcaja ?? "", codtipo = codtipo ?? "", fecha = fecha, descripcion = descripcion ?? "", documento = documento ?? "", monto = monto, origen = origen ?? "", nroorigen = nroorigen, codempresa = codempresa, codcuentaingresoegreso = codcuentaingresoegreso ?? "", anulado = anulado, dui = dui ?? "", gasto = gasto ?? "", centro = centro ?? "", billete = billete, cambio = cambio, codsucursal = codsucursal ?? "", aux = aux ?? "", cliente = cliente ?? "", NC = NC };
            await ServiceLocator.MovimientoCaja.Modificar(input).ConfigureAwait(false);
        }

        public async Task ModificarMov2Async(int codmovimiento, int codempresa, string tipoMov, double valor1, double valor2, string codcliente, string nrodoc, string detalle)
        {
            await ServiceLocator.MovimientoCaja.ModificarMov2(new MovimientoCajaModificarMov2InputDto { codmovimiento = codmovimiento, codempresa = codempresa, tipoMov = tipoMov ?? "", valor1 = valor1, valor2 = valor2, codcliente = codcliente ?? "", nrodoc = nrodoc ?? "", detalle = detalle ?? "" }).ConfigureAwait(false);
        }

        public async Task EliminarAsync(int codmovimiento, int codempresa)
        {
            // Deletes by the given keys only; the instance's properties are neither read nor
            // cleared.
            await ServiceLocator.MovimientoCaja.Eliminar(codmovimiento, codempresa).ConfigureAwait(false);
        }

        public async Task ActualizarArqueoAsync(int codarqueo, int movimiento, int codempresa)
        {
            await ServiceLocator.MovimientoCaja.ActualizarArqueo(codarqueo, movimiento, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// The five-argument overload calls ActualizarArqueoPorCaja instead and also sends caja and
        /// usuario, with nulls turned into empty strings.
        /// </summary>
        public async Task ActualizarArqueoAsync(string caja, string usuario, int codarqueo, int movimiento, int codempresa)
        {
            await ServiceLocator.MovimientoCaja.ActualizarArqueoPorCaja(caja ?? "", usuario ?? "", codarqueo, movimiento, codempresa).ConfigureAwait(false);
        }

        public async Task ActualizarComentarioAsync(string guiaAe, string comentario, string documento, DateTime fech, int movimiento, int codempresa)
        {
            await ServiceLocator.MovimientoCaja.ActualizarComentario(new MovimientoCajaActualizarComentarioInputDto { guiaAe = guiaAe ?? "", comentario = comentario ?? "", documento = documento ?? "", fech = fech, movimiento = movimiento, codempresa = codempresa }).ConfigureAwait(false);
        }

        public async Task ModificarOrigenAsync(string origen, int numorigen, int codmovi, int codempresa)
        {
            await ServiceLocator.MovimientoCaja.ModificarOrigen(origen ?? "", numorigen, codmovi, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Carries both a DateTime fech and a string fechac; only the string is null-substituted,
        /// and neither is parsed or validated here.
        /// </summary>
        public async Task ModificarDatosAsync(DateTime fech, string fechac, string codcuentabancaria, int movim, int codpago, int codempresa, string documento)
        {
            await ServiceLocator.MovimientoCaja.ModificarDatos(new MovimientoCajaModificarDatosInputDto { fech = fech, fechac = fechac ?? "", codcuentabancaria = codcuentabancaria ?? "", movim = movim, codpago = codpago, codempresa = codempresa, documento = documento ?? "" }).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns an untyped table rather than a bool. When the service reply is null, TablaToDt
        /// yields an empty table with no columns.
        /// </summary>
        public async Task<DataTable> ExisteCodMovimientoAsync(DateTime fecha, string tipodoc, double monto, int codempresa)
        {
            return TablaToDt(await ServiceLocator.MovimientoCaja.ExisteCodMovimiento(fecha, tipodoc ?? "", monto, codempresa).ConfigureAwait(false));
        }

        public async Task<DataTable> ObtenerTodosOrigenAsync(string origen, int nroOrigen, int codempresa)
        {
            return TablaToDtTipado(await ServiceLocator.MovimientoCaja.ObtenerTodosOrigen(origen ?? "", nroOrigen, codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Passes the caller's DTO straight through, with none of the null-to-empty substitution
        /// the other wrappers apply.
        /// </summary>
        public async Task<MovimientoCajaGuardarAtomicoResultDto> GuardarAtomicoAsync(MovimientoCajaGuardarAtomicoInputDto input)
        {
            return await ServiceLocator.MovimientoCaja.GuardarAtomico(input).ConfigureAwait(false);
        }

        public async Task<MovimientoCajaAnularAtomicoResultDto> AnularAtomicoAsync(int codmovimiento, int codempresa, string motivo)
        {
            // A null motivo becomes an empty string; the result DTO is returned exactly as the
            // service gives it.
            return await ServiceLocator.MovimientoCaja.AnularAtomico(new MovimientoCajaAnularAtomicoInputDto { Codempresa = codempresa, codmovimiento = codmovimiento, motivo = motivo ?? "" }).ConfigureAwait(false);
        }

        public async Task<DataSet> ObtenerPaginadoAsync(FiltroMovimientoCajaPaginado filtro, int codempresa)
        {
            // A null filter is replaced by a default FiltroMovimientoCajaPaginado, so ToDto is
            // never called on null.
            var input = new MovimientoCajaPaginadoInputDto
            {
                Filtro = (filtro ?? new FiltroMovimientoCajaPaginado()).ToDto(),
                Codempresa = codempresa
            };
            // The reply becomes a two-table DataSet; PaginadoToDs fixes the table names and order.
            return PaginadoToDs(await ServiceLocator.MovimientoCaja
                .ObtenerPaginadoAsync(input).ConfigureAwait(false));
        }

        /// <summary>
        /// Sends the same request, through the same service method, as AgregarSpAsync.
        /// </summary>
        public async Task AgregarSpConTransaccionAsync(string factura, int codfactura)
        {
            await ServiceLocator.MovimientoCaja.AgregarSp(BuildAgregarSpInput(factura, codfactura)).ConfigureAwait(false);
        }

        /// <summary>
        /// Same service call and arguments as AnularMovimientoCajaAsync.
        /// </summary>
        public async Task AnularMovimientoCajaConTransaccionAsync(int codmovimiento, int codempresa)
        {
            await ServiceLocator.MovimientoCaja.AnularMovimientoCaja(codmovimiento, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds the same request as ModificarAsync, field for field, and sends it to the same
        /// method.
        /// </summary>
        public async Task ModificarConTransaccionAsync()
        {
            var input = new MovimientoCajaModificarInputDto { codmovimiento = codmovimiento, codcaja = codcaja ?? "", codtipo = codtipo ?? "", fecha = fecha, descripcion = descripcion ?? "", documento = documento ?? "", monto = monto, origen = origen ?? "", nroorigen = nroorigen, codempresa = codempresa, codcuentaingresoegreso = codcuentaingresoegreso ?? "", anulado = anulado, dui = dui ?? "", gasto = gasto ?? "", centro = centro ?? "", billete = billete, cambio = cambio, codsucursal = codsucursal ?? "", aux = aux ?? "", cliente = cliente ?? "", NC = NC };
            await ServiceLocator.MovimientoCaja.Modificar(input).ConfigureAwait(false);
        }

        /// <summary>
        /// Identical call to ModificarOrigenAsync.
        /// </summary>
        public async Task ModificarOrigenConTransaccionAsync(string origen, int numorigen, int codmovi, int codempresa)
        {
            await ServiceLocator.MovimientoCaja.ModificarOrigen(origen ?? "", numorigen, codmovi, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Private loader called only by CreateAsync. It copies the Top1 reply into the properties
        /// and leaves all of them untouched when the reply is null or existe is false.
        /// </summary>
        private async Task InitializeFromApiAsync(int codmovimiento, int codempresa)
        {
            // After the parameterless constructor, a missing record leaves empty strings, zero
            // numbers and both dates at 1 January 1901.
            var t = await ServiceLocator.MovimientoCaja.Top1(codmovimiento, codempresa).ConfigureAwait(false);
            if (t != null && t.existe)
            {
                this.codmovimiento = t.codmovimiento;
                codcaja = t.codcaja ?? "";
                codtipo = t.codtipo ?? "";
                fecha = t.fecha;
                fechainc = t.fechainc;
                descripcion = t.descripcion ?? "";
                documento = t.documento ?? "";
                monto = t.monto;
                origen = t.origen ?? "";
                nroorigen = t.nroorigen;
                this.codempresa = t.codempresa;
                codcuentaingresoegreso = t.codcuentaingresoegreso ?? "";
                anulado = t.anulado;
                dui = t.dui ?? "";
                gasto = t.gasto ?? "";
                centro = t.centro ?? "";
                billete = t.billete;
                cambio = t.cambio;
                // Last field copied: aux, cliente and NC receive nothing from Top1 and keep their
                // previous values even when the record exists.
                codsucursal = t.codsucursal ?? "";
            }
        }

        /// <summary>Factory para cargar una entidad desde el endpoint /Top1.</summary>
        public static async Task<MovimientoCaja> CreateAsync(int codmovimiento, int codempresa)
        {
            // Starts from the parameterless constructor so the defaults are in place before
            // loading. No existence flag is stored, so a missing record gives an instance holding
            // only those defaults.
            var instance = new MovimientoCaja();
            await instance.InitializeFromApiAsync(codmovimiento, codempresa).ConfigureAwait(false);
            return instance;
        }

        #region Business Fields
        /// <summary>
        /// These properties feed the request builders. Setting a string property to null is
        /// allowed, because every builder sends it as an empty string.
        /// </summary>
        public int codmovimiento { get; set; }
        public string codcaja { get; set; }
        public string codtipo { get; set; }
        public DateTime fecha { get; set; }
        /// <summary>
        /// Loaded from Top1 but sent by none of the request builders in this class.
        /// </summary>
        public DateTime fechainc { get; set; }
        public string descripcion { get; set; }
        public string documento { get; set; }
        /// <summary>
        /// monto, billete and cambio are double here, while the typed grid tables expose columns
        /// with those names as decimal.
        /// </summary>
        public double monto { get; set; }
        public string origen { get; set; }
        public int nroorigen { get; set; }
        public int codempresa { get; set; }
        public string codcuentaingresoegreso { get; set; }
        public int anulado { get; set; }
        public string dui { get; set; }
        public string gasto { get; set; }
        public string centro { get; set; }
        public double billete { get; set; }
        public double cambio { get; set; }
        public string codsucursal { get; set; }
        public string aux { get; set; }
        public string cliente { get; set; }
        public int NC { get; set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Strings start empty and both dates at 1 January 1901 instead of DateTime.MinValue;
        /// numeric properties keep their zero defaults.
        /// </summary>
        public MovimientoCaja()
        {
            codcaja = "";
            codtipo = "";
            descripcion = "";
            documento = "";
            origen = "";
            codcuentaingresoegreso = "";
            dui = "";
            gasto = "";
            centro = "";
            codsucursal = "";
            aux = "";
            cliente = "";
            fecha = new DateTime(1901, 1, 1);
            fechainc = new DateTime(1901, 1, 1);
        }

        /// <summary>
        /// Blocking twin of CreateAsync. this() applies the defaults first, then the thread waits
        /// on Top1. A service failure escapes from the constructor as the original exception, and
        /// the fields copied match InitializeFromApiAsync.
        /// </summary>
        public MovimientoCaja(int codmovimiento, int codempresa) : this()
        {
            var t = ServiceLocator.MovimientoCaja.Top1(codmovimiento, codempresa)
                .GetAwaiter().GetResult();
            if (t != null && t.existe)
            {
                this.codmovimiento = t.codmovimiento;
                codcaja = t.codcaja ?? "";
                codtipo = t.codtipo ?? "";
                fecha = t.fecha;
                fechainc = t.fechainc;
                descripcion = t.descripcion ?? "";
                documento = t.documento ?? "";
                monto = t.monto;
                origen = t.origen ?? "";
                nroorigen = t.nroorigen;
                this.codempresa = t.codempresa;
                codcuentaingresoegreso = t.codcuentaingresoegreso ?? "";
                anulado = t.anulado;
                dui = t.dui ?? "";
                gasto = t.gasto ?? "";
                centro = t.centro ?? "";
                billete = t.billete;
                cambio = t.cambio;
                codsucursal = t.codsucursal ?? "";
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The blocking methods from here on mirror the async ones with the same service call and
        /// conversion. The calling thread waits, and GetAwaiter().GetResult() rethrows the original
        /// exception rather than an AggregateException.
        /// </summary>
        public int CantReg(int codempresa)
        {
            return ServiceLocator.MovimientoCaja.CantReg(codempresa)
                .GetAwaiter().GetResult();
        }

        public DataTable ObtenerTodos(int codempresa)
        {
            return TablaToDtTipado(ServiceLocator.MovimientoCaja.ObtenerTodos(codempresa)
                .GetAwaiter().GetResult());
        }

        public DataTable ObtenerTodos(string codcaja, DateTime inicio, DateTime fin, int codempresa)
        {
            return TablaToDtTipado(ServiceLocator.MovimientoCaja
                .ObtenerTodosPorCaja(codcaja ?? "", inicio, fin, codempresa)
                .GetAwaiter().GetResult());
        }

        public DataTable ObtenerUnMovimiento(int codmovimiento, int codempresa)
        {
            return TablaToDt(ServiceLocator.MovimientoCaja.ObtenerUnMovimiento(codmovimiento, codempresa)
                .GetAwaiter().GetResult());
        }

        public DataTable ObtenerTodosNoVinculados(string codcaja, DateTime inicio, DateTime fin, int codempresa)
        {
            return TablaToDtTipado(ServiceLocator.MovimientoCaja
                .ObtenerTodosNoVinculados(codcaja ?? "", inicio, fin, codempresa)
                .GetAwaiter().GetResult());
        }

        public DataTable IngresoNoJustificado(string fecha, string sucursal, int codempresa)
        {
            return TablaToDtTipado(ServiceLocator.MovimientoCaja
                .IngresoNoJustificado(fecha ?? "", sucursal ?? "", codempresa)
                .GetAwaiter().GetResult());
        }

        public int ObtenerNumero(int codempresa)
        {
            return ServiceLocator.MovimientoCaja.ObtenerNumero(codempresa)
                .GetAwaiter().GetResult();
        }

        public void AnularMovimientoCaja(int codmovimiento, int codempresa)
        {
            ServiceLocator.MovimientoCaja.AnularMovimientoCaja(codmovimiento, codempresa)
                .GetAwaiter().GetResult();
        }

        /// <summary>
        /// The only operation with an out result and no async form in this class.
        /// </summary>
        public void ActivarMovimientoCaja(int codmovimiento, int codempresa, out int resultado)
        {
            var r = ServiceLocator.MovimientoCaja.ActivarMovimientoCaja(codmovimiento, codempresa)
                .GetAwaiter().GetResult();
            // A null reply gives resultado 0, which cannot be told apart from a reply that really
            // carried 0.
            resultado = r?.resultado ?? 0;
        }

        public bool ExisteReg(int codmovimiento, int codempresa)
        {
            return ServiceLocator.MovimientoCaja.ExisteReg(codmovimiento, codempresa)
                .GetAwaiter().GetResult();
        }

        /// <summary>
        /// Same request as AgregarAsync, built from the current properties by BuildAgregarInput.
        /// </summary>
        public void Agregar()
        {
            ServiceLocator.MovimientoCaja.Agregar(BuildAgregarInput())
                .GetAwaiter().GetResult();
        }

        public void AgregarSp(string factura, int codfactura)
        {
            ServiceLocator.MovimientoCaja.AgregarSp(BuildAgregarSpInput(factura, codfactura))
                .GetAwaiter().GetResult();
        }

        public void ModificarSp(string factura, int codfactura)
        {
            ServiceLocator.MovimientoCaja.ModificarSp(BuildAgregarSpInput(factura, codfactura))
                .GetAwaiter().GetResult();
        }

        public void AgregarMov2(int codmovimiento, int codempresa, string tipoMov, double valor1, double valor2, double valor3, string codcliente, string nrodoc, string detalle)
        {
            ServiceLocator.MovimientoCaja.AgregarMov2(new MovimientoCajaAgregarMov2InputDto { codmovimiento = codmovimiento, codempresa = codempresa, tipoMov = tipoMov ?? "", valor1 = valor1, valor2 = valor2, valor3 = valor3, codcliente = codcliente ?? "", nrodoc = nrodoc ?? "", detalle = detalle ?? "" })
                .GetAwaiter().GetResult();
        }

        public bool VerificarMovimientoAdicionalRegistrado(int codempresa, string codcliente, decimal valor, DateTime fecha)
        {
            return ServiceLocator.MovimientoCaja
                .VerificarMovimientoAdicionalRegistrado(codempresa, codcliente ?? "", valor, fecha)
                .GetAwaiter().GetResult();
        }

        public DataTable PremiosporVendedor(int codempresa, DateTime fecha, string sucursal, string vendedor)
        {
            return TablaToDtTipado(ServiceLocator.MovimientoCaja
                .PremiosporVendedor(codempresa, fecha, sucursal ?? "", vendedor ?? "")
                .GetAwaiter().GetResult());
        }

        /// <summary>
        /// Same inline request as ModificarAsync, including cliente and NC.
        /// </summary>
        public void Modificar()
        {
            var input = new MovimientoCajaModificarInputDto { codmovimiento = codmovimiento, codcaja = codcaja ?? "", codtipo = codtipo ?? "", fecha = fecha, descripcion = descripcion ?? "", documento = documento ?? "", monto = monto, origen = origen ?? "", nroorigen = nroorigen, codempresa = codempresa, codcuentaingresoegreso = codcuentaingresoegreso ?? "", anulado = anulado, dui = dui ?? "", gasto = gasto ?? "", centro = centro ?? "", billete = billete, cambio = cambio, codsucursal = codsucursal ?? "", aux = aux ?? "", cliente = cliente ?? "", NC = NC };
            ServiceLocator.MovimientoCaja.Modificar(input).GetAwaiter().GetResult();
        }

        /// <summary>
        /// No valor3 here, matching the async ModificarMov2Async.
        /// </summary>
        public void ModificarMov2(int codmovimiento, int codempresa, string tipoMov, double valor1, double valor2, string codcliente, string nrodoc, string detalle)
        {
            ServiceLocator.MovimientoCaja.ModificarMov2(new MovimientoCajaModificarMov2InputDto { codmovimiento = codmovimiento, codempresa = codempresa, tipoMov = tipoMov ?? "", valor1 = valor1, valor2 = valor2, codcliente = codcliente ?? "", nrodoc = nrodoc ?? "", detalle = detalle ?? "" })
                .GetAwaiter().GetResult();
        }

        public void Eliminar(int codmovimiento, int codempresa)
        {
            ServiceLocator.MovimientoCaja.Eliminar(codmovimiento, codempresa)
                .GetAwaiter().GetResult();
        }

        public void ActualizarArqueo(int codarqueo, int movimiento, int codempresa)
        {
            ServiceLocator.MovimientoCaja.ActualizarArqueo(codarqueo, movimiento, codempresa)
                .GetAwaiter().GetResult();
        }

        public void ActualizarArqueo(string caja, string usuario, int codarqueo, int movimiento, int codempresa)
        {
            ServiceLocator.MovimientoCaja.ActualizarArqueoPorCaja(caja ?? "", usuario ?? "", codarqueo, movimiento, codempresa)
                .GetAwaiter().GetResult();
        }

        public void ActualizarComentario(string guiaAe, string comentario, string documento, DateTime fech, int movimiento, int codempresa)
        {
            ServiceLocator.MovimientoCaja.ActualizarComentario(new MovimientoCajaActualizarComentarioInputDto { guiaAe = guiaAe ?? "", comentario = comentario ?? "", documento = documento ?? "", fech = fech, movimiento = movimiento, codempresa = codempresa })
                .GetAwaiter().GetResult();
        }

        public void ModificarOrigen(string origen, int numorigen, int codmovi, int codempresa)
        {
            ServiceLocator.MovimientoCaja.ModificarOrigen(origen ?? "", numorigen, codmovi, codempresa)
                .GetAwaiter().GetResult();
        }

        public void ModificarDatos(DateTime fech, string fechac, string codcuentabancaria, int movim, int codpago, int codempresa, string documento)
        {
            ServiceLocator.MovimientoCaja.ModificarDatos(new MovimientoCajaModificarDatosInputDto { fech = fech, fechac = fechac ?? "", codcuentabancaria = codcuentabancaria ?? "", movim = movim, codpago = codpago, codempresa = codempresa, documento = documento ?? "" })
                .GetAwaiter().GetResult();
        }

        public DataTable ExisteCodMovimiento(DateTime fecha, string tipodoc, double monto, int codempresa)
        {
            return TablaToDt(ServiceLocator.MovimientoCaja.ExisteCodMovimiento(fecha, tipodoc ?? "", monto, codempresa)
                .GetAwaiter().GetResult());
        }

        public DataTable ObtenerTodosOrigen(string origen, int nroOrigen, int codempresa)
        {
            return TablaToDtTipado(ServiceLocator.MovimientoCaja
                .ObtenerTodosOrigen(origen ?? "", nroOrigen, codempresa)
                .GetAwaiter().GetResult());
        }

        /// <summary>
        /// Passthrough with no null substitution, like GuardarAtomicoAsync.
        /// </summary>
        public MovimientoCajaGuardarAtomicoResultDto GuardarAtomico(MovimientoCajaGuardarAtomicoInputDto input)
        {
            return ServiceLocator.MovimientoCaja.GuardarAtomico(input).GetAwaiter().GetResult();
        }

        public MovimientoCajaAnularAtomicoResultDto AnularAtomico(int codmovimiento, int codempresa, string motivo)
        {
            return ServiceLocator.MovimientoCaja.AnularAtomico(new MovimientoCajaAnularAtomicoInputDto
            {
                Codempresa = codempresa,
                codmovimiento = codmovimiento,
                motivo = motivo ?? ""
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Shared by both Agregar forms. It converts null strings to empty ones and leaves out
        /// cliente, NC and fechainc, so values set in those are not sent when adding this way.
        /// </summary>
        private MovimientoCajaAgregarInputDto BuildAgregarInput()
        {
            return new MovimientoCajaAgregarInputDto
            {
                codmovimiento = codmovimiento,
                codcaja = codcaja ?? "",
                codtipo = codtipo ?? "",
                fecha = fecha,
                descripcion = descripcion ?? "",
                documento = documento ?? "",
                monto = monto,
                origen = origen ?? "",
                nroorigen = nroorigen,
                codempresa = codempresa,
                codcuentaingresoegreso = codcuentaingresoegreso ?? "",
                anulado = anulado,
                dui = dui ?? "",
                gasto = gasto ?? "",
                centro = centro ?? "",
                billete = billete,
                cambio = cambio,
                codsucursal = codsucursal ?? "",
                aux = aux ?? ""
            };
        }

        /// <summary>
        /// Adds cliente, NC and the invoice pair to what BuildAgregarInput sends. It is used by
        /// AgregarSp, ModificarSp and AgregarSpConTransaccion in both forms, so a field added here
        /// reaches all six.
        /// </summary>
        private MovimientoCajaAgregarSpInputDto BuildAgregarSpInput(string factura, int codfactura)
        {
            return new MovimientoCajaAgregarSpInputDto
            {
                codmovimiento = codmovimiento,
                codcaja = codcaja ?? "",
                codtipo = codtipo ?? "",
                fecha = fecha,
                descripcion = descripcion ?? "",
                documento = documento ?? "",
                monto = monto,
                origen = origen ?? "",
                nroorigen = nroorigen,
                codempresa = codempresa,
                codcuentaingresoegreso = codcuentaingresoegreso ?? "",
                anulado = anulado,
                dui = dui ?? "",
                gasto = gasto ?? "",
                centro = centro ?? "",
                billete = billete,
                cambio = cambio,
                codsucursal = codsucursal ?? "",
                aux = aux ?? "",
                cliente = cliente ?? "",
                NC = NC,
                factura = factura ?? "",
                codfactura = codfactura
            };
        }
        #endregion

        #region Métodos paginados

        /// <summary>
        /// Blocking form of ObtenerPaginadoAsync, with the same null-filter substitution and
        /// DataSet shape.
        /// </summary>
        public DataSet ObtenerPaginado(FiltroMovimientoCajaPaginado filtro, int codempresa)
        {
            var input = new MovimientoCajaPaginadoInputDto
            {
                Filtro = (filtro ?? new FiltroMovimientoCajaPaginado()).ToDto(),
                Codempresa = codempresa
            };
            return PaginadoToDs(ServiceLocator.MovimientoCaja
                .ObtenerPaginadoAsync(input).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Returns a DataSet with two tables in fixed order: Movimientos at index 0, typed by the
        /// movement grid map, and Metadatos at index 1, typed by PaginationMetadataType.
        /// Null-conditional access hands Build nulls when the result or a part of it is missing.
        /// </summary>
        private static DataSet PaginadoToDs(MovimientoCajaPaginadoResultDto result)
        {
            var ds = new DataSet();
            var tMov = TypedTableMaterializer.Build(
                result?.Movimientos?.Columnas, result?.Movimientos?.Filas,
                TipoColumnaMovimientoCajaGrid, "Movimientos");
            ds.Tables.Add(tMov);
            var tMet = TypedTableMaterializer.Build(
                result?.Metadatos?.Columnas, result?.Metadatos?.Filas,
                TypedTableMaterializer.PaginationMetadataType, "Metadatos");
            ds.Tables.Add(tMet);
            return ds;
        }

        /// <summary>
        /// Same row-copy rules as TablaToDt, applied to a GalvefenTablaDto.
        /// </summary>
        private static DataTable GalvefenToDt(GalvefenTablaDto t)
        {
            var dt = new DataTable();
            if (t == null) return dt;
            foreach (var c in t.Columnas) dt.Columns.AddDedup(c, typeof(object));
            foreach (var fila in t.Filas)
            {
                var dr = dt.NewRow();
                for (int i = 0; i < t.Columnas.Count && i < fila.Count; i++)
                    dr[i] = Unwrap(fila[i]) ?? (object)System.DBNull.Value;
                dt.Rows.Add(dr);
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Untyped conversion. A null table gives an empty DataTable with no columns; otherwise
        /// every column is object, each cell goes through Unwrap, and null is stored as DBNull.
        /// </summary>
        private static DataTable TablaToDt(MovimientoCajaTablaDto t)
        {
            var dt = new DataTable();
            if (t == null) return dt;
            foreach (var c in t.Columnas) dt.Columns.AddDedup(c, typeof(object));
            foreach (var fila in t.Filas)
            {
                var dr = dt.NewRow();
                // The loop stops at the shorter of the column count and the row length. With 3
                // columns and a 2-value row, the third cell keeps the new row's default of DBNull;
                // with a 4-value row, the fourth value is dropped.
                for (int i = 0; i < t.Columnas.Count && i < fila.Count; i++)
                    dr[i] = Unwrap(fila[i]) ?? (object)System.DBNull.Value;
                dt.Rows.Add(dr);
            }
            // AcceptChanges marks the loaded rows Unchanged, so a later GetChanges or HasChanges
            // reports only edits made after loading.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>Wire-JSON tablado -> DataTable tipado (int/DateTime/decimal) para grillas y filtro.</summary>
        private static DataTable TablaToDtTipado(MovimientoCajaTablaDto src) =>
            TypedTableMaterializer.Build(src?.Columnas, src?.Filas, TipoColumnaMovimientoCajaGrid);

        /// <summary>
        /// Typed variant for GalvefenTablaDto that uses the same column map as the movement grid.
        /// </summary>
        private static DataTable GalvefenToDtTipado(GalvefenTablaDto src) =>
            TypedTableMaterializer.Build(src?.Columnas, src?.Filas, TipoColumnaMovimientoCajaGrid);

        /// <summary>Tipado por columna del listado de movimientos de caja. int=código/nº; DateTime=fecha; decimal=importes.</summary>
        private static Type TipoColumnaMovimientoCajaGrid(string nombre)
        {
            // Cases are compared against the output of TypedTableMaterializer.Normalize, not
            // against the raw column name.
            switch (TypedTableMaterializer.Normalize(nombre))
            {
                case "REG":
                case "CODMOVIMIENTO":
                case "N ORIGEN":
                case "NROORIGEN":
                case "CODARQUEO":
                case "CODFACTURA":
                case "NC":
                    // Codes and counters map to int, including the "N ORIGEN" and NROORIGEN
                    // spellings.
                    return typeof(int);
                case "FECHAREGISTRO":
                case "FECHA":
                    // Both date columns map to DateTime.
                    return typeof(DateTime);
                case "MONTO":
                case "BILLETE":
                case "CAMBIO":
                    // Amounts map to decimal, although the matching properties are double.
                    return typeof(decimal);
                default:
                    // Any other name gets null from this map.
                    return null;
            }
        }

        /// <summary>
        /// Turns a deserialized cell into a plain value. Anything that is not a JsonElement,
        /// including values already converted, is returned unchanged.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v == null) return null;
            if (v is System.Text.Json.JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.Null:
                        return null;
                    case System.Text.Json.JsonValueKind.True: return true;
                    case System.Text.Json.JsonValueKind.False: return false;
                    case System.Text.Json.JsonValueKind.String:
                        // A string that TryGetDateTime accepts becomes a DateTime and any other
                        // stays a string, so a text code in that format is converted too.
                        return je.TryGetDateTime(out var dt) ? (object)dt : je.GetString();
                    case System.Text.Json.JsonValueKind.Number:
                        // Integers come back as long, not int: 42 gives 42L, while 42.5 fails
                        // TryGetInt64 and gives the double 42.5. Raw text is the last fallback.
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDouble(out var d)) return d;
                        return je.GetRawText();
                    default:
                        // Objects, arrays and any other kind are kept as their raw JSON text.
                        return je.GetRawText();
                }
            }
            return v;
        }
        #endregion

        #region Métodos con transacción

        /// <summary>
        /// Sends exactly what AgregarSp sends, through the same service method.
        /// </summary>
        public void AgregarSpConTransaccion(string factura, int codfactura)
        {
            ServiceLocator.MovimientoCaja.AgregarSp(BuildAgregarSpInput(factura, codfactura))
                .GetAwaiter().GetResult();
        }

        /// <summary>
        /// Same call as AnularMovimientoCaja.
        /// </summary>
        public void AnularMovimientoCajaConTransaccion(int codmovimiento, int codempresa)
        {
            ServiceLocator.MovimientoCaja.AnularMovimientoCaja(codmovimiento, codempresa)
                .GetAwaiter().GetResult();
        }

        /// <summary>
        /// Same inline request and service method as Modificar.
        /// </summary>
        public void ModificarConTransaccion()
        {
            var input = new MovimientoCajaModificarInputDto { codmovimiento = codmovimiento, codcaja = codcaja ?? "", codtipo = codtipo ?? "", fecha = fecha, descripcion = descripcion ?? "", documento = documento ?? "", monto = monto, origen = origen ?? "", nroorigen = nroorigen, codempresa = codempresa, codcuentaingresoegreso = codcuentaingresoegreso ?? "", anulado = anulado, dui = dui ?? "", gasto = gasto ?? "", centro = centro ?? "", billete = billete, cambio = cambio, codsucursal = codsucursal ?? "", aux = aux ?? "", cliente = cliente ?? "", NC = NC };
            ServiceLocator.MovimientoCaja.Modificar(input).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Same call as ModificarOrigen, with null origen sent as an empty string.
        /// </summary>
        public void ModificarOrigenConTransaccion(string origen, int numorigen, int codmovi, int codempresa)
        {
            ServiceLocator.MovimientoCaja.ModificarOrigen(origen ?? "", numorigen, codmovi, codempresa)
                .GetAwaiter().GetResult();
        }

        #endregion
    }
}
