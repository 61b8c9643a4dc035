namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Resultado del backend crítico atómico de ingresos. Cuando Success=false,
    /// el backend no promueve ningún ingreso a misbotones. Client lo interpreta.
    /// </summary>
    public class RhIngresosGuardarAtomicoResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
        public int Codingreso { get; set; }
    }
}
