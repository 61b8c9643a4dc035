namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Resultado estructurado del SP prc_ins_HojaProduccion_atomico (idempotencia BD + código extendido).
    /// </summary>
    public class HojaProduccionAtomicoResultDto
    {
        public bool Success { get; set; }

        /// <summary>Clave de negocio devuelta por el SP (replay = código previo).</summary>
        public string IdempotencyKey { get; set; } = "";

        /// <summary>Código estable de la operación (ej. Holograma.HOJA_PRODUCCION_INSERTA_ATOMICO). Éxito sin Error explícito.</summary>
        public string Code { get; set; }

        /// <summary>Correlación extremo a extremo cuando aplica (y, si existe, en la clave).</summary>
        public string? TraceId { get; set; }

        public bool Retryable { get; set; }

        public string? PasoQueFallo { get; set; }

        /// <summary>Folio generado (éxito) o existente (replay).</summary>
        public int CodHojaAsignado { get; set; }

        public string? Error { get; set; }
    }
}
