/*
 * Describes pending SRI cancellations: a per-document item, a company-level listing with a month
 * range and a window flag, and the input and result for processing one tracked item by
 * SeguimientoId. String properties here have no initializers, so they are null until assigned.
 * Items, the only list, starts empty.
 */
namespace Entidades.Contracts.Dtos
{
    using System;
    using System.Collections.Generic;

    public sealed class AnulacionSriPendienteDto
    {
        public long Id { get; set; }
        public int CodEmpresa { get; set; }
        public string TipoDocumento { get; set; }
        public string TipoDocumentoDescripcion { get; set; }
        public long DocumentoId { get; set; }
        public string NumeroDocumento { get; set; }
        public string ClaveAcceso { get; set; }
        public DateTime? FechaEmision { get; set; }
        public DateTime FechaAnulacionLocal { get; set; }
        public string Estado { get; set; }
        /// <summary>
        /// PuedeRevertir pairs with MotivoBloqueoReversion, a string that stays null unless set.
        /// </summary>
        public bool PuedeRevertir { get; set; }
        public string MotivoBloqueoReversion { get; set; }
    }

    public sealed class AnulacionSriPendientesDto
    {
        public int CodEmpresa { get; set; }
        public DateTime FechaConsulta { get; set; }
        public DateTime MesAnuladoDesde { get; set; }
        public DateTime MesAnuladoHasta { get; set; }
        public bool VentanaActiva { get; set; }
        /// <summary>
        /// TotalPendientes is a separate int, so nothing in this type keeps it equal to
        /// Items.Count.
        /// </summary>
        public int TotalPendientes { get; set; }
        public List<AnulacionSriPendienteDto> Items { get; set; } = new List<AnulacionSriPendienteDto>();
    }

    public sealed class AnulacionSriProcesarInputDto
    {
        public long SeguimientoId { get; set; }
        public int CodEmpresa { get; set; }
        public string Motivo { get; set; }
        /// <summary>
        /// The same IdempotencyKey string appears on this input and on the result type below.
        /// </summary>
        public string IdempotencyKey { get; set; }
    }

    public sealed class AnulacionSriProcesarResultDto
    {
        public bool Success { get; set; }
        public bool YaProcesada { get; set; }
        public long SeguimientoId { get; set; }
        public string Estado { get; set; }
        public string Error { get; set; }
        public string PasoQueFallo { get; set; }
        public string IdempotencyKey { get; set; }
        public string Code { get; set; }
    }
}
