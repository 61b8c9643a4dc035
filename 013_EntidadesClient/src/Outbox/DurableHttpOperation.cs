/*
 * Holds one durable network mutation as a mutable record: HTTP method, route, payload JSON and its
 * hash, and a state that starts at Pending. It also keeps attempt and retry counts, UTC timestamps
 * and the confirmed response.
 */
using System;

namespace Entidades.Client.Outbox
{
    /// <summary>
    /// Mandato duradero de una mutacion de red.
    /// </summary>
    public sealed class DurableHttpOperation
    {
        public int FormatVersion { get; set; } = 1;
        public string OperationId { get; set; } = "";
        public string Method { get; set; } = "";
        public string Route { get; set; } = "";
        public string LogicalPayloadHash { get; set; } = "";
        public string PayloadJson { get; set; } = "";
        public string State { get; set; } = DurableHttpOperationStates.Pending;
        public int Attempts { get; set; }
        public int Retries { get; set; }
        public DateTime CreatedAtUtc { get; set; }
        public DateTime UpdatedAtUtc { get; set; }
        public DateTime? LastAttemptAtUtc { get; set; }
        public DateTime? ConfirmedAtUtc { get; set; }
        public DateTime? AppliedAtUtc { get; set; }
        public int? ResponseStatusCode { get; set; }
        public string ResponseContentType { get; set; } = "";
        public string ConfirmedResponse { get; set; } = "";
        public string LastError { get; set; } = "";

        /// <summary>
        /// Shallow copy; every member is a string, value type or nullable value, so the copy shares
        /// no mutable state with the original.
        /// </summary>
        internal DurableHttpOperation Clone() => (DurableHttpOperation)MemberwiseClone();
    }
}
