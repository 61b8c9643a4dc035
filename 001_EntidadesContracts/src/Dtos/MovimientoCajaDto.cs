/*
 * Data shapes for cash-box movements: the stored record, insert and modify inputs, mov2 inputs,
 * comment and data updates, a generic table result, and a paged search filter with its request and
 * result. The modify input and the stored-procedure insert input inherit every insert field and
 * add customer and document fields. The paged request pairs the filter with the company code, and
 * the result returns two GalvefenTablaDto tables.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Stored record. existe and fechainc appear here but not in the insert input, which in turn
    /// adds aux.
    /// </summary>
    public class MovimientoCajaDto
    {
        public int codmovimiento { get; set; }
        public string codcaja { get; set; }
        public string codtipo { get; set; }
        public DateTime fecha { get; set; }
        public DateTime fechainc { get; set; }
        public String descripcion { get; set; }
        public string documento { get; set; }
        public double monto { get; set; }
        public string origen { get; set; }
        public int nroorigen { get; set; }
        public int codempresa { get; set; }
        public string codcuentaingresoegreso { get; set; }
        public int anulado { get; set; }
        public string dui { get; set; }
        public string gasto { get; set; }
        public string centro { get; set; }
        /// <summary>
        /// billete and cambio are double here, while MovCajaSgInputDto carries them as decimal.
        /// </summary>
        public double billete { get; set; }
        public double cambio { get; set; }
        public string codsucursal { get; set; }
        public bool existe { get; set; }
    }
    /// <summary>
    /// Same table shape as the bank one, with column names and untyped rows, both starting empty.
    /// </summary>
    public class MovimientoCajaTablaDto
    {
        public List<string> Columnas { get; set; } = new List<string>();
        public List<List<object>> Filas { get; set; } = new List<List<object>>();
    }

    public class MovimientoCajaAgregarInputDto
    {
        public int codmovimiento { get; set; }
        public string codcaja { get; set; }
        public string codtipo { get; set; }
        public DateTime fecha { get; set; }
        public String descripcion { get; set; }
        public string documento { get; set; }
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
    }

    /// <summary>
    /// Inherits every insert field, so a modify request also carries codmovimiento, codempresa and
    /// aux from the base.
    /// </summary>
    public class MovimientoCajaModificarInputDto : MovimientoCajaAgregarInputDto
    {
        public string cliente { get; set; }
        public int NC { get; set; }
    }

    /// <summary>
    /// Declares its own cliente and NC instead of deriving from the modify input. The two classes
    /// are independent, so a change to either field in one class does not reach the other.
    /// </summary>
    public class MovimientoCajaAgregarSpInputDto : MovimientoCajaAgregarInputDto
    {
        public string cliente { get; set; }
        public int NC { get; set; }
        public string factura { get; set; }
        public int codfactura { get; set; }
    }

    /// <summary>
    /// The add input has valor1 to valor3, while the modify input below has only valor1 and valor2.
    /// </summary>
    public class MovimientoCajaAgregarMov2InputDto
    {
        public int codmovimiento { get; set; }
        public int codempresa { get; set; }
        public string tipoMov { get; set; }
        public double valor1 { get; set; }
        public double valor2 { get; set; }
        public double valor3 { get; set; }
        public string codcliente { get; set; }
        public string nrodoc { get; set; }
        public string detalle { get; set; }
    }

    public class MovimientoCajaModificarMov2InputDto
    {
        public int codmovimiento { get; set; }
        public int codempresa { get; set; }
        public string tipoMov { get; set; }
        public double valor1 { get; set; }
        public double valor2 { get; set; }
        public string codcliente { get; set; }
        public string nrodoc { get; set; }
        public string detalle { get; set; }
    }

    /// <summary>
    /// Unlike the bank comment update, this input has no codcuenta field.
    /// </summary>
    public class MovimientoCajaActualizarComentarioInputDto
    {
        public string guiaAe { get; set; }
        public string comentario { get; set; }
        public string documento { get; set; }
        public DateTime fech { get; set; }
        public int movimiento { get; set; }
        public int codempresa { get; set; }
    }

    /// <summary>
    /// Has the same fields as the bank data update except beneficiario, and the account field keeps
    /// the name codcuentabancaria here too.
    /// </summary>
    public class MovimientoCajaModificarDatosInputDto
    {
        public DateTime fech { get; set; }
        public string fechac { get; set; }
        public string codcuentabancaria { get; set; }
        public int movim { get; set; }
        public int codpago { get; set; }
        public int codempresa { get; set; }
        public string documento { get; set; }
    }

    public class MovimientoCajaActivarResultadoDto
    {
        public int resultado { get; set; }
    }

    /// <summary>
    /// Follows the bank filter's pattern but drops FiltroCodCuentaBancaria, FiltroConciliado and
    /// FiltroIngresoE. It adds FiltroCodCaja, FiltroAux, CajaContexto and SoloNoVinculados. A null
    /// criterion means it was not supplied.
    /// </summary>
    public class FiltroMovimientoCajaPaginadoDto
    {
        public int? FiltroCodMovimiento { get; set; }
        public DateTime? FiltroFechaDesde { get; set; }
        public DateTime? FiltroFechaHasta { get; set; }
        public string FiltroCodCaja { get; set; }
        public string FiltroCodTipo { get; set; }
        public string FiltroDescripcion { get; set; }
        public string FiltroDocumento { get; set; }
        public decimal? FiltroMontoDesde { get; set; }
        public decimal? FiltroMontoHasta { get; set; }
        public string FiltroOrigen { get; set; }
        public int? FiltroNroOrigen { get; set; }
        public int? FiltroAnulado { get; set; }
        public string FiltroSucursal { get; set; }
        public string FiltroCentro { get; set; }
        public string FiltroAux { get; set; }
        public string FiltroGlobal { get; set; }
        public string SucursalContexto { get; set; }
        public string CajaContexto { get; set; }
        public bool OcultarAnulados { get; set; }
        public bool SoloNoVinculados { get; set; }
        /// <summary>
        /// Paging defaults match the bank filter: page 1, 100 rows per page, codmovimiento DESC.
        /// </summary>
        public int Pagina { get; set; } = 1;
        public int TamanoPagina { get; set; } = 100;
        public string OrdenCampo { get; set; } = "codmovimiento";
        public string OrdenDireccion { get; set; } = "DESC";
    }

    public class MovimientoCajaPaginadoInputDto
    {
        public FiltroMovimientoCajaPaginadoDto Filtro { get; set; }
        public int Codempresa { get; set; }
    }

    public class MovimientoCajaPaginadoResultDto
    {
        public GalvefenTablaDto Movimientos { get; set; }
        public GalvefenTablaDto Metadatos { get; set; }
    }
}
