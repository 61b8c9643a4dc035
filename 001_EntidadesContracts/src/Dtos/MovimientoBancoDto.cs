/*
 * Data shapes for bank movements: the stored record, insert and update inputs, generic table and
 * single-row results, a paged search filter with its request and result, and account statement
 * history rows. Amounts are double in the record and inputs but decimal in the filter bounds. The
 * paged request wraps the filter together with the company code, and the paged result returns two
 * GalvefenTablaDto tables, one for rows and one for metadata.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Stored record. It carries fechainc, fechaRegistro, conciliado2, fechaconciliado and existe,
    /// which the insert input below omits.
    /// </summary>
    public class MovimientoBancoDto
    {
        public int codmovimiento { get; set; }
        public string codcuentabancaria { get; set; }
        public string codtipo { get; set; }
        public DateTime fecha { get; set; }
        public DateTime fechainc { get; set; }
        public DateTime fechaRegistro { get; set; }
        public string descripcion { get; set; }
        public string documento { get; set; }
        public double monto { get; set; }
        public string origen { get; set; }
        public int nroorigen { get; set; }
        public double itf { get; set; }
        public int codempresa { get; set; }
        public string codcuentaingresoegreso { get; set; }
        /// <summary>
        /// anulado and conciliado are int, not bool, so any integer value can pass through this
        /// contract.
        /// </summary>
        public int anulado { get; set; }
        public int conciliado { get; set; }
        public int conciliado2 { get; set; }
        /// <summary>
        /// fechaconciliado is a non-nullable DateTime, so a record where it was never set still
        /// carries DateTime.MinValue.
        /// </summary>
        public DateTime fechaconciliado { get; set; }
        public string dui { get; set; }
        public string gasto { get; set; }
        public string centro { get; set; }
        public string codsucursal { get; set; }
        public string aux { get; set; }
        public bool existe { get; set; }
    }

    /// <summary>
    /// Generic table result made of column names plus rows of untyped values. Both lists start
    /// empty rather than null, so callers can add to them without a null check.
    /// </summary>
    public class MovimientoBancoTablaDto
    {
        public List<string> Columnas { get; set; } = new List<string>();
        public List<List<object>> Filas { get; set; } = new List<List<object>>();
    }

    /// <summary>
    /// Campos maps field names to values and starts as an empty dictionary rather than null;
    /// encontrado is a separate flag.
    /// </summary>
    public class MovimientoBancoFilaDto
    {
        public bool encontrado { get; set; }
        public Dictionary<string, object> Campos { get; set; } = new Dictionary<string, object>();
    }

    /// <summary>
    /// The insert input has the same fields as MovimientoBancoDto, minus fechainc, fechaRegistro,
    /// conciliado2, fechaconciliado and existe.
    /// </summary>
    public class MovimientoBancoAgregarInputDto
    {
        public int codmovimiento { get; set; }
        public string codcuentabancaria { get; set; }
        public string codtipo { get; set; }
        public DateTime fecha { get; set; }
        public string descripcion { get; set; }
        public string documento { get; set; }
        public double monto { get; set; }
        public string origen { get; set; }
        public int nroorigen { get; set; }
        public double itf { get; set; }
        public int codempresa { get; set; }
        public string codcuentaingresoegreso { get; set; }
        public int anulado { get; set; }
        public int conciliado { get; set; }
        public string dui { get; set; }
        public string gasto { get; set; }
        public string centro { get; set; }
        public string codsucursal { get; set; }
        public string aux { get; set; }
    }

    /// <summary>
    /// codmov is a string here, while the other movement codes in this file are int, so an int code
    /// has to be converted to text before it is sent.
    /// </summary>
    public class MovimientoBancoModificarConciliado2InputDto
    {
        public int conciliado { get; set; }
        public string codmov { get; set; }
        public DateTime fechaconcil { get; set; }
        public int codempresa { get; set; }
    }

    public class MovimientoBancoActualizarComentarioInputDto
    {
        public string codcuenta { get; set; }
        public string guiaAe { get; set; }
        public string comentario { get; set; }
        public string documento { get; set; }
        public DateTime fech { get; set; }
        public int movimiento { get; set; }
        public int codempresa { get; set; }
    }

    /// <summary>
    /// fech is a DateTime while fechac is a string, and the contract does not tie one to the other.
    /// </summary>
    public class MovimientoBancoModificarDatosInputDto
    {
        public DateTime fech { get; set; }
        public string fechac { get; set; }
        public string codcuentabancaria { get; set; }
        public int movim { get; set; }
        public int codpago { get; set; }
        public int codempresa { get; set; }
        public string documento { get; set; }
        public string beneficiario { get; set; }
    }

    public class MovimientoBancoActivarResultadoDto
    {
        public int resultado { get; set; }
    }

    public class MovimientoBancoAgregar2ResultDto
    {
        public int codmov { get; set; }
    }

    /// <summary>
    /// Every criterion is nullable or a string, so an unset criterion arrives as null rather than
    /// zero or a default date.
    /// </summary>
    public class FiltroMovimientoBancoPaginadoDto
    {
        public int? FiltroCodMovimiento { get; set; }
        public DateTime? FiltroFechaDesde { get; set; }
        public DateTime? FiltroFechaHasta { get; set; }
        public string FiltroCodCuentaBancaria { get; set; }
        public string FiltroCodTipo { get; set; }
        public string FiltroDescripcion { get; set; }
        public string FiltroDocumento { get; set; }
        /// <summary>
        /// The amount bounds are decimal, whereas monto in MovimientoBancoDto is double, so
        /// comparing the two needs a conversion.
        /// </summary>
        public decimal? FiltroMontoDesde { get; set; }
        public decimal? FiltroMontoHasta { get; set; }
        public string FiltroOrigen { get; set; }
        public int? FiltroNroOrigen { get; set; }
        public int? FiltroAnulado { get; set; }
        public int? FiltroConciliado { get; set; }
        public string FiltroSucursal { get; set; }
        public string FiltroCentro { get; set; }
        public string FiltroIngresoE { get; set; }
        public string FiltroGlobal { get; set; }
        public string SucursalContexto { get; set; }
        /// <summary>
        /// OcultarAnulados is a plain bool and FiltroAnulado is a nullable int. Both travel in the
        /// same request, and the contract does not say how they combine.
        /// </summary>
        public bool OcultarAnulados { get; set; }
        /// <summary>
        /// Paging defaults are page 1 and 100 rows per page, sorted on codmovimiento DESC, so a
        /// freshly built filter already carries these values.
        /// </summary>
        public int Pagina { get; set; } = 1;
        public int TamanoPagina { get; set; } = 100;
        /// <summary>
        /// OrdenCampo and OrdenDireccion are free text, not an enum, so any column name or
        /// direction string can be sent.
        /// </summary>
        public string OrdenCampo { get; set; } = "codmovimiento";
        public string OrdenDireccion { get; set; } = "DESC";
    }

    public class MovimientoBancoPaginadoInputDto
    {
        public FiltroMovimientoBancoPaginadoDto Filtro { get; set; }
        public int Codempresa { get; set; }
    }

    public class MovimientoBancoPaginadoResultDto
    {
        public GalvefenTablaDto Movimientos { get; set; }
        public GalvefenTablaDto Metadatos { get; set; }
    }

    /// <summary>
    /// Statement row scoped by codempresa and codcuenta. Its conciliado is a string, unlike the int
    /// field of the same name in MovimientoBancoDto.
    /// </summary>
    public class MovimientoBancoHistorialDto
    {
        public DateTime fecha { get; set; }
        public string comprobante { get; set; }
        public string serie { get; set; }
        public string concepto { get; set; }
        public string referencia { get; set; }
        public string tipo { get; set; }
        public string conciliado { get; set; }
        public string serienum { get; set; }
        public string contacto { get; set; }
        public double debe { get; set; }
        public double haber { get; set; }
        public double saldo { get; set; }
        public int codempresa { get; set; }
        public string codcuenta { get; set; }
    }

    /// <summary>
    /// Holds the same columns as MovimientoBancoHistorialDto minus codempresa and codcuenta. Its
    /// names are PascalCase except fecha, so mapping between the two classes must be done by hand
    /// or case-insensitively.
    /// </summary>
    public class MovimientoBancoHistorialListaDto
    {
        public DateTime fecha { get; set; }
        public string Comprobante { get; set; }
        public string Serie { get; set; }
        public string Concepto { get; set; }
        public string Referencia { get; set; }
        public string Tipo { get; set; }
        public string Conciliado { get; set; }
        public string Serienum { get; set; }
        public string Contacto { get; set; }
        public double Debe { get; set; }
        public double Haber { get; set; }
        public double Saldo { get; set; }
    }

    /// <summary>
    /// Delete input that selects history rows by company, account, date and comprobante.
    /// </summary>
    public class MovimientoBancoHistorialEliminarInputDto
    {
        public int codempresa { get; set; }
        public string codcuenta { get; set; }
        public DateTime fecha { get; set; }
        public string comprobante { get; set; }
    }
}
