/*
 * Input, result and SelloTotalAsientoDto shapes for a comprobante made of a header, a list of
 * lines and an activity. The input carries an idempotency key, a flag and reason for an authorized
 * total change, an Origen that defaults to "DIARIO", a future-period confirmation and a long
 * Nroorigen. The result echoes the key and reports original and proposed decimal totals alongside
 * success, error, code, trace, retry flag and failed step.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class AsientoAtomicoInputDto
    {
        public int Codempresa { get; set; }

        public bool EsModificacion { get; set; }

        public int NumeroComprobante { get; set; }

        public ComprobanteCabeceraInputDto Cabecera { get; set; }

        /// <summary>
        /// Lineas starts null, unlike the string members, which start as "".
        /// </summary>
        public List<DetalleComprobanteLineaInputDto> Lineas { get; set; }

        public ActividadInputDto Actividad { get; set; }

        public string IdempotencyKey { get; set; } = "";

        public bool CambioDeTotalAutorizado { get; set; }

        public string MotivoCambioTotal { get; set; } = "";

        public string Origen { get; set; } = "DIARIO";

        public bool PeriodoFuturoConfirmado { get; set; }

        public long Nroorigen { get; set; }
    }

    public class AsientoAtomicoResultDto
    {
        public bool Success { get; set; }

        public int NumeroComprobante { get; set; }

        public string Error { get; set; }

        public string Code { get; set; }

        public string TraceId { get; set; }

        public bool Retryable { get; set; }

        public string IdempotencyKey { get; set; } = "";

        public string PasoQueFallo { get; set; }

        public decimal TotalOriginal { get; set; }

        public decimal TotalPropuesto { get; set; }

        public ErrorUsuarioDto ErrorUsuario { get; set; }
    }

    public class SelloTotalAsientoDto
    {
        public bool Aplica { get; set; }

        public string Origen { get; set; } = "";

        public int NumeroComprobante { get; set; }

        public long Nroorigen { get; set; }

        public decimal TotalTransaccion { get; set; }

        /// <summary>
        /// TotalVigenteAceptado is nullable, so null is kept distinct from an accepted total of 0.
        /// </summary>
        public decimal? TotalVigenteAceptado { get; set; }

        public bool Exento { get; set; }

        public string MotivoExento { get; set; } = "";
    }
}
