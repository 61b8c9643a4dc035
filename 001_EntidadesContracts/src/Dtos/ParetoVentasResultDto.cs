namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Retorno doble de RADAR 80/20 ventas (usp_reporte_radar_80_20_ventas): primero la
    /// tabla detalle por cliente (20 cols), luego la tabla resumen por vendedor (17 cols).
    /// Dos SetResultset consecutivos en el SP; el backend lee ambos del mismo command
    /// y los pasa como dos GalvefenTablaDto sin interpretar — el resolver del ACY SÍ
    /// distingue (vendedor.resolver.js construye DOS tablas nombradas, Detalle y Resumen).
    /// </summary>
    public class ParetoVentasResultDto
    {
        public GalvefenTablaDto Detalle { get; set; } = new GalvefenTablaDto();
        public GalvefenTablaDto Resumen { get; set; } = new GalvefenTablaDto();
    }
}
