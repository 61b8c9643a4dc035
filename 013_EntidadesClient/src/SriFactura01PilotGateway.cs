/*
 * Adapts SriAuthorizationApiClient to the coordinator's gateway interface. Each method forwards
 * its arguments unchanged to one client call and returns that client's task as is, with no
 * mapping, retry or error handling of its own.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public sealed class SriFactura01PilotGateway : ISriFactura01PilotGateway
    {
        private readonly SriAuthorizationApiClient _client;

        /// <summary>
        /// The parameterless constructor creates its own API client with that client's default
        /// settings.
        /// </summary>
        public SriFactura01PilotGateway()
            : this(new SriAuthorizationApiClient())
        {
        }

        public SriFactura01PilotGateway(SriAuthorizationApiClient client)
        {
            // A null client is rejected at construction, so every forwarding call has a client to
            // use.
            _client = client ?? throw new ArgumentNullException(nameof(client));
        }

        public Task<SriAuthorizationClientResult> AuthorizeAsync(
            SriAuthorizeDocumentRequestDto request,
            string idempotencyKey,
            CancellationToken cancellationToken)
        {
            return _client.AuthorizeFromDocumentAsync(request, idempotencyKey, cancellationToken);
        }

        public Task<SriAuthorizationClientResult> GetCurrentAsync(
            long documentoId,
            int tipoOperacion,
            int codEmpresa,
            CancellationToken cancellationToken)
        {
            return _client.GetCurrentDocumentOperationAsync(
                documentoId,
                tipoOperacion,
                codEmpresa,
                cancellationToken);
        }

        public Task<SriAuthorizationClientResult> GetAsync(
            Guid operationId,
            int codEmpresa,
            CancellationToken cancellationToken)
        {
            return _client.GetOperationAsync(operationId, codEmpresa, cancellationToken);
        }
    }
}
