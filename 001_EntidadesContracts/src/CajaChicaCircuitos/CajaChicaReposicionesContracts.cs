/*
 * Contracts for replenishing a petty-cash fund: the stored replenishment with its lines, the
 * request that builds one from spent movements, authorization by condition hash, cancellation, and
 * a request-for-cancellation workflow. Money comes either from a bank account or from another cash
 * fund. For that reason the account, the source fund and the movement ids of each side are
 * optional fields.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.CajaChicaCircuitos;

/// <summary>
/// Stored replenishment. MontoTotal sits beside Detalles, whose lines hold the per-expense
/// MontoAplicado amounts.
/// </summary>
public class CajaChicaReposicionDto
{
    public long IdReposicion { get; set; }
    public int Codempresa { get; set; }
    public string Codcaja { get; set; } = "";
    public int Nivel { get; set; }
    public string Estado { get; set; } = "";
    /// <summary>
    /// Holds origin codes such as CajaChicaReposicionOrigenFondos.Banco ("BAN") or Caja ("CAJ").
    /// </summary>
    public string OrigenFondos { get; set; } = "";
    /// <summary>
    /// Declared nullable yet starts as "", so readers may see either value for an unused origin.
    /// </summary>
    public string? Codcuentabancaria { get; set; } = "";
    public string? CodcajaOrigen { get; set; } = "";
    /// <summary>
    /// Three nullable movement ids: bank, source fund and target fund. Which ones are set depends
    /// on the origin.
    /// </summary>
    public int? CodmovimientoBanco { get; set; }
    public int? CodmovimientoCajaOrigen { get; set; }
    public int? CodmovimientoCaja { get; set; }
    public int PoliticaVersion { get; set; }
    /// <summary>
    /// Nullable, so a replenishment can exist without an authorization id.
    /// </summary>
    public long? IdAutorizacion { get; set; }
    public decimal MontoTotal { get; set; }
    public DateTime Fecha { get; set; }
    public string Descripcion { get; set; } = "";
    public string Solicitante { get; set; } = "";
    public string UsuarioAplica { get; set; } = "";
    public DateTime? FechaAplica { get; set; }
    public string UsuarioAnula { get; set; } = "";
    public DateTime? FechaAnula { get; set; }
    public string MotivoAnula { get; set; } = "";
    /// <summary>
    /// A Guid that defaults to Guid.Empty when not set.
    /// </summary>
    public Guid IdOperacionLogica { get; set; }
    public List<CajaChicaReposicionDetalleDto> Detalles { get; set; } = new();
}

/// <summary>
/// One line links a replenishment to a single expense movement by CodmovimientoGasto, with the
/// amount applied to it.
/// </summary>
public class CajaChicaReposicionDetalleDto
{
    public long IdReposicion { get; set; }
    public int Codempresa { get; set; }
    public int CodmovimientoGasto { get; set; }
    public decimal MontoAplicado { get; set; }
    public string Codcaja { get; set; } = "";
    public string Estado { get; set; } = "";
}

/// <summary>
/// Request line: the expense movement and the amount to apply to it.
/// </summary>
public class CajaChicaReposicionLineaInputDto
{
    public int CodmovimientoGasto { get; set; }
    public decimal MontoAplicar { get; set; }
}

/// <summary>
/// Fecha is not nullable, so an omitted date holds DateTime.MinValue. Lineas starts empty.
/// </summary>
public class CajaChicaReposicionInputDto
{
    public int Codempresa { get; set; }
    public string IdempotencyKey { get; set; } = "";
    public string Codcaja { get; set; } = "";
    public string OrigenFondos { get; set; } = "";
    public string? Codcuentabancaria { get; set; } = "";
    public string? CodcajaOrigen { get; set; } = "";
    public DateTime Fecha { get; set; }
    public string Descripcion { get; set; } = "";
    public List<CajaChicaReposicionLineaInputDto> Lineas { get; set; } = new();
    public string Codruta { get; set; } = "";
}

public class CajaChicaReposicionAutorizarInputDto
{
    public int Codempresa { get; set; }
    public long IdReposicion { get; set; }
    public string IdempotencyKey { get; set; } = "";
    public string HashCondicionesEsperado { get; set; } = "";
}

public class CajaChicaReposicionAnularInputDto
{
    public int Codempresa { get; set; }
    public long IdReposicion { get; set; }
    public string IdempotencyKey { get; set; } = "";
    public string Motivo { get; set; } = "";
}

/// <summary>
/// Voucher fields and movement ids are nullable, so a rejected request can leave them empty instead
/// of showing zeros.
/// </summary>
public class CajaChicaReposicionResultDto
{
    public bool Success { get; set; }
    public bool Retryable { get; set; }
    public string IdempotencyKey { get; set; } = "";
    public string Error { get; set; } = "";
    public string Code { get; set; } = "";
    public string TraceId { get; set; } = "";
    public string PasoQueFallo { get; set; } = "";
    public long IdReposicion { get; set; }
    public string Estado { get; set; } = "";
    public decimal MontoTotal { get; set; }
    public int? CodmovimientoCaja { get; set; }
    public int? CodmovimientoBanco { get; set; }
    public int? CodmovimientoCajaOrigen { get; set; }
    public int? ComprobanteNumero { get; set; }
    public int? ComprobanteMes { get; set; }
    public int? ComprobanteAnio { get; set; }
}

/// <summary>Estado visible de la solicitud operativa.</summary>
public class CajaChicaSolicitudAnulacionDto
{
    public long Id { get; set; }
    public int Codempresa { get; set; }
    public string Codcaja { get; set; } = "";
    public long IdReposicion { get; set; }
    public string Solicitante { get; set; } = "";
    public string Destinatario { get; set; } = "";
    public DateTime FechaSolicitud { get; set; }
    public string Motivo { get; set; } = "";
    public string Estado { get; set; } = "";
    public DateTime? FechaResuelve { get; set; }
    public string UsuarioResuelve { get; set; } = "";
    public string MotivoRechazo { get; set; } = "";
}

/// <summary>
/// PuedeAnular and PuedeSolicitar are separate flags, so a caller may be allowed to request a
/// cancellation without cancelling directly. Solicitud is null when no request exists.
/// </summary>
public class CajaChicaReposicionAnulacionEstadoDto
{
    public long IdReposicion { get; set; }
    public bool PuedeAnular { get; set; }
    public bool PuedeSolicitar { get; set; }
    public CajaChicaSolicitudAnulacionDto? Solicitud { get; set; }
    public string Motivo { get; set; } = "";
}

public class CajaChicaSolicitudAnulacionInputDto
{
    public int Codempresa { get; set; }
    public long IdReposicion { get; set; }
    public string IdempotencyKey { get; set; } = "";
    public string Motivo { get; set; } = "";
}

/// <summary>
/// Same result envelope as the other circuits, with a nullable request payload.
/// </summary>
public class CajaChicaSolicitudAnulacionResultDto
{
    public bool Success { get; set; }
    public bool Retryable { get; set; }
    public CajaChicaSolicitudAnulacionDto? Solicitud { get; set; }
    public string IdempotencyKey { get; set; } = "";
    public string Error { get; set; } = "";
    public string Code { get; set; } = "";
    public string TraceId { get; set; } = "";
    public string PasoQueFallo { get; set; } = "";
}
