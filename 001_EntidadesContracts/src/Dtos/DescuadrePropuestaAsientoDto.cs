using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class DescuadrePropuestaAsientoDto
    {
        // Indica si fue posible resolver automáticamente.
        public bool Ok { get; set; }

        // Origen del movimiento (ej. FAC)
        public string Origen { get; set; } = "";

        // Número de origen (documento)
        public long Nroorigen { get; set; }

        // Tipo de comprobante
        public string Codtipocomprobante { get; set; } = "";

        // Fecha del movimiento
        public DateTime? Fecha { get; set; }

        // Centro de costos propuesto
        public string Codcentrocostos { get; set; } = "";

        // Si ya existía un asiento para este origen, aquí sale su número
        public int? NumerocomprobanteExistente { get; set; }

        // Totales para validar cuadratura
        public decimal TotalDebe { get; set; }
        public decimal TotalHaber { get; set; }

        // Detalle de líneas del asiento propuesto
        public List<DescuadrePropuestaLineaDto> Lineas { get; set; } = new();

        // Motivo o mensaje para mostrar al usuario
        public string Mensaje { get; set; } = "";
    }
}
