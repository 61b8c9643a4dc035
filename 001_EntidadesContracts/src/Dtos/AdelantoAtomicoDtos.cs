/*
 * Request and result shapes for atomic advance operations: create, void and edit, plus recovery of
 * an already executed operation by its idempotency key. Create and void inputs inherit
 * IdempotencyKey from a shared abstract base, and the edit input extends the create input, adding
 * only the advance number. The three results share one layout: success flag, echoed key, error,
 * code, trace id, retry flag, failed step, header and advance number. The last two classes
 * describe auxiliary rows tied to a provider.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public abstract class AdelantoAtomicoBaseDto
    {
        /// <summary>
        /// Defaults to an empty string rather than null, and every derived input inherits this
        /// default.
        /// </summary>
        public string IdempotencyKey { get; set; } = "";
    }

    public class AdelantoAtomicoInputDto : AdelantoAtomicoBaseDto
    {
        public int Codempresa { get; set; }
        public string? Tipo { get; set; }
        public DateTime fecha { get; set; }
        public DateTime fechaCheque { get; set; }
        /// <summary>"yyyy-MM-dd" (si viene vacío, se usa fechaCheque).</summary>
        public string? fechaChequeStr { get; set; }
        public double monto { get; set; }
        public string? descripcion { get; set; }
        public string? vaucher { get; set; }
        public string? tarjeta { get; set; }
        public string? lote { get; set; }
        public string? codcli { get; set; }
        public string? codvendedor { get; set; }
        public string? sucursal { get; set; }
        /// <summary>
        /// Only codruta starts as an empty string; the other optional strings in this input start
        /// as null.
        /// </summary>
        public string? codruta { get; set; } = "";
        public string? guia { get; set; }
        public string? tipoPago { get; set; }
        public string? codcaja { get; set; }
        public string? codcuenta { get; set; }
        public string? bancoTarj { get; set; }
        public bool tarjetaDebito { get; set; }
        public int codarqueo { get; set; }
        /// <summary>Filas auxiliares; null = sin auxiliares.</summary>
        public List<AdelantoAuxItemDto>? Auxiliares { get; set; }
        public string? Usuario { get; set; }
        public string? Pc { get; set; }
    }

    /// <summary>
    /// Carries only Registro, Guia and Valor; unlike AdelantoAuxAgregarDto it has no provider,
    /// advance code or company fields.
    /// </summary>
    public class AdelantoAuxItemDto
    {
        public int Registro { get; set; }
        public string? Guia { get; set; }
        /// <summary>
        /// Valor is decimal while the input's monto is double, so totals across both need a
        /// conversion.
        /// </summary>
        public decimal Valor { get; set; }
    }

    public class AdelantoAtomicoResultDto
    {
        public bool Success { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public string? Error { get; set; }
        public string? Code { get; set; }
        public string? TraceId { get; set; }
        public bool Retryable { get; set; }
        public string? PasoQueFallo { get; set; }
        public int Header { get; set; }
        public int NumeroAdel { get; set; }
    }

    public class AdelantoAnularInputDto : AdelantoAtomicoBaseDto
    {
        public int Codempresa { get; set; }
        public string? Tipo { get; set; }
        public int NumeroAdel { get; set; }
        public string? Usuario { get; set; }
        public string? Pc { get; set; }
        public string? Motivo { get; set; }
    }

    public class AdelantoAnularResultDto
    {
        public bool Success { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public string? Error { get; set; }
        public string? Code { get; set; }
        public string? TraceId { get; set; }
        public bool Retryable { get; set; }
        public string? PasoQueFallo { get; set; }
        public int Header { get; set; }
        public int NumeroAdel { get; set; }
    }

    /// <summary>
    /// Inherits every create field, including IdempotencyKey and Auxiliares, so an edit request
    /// carries the full advance plus the number of the one being edited.
    /// </summary>
    public class AdelantoEditarInputDto : AdelantoAtomicoInputDto
    {
        public int NumeroAdel { get; set; }
    }

    public class AdelantoEditarResultDto
    {
        public bool Success { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public string? Error { get; set; }
        public string? Code { get; set; }
        public string? TraceId { get; set; }
        public bool Retryable { get; set; }
        public string? PasoQueFallo { get; set; }
        public int Header { get; set; }
        public int NumeroAdel { get; set; }
    }

    /// <summary>Resultado de una operación atómica ya ejecutada, recuperado por su
    /// clave de idempotencia.</summary>
    public class AdelantoOperacionRecuperadaDto
    {
        public bool Success { get; set; }
        public string IdempotencyKey { get; set; } = "";
        /// <summary>
        /// TipoOperacion and TipoAdelanto are plain strings, so one recovered shape serves every
        /// operation kind.
        /// </summary>
        public string? TipoOperacion { get; set; }
        public int Header { get; set; }
        public int NumeroAdel { get; set; }
        public string? Error { get; set; }
        public string? TipoAdelanto { get; set; }
    }

    /// <summary>
    /// Auxiliary row keyed by advance code and registro, with provider code, decimal amount and
    /// guide for one company.
    /// </summary>
    public class AdelantoAuxAgregarDto
    {
        public int codadelanto { get; set; }
        public string? codproveedor { get; set; }
        public decimal valor { get; set; }
        public string? guia { get; set; }
        public int codempresa { get; set; }
        public int registro { get; set; }
    }

    public class AdelantoAuxFilaDto
    {
        /// <summary>Nombre del proveedor ligado al auxiliar; null cuando no se encuentra.</summary>
        public string? Nombre { get; set; }
        public decimal  Valor  { get; set; }
    }
}
