/*
 * One row linking a concepto to a codcuenta with a descripcion, scoped by codempresa; its strings
 * default to empty.
 */
namespace Entidades.Contracts.Dtos;

public class ConfigCuentaHibridoDto
{
    public int codempresa { get; set; }
    public string concepto { get; set; } = "";
    public string codcuenta { get; set; } = "";
    public string descripcion { get; set; } = "";
}
