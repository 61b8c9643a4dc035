/*
 * Holds the inputs for accounting close operations (calculating and posting depreciation, posting
 * source documents, the NC reversal and the arqueo) plus one result shape for fixed-asset
 * operations. Every input carries codempresa. The two posting inputs add ejercicio, fecha, voucher
 * type and cost center on top of mes and anio.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class CierreContableCalculoDepreciacionInputDto
    {
        public int mes { get; set; }
        public int anio { get; set; }
        public int codempresa { get; set; }
    }

    public class ActivoFijoOperacionResultDto
    {
        public bool Success { get; set; }
        public string Mensaje { get; set; }
        public string Codigo { get; set; }
        public int RegistrosAfectados { get; set; }
        /// <summary>
        /// Nullable, so a result that generated no voucher carries no number rather than zero.
        /// </summary>
        public int? NumeroComprobante { get; set; }
    }

    public class CierreContableContabilizarDepreciacionInputDto
    {
        public int mes { get; set; }
        public int anio { get; set; }
        public int ejercicio { get; set; }
        public DateTime fecha { get; set; }
        public string codtipocomprobantes { get; set; }
        public string codcentrocostos { get; set; }
        public int codempresa { get; set; }
    }

    public class CierreContableContabilizarDocumentosInputDto
    {
        /// <summary>
        /// Together with nroorigen, a long, this names a single source document to post, unlike the
        /// period-wide depreciation inputs.
        /// </summary>
        public string origen { get; set; }
        public long nroorigen { get; set; }
        public int mes { get; set; }
        public int anio { get; set; }
        public int ejercicio { get; set; }
        public DateTime fecha { get; set; }
        public string codtipocomprobantes { get; set; }
        public string codcentrocostos { get; set; }
        public int codempresa { get; set; }
    }

    public class CierreContableContabilizarNCReversoInputDto
    {
        public int diarioFactura { get; set; }
        public int nCredito { get; set; }
        public int nuevoDiario { get; set; }
        public int codempresa { get; set; }
    }

    public class CierreContableArqueoInputDto
    {
        public long nroorigen { get; set; }
        public int codempresa { get; set; }
    }
}
