/*
 * Small request and response types for income entry operations, each keyed by a company code plus
 * an entry, employee or concept code. The company-level and annul inputs carry an IdempotencyKey,
 * and RhIngresosOperacionResultDto returns that key with an OperationId, the Anulado value and a
 * state text. The two sum inputs both name a month and year, one filtered by concept and one
 * without a concept.
 */
namespace Entidades.Contracts.Dtos
{
    public class RhIngresosEmpresaInputDto
    {
        public int Codempresa { get; set; }
        public string IdempotencyKey { get; set; }
    }

    public class RhIngresosPorEmpleadoInputDto
    {
        public string Codempleado { get; set; }
        public int Codempresa { get; set; }
    }

    public class RhIngresosExisteConceptoInputDto
    {
        public string Codconcepto { get; set; }
        public int Codempresa { get; set; }
    }

    public class RhIngresosAnularInputDto
    {
        public int Codingreso { get; set; }
        public int Codempresa { get; set; }
        public string IdempotencyKey { get; set; }
    }

    public class RhIngresosOperacionResultDto
    {
        public bool Success { get; set; }
        public int Codingreso { get; set; }
        public int Codempresa { get; set; }
        /// <summary>
        /// Anulado is an int here, as in RhIngresosDto, and not a bool.
        /// </summary>
        public int Anulado { get; set; }
        public string Estado { get; set; }
        public string IdempotencyKey { get; set; }
        public string OperationId { get; set; }
        public string Mensaje { get; set; }
    }

    public class RhIngresosSumaConceptoInputDto
    {
        public string Codempleado { get; set; }
        public string Concepto { get; set; }
        public int Mes { get; set; }
        public int Anio { get; set; }
        public int Codempresa { get; set; }
    }

    public class RhIngresosSumaGravableInputDto
    {
        public string Codempleado { get; set; }
        public int Mes { get; set; }
        public int Anio { get; set; }
        public int Codempresa { get; set; }
    }
}
