/*
 * Defines the request and response shapes for platform administration. These cover availability
 * and bootstrap checks, an elevation request with user, password and TOTP code that returns a
 * token with its UTC expiry, and the catalog of databases and companies. They also cover
 * connection tests, licence billing state, service settings, audit rows, and company creation or
 * registration. Each type is a sealed property bag with no behaviour. Members initialised with
 * null! are non-nullable strings that the caller or deserializer must fill, while string? members
 * may stay null.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos;

public sealed class PlatformAvailabilityDto
{
    public bool Disponible { get; set; }
    public bool RequiereBootstrap { get; set; }
    public bool BootstrapHabilitado { get; set; }
    public string? Motivo { get; set; }
}

/// <summary>
/// Unlike the elevation request, bootstrap carries both a TotpSecret and a TotpCode, plus a
/// BootstrapKey; all five strings start as null!, so each must be set before use.
/// </summary>
public sealed class PlatformBootstrapRequestDto
{
    public string BootstrapKey { get; set; } = null!;
    public string Usuario { get; set; } = null!;
    public string Password { get; set; } = null!;
    public string TotpSecret { get; set; } = null!;
    public string TotpCode { get; set; } = null!;
}

public sealed class PlatformElevateRequestDto
{
    public string Usuario { get; set; } = null!;
    public string Password { get; set; } = null!;
    public string TotpCode { get; set; } = null!;
}

/// <summary>
/// Token and Administrador are nullable, but ExpiresAtUtc is a plain DateTime, so it reads as
/// default(DateTime) whenever no value is assigned.
/// </summary>
public sealed class PlatformElevationResponseDto
{
    public bool Success { get; set; }
    public string? Error { get; set; }
    public string? Token { get; set; }
    public DateTime ExpiresAtUtc { get; set; }
    public string? Administrador { get; set; }
}

/// <summary>
/// Exposes only the TieneConexionCifrada flag, not a connection string. UltimaPruebaOk is a
/// nullable bool, so it can be true, false or null, and EmpresasRegistradas is a count.
/// </summary>
public sealed class PlatformBaseDto
{
    public int BaseDatosId { get; set; }
    public string Alias { get; set; } = null!;
    public string Servidor { get; set; } = null!;
    public string BaseDatos { get; set; } = null!;
    public bool TieneConexionCifrada { get; set; }
    public bool Activo { get; set; }
    public DateTime? UltimaPrueba { get; set; }
    public bool? UltimaPruebaOk { get; set; }
    public string? ApiBaseUrl { get; set; }
    public int EmpresasRegistradas { get; set; }
}

/// <summary>
/// Ambiente is a byte here and in the save request, while the creation and registration inputs
/// below carry it as an int.
/// </summary>
public sealed class PlatformEmpresaDto
{
    public int EmpresaId { get; set; }
    public int BaseDatosId { get; set; }
    public int CodEmpresa { get; set; }
    public string Alias { get; set; } = null!;
    public string? Ruc { get; set; }
    public string? Nombre { get; set; }
    public byte Ambiente { get; set; }
    public bool Activo { get; set; }
    public string? AliasBase { get; set; }
    public string BaseDatos { get; set; } = null!;
}

/// <summary>
/// Both catalog lists start empty, so a snapshot with no rows can be iterated without a null check.
/// </summary>
public sealed class PlatformCatalogSnapshotDto
{
    public List<PlatformBaseDto> Bases { get; set; } = new();
    public List<PlatformEmpresaDto> Empresas { get; set; } = new();
}

/// <summary>
/// Servidor, BaseDatos and ConnectionString are all nullable, so a request may leave any of them
/// unset; Activo defaults to true when the field is omitted.
/// </summary>
public sealed class PlatformSaveBaseRequestDto
{
    public int BaseDatosId { get; set; }
    public string Alias { get; set; } = null!;
    public string? Servidor { get; set; }
    public string? BaseDatos { get; set; }
    public string? ConnectionString { get; set; }
    public string? ApiBaseUrl { get; set; }
    public bool Activo { get; set; } = true;
}

/// <summary>
/// Uses the same nullable connection fields as the save request, plus BaseDatosId; the result
/// reports TieneTablaEmpresa separately from the EmpresasEncontradas count.
/// </summary>
public sealed class PlatformConnectionTestRequestDto
{
    public int BaseDatosId { get; set; }
    public string? Servidor { get; set; }
    public string? BaseDatos { get; set; }
    public string? ConnectionString { get; set; }
}

public sealed class PlatformConnectionTestResultDto
{
    public bool Success { get; set; }
    public string? Error { get; set; }
    public string? Servidor { get; set; }
    public string? BaseDatos { get; set; }
    public int EmpresasEncontradas { get; set; }
    public bool TieneTablaEmpresa { get; set; }
}

/// <summary>
/// YaRegistrada and the nullable AliasActual let a discovered company be set against an existing
/// catalog entry.
/// </summary>
public sealed class PlatformDiscoveredCompanyDto
{
    public int CodEmpresa { get; set; }
    public string Nombre { get; set; } = null!;
    public string? Ruc { get; set; }
    public bool YaRegistrada { get; set; }
    public string? AliasActual { get; set; }
}

/// <summary>
/// Ambiente defaults to 1 and Activo to true when these fields are not supplied; EmpresaId and
/// BaseDatosId default to zero.
/// </summary>
public sealed class PlatformSaveEmpresaRequestDto
{
    public int EmpresaId { get; set; }
    public int BaseDatosId { get; set; }
    public int CodEmpresa { get; set; }
    public string Alias { get; set; } = null!;
    public byte Ambiente { get; set; } = 1;
    public bool Activo { get; set; } = true;
}

/// <summary>
/// Joins company identity with its billing fields. Every billing field except EstadoCobranza is
/// nullable, and TieneLicencia is a separate flag.
/// </summary>
public sealed class PlatformEmpresaLicenciaDto
{
    public int EmpresaId { get; set; }
    public int CodEmpresa { get; set; }
    public string Alias { get; set; } = null!;
    public string? Nombre { get; set; }
    public string AliasBase { get; set; } = null!;
    public byte EstadoCobranza { get; set; }
    public decimal? SaldoPendiente { get; set; }
    public DateTime? FechaVencimiento { get; set; }
    public int? DiasGracia { get; set; }
    public string? MensajeOverride { get; set; }
    public string? Nota { get; set; }
    public DateTime? FechaEstadoUtc { get; set; }
    public string? UsuarioEstado { get; set; }
    public bool TieneLicencia { get; set; }
}

/// <summary>
/// Carries the same billing fields as the licence view, keyed only by EmpresaId.
/// </summary>
public sealed class PlatformSaveLicenciaRequestDto
{
    public int EmpresaId { get; set; }
    public byte EstadoCobranza { get; set; }
    public decimal? SaldoPendiente { get; set; }
    public DateTime? FechaVencimiento { get; set; }
    public int? DiasGracia { get; set; }
    public string? MensajeOverride { get; set; }
    public string? Nota { get; set; }
}

/// <summary>
/// EsSecreto and TieneValor are independent of Valor, which is nullable, so an entry can report
/// that a value exists while Valor itself is null.
/// </summary>
public sealed class PlatformServicioConfigDto
{
    public string Clave { get; set; } = null!;
    public string? Valor { get; set; }
    public string? Nota { get; set; }
    public bool EsSecreto { get; set; }
    public bool TieneValor { get; set; }
}

public sealed class PlatformServicioConfigUpdateDto
{
    public string Clave { get; set; } = null!;
    public string? Valor { get; set; }
}

/// <summary>
/// Records one audit row with the platform administrator, the commercial user and the origin base
/// alias, company code and byte channel. It adds the action, entity, success flag and optional
/// correlation id.
/// </summary>
public sealed class PlatformAuditDto
{
    public long PlatformAuditoriaId { get; set; }
    public DateTime FechaUtc { get; set; }
    public string AdministradorPlataforma { get; set; } = null!;
    public string UsuarioComercial { get; set; } = null!;
    public string BaseAliasOrigen { get; set; } = null!;
    public int CodEmpresaOrigen { get; set; }
    public byte CanalOrigen { get; set; }
    public string Accion { get; set; } = null!;
    public string Entidad { get; set; } = null!;
    public string? EntidadClave { get; set; }
    public bool Exito { get; set; }
    public string? Detalle { get; set; }
    public string? CorrelationId { get; set; }
}

/// <summary>
/// Wraps an AsistenteCrearEmpresaInputDto with an int Ambiente defaulting to 1, an optional Alias
/// and an optional IdempotencyKey.
/// </summary>
public sealed class PlatformCrearEmpresaInputDto
{
    public int Ambiente { get; set; } = 1;
    public AsistenteCrearEmpresaInputDto Empresa { get; set; } = null!;
    public string? Alias { get; set; }
    public string? IdempotencyKey { get; set; }
}

public sealed class PlatformRegistrarEmpresaInputDto
{
    public string Alias { get; set; } = null!;
    public string RazonSocial { get; set; } = null!;
    public int Ambiente { get; set; } = 1;
}

public sealed class PlatformEmpresaValidacionDto
{
    public bool CodigoLibre { get; set; }
    public bool AliasLibre { get; set; }
    public string? Alias { get; set; }
}

/// <summary>
/// Reports progress through separate flags (Creada, CatalogoRegistrado, AmbienteAplicado), with
/// nullable PasoPendiente and TraceId and a nested Alta result that may be null.
/// </summary>
public sealed class PlatformEmpresaNuevaResultDto
{
    public bool Creada { get; set; }
    public int Codempresa { get; set; }
    public bool CatalogoRegistrado { get; set; }
    public bool AmbienteAplicado { get; set; }
    public string Alias { get; set; } = null!;
    public string? Mensaje { get; set; }
    public string? PasoPendiente { get; set; }
    public string? TraceId { get; set; }
    public AsistenteCrearEmpresaResultDto? Alta { get; set; }
}
