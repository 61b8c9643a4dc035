/*
 * Contracts for crossing receivables against payables between a client and a supplier. They cover
 * a relation pairing the two parties, an atomic cross input with per-side document details, an
 * annulment input, and result objects for both operations. Results report success, error text and
 * code, a trace id, a Retryable flag, the step that failed and the numbers produced. Both inputs
 * carry ClaveIdempotencia, and the results expose Replayed or YaAnulado. Only the relation type
 * computes anything, in two display strings.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class CruceCuentasRelacionDto
    {
        public int Codempresa { get; set; }
        public string? Codcliente { get; set; }
        public string? Cliente { get; set; }
        public string? RucCliente { get; set; }
        public string? Codproveedor { get; set; }
        public string? Proveedor { get; set; }
        public string? RucProveedor { get; set; }
        public string? Observacion { get; set; }
        
        // Propiedades denormalizadas opcionales útiles para UI management
        public string? ClienteDisplay => !string.IsNullOrWhiteSpace(RucCliente) ? $"{Codcliente} - {Cliente} (RUC ref.: {RucCliente})" : $"{Codcliente} - {Cliente}";
        /// <summary>
        /// Built like ClienteDisplay. With Codproveedor "P7", Proveedor "Sur" and RucProveedor "99"
        /// it yields "P7 - Sur (RUC ref.: 99)". A null, empty or blank RUC drops the parenthesis
        /// and gives "P7 - Sur". A null code or name renders as empty text, so the result is never
        /// null despite the string? type.
        /// </summary>
        public string? ProveedorDisplay => !string.IsNullOrWhiteSpace(RucProveedor) ? $"{Codproveedor} - {Proveedor} (RUC ref.: {RucProveedor})" : $"{Codproveedor} - {Proveedor}";
    }

    public class CruceCuentasAtomicoInputDto
    {
        public int Codempresa { get; set; }
        /// <summary>
        /// Non-nullable DateTime, so an unset fecha is DateTime.MinValue.
        /// </summary>
        public System.DateTime fecha { get; set; }
        public string? descripcion { get; set; }
        public string? codproveedor { get; set; }
        public string? codcliente { get; set; }
        /// <summary>
        /// The two amounts are separate members; nothing here requires montoCxP to equal montoCxC
        /// or to match the detail sums.
        /// </summary>
        public decimal montoCxP { get; set; }
        public decimal montoCxC { get; set; }
        public string? ClaveIdempotencia { get; set; }
        /// <summary>
        /// Each detail entry names a document by tipodoc and numerodoc plus an int numero, with the
        /// amount applied in montoabono.
        /// </summary>
        public List<CruceCuentasDetalleDto> DetallesCxC { get; set; } = new();
        public List<CruceCuentasDetalleDto> DetallesCxP { get; set; } = new();
    }

    public class CruceCuentasDetalleDto
    {
        public string? tipodoc { get; set; }
        public string? numerodoc { get; set; }
        public int numero { get; set; }
        public decimal montoabono { get; set; }
    }

    public class CruceCuentasAtomicoResultDto
    {
        public bool Success { get; set; }
        public string? Error { get; set; }
        public string? Code { get; set; }
        public string? TraceId { get; set; }
        public bool Retryable { get; set; }
        public string? PasoQueFallo { get; set; }
        /// <summary>
        /// Codcruce, Codpago, Codcobro and NumeroComprobante are plain ints, so an unset value
        /// reads as 0.
        /// </summary>
        public int Codcruce { get; set; }
        public int Codpago { get; set; }
        public int Codcobro { get; set; }
        public int NumeroComprobante { get; set; }
        public bool Replayed { get; set; }
    }

    public class CruceCuentasAnularInputDto
    {
        public int Codempresa { get; set; }
        public int Codcruce { get; set; }
        public System.DateTime FechaAnulacion { get; set; }
        public string? Motivo { get; set; }
        public string? ClaveIdempotencia { get; set; }
    }

    public class CruceCuentasAnularResultDto
    {
        public bool Success { get; set; }
        public string? Error { get; set; }
        public string? Code { get; set; }
        public string? TraceId { get; set; }
        public bool Retryable { get; set; }
        public string? PasoQueFallo { get; set; }
        public int Codcruce { get; set; }
        public int NumeroComprobanteReverso { get; set; }
        public bool YaAnulado { get; set; }
    }
}
