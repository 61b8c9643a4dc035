/*
 * Reads the day's documents and a company status from two GET endpoints, using web JSON defaults
 * (camelCase, case-insensitive). LeerDocumentos accepts either a bare array or an object that
 * wraps one. A non-success status throws through EnsureSuccessStatusCode.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public sealed class SriDocumentosDiaApiClient
    {
        private readonly HttpClient _http;

        public SriDocumentosDiaApiClient() : this(HttpFactory.Instance) { }
        public SriDocumentosDiaApiClient(HttpClient http) { _http = http ?? throw new ArgumentNullException(nameof(http)); }

        public async Task<List<SriDocumentoDiaDto>> DocumentosDelDia(int codempresa, CancellationToken ct = default)
        {
            // codempresa is appended with the default integer ToString, without escaping.
            using (HttpResponseMessage response = await _http.GetAsync("api/sri/documentos-del-dia?codempresa=" + codempresa, ct).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                return LeerDocumentos(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
            }
        }

        /// <summary>
        /// A blank body gives an empty list, and a body starting with '[' is read as a bare array.
        /// Otherwise the first array-valued property named items or documentos, in any casing, is
        /// used. For example, {"total":2,"items":[...]} reads items. An object with neither
        /// property returns an empty list, and malformed JSON is not caught here.
        /// </summary>
        internal static List<SriDocumentoDiaDto> LeerDocumentos(string body)
        {
            if (string.IsNullOrWhiteSpace(body)) return new List<SriDocumentoDiaDto>();
            if (body.TrimStart().StartsWith("[")) return JsonSerializer.Deserialize<List<SriDocumentoDiaDto>>(body, JsonOptions) ?? new List<SriDocumentoDiaDto>();
            using (JsonDocument document = JsonDocument.Parse(body))
            {
                foreach (JsonProperty p in document.RootElement.EnumerateObject())
                    if (p.Value.ValueKind == JsonValueKind.Array && (string.Equals(p.Name, "items", StringComparison.OrdinalIgnoreCase) || string.Equals(p.Name, "documentos", StringComparison.OrdinalIgnoreCase)))
                        return JsonSerializer.Deserialize<List<SriDocumentoDiaDto>>(p.Value.GetRawText(), JsonOptions) ?? new List<SriDocumentoDiaDto>();
            }
            return new List<SriDocumentoDiaDto>();
        }

        public async Task<SriEstadoEmpresaDto> Estado(int codempresa, CancellationToken ct = default)
        {
            using (HttpResponseMessage response = await _http.GetAsync("api/sri/estado?codempresa=" + codempresa, ct).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                // A body holding the JSON literal null yields a default SriEstadoEmpresaDto rather
                // than null.
                return JsonSerializer.Deserialize<SriEstadoEmpresaDto>(await response.Content.ReadAsStringAsync().ConfigureAwait(false), JsonOptions) ?? new SriEstadoEmpresaDto();
            }
        }

        /// <summary>
        /// Declared after its uses, but static field initializers run when the type is initialized,
        /// so it is set before any method reads it.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web);
    }
}
