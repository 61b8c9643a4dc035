/*
 * Carries the outcome of an SRI authorization call as plain data: the HTTP status, the idempotency
 * key, and an operation DTO or an error record. All setters are internal to this assembly. The
 * computed flags combine the status code with Operation.Status, compared case-insensitively, so
 * callers can branch on the result instead of catching exceptions. SriAuthorizationUserMessages
 * turns certificate error codes into a Spanish sentence for display.
 */
using System;
using Entidades.Contracts.Dtos;

namespace Entidades.Client;

/// <summary>
/// Resultado defensivo del cliente HTTP de autorización SRI.
/// Las fallas comunes no usan exceptions generales como contrato de negocio.
/// </summary>
public sealed class SriAuthorizationClientError
{
    public string Code { get; internal set; } = string.Empty;
    public string Message { get; internal set; } = string.Empty;
    public string TraceId { get; internal set; } = string.Empty;
    public bool Retryable { get; internal set; }
    public int HttpStatusCode { get; internal set; }
    public Guid? CurrentOperationId { get; internal set; }
}

public sealed class SriAuthorizationClientResult
{
    public int HttpStatusCode { get; internal set; }
    public string IdempotencyKey { get; internal set; } = string.Empty;
    public SriAuthorizationOperationDto? Operation { get; internal set; }
    public SriAuthorizationClientError? Error { get; internal set; }

    /// <summary>
    /// Success covers 200 and 202 but excludes Failed, Cancelled and Rejected operations; for
    /// example, 200 with status Rejected gives false.
    /// </summary>
    public bool IsSuccess => Operation is not null
        && (HttpStatusCode is 200 or 202)
        && !HasTerminalFailure;

    /// <summary>
    /// Only 200 together with status Authorized counts, so a 202 whose status reads Authorized is
    /// not authorized.
    /// </summary>
    public bool IsAuthorized => Operation is not null
        && HttpStatusCode == 200
        && string.Equals(Operation.Status, "Authorized", StringComparison.OrdinalIgnoreCase);

    public bool IsAccepted => Operation is not null
        && HttpStatusCode == 202
        && !HasTerminalFailure;

    /// <summary>
    /// Rejection is recognised by status code 422 alone, whatever Operation.Status says, but it
    /// still needs a non-null Operation.
    /// </summary>
    public bool IsRejected => Operation is not null
        && HttpStatusCode == 422;

    /// <summary>
    /// A null Operation makes each comparison false, so this flag is false.
    /// </summary>
    private bool HasTerminalFailure => string.Equals(Operation?.Status, "Failed", StringComparison.OrdinalIgnoreCase)
        || string.Equals(Operation?.Status, "Cancelled", StringComparison.OrdinalIgnoreCase)
        || string.Equals(Operation?.Status, "Rejected", StringComparison.OrdinalIgnoreCase);
}

/// <summary>
/// Mensajes de negocio presentables por UI, sin exponer trazas internas.
/// </summary>
public static class SriAuthorizationUserMessages
{
    /// <summary>
    /// Matches the three certificate codes ordinally and case-sensitively; a null or lower-case
    /// code gives false.
    /// </summary>
    public static bool IsCertificateFailure(string code)
        => string.Equals(code, "CERTIFICATE_NOT_CONFIGURED", StringComparison.Ordinal)
            || string.Equals(code, "CERTIFICATE_EXPIRED", StringComparison.Ordinal)
            || string.Equals(code, "CERTIFICATE_INVALID", StringComparison.Ordinal);

    public static string CertificateBlock(string code, string companyName)
    {
        // A null or blank companyName falls back to a generic phrase, and any other name is
        // trimmed.
        var nombre = string.IsNullOrWhiteSpace(companyName) ? "la empresa activa" : companyName.Trim();
        // Any code other than the first two, including CERTIFICATE_INVALID, unrelated codes and
        // null, gets the invalid-certificate wording.
        var condicion = code switch
        {
            "CERTIFICATE_NOT_CONFIGURED" => "no tiene un certificado de firma configurado",
            "CERTIFICATE_EXPIRED" => "tiene el certificado de firma vencido",
            _ => "tiene un certificado de firma invalido o que no puede abrirse"
        };

        return $"No se puede autorizar el documento porque {nombre} {condicion}. El documento no fue enviado al SRI. Comuniquese con el administrador y vuelva a intentarlo despues de corregir el certificado.";
    }
}
