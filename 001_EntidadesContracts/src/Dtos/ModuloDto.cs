/*
 * A module as a code and a name, both defaulting to empty strings.
 */
namespace Entidades.Contracts.Dtos
{
  public class ModuloDto
  {
    public string codmodulo { get; set; } = "";
    public string nombre { get; set; } = "";
  }
}
