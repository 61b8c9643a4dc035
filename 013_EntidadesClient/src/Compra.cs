/*
 * Client-side purchase entity that holds one purchase record as public properties and passes its
 * queries and commands to ServiceLocator.Compra. Most operations exist twice: an awaitable form
 * that uses ConfigureAwait(false), and a blocking form that waits with GetAwaiter().GetResult().
 * Both forms turn null string arguments into empty strings before the call. Instances are filled
 * by the loading constructors or CreateAsync, which copy a CompraDto in through CopyFrom, and are
 * written back by Agregar or Modificar, which build a fresh CompraDto with ToDto. Tabular replies
 * arrive as column names plus rows of loosely typed cells, and the private converters at the end
 * turn them into DataTable or DataSet objects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// The class keeps no reference to the service; ServiceLocator.Compra is read again on every
    /// call, so each call uses whatever instance is registered there at that moment.
    /// </summary>
    public class Compra
    {
        #region V2 async canónica

        /// <summary>await Compra.Top1Async(codcompra, codempresa) — DataTable por REST API.</summary>
        public async Task<DataTable> Top1Async(int codcompra, int codempresa) =>
            TablaToDt(await ServiceLocator.Compra.Top1(codcompra, codempresa).ConfigureAwait(false));

        /// <summary>await Compra.Top2Async(codcompra, codempresa) — DataTable por REST API.</summary>
        public async Task<DataTable> Top2Async(int codcompra, int codempresa) =>
            TablaToDt(await ServiceLocator.Compra.Top2(codcompra, codempresa).ConfigureAwait(false));

        /// <summary>await Compra.CantRegAsync(codempresa) por REST API.</summary>
        public async Task<int> CantRegAsync(int codempresa) =>
            await ServiceLocator.Compra.CantReg(codempresa).ConfigureAwait(false);

        /// <summary>await Compra.ObtenerTodosAsync(codempresa) — DataTable tipado por REST API.</summary>
        public async Task<DataTable> ObtenerTodosAsync(int codempresa) =>
            TablaToDtTipado(await ServiceLocator.Compra.ObtenerTodos(codempresa).ConfigureAwait(false));

        /// <summary>await Compra.ObtenerTodosCriterioAsync(criterio, codempresa) — DataTable tipado por REST API.</summary>
        public async Task<DataTable> ObtenerTodosCriterioAsync(string criterio, int codempresa) =>
            TablaToDtTipado(await ServiceLocator.Compra.ObtenerTodosCriterio(criterio ?? "", codempresa).ConfigureAwait(false));

        /// <summary>await Compra.ExisteOrdenRelacionadoAsync(codorden, codempresa) por REST API.</summary>
        public async Task<bool> ExisteOrdenRelacionadoAsync(int codorden, int codempresa) =>
            await ServiceLocator.Compra.ExisteOrdenRelacionado(codorden, codempresa).ConfigureAwait(false);

        /// <summary>await Compra.ExisteRecepcionRelacionadoAsync(codrecepcion, codempresa) por REST API.</summary>
        public async Task<bool> ExisteRecepcionRelacionadoAsync(int codrecepcion, int codempresa) =>
            await ServiceLocator.Compra.ExisteRecepcionRelacionado(codrecepcion, codempresa).ConfigureAwait(false);

        /// <summary>await Compra.ExisteRequisicionRelacionadoAsync(codrequisicion, codempresa) por REST API.</summary>
        public async Task<bool> ExisteRequisicionRelacionadoAsync(int codrequisicion, int codempresa) =>
            await ServiceLocator.Compra.ExisteRequisicionRelacionado(codrequisicion, codempresa).ConfigureAwait(false);

        /// <summary>await Compra.ExisteRegAsync(codcompra, codempresa) por REST API.</summary>
        public async Task<bool> ExisteRegAsync(int codcompra, int codempresa) =>
            await ServiceLocator.Compra.ExisteReg(codcompra, codempresa).ConfigureAwait(false);

        /// <summary>await Compra.ExisteRegCompraAsync(proveedor, doc, codempresa) por REST API.</summary>
        public async Task<bool> ExisteRegCompraAsync(string codproveedor, string documento, int codempresa) =>
            await ServiceLocator.Compra.ExisteRegCompra(codproveedor ?? "", documento ?? "", codempresa).ConfigureAwait(false);

        /// <summary>await Compra.AgregarAsync() delegando al backend por REST API.</summary>
        public async Task AgregarAsync()
        {
            // ToDto reads the property values at this moment into a new CompraDto, so changes made
            // to this instance after this line do not alter the request being sent.
            var d = ToDto();
            await ServiceLocator.Compra.Agregar(d).ConfigureAwait(false);
        }

        /// <summary>await Compra.ObtenerNumeroAsync(codempresa) por REST API.</summary>
        public async Task<int> ObtenerNumeroAsync(int codempresa) =>
            await ServiceLocator.Compra.ObtenerNumero(codempresa).ConfigureAwait(false);

        /// <summary>await Compra.ModificarAsync() por REST API.</summary>
        public async Task ModificarAsync()
        {
            // The key values sent are this instance's codcompra and codempresa properties, not
            // parameters, so the object must already carry the keys of the record being changed.
            var d = ToDto();
            await ServiceLocator.Compra.Modificar(d).ConfigureAwait(false);
        }

        /// <summary>await Compra.EliminarAsync(codcompra, codempresa) por REST API.</summary>
        public async Task EliminarAsync(int codcompra, int codempresa)
        {
            // Acts on the keys passed in, not on this instance's properties, so it can be called
            // on any Compra object, including an empty one.
            await ServiceLocator.Compra.Eliminar(codcompra, codempresa).ConfigureAwait(false);
        }

        /// <summary>await Compra.AnularCompraAsync(codcompra, codempresa) por REST API.</summary>
        public async Task AnularCompraAsync(int codcompra, int codempresa)
        {
            // Like EliminarAsync, this takes only keys; none of this instance's property values
            // are sent.
            await ServiceLocator.Compra.AnularCompra(codcompra, codempresa).ConfigureAwait(false);
        }

        /// <summary>await Compra.AnularCompra_RevertirAsync(codcompra, codempresa) por REST API.</summary>
        public async Task AnularCompra_RevertirAsync(int codcompra, int codempresa)
        {
            // Takes the same key pair as AnularCompraAsync and passes it to the service's revert
            // operation.
            await ServiceLocator.Compra.AnularCompra_Revertir(codcompra, codempresa).ConfigureAwait(false);
        }

        /// <summary>await ObtenerRetencionAsync(nrocompra, codempresa) por REST API.</summary>
        public async Task<string> ObtenerRetencionAsync(string nrocompra, int codempresa) =>
            await ServiceLocator.Compra.ObtenerRetencion(nrocompra ?? "", codempresa).ConfigureAwait(false);

        /// <summary>await ObtenerCodCompraAsync(nrocompra, codempresa) por REST API.</summary>
        public async Task<string> ObtenerCodCompraAsync(string nrocompra, int codempresa) =>
            await ServiceLocator.Compra.ObtenerCodCompra(nrocompra ?? "", codempresa).ConfigureAwait(false);

        /// <summary>await ActualizarRetencionAsync por REST API.</summary>
        public async Task ActualizarRetencionAsync(int retencion, int codcompra, int codempresa)
        {
            // Does not touch this instance's retencion property; reload the record to see the
            // stored value.
            await ServiceLocator.Compra.ActualizarRetencion(retencion, codcompra, codempresa).ConfigureAwait(false);
        }

        /// <summary>await VentasPorProveedorAsync por REST API — DataTable tipado.</summary>
        public async Task<DataTable> VentasPorProveedorAsync(int codempresa, string codproveedor) =>
            TablaToDtTipado(await ServiceLocator.Compra.VentasPorProveedor(codempresa, codproveedor ?? "").ConfigureAwait(false));

        /// <summary>await ActualizaPreciosAsync por REST API.</summary>
        public async Task ActualizaPreciosAsync(int codcompra, int codempresa)
        {
            // Only the key pair is sent; the prices involved come from the service side, not from
            // this instance.
            await ServiceLocator.Compra.ActualizaPrecios(codcompra, codempresa).ConfigureAwait(false);
        }

        /// <summary>await IniciaCompraAsync por REST API — DataTable fila única.</summary>
        public async Task<DataTable> IniciaCompraAsync(int codempresa) =>
            TablaToDt(await ServiceLocator.Compra.IniciaCompra(codempresa).ConfigureAwait(false));

        /// <summary>await ObtenerTodosGridAsync por REST API — DataTable tipado.</summary>
        public async Task<DataTable> ObtenerTodosGridAsync(int codempresa) =>
            TablaToDtTipado(await ServiceLocator.Compra.ObtenerTodosGrid(codempresa).ConfigureAwait(false));

        /// <summary>await ObtenerTodosGrid_olapAsync por REST API — DataTable tipado.</summary>
        public async Task<DataTable> ObtenerTodosGrid_olapAsync(int codempresa) =>
            TablaToDtTipado(await ServiceLocator.Compra.ObtenerTodosGrid_olap(codempresa).ConfigureAwait(false));

        /// <summary>await ObtenerTodosGrid_OLDAsync por REST API — DataTable tipado.</summary>
        public async Task<DataTable> ObtenerTodosGrid_OLDAsync(int codempresa) =>
            TablaToDtTipado(await ServiceLocator.Compra.ObtenerTodosGrid_OLD(codempresa).ConfigureAwait(false));

        /// <summary>await ActualizarStatusSRIAsync por REST API.</summary>
        public async Task ActualizarStatusSRIAsync(string status, int codnotacredito, int codempresa)
        {
            // The int overload sends codnotacredito as a numeric key. A null literal as the second
            // argument binds to the string overload below, because an int cannot be null.
            await ServiceLocator.Compra.ActualizarStatusSRI(status ?? "", codnotacredito, codempresa).ConfigureAwait(false);
        }

        /// <summary>await ActualizarStatusSRIAsync sobrecarga por clave acceso.</summary>
        public async Task ActualizarStatusSRIAsync(string status, string clave, int codempresa)
        {
            // A string key goes to the separate ActualizarStatusSRIPorClave service call; both
            // status and clave are coalesced to empty.
            await ServiceLocator.Compra.ActualizarStatusSRIPorClave(status ?? "", clave ?? "", codempresa).ConfigureAwait(false);
        }

        /// <summary>await InfoSerie_TipoFacturacionAsync por REST API — DataTable fila única.</summary>
        public async Task<DataTable> InfoSerie_TipoFacturacionAsync(int codfactura, int codempresa) =>
            TablaToDt(await ServiceLocator.Compra.InfoSerie_TipoFacturacion(codfactura, codempresa).ConfigureAwait(false));

        /// <summary>await ObtenerPaginadoAsync por REST API — DataSet con tablas Compras y Metadatos.</summary>
        public async Task<System.Data.DataSet> ObtenerPaginadoAsync(FiltroCompraPaginado filtro, int codempresa)
        {
            // A null filtro is replaced by a default FiltroCompraPaginado before conversion, so a
            // null filter never reaches ToDto.
            var input = new CompraPaginadoInputDto
            {
                Filtro = (filtro ?? new FiltroCompraPaginado()).ToDto(),
                Codempresa = codempresa
            };
            var r = await ServiceLocator.Compra.ObtenerPaginadoAsync(input).ConfigureAwait(false);
            // ResultToDs builds both named tables even when the reply is null, leaving them
            // without columns.
            return ResultToDs(r);
        }

        /// <summary>await ObtenerPaginadoOlapAsync por REST API — variante OLAP del paginado.</summary>
        public async Task<System.Data.DataSet> ObtenerPaginadoOlapAsync(FiltroCompraPaginado filtro, int codempresa)
        {
            // Same input building as ObtenerPaginadoAsync; only the service call differs.
            var input = new CompraPaginadoInputDto
            {
                Filtro = (filtro ?? new FiltroCompraPaginado()).ToDto(),
                Codempresa = codempresa
            };
            var r = await ServiceLocator.Compra.ObtenerPaginadoOlapAsync(input).ConfigureAwait(false);
            return ResultToDs(r);
        }

        #endregion

        // ==============================================================
        // CREACIÓN ASYNC (equivalente a los constructores con carga)
        // ==============================================================

        private async Task InitializeFromApiAsync1(int codcompra, int codempresa)
        {
            // Non-positive keys skip the call. codempresa then keeps its default of 0, the same
            // value the not-found branch sets, so callers can test codempresa == 0 in both cases.
            if (codcompra <= 0 || codempresa <= 0) return;
            var dto = await ServiceLocator.Compra.Top1Ctor(codcompra, codempresa).ConfigureAwait(false);
            // On a hit, CopyFrom overwrites every property, including codempresa, with the
            // received values.
            if (dto != null) CopyFrom(dto); else this.codempresa = 0;
        }

        /// <summary>await Compra.CreateAsync(codcompra, codempresa).</summary>
        public static async Task<Compra> CreateAsync(int codcompra, int codempresa)
        {
            // Async counterpart of the Compra(int, int) constructor. The returned instance is
            // never null. For example, CreateAsync(10, 0) makes no request and returns an object
            // whose codempresa is 0.
            var instance = new Compra();
            await instance.InitializeFromApiAsync1(codcompra, codempresa).ConfigureAwait(false);
            return instance;
        }

        private async Task InitializeFromApiAsync2(string claveacceso, int codempresa)
        {
            // A whitespace-only claveacceso such as "   " counts as missing. Because null is
            // excluded here, the ?? "" on the next line never changes the value.
            if (string.IsNullOrWhiteSpace(claveacceso) || codempresa <= 0) return;
            var dto = await ServiceLocator.Compra.Top1CtorPorClaveAcceso(claveacceso ?? "", codempresa).ConfigureAwait(false);
            if (dto != null) CopyFrom(dto); else this.codempresa = 0;
        }

        /// <summary>await Compra.CreateAsync(claveacceso, codempresa).</summary>
        public static async Task<Compra> CreateAsync(string claveacceso, int codempresa)
        {
            // Async counterpart of the Compra(string, int) constructor, with the same codempresa
            // == 0 result when nothing is loaded.
            var instance = new Compra();
            await instance.InitializeFromApiAsync2(claveacceso, codempresa).ConfigureAwait(false);
            return instance;
        }

        #region Properties
        /// <summary>
        /// Sent by ToDto as the record key in Agregar and Modificar.
        /// </summary>
        public int codcompra { get; set; }
        public string codproveedor { get; set; }
        public System.DateTime fecemis { get; set; }
        public System.DateTime fecvenc { get; set; }
        public System.DateTime fecharegistro { get; set; }
        public int condpago { get; set; }
        public string nrocontrol { get; set; }
        public string descripcion { get; set; }
        public double porcdescuento { get; set; }
        public double descuento { get; set; }
        public double subtotal { get; set; }
        public double impuesto { get; set; }
        public double impuesto5 { get; set; }
        public double otro { get; set; }
        public double total { get; set; }
        public double saldo { get; set; }
        public string impuestostring { get; set; }
        public string serie { get; set; }
        public string nrodoc { get; set; }
        /// <summary>
        /// Besides being data, this property tells the result of a load: 0 after a loading
        /// constructor or CreateAsync means nothing was copied in.
        /// </summary>
        public int codempresa { get; set; }
        /// <summary>
        /// CopyFrom trims this value when loading, but ToDto sends it without trimming.
        /// </summary>
        public string status { get; set; }
        public double exento { get; set; }
        public double tarifaiva { get; set; }
        public double tarifaiva5 { get; set; }
        public double ice { get; set; }
        public double irbp { get; set; }
        public string numeroplanillaimp { get; set; }
        public string codsustento { get; set; }
        public string tipodoc { get; set; }
        public string formadepago1 { get; set; }
        public string formadepago2 { get; set; }
        public string usuario { get; set; }
        public int retencion { get; set; }
        public int GALVEFEN { get; set; }
        #endregion

        /// <summary>
        /// Numeric properties keep their default of zero; the loading constructors rely on that for
        /// codempresa.
        /// </summary>
        public Compra()
        {
            // Every string property starts empty rather than null, so it can be read without a
            // null check before any load.
            codproveedor = "";
            nrocontrol = "";
            descripcion = "";
            impuestostring = "";
            serie = "";
            nrodoc = "";
            status = "";
            numeroplanillaimp = "";
            codsustento = "";
            tipodoc = "";
            formadepago1 = "";
            formadepago2 = "";
            usuario = "";
            // The three dates start at the fixed value below; CopyFrom replaces them with the
            // received dates on a successful load.
            fecemis = new System.DateTime(1901, 1, 1);
            fecvenc = new System.DateTime(1901, 1, 1);
            fecharegistro = new System.DateTime(1901, 1, 1);
        }

        /// <summary>
        /// Constructor que carga una compra por código. Si no existe, codempresa = 0.
        /// </summary>
        public Compra(int codcompra, int codempresa) : this()
        {
            // this() runs first, so the defaults above are in place even when this guard returns
            // early.
            if (codcompra <= 0 || codempresa <= 0) return;
            // Blocks the calling thread until the service replies. GetAwaiter().GetResult()
            // rethrows the service's exception directly rather than wrapped in an
            // AggregateException, so a failed load escapes the constructor.
            var dto = ServiceLocator.Compra.Top1Ctor(codcompra, codempresa).GetAwaiter().GetResult();
            if (dto != null) CopyFrom(dto); else this.codempresa = 0;
        }

        /// <summary>
        /// Constructor que carga una compra por clave de acceso. Si no existe, codempresa = 0.
        /// </summary>
        public Compra(string claveacceso, int codempresa) : this()
        {
            // Same guard as CreateAsync(string, int): null, empty or whitespace keys and
            // non-positive codempresa skip the service call.
            if (string.IsNullOrWhiteSpace(claveacceso) || codempresa <= 0) return;
            var dto = ServiceLocator.Compra.Top1CtorPorClaveAcceso(claveacceso ?? "", codempresa).GetAwaiter().GetResult();
            if (dto != null) CopyFrom(dto); else this.codempresa = 0;
        }

        // ================================================================
        // CRUD / Query — delegados al servicio de compras por REST API.
        // ================================================================

        /// <summary>
        /// Retorna un DataTable con los registros que coinciden con codempresa y codcompra.
        /// </summary>
        public DataTable Top1(int codcompra, int codempresa) =>
            TablaToDt(ServiceLocator.Compra.Top1(codcompra, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Untyped, like Top1: every column is object, and JSON cells are converted by Unwrap.
        /// </summary>
        public DataTable Top2(int codcompra, int codempresa) =>
            TablaToDt(ServiceLocator.Compra.Top2(codcompra, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Blocking counterpart of CantRegAsync.
        /// </summary>
        public int CantReg(int codempresa) =>
            ServiceLocator.Compra.CantReg(codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Typed variant: each column's type comes from the first-non-null scan in TablaToDtTipado.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa) =>
            TablaToDtTipado(ServiceLocator.Compra.ObtenerTodos(codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerTodosCriterio(string criterio, int codempresa) =>
            TablaToDtTipado(ServiceLocator.Compra.ObtenerTodosCriterio(criterio ?? "", codempresa).GetAwaiter().GetResult());

        public bool ExisteOrdenRelacionado(int codorden, int codempresa) =>
            ServiceLocator.Compra.ExisteOrdenRelacionado(codorden, codempresa).GetAwaiter().GetResult();

        public bool ExisteRecepcionRelacionado(int codrecepcion, int codempresa) =>
            ServiceLocator.Compra.ExisteRecepcionRelacionado(codrecepcion, codempresa).GetAwaiter().GetResult();

        public bool ExisteRequisicionRelacionado(int codrequisicion, int codempresa) =>
            ServiceLocator.Compra.ExisteRequisicionRelacionado(codrequisicion, codempresa).GetAwaiter().GetResult();

        public bool ExisteReg(int codcompra, int codempresa) =>
            ServiceLocator.Compra.ExisteReg(codcompra, codempresa).GetAwaiter().GetResult();

        public bool ExisteRegCompra(string codproveedor, string documento, int codempresa) =>
            ServiceLocator.Compra.ExisteRegCompra(codproveedor ?? "", documento ?? "", codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Blocking counterpart of AgregarAsync; ToDto is evaluated before the call, so the current
        /// property values are sent.
        /// </summary>
        public void Agregar() =>
            ServiceLocator.Compra.Agregar(ToDto()).GetAwaiter().GetResult();

        public int ObtenerNumero(int codempresa) =>
            ServiceLocator.Compra.ObtenerNumero(codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Blocking only; there is no async form of this query in the class.
        /// </summary>
        public void ObtenerPosicion(int codcompra, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            var pos = ServiceLocator.Compra.ObtenerPosicion(codcompra, codempresa, registrospagina).GetAwaiter().GetResult();
            // pagina and fila both fall back to 0 when the service returns null; otherwise they
            // are passed through unchanged.
            pagina = pos?.pagina ?? 0;
            fila = pos?.fila ?? 0;
        }

        /// <summary>
        /// Blocking counterpart of ModificarAsync, with the same rule that the keys come from this
        /// instance.
        /// </summary>
        public void Modificar() =>
            ServiceLocator.Compra.Modificar(ToDto()).GetAwaiter().GetResult();

        /// <summary>
        /// Like EliminarAsync, this uses the given keys and ignores this instance's properties.
        /// </summary>
        public void Eliminar(int codcompra, int codempresa) =>
            ServiceLocator.Compra.Eliminar(codcompra, codempresa).GetAwaiter().GetResult();

        public void ActualizarCompraDocumento(int codcompra, int codempresa)
        {
            // Sin efecto en el cliente; se conserva por compatibilidad.
        }

        /// <summary>
        /// Any exception from the service surfaces unwrapped on the calling thread.
        /// </summary>
        public void AnularCompra(int codcompra, int codempresa) =>
            ServiceLocator.Compra.AnularCompra(codcompra, codempresa).GetAwaiter().GetResult();

        public void AnularCompra_Revertir(int codcompra, int codempresa) =>
            ServiceLocator.Compra.AnularCompra_Revertir(codcompra, codempresa).GetAwaiter().GetResult();

        public string ObtenerRetencion(string nrocompra, int codempresa) =>
            ServiceLocator.Compra.ObtenerRetencion(nrocompra ?? "", codempresa).GetAwaiter().GetResult();

        public string ObtenerCodCompra(string nrocompra, int codempresa) =>
            ServiceLocator.Compra.ObtenerCodCompra(nrocompra ?? "", codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Returns the DTO list as received; no DataTable conversion is applied.
        /// </summary>
        public System.Collections.Generic.List<Entidades.Contracts.Dtos.CompraFormaPagoDeclaradaDto> ObtenerFormasPagoDeclaradas(int codcompra, int codempresa) =>
            ServiceLocator.Compra.ObtenerFormasPagoDeclaradas(codcompra, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Hands back the service task without awaiting it, so no ConfigureAwait is applied, and an
        /// exception thrown synchronously by the service call surfaces here rather than when the
        /// task is awaited.
        /// </summary>
        public System.Threading.Tasks.Task<System.Collections.Generic.List<Entidades.Contracts.Dtos.CompraFormaPagoDeclaradaDto>> ObtenerFormasPagoDeclaradasAsync(int codcompra, int codempresa) =>
            ServiceLocator.Compra.ObtenerFormasPagoDeclaradas(codcompra, codempresa);

        /// <summary>
        /// Input and result DTOs pass straight through; this class adds no mapping and does not
        /// read its own properties.
        /// </summary>
        public System.Threading.Tasks.Task<Entidades.Contracts.Dtos.CompraEliminarAtomicoResultDto> EliminarCompraAtomicaAsync(
            Entidades.Contracts.Dtos.CompraEliminarAtomicoInputDto input) =>
            ServiceLocator.Compra.EliminarCompraAtomica(input);

        /// <summary>
        /// Straight pass-through of the lifecycle input and result, like
        /// EliminarCompraAtomicaAsync.
        /// </summary>
        public System.Threading.Tasks.Task<Entidades.Contracts.Dtos.CompraLifecycleAtomicoResultDto> CambiarEstadoCompraAtomicaAsync(
            Entidades.Contracts.Dtos.CompraLifecycleAtomicoInputDto input) =>
            ServiceLocator.Compra.CambiarEstadoCompraAtomica(input);

        /// <summary>
        /// Works only when the registered service is a CompraApiClient. For any other
        /// implementation, or when ServiceLocator.Compra is null, the as-cast yields null and the
        /// method returns false without calling anything.
        /// </summary>
        public bool ConfirmarAplicacionDurable(string idempotencyKey) =>
            (ServiceLocator.Compra as CompraApiClient)?.ConfirmarAplicacionDurable(idempotencyKey) ?? false;

        /// <summary>
        /// Argument order is codempresa then codcompra. When the service is not a CompraApiClient,
        /// the result is an already completed task whose value is null, so callers must null-check
        /// the awaited result.
        /// </summary>
        public System.Threading.Tasks.Task<Entidades.Contracts.Dtos.CompraEliminarAtomicoResultDto> ReanudarEliminacionPendienteAsync(int codempresa, int codcompra) =>
            (ServiceLocator.Compra as CompraApiClient)?.ReanudarEliminacionPendiente(codempresa, codcompra)
            ?? System.Threading.Tasks.Task.FromResult<Entidades.Contracts.Dtos.CompraEliminarAtomicoResultDto>(null);

        /// <summary>
        /// Same fallback as ReanudarEliminacionPendienteAsync: a completed task with a null result
        /// when the cast fails; accion is passed through unchanged, including null.
        /// </summary>
        public System.Threading.Tasks.Task<Entidades.Contracts.Dtos.CompraLifecycleAtomicoResultDto> ReanudarLifecyclePendienteAsync(int codempresa, int codcompra, string accion) =>
            (ServiceLocator.Compra as CompraApiClient)?.ReanudarLifecyclePendiente(codempresa, codcompra, accion)
            ?? System.Threading.Tasks.Task.FromResult<Entidades.Contracts.Dtos.CompraLifecycleAtomicoResultDto>(null);

        /// <summary>
        /// Blocking counterpart of ActualizarRetencionAsync; this instance's retencion property is
        /// left unchanged.
        /// </summary>
        public void ActualizarRetencion(int retencion, int codcompra, int codempresa) =>
            ServiceLocator.Compra.ActualizarRetencion(retencion, codcompra, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// codproveedor null becomes empty; the table is typed through TablaToDtTipado.
        /// </summary>
        public DataTable VentasPorProveedor(int codempresa, string codproveedor) =>
            TablaToDtTipado(ServiceLocator.Compra.VentasPorProveedor(codempresa, codproveedor ?? "").GetAwaiter().GetResult());

        public void ActualizaPrecios(int codcompra, int codempresa) =>
            ServiceLocator.Compra.ActualizaPrecios(codcompra, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Untyped conversion through TablaToDt, like IniciaCompraAsync.
        /// </summary>
        public DataTable IniciaCompra(int codempresa) =>
            TablaToDt(ServiceLocator.Compra.IniciaCompra(codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerTodosGrid(int codempresa) =>
            TablaToDtTipado(ServiceLocator.Compra.ObtenerTodosGrid(codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerTodosGrid_olap(int codempresa) =>
            TablaToDtTipado(ServiceLocator.Compra.ObtenerTodosGrid_olap(codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerTodosGrid_OLD(int codempresa) =>
            TablaToDtTipado(ServiceLocator.Compra.ObtenerTodosGrid_OLD(codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Overload chosen by an int second argument; see the async pair for how a null literal
        /// binds.
        /// </summary>
        public void ActualizarStatusSRI(string status, int codnotacredito, int codempresa) =>
            ServiceLocator.Compra.ActualizarStatusSRI(status ?? "", codnotacredito, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// A string key goes to ActualizarStatusSRIPorClave; null status or clave are sent as
        /// empty.
        /// </summary>
        public void ActualizarStatusSRI(string status, string clave, int codempresa) =>
            ServiceLocator.Compra.ActualizarStatusSRIPorClave(status ?? "", clave ?? "", codempresa).GetAwaiter().GetResult();

        public DataTable InfoSerie_TipoFacturacion(int codfactura, int codempresa) =>
            TablaToDt(ServiceLocator.Compra.InfoSerie_TipoFacturacion(codfactura, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Builds a new CompraDto field by field. String properties have public setters and may
        /// have been set to null, so each is coalesced to empty. A property added to the class must
        /// be mapped here and in CopyFrom to survive a save and reload.
        /// </summary>
        private CompraDto ToDto() => new CompraDto
        {
            codcompra = codcompra,
            codproveedor = codproveedor ?? "",
            fecemis = fecemis,
            fecvenc = fecvenc,
            fecharegistro = fecharegistro,
            condpago = condpago,
            nrocontrol = nrocontrol ?? "",
            descripcion = descripcion ?? "",
            porcdescuento = porcdescuento,
            descuento = descuento,
            subtotal = subtotal,
            impuesto = impuesto,
            impuesto5 = impuesto5,
            otro = otro,
            total = total,
            saldo = saldo,
            impuestostring = impuestostring ?? "",
            serie = serie ?? "",
            nrodoc = nrodoc ?? "",
            codempresa = codempresa,
            status = status ?? "",
            exento = exento,
            tarifaiva = tarifaiva,
            tarifaiva5 = tarifaiva5,
            ice = ice,
            irbp = irbp,
            numeroplanillaimp = numeroplanillaimp ?? "",
            codsustento = codsustento ?? "",
            tipodoc = tipodoc ?? "",
            formadepago1 = formadepago1 ?? "",
            formadepago2 = formadepago2 ?? "",
            usuario = usuario ?? "",
            retencion = retencion,
            GALVEFEN = GALVEFEN
        };

        /// <summary>
        /// Reverse of ToDto, with the same null-to-empty rule for strings. It expects a non-null d;
        /// the callers in this class check for null before calling it.
        /// </summary>
        private void CopyFrom(CompraDto d)
        {
            codcompra = d.codcompra;
            codproveedor = d.codproveedor ?? "";
            fecemis = d.fecemis;
            fecvenc = d.fecvenc;
            fecharegistro = d.fecharegistro;
            condpago = d.condpago;
            nrocontrol = d.nrocontrol ?? "";
            descripcion = d.descripcion ?? "";
            porcdescuento = d.porcdescuento;
            descuento = d.descuento;
            subtotal = d.subtotal;
            impuesto = d.impuesto;
            impuesto5 = d.impuesto5;
            otro = d.otro;
            total = d.total;
            saldo = d.saldo;
            impuestostring = d.impuestostring ?? "";
            serie = d.serie ?? "";
            nrodoc = d.nrodoc ?? "";
            codempresa = d.codempresa;
            // The only field that is trimmed on load: a received " A " is stored as "A".
            status = (d.status ?? "").Trim();
            exento = d.exento;
            tarifaiva = d.tarifaiva;
            tarifaiva5 = d.tarifaiva5;
            ice = d.ice;
            irbp = d.irbp;
            numeroplanillaimp = d.numeroplanillaimp ?? "";
            codsustento = d.codsustento ?? "";
            tipodoc = d.tipodoc ?? "";
            formadepago1 = d.formadepago1 ?? "";
            formadepago2 = d.formadepago2 ?? "";
            retencion = d.retencion;
            GALVEFEN = d.GALVEFEN;
            usuario = d.usuario ?? "";
        }

        /// <summary>
        /// Paginado sync wrapper: ejecuta <see cref="ObtenerPaginadoAsync"/> usando
        /// <c>.GetAwaiter().GetResult()</c>. Devuelve un <c>DataSet</c> con tablas
        /// <c>"Compras"</c> y <c>"Metadatos"</c>.
        /// </summary>
        public DataSet ObtenerPaginado(FiltroCompraPaginado filtro, int codempresa)
        {
            // Same input building as ObtenerPaginadoAsync, but the call blocks until the reply
            // arrives.
            var input = new CompraPaginadoInputDto
            {
                Filtro = (filtro ?? new FiltroCompraPaginado()).ToDto(),
                Codempresa = codempresa
            };
            var r = ServiceLocator.Compra.ObtenerPaginadoAsync(input).GetAwaiter().GetResult();
            return ResultToDs(r);
        }

        /// <summary>
        /// Variante OLAP del paginado.
        /// </summary>
        public DataSet ObtenerPaginadoOlap(FiltroCompraPaginado filtro, int codempresa)
        {
            // Blocking form of ObtenerPaginadoOlapAsync, with the same null-filter replacement.
            var input = new CompraPaginadoInputDto
            {
                Filtro = (filtro ?? new FiltroCompraPaginado()).ToDto(),
                Codempresa = codempresa
            };
            var r = ServiceLocator.Compra.ObtenerPaginadoOlapAsync(input).GetAwaiter().GetResult();
            return ResultToDs(r);
        }

        /// <summary>
        /// Returns a DataSet with exactly two tables, named Compras and Metadatos, even when r or
        /// either part is null. In that case the affected table has no columns and no rows.
        /// </summary>
        private static DataSet ResultToDs(CompraPaginadoResultDto r)
        {
            var ds = new DataSet();
            // Column types come from TipoColumnaCompraPaginada, based on each column's name.
            var compras = GalvefenToDtConTipos(r?.Compras, TipoColumnaCompraPaginada);
            // The name is set before Add, so consumers can look the table up as
            // ds.Tables["Compras"].
            compras.TableName = "Compras";
            ds.Tables.Add(compras);

            // Metadata columns use their own resolver, where only the four paging counters are
            // typed int.
            var metadatos = GalvefenToDtConTipos(r?.Metadatos, TipoColumnaMetadataPaginada);
            metadatos.TableName = "Metadatos";
            ds.Tables.Add(metadatos);
            return ds;
        }

        /// <summary>
        /// Unlike TablaToDtTipado, column types come from each column's name through resolverTipo,
        /// not from the data. A column therefore gets the same type whether or not the page has any
        /// rows.
        /// </summary>
        private static DataTable GalvefenToDtConTipos(GalvefenTablaDto src, Func<string, Type> resolverTipo)
        {
            var dt = new DataTable();
            if (src == null) return dt;

            // Column names are passed to resolverTipo exactly as received; the resolvers do their
            // own trimming and upper-casing.
            foreach (var col in src.Columnas)
                dt.Columns.AddDedup(col, resolverTipo(col));

            foreach (var fila in src.Filas)
            {
                var row = dt.NewRow();
                // The loop stops at the shorter of the column count and the row length. With 3
                // columns and a 2-value row, the third cell keeps the DBNull that NewRow gave it;
                // values beyond the last column are dropped.
                for (int i = 0; i < dt.Columns.Count && i < fila.Count; i++)
                    row[i] = ConvertirValorTabular(fila[i], dt.Columns[i].DataType);
                dt.Rows.Add(row);
            }

            // Marks the freshly loaded rows as Unchanged, so GetChanges on the result returns
            // nothing until a caller edits it.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Names are matched after trimming and upper-casing with the invariant culture, so " total
        /// " and "Total" both resolve to decimal. Names that are not listed fall to object.
        /// </summary>
        private static Type TipoColumnaCompraPaginada(string nombre)
        {
            switch ((nombre ?? string.Empty).Trim().ToUpperInvariant())
            {
                case "CODIGO":
                case "PAGO1ID":
                case "PAGO2ID":
                case "PAGO3ID":
                case "COMPENSACIONID":
                case "PAGOSEXTRA":
                case "PLAZO":
                    // These columns are converted to int by ConvertirValorTabular, which rounds
                    // fractional JSON numbers half to even.
                    return typeof(int);
                case "TIPODOCSRI":
                case "PAGO1MEDIO":
                case "PAGO2MEDIO":
                case "PAGO3MEDIO":
                case "PAGO1":
                case "PAGO2":
                case "PAGO3":
                case "SUSTENTO":
                case "FORMAPAGO":
                case "COMPENSACION":
                case "PAGOSDETALLE":
                    return typeof(string);
                // A bool column requires JSON true or false in every non-null cell, as
                // ConvertirValorTabular calls GetBoolean.
                case "TIENESALDO":
                    return typeof(bool);
                case "FECHA":
                    return typeof(DateTime);
                case "TOTAL":
                case "SALDO":
                case "IMPUESTO":
                case "RETENIDO":
                    // Decimal conversion keeps the numeric text exactly, for example 12.10 stays
                    // 12.10, rather than going through double.
                    return typeof(decimal);
                case "ESTADO":
                case "USUARIO":
                case "TIPO DOCUMENTO":
                case "GUIAS":
                // Both the accented and unaccented spellings map to string, since upper-casing
                // keeps the accent: "guías" becomes "GUÍAS".
                case "GUÍAS":
                case "PROVEEDOR":
                case "DOCUMENTO":
                case "DESCRIPCION":
                    return typeof(string);
                default:
                    // Object columns receive the Unwrap result: long, double, bool, DateTime or
                    // string.
                    return typeof(object);
            }
        }

        /// <summary>
        /// Only the four listed names are typed int; any other metadata column is object, with
        /// values unwrapped.
        /// </summary>
        private static Type TipoColumnaMetadataPaginada(string nombre)
        {
            var n = (nombre ?? string.Empty).Trim().ToUpperInvariant();
            switch (n)
            {
                case "TOTALREGISTROS":
                case "TOTALPAGINAS":
                case "PAGINAACTUAL":
                case "TAMANOPAGINA":
                    return typeof(int);
                default:
                    return typeof(object);
            }
        }

        /// <summary>
        /// Converts one cell to the column type chosen by the resolver. Null and DBNull become
        /// DBNull whatever the target type.
        /// </summary>
        private static object ConvertirValorTabular(object valor, Type tipoDestino)
        {
            if (valor == null || valor == DBNull.Value)
                return DBNull.Value;

            // System.Text.Json delivers cells declared as object as JsonElement, so this branch
            // handles values that came straight from a JSON reply.
            if (valor is System.Text.Json.JsonElement je)
            {
                // JSON null and Undefined give DBNull before any typed read, which would otherwise
                // throw on these kinds.
                if (je.ValueKind == System.Text.Json.JsonValueKind.Null || je.ValueKind == System.Text.Json.JsonValueKind.Undefined)
                    return DBNull.Value;

                // A JSON string yields its text; any other kind yields je.ToString(), which for a
                // number is its raw text, so 12.50 becomes "12.50".
                if (tipoDestino == typeof(string))
                    return je.ValueKind == System.Text.Json.JsonValueKind.String ? (je.GetString() ?? string.Empty) : je.ToString();
                // TryGetInt32 covers whole numbers in int range. Other numbers go through
                // GetDecimal and Convert.ToInt32, which rounds half to even (2.5 gives 2, 3.5
                // gives 4) and overflows beyond int range. Both paths need a JSON number; other
                // kinds make GetDecimal throw InvalidOperationException.
                if (tipoDestino == typeof(int))
                    return je.TryGetInt32(out var i) ? i : Convert.ToInt32(je.GetDecimal(), System.Globalization.CultureInfo.InvariantCulture);
                // GetBoolean accepts only JSON true or false and throws InvalidOperationException
                // for other kinds.
                if (tipoDestino == typeof(bool))
                    return je.GetBoolean();
                // TryGetDecimal needs a JSON number. The fallback parses the raw text with
                // NumberStyles.Float, which also allows exponent notation such as 1E2.
                if (tipoDestino == typeof(decimal))
                    return je.TryGetDecimal(out var dec) ? dec : decimal.Parse(je.GetRawText(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
                // TryGetDateTime needs a JSON string in ISO 8601 form. Other strings go to
                // DateTime.Parse with the invariant culture, and RoundtripKind keeps the Kind
                // implied by a trailing Z or an offset.
                if (tipoDestino == typeof(DateTime))
                    return je.TryGetDateTime(out var dt) ? dt : DateTime.Parse(je.GetString() ?? string.Empty, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind);
                // Targets of type bool, int, decimal, DateTime and string are handled above;
                // object columns fall through to Unwrap.
                return Unwrap(je);
            }

            // Non-JSON values are converted with the invariant culture, so 1.5m becomes "1.5"
            // whatever the thread culture is.
            if (tipoDestino == typeof(string))
                return Convert.ToString(valor, System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
            if (tipoDestino == typeof(int))
                return Convert.ToInt32(valor, System.Globalization.CultureInfo.InvariantCulture);
            if (tipoDestino == typeof(decimal))
                return Convert.ToDecimal(valor, System.Globalization.CultureInfo.InvariantCulture);
            // A string value is parsed with invariant-culture date rules; values that are already
            // DateTime pass through.
            if (tipoDestino == typeof(DateTime))
                return Convert.ToDateTime(valor, System.Globalization.CultureInfo.InvariantCulture);
            // bool and object targets keep non-JSON values exactly as received.
            return valor;
        }

        /// <summary>
        /// Untyped counterpart of GalvefenToDtConTipos: every column is object, and each cell goes
        /// through Unwrap.
        /// </summary>
        private static DataTable GalvefenToDt(GalvefenTablaDto t)
        {
            var dt = new DataTable();
            if (t == null) return dt;
            foreach (var col in t.Columnas) dt.Columns.AddDedup(col, typeof(object));
            foreach (var fila in t.Filas)
            {
                // The array has one slot per column; slots past the end of a short row stay null,
                // and Rows.Add gives those cells the column default, DBNull.
                var row = new object[t.Columnas.Count];
                for (int i = 0; i < t.Columnas.Count && i < fila.Count; i++) row[i] = Unwrap(fila[i]);
                dt.Rows.Add(row);
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Produces an object-typed column for every name, in order; used by Top1, Top2,
        /// IniciaCompra and InfoSerie_TipoFacturacion.
        /// </summary>
        private static DataTable TablaToDt(CompraTablaDto t)
        {
            var dt = new DataTable();
            if (t == null) return dt;
            foreach (var col in t.Columnas) dt.Columns.AddDedup(col, typeof(object));
            foreach (var fila in t.Filas)
            {
                // As in GalvefenToDt, values beyond the column count are ignored and missing
                // trailing cells end up DBNull.
                var row = new object[t.Columnas.Count];
                for (int i = 0; i < t.Columnas.Count && i < fila.Count; i++) row[i] = Unwrap(fila[i]);
                dt.Rows.Add(row);
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Works in two passes. All rows are unwrapped into arrays first, because each column's
        /// type depends on the data and the columns must exist before any row is added.
        /// </summary>
        private static DataTable TablaToDtTipado(CompraTablaDto src)
        {
            var dt = new DataTable();
            if (src == null) return dt;
            int ncols = src.Columnas.Count;
            var rows = new List<object[]>();
            foreach (var fila in src.Filas)
            {
                var row = new object[ncols];
                for (int i = 0; i < ncols && i < fila.Count; i++)
                    row[i] = Unwrap(fila[i]);
                rows.Add(row);
            }
            for (int i = 0; i < ncols; i++)
            {
                bool foundNonNull = false;
                bool isString = false;
                foreach (var row in rows)
                {
                    // Unwrap turns JSON null into DBNull, which is not null here, so only slots
                    // past the end of a short row count as empty. A column whose first row holds
                    // JSON null is therefore typed object, while a first row that is missing the
                    // cell lets a later string make it string.
                    if (row[i] != null)
                    {
                        foundNonNull = true;
                        isString = row[i] is string;
                        break;
                    }
                }
                // There are only two outcomes: string when the first non-null cell is a string or
                // the column has no non-null cell, otherwise object. Numbers, booleans and ISO
                // date strings, which Unwrap has turned into DateTime, all lead to object.
                Type colType = (isString || !foundNonNull) ? typeof(string) : typeof(object);
                dt.Columns.AddDedup(src.Columnas[i], colType);
            }
            foreach (var row in rows)
            {
                var dr = dt.NewRow();
                for (int i = 0; i < ncols; i++)
                    dr[i] = row[i] ?? DBNull.Value;
                dt.Rows.Add(dr);
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Same two-pass string-or-object typing as TablaToDtTipado, applied to a GalvefenTablaDto.
        /// </summary>
        private static DataTable GalvefenToDtTipado(GalvefenTablaDto src)
        {
            var dt = new DataTable();
            if (src == null) return dt;
            int ncols = src.Columnas.Count;
            var rows = new List<object[]>();
            foreach (var fila in src.Filas)
            {
                var row = new object[ncols];
                for (int i = 0; i < ncols && i < fila.Count; i++)
                    row[i] = Unwrap(fila[i]);
                rows.Add(row);
            }
            // The column type is decided from the first non-null cell only; later cells of other
            // types are not checked.
            for (int i = 0; i < ncols; i++)
            {
                bool foundNonNull = false;
                bool isString = false;
                foreach (var row in rows)
                {
                    if (row[i] != null)
                    {
                        foundNonNull = true;
                        isString = row[i] is string;
                        break;
                    }
                }
                Type colType = (isString || !foundNonNull) ? typeof(string) : typeof(object);
                dt.Columns.AddDedup(src.Columnas[i], colType);
            }
            foreach (var row in rows)
            {
                var dr = dt.NewRow();
                for (int i = 0; i < ncols; i++)
                    dr[i] = row[i] ?? DBNull.Value;
                dt.Rows.Add(dr);
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Variante tipada para paginado: mismo patrón que <see cref="TablaToDtTipado"/>
        /// pero sobre <see cref="CompraPaginadoTablaDto"/>.
        /// </summary>
        private static DataTable PaginadoTablaToDtTipado(CompraPaginadoTablaDto src)
        {
            // Same algorithm as TablaToDtTipado, over the paginated result returned by both
            // ObtenerTodosPaginado overloads.
            var dt = new DataTable();
            if (src == null) return dt;
            int ncols = src.Columnas.Count;
            var rows = new List<object[]>();
            foreach (var fila in src.Filas)
            {
                var row = new object[ncols];
                for (int i = 0; i < ncols && i < fila.Count; i++)
                    row[i] = Unwrap(fila[i]);
                rows.Add(row);
            }
            for (int i = 0; i < ncols; i++)
            {
                bool foundNonNull = false;
                bool isString = false;
                foreach (var row in rows)
                {
                    if (row[i] != null)
                    {
                        foundNonNull = true;
                        isString = row[i] is string;
                        break;
                    }
                }
                // As above, string or object only, decided by the first non-null cell of each
                // column.
                Type colType = (isString || !foundNonNull) ? typeof(string) : typeof(object);
                dt.Columns.AddDedup(src.Columnas[i], colType);
            }
            foreach (var row in rows)
            {
                var dr = dt.NewRow();
                for (int i = 0; i < ncols; i++)
                    dr[i] = row[i] ?? DBNull.Value;
                dt.Rows.Add(dr);
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Numbers become long when integral and within Int64 range, otherwise double: 7 gives 7L
        /// and 7.25 gives 7.25d. Strings become DateTime when TryGetDateTime accepts them as ISO
        /// 8601 and otherwise stay text. Objects and arrays come back as raw JSON text; non-JSON
        /// values pass through unchanged.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v == null) return DBNull.Value;
            if (v is System.Text.Json.JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.Null: return DBNull.Value;
                    case System.Text.Json.JsonValueKind.True: return true;
                    case System.Text.Json.JsonValueKind.False: return false;
                    case System.Text.Json.JsonValueKind.Number: return je.TryGetInt64(out var l) ? (object)l : je.GetDouble();
                    // An ISO 8601 string becomes DateTime, while text such as "ABC" stays a
                    // string, so one column can mix both types across rows.
                    case System.Text.Json.JsonValueKind.String: return je.TryGetDateTime(out var dt) ? (object)dt : je.GetString() ?? "";
                    // Besides objects and arrays, this branch also receives Undefined, which is
                    // returned as raw text here.
                    default: return je.GetRawText() ?? "";
                }
            }
            return v;
        }

        /// <summary>
        /// Paginado: recupera una página de compras.
        /// Retorna el total de páginas vía `out`.
        /// </summary>
        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa,
            int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            // strsql and strsql2 are sent as given, apart from null becoming empty; how they are
            // applied is decided by the service. Page number and page size are also passed through
            // unchecked.
            var dto = new CompraPaginadoBusquedaInputDto
            {
                strsql = strsql ?? "",
                strsql2 = strsql2 ?? "",
                codempresa = codempresa,
                paginasolicitada = paginasolicitada,
                registrospagina = registrospagina
            };
            var r = ServiceLocator.Compra.ObtenerTodosPaginadoBusqueda(dto).GetAwaiter().GetResult();
            // With a null reply, totalpaginas is 0 and PaginadoTablaToDtTipado returns a table
            // with no columns.
            totalpaginas = r?.TotalPaginas ?? 0;
            // Typed by the first-non-null scan, unlike ObtenerPaginado, which types columns by
            // name.
            return PaginadoTablaToDtTipado(r);
        }

        /// <summary>
        /// Untyped paging conversion: object columns, with cells converted by PaginadoUnwrap.
        /// </summary>
        private static DataTable PaginadoTablaToDt(CompraPaginadoTablaDto t)
        {
            var dt = new DataTable();
            if (t == null) return dt;
            foreach (var col in t.Columnas) dt.Columns.AddDedup(col, typeof(object));
            foreach (var fila in t.Filas)
            {
                var row = new object[t.Columnas.Count];
                for (int i = 0; i < t.Columnas.Count && i < fila.Count; i++) row[i] = PaginadoUnwrap(fila[i]);
                dt.Rows.Add(row);
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Applies the same rules as Unwrap: long or double for numbers, DateTime or string for
        /// strings, and raw text for objects and arrays.
        /// </summary>
        private static object PaginadoUnwrap(object v)
        {
            if (v == null) return DBNull.Value;
            if (v is System.Text.Json.JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.Null: return DBNull.Value;
                    case System.Text.Json.JsonValueKind.True: return true;
                    case System.Text.Json.JsonValueKind.False: return false;
                    case System.Text.Json.JsonValueKind.Number: return je.TryGetInt64(out var l) ? (object)l : je.GetDouble();
                    case System.Text.Json.JsonValueKind.String: return je.TryGetDateTime(out var dt) ? (object)dt : je.GetString() ?? "";
                    default: return je.GetRawText() ?? "";
                }
            }
            return v;
        }

        /// <summary>
        /// Variante sin filtro de búsqueda: recupera la página solicitada.
        /// </summary>
        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina,
            int inicio, out int totalpaginas)
        {
            // Overload chosen by its all-int parameters; inicio is passed through unchanged, and
            // the reply gets the same null handling and typing as the search overload.
            var r = ServiceLocator.Compra.ObtenerTodosPaginadoInicio(codempresa, paginasolicitada, registrospagina, inicio)
                .GetAwaiter().GetResult();
            totalpaginas = r?.TotalPaginas ?? 0;
            return PaginadoTablaToDtTipado(r);
        }
    }
}
