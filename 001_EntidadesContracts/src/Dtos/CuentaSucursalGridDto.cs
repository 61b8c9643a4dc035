/*
 * Grid row per branch, built from three repeating groups of a boton string, an account code and
 * that account's name. Every property is a string with no default, so any unset one is null.
 */
namespace Entidades.Contracts.Dtos
{
    /// <summary>Fila para grid Settings de cuentas contables por sucursal.</summary>
    public class CuentaSucursalGridDto
    {
        public string codsucursal { get; set; }
        public string sucursal { get; set; }
        public string boton1 { get; set; }
        public string codcuentaIngreso { get; set; }
        public string cuentaingreso { get; set; }
        public string boton2 { get; set; }
        public string codcuenta2 { get; set; }
        public string cuenta2 { get; set; }
        public string boton3 { get; set; }
        public string codcuenta3 { get; set; }
        public string cuenta3 { get; set; }
    }
}
