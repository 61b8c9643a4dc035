/*
 * Data shapes for SRI authorization operations: a state record for one operation, identified by a
 * Guid and an access key, and a request body that carries a company code and a RIDE flag. Every
 * string property starts as an empty string and both lists start as empty arrays, so an unset
 * value reads as empty rather than null.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos;

public class SriAuthorizationOperationDto
{
    public Guid OperationId { get; set; }
    public string AccessKey { get; set; } = string.Empty;
    public int CodEmpresa { get; set; }
    public string Status { get; set; } = string.Empty;
    public string NextAction { get; set; } = string.Empty;
    public bool Retryable { get; set; }
    /// <summary>
    /// NextAttemptAt and AuthorizedAt are nullable and stay null until assigned, while CreatedAt
    /// and UpdatedAt default to DateTimeOffset.MinValue.
    /// </summary>
    public DateTimeOffset? NextAttemptAt { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public DateTimeOffset? AuthorizedAt { get; set; }
    public string DocumentKind { get; set; } = string.Empty;
    public string Environment { get; set; } = string.Empty;
    /// <summary>
    /// Both lists default to one shared empty array, so an operation with no messages or artifacts
    /// carries empty collections instead of null.
    /// </summary>
    public IReadOnlyList<SriAuthorizationMessageDto> Messages { get; set; } = Array.Empty<SriAuthorizationMessageDto>();
    public IReadOnlyList<SriAuthorizationArtifactDto> Artifacts { get; set; } = Array.Empty<SriAuthorizationArtifactDto>();
    public string FailureCode { get; set; } = string.Empty;
    public string CorrelationId { get; set; } = string.Empty;
    public string RequestedDocumentType { get; set; } = string.Empty;
    public string IssuerId { get; set; } = string.Empty;
    public string XmlSha256 { get; set; } = string.Empty;
    public string AuthorizationNumber { get; set; } = string.Empty;
    public string TechnicalStatus { get; set; } = string.Empty;
    public string ArtifactStatus { get; set; } = string.Empty;
    public string ArtifactFailureCode { get; set; } = string.Empty;
}

public class SriOperationMutationRequestDto
{
    public int CodEmpresa { get; set; }
    /// <summary>
    /// GenerateRide defaults to true, so a request that omits it carries true.
    /// </summary>
    public bool GenerateRide { get; set; } = true;
}
