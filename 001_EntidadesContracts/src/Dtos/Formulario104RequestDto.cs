namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Request para calcular el Formulario SRI 104A (autoliquidación de IVA mensual).
    /// </summary>
    public class Formulario104RequestDto
    {
        public int Codempresa { get; set; }
        /// <summary>Mes del formulario (1-12).</summary>
        public int Mes { get; set; }
        /// <summary>Año de 4 dígitos (ej 2025).</summary>
        public int Anio { get; set; }

        public decimal CreditoAntAdq { get; set; }
        public decimal CreditoAntRet { get; set; }
        public decimal PagoPrevio { get; set; }

        public decimal? Ventas0BrutoConCredito   { get; set; }
        public decimal? Ventas0NcConCredito      { get; set; }
    }
}
