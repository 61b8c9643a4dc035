/*
 * Payloads for units of measure: an entity row, a list row, a combo pair, a search input, create
 * and modify inputs that carry an idempotency key, and a write result. The create and modify
 * inputs have identical shapes, so only their type separates the two operations.
 */
using System.ComponentModel.DataAnnotations;

namespace Entidades.Contracts.Dtos;

public class MedidaDto
{
  public string codmedida { get; set; }
  public string descripcion { get; set; }
  public int codempresa { get; set; }
}

public class MedidaListaDto
{
  public string codmedida { get; set; }
  public string descripcion { get; set; }
  public string descripcionmedida { get; set; }  // alias que lee el form Delphi
}

public class MedidaCboDto
{
  public string Codigo { get; set; }
  public string Nombre { get; set; }
}

/// <summary>
/// Payload para /api/BuscarMedida: validacion server-side OBLIGATORIA del
/// codigo alfanumerico hasta 5 chars (regla del proyecto).
/// </summary>
public class MedidaBuscarInputDto
{
  public int codempresa { get; set; }
  /// <summary>
  /// The regex accepts one to five ASCII letters or digits. Unlike MedidaCodeRules.IsValid, it does
  /// not trim, does not uppercase and does not require a letter. So "12" passes here but fails
  /// IsValid, and " kg" fails here but passes IsValid.
  /// </summary>
  [Required, RegularExpression("^[A-Za-z0-9]{1,5}$")]
  public string codigo { get; set; }
  public string nombre { get; set; }
  public bool descripcionContiene { get; set; }
}

public class MedidaCrearV2InputDto
{
  public string codmedida { get; set; }
  public string descripcion { get; set; }
  public int codempresa { get; set; }
  /// <summary>
  /// Starts as an empty string instead of null when nothing assigns it.
  /// </summary>
  public string IdempotencyKey { get; set; } = "";
}

public class MedidaModificarV2InputDto
{
  public string codmedida { get; set; }
  public string descripcion { get; set; }
  public int codempresa { get; set; }
  public string IdempotencyKey { get; set; } = "";
}

/// <summary>
/// A write outcome. On success it gives the written key and operation id. On failure it gives
/// Error, Code, TraceId and a Retryable flag, plus a nullable SQL error number and the name of the
/// failing step.
/// </summary>
public class MedidaWriteResultDto
{
  public bool Success { get; set; }
  public string Codmedida { get; set; }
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
