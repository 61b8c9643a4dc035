/*
 * Holds one import purchase record on the client: its header amounts, dates, currency, freight and
 * insurance, plus a block of Galvefen-suffixed fields. The record is loaded, saved and queried
 * through ServiceLocator.CompraImp. The object's properties are the shared state. The blocking
 * constructor or CreateAsync fills them from CargarPorPK, callers edit them, and Agregar/Modificar
 * (or their async forms) send a snapshot built by ToGuardarDto, so the properties must be set
 * before saving. List and paged results come back as DTOs and are turned into DataTable objects by
 * private helpers, with JSON values unwrapped into plain CLR values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class CompraImp
    {
        #region Propiedades 

        /// <summary>
        /// Record key together with codempresa; CargarPorPK, ExisteReg, Eliminar and AnularCompra
        /// all take this same pair.
        /// </summary>
        public int codcompra { get; set; }
        public string codproveedor { get; set; } = "";
        /// <summary>
        /// No initializer, so a parameterless instance keeps DateTime.MinValue here until it is
        /// assigned or loaded; only the not-found branches set 01/01/1901.
        /// </summary>
        public DateTime fecemis { get; set; }
        public DateTime fecvenc { get; set; }
        public int condpago { get; set; }
        public string nrocontrol { get; set; } = "";
        public string descripcion { get; set; } = "";
        public double porcdescuento { get; set; }
        public double descuento { get; set; }
        public double subtotal { get; set; }
        public double impuesto { get; set; }
        public double otro { get; set; }
        public double total { get; set; }
        public double saldo { get; set; }
        public string impuestostring { get; set; } = "";
        public string nrodoc { get; set; } = "";
        public int codempresa { get; set; }
        public string status { get; set; } = "";
        public double exento { get; set; }
        public string numeroplanillaimp { get; set; } = "";
        public string codmoneda { get; set; } = "";
        public double tasadecambio { get; set; }
        public double flete { get; set; }
        public double seguro { get; set; }
        public double baseNoGraIva { get; set; }
        public double baseImponible { get; set; }
        public double baseImpGrav { get; set; }
        public double baseImpExe { get; set; }
        public double montoIce { get; set; }
        public string codSustentoGalvefen { get; set; } = "";
        /// <summary>
        /// The Galvefen string properties start with fixed code defaults, and the loaders and
        /// ToGuardarDto fall back to these same values when a string is null. Any default changed
        /// here must also be changed in the constructor, InitializeFromApiAsync1 and ToGuardarDto.
        /// </summary>
        public string tipoComprobanteGalvefen { get; set; } = "15";
        /// <summary>
        /// Day and month are both 01, so the string gives January 1, 1901 whether the current
        /// culture reads it as day/month or month/day.
        /// </summary>
        public DateTime fechaRegistroGalvefen { get; set; } = Convert.ToDateTime("01/01/1901");
        public string tpIdProvGalvefen { get; set; } = "03";
        public string tipoProvGalvefen { get; set; } = "01";
        public string parteRelGalvefen { get; set; } = "NO";
        public string establecimientoGalvefen { get; set; } = "000";
        public string puntoEmisionGalvefen { get; set; } = "000";
        public string secuencialGalvefen { get; set; } = "";
        public string autorizacionGalvefen { get; set; } = "000";
        public string formaPagoGalvefen { get; set; } = "20";
        public string pagoLocExtGalvefen { get; set; } = "02";
        public string paisEfecPagoGalvefen { get; set; } = "";
        public string aplicConvDobTribGalvefen { get; set; } = "NA";
        public string pagExtSujRetNorLegGalvefen { get; set; } = "NA";
        public string pagoRegFisGalvefen { get; set; } = "NA";
        public bool incluirGalvefen { get; set; }
        public bool galvefenCalculoManual { get; set; }
        public string galvefenObservacion { get; set; } = "";
        #endregion


        #region Constructor
        

        /// <summary>
        /// Creates an empty record with the property initializers only. Set the fields before
        /// Agregar, or use CreateAsync to load an existing record.
        /// </summary>
        public CompraImp()
        {
        }

        /// <summary>
        /// Loads the record by key, blocking the calling thread until CargarPorPK completes. Async
        /// code should use CreateAsync, which runs the same mapping without blocking.
        /// </summary>
        public CompraImp(int codcompra, int codempresa)
        {
            var dr = ServiceLocator.CompraImp.CargarPorPK(codcompra, codempresa).GetAwaiter().GetResult();
            // A null result means no record matched the key. The else branch then leaves the
            // instance as an empty record rather than throwing.
            if (dr != null)
            {
                this.codcompra = dr.codcompra;
                this.exento = dr.exento;
                this.codproveedor = dr.codproveedor ?? "";
                this.fecemis = dr.fecemis;
                this.fecvenc = dr.fecvenc;
                this.condpago = dr.condpago;
                this.nrocontrol = dr.nrocontrol ?? "";
                this.descripcion = dr.descripcion ?? "";
                this.porcdescuento = dr.porcdescuento;
                this.descuento = dr.descuento;
                this.subtotal = dr.subtotal;
                this.impuesto = dr.impuesto;
                this.otro = dr.otro;
                this.total = dr.total;
                this.saldo = dr.saldo;
                this.impuestostring = dr.impuestostring ?? "";
                this.nrodoc = dr.nrodoc ?? "";
                this.codempresa = dr.codempresa;
                // Status and currency code are trimmed, so padded values from storage such as "A
                // " compare as "A".
                this.status = (dr.status ?? "").Trim();
                this.numeroplanillaimp = dr.numeroplanillaimp ?? "";
                this.codmoneda = (dr.codmoneda ?? "").Trim();
                this.tasadecambio = dr.tasadecambio;
                this.flete = dr.flete;
                this.seguro = dr.seguro;
                this.baseNoGraIva = dr.baseNoGraIva;
                this.baseImponible = dr.baseImponible;
                this.baseImpGrav = dr.baseImpGrav;
                this.baseImpExe = dr.baseImpExe;
                this.montoIce = dr.montoIce;
                this.codSustentoGalvefen = dr.codSustentoGalvefen ?? "";
                this.tipoComprobanteGalvefen = dr.tipoComprobanteGalvefen ?? "15";
                // Years up to 1901 collapse to the sentinel date. DateTime.MinValue (year 1)
                // becomes 01/01/1901, and a stored 1901-06-15 also becomes 01/01/1901.
                this.fechaRegistroGalvefen = dr.fechaRegistroGalvefen.Year <= 1901 ? Convert.ToDateTime("01/01/1901") : dr.fechaRegistroGalvefen;
                this.tpIdProvGalvefen = dr.tpIdProvGalvefen ?? "03";
                this.tipoProvGalvefen = dr.tipoProvGalvefen ?? "01";
                this.parteRelGalvefen = dr.parteRelGalvefen ?? "NO";
                this.establecimientoGalvefen = dr.establecimientoGalvefen ?? "000";
                this.puntoEmisionGalvefen = dr.puntoEmisionGalvefen ?? "000";
                this.secuencialGalvefen = dr.secuencialGalvefen ?? "";
                this.autorizacionGalvefen = dr.autorizacionGalvefen ?? "000";
                this.formaPagoGalvefen = dr.formaPagoGalvefen ?? "20";
                this.pagoLocExtGalvefen = dr.pagoLocExtGalvefen ?? "02";
                this.paisEfecPagoGalvefen = dr.paisEfecPagoGalvefen ?? "";
                this.aplicConvDobTribGalvefen = dr.aplicConvDobTribGalvefen ?? "NA";
                this.pagExtSujRetNorLegGalvefen = dr.pagExtSujRetNorLegGalvefen ?? "NA";
                this.pagoRegFisGalvefen = dr.pagoRegFisGalvefen ?? "NA";
                this.incluirGalvefen = dr.incluirGalvefen;
                this.galvefenCalculoManual = dr.galvefenCalculoManual;
                this.galvefenObservacion = dr.galvefenObservacion ?? "";
            }
            else
            {
                // Only the core header fields are reset here. exento, the base* amounts, montoIce
                // and every Galvefen field keep their initializer values, which on a new instance
                // are 0, false or the defaults above.
                this.codcompra = 0;
                this.codproveedor = "";
                // Both dates get the 1901 sentinel instead of DateTime.MinValue, the same value
                // used for fechaRegistroGalvefen.
                this.fecemis = Convert.ToDateTime("01/01/1901");
                this.fecvenc = Convert.ToDateTime("01/01/1901");
                this.condpago = 0;
                this.nrocontrol = "";
                this.descripcion = "";
                this.porcdescuento = 0;
                this.descuento = 0;
                this.subtotal = 0;
                this.impuesto = 0;
                this.otro = 0;
                this.total = 0;
                this.saldo = 0;
                this.impuestostring = "";
                this.nrodoc = "";
                this.codempresa = 0;
                this.status = "";
                this.numeroplanillaimp = "";
                this.tasadecambio = 0;
                this.codmoneda = "";
                this.flete = 0;
                this.seguro = 0;
            }
        }

        #endregion

        #region Funciones

        /// <summary>
        /// Returns a two-column table (Importacion, Invoice) for the given company, supplier and
        /// dui. The table is empty when the service returns null.
        /// </summary>
        public DataTable CboImportaciones(int codempresa, string codproveedor, string dui)
        {
            var lista = ServiceLocator.CompraImp.CboImportaciones(codempresa, codproveedor, dui).GetAwaiter().GetResult();
            return CboToDt(lista);
        }

        /// <summary>
        /// When the service returns null, totalpaginas is 0 and the table is empty, so callers get
        /// a consistent "no data" result instead of an exception.
        /// </summary>
        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            var r = ServiceLocator.CompraImp.ObtenerTodosPaginado(codempresa, paginasolicitada, registrospagina).GetAwaiter().GetResult();
            totalpaginas = r?.TotalPaginas ?? 0;
            return TablaToDt(r?.Tabla);
        }

        /// <summary>
        /// Passes the caller's two SQL fragments to the generic paged search with the fixed
        /// "compra-imp" name and the column names "codcompra" and "fecemis". Unlike the other
        /// overload, it does not go through ServiceLocator.
        /// </summary>
        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            return new BusquedaSeguraApiClient(null).ObtenerPaginadaLegacy("compra-imp", strsql, strsql2, "codcompra", "fecemis", codempresa, paginasolicitada, registrospagina, out totalpaginas);
        }

        public bool ExisteReg(int codcompra, int codempresa)
        {
            return ServiceLocator.CompraImp.ExisteReg(codcompra, codempresa).GetAwaiter().GetResult();
        }

        public int ObtenerNumerodeDUI(string dui, int codempresa)
        {
            return ServiceLocator.CompraImp.ObtenerNumerodeDUI(dui, codempresa).GetAwaiter().GetResult();
        }

        public int ObtenerNumero(int codempresa)
        {
            return ServiceLocator.CompraImp.ObtenerNumero(codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Finds where a record falls when paging by registrospagina rows. If the service returns
        /// null, both pagina and fila come back as 0.
        /// </summary>
        public void ObtenerPosicion(int codcompra, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            var r = ServiceLocator.CompraImp.ObtenerPosicion(codcompra, codempresa, registrospagina).GetAwaiter().GetResult();
            pagina = r?.Pagina ?? 0;
            fila = r?.Fila ?? 0;
        }

        /// <summary>
        /// Inserts the current property values. ToGuardarDto takes a fresh snapshot, so assignments
        /// made after this call are not sent.
        /// </summary>
        public void Agregar()
        {
            ServiceLocator.CompraImp.Agregar(ToGuardarDto()).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Sends the same full snapshot as Agregar. Every field, loaded or defaulted, is written,
        /// not only the ones that were edited.
        /// </summary>
        public void Modificar()
        {
            ServiceLocator.CompraImp.Modificar(ToGuardarDto()).GetAwaiter().GetResult();
        }

        public void Eliminar(int codcompra, int codempresa)
        {
            ServiceLocator.CompraImp.Eliminar(codcompra, codempresa).GetAwaiter().GetResult();
        }

        public void AnularCompra(int codcompra, int codempresa)
        {
            ServiceLocator.CompraImp.AnularCompra(codcompra, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The codHojadeProduccion argument is sent in the DTO's codcompra slot. A null codalmacen
        /// is sent as an empty string, and factor is passed unchanged.
        /// </summary>
        public void CrearAjustePorImportaion(int codHojadeProduccion, int codempresa, string codalmacen, double factor)
        {
            ServiceLocator.CompraImp.CrearAjustePorImportaion(new Contracts.Dtos.CompraImpAjusteInputDto
            {
                codcompra = codHojadeProduccion, codempresa = codempresa, codalmacen = codalmacen ?? "", factor = factor
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Same as CrearAjustePorImportaion but also sends the DUI, with a null DUI replaced by an
        /// empty string.
        /// </summary>
        public void CrearAjustePorImportaionDUI(int codHojadeProduccion, string DUI, int codempresa, string codalmacen, double factor)
        {
            ServiceLocator.CompraImp.CrearAjustePorImportaionDUI(new Contracts.Dtos.CompraImpAjusteDuiInputDto
            {
                codcompra = codHojadeProduccion, dui = DUI ?? "", codempresa = codempresa, codalmacen = codalmacen ?? "", factor = factor
            }).GetAwaiter().GetResult();
        }

        /// <summary>Modo async.</summary>
        public async Task<DataTable> CboImportacionesAsync(int codempresa, string codproveedor, string dui)
        {
            // ConfigureAwait(false) lets the DataTable be built without resuming on the caller's
            // context. Callers bound to a UI thread must marshal the result back themselves.
            var lista = await ServiceLocator.CompraImp.CboImportaciones(codempresa, codproveedor, dui).ConfigureAwait(false);
            return CboToDt(lista);
        }

        /// <summary>Modo async.</summary>
        public async Task<bool> ExisteRegAsync(int codcompra, int codempresa)
        {
            return await ServiceLocator.CompraImp.ExisteReg(codcompra, codempresa).ConfigureAwait(false);
        }

        /// <summary>Modo async.</summary>
        public async Task<int> ObtenerNumerodeDUIAsync(string dui, int codempresa)
        {
            return await ServiceLocator.CompraImp.ObtenerNumerodeDUI(dui, codempresa).ConfigureAwait(false);
        }

        /// <summary>Modo async.</summary>
        public async Task<int> ObtenerNumeroAsync(int codempresa)
        {
            return await ServiceLocator.CompraImp.ObtenerNumero(codempresa).ConfigureAwait(false);
        }

        /// <summary>Modo async.</summary>
        public async Task AgregarAsync()
        {
            // Like Agregar, the DTO is built when this is called, so later property edits are not
            // included in the awaited save.
            await ServiceLocator.CompraImp.Agregar(ToGuardarDto()).ConfigureAwait(false);
        }

        /// <summary>Modo async.</summary>
        public async Task ModificarAsync()
        {
            await ServiceLocator.CompraImp.Modificar(ToGuardarDto()).ConfigureAwait(false);
        }

        /// <summary>Modo async.</summary>
        public async Task EliminarAsync(int codcompra, int codempresa)
        {
            await ServiceLocator.CompraImp.Eliminar(codcompra, codempresa).ConfigureAwait(false);
        }

        /// <summary>Modo async.</summary>
        public async Task AnularCompraAsync(int codcompra, int codempresa)
        {
            await ServiceLocator.CompraImp.AnularCompra(codcompra, codempresa).ConfigureAwait(false);
        }

        /// <summary>Modo async.</summary>
        public async Task CrearAjustePorImportaionAsync(int codHojadeProduccion, int codempresa, string codalmacen, double factor)
        {
            // Mirrors the blocking version: the codHojadeProduccion argument goes into codcompra
            // and a null codalmacen becomes an empty string.
            await ServiceLocator.CompraImp.CrearAjustePorImportaion(new Contracts.Dtos.CompraImpAjusteInputDto
            {
                codcompra = codHojadeProduccion, codempresa = codempresa, codalmacen = codalmacen ?? "", factor = factor
            }).ConfigureAwait(false);
        }

        /// <summary>Modo async.</summary>
        public async Task CrearAjustePorImportaionDUIAsync(int codHojadeProduccion, string DUI, int codempresa, string codalmacen, double factor)
        {
            await ServiceLocator.CompraImp.CrearAjustePorImportaionDUI(new Contracts.Dtos.CompraImpAjusteDuiInputDto
            {
                codcompra = codHojadeProduccion, dui = DUI ?? "", codempresa = codempresa, codalmacen = codalmacen ?? "", factor = factor
            }).ConfigureAwait(false);
        }


        /// <summary>
        /// Applies the same field mapping as the loading constructor, with the same null fallbacks
        /// and the same 1901 date rule, but awaits the load. Keep both copies in step when a field
        /// is added. CreateAsync is its only caller in this class.
        /// </summary>
        private async Task InitializeFromApiAsync1(int codcompra, int codempresa)
        {
            // A null result again means not found, and leads to the reset branch below.
            var dr = await ServiceLocator.CompraImp.CargarPorPK(codcompra, codempresa).ConfigureAwait(false);
            if (dr != null)
            {
                this.codcompra = dr.codcompra;
                this.exento = dr.exento;
                this.codproveedor = dr.codproveedor ?? "";
                this.fecemis = dr.fecemis;
                this.fecvenc = dr.fecvenc;
                this.condpago = dr.condpago;
                this.nrocontrol = dr.nrocontrol ?? "";
                this.descripcion = dr.descripcion ?? "";
                this.porcdescuento = dr.porcdescuento;
                this.descuento = dr.descuento;
                this.subtotal = dr.subtotal;
                this.impuesto = dr.impuesto;
                this.otro = dr.otro;
                this.total = dr.total;
                this.saldo = dr.saldo;
                this.impuestostring = dr.impuestostring ?? "";
                this.nrodoc = dr.nrodoc ?? "";
                this.codempresa = dr.codempresa;
                this.status = (dr.status ?? "").Trim();
                this.numeroplanillaimp = dr.numeroplanillaimp ?? "";
                this.codmoneda = (dr.codmoneda ?? "").Trim();
                this.tasadecambio = dr.tasadecambio;
                this.flete = dr.flete;
                this.seguro = dr.seguro;
                this.baseNoGraIva = dr.baseNoGraIva;
                this.baseImponible = dr.baseImponible;
                this.baseImpGrav = dr.baseImpGrav;
                this.baseImpExe = dr.baseImpExe;
                this.montoIce = dr.montoIce;
                this.codSustentoGalvefen = dr.codSustentoGalvefen ?? "";
                this.tipoComprobanteGalvefen = dr.tipoComprobanteGalvefen ?? "15";
                // Same rule as the constructor: a stored year of 1901 or earlier is replaced by
                // 01/01/1901.
                this.fechaRegistroGalvefen = dr.fechaRegistroGalvefen.Year <= 1901 ? Convert.ToDateTime("01/01/1901") : dr.fechaRegistroGalvefen;
                this.tpIdProvGalvefen = dr.tpIdProvGalvefen ?? "03";
                this.tipoProvGalvefen = dr.tipoProvGalvefen ?? "01";
                this.parteRelGalvefen = dr.parteRelGalvefen ?? "NO";
                this.establecimientoGalvefen = dr.establecimientoGalvefen ?? "000";
                this.puntoEmisionGalvefen = dr.puntoEmisionGalvefen ?? "000";
                this.secuencialGalvefen = dr.secuencialGalvefen ?? "";
                this.autorizacionGalvefen = dr.autorizacionGalvefen ?? "000";
                this.formaPagoGalvefen = dr.formaPagoGalvefen ?? "20";
                this.pagoLocExtGalvefen = dr.pagoLocExtGalvefen ?? "02";
                this.paisEfecPagoGalvefen = dr.paisEfecPagoGalvefen ?? "";
                this.aplicConvDobTribGalvefen = dr.aplicConvDobTribGalvefen ?? "NA";
                this.pagExtSujRetNorLegGalvefen = dr.pagExtSujRetNorLegGalvefen ?? "NA";
                this.pagoRegFisGalvefen = dr.pagoRegFisGalvefen ?? "NA";
                this.incluirGalvefen = dr.incluirGalvefen;
                this.galvefenCalculoManual = dr.galvefenCalculoManual;
                this.galvefenObservacion = dr.galvefenObservacion ?? "";
            }
            else
            {
                // As in the constructor, this resets only part of the fields. Because the instance
                // comes fresh from CreateAsync, the rest still hold their initializer values.
                this.codcompra = 0;
                this.codproveedor = "";
                this.fecemis = Convert.ToDateTime("01/01/1901");
                this.fecvenc = Convert.ToDateTime("01/01/1901");
                this.condpago = 0;
                this.nrocontrol = "";
                this.descripcion = "";
                this.porcdescuento = 0;
                this.descuento = 0;
                this.subtotal = 0;
                this.impuesto = 0;
                this.otro = 0;
                this.total = 0;
                this.saldo = 0;
                this.impuestostring = "";
                this.nrodoc = "";
                this.codempresa = 0;
                this.status = "";
                this.numeroplanillaimp = "";
                this.tasadecambio = 0;
                this.codmoneda = "";
                this.flete = 0;
                this.seguro = 0;
            }
        }


        /// <summary>
        /// Constructors cannot await, so this builds an empty instance and then fills it
        /// asynchronously. The returned object is in the same state the blocking constructor would
        /// produce for the same key, including the not-found case.
        /// </summary>
        public static async System.Threading.Tasks.Task<CompraImp> CreateAsync(int codcompra, int codempresa)
        {
            var instance = new CompraImp();
            await instance.InitializeFromApiAsync1(codcompra, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Copies every property into the save DTO. Any string that callers set to null is replaced
        /// with its initializer default, for example tpIdProvGalvefen null is sent as "03".
        /// fechaRegistroGalvefen and the numeric fields are passed unchanged.
        /// </summary>
        private Contracts.Dtos.CompraImpGuardarInputDto ToGuardarDto() => new Contracts.Dtos.CompraImpGuardarInputDto
        {
            codcompra = this.codcompra, codproveedor = this.codproveedor ?? "", fecemis = this.fecemis,
            fecvenc = this.fecvenc, condpago = this.condpago, nrocontrol = this.nrocontrol ?? "", descripcion = this.descripcion ?? "",
            porcdescuento = this.porcdescuento, descuento = this.descuento, subtotal = this.subtotal, impuesto = this.impuesto,
            otro = this.otro, total = this.total, saldo = this.saldo, impuestostring = this.impuestostring ?? "",
            codempresa = this.codempresa, nrodoc = this.nrodoc ?? "", status = this.status ?? "", exento = this.exento,
            numeroplanillaimp = this.numeroplanillaimp ?? "", codmoneda = this.codmoneda ?? "", tasadecambio = this.tasadecambio,
            flete = this.flete, seguro = this.seguro, baseNoGraIva = this.baseNoGraIva, baseImponible = this.baseImponible,
            baseImpGrav = this.baseImpGrav, baseImpExe = this.baseImpExe, montoIce = this.montoIce,
            codSustentoGalvefen = this.codSustentoGalvefen ?? "", tipoComprobanteGalvefen = this.tipoComprobanteGalvefen ?? "15",
            fechaRegistroGalvefen = this.fechaRegistroGalvefen, tpIdProvGalvefen = this.tpIdProvGalvefen ?? "03", tipoProvGalvefen = this.tipoProvGalvefen ?? "01",
            parteRelGalvefen = this.parteRelGalvefen ?? "NO", establecimientoGalvefen = this.establecimientoGalvefen ?? "000",
            puntoEmisionGalvefen = this.puntoEmisionGalvefen ?? "000", secuencialGalvefen = this.secuencialGalvefen ?? "", autorizacionGalvefen = this.autorizacionGalvefen ?? "000",
            formaPagoGalvefen = this.formaPagoGalvefen ?? "20", pagoLocExtGalvefen = this.pagoLocExtGalvefen ?? "02", paisEfecPagoGalvefen = this.paisEfecPagoGalvefen ?? "",
            aplicConvDobTribGalvefen = this.aplicConvDobTribGalvefen ?? "NA", pagExtSujRetNorLegGalvefen = this.pagExtSujRetNorLegGalvefen ?? "NA",
            pagoRegFisGalvefen = this.pagoRegFisGalvefen ?? "NA", incluirGalvefen = this.incluirGalvefen, galvefenCalculoManual = this.galvefenCalculoManual,
            galvefenObservacion = this.galvefenObservacion ?? ""
        };

        /// <summary>
        /// Builds a table with an int Importacion column and a string Invoice column. A null list
        /// gives an empty table that still has both columns, and a null Invoice becomes an empty
        /// string.
        /// </summary>
        private static DataTable CboToDt(List<Contracts.Dtos.CompraImpCboDto> lista)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("Importacion", typeof(int));
            dt.Columns.AddDedup("Invoice", typeof(string));
            if (lista != null) foreach (var r in lista) dt.Rows.Add(r.Importacion, r.Invoice ?? "");
            return dt;
        }

        /// <summary>
        /// Rebuilds a service result as a DataTable whose columns are all typed object, named in
        /// the order of src.Columnas. A null source or a null column list gives a table with no
        /// columns.
        /// </summary>
        private static DataTable TablaToDt(Contracts.Dtos.CompraImpTablaDto src)
        {
            var dt = new DataTable();
            if (src == null || src.Columnas == null) return dt;
            foreach (var c in src.Columnas) dt.Columns.AddDedup(c, typeof(object));
            if (src.Filas != null)
                foreach (var fila in src.Filas)
                {
                    // Each row array matches the column count. With 3 columns, a row of 2 values
                    // leaves the third slot null, and a row of 4 values drops the fourth.
                    var vals = new object[dt.Columns.Count];
                    // Each value is unwrapped, so JSON elements become plain values before they
                    // are stored in the row.
                    for (int i = 0; i < dt.Columns.Count && i < fila.Count; i++) vals[i] = Unwrap(fila[i]);
                    dt.Rows.Add(vals);
                }
            // Marks every added row as Unchanged, so the table does not report pending changes to
            // code that inspects row states.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Turns a value that may be a System.Text.Json JsonElement into a plain value a DataTable
        /// can hold. null and JSON null both become DBNull.Value, and values that are not
        /// JsonElement pass through unchanged.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v == null) return DBNull.Value;
            if (v is System.Text.Json.JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.Null:   return DBNull.Value;
                    case System.Text.Json.JsonValueKind.String: return je.GetString() ?? "";
                    case System.Text.Json.JsonValueKind.Number:
                        // Integers are tried first, so 42 becomes a long 42 and 3.5 falls through
                        // to a double 3.5. A number that fits neither is kept as its raw JSON
                        // text.
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDouble(out var d)) return d;
                        return je.GetRawText();
                    case System.Text.Json.JsonValueKind.True:   return true;
                    case System.Text.Json.JsonValueKind.False:  return false;
                    // JSON objects, arrays and any other kinds are returned as their raw JSON text
                    // instead of being mapped into columns.
                    default:                                    return je.GetRawText();
                }
            }
            return v;
        }


        #endregion
    }
}
