namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Fila mensual del análisis gerencial (ventas, compras, utilidad, capital
    /// operativo, unidades e inventario/CxC/CxP al cierre del mes).
    /// </summary>
    public class AnalisisGerencialFilaDto
    {
        public int año { get; set; }
        public int mes { get; set; }
        public double vtasiniva { get; set; }
        public double compsiniva { get; set; }
        public double utilsiniva { get; set; }
        public double porcutilidad { get; set; }
        public double capitaloperativo { get; set; }
        public double vtaund { get; set; }
        public double invmasiva { get; set; }
        public double cxcmasiva { get; set; }
        public double cxpmasiva { get; set; }
    }

    /// <summary>Tipo del filtro del análisis.</summary>
    public class AnalisisGerencialTipoDto
    {
        public string tipo { get; set; }
    }

}
