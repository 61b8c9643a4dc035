/*
 * Keeps one invoice-return record in memory and passes every data operation to
 * ServiceLocator.DevolucionFactura, with an awaitable and a blocking form of each call. Writes
 * send a snapshot of the current properties built by ToDto. Loads copy a returned DTO back through
 * CopyFrom. Tabular results come back as column and row lists, which are turned into a DataTable
 * or DataSet; pages get a second metadata table holding the page count. The constructors and
 * CreateAsync factories load a record by numeric code or by authorization number, and a failed
 * lookup leaves codempresa at 0 so callers can tell that nothing was found.
 */
using Entidades.Contracts.Dtos;
using System;
using System.Data;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// Mutable record plus a set of instance methods. Most methods ignore the properties and take
    /// their keys as arguments; only Agregar and Modificar, in both forms, read the properties,
    /// through ToDto.
    /// </summary>
    public class DevolucionFactura
    {
        // ==================================================================
        // === TODAS las operaciones de BD consumen la API ==================
        // ==================================================================
        public int coddevolucionfactura { get; set; }
        /// <summary>
        /// String properties start as "" in the parameterless constructor, and ToDto and CopyFrom
        /// map null to "", so a loaded or sent record carries no null strings.
        /// </summary>
        public string codcliente { get; set; }
        public string ruccliente { get; set; }
        public string codvendedor { get; set; }
        /// <summary>
        /// fecemis and fecvenc start at the 1901-01-01 placeholder rather than DateTime.MinValue,
        /// and are copied unchanged in both directions.
        /// </summary>
        public DateTime fecemis { get; set; }
        public DateTime fecvenc { get; set; }
        public string factura { get; set; }
        public int condpago { get; set; }
        public string nrocontrol { get; set; }
        public string descripcion { get; set; }
        /// <summary>
        /// The discount, amount and tax fields are doubles here, but the typed grids declare the
        /// matching columns as decimal. The two representations are not interchangeable when
        /// comparing values.
        /// </summary>
        public double porcdescuento { get; set; }
        public double descuento { get; set; }
        public double subtotal { get; set; }
        public double impuesto { get; set; }
        public double otro { get; set; }
        public double total { get; set; }
        public double saldo { get; set; }
        public string impuestostring { get; set; }
        public string ordencompra { get; set; }
        /// <summary>
        /// Besides identifying the company, this property signals a failed load: constructors and
        /// initializers leave it at 0 when the key is invalid or no record comes back.
        /// </summary>
        public int codempresa { get; set; }
        public string status { get; set; }
        public string numeroplanillaexp { get; set; }
        public double exento { get; set; }
        public double tarifaiva { get; set; }
        public double ice { get; set; }
        public double irbp { get; set; }
        public int codnotacredito { get; set; }
        public int codcobro { get; set; }
        public string nroautorizacion { get; set; }
        public string codcorrelativo { get; set; }
        /// <summary>
        /// impuesto5 and tarifaiva5 travel through ToDto and CopyFrom like the other tax fields.
        /// Nothing in this class derives them from each other.
        /// </summary>
        public double impuesto5 { get; set; }
        public double tarifaiva5 { get; set; }
        public string tipo { get; set; }
        // ==================================================================
        // === Llamadas individuales a la API (ASYNC) =======================
        // ==================================================================

        public async Task<int> CantRegAsync(int codempresa)
        {
            // ConfigureAwait(false) lets the continuation run off the caller's synchronization
            // context. This is also why the blocking wrappers can wait on these calls without
            // needing the UI thread.
            return await ServiceLocator.DevolucionFactura.CantReg(codempresa).ConfigureAwait(false);
        }

        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            // The raw column and row lists become a DataTable through TablaToDtTipado, so known
            // columns such as codes, dates and amounts get declared types.
            return TablaToDtTipado(await ServiceLocator.DevolucionFactura.ObtenerTodos(codempresa).ConfigureAwait(false));
        }

        public async Task<DataTable> ObtenerTodosCriterioAsync(string criterio, int codempresa)
        {
            // A null criterio is sent as "", so the service always receives a string.
            return TablaToDtTipado(await ServiceLocator.DevolucionFactura.ObtenerTodosCriterio(criterio ?? "", codempresa).ConfigureAwait(false));
        }

        public async Task<bool> ExisteRegAsync(int coddevolucionfactura, int codempresa)
        {
            // Pure pass-through; the boolean comes from the service unchanged.
            return await ServiceLocator.DevolucionFactura.ExisteReg(coddevolucionfactura, codempresa).ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegSerAsync(string serie, int codempresa)
        {
            // A null serie is sent as "".
            return await ServiceLocator.DevolucionFactura.ExisteRegSer(serie ?? "", codempresa).ConfigureAwait(false);
        }

        public async Task AgregarAsync()
        {
            // Inserts the values held in this instance at the moment of the call; null strings go
            // out as "" because of ToDto.
            await ServiceLocator.DevolucionFactura.Agregar(ToDto()).ConfigureAwait(false);
        }

        public async Task<int> ObtenerNumeroAsync(int codempresa)
        {
            // Returns whatever number the service reports; nothing here reserves or caches it.
            return await ServiceLocator.DevolucionFactura.ObtenerNumero(codempresa).ConfigureAwait(false);
        }

        // ObtenerPosicion recibe parámetros `out` y por eso no tiene equivalente
        // async (out no se puede capturar en un lambda async). Se omite intencionalmente.

        public async Task ModificarAsync()
        {
            // Updates using the current properties, so the instance must hold the key fields
            // (coddevolucionfactura, codempresa) of an existing record.
            await ServiceLocator.DevolucionFactura.Modificar(ToDto()).ConfigureAwait(false);
        }

        public async Task UPTipoAsync(string seguro, int cod, int codempresa)
        {
            // A null seguro is sent as "".
            await ServiceLocator.DevolucionFactura.UPTipo(seguro ?? "", cod, codempresa).ConfigureAwait(false);
        }

        public async Task EliminarAsync(int coddevolucionfactura, int codempresa)
        {
            // Deletes by the explicit keys given, not by this instance's properties.
            await ServiceLocator.DevolucionFactura.Eliminar(coddevolucionfactura, codempresa).ConfigureAwait(false);
        }

        public async Task AnularDevolucionFacturaAsync(int coddevolucionfactura, int codempresa)
        {
            // Like Eliminar, acts only on the arguments, so it works on any instance.
            await ServiceLocator.DevolucionFactura.AnularDevolucionFactura(coddevolucionfactura, codempresa).ConfigureAwait(false);
        }

        public async Task<bool> ExisteFacturaRelacionadoAsync(int codfactura, int codempresa)
        {
            // Pass-through existence check keyed by invoice and company.
            return await ServiceLocator.DevolucionFactura.ExisteFacturaRelacionado(codfactura, codempresa).ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegCobroRelacionadoAsync(int codcobro, int codempresa)
        {
            // Pass-through existence check keyed by collection code and company.
            return await ServiceLocator.DevolucionFactura.ExisteRegCobroRelacionado(codcobro, codempresa).ConfigureAwait(false);
        }

        public async Task<double> PendienteDevolverFacturaAsync(int renglonorigen, int nroorigen, int codempresa)
        {
            // Returns the service's double unchanged; no rounding is applied on this side.
            return await ServiceLocator.DevolucionFactura.PendienteDevolverFactura(renglonorigen, nroorigen, codempresa).ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegNotaCreditoRelacionadaAsync(int codnotacredito, int codempresa)
        {
            // Pass-through check keyed by credit-note code and company.
            return await ServiceLocator.DevolucionFactura.ExisteRegNotaCreditoRelacionada(codnotacredito, codempresa).ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegDevolucionFacturaRelacionadaAsync(int codfactura, int codempresa)
        {
            // Boolean form of the related-return check.
            return await ServiceLocator.DevolucionFactura.ExisteRegDevolucionFacturaRelacionada(codfactura, codempresa).ConfigureAwait(false);
        }

        public async Task<int> ExisteRegDevolucionFacturaRelacionada_2Async(int codfactura, int codempresa)
        {
            // Integer form of the same check; the meaning of the number is defined by the service.
            return await ServiceLocator.DevolucionFactura.ExisteRegDevolucionFacturaRelacionada_2(codfactura, codempresa).ConfigureAwait(false);
        }

        public async Task ActualizarArqueoAsync(int codarqueo, int coddevolucion, int codempresa)
        {
            // Links the given arqueo code to the given return code; returns nothing.
            await ServiceLocator.DevolucionFactura.ActualizarArqueo(codarqueo, coddevolucion, codempresa).ConfigureAwait(false);
        }

        public async Task ActualizarCobroAsync(int codcobro, int coddevolucion, int codempresa)
        {
            // Links the given collection code to the given return code; returns nothing.
            await ServiceLocator.DevolucionFactura.ActualizarCobro(codcobro, coddevolucion, codempresa).ConfigureAwait(false);
        }

        public async Task ActualizarOtrosAsync(int codajustepositivo, int codmovimientocaja, int coddevolucion, int codempresa)
        {
            // Sends both auxiliary codes and the return code in one call.
            await ServiceLocator.DevolucionFactura.ActualizarOtros(codajustepositivo, codmovimientocaja, coddevolucion, codempresa).ConfigureAwait(false);
        }

        public async Task<string> ObtenerTipoCajaCorrelativoAsync(string tipodoc, string codcaja, int codempresa)
        {
            // Null tipodoc and codcaja are each sent as "".
            return await ServiceLocator.DevolucionFactura.ObtenerTipoCajaCorrelativo(tipodoc ?? "", codcaja ?? "", codempresa).ConfigureAwait(false);
        }

        public async Task<string> ObtenerultimonumeroAsync(int codempresa)
        {
            // Returns the service's string unchanged, which may differ from the integer given by
            // ObtenerNumeroAsync.
            return await ServiceLocator.DevolucionFactura.Obtenerultimonumero(codempresa).ConfigureAwait(false);
        }

        public async Task ActualizarNCreditoAsync(int coddevolucionfactura, int codempresa, string nroautorizacion, string serie, string docum)
        {
            // Packs the arguments into one input DTO; each null string among nroautorizacion,
            // serie and docum becomes "".
            await ServiceLocator.DevolucionFactura.ActualizarNCredito(new DevolucionFacturaActualizarNCInputDto
            {
                coddevolucionfactura = coddevolucionfactura,
                codempresa = codempresa,
                nroautorizacion = nroautorizacion ?? "",
                serie = serie ?? "",
                docum = docum ?? ""
            }).ConfigureAwait(false);
        }

        public async Task ActualizarStatusSRIAsync(string status, int codnotacredito, int codempresa)
        {
            // A null status is sent as "".
            await ServiceLocator.DevolucionFactura.ActualizarStatusSRI(status ?? "", codnotacredito, codempresa).ConfigureAwait(false);
        }

        public async Task<DataTable> InfoSerie_TipoFacturacionAsync(int coddevolucionfactura, int codempresa)
        {
            // Uses the untyped TablaToDt, so every column is object and cell values come from
            // Unwrap rather than from the typed grid mapping.
            return TablaToDt(await ServiceLocator.DevolucionFactura.InfoSerie_TipoFacturacion(coddevolucionfactura, codempresa).ConfigureAwait(false));
        }

        public async Task<NotaCreditoAtomicaResultDto> CrearNotaCreditoAtomicaAsync(NotaCreditoAtomicaInputDto input)
        {
            // The input is forwarded without a null check or any validation here.
            return await ServiceLocator.DevolucionFactura.CrearNotaCreditoAtomica(input).ConfigureAwait(false);
        }

        public async Task<NotaCreditoAtomicaResultDto> ModificarNotaCreditoAtomicaAsync(NotaCreditoAtomicaInputDto input)
        {
            // Same pass-through as the create call, using the modify endpoint.
            return await ServiceLocator.DevolucionFactura.ModificarNotaCreditoAtomica(input).ConfigureAwait(false);
        }

        public async Task<NotaCreditoCajaEgresoResultDto> CrearEgresoCajaNcAsync(NotaCreditoCajaEgresoInputDto input)
        {
            // Forwards the input and returns the service's result DTO as is.
            return await ServiceLocator.DevolucionFactura.CrearEgresoCajaNc(input).ConfigureAwait(false);
        }

        public async Task<DevolucionCruceAtomicoResultDto> CruzarDevolucionAtomicoAsync(DevolucionCruceAtomicoInputDto input)
        {
            // The service method already carries the Async suffix; the result is returned without
            // inspection.
            return await ServiceLocator.DevolucionFactura.CruzarDevolucionAtomicoAsync(input).ConfigureAwait(false);
        }

        /// <summary>
        /// Fills every string with "" and both dates with the 1901-01-01 placeholder. The loading
        /// constructors chain to it first, so a failed lookup still leaves a usable blank record.
        /// </summary>
        public DevolucionFactura() { codcliente = ""; ruccliente = ""; codvendedor = ""; factura = ""; nrocontrol = ""; descripcion = ""; impuestostring = ""; ordencompra = ""; status = ""; numeroplanillaexp = ""; nroautorizacion = ""; codcorrelativo = ""; tipo = ""; fecemis = new DateTime(1901, 1, 1); fecvenc = new DateTime(1901, 1, 1); }

        /// <summary>
        /// Blocking load by numeric code. Example: new DevolucionFactura(0, 5) returns at once with
        /// no service call, and codempresa stays 0.
        /// </summary>
        public DevolucionFactura(int coddevolucionfactura, int codempresa) : this()
        {
            // Any non-positive key skips the lookup. codempresa is already 0 because the parameter
            // shadows the property and this() never sets it.
            if (coddevolucionfactura <= 0 || codempresa <= 0) return;
            // GetAwaiter().GetResult() blocks the calling thread and rethrows the service's own
            // exception rather than wrapping it in AggregateException.
            var d = ServiceLocator.DevolucionFactura.Top1Ctor(coddevolucionfactura, codempresa).GetAwaiter().GetResult();
            // On success CopyFrom overwrites every property, including codempresa, with the
            // returned values.
            if (d != null) { CopyFrom(d); return; }
            // No record returned: codempresa is set to 0 explicitly as the not-found marker.
            this.codempresa = 0;
        }

        /// <summary>
        /// Async counterpart of the numeric-key constructor, needed because a constructor cannot
        /// await.
        /// </summary>
        public static async Task<DevolucionFactura> CreateAsync(int coddevolucionfactura, int codempresa)
        {
            var instance = new DevolucionFactura();
            // Must finish before the instance is handed out, otherwise callers would see only the
            // blank defaults.
            await instance.InitializeFromApiAsync1(coddevolucionfactura, codempresa).ConfigureAwait(false);
            return instance;
        }

        private async Task InitializeFromApiAsync1(int coddevolucionfactura, int codempresa)
        {
            // Same guard as the blocking constructor: non-positive keys leave the blank record
            // with codempresa 0.
            if (coddevolucionfactura <= 0 || codempresa <= 0) return;
            var d = await ServiceLocator.DevolucionFactura.Top1Ctor(coddevolucionfactura, codempresa).ConfigureAwait(false);
            // Either copies the found record or marks not-found with codempresa 0, matching the
            // blocking path.
            if (d != null) CopyFrom(d); else this.codempresa = 0;
        }

        /// <summary>
        /// Blocking load by authorization number instead of numeric code.
        /// </summary>
        public DevolucionFactura(string nroautorizacion, int codempresa) : this()
        {
            // A null, empty or whitespace-only authorization number skips the lookup entirely.
            if (string.IsNullOrWhiteSpace(nroautorizacion) || codempresa <= 0) return;
            // Blocks on the lookup; a found DTO replaces all properties through CopyFrom.
            var d = ServiceLocator.DevolucionFactura.Top1CtorPorAutorizacion(nroautorizacion ?? "", codempresa).GetAwaiter().GetResult();
            if (d != null) { CopyFrom(d); return; }
            // No match: codempresa 0 signals not-found.
            this.codempresa = 0;
        }

        /// <summary>
        /// Async counterpart of the authorization-number constructor; the two overloads differ only
        /// by the type of the first argument.
        /// </summary>
        public static async Task<DevolucionFactura> CreateAsync(string nroautorizacion, int codempresa)
        {
            var instance = new DevolucionFactura();
            // Awaited before returning so the caller receives a fully loaded or clearly not-found
            // instance.
            await instance.InitializeFromApiAsync2(nroautorizacion, codempresa).ConfigureAwait(false);
            return instance;
        }

        private async Task InitializeFromApiAsync2(string nroautorizacion, int codempresa)
        {
            // Same whitespace and company guards as the blocking version.
            if (string.IsNullOrWhiteSpace(nroautorizacion) || codempresa <= 0) return;
            var d = await ServiceLocator.DevolucionFactura.Top1CtorPorAutorizacion(nroautorizacion ?? "", codempresa).ConfigureAwait(false);
            // Copies the match, or sets codempresa to 0 when the service returns null.
            if (d != null) CopyFrom(d); else this.codempresa = 0;
        }

        /// <summary>
        /// The blocking methods from here on mirror the async ones, with the same null-to-""
        /// handling and table conversion, but wait synchronously on the service task.
        /// </summary>
        public int CantReg(int codempresa) { return ServiceLocator.DevolucionFactura.CantReg(codempresa).GetAwaiter().GetResult(); }
        public DataTable ObtenerTodos(int codempresa) { return TablaToDtTipado(ServiceLocator.DevolucionFactura.ObtenerTodos(codempresa).GetAwaiter().GetResult()); }
        public DataTable ObtenerTodosCriterio(string criterio, int codempresa) { return TablaToDtTipado(ServiceLocator.DevolucionFactura.ObtenerTodosCriterio(criterio ?? "", codempresa).GetAwaiter().GetResult()); }
        /// <summary>
        /// Always sorts by Codigo descending and passes the page number and size as given. Returns
        /// the data table and sets totalpaginas from the metadata table.
        /// </summary>
        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            // Page and size are not checked here; out-of-range values go to the service unchanged.
            var filtro = new FiltroDevolucionFacturaPaginado { Pagina = paginasolicitada, TamanoPagina = registrospagina, OrdenCampo = "Codigo", OrdenDireccion = "DESC" };
            var ds = ObtenerPaginado(filtro, codempresa);
            // Example: if the metadata row holds TotalPaginas 7, totalpaginas becomes 7; a missing
            // metadata table or column gives 0.
            totalpaginas = LeerTotalPaginas(ds);
            // Index 0 is the Devoluciones table, because PaginadoToDs adds it first.
            return ds.Tables[0];
        }
        public DataTable ObtenerTodosPaginadoSucursal(string sucursal, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            // Same as ObtenerTodosPaginado, plus the Sucursal filter; a null sucursal is passed
            // through as is.
            var filtro = new FiltroDevolucionFacturaPaginado { Pagina = paginasolicitada, TamanoPagina = registrospagina, OrdenCampo = "Codigo", OrdenDireccion = "DESC", Sucursal = sucursal };
            var ds = ObtenerPaginado(filtro, codempresa);
            totalpaginas = LeerTotalPaginas(ds);
            return ds.Tables[0];
        }
        /// <summary>
        /// A null filtro is replaced by a default filter before conversion. The result always has
        /// two tables in fixed order, Devoluciones then Metadatos.
        /// </summary>
        public DataSet ObtenerPaginado(FiltroDevolucionFacturaPaginado filtro, int codempresa) { return PaginadoToDs(ServiceLocator.DevolucionFactura.ObtenerPaginado(new DevolucionFacturaPaginadoInputDto { Codempresa = codempresa, Filtro = (filtro ?? new FiltroDevolucionFacturaPaginado()).ToDto() }).GetAwaiter().GetResult()); }
        /// <summary>
        /// Async twin of ObtenerPaginado, with the same null-filter default and two-table result.
        /// </summary>
        public async Task<DataSet> ObtenerPaginadoAsync(FiltroDevolucionFacturaPaginado filtro, int codempresa) { return PaginadoToDs(await ServiceLocator.DevolucionFactura.ObtenerPaginado(new DevolucionFacturaPaginadoInputDto { Codempresa = codempresa, Filtro = (filtro ?? new FiltroDevolucionFacturaPaginado()).ToDto() }).ConfigureAwait(false)); }
        public bool ExisteReg(int coddevolucionfactura, int codempresa) { return ServiceLocator.DevolucionFactura.ExisteReg(coddevolucionfactura, codempresa).GetAwaiter().GetResult(); }
        public bool ExisteRegSer(string serie, int codempresa) { return ServiceLocator.DevolucionFactura.ExisteRegSer(serie ?? "", codempresa).GetAwaiter().GetResult(); }
        public void Agregar() { ServiceLocator.DevolucionFactura.Agregar(ToDto()).GetAwaiter().GetResult(); }
        public int ObtenerNumero(int codempresa) { return ServiceLocator.DevolucionFactura.ObtenerNumero(codempresa).GetAwaiter().GetResult(); }
        public void ObtenerPosicion(int coddevolucionfactura, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            // Blocking call; the service returns the page and row position for the given page
            // size.
            var r = ServiceLocator.DevolucionFactura.ObtenerPosicion(coddevolucionfactura, codempresa, registrospagina).GetAwaiter().GetResult();
            // A null response yields pagina 0 and fila 0 instead of throwing.
            pagina = r?.pagina ?? 0; fila = r?.fila ?? 0;
        }
        /// <summary>
        /// Blocking update from the current properties, like ModificarAsync.
        /// </summary>
        public void Modificar() { ServiceLocator.DevolucionFactura.Modificar(ToDto()).GetAwaiter().GetResult(); }
        public void UPTipo(string seguro, int cod, int codempresa) { ServiceLocator.DevolucionFactura.UPTipo(seguro ?? "", cod, codempresa).GetAwaiter().GetResult(); }
        public void Eliminar(int coddevolucionfactura, int codempresa) { ServiceLocator.DevolucionFactura.Eliminar(coddevolucionfactura, codempresa).GetAwaiter().GetResult(); }
        public void AnularDevolucionFactura(int coddevolucionfactura, int codempresa) { ServiceLocator.DevolucionFactura.AnularDevolucionFactura(coddevolucionfactura, codempresa).GetAwaiter().GetResult(); }
        public bool ExisteFacturaRelacionado(int codfactura, int codempresa) { return ServiceLocator.DevolucionFactura.ExisteFacturaRelacionado(codfactura, codempresa).GetAwaiter().GetResult(); }
        public bool ExisteRegCobroRelacionado(int codcobro, int codempresa) { return ServiceLocator.DevolucionFactura.ExisteRegCobroRelacionado(codcobro, codempresa).GetAwaiter().GetResult(); }
        public double PendienteDevolverFactura(int renglonorigen, int nroorigen, int codempresa) { return ServiceLocator.DevolucionFactura.PendienteDevolverFactura(renglonorigen, nroorigen, codempresa).GetAwaiter().GetResult(); }
        public bool ExisteRegNotaCreditoRelacionada(int codnotacredito, int codempresa) { return ServiceLocator.DevolucionFactura.ExisteRegNotaCreditoRelacionada(codnotacredito, codempresa).GetAwaiter().GetResult(); }
        public bool ExisteRegDevolucionFacturaRelacionada(int codfactura, int codempresa) { return ServiceLocator.DevolucionFactura.ExisteRegDevolucionFacturaRelacionada(codfactura, codempresa).GetAwaiter().GetResult(); }
        public int ExisteRegDevolucionFacturaRelacionada_2(int codfactura, int codempresa) { return ServiceLocator.DevolucionFactura.ExisteRegDevolucionFacturaRelacionada_2(codfactura, codempresa).GetAwaiter().GetResult(); }
        public void ActualizarArqueo(int codarqueo, int coddevolucion, int codempresa) { ServiceLocator.DevolucionFactura.ActualizarArqueo(codarqueo, coddevolucion, codempresa).GetAwaiter().GetResult(); }
        public void ActualizarCobro(int codcobro, int coddevolucion, int codempresa) { ServiceLocator.DevolucionFactura.ActualizarCobro(codcobro, coddevolucion, codempresa).GetAwaiter().GetResult(); }
        public void ActualizarOtros(int codajustepositivo, int codmovimientocaja, int coddevolucion, int codempresa) { ServiceLocator.DevolucionFactura.ActualizarOtros(codajustepositivo, codmovimientocaja, coddevolucion, codempresa).GetAwaiter().GetResult(); }
        public string ObtenerTipoCajaCorrelativo(string tipodoc, string codcaja, int codempresa) { return ServiceLocator.DevolucionFactura.ObtenerTipoCajaCorrelativo(tipodoc ?? "", codcaja ?? "", codempresa).GetAwaiter().GetResult(); }
        public string Obtenerultimonumero(int codempresa) { return ServiceLocator.DevolucionFactura.Obtenerultimonumero(codempresa).GetAwaiter().GetResult(); }
        /// <summary>
        /// Same DTO construction and null-to-"" mapping as ActualizarNCreditoAsync, done inline.
        /// </summary>
        public void ActualizarNCredito(int coddevolucionfactura, int codempresa, string nroautorizacion, string serie, string docum) { ServiceLocator.DevolucionFactura.ActualizarNCredito(new DevolucionFacturaActualizarNCInputDto { coddevolucionfactura = coddevolucionfactura, codempresa = codempresa, nroautorizacion = nroautorizacion ?? "", serie = serie ?? "", docum = docum ?? "" }).GetAwaiter().GetResult(); }
        public void ActualizarStatusSRI(string status, int codnotacredito, int codempresa) { ServiceLocator.DevolucionFactura.ActualizarStatusSRI(status ?? "", codnotacredito, codempresa).GetAwaiter().GetResult(); }
        /// <summary>
        /// Untyped conversion, the same as the async form.
        /// </summary>
        public DataTable InfoSerie_TipoFacturacion(int coddevolucionfactura, int codempresa) { return TablaToDt(ServiceLocator.DevolucionFactura.InfoSerie_TipoFacturacion(coddevolucionfactura, codempresa).GetAwaiter().GetResult()); }
        public NotaCreditoAtomicaResultDto CrearNotaCreditoAtomica(NotaCreditoAtomicaInputDto input) { return ServiceLocator.DevolucionFactura.CrearNotaCreditoAtomica(input).GetAwaiter().GetResult(); }
        public NotaCreditoAtomicaResultDto ModificarNotaCreditoAtomica(NotaCreditoAtomicaInputDto input) { return ServiceLocator.DevolucionFactura.ModificarNotaCreditoAtomica(input).GetAwaiter().GetResult(); }
        public NotaCreditoCajaEgresoResultDto CrearEgresoCajaNc(NotaCreditoCajaEgresoInputDto input) { return ServiceLocator.DevolucionFactura.CrearEgresoCajaNc(input).GetAwaiter().GetResult(); }
        /// <summary>
        /// Blocks on the service method that carries the Async suffix.
        /// </summary>
        public DevolucionCruceAtomicoResultDto CruzarDevolucionAtomico(DevolucionCruceAtomicoInputDto input) { return ServiceLocator.DevolucionFactura.CruzarDevolucionAtomicoAsync(input).GetAwaiter().GetResult(); }

        /// <summary>
        /// Builds the outgoing DTO from every property; strings go through ?? "" and numbers and
        /// dates are copied unchanged.
        /// </summary>
        private DevolucionFacturaDto ToDto() { return new DevolucionFacturaDto { coddevolucionfactura = coddevolucionfactura, codcliente = codcliente ?? "", ruccliente = ruccliente ?? "", codvendedor = codvendedor ?? "", fecemis = fecemis, fecvenc = fecvenc, factura = factura ?? "", condpago = condpago, nrocontrol = nrocontrol ?? "", descripcion = descripcion ?? "", porcdescuento = porcdescuento, descuento = descuento, subtotal = subtotal, impuesto = impuesto, otro = otro, total = total, saldo = saldo, impuestostring = impuestostring ?? "", ordencompra = ordencompra ?? "", codempresa = codempresa, status = status ?? "", exento = exento, tarifaiva = tarifaiva, numeroplanillaexp = numeroplanillaexp ?? "", codnotacredito = codnotacredito, codcobro = codcobro, nroautorizacion = nroautorizacion ?? "", codcorrelativo = codcorrelativo ?? "", impuesto5 = impuesto5, tarifaiva5 = tarifaiva5, tipo = tipo ?? "", ice = ice, irbp = irbp }; }
        /// <summary>
        /// Overwrites every property from the DTO, including the key fields and codempresa, so a
        /// loaded record replaces any earlier values completely. Null strings become "".
        /// </summary>
        private void CopyFrom(DevolucionFacturaDto d) { coddevolucionfactura = d.coddevolucionfactura; codcliente = d.codcliente ?? ""; ruccliente = d.ruccliente ?? ""; codvendedor = d.codvendedor ?? ""; fecemis = d.fecemis; fecvenc = d.fecvenc; factura = d.factura ?? ""; condpago = d.condpago; nrocontrol = d.nrocontrol ?? ""; descripcion = d.descripcion ?? ""; porcdescuento = d.porcdescuento; descuento = d.descuento; subtotal = d.subtotal; impuesto = d.impuesto; otro = d.otro; total = d.total; saldo = d.saldo; impuestostring = d.impuestostring ?? ""; ordencompra = d.ordencompra ?? ""; codempresa = d.codempresa; status = d.status ?? ""; numeroplanillaexp = d.numeroplanillaexp ?? ""; codnotacredito = d.codnotacredito; codcobro = d.codcobro; nroautorizacion = d.nroautorizacion ?? ""; tipo = d.tipo ?? ""; tarifaiva5 = d.tarifaiva5; impuesto5 = d.impuesto5; exento = d.exento; tarifaiva = d.tarifaiva; ice = d.ice; irbp = d.irbp; codcorrelativo = d.codcorrelativo ?? ""; }

        /// <summary>
        /// Untyped conversion: each column is declared as object and each cell passes through
        /// Unwrap.
        /// </summary>
        private static DataTable TablaToDt(DevolucionFacturaTablaDto t)
        {
            var d = new DataTable();
            // A null DTO gives an empty table with no columns rather than null, so callers can
            // still read Rows.Count.
            if (t == null) return d;
            // Columns are added through the AddDedup extension in the order the service lists
            // them.
            foreach (var c in t.Columnas) d.Columns.AddDedup(c, typeof(object));
            foreach (var fila in t.Filas)
            {
                // Each row array is sized to the column count. Example: three columns and a row
                // with two cells leave the third slot null; a row with four cells has its fourth
                // cell ignored.
                var valores = new object[t.Columnas.Count];
                for (int i = 0; i < t.Columnas.Count && i < fila.Count; i++) valores[i] = Unwrap(fila[i]);
                d.Rows.Add(valores);
            }
            // AcceptChanges marks all rows Unchanged, so the table starts with no pending edits.
            d.AcceptChanges();
            return d;
        }

        // Variante con tipos de columna para las consultas tabulares de este módulo.
        private static DataTable TablaToDtTipado(DevolucionFacturaTablaDto src)
        {
            // With src null, both lists are passed as null. Column types come from
            // TipoColumnaNotaCreditoGrid, and no table name is given.
            return TypedTableMaterializer.Build(
                src?.Columnas, src?.Filas, TipoColumnaNotaCreditoGrid, null);
        }

        private static DataSet PaginadoToDs(DevolucionFacturaPaginadoResultDto result)
        {
            var ds = new DataSet();
            // The data table is named Devoluciones and always added first, so it sits at index 0.
            ds.Tables.Add(TypedTableMaterializer.Build(
                result?.Devoluciones?.Columnas, result?.Devoluciones?.Filas, TipoColumnaNotaCreditoGrid, "Devoluciones"));
            // The metadata table uses the materializer's pagination type map and sits at index 1,
            // where LeerTotalPaginas looks for it.
            ds.Tables.Add(TypedTableMaterializer.Build(
                result?.Metadatos?.Columnas, result?.Metadatos?.Filas, TypedTableMaterializer.PaginationMetadataType, "Metadatos"));
            return ds;
        }

        private static int LeerTotalPaginas(DataSet ds)
        {
            // Returns 0 when the DataSet is null, has fewer than two tables, has an empty metadata
            // table, or lacks a TotalPaginas column.
            if (ds == null || ds.Tables.Count < 2 || ds.Tables[1].Rows.Count == 0 || !ds.Tables[1].Columns.Contains("TotalPaginas")) return 0;
            // Reads only the first metadata row; Convert.ToInt32 accepts numeric or numeric-string
            // cells, so a long 7 becomes 7.
            return Convert.ToInt32(ds.Tables[1].Rows[0]["TotalPaginas"]);
        }

        private static Type TipoColumnaNotaCreditoGrid(string nombre)
        {
            // Column names are normalized first, then matched against these upper-case labels.
            // Both the accented and unaccented spellings of the cash-refund column are listed.
            switch (TypedTableMaterializer.Normalize(nombre))
            {
                case "CODIGO":
                case "CODDEVOLUCIONFACTURA":
                    // Code columns are typed as int.
                    return typeof(int);
                case "FECHA":
                case "FECEMIS":
                    // Date columns are typed as DateTime.
                    return typeof(DateTime);
                case "TOTAL":
                case "SALDO":
                case "SUBTOTAL":
                case "IMPUESTO":
                case "DEVOLUCION DE EFECTIVO":
                case "DEVOLUCIÓN DE EFECTIVO":
                case "DESCUENTO":
                case "OTRO":
                    // Money columns are typed as decimal, not double like the matching properties.
                    return typeof(decimal);
                default:
                    // Any unlisted column returns null, leaving its type to
                    // TypedTableMaterializer.Build.
                    return null;
            }
        }

        private static object Unwrap(object v)
        {
            // A null cell becomes DBNull.Value so the DataTable treats it as a database null.
            if (v == null) return DBNull.Value;
            // Only JsonElement values are converted; anything else is returned unchanged.
            if (v is JsonElement je)
                switch (je.ValueKind)
                {
                    case JsonValueKind.Null: return DBNull.Value;
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    // Integers that fit in Int64 become long, others become double. Example: 12
                    // gives 12L, and 12.5 gives 12.5 as a double.
                    case JsonValueKind.Number: return je.TryGetInt64(out long l) ? (object)l : (object)je.GetDouble();
                    // Strings that parse as a date become DateTime, so an ISO-style date string
                    // arrives typed; other strings stay text.
                    case JsonValueKind.String: return je.TryGetDateTime(out DateTime dt) ? (object)dt : (object)(je.GetString() ?? "");
                    // Arrays and objects are kept as their raw JSON text.
                    default: return je.GetRawText() ?? "";
                }
            return v;
        }
    }
}
