/*
 * Calls the VersionEmpresa HTTP API using routes relative to the HttpClient's base address. It
 * offers two GET snapshot reads and a PUT that saves assignments with an idempotency key. A body
 * of JSON null becomes a default DTO rather than null. The extension class reads capability values
 * from a snapshot by code, returning empty text or a caller default when the snapshot, its list or
 * the entry is missing or unparsable.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP del snapshot resuelto de VersionEmpresa: consume /api/version-empresa.
    /// </summary>
    public sealed class VersionEmpresaApiClient : IVersionEmpresaService
    {
        private const string BasePath = "api/version-empresa";
        private readonly HttpClient _http;

        public VersionEmpresaApiClient() : this(HttpFactory.Instance) { }
        public VersionEmpresaApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<VersionEmpresaSnapshotDto> ObtenerSnapshotAsync()
        {
            // EnsureSuccessStatusCode throws on any non-2xx status; a body of JSON null yields an
            // empty snapshot.
            using var response = await _http.GetAsync($"{BasePath}/snapshot").ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<VersionEmpresaSnapshotDto>().ConfigureAwait(false)
                   ?? new VersionEmpresaSnapshotDto();
        }

        public async Task<VersionEmpresaSnapshotDto> ObtenerSnapshotEmpresaAsync(int codempresa)
        {
            // Zero and negative codes are rejected before any request is sent.
            if (codempresa <= 0) throw new ArgumentOutOfRangeException(nameof(codempresa));
            using var response = await _http.GetAsync($"{BasePath}/snapshot/{codempresa}").ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<VersionEmpresaSnapshotDto>().ConfigureAwait(false)
                   ?? new VersionEmpresaSnapshotDto();
        }

        public Task<VersionEmpresaGuardarResultDto> GuardarAsignacionesAsync(VersionEmpresaGuardarInputDto input)
        {
            // Each call gets a new key; to resend the same save under the same key, use the
            // overload that takes one.
            return GuardarAsignacionesAsync(input, IdempotencyKeyHelper.NewKey());
        }
        public async Task<VersionEmpresaGuardarResultDto> GuardarAsignacionesAsync(VersionEmpresaGuardarInputDto input, string idempotencyKey)
        {
            if (input == null) throw new ArgumentNullException(nameof(input));
            // The key must parse in any format Guid.TryParse accepts; otherwise nothing is sent.
            if (!Guid.TryParse(idempotencyKey, out _))
                throw new ArgumentException("X-Idempotency-Key debe ser un GUID valido.", nameof(idempotencyKey));
            using var request = new HttpRequestMessage(HttpMethod.Put, $"{BasePath}/asignaciones");
            request.Content = JsonContent.Create(input);
            IdempotencyKeyHelper.Apply(request, idempotencyKey);
            using var response = await _http.SendAsync(request).ConfigureAwait(false);
            // Unlike the GET methods, a non-2xx reply throws InvalidOperationException carrying
            // the detail text read by ApiErrorHelper.
            if (!response.IsSuccessStatusCode)
                throw new System.InvalidOperationException(await ApiErrorHelper.LeerDetalleAsync(response)
                    .ConfigureAwait(false));
            var result = await response.Content.ReadFromJsonAsync<VersionEmpresaGuardarResultDto>()
                .ConfigureAwait(false);
            // A successful reply with a null body is reported as Ok = false, echoing the input's
            // CodEmpresa.
            return result ?? new VersionEmpresaGuardarResultDto
            {
                Ok = false,
                CodEmpresa = input.CodEmpresa,
                Mensaje = "La API no devolvio el resultado de VersionEmpresa."
            };
        }
    }

    /// <summary>
    /// Lectores defensivos del snapshot para evitar NullReferenceException si el snapshot
    /// o alguna capacidad no vienen informados.
    /// </summary>
    public static class VersionEmpresaSnapshotExtensions
    {
        public static string ObtenerValor(this VersionEmpresaSnapshotDto? snapshot, string codigo)
        {
            // Trims the requested code but not the stored ones, compares ignoring case and returns
            // the first match; a null snapshot, null list or blank code gives "". Example: an
            // entry with Codigo "MaxCajas" and Valor "5" is found by " maxcajas ".
            if (snapshot?.Capacidades == null || string.IsNullOrWhiteSpace(codigo)) return "";
            var objetivo = codigo.Trim();
            foreach (var item in snapshot.Capacidades)
            {
                if (string.Equals(item?.Codigo, objetivo, StringComparison.OrdinalIgnoreCase))
                    return item?.Valor ?? "";
            }
            return "";
        }

        public static bool Tiene(this VersionEmpresaSnapshotDto? snapshot, string codigo)
        {
            // Only the text "true" in any case counts; "1" or "yes" gives false.
            return string.Equals(snapshot.ObtenerValor(codigo), "true", StringComparison.OrdinalIgnoreCase);
        }

        public static int ObtenerEntero(this VersionEmpresaSnapshotDto? snapshot, string codigo, int valorPredeterminado)
        {
            // Invariant integer parse: for the entry above it returns 5, while a Valor of "5.0" or
            // "" returns valorPredeterminado.
            return int.TryParse(snapshot.ObtenerValor(codigo), System.Globalization.NumberStyles.Integer,
                System.Globalization.CultureInfo.InvariantCulture, out var value)
                ? value
                : valorPredeterminado;
        }

        public static decimal ObtenerNumero(this VersionEmpresaSnapshotDto? snapshot, string codigo, decimal valorPredeterminado)
        {
            // Uses invariant culture with NumberStyles.Number, so "12.5" gives 12.5 whatever the
            // machine's locale; unparsable or empty values return the default.
            return decimal.TryParse(snapshot.ObtenerValor(codigo), System.Globalization.NumberStyles.Number,
                System.Globalization.CultureInfo.InvariantCulture, out var value)
                ? value
                : valorPredeterminado;
        }
    }
}
