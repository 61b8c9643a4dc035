/*
 * Input that assigns a class string to one ledger account of a company.
 */
namespace Entidades.Contracts.Dtos;

public class IndicadorCuentaClaseInputDto
{
    public int Codempresa { get; set; }
    public string Codcuenta { get; set; } = "";
    public string Clase { get; set; } = "";
}
