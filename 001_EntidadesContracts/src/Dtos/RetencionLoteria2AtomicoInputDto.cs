/*
 * Input, result and lookup shapes for a lottery-prize withholding handled as one atomic operation
 * tied to an invoice (Codfactura). The result reports success or failure together with the codes
 * assigned.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class RetencionLoteria2AtomicoInputDto
    {
        public int Codempresa { get; set; }
        public int Codfactura { get; set; }
        public string Sucursal { get; set; } = "";
        public string Vendedor { get; set; } = "";
        public string Codcliente { get; set; } = "";
        public string Serie { get; set; } = "";
        public string Detalle { get; set; } = "";
        public string Documento { get; set; } = "";
        public decimal Premio { get; set; }
        public decimal Pronostico { get; set; }
        /// <summary>
        /// Premio, Pronostico, Retencion and Entregar are independent fields. Nothing in this class
        /// keeps them consistent with each other.
        /// </summary>
        public decimal Retencion { get; set; }
        public decimal Entregar { get; set; }
        public DateTime Fecha { get; set; }
    }

    /// <summary>
    /// Failure details travel in Error, Code, TraceId, Retryable and PasoQueFallo. Its string
    /// properties have no initializers and stay null unless set.
    /// </summary>
    public class RetencionLoteria2AtomicoResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
        public int CodmovimientoAsignado { get; set; }
        public int CodReten { get; set; }
        public string DocuRetencion { get; set; }
    }

    public class RetencionLoteria2PorFacturaDto
    {
        /// <summary>
        /// False when no withholding is found for the invoice. Fecha is nullable for that case.
        /// </summary>
        public bool Existe { get; set; }
        public int Codfactura { get; set; }
        public int Codmovimiento { get; set; }
        public int CodReten { get; set; }
        public string DocuRetencion { get; set; }
        public decimal Premio { get; set; }
        public decimal Retenido { get; set; }
        public decimal Entregado { get; set; }
        public DateTime? Fecha { get; set; }
    }

}
