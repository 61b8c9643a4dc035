/*
 * Plain data shapes for accounting vouchers (comprobantes), with no behaviour of their own. They
 * cover a full voucher row with its period fields and origin link, input shapes for adding
 * vouchers with or without an origin number, two input shapes for modifying vouchers, a generic
 * named-column table, filter criteria, and a paged request and result pair. Most text properties
 * start as "" so unset fields are never null. The paging filter strings and the nested Filtro are
 * the exception and stay null until assigned.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class ComprobanteDto
    {
        public int numerocomprobante { get; set; }
        public DateTime fecha { get; set; }
        public int mes { get; set; }
        public int anio { get; set; }
        public int ejercicio { get; set; }
        public int codempresa { get; set; }
        public string codtipocomprobante { get; set; } = "";
        public string codcentrocostos { get; set; } = "";
        public string descripciongeneral { get; set; } = "";
        public string auxiliarc { get; set; } = "";
        public int provision { get; set; }
        /// <summary>
        /// Typed long while numerocomprobante is int, so an origin number may exceed the int range
        /// that the voucher number itself is limited to.
        /// </summary>
        public long nroorigen { get; set; }
        public string origen { get; set; } = "";
        public int corregido { get; set; }
        /// <summary>
        /// A plain flag with no default other than false, so an instance that was never filled
        /// reads false here.
        /// </summary>
        public bool Top1Found { get; set; }
    }

    public class ComprobanteTablaDto
    {
        public List<string> Columnas { get; set; } = new List<string>();
        /// <summary>
        /// Each inner list is one row of untyped values matched to Columnas by position. Nothing
        /// here enforces that a row has as many values as there are column names.
        /// </summary>
        public List<List<object>> Filas { get; set; } = new List<List<object>>();
    }

    public class ComprobanteCriteriosFiltroDto
    {
        public int Mes { get; set; }
        public int Anio { get; set; }
        public int Ejercicio { get; set; }
        public int Codempresa { get; set; }
        public string CodCentroCostos { get; set; } = "";
        public string DescripcionCentroCostos { get; set; } = "";
        public string CodTipoComprobante { get; set; } = "";
        public string DescripcionTipoComprobante { get; set; } = "";
        public string CodCuenta { get; set; } = "";
        public string DescripcionCuenta { get; set; } = "";
        /// <summary>
        /// Nullable, so an unset voucher number (null) can be told apart from an explicit 0.
        /// </summary>
        public int? NumeroComprobante { get; set; }
        /// <summary>
        /// FechaInicio and FechaFin are non-nullable and hold DateTime.MinValue until assigned.
        /// This flag, not the dates themselves, is what marks whether a range was given.
        /// </summary>
        public bool UsarRangoFecha { get; set; }
        public DateTime FechaInicio { get; set; }
        public DateTime FechaFin { get; set; }
    }

    public class ComprobanteAgregarInputDto
    {
        public int numerocomprobante { get; set; }
        public DateTime fecha { get; set; }
        public int mes { get; set; }
        public int anio { get; set; }
        public int ejercicio { get; set; }
        public int codempresa { get; set; }
        public string codtipocomprobante { get; set; } = "";
        public string codcentrocostos { get; set; } = "";
        public string descripciongeneral { get; set; } = "";
        public string auxiliarc { get; set; } = "";
        public int provision { get; set; }
        public string origen { get; set; } = "";
    }

    /// <summary>
    /// Identical to ComprobanteAgregarInputDto except for the added nroorigen, for vouchers that
    /// point back to a source record.
    /// </summary>
    public class ComprobanteAgregarOrigenInputDto
    {
        public int numerocomprobante { get; set; }
        public DateTime fecha { get; set; }
        public int mes { get; set; }
        public int anio { get; set; }
        public int ejercicio { get; set; }
        public int codempresa { get; set; }
        public string codtipocomprobante { get; set; } = "";
        public string codcentrocostos { get; set; } = "";
        public string descripciongeneral { get; set; } = "";
        public string auxiliarc { get; set; } = "";
        public int provision { get; set; }
        public long nroorigen { get; set; }
        public string origen { get; set; } = "";
    }

    public class ComprobanteModificarInputDto
    {
        public int numerocomprobante { get; set; }
        public long nroorigen { get; set; }
        public DateTime fecha { get; set; }
        public int mes { get; set; }
        public int anio { get; set; }
        public int corregido { get; set; }
        public int ejercicio { get; set; }
        public int codempresa { get; set; }
        public string origen { get; set; } = "";
        public string codtipocomprobante { get; set; } = "";
        public string codcentrocostos { get; set; } = "";
        public string descripciongeneral { get; set; } = "";
        public string auxiliarc { get; set; } = "";
    }

    /// <summary>
    /// Unlike ComprobanteModificarInputDto it carries no origen, corregido or provision field, only
    /// nroorigen plus the general voucher fields.
    /// </summary>
    public class ComprobanteModificarProvisionInputDto
    {
        public int numerocomprobante { get; set; }
        public DateTime fecha { get; set; }
        public int mes { get; set; }
        public int anio { get; set; }
        public int ejercicio { get; set; }
        public int codempresa { get; set; }
        public long nroorigen { get; set; }
        public string codtipocomprobante { get; set; } = "";
        public string codcentrocostos { get; set; } = "";
        public string descripciongeneral { get; set; } = "";
        public string auxiliarc { get; set; } = "";
    }

    public class FiltroComprobantePaginadoDto
    {
        public int Pagina { get; set; } = 1;
        public int TamanoPagina { get; set; } = 50;
        /// <summary>
        /// DateTime.Today is read when the instance is constructed, so both bounds default to local
        /// midnight of that day. With the other defaults this gives page 1 of 50 rows, mode
        /// "DIARIO", ordered by numerocomprobante descending.
        /// </summary>
        public DateTime FechaIni { get; set; } = DateTime.Today;
        public DateTime FechaFin { get; set; } = DateTime.Today;
        public string Modo { get; set; } = "DIARIO";
        public string OrdenCampo { get; set; } = "numerocomprobante";
        public string OrdenDireccion { get; set; } = "DESC";
        /// <summary>
        /// These filter strings have no initializer and stay null when the caller omits them,
        /// unlike the "" defaults elsewhere.
        /// </summary>
        public string FiltroBusqueda { get; set; }
        public string FiltroNumero { get; set; }
        public string FiltroFecha { get; set; }
        public string FiltroTipo { get; set; }
        public string FiltroDescripcionTipo { get; set; }
        public string FiltroDescripcionGeneral { get; set; }
        public string FiltroAuxiliar { get; set; }
        public string FiltroOrigen { get; set; }
    }

    public class ComprobantePaginadoInputDto
    {
        /// <summary>
        /// Not initialized, so this is null unless the caller supplies a filter.
        /// </summary>
        public FiltroComprobantePaginadoDto Filtro { get; set; }
        public int Codempresa { get; set; }
    }

    public class ComprobantePaginadoResultDto
    {
        public GalvefenTablaDto Comprobantes { get; set; }
        public GalvefenTablaDto Metadatos { get; set; }
    }
}
