using System;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Entrada del metodo PUT de clasificacion tributaria.
    /// </summary>
    public sealed class ClasificacionTributariaInputDto
    {
        public int Codempresa { get; set; }

        public Guid OperationId { get; set; }

        /// <summary>Valor vigente leido antes del cambio, para la concurrencia optimista.</summary>
        public string Anterior { get; set; } = "";
        public string Nuevo { get; set; } = "";
    }

    public sealed class ClasificacionTributariaAvisoDto
    {
        public string MesGalvefen { get; set; } = "";

        /// <summary>Nombre legible del medio que respaldan los pagos (efectivo, deposito, transferencia).</summary>
        public string MedioRegistrado { get; set; } = "";

        /// <summary>Clasificacion derivada del medio.</summary>
        public string CodigoCalculado { get; set; } = "";

        /// <summary>El periodo esta vencido.</summary>
        public bool? PeriodoVencido { get; set; }
        public DateTime? FechaVencimiento { get; set; }

        public bool TienePagos { get; set; }

        /// <summary>El codigo elegido no coincide con el medio que los pagos respaldan.</summary>
        public bool ContradiceMedio { get; set; }

        /// <summary>Monto total efectivamente registrado.</summary>
        public decimal MontoPago { get; set; }

        /// <summary>Supera el limite de bancarizacion.</summary>
        public bool SuperaLimiteBancarizacion { get; set; }
    }

    /// <summary>
    /// Un bloqueo devuelto en la respuesta del metodo.
    /// </summary>
    public sealed class ClasificacionTributariaErrorDto
    {
        public string Title { get; set; } = "";
        public string Ref { get; set; } = "";

        /// <summary>Valor vigente tras el cambio, para refrescar sin recargar la pantalla.</summary>
        public string ValorVigente { get; set; } = "";
    }

    public sealed class ClasificacionTributariaResultDto
    {
        /// <summary>
        /// true si el cambio se aplico. El valor vigente se devuelve en ambos casos.
        /// </summary>
        public bool Aplicado { get; set; }

        /// <summary>Tipo persistido tras la operacion, listo para volver a la grilla.</summary>
        public string ValorVigente { get; set; } = "";

        public ClasificacionTributariaAvisoDto Aviso { get; set; } = new ClasificacionTributariaAvisoDto();
    }
}
