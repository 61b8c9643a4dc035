/*
 * Bundles everything for creating or modifying one payment in a single call. It carries the
 * payment header, its document and payment-method details, bank and cash movements, extra supplier
 * documents, an optional withholding with its lines, activity and accounting data.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Input compuesto para el Pago Standalone atomico.
    /// Replica el INSERT/UPDATE/UPDATE multi-tabla que JS Legacy PagosEntity.guardarFinal
    /// + guardarFinalEditar ejecutan en Firebird non-atomico con rollback ignorado.
    /// </summary>
    public class PagoStandaloneAtomicoInputDto
    {
        public bool EsModificacion { get; set; }
        public int Codempresa { get; set; }
        public int CodpagoExistente { get; set; }
        public int CodRetencionPrevio { get; set; }
        public bool EsAdelanto { get; set; }
        public int EsAdelantoValor { get; set; }
        public double Excedente { get; set; }
        public PagoInputDto Pago { get; set; }
        public string codruta { get; set; }
        public string codsucursal { get; set; }
        /// <summary>
        /// Two separate idempotency strings are carried, IdempotencyKey and ClaveIdempotencia, and
        /// both default to empty.
        /// </summary>
        public string IdempotencyKey { get; set; } = "";
        public string ClaveIdempotencia { get; set; } = "";
        public RetencionpInputDto RetencionOpcional { get; set; }
        public ActividadInputDto Actividad { get; set; }
        /// <summary>
        /// Every detail and movement list starts empty, so an omitted section arrives as an empty
        /// list. Pago, RetencionOpcional, Actividad and Contabilizacion have no initializer and
        /// stay null when not set.
        /// </summary>
        public List<DetallePagoDocumcpInputDto> DetallesPagoDocumcp { get; set; } = new();
        public List<DetallePagoFormaInputDto> DetallesPagoForma { get; set; } = new();
        public List<MovimientoBancoInputDto> MovimientosBanco { get; set; } = new();
        public List<MovimientoCajaInputDto> MovimientosCaja { get; set; } = new();
        public List<DocumcpInsertInputDto> DocumcpInsertsExtras { get; set; } = new();
        public List<RetencionpDetalleInputDto> RetencionDetalles { get; set; } = new();
        public bool PlanCxPEditar { get; set; }
        public bool OmitirPlanCxP { get; set; }
        public int VrandomPago { get; set; }
        public ContabilizacionStandaloneInputDto Contabilizacion { get; set; }
    }
}
