using System;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Contrato de licencia por maternidad (tabla rh_licencia_maternidad).
    /// Representa el hecho administrativo del parto para IESS/SUIT, antes de que
    /// exista prestación documentada por Seguridad Social.
    /// </summary>
    public class RhLicenciaMaternidadDto
    {
        public int codigo { get; set; }
        public int codempresa { get; set; }
        public string codempleado { get; set; }
        public DateTime fechaProbableParto { get; set; }
        public DateTime? fechaParto { get; set; }
        public bool activo { get; set; }
        public string observacion { get; set; }
    }

    /// <summary>
    /// Contrato para Producción/Desembolsos al buscar si una empleada tiene parto
    /// reportado en una fecha o período. No expone columnas internas innecesarias.
    /// </summary>
    public class RhLicenciaMaternidadListaDto
    {
        public int codigo { get; set; }
        public string codempleado { get; set; }
        public string Empleado { get; set; }
        public DateTime fechaProbableParto { get; set; }
        public DateTime? fechaParto { get; set; }
        public DateTime VentanaInicio { get; set; }
        public DateTime VentanaFin { get; set; }
        public bool activo { get; set; }
        public string observacion { get; set; }
    }
}
