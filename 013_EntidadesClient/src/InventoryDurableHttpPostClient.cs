/*
 * Gives inventory clients one DurableHttpPostClient over a DurableHttpOperationStore, forwarding
 * each call unchanged except that PostForConfirmedResultAsync always passes a fixed 1 as its
 * fourth argument.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Entidades.Client.Outbox;

namespace Entidades.Client
{
    /// <summary>
    /// Shared POST transport for inventory mutations backed by a durable operation store.
    /// </summary>
    public sealed class InventoryDurableHttpPostClient
    {
        private readonly DurableHttpPostClient _post;

        public InventoryDurableHttpPostClient() : this(new DurableHttpOperationStore()) { }

        public InventoryDurableHttpPostClient(DurableHttpOperationStore operations)
        {
            // A null store throws here; the parameterless constructor creates a new
            // DurableHttpOperationStore for each instance.
            _post = new DurableHttpPostClient(operations ?? throw new ArgumentNullException(nameof(operations)));
        }

        public Task PostAsync(HttpClient http, string route, object payload) => _post.PostAsync(http, route, payload);

        public Task<TResult> PostAsync<TResult>(HttpClient http, string route, object payload) => _post.PostAsync<TResult>(http, route, payload);

        /// <summary>
        /// The params array lets callers list extra accepted status codes, or none, and they are
        /// forwarded as given.
        /// </summary>
        public Task<TResult> PostForConfirmedResultAsync<TResult>(HttpClient http, string route, object payload, params int[] acceptedBusinessStatusCodes)
            => _post.PostForConfirmedResultAsync<TResult>(http, route, payload, 1, acceptedBusinessStatusCodes);

        public bool TryGetResumablePayload<TPayload>(string route, Func<TPayload, bool> matches, out TPayload payload) where TPayload : class
            => _post.TryGetResumablePayload(route, matches, out payload);

        public bool MarkApplied(string operationId) => _post.MarkApplied(operationId);
    }
}
