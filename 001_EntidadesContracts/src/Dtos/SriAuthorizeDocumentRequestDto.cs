/*
 * Request to authorize a stored document with the SRI, identified by company, operation type,
 * document code and id, plus an optional environment and a version.
 */
namespace Entidades.Contracts.Dtos;

public class SriAuthorizeDocumentRequestDto
{
    public int CodEmpresa { get; set; }
    public int TipoOperacion { get; set; }
    /// <summary>
    /// Nullable, so an omitted environment stays distinct from zero; GenerateRide below defaults to
    /// true.
    /// </summary>
    public int? Ambiente { get; set; }
    public string CodigoDocumento { get; set; } = string.Empty;
    public string DocumentoId { get; set; } = string.Empty;
    public string Version { get; set; } = string.Empty;
    public bool GenerateRide { get; set; } = true;
}
