/*
 * Finds and acknowledges durable HTTP operations held in the outbox store.
 * TryGetLatestConfirmedResult scans all stored operations for confirmed ones on the requested
 * route whose saved response deserializes into TResult and passes the caller's predicate, and
 * returns the most recently updated match. MarkApplied checks that the id is a GUID before asking
 * the store to flag it, and throws if the store reports failure.
 */
using Entidades.Client.Outbox;
using System;
using System.Text.Json;

namespace Entidades.Client
{
    public sealed class DurableBusinessResponse
    {
        public DurableBusinessResponse(string operationId, int statusCode, string body)
        {
            OperationId = operationId ?? "";
            StatusCode = statusCode;
            Body = body ?? "";
        }

        public string OperationId { get; }
        public int StatusCode { get; }
        public string Body { get; }
        /// <summary>
        /// The upper bound is exclusive, so 200 and 299 count as success and 300 does not.
        /// </summary>
        public bool EsExito => StatusCode >= 200 && StatusCode < 300;
    }

    public static class DurableHttpOperationAcknowledger
    {
        private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);

        public static bool TryGetLatestConfirmedResult<TResult>(
            string route,
            Func<TResult?, bool> matches,
            out TResult? result)
        {
            if (string.IsNullOrWhiteSpace(route))
                throw new ArgumentException("La ruta POST es obligatoria.", nameof(route));
            matches = matches ?? throw new ArgumentNullException(nameof(matches));

            result = default;
            DurableHttpOperation? latest = null;
            TResult? latestResult = default;
            var normalizedRoute = NormalizeRoute(route);

            var store = new DurableHttpOperationStore();
            foreach (var operation in store.LoadAll())
            {
                // Skips null entries, anything not in the Confirmed state (ordinal, case-sensitive
                // compare), a different route after normalization (case-insensitive compare), and
                // an empty saved response.
                if (operation == null ||
                    !string.Equals(operation.State, DurableHttpOperationStates.Confirmed, StringComparison.Ordinal) ||
                    !string.Equals(NormalizeRoute(operation.Route), normalizedRoute, StringComparison.OrdinalIgnoreCase) ||
                    string.IsNullOrWhiteSpace(operation.ConfirmedResponse))
                    continue;

                TResult? candidate;
                try
                {
                    candidate = JsonSerializer.Deserialize<TResult>(operation.ConfirmedResponse, JsonOptions);
                }
                catch (JsonException)
                {
                    // A saved response that is not valid JSON for TResult is ignored rather than
                    // failing the whole scan.
                    continue;
                }

                if (candidate == null || !matches(candidate))
                    continue;

                // Replaces the current pick only when this operation is strictly newer; on an
                // equal UpdatedAtUtc the one enumerated first stays.
                if (latest == null || !(latest.UpdatedAtUtc >= operation.UpdatedAtUtc))
                {
                    latest = operation;
                    latestResult = candidate;
                }
            }

            if (latest == null)
                return false;

            result = latestResult;
            return true;
        }

        public static void MarkApplied(string operationId)
        {
            if (string.IsNullOrWhiteSpace(operationId) || !Guid.TryParse(operationId, out _))
                throw new ArgumentException("operationId debe ser un GUID valido.", nameof(operationId));

            var store = new DurableHttpOperationStore();
            if (!store.MarkApplied(operationId))
            {
                throw new InvalidOperationException(
                    "No se pudo marcar como aplicada la operacion confirmada " + operationId + ".");
            }
        }

        /// <summary>
        /// Example: " \api\dui " becomes "/api/dui" after trimming and backslash replacement, then
        /// "api/dui"; null yields an empty string.
        /// </summary>
        private static string NormalizeRoute(string route)
        {
            return (route ?? "").Trim().Replace('\\', '/').TrimStart('/');
        }
    }
}
