/*
 * Defines compra data objects: the full compra row, import (Imp) inputs and rows, paging inputs
 * and tables, a price-update result and atomic operation envelopes. The atomic result types report
 * Success, Error and PasoQueFallo. The delete and lifecycle results also carry Code, Retryable and
 * the IdempotencyKey that came in. Amounts are double, so sums carry binary rounding: 0.1 + 0.2 is
 * 0.30000000000000004.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class CompraActividadInputDto
    {
    }

    public class CompraCentroCostoDistribuidoInputDto
    {
    }

    public class CompraContabilizarInputDto
    {
    }

    /// <summary>
    /// Wraps a CompraAtomicoInputDto together with an IdempotencyKey string, which is null unless
    /// the caller sets it.
    /// </summary>
    public class CompraCorregirAtomicoInputDto
    {
        public CompraAtomicoInputDto Compra { get; set; }
        public string IdempotencyKey { get; set; }
    }

    /// <summary>
    /// Inherits every member of CompraAtomicoResultDto and adds CorreccionRetencion as a string.
    /// </summary>
    public class CompraCorregirAtomicoResultDto : CompraAtomicoResultDto
    {
        public string CorreccionRetencion { get; set; }
    }

    public class CompraDetalleInputDto
    {
    }

    /// <summary>
    /// Holds two tax amounts and two rates, impuesto/tarifaiva and impuesto5/tarifaiva5, as
    /// separate doubles; nothing ties total to subtotal, impuesto, descuento or otro. retencion and
    /// GALVEFEN are ints.
    /// </summary>
    public class CompraDto
    {
        public int codcompra { get; set; }
        public string codproveedor { get; set; }
        public DateTime fecemis { get; set; }
        public DateTime fecvenc { get; set; }
        public DateTime fecharegistro { get; set; }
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
        public int codempresa { get; set; }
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
    }

    /// <summary>
    /// Identifies one compra by Codcompra and Codempresa; both default to 0 when unset.
    /// </summary>
    public class CompraEliminarAtomicoInputDto
    {
        public int Codcompra { get; set; }
        public int Codempresa { get; set; }
        public string IdempotencyKey { get; set; }
    }

    /// <summary>
    /// Success and Retryable both default to false, so an unfilled result reads as a failure that
    /// isn't marked retryable.
    /// </summary>
    public class CompraEliminarAtomicoResultDto
    {
        public bool Success { get; set; }
        public string IdempotencyKey { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
    }

    /// <summary>
    /// Has the same fields as CompraImpAjusteInputDto plus the dui string.
    /// </summary>
    public class CompraImpAjusteDuiInputDto
    {
        public int codcompra { get; set; }
        public string dui { get; set; }
        public int codempresa { get; set; }
        public string codalmacen { get; set; }
        public double factor { get; set; }
    }

    public class CompraImpAjusteInputDto
    {
        public int codcompra { get; set; }
        public int codempresa { get; set; }
        public string codalmacen { get; set; }
        public double factor { get; set; }
    }

    public class CompraImpAtomicoInputDto
    {
    }

    public class CompraImpAtomicoResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string PasoQueFallo { get; set; }
    }

    public class CompraImpCboDto
    {
        public int Importacion { get; set; }
        public string Invoice { get; set; }
    }

    /// <summary>
    /// Carries the import compra header plus the Galvefen-suffixed fields. Amounts and tasadecambio
    /// are doubles and codmoneda is a string. incluirGalvefen and galvefenCalculoManual are bools
    /// that default to false.
    /// </summary>
    public class CompraImpGuardarInputDto
    {
        public int codcompra { get; set; }
        public string codproveedor { get; set; }
        public DateTime fecemis { get; set; }
        public DateTime fecvenc { get; set; }
        public int condpago { get; set; }
        public string nrocontrol { get; set; }
        public string descripcion { get; set; }
        public double porcdescuento { get; set; }
        public double descuento { get; set; }
        public double subtotal { get; set; }
        public double impuesto { get; set; }
        public double otro { get; set; }
        public double total { get; set; }
        public double saldo { get; set; }
        public string impuestostring { get; set; }
        public int codempresa { get; set; }
        public string nrodoc { get; set; }
        public string status { get; set; }
        public double exento { get; set; }
        public string numeroplanillaimp { get; set; }
        public string codmoneda { get; set; }
        public double tasadecambio { get; set; }
        public double flete { get; set; }
        public double seguro { get; set; }
        public double baseNoGraIva { get; set; }
        public double baseImponible { get; set; }
        public double baseImpGrav { get; set; }
        public double baseImpExe { get; set; }
        public double montoIce { get; set; }
        public string codSustentoGalvefen { get; set; }
        public string tipoComprobanteGalvefen { get; set; }
        /// <summary>
        /// A non-nullable DateTime, so it reads DateTime.MinValue when the caller leaves it unset.
        /// </summary>
        public DateTime fechaRegistroGalvefen { get; set; }
        public string tpIdProvGalvefen { get; set; }
        public string tipoProvGalvefen { get; set; }
        public string parteRelGalvefen { get; set; }
        public string establecimientoGalvefen { get; set; }
        public string puntoEmisionGalvefen { get; set; }
        public string secuencialGalvefen { get; set; }
        public string autorizacionGalvefen { get; set; }
        public string formaPagoGalvefen { get; set; }
        public string pagoLocExtGalvefen { get; set; }
        public string paisEfecPagoGalvefen { get; set; }
        public string aplicConvDobTribGalvefen { get; set; }
        public string pagExtSujRetNorLegGalvefen { get; set; }
        public string pagoRegFisGalvefen { get; set; }
        public bool incluirGalvefen { get; set; }
        public bool galvefenCalculoManual { get; set; }
        public string galvefenObservacion { get; set; }
    }

    public class CompraImpPaginadoBusquedaInputDto
    {
    }

    public class CompraImpPaginadoResultDto
    {
        public CompraImpTablaDto Tabla { get; set; }
        public int TotalPaginas { get; set; }
    }

    /// <summary>
    /// Has the same properties as CompraImpGuardarInputDto, listed alphabetically, so a row maps to
    /// a save input member by member.
    /// </summary>
    public class CompraImpRowDto
    {
        public string aplicConvDobTribGalvefen { get; set; }
        public string autorizacionGalvefen { get; set; }
        public double baseImpExe { get; set; }
        public double baseImpGrav { get; set; }
        public double baseImponible { get; set; }
        public double baseNoGraIva { get; set; }
        public int codcompra { get; set; }
        public int codempresa { get; set; }
        public string codmoneda { get; set; }
        public string codproveedor { get; set; }
        public string codSustentoGalvefen { get; set; }
        public int condpago { get; set; }
        public string descripcion { get; set; }
        public double descuento { get; set; }
        public string establecimientoGalvefen { get; set; }
        public double exento { get; set; }
        public DateTime fecemis { get; set; }
        public DateTime fechaRegistroGalvefen { get; set; }
        public DateTime fecvenc { get; set; }
        public double flete { get; set; }
        public string formaPagoGalvefen { get; set; }
        public bool galvefenCalculoManual { get; set; }
        public string galvefenObservacion { get; set; }
        public double impuesto { get; set; }
        public string impuestostring { get; set; }
        public bool incluirGalvefen { get; set; }
        public double montoIce { get; set; }
        public string nrocontrol { get; set; }
        public string nrodoc { get; set; }
        public string numeroplanillaimp { get; set; }
        public double otro { get; set; }
        public string pagExtSujRetNorLegGalvefen { get; set; }
        public string pagoLocExtGalvefen { get; set; }
        public string pagoRegFisGalvefen { get; set; }
        public string paisEfecPagoGalvefen { get; set; }
        public string parteRelGalvefen { get; set; }
        public double porcdescuento { get; set; }
        public string puntoEmisionGalvefen { get; set; }
        public double saldo { get; set; }
        public string secuencialGalvefen { get; set; }
        public double seguro { get; set; }
        public string status { get; set; }
        public double subtotal { get; set; }
        public double tasadecambio { get; set; }
        public string tipoComprobanteGalvefen { get; set; }
        public string tipoProvGalvefen { get; set; }
        public double total { get; set; }
        public string tpIdProvGalvefen { get; set; }
    }

    /// <summary>
    /// Has the same column/row shape as Articulo2TablaDto: both lists start empty, cells are boxed
    /// objects, and a row's length isn't tied to Columnas.Count.
    /// </summary>
    public class CompraImpTablaDto
    {
        public List<string> Columnas { get; set; } = new List<string>();
        public List<List<object>> Filas { get; set; } = new List<List<object>>();
    }

    /// <summary>
    /// Has the same shape as CompraPosicionDto, with PascalCase names; Fila and Pagina both default
    /// to 0 when unset.
    /// </summary>
    public class CompraImpUbicacionDto
    {
        public int Fila { get; set; }
        public int Pagina { get; set; }
    }

    /// <summary>
    /// Accion is a free string, and nothing in this type limits it to particular values.
    /// </summary>
    public class CompraLifecycleAtomicoInputDto
    {
        public string Accion { get; set; }
        public int Codcompra { get; set; }
        public int Codempresa { get; set; }
        public string IdempotencyKey { get; set; }
    }

    /// <summary>
    /// Echoes Accion, Codcompra and IdempotencyKey from the input alongside the outcome; Success
    /// and Retryable default to false.
    /// </summary>
    public class CompraLifecycleAtomicoResultDto
    {
        public bool Success { get; set; }
        public string Accion { get; set; }
        public int Codcompra { get; set; }
        public string IdempotencyKey { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
    }

    /// <summary>
    /// Pairs two strings, strsql and strsql2, with the company and paging numbers; paginasolicitada
    /// and registrospagina default to 0.
    /// </summary>
    public class CompraPaginadoBusquedaInputDto
    {
        public string strsql { get; set; }
        public string strsql2 { get; set; }
        public int codempresa { get; set; }
        public int paginasolicitada { get; set; }
        public int registrospagina { get; set; }
    }

    public class CompraPaginadoInputDto
    {
        public FiltroCompraPaginadoDto Filtro { get; set; }
        public int Codempresa { get; set; }
    }

    public class CompraPaginadoResultDto
    {
        public GalvefenTablaDto Compras { get; set; }
        public GalvefenTablaDto Metadatos { get; set; }
    }

    /// <summary>
    /// CompraImpPaginadoResultDto keeps TotalPaginas beside a separate table, while this type holds
    /// it next to its own Columnas and Filas, which start as empty lists.
    /// </summary>
    public class CompraPaginadoTablaDto
    {
        public List<string> Columnas { get; set; } = new List<string>();
        public List<List<object>> Filas { get; set; } = new List<List<object>>();
        public int TotalPaginas { get; set; }
    }

    public class CompraPosicionDto
    {
        public int fila { get; set; }
        public int pagina { get; set; }
    }

    public class CompraPreciosActualizarInputDto
    {
        public string Codarticulo { get; set; }
    }

    /// <summary>
    /// RentabilidadesCalculadas is an array with no initializer, so it is null until set and
    /// readers must check it before indexing.
    /// </summary>
    public class CompraPreciosActualizarResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string PasoQueFallo { get; set; }
        public string Codarticulo { get; set; }
        public double[] RentabilidadesCalculadas { get; set; }
    }

    public class CompraPreciosItemDto
    {
    }

    /// <summary>
    /// Has the same shape as the other column/row tables here: both lists start empty, and cells
    /// are boxed objects that readers must cast.
    /// </summary>
    public class CompraTablaDto
    {
        public List<string> Columnas { get; set; } = new List<string>();
        public List<List<object>> Filas { get; set; } = new List<List<object>>();
    }
}
