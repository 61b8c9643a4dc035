namespace Entidades.Contracts.Dtos
{
    /// <summary>Dataset get_tipomovimiento del SP original. Referencia read-only
    /// de columnas de ingreso/egreso de caja.</summary>
    public class TipoMovimientoCajaDto
    {
        public string codtipo { get; set; }
        public string nombre { get; set; }
        public string operacion { get; set; }
        public string descripciontipo { get; set; }
    }

    /// <summary>Columnas que referencia RCaja.aspx.vb en cmbmovimiento.</summary>
    public class TipoMovimientoCajaCboDto
    {
        public string Codigo { get; set; }
        public string CodCta { get; set; }
        public string Nombre { get; set; }
        public string Operacion { get; set; }
    }
}
