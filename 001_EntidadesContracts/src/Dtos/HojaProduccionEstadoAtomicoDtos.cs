namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Entrada del SP prc_upd_HojadeProduccion_estado_atomico.
    /// </summary>
    public class HojaProduccionEstadoAtomicoInputDto
    {
        /// <summary>codempresa de la BD tenant.</summary>
        public int Codempresa { get; set; }

        /// <summary>codhojadeproduccion (PK).</summary>
        public int CodHojadeProduccion { get; set; }

        /// <summary>
        /// true → reactiva la hoja ANULADA (neutralización inversa de AnularHojaAtomico).
        /// false → anula (neutraliza la MP).
        /// </summary>
        public bool Restaurar { get; set; }

        /// <summary>
        /// Clave determinista de idempotencia. 
        ///   Anulación: "HP-{cod}-ANULA-v1"
        ///   Restauración: "HP-{cod}-RESTAURA-v1"
        ///   On-conflict-do-fail en el SP: la misma clave en dos cruces distintos produce 409.
        /// </summary>
        public string IdempotencyKey { get; set; } = "";
    }

    /// <summary>
    /// Resultado estructurado del SP prc_upd_HojadeProduccion_estado_atomico.
    /// </summary>
    public class HojaProduccionEstadoAtomicoResultDto
    {
        public bool Success { get; set; }

        public string? Error { get; set; }

        /// <summary>Código de error machine-readable del SP (ej. NOT_FOUND / INVALID_ESTADO / STOCK_INSUFICIENTE_AJUSTE).</summary>
        public string? Code { get; set; }

        public string? TraceId { get; set; }

        public bool Retryable { get; set; }

        public string? PasoQueFallo { get; set; }

        public string IdempotencyKey { get; set; } = "";

        /// <summary>codhojadeproduccion procesado.</summary>
        public int CodHojadeProduccion { get; set; }

        /// <summary>Cabecera de ajuste generada también en esta transacción.</summary>
        public int CodAjuste { get; set; }

        /// <summary>Estado resultante: "ANULADA" | "ACTIVO".</summary>
        public string Status { get; set; } = "";
    }
}
