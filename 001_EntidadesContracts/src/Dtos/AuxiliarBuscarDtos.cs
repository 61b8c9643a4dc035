/*
 * Small shapes for combo lists of Codigo and Nombre, a variant that adds Provincia, and a search
 * request by codempresa, tipo1 and termino.
 */
namespace Entidades.Contracts.Dtos;

public class AuxiliarCboDto
{
    public string Codigo { get; set; }
    public string Nombre { get; set; }
}

public class AuxiliarCboProvinciaDto
{
    public string Codigo { get; set; }
    public string Nombre { get; set; }
    public string Provincia { get; set; }
}

public class AuxiliarBuscarInputDto
{
    public int codempresa { get; set; }
    public string tipo1 { get; set; }
    public string termino { get; set; }
}
