namespace Entidades.Contracts.Services
{
    /// <summary>
    /// Referencia a un asiento contable original.
    /// </summary>
    public class ReembolsoAsientoRef
    {
        /// <summary>Número de comprobante del asiento original.</summary>
        public int numeroComprobante { get; set; }
        /// <summary>Mes del asiento original.</summary>
        public int mes { get; set; }
        /// <summary>Año del asiento original.</summary>
        public int anio { get; set; }
        /// <summary>Ejercicio del asiento original.</summary>
        public int ejercicio { get; set; }
        /// <summary>Texto de referencia del asiento.</summary>
        public string referenciaManual { get; set; } = "";
    }
}
