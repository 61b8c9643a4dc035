/*
 * Outcome of a catalog import: how many rows were inserted and how many skipped, plus error
 * details when it fails.
 */
namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Resultado operacional de catálogos importados por empaque online/offline.
    /// </summary>
    public class ImportarCatalogoResultDto
    {
        public bool Success { get; set; }
        public int Insertados { get; set; }
        public int Omitidos { get; set; }
        /// <summary>
        /// Defaults to -1, so a result with no failing row recorded never points at row 0.
        /// </summary>
        public int FilaQueFallo { get; set; } = -1;

        public string? Error { get; set; }
        public string? Code { get; set; }
        public string? TraceId { get; set; }
        public bool Retryable { get; set; }
    }
}
