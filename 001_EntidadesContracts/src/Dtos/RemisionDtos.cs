/*
 * Holds the data shapes for remission work: input objects that pair a company code with filters or
 * record codes, and result objects for searches, paged listings, annulment and the invoice-linking
 * circuit. The types have no logic. Every property is a plain auto-property, and the only behavior
 * is default values. These give tables and lists empty instances and give the circuit status
 * strings a preset value, so a newly built result has none of those fields null.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class RemisionPaginadoResultDto
    {
        /// <summary>
        /// Both tables start as new empty instances, so a caller can read Documentos and Metadatos
        /// on a fresh result without a null check.
        /// </summary>
        public GalvefenTablaDto Documentos { get; set; } = new();
        public GalvefenTablaDto Metadatos { get; set; } = new();
    }

    public class RemisionPaginadoBusquedaResultDto
    {
        public GalvefenTablaDto Tabla { get; set; } = new();
        /// <summary>
        /// Stays 0 unless set, which looks the same as a search that found no pages.
        /// </summary>
        public int TotalPaginas { get; set; }
    }

    public class RemisionVinculoTablaDto
    {
        public List<string>? Columnas { get; set; }
        /// <summary>
        /// Each inner list is one row of nullable cells, so any cell may be null. Nothing here ties
        /// a row's length to the number of Columnas.
        /// </summary>
        public List<List<object?>>? Filas { get; set; }
    }

    // ── Anular ──────────────────────────────────────

    public class ResultadoAnularRemisionDto
    {
        public bool Anulada { get; set; }
        public int CodFacturaVinculada { get; set; }
        public string? Mensaje { get; set; }
    }

    // ── Inputs: buscar / detalle ─────────────────

    public class BuscarRemisionInputDto
    {
        public int Codempresa { get; set; }
        public string? Codcliente { get; set; }
        /// <summary>
        /// Both date bounds are optional, so either side of the range may be left open.
        /// </summary>
        public DateTime? Fecdesde { get; set; }
        public DateTime? Fechasta { get; set; }
        public bool SoloPendientes { get; set; }
    }

    public class DetalleRemisionInputDto
    {
        public int Codempresa { get; set; }
        /// <summary>
        /// Remission codes are long, while company and invoice codes are int, and the inputs below
        /// follow the same split.
        /// </summary>
        public long Codremision { get; set; }
    }

    // ── Inputs: vínculos y reportes ─────────────────

    public class ListarPorFacturaInputDto
    {
        public int Codempresa { get; set; }
        public int Codfactura { get; set; }
    }

    public class ReporteFacturacionInputDto
    {
        public int Codempresa { get; set; }
        public DateTime? Fecdesde { get; set; }
        public DateTime? Fechasta { get; set; }
        public string? Codcliente { get; set; }
        public string? SoloEstado { get; set; }
    }

    public class FacturaVinculadaInfoInputDto
    {
        public int Codempresa { get; set; }
        public long Codremision { get; set; }
    }

    // ── Inputs: anular / vincular ───────────────────

    public class AnularRemisionInputDto
    {
        public int Codempresa { get; set; }
        public long Codremision { get; set; }
        public string? Usuario { get; set; }
    }

    public class VincularFacturaInputDto
    {
        public int Codempresa { get; set; }

        public int Codfactura { get; set; }

        /// <summary>
        /// The list is nullable, so null and an empty list are two different states a handler must
        /// cope with. Nothing here prevents duplicate codes.
        /// </summary>
        public List<long>? CodsRemision { get; set; }

        public string? Usuario { get; set; }
    }

    // ── Desvincular por factura ─────────────────────

    public class DesvincularPorFacturaInputDto
    {
        public int Codempresa { get; set; }
        public int Codfactura { get; set; }
    }

    public class RemisionesCircuitoResultDto
    {
        public int Codempresa { get; set; }

        public int Codfactura { get; set; }

        public string OperacionId { get; set; } = "";

        public string Origen { get; set; } = "";

        /// <summary>
        /// Both status strings start as NO_APLICA instead of null or empty, so a result that is
        /// never filled in reports that value.
        /// </summary>
        public string Estado { get; set; } = "NO_APLICA";

        public string EstadoContabilizacion { get; set; } = "NO_APLICA";

        public bool CircuitoCompleto { get; set; }

        public int Vinculadas { get; set; }

        public int Intentos { get; set; }

        /// <summary>
        /// Starts as an empty list, never null, on a new instance.
        /// </summary>
        public List<long> CodsRemision { get; set; } = new();

        public string? Code { get; set; }

        public string? Error { get; set; }

        public bool Retryable { get; set; }

        public DateTime? FechaVinculacionUtc { get; set; }
    }

    public class RemisionesCircuitoConsultaInputDto
    {
        public int Codempresa { get; set; }

        public int Codfactura { get; set; }

        /// <summary>
        /// OperacionId and IdempotencyKey both default to an empty string, not null.
        /// </summary>
        public string OperacionId { get; set; } = "";

        public string IdempotencyKey { get; set; } = "";
    }
}
