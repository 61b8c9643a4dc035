/*
 * Request and response for adding a payment order in one call, a flat payment-order record, and a
 * generic table result.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    // RPC 73: OrdenPagoAgregarAtomico
    public class OrdenPagoAtomicoInputDto
    {
        /// <summary>
        /// Cabecera has no initializer and stays null unless set, while Detalles starts as an empty
        /// list.
        /// </summary>
        public int Codempresa { get; set; }
        public OrdenPagoAgregarInputDto Cabecera { get; set; }
        public List<DetalleOrdenPagoAgregarInputDto> Detalles { get; set; } = new();
    }

    /// <summary>
    /// Besides the error fields, the result returns both the new Codorden and a Codmovimiento.
    /// Unlike the purchase-order results it has no SqlNumber.
    /// </summary>
    public class OrdenPagoAtomicoResultDto
    {
        public bool Success { get; set; }
        public string IdempotencyKey { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
        public int Codorden { get; set; }
        public int Codmovimiento { get; set; }
    }

    /// <summary>
    /// Flat payment-order record with double amounts and strings defaulting to "". Top1Found is a
    /// plain flag stored next to the record's fields.
    /// </summary>
    public class OrdenPagoDto
    {
        public int codorden { get; set; }
        public DateTime fecha { get; set; }
        public DateTime fechapago { get; set; }
        public string status { get; set; } = "";
        public int codmovimiento { get; set; }
        public double monto { get; set; }
        public string codbeneficiario { get; set; } = "";
        public string descripcion { get; set; } = "";
        public double montoretencion { get; set; }
        public double montomenosretencion { get; set; }
        public double montoiva { get; set; }
        public string codtipo { get; set; } = "";
        public string codcuentabancaria { get; set; } = "";
        public string codcaja { get; set; } = "";
        public string codcuentaingresoegreso { get; set; } = "";
        public string codimp { get; set; } = "";
        public int codempresa { get; set; }
        public int nrocheque { get; set; }
        public DateTime fechaAutoriza { get; set; }
        public string usuarioAutoriza { get; set; } = "";
        public bool Top1Found { get; set; }
    }

    /// <summary>
    /// Generic table with column names and rows of untyped values. Both lists start empty rather
    /// than null.
    /// </summary>
    public class OrdenPagoTablaDto
    {
        public List<string> Columnas { get; set; } = new();
        public List<List<object>> Filas { get; set; } = new();
    }
}
