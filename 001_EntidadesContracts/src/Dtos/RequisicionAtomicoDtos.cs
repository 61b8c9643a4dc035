/*
 * Shapes the input and outcome of a requisition write, plus the lookup and paging results around
 * it. The input bundles an idempotency key, a modification flag, the company code, one header and
 * a list of detail lines. The result reports success, the saved code and several failure fields
 * side by side. Header and detail amounts are double, while RequisicionCalculoDto holds every
 * value as a string. No type validates or computes anything, so the writer must enforce every
 * consistency rule.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class RequisicionAtomicoInputDto
    {
        /// <summary>
        /// This is only a string. The type neither generates nor checks it, so null or empty keys
        /// can be stored.
        /// </summary>
        public string IdempotencyKey { get; set; }
        /// <summary>
        /// Nothing ties EsModificacion to CodrequisicionExistente. A modification input built
        /// without the code keeps it at 0.
        /// </summary>
        public bool EsModificacion { get; set; }
        public int Codempresa { get; set; }
        /// <summary>
        /// Codigo existente informado por la interfaz.
        /// </summary>
        public int CodrequisicionExistente { get; set; }
        public RequisicionCabeceraInputDto Requisicion { get; set; }
        /// <summary>
        /// Starts as an empty list, so iterating a new input never meets null. A caller can still
        /// assign null through the public setter.
        /// </summary>
        public List<RequisicionDetalleInputDto> Detalles { get; set; } = new List<RequisicionDetalleInputDto>();
    }

    public class RequisicionCabeceraInputDto
    {
        public string codproveedor { get; set; }
        public DateTime fecemis { get; set; }
        public DateTime fecvenc { get; set; }
        public int condpago { get; set; }
        public string nrocontrol { get; set; }
        public string descripcion { get; set; }
        /// <summary>
        /// These amounts are double, not decimal, so sums of them use binary floating point and can
        /// drift from exact cents. total is not recomputed from subtotal, descuento, impuesto and
        /// otro.
        /// </summary>
        public double porcdescuento { get; set; }
        public double descuento { get; set; }
        public double subtotal { get; set; }
        public double impuesto { get; set; }
        public double otro { get; set; }
        public double total { get; set; }
        public double saldo { get; set; }
        public string impuestostring { get; set; }
        public string nrodoc { get; set; }
        public string status { get; set; }
        public double exento { get; set; }
        public double tarifaiva { get; set; }
        public string numeroplanillaimp { get; set; }
    }

    public class RequisicionDetalleInputDto
    {
        public string codarticulo { get; set; }
        public double cantidad { get; set; }
        public double costo { get; set; }
        public double total { get; set; }
        public int registro { get; set; }
        public string codalmacen { get; set; }
        public string codmedida { get; set; }
        public string codimp { get; set; }
        public double porcdescuento { get; set; }
        /// <summary>
        /// tipoorigen, nroorigen and renglonorigen are independent. A detail built without them
        /// keeps null and zeros.
        /// </summary>
        public string tipoorigen { get; set; }
        public int nroorigen { get; set; }
        public int renglonorigen { get; set; }
        public double pendiente { get; set; }
        /// <summary>
        /// costoiva and totaliva are stored beside costo and total. No member derives them from
        /// those values or from cantidad.
        /// </summary>
        public double costoiva { get; set; }
        public double totaliva { get; set; }
    }

    public class RequisicionAtomicoResultDto
    {
        /// <summary>
        /// Success and the failure fields are independent, so a result can hold Success true and
        /// Error text together if a producer sets both. Codrequisicion stays 0 unless it is
        /// assigned.
        /// </summary>
        public bool Success { get; set; }
        public string IdempotencyKey { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        /// <summary>
        /// Retryable and SqlNumber default to false and 0, so a result built without them reads as
        /// not retryable.
        /// </summary>
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
        public int SqlNumber { get; set; }
        public int Codrequisicion { get; set; }
    }

    public class RequisicionCalculoDto
    {
        /// <summary>
        /// Every member here is a string, including requerido, stock and total. Any arithmetic on
        /// them needs parsing by the consumer first.
        /// </summary>
        public string codarticulo { get; set; }
        public string codmedida { get; set; }
        public string requerido { get; set; }
        public string cob2 { get; set; }
        public string codfabricante { get; set; }
        public string cotizacion { get; set; }
        public string paquete { get; set; }
        public string totalmasiva { get; set; }
        public string stock { get; set; }
        public string media { get; set; }
        public string cob1 { get; set; }
        public string duv { get; set; }
        public string codproveedor1 { get; set; }
        public string codproveedor2 { get; set; }
        public string total { get; set; }
    }

    /// <summary>
    /// Has the same fields as RequisicionCabeceraInputDto plus codrequisicion and codempresa, with
    /// the same double amounts.
    /// </summary>
    public class RequisicionDto
    {
        public int codrequisicion { get; set; }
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
        public string nrodoc { get; set; }
        public int codempresa { get; set; }
        public string status { get; set; }
        public double exento { get; set; }
        public double tarifaiva { get; set; }
        public string numeroplanillaimp { get; set; }
    }

    public class RequisicionPosicionDto
    {
        /// <summary>
        /// Pagina and Fila are bare ints, and the type does not say whether they start at 0 or 1.
        /// </summary>
        public int Pagina { get; set; }
        public int Fila { get; set; }
    }

    public class RequisicionPaginadoBusquedaResultDto
    {
        public int TotalPaginas { get; set; }
        /// <summary>
        /// Tabla starts as a new GalvefenTablaDto, so a result created without setting it is never
        /// null there. TotalPaginas starts at 0.
        /// </summary>
        public GalvefenTablaDto Tabla { get; set; } = new GalvefenTablaDto();
    }
}
