/*
 * Links nombreEquipo to nombreImpresora for a modulo, with an activo flag, a usuario and an int
 * id; all strings are nullable.
 */
namespace Entidades.Contracts.Dtos;

public class ConfigImpresoraEquipoDto
{
    public int idConfigImpresora { get; set; }
    public string? nombreEquipo { get; set; }
    public string? nombreImpresora { get; set; }
    public string? modulo { get; set; }
    public bool activo { get; set; }
    public string? usuario { get; set; }
}
