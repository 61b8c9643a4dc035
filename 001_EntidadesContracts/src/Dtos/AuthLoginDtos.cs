/*
 * Request and response shapes for signing in, refreshing and ending a session, changing a
 * password, recovering it by token and verifying a recovery email. String fields on the requests
 * start as empty strings. The login response gathers tokens with their expiry times, session and
 * limits, user and company details, group permissions, working period and notifier settings in one
 * object.
 */
using System;

namespace Entidades.Contracts.Dtos;

public class AuthLoginRequestDto
{
    public int codempresa { get; set; }
    public string empresaAlias { get; set; }
    public int codCanal {get;set;}
    /// <summary>
    /// Defaulted to empty strings, so an omitted field reads as "" rather than null.
    /// </summary>
    public string usuario { get; set; } = "";
    public string clave { get; set; } = "";
    public string DispositivoId { get; set; } = "";
    public ClienteVersionDto ClienteVersion { get; set; }
}

public class AuthPasswordChangeRequestDto
{
    public string PasswordActual { get; set; } = "";
    public string NuevaPassword { get; set; } = "";
}

/// <summary>
/// Unlike the login request, the channel here is an int named Canal and there is no alias; the
/// company is given only by Codempresa.
/// </summary>
public class PasswordRecoveryRequestDto
{
    public int Codempresa { get; set; }
    public int Canal { get; set; }
    public string Usuario { get; set; } = "";
    public string DispositivoId { get; set; } = "";
}

public class PasswordRecoveryCompleteDto
{
    public string Token { get; set; } = "";
    public string NuevaPassword { get; set; } = "";
}

public class RecoveryEmailVerificationRequestDto
{
    public string Correo { get; set; } = "";
    public string PasswordActual { get; set; } = "";
}

public class RecoveryEmailVerificationCompleteDto
{
    public string Token { get; set; } = "";
}

public class AuthLoginResponseDto
{
    public bool Success { get; set; }
    public string Error { get; set; }
    public string PasoQueFallo { get; set; }
    public string Code { get; set; }
    /// <summary>
    /// Canal is a string in the response, although the requests send the channel as an int
    /// (codCanal, Canal, CodCanal).
    /// </summary>
    public string Canal { get; set; }
    public string RedirectUrl { get; set; }
    public string AccessToken { get; set; }
    public DateTime AccessTokenExpiresAt { get; set; }
    public string RefreshToken { get; set; }
    public DateTime RefreshTokenExpiresAt { get; set; }
    /// <summary>
    /// Nullable, so a response can leave the session unset; the DateTime expiry fields are not
    /// nullable and read as DateTime.MinValue when never assigned.
    /// </summary>
    public Guid? SesionId { get; set; }
    public int InactividadMinutos { get; set; }
    /// <summary>
    /// Defaults to 4194304 bytes, which is 4 × 1024 × 1024 (4 MiB), when nothing sets it.
    /// </summary>
    public long UploadMaxBytes { get; set; } = 4194304;
    public string Usuario { get; set; }
    public string UsuarioNombre { get; set; }
    public string UsuarioPerfil { get; set; }
    public int Codempresa { get; set; }
    public string EmpresaNombre { get; set; }
    public string EmpresaRuc { get; set; }
    public string EmpresaDtnm1 { get; set; }
    public string EmpresaVersion { get; set; }
    public int? GrupoEmpresarialId { get; set; }
    public string GrupoEmpresarialNombre { get; set; }
    public bool GrupoChatHabilitado { get; set; }
    public bool GrupoPuedeVerConsolidado { get; set; }
    public bool GrupoPuedeConvocarPersonal { get; set; }
    public string CodCaja { get; set; }
    public string CodAlmacen { get; set; }
    public int Ejercicio { get; set; }
    public int Mes { get; set; }
    public int Anio { get; set; }
    public string DbName { get; set; }
    public string NotifierBaseUrl { get; set; }
    public int RetryAfterSegundos { get; set; }
    public string NotifierApiKey { get; set; }
    public string NotifGrupo { get; set; }
}

/// <summary>
/// Refresh repeats the login identity fields (company, alias, channel, device, client version)
/// alongside the RefreshToken, with its strings defaulting to empty.
/// </summary>
public class AuthRefreshRequestDto
{
    public int Codempresa { get; set; }
    public string Usuario { get; set; } = "";
    public string RefreshToken { get; set; } = "";
    public int CodCanal { get; set; }
    public string EmpresaAlias { get; set; } = "";
    public string DispositivoId { get; set; } = "";
    public ClienteVersionDto ClienteVersion { get; set; }
}

public class AuthLogoutRequestDto
{
    public int Codempresa { get; set; }
    public string Usuario { get; set; } = "";
}

public class RefreshTokenIssuedDto
{
    public string RefreshToken { get; set; }
    public DateTime ExpiresAt { get; set; }
}

public class UsuarioAccesoCanalDto
{
    /// <summary>
    /// Existe separates an unknown user from one whose AccessoWeb and AccesoMovil are both false.
    /// </summary>
    public bool Existe { get; set; }
    public int UsuarioId { get; set; }
    public bool AccesoWeb { get; set; }
    public bool AccesoMovil { get; set; }
}
