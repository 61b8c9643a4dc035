/*
 * Data contracts for the petty-cash path of payment orders: a classification of one order, an
 * input that replaces its header and lines together, an operation input keyed by company and
 * order, and a result that those operations return. Each write input carries an IdempotencyKey,
 * and the operation input also carries HashCondicionesEsperado, a string the caller supplies next
 * to the classification's HashCondiciones. No type here compares or validates these values.
 */
using Entidades.Contracts.Dtos;
using System.Collections.Generic;

namespace Entidades.Contracts.CajaChicaCircuitos.A;

/// <summary>
/// Read view of how an order is classified for petty cash. Decision, Codigo and Mensaje are plain
/// strings that default to empty rather than null.
/// </summary>
public class OrdenPagoCajaChicaClasificacionDto
{
    public int Codempresa { get; set; }
    public int Codorden { get; set; }
    public string Codcaja { get; set; } = "";
    public string EstadoOrden { get; set; } = "";
    public bool EsCajaChica { get; set; }
    public int Nivel { get; set; }
    public bool RequiereAutorizacion { get; set; }
    public bool TieneAutorizacionVigente { get; set; }
    public bool EsHistoricaConEgreso { get; set; }
    public string Decision { get; set; } = "";
    public string Codigo { get; set; } = "";
    public string Mensaje { get; set; } = "";
    public string HashCondiciones { get; set; } = "";
}

/// <summary>Reemplaza cabecera y líneas en un único contrato operativo.</summary>
public class OrdenPagoCajaChicaModificarInputDto
{
    public int Codempresa { get; set; }
    public int Codorden { get; set; }
    /// <summary>
    /// The key defaults to an empty string, and nothing in this type enforces a value.
    /// </summary>
    public string IdempotencyKey { get; set; } = "";
    /// <summary>Conserva opcionales ausentes para no borrar datos.</summary>
    public OrdenPagoAgregarInputDto? Cabecera { get; set; }
    /// <summary>
    /// Detalles starts as an empty list and is never null by default, so an input with no lines
    /// still carries a list.
    /// </summary>
    public List<DetalleOrdenPagoAgregarInputDto> Detalles { get; set; } = new();
}

/// <summary>
/// Input shared by single-order operations. Motivo and Codruta are free strings that default to
/// empty.
/// </summary>
public class OrdenPagoCajaChicaOperacionInputDto
{
    public int Codempresa { get; set; }
    public int Codorden { get; set; }
    /// <summary>Fecha de declaración; requerida para pagos atómicos.</summary>
    public System.DateTime? FechaPago { get; set; }
    public string IdempotencyKey { get; set; } = "";
    public string HashCondicionesEsperado { get; set; } = "";
    public string Motivo { get; set; } = "";
    public string Codruta { get; set; } = "";
}

/// <summary>
/// Success and Retryable are independent flags, so a failure can be marked retryable or not.
/// PasoQueFallo names the failing step as text.
/// </summary>
public class OrdenPagoCajaChicaResultDto
{
    public bool Success { get; set; }
    public bool Retryable { get; set; }
    public string IdempotencyKey { get; set; } = "";
    public string Error { get; set; } = "";
    public string Code { get; set; } = "";
    public string TraceId { get; set; } = "";
    public string PasoQueFallo { get; set; } = "";
    public int Codempresa { get; set; }
    public int Codorden { get; set; }
    public string Codcaja { get; set; } = "";
    public string EstadoOrden { get; set; } = "";
    public string Decision { get; set; } = "";
    public int Nivel { get; set; }
    public int PoliticaVersion { get; set; }
    public bool RequiereAutorizacion { get; set; }
    public int Codmovimiento { get; set; }
    /// <summary>
    /// Nullable, so "no authorization consumed" is kept apart from an id of zero.
    /// </summary>
    public System.Nullable<long> IdAutorizacionConsumida { get; set; }
    public int AutorizacionesInvalidadas { get; set; }
    public int NumeroComprobante { get; set; }
    public int NumeroReverso { get; set; }
    public decimal MontoBruto { get; set; }
    public decimal MontoNeto { get; set; }
    /// <summary>
    /// Warnings start as an empty list, not null.
    /// </summary>
    public List<CajaChicaAdvertenciaDto> Advertencias { get; set; } = new();
}
