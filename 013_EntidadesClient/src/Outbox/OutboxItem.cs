using System;
using Entidades.Contracts.Dtos;

namespace Entidades.Client.Outbox
{
    /// <summary>
    /// Item de la cola offline. Guarda el input del cobro y, si ya fue enviado, el resultado.
    /// </summary>
    public class OutboxItem
    {
        public string Id             { get; set; }
        public string IdempotencyKey { get; set; }
        public DateTime CreatedAt    { get; set; }

        public string Status         { get; set; }
        public int    Retries        { get; set; }
        public DateTime NextRetryAt  { get; set; }
        public string LastError      { get; set; }
        public int? LastSqlNumber    { get; set; }
        public string LastPasoQueFallo { get; set; }

        public CobroAtomicoInputDto Payload { get; set; }
        public CobroAtomicoResultDto Result { get; set; }
        public DateTime? SentAt            { get; set; }

        public string Etiqueta { get; set; }
    }
}
