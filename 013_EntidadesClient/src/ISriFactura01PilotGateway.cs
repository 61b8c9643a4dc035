/*
 * Gateway for the SRI factura 01 pilot. It authorizes with a caller-supplied idempotency key or
 * reads a result by document, operation type and company, or by operation Guid; every call is
 * cancellable and returns the same result type.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public interface ISriFactura01PilotGateway
    {
        Task<SriAuthorizationClientResult> AuthorizeAsync(SriAuthorizeDocumentRequestDto request, string idempotencyKey, CancellationToken cancellationToken);
        Task<SriAuthorizationClientResult> GetCurrentAsync(long documentoId, int tipoOperacion, int codEmpresa, CancellationToken cancellationToken);
        Task<SriAuthorizationClientResult> GetAsync(Guid operationId, int codEmpresa, CancellationToken cancellationToken);
    }
}
