using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Solicitud para ejecutar (o simular) la operación "Registrar cobro de
    /// retención": crea el cobro a partir de una retención ingresada y la deja
    /// aplicada a las facturas que respalda.
    /// </summary>
    public class RegistroCobroRetencionRequestDto
    {
        public int Codempresa { get; set; }

        /// <summary>Retención recién ingresada.</summary>
        public int CodRetencion { get; set; }

        /// <summary>true = solo simula la operación.</summary>
        public bool Simular { get; set; }
    }

    /// <summary>
    /// Factura componente del resultado y de su simulación previa.
    /// </summary>
    public class RegistroCobroRetencionFacturaDto
    {
        public int CodFactura { get; set; }
        public decimal Monto { get; set; }
    }

    /// <summary>
    /// Resultado de la operación y, con el mismo tipo, de su simulación previa.
    /// </summary>
    public class RegistroCobroRetencionResultDto
    {
        public bool Success { get; set; }

        public string Code { get; set; }

        public string TraceId { get; set; }

        public bool Retryable { get; set; }

        /// <summary>Empresa sobre la que se operó.</summary>
        public int Codempresa { get; set; }

        /// <summary>Retención sobre la que se operó.</summary>
        public int CodRetencion { get; set; }

        /// <summary>Cobro creado por la operación.</summary>
        public int? Codcobro { get; set; }

        /// <summary>Cuántas facturas quedaron respaldando el cobro.</summary>
        public int CantidadFacturas { get; set; }

        /// <summary>Total de la retención (= total aplicado al cobro).</summary>
        public decimal MontoRetencion { get; set; }

        public string Estado { get; set; } = "";
        public string Mensaje { get; set; } = "";
        public string Error { get; set; } = "";
        public string Accion { get; set; } = "";

        /// <summary>Facturas que respalda la retención.</summary>
        public List<RegistroCobroRetencionFacturaDto> Facturas { get; set; } = new List<RegistroCobroRetencionFacturaDto>();
    }
}
