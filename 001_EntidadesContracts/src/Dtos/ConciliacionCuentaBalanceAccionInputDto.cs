namespace Entidades.Contracts.Dtos
{
    /// <summary>DTO de entrada para registrar una accion sobre un asiento en la tabla
    /// historica ConciliacionCuentaBalanceAccion (IGNORAR / RESUELTO / TRASLADAR).</summary>
    public class ConciliacionCuentaBalanceAccionInputDto
    {
        public int codempresa { get; set; }
        public int anio { get; set; }
        public int mes { get; set; }
        public string codcuenta { get; set; }
        /// <summary>IGNORAR | RESUELTO | TRASLADAR</summary>
        public string accion { get; set; }
        public string comentario { get; set; }
    }
}
