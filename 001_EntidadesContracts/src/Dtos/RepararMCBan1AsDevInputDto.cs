namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Reparar un MC_BAN1 con origen legacy = Devolucion.
    /// </summary>
    public class RepararMCBan1AsDevInputDto
    {
        public int codempresa { get; set; }
        public System.Int64 codmovimiento { get; set; }
        public int codDevolucionFactura { get; set; }
        public string usuario { get; set; }
    }
}
