/*
 * Reports an external cobro operation: success, code and error, the IdempotencyKey, the
 * IdCobroExterno and invoice, amount and balances as strings, and a list of accounting entries.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Each entry names its company and origen and carries its own Ok, Pendiente, code and error,
    /// separate from the top-level Success.
    /// </summary>
    public class CobroExternoAsientoDto
    {
        public int Codempresa { get; set; }
        public string Origen { get; set; }
        public bool Ok { get; set; }
        public string Asiento { get; set; }
        public bool Pendiente { get; set; }
        public string Code { get; set; }
        public string Error { get; set; }
    }

    public class CobroExternoResultDto
    {
        public bool Success { get; set; }
        public string Code { get; set; }
        public string Error { get; set; }
        public string IdempotencyKey { get; set; }
        public int IdCobroExterno { get; set; }
        public int Codfactura { get; set; }
        public string Monto { get; set; }
        public string SaldoAnterior { get; set; }
        public string SaldoNuevo { get; set; }
        /// <summary>
        /// Starts empty, so a result without entries still exposes a non-null list.
        /// </summary>
        public List<CobroExternoAsientoDto> Asientos { get; set; } = new List<CobroExternoAsientoDto>();
    }
}
