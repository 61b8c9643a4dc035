/*
 * Holds one account row per tipo for a company, and a grid row that shows two sets of button text,
 * account code and account name side by side, all as strings.
 */
namespace Entidades.Contracts.Dtos
{
    public class RhCuentasDto
    {
        public int codempresa { get; set; }

        public string tipo { get; set; }

        public string cuenta1 { get; set; }

        public string cuentaProvision { get; set; }
    }

    public class RhCuentasGridDto
    {
        public string Tipo { get; set; }
        public string boton1 { get; set; }
        public string codcuenta1 { get; set; }
        public string nombrecuenta1 { get; set; }

        public string boton2 { get; set; }
        public string codcuenta2 { get; set; }
        public string nombrecuenta2 { get; set; }
    }
}
