/*
 * Request and response for saving an Orden2 in one call. The input bundles header, detail lines,
 * an idempotency key and an activity record. The result reports either the order code or a failure
 * with code, trace id, retry hint, SQL error number and failing step.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// EsModificacion is paired with CodOrden2Existente for the order being edited. Orden2 and
    /// Actividad have no initializer and stay null unless set, while Detalles starts as an empty
    /// list.
    /// </summary>
    public class Orden2AtomicoInputDto
    {
        public bool EsModificacion { get; set; }
        public int Codempresa { get; set; }
        public int CodOrden2Existente { get; set; }
        public Orden2CabeceraInputDto Orden2 { get; set; }
        public List<Orden2DetalleInputDto> Detalles { get; set; } = new();
        public string IdempotencyKey { get; set; } = "";
        public CompraActividadInputDto Actividad { get; set; }
    }

    public class Orden2AtomicoResultDto
    {
        public bool Success { get; set; }
        public int CodOrden2 { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public int? SqlNumber { get; set; }
        public string PasoQueFallo { get; set; }
    }
}
