/*
 * Request and status shapes for a review job over received SRI vouchers for one company, date and
 * voucher type. Fecha is a string in both types, and the status reports how many vouchers were
 * found, new, already present and failed, along with start and end times.
 */
using System;

namespace Entidades.Contracts.Dtos;

public sealed class SriRecibidosRevisionCrearDto
{
    public int CodEmpresa { get; set; }
    public string Fecha { get; set; }
    public string TipoComprobante { get; set; }
    public string IdempotencyKey { get; set; }
}

public sealed class SriRecibidosRevisionEstadoDto
{
    public Guid SolicitudId { get; set; }
    public int CodEmpresa { get; set; }
    public string Fecha { get; set; }
    public string TipoComprobante { get; set; }
    public string Estado { get; set; }
    public bool Creada { get; set; }
    public bool ConflictoActivo { get; set; }
    public int EncontradosSri { get; set; }
    public int Nuevos { get; set; }
    public int YaExistentes { get; set; }
    public int Fallidos { get; set; }
    public string CodigoError { get; set; }
    public string Mensaje { get; set; }
    public DateTime FechaSolicitudUtc { get; set; }
    /// <summary>
    /// FechaInicioUtc and FechaFinUtc are nullable, so a status can lack either time.
    /// </summary>
    public DateTime? FechaInicioUtc { get; set; }
    public DateTime? FechaFinUtc { get; set; }

    /// <summary>
    /// True only for COMPLETADA, COMPLETADA_CON_ALERTAS or FALLIDA, compared case-insensitively, so
    /// "completada" counts as terminal; any other value, including a null Estado, yields false.
    /// </summary>
    public bool EsTerminal =>
        string.Equals(Estado, "COMPLETADA", StringComparison.OrdinalIgnoreCase) ||
        string.Equals(Estado, "COMPLETADA_CON_ALERTAS", StringComparison.OrdinalIgnoreCase) ||
        string.Equals(Estado, "FALLIDA", StringComparison.OrdinalIgnoreCase);
}
