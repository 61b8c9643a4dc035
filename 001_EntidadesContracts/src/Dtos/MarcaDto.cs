/*
 * Payloads for brands: a company-scoped row, a list row with a description, a Codigo/Nombre pair
 * for combo boxes, and a search input that validates the code.
 */
using System.ComponentModel.DataAnnotations;

namespace Entidades.Contracts.Dtos;

public class MarcaDto
{
  public string codmarca { get; set; }
  public string nombre { get; set; }
  public int codempresa { get; set; }
}

public class MarcaListaDto
{
  public string codmarca { get; set; }
  public string nombre { get; set; }
  public string descripcion { get; set; }
}

public class MarcaCboDto
{
  public string Codigo { get; set; }
  public string Nombre { get; set; }
}

/// <summary>
/// Payload para /api/BuscarMarca: validacion server-side OBLIGATORIA del
/// codigo alfanumerico 2 chars (regla del proyecto).
/// </summary>
public class MarcaBuscarInputDto
{
  public int codempresa { get; set; }
  /// <summary>
  /// Model validation rejects a missing codigo and anything that is not exactly two ASCII letters
  /// or digits. For example, "A1" passes, while "A" and "A-" fail.
  /// </summary>
  [Required, RegularExpression("^[A-Za-z0-9]{2}$")]
  public string codigo { get; set; }
  public string nombre { get; set; }
  public bool descripcionContiene { get; set; }
}
