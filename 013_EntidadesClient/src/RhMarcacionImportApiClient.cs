/*
 * Drives the staging workflow for marcaciones over HTTP: import into staging, preview by company,
 * month and year, exclude single days, and promote. Every write goes through NuevaEscritura as a
 * POST, while the preview is a plain GET. A null JSON result becomes an empty DTO or list instead
 * of null.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class RhMarcacionImportApiClient : IRhMarcacionImportService
    {
        private readonly HttpClient _http;

        public RhMarcacionImportApiClient() : this(HttpFactory.Instance) { }
        public RhMarcacionImportApiClient(HttpClient http) => _http = http ?? throw new ArgumentNullException(nameof(http));

        public async Task<RhMarcacionImportResultDto> ImportarAStaging(RhMarcacionImportInputDto input)
        {
            // A null input is replaced with an empty DTO, so a JSON body is always sent.
            using var request = NuevaEscritura("api/rhmarcacion/staging", JsonContent.Create(input ?? new RhMarcacionImportInputDto()));
            using var resp = await _http.SendAsync(request).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RhMarcacionImportResultDto>().ConfigureAwait(false) ?? new RhMarcacionImportResultDto();
        }

        public async Task<List<RhMarcacionPreviewItemDto>> ObtenerPreview(int codempresa, int mes, int anio)
        {
            using var resp = await _http.GetAsync($"api/rhmarcacion/preview?codempresa={codempresa}&mes={mes}&anio={anio}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<RhMarcacionPreviewItemDto>>().ConfigureAwait(false) ?? new List<RhMarcacionPreviewItemDto>();
        }

        public async Task ExcluirDia(int codempresa, int mes, int anio, string pin, DateTime fecha, bool excluir)
        {
            // Invariant formatting keeps yyyy-MM-dd independent of the current culture and drops
            // the time of day. excluir is written as lowercase "true"/"false" rather than
            // bool.ToString(), which gives "True".
            var url = $"api/rhmarcacion/excluir-dia?codempresa={codempresa}&mes={mes}&anio={anio}" +
                      FormattableString.Invariant($"&pin={Uri.EscapeDataString(pin ?? "")}&fecha={fecha:yyyy-MM-dd}&excluir={(excluir ? "true" : "false")}");
            using var request = NuevaEscritura(url, null);
            using var resp = await _http.SendAsync(request).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<RhMarcacionImportResultDto> Promover(int codempresa, int mes, int anio)
        {
            using var request = NuevaEscritura($"api/rhmarcacion/promover?codempresa={codempresa}&mes={mes}&anio={anio}", null);
            using var resp = await _http.SendAsync(request).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A null body becomes an empty result DTO.
            return await resp.Content.ReadFromJsonAsync<RhMarcacionImportResultDto>().ConfigureAwait(false) ?? new RhMarcacionImportResultDto();
        }

        /// <summary>
        /// Builds a new POST request per call and passes it to IdempotencyKeyHelper.Apply. The
        /// caller's using disposes the request and, with it, any content attached here.
        /// </summary>
        private static HttpRequestMessage NuevaEscritura(string url, HttpContent content)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = content };
            IdempotencyKeyHelper.Apply(request);
            return request;
        }
    }
}
