/*
 * Holds the dedicated input and result for saving a debit note that comes from a return, together
 * with its receivable document, an optional collection and its accounting entry. The input takes
 * flat detail lines (article, tax code and total) instead of a prebuilt JSON detail, plus a header
 * DTO, receivable fields with defaults, and optional collection and accounting payloads.
 * EsModificacion and CodnotadedebitoExistente mark an update of an existing note. The result
 * reports success or the failing step, an error code, a trace id and a retry flag, along with the
 * assigned debit-note, credit-note and collection codes.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    // ND por devolución (devoluciones): guarda ND + documento asegurable +
    // cobro opcional + contabilización en UNA transacción.

    // --- Entrada dedicada -------------------------------------------------

    public class NotadeDebitoAtomicoInputDto
    {
        // El caller no monta Cabecera.Detalles como JSON: el backend lo
        // serializa. Piezas planas: codarticulo + codimp + total.
        public List<DetalleNotadeDebitoAtomicoLineaDto> Detalles { get; set; } = new();

        public int Codempresa { get; set; }

        // true = actualiza ND/detalle existente (export+documc+contabilización).
        public bool EsModificacion { get; set; }
        public int CodnotadedebitoExistente { get; set; }

        // true = registra cobro (cobrocab+detalle+pagocobro). false = solo ND+documcc.
        public bool CrearCobro { get; set; }

        public int FacturaOrigen { get; set; }

        // origen de la ND para la contabilización:
        //   CREATE_OTRO | UPDATE_OTRO | CREATE_DEVOLUCION (CreateOtroAsync/UpdateOtroAsync/CreateAsync)
        public string TipoOrigen { get; set; } = "";

        /// <summary>
        /// Cabecera and DocumccNDB are non-nullable but have no initializer, so a request that
        /// omits them leaves them null.
        /// </summary>
        public NotadeDebitoDto Cabecera { get; set; }
        public DocumccNDBInputDto DocumccNDB { get; set; }
        /// <summary>
        /// Nullable, which matches the CrearCobro comment above: when no collection is made, only
        /// the note and its receivable document are written.
        /// </summary>
        public CobroNDBInputDto? CobroOpcional { get; set; }
        public ContabilizacionStandaloneInputDto? Contabilizacion { get; set; }
    }

    public class DetalleNotadeDebitoAtomicoLineaDto
    {
        public string codarticulo { get; set; } = "";
        public string codimp { get; set; } = "";
        /// <summary>
        /// Amounts here are double, so they are binary floating point, unlike the decimal amounts
        /// used in the credit-note contracts.
        /// </summary>
        public double total { get; set; }
    }

    // Campos de documcc que rellena el cliente.
    public class DocumccNDBInputDto
    {
        public DateTime fecemis { get; set; }
        public DateTime fecvenc { get; set; }
        public string codcliente { get; set; } = "";
        public string codvendedor { get; set; } = "";
        public double totalexento { get; set; }
        public double totalimponible { get; set; }
        public double porcimp { get; set; }
        public double totalimpuesto { get; set; }
        public double totalneto { get; set; }
        public double saldo { get; set; }
        public string numeroplanillaexp { get; set; } = "";
        /// <summary>
        /// status defaults to PEN and descripcion to a fixed text, so a client that does not send
        /// them gets these values.
        /// </summary>
        public string status { get; set; } = "PEN";
        public string numerocontrol { get; set; } = "";
        public string numerocomp { get; set; } = "";
        public string descripcion { get; set; } = "Cobro de recargos";
        public string codimp { get; set; } = "";
        public string impuestostring { get; set; } = "";
        public string nroautorizacion { get; set; } = "";
        public string codcorrelativo { get; set; } = "";
    }

    public class CobroNDBInputDto
    {
        public string codcliente { get; set; } = "";
        public string codvendedor { get; set; } = "";
        public DateTime fecha { get; set; }
        public double montototal { get; set; }
        public string descripcion { get; set; } = "Cruce de Nota de Debito con Factura por Devolucion";
        /// <summary>
        /// anulado is an int flag that defaults to 0.
        /// </summary>
        public int anulado { get; set; }
    }

    // --- Resultado dedicado -----------------------------------------------

    public class NotadeDebitoAtomicoResultDto
    {
        public bool Success { get; set; }
        public string? PasoQueFallo { get; set; }
        public string? Error { get; set; }
        public string? Code { get; set; }
        public string? TraceId { get; set; }
        public bool Retryable { get; set; }
        public int CodnotadedebitoAsignado { get; set; }
        public int CodnotacreditoAsignado { get; set; }
        public int CodcobroAsignado { get; set; }
        /// <summary>
        /// Nullable, so a result can come back without an accounting outcome.
        /// </summary>
        public ContabilizacionResultDto? Contabilizacion { get; set; }
    }
}
