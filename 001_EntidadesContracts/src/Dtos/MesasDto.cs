/*
 * Payloads for mesas: the full row, a V2 create input and the result of that create. The caller
 * sends descriptive fields, and the key comes back in the result.
 */
namespace Entidades.Contracts.Dtos;

public class MesasDto
{
    public string codmesas { get; set; }
    public string nombre { get; set; }
    public string estado { get; set; }
    public string codsalon { get; set; }
    public string ordenes { get; set; }
    public int codempresa { get; set; }
}

/// <summary>
/// Has no codmesas field, so a create request cannot pick the key. It carries only name, state,
/// salon, ordenes, company and an idempotency key.
/// </summary>
public class MesasCrearV2InputDto
{
    public string nombre { get; set; }
    public string estado { get; set; }
    public string codsalon { get; set; }
    public string ordenes { get; set; }
    public int codempresa { get; set; }
    /// <summary>
    /// Defaults to an empty string, so an unset key is empty instead of null.
    /// </summary>
    public string IdempotencyKey { get; set; } = "";
}

/// <summary>
/// Resultado de crear una mesa por write V2. <see cref="CodmesasAsignado"/>
/// es la PK VARCHAR(10) asignada por DB (mxCodigo transaccional).
/// </summary>
public class MesasCrearV2ResultDto
{
    public bool Success { get; set; }
    public string CodmesasAsignado { get; set; }
    public int Codempresa { get; set; }
    public string IdempotencyKey { get; set; }
    public string OperationId { get; set; }
    public string Error { get; set; }
    public string Code { get; set; }
    public string TraceId { get; set; }
    public bool Retryable { get; set; }
    public int? SqlNumber { get; set; }
    public string PasoQueFallo { get; set; }
}
