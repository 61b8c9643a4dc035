namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Request para calcular el Formulario SRI 103 (Retenciones en la
    /// Fuente de Impuesto a la Renta).
    /// </summary>
    public class Formulario103RequestDto
    {
        public int Codempresa { get; set; }
        /// <summary>Mes del formulario (1-12).</summary>
        public int Mes { get; set; }
        /// <summary>Año de 4 dígitos (ej 2025).</summary>
        public int Anio { get; set; }

        public decimal PagoPrevio { get; set; }
        public decimal InteresMora { get; set; }
        public decimal Multa { get; set; }
    }
}
