namespace Entidades.Contracts.Dtos
{
    /// <summary>Mapping de CuentaSucursal a cuentas contables por sucursal.</summary>
    public class CuentaSucursalDto
    {
        public string codsucursal { get; set; }
        public string codcuentaIngreso { get; set; }
        public string codcuenta2 { get; set; }
        public string codcuenta3 { get; set; }
        public int codempresa { get; set; }
    }
}
