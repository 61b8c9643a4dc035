/*
 * Batch input that assigns a new Op value to detail lines of one transfer, each line picked by
 * Registro. The batch also carries company, transfer number, user, PC and an idempotency key.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>One detail line: new assigned OP number.</summary>
    public class TransferenciaModificarOpItemDto
    {
        public int Registro { get; set; }
        public string Op { get; set; }
    }

    /// <summary>Whole-doc modify-all-OPs input.</summary>
    public class TransferenciaModificarOpLoteInputDto
    {
        public string IdempotencyKey { get; set; }
        public int Codempresa { get; set; }
        public int Codtransferencia { get; set; }
        public string Usuario { get; set; }
        public string Pc { get; set; }
        /// <summary>
        /// Starts as an empty list, so a new batch has no lines rather than null.
        /// </summary>
        public List<TransferenciaModificarOpItemDto> Detalles { get; set; } = new();
    }
}
