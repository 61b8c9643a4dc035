/*
 * Data shapes for reconciling received SRI vouchers against the database: a per-day summary,
 * per-voucher detail, failed-download records, and request/result pairs for downloading one
 * voucher by access key. Both download requests carry the same three fields (company, access key
 * and IdempotencyKey), and each request type pairs with its own result type.
 */
using System;

namespace Entidades.Contracts.Dtos;

public sealed class SriCuadreRecibidoDiaDto
{
    public DateTime Fecha { get; set; }
    public string TipoSri { get; set; }
    public string Estado { get; set; }
    public bool TxtObtenido { get; set; }
    public int DelSri { get; set; }
    public int Descargados { get; set; }
    /// <summary>
    /// DelSri, Descargados, Faltan and DifMonto are separate integer fields; nothing in this type
    /// derives one from another.
    /// </summary>
    public int Faltan { get; set; }
    public int DifMonto { get; set; }
    /// <summary>
    /// TotalTxt and TotalBd are decimal amounts that are carried side by side.
    /// </summary>
    public decimal TotalTxt { get; set; }
    public decimal TotalBd { get; set; }
    public int Intentos { get; set; }
    /// <summary>
    /// A plain DateTime, so the type does not enforce the UTC in its name; the Kind depends on
    /// whoever sets it.
    /// </summary>
    public DateTime ActualizadoUtc { get; set; }
}

public sealed class SriCuadreRecibidoDetalleDto
{
    public string RucEmisor { get; set; }
    public string RazonSocialEmisor { get; set; }
    public string SerieComprobante { get; set; }
    /// <summary>
    /// Nullable, so a detail row can omit the emission date.
    /// </summary>
    public DateTime? FechaEmision { get; set; }
    public decimal ImporteTotal { get; set; }
    public string ClaveAcceso { get; set; }
    public bool Descargado { get; set; }
    public string Destino { get; set; }
}

public sealed class SriRecibidosFallidoDto
{
    public long Id { get; set; }
    public string ClaveAcceso { get; set; }
    /// <summary>
    /// Nullable, so a failure record need not point at a row.
    /// </summary>
    public int? Fila { get; set; }
    public string Motivo { get; set; }
    public bool Reintentable { get; set; }
    public int Intentos { get; set; }
    public string Estado { get; set; }
    /// <summary>
    /// PrimerFalloUtc and UltimoIntentoUtc are non-nullable; RecuperadoUtc and ProximoReintentoUtc
    /// below stay null until assigned.
    /// </summary>
    public DateTime PrimerFalloUtc { get; set; }
    public DateTime UltimoIntentoUtc { get; set; }
    public DateTime? RecuperadoUtc { get; set; }
    public string RecuperadoPor { get; set; }
    public string RucEmisor { get; set; }
    public string RazonSocialEmisor { get; set; }
    public string SerieComprobante { get; set; }
    public decimal ImporteTotal { get; set; }
    public DateTime? ProximoReintentoUtc { get; set; }
}

public sealed class SriCuadreDescargarClaveDto
{
    public int CodEmpresa { get; set; }
    public string ClaveAcceso { get; set; }
    public string IdempotencyKey { get; set; }
}

public sealed class SriCuadreDescargarClaveResultDto
{
    public Guid SolicitudId { get; set; }
    /// <summary>
    /// A bool returned next to SolicitudId and a text Estado and Mensaje; the request id is a Guid.
    /// </summary>
    public bool Creada { get; set; }
    public string Estado { get; set; }
    public string Mensaje { get; set; }
}

public sealed class SriRecibidoDescargarPorClaveDto
{
    public int CodEmpresa { get; set; }
    public string ClaveAcceso { get; set; }
    public string IdempotencyKey { get; set; }
}

public sealed class SriRecibidoDescargarPorClaveResultDto
{
    public string Estado { get; set; }
    public string Mensaje { get; set; }
    public string Numero { get; set; }
    public string Emisor { get; set; }
    public string RucEmisor { get; set; }
    public decimal Total { get; set; }
    public DateTime? FechaEmision { get; set; }
    /// <summary>
    /// Strings that remain null unless the server sets them; Total is a non-nullable decimal, and
    /// FechaEmision is nullable.
    /// </summary>
    public string YaRegistradoEn { get; set; }
    public string XmlAutorizado { get; set; }
}
