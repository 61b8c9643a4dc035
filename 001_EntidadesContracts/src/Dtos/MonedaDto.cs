/*
 * A currency as a code and a name, with no company field.
 */
namespace Entidades.Contracts.Dtos;

public class MonedaDto
{
  public string codmoneda { get; set; }
  public string nombre { get; set; }
}
