/*
 * Bundles a company's RhCuentasDto rows into one input and reports the outcome with error details
 * and a count of processed rows.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class RhCuentasAtomicoInputDto
    {
        public int codempresa { get; set; }
        /// <summary>
        /// Starts as an empty list, so a caller that adds nothing sends zero rows rather than null.
        /// </summary>
        public List<RhCuentasDto> filas { get; set; } = new List<RhCuentasDto>();
    }

    public class RhCuentasAtomicoResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
        public int FilasProcesadas { get; set; }
    }
}
