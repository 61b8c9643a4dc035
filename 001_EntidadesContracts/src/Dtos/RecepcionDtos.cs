/*
 * Input and result shapes for saving a receipt atomically: a header input, one input per line, and
 * the outcome. The header input repeats RecepcionDto's fields except codrecepcion and codempresa,
 * so neither identifier can come from this header. The result reports the saved receipt's
 * Codrecepcion together with the failure details.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class RecepcionCabeceraInputDto
    {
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
        public string status { get; set; }
        public double exento { get; set; }
        public string numeroplanillaimp { get; set; }
    }

    public class RecepcionDetalleInputDto
    {
        public string codarticulo { get; set; }
        public double cantidad { get; set; }
        public double costo { get; set; }
        public double total { get; set; }
        /// <summary>
        /// A plain int with no initializer, so an unset line number reads 0; nothing in this type
        /// checks that line numbers are unique or in order.
        /// </summary>
        public int registro { get; set; }
        public string codalmacen { get; set; }
        public string codmedida { get; set; }
        public string codimp { get; set; }
        public double porcdescuento { get; set; }
        /// <summary>
        /// tipoorigen, nroorigen and renglonorigen are filled together. When unset they read null,
        /// 0 and 0.
        /// </summary>
        public string tipoorigen { get; set; }
        public int nroorigen { get; set; }
        public int renglonorigen { get; set; }
        public double pendiente { get; set; }
    }

    /// <summary>
    /// Resultado de la grabación atómica de una recepción.
    /// </summary>
    public class RecepcionAtomicoResultDto
    {
        /// <summary>
        /// False on a new instance, so a result that is never filled in reads as a failure.
        /// SqlNumber and Codrecepcion read 0 until they are set.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>Eco de la clave de idempotencia.</summary>
        public string IdempotencyKey { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
        public int SqlNumber { get; set; }

        /// <summary>Código de la recepción grabada.</summary>
        public int Codrecepcion { get; set; }
    }
}
