/*
 * Payloads for reasons: a company-scoped row, and a list row that carries the description under
 * two property names.
 */
namespace Entidades.Contracts.Dtos;

public class MotivoDto
{
  public string codmotivo { get; set; }
  public string descripcion { get; set; }
  public int codempresa { get; set; }
}

public class MotivoListaDto
{
  public string codmotivo { get; set; }
  public string descripcion { get; set; }
  // Alias que lee el form Delphi (hacerpedido.articulonuevo.pas:331).
  public string descripcionmotivo { get; set; }
}
