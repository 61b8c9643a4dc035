/*
 * Data shapes for support access through enrolled devices: owner status, assignment and transfer,
 * challenge issuance, device enrollment with a public key and signature, signed-challenge
 * requests, device records, session and hub tokens, and revocation. The ChallengeId and
 * NonceBase64Url of an issued challenge reappear in the enroll and signed-challenge requests along
 * with a signature, which ties each reply to one challenge. An enrollment response holds both a
 * device record and a session token.
 */
using System;

namespace Entidades.Contracts.Dtos;

public sealed class SupportOwnerStatusDto
{
    public bool Enabled { get; set; }
    /// <summary>
    /// Nullable, so a status can report no platform administrator.
    /// </summary>
    public int? PlatformAdministradorId { get; set; }
    public int MaxActiveDevices { get; set; }
    public bool AllowSoftwareKeyFallback { get; set; }
    public int ActiveDevices { get; set; }
}

public sealed class SupportOwnerAssignRequestDto
{
    public int PlatformAdministradorId { get; set; }
    public string Motivo { get; set; }
}

public sealed class SupportOwnerTransferRequestDto
{
    public int NewPlatformAdministradorId { get; set; }
    public string Motivo { get; set; }
}

public sealed class SupportEnrollmentChallengeRequestDto
{
    public string Plataforma { get; set; }
    public string DeviceLabel { get; set; }
    public string AssuranceLevel { get; set; }
    public string AppVersion { get; set; }
}

public sealed class SupportDeviceSessionChallengeRequestDto
{
    public Guid SupportDeviceId { get; set; }
}

public sealed class SupportConnectionChallengeRequestDto
{
    public Guid SupportDeviceId { get; set; }
}

public sealed class SupportChallengeDto
{
    /// <summary>
    /// Defaults to 1 when the sender does not set it.
    /// </summary>
    public int ProtocolVersion { get; set; } = 1;
    public Guid ChallengeId { get; set; }
    /// <summary>
    /// Base64url text uses the URL-safe base64 alphabet, unlike the plain base64 used for the
    /// public key below.
    /// </summary>
    public string NonceBase64Url { get; set; }
    public string Purpose { get; set; }
    public string CanonicalMethod { get; set; }
    public string CanonicalPath { get; set; }
    public DateTime ExpiresAtUtc { get; set; }
}

public sealed class SupportEnrollDeviceRequestDto
{
    public Guid ChallengeId { get; set; }
    public string NonceBase64Url { get; set; }
    public string Plataforma { get; set; }
    public string DeviceLabel { get; set; }
    public string AssuranceLevel { get; set; }
    public string AppVersion { get; set; }
    /// <summary>
    /// The public key as plain base64 of a SubjectPublicKeyInfo encoding.
    /// </summary>
    public string PublicKeySpkiBase64 { get; set; }
    public string SignatureBase64Url { get; set; }
    /// <summary>
    /// Defaults to P1363, the fixed-length r-then-s concatenation used for ECDSA signatures, as
    /// opposed to DER encoding.
    /// </summary>
    public string SignatureFormat { get; set; } = "P1363";
    public string PushProvider { get; set; }
    public string PushEndpoint { get; set; }
}

public sealed class SupportSignedChallengeRequestDto
{
    public Guid ChallengeId { get; set; }
    public Guid SupportDeviceId { get; set; }
    public string NonceBase64Url { get; set; }
    public string SignatureBase64Url { get; set; }
    /// <summary>
    /// Has the same P1363 default as enrollment, so both signed requests assume one layout unless
    /// told otherwise.
    /// </summary>
    public string SignatureFormat { get; set; } = "P1363";
}

public sealed class SupportDeviceDto
{
    public Guid SupportDeviceId { get; set; }
    public string DeviceLabel { get; set; }
    public string Plataforma { get; set; }
    public string AssuranceLevel { get; set; }
    /// <summary>
    /// Holds a thumbprint of the key rather than the key itself.
    /// </summary>
    public string PublicKeyThumbprint { get; set; }
    public string AppVersion { get; set; }
    public string Estado { get; set; }
    public DateTime FechaEnrolamientoUtc { get; set; }
    public DateTime? UltimoUsoUtc { get; set; }
    public DateTime? FechaRevocacionUtc { get; set; }
}

public sealed class SupportDeviceEnrollmentResponseDto
{
    public bool Success { get; set; }
    public string Error { get; set; }
    public SupportDeviceDto Device { get; set; }
    /// <summary>
    /// Device and Session are references that stay null unless the response sets them.
    /// </summary>
    public SupportDeviceTokenDto Session { get; set; }
}

public sealed class SupportDeviceTokenDto
{
    public bool Success { get; set; }
    public string Error { get; set; }
    public string AccessToken { get; set; }
    public DateTime ExpiresAtUtc { get; set; }
    public Guid SupportSesionId { get; set; }
    public Guid SupportDeviceId { get; set; }
}

public sealed class SupportHubTicketDto
{
    public bool Success { get; set; }
    public string Error { get; set; }
    public string AccessToken { get; set; }
    public DateTime ExpiresAtUtc { get; set; }
    public Guid Jti { get; set; }
    /// <summary>
    /// Defaults to /supporthub when not set.
    /// </summary>
    public string HubPath { get; set; } = "/supporthub";
}

public sealed class SupportRevokeDeviceRequestDto
{
    public string Motivo { get; set; }
}
