/*
 * Holds version and timing values; only PublishedAtUtc is nullable and may be absent.
 */
using System;

namespace Entidades.Contracts.Dtos {
    public class ApiVersionInfoDto {
        public string Version { get; set; } = "";
        public string Commit { get; set; } = "";
        public DateTimeOffset? PublishedAtUtc { get; set; }
        public DateTimeOffset ServerStartedAtUtc { get; set; }
    }
}
