/*
 * Holds a success flag, nullable Error, Code, TraceId and PasoQueFallo, a Retryable flag and an
 * integer Coddespacho.
 */
namespace Entidades.Contracts.Dtos;

public class DespachoAtomicoResultDto
{
    public bool Success { get; set; }

    public string? Error { get; set; }
    public string? Code { get; set; }
    public string? TraceId { get; set; }
    public bool Retryable { get; set; }
    public string? PasoQueFallo { get; set; }

    public int Coddespacho { get; set; }
}
