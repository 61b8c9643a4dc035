/*
 * Request and response for saving an Orden in one call. They have the same shape as the Orden2
 * pair, plus a list of remission codes on the input.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// CodsRemision has no initializer, so it is null unless set, unlike Detalles, which starts
    /// empty. Orden and Actividad are likewise null until assigned.
    /// </summary>
    public class OrdenAtomicoInputDto
    {
        public bool EsModificacion { get; set; }
        public int Codempresa { get; set; }
        public int CodordenExistente { get; set; }
        public OrdenCabeceraInputDto Orden { get; set; }
        public List<OrdenDetalleInputDto> Detalles { get; set; } = new();
        public List<long> CodsRemision { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public CompraActividadInputDto Actividad { get; set; }
    }

    public class OrdenAtomicoResultDto
    {
        public bool Success { get; set; }
        public int Codorden { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public int? SqlNumber { get; set; }
        public string PasoQueFallo { get; set; }
    }
}
