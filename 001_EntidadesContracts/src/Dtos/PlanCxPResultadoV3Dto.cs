namespace Entidades.Contracts.Dtos;

/// <summary>
/// Resultado del alta atómica de un plan (v3).
/// </summary>
public class PlanCxPResultadoV3Dto
{
    public int    Codigo           { get; set; }
    public string Estado           { get; set; } = "";
    public string Mensaje          { get; set; } = "";
    public decimal MontoAplicado   { get; set; }
    public decimal MontoNoAplicado { get; set; }
    public int    CantidadProcesada  { get; set; }
    public int    CuotasActualizadas { get; set; }
}
