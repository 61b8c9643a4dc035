/*
 * Request and result for an action on an inventory document picked by company and Numero, with an
 * optional idempotency key, PC and reason. The result echoes the number and resulting state, or
 * reports error, code, trace id, retry hint and failing step.
 */
namespace Entidades.Contracts.Dtos
{
    public class InventoryDocumentActionDto
    {
        public string? IdempotencyKey { get; set; }
        public int Codempresa { get; set; }
        public int Numero { get; set; }
        public string Usuario { get; set; }
        public string? Pc { get; set; }
        public string? Motivo { get; set; }
    }

    public class InventoryMutationResultDto
    {
        public bool Success { get; set; }
        public int Numero { get; set; }
        public string? Estado { get; set; }
        public string? Error { get; set; }
        public string? Code { get; set; }
        public string? TraceId { get; set; }
        public bool Retryable { get; set; }
        public string? PasoQueFallo { get; set; }
    }
}
