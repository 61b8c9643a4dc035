/*
 * Client for ingesting marcaciones into the origin database. It covers importing, previewing a
 * company's month, reprocessing one pin, promoting to a destination company, excluding a single
 * marking by id and listing pin conflicts. Writes are POST requests built by NuevaEscritura, and
 * reads are GET requests. Of all the methods, only ImportarAOrigen sends through
 * HttpFactory.GuardadoPara(_http) instead of _http directly. Null JSON results are replaced with
 * empty DTOs or lists.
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
    /// <summary>
    /// Cliente HTTP de la ingesta sobre la BASE DE ORIGEN.
    /// </summary>
    public class RhMarcacionOrigenApiClient : IRhMarcacionOrigenService
    {
        private readonly HttpClient _http;

        public RhMarcacionOrigenApiClient() : this(HttpFactory.Instance) { }
        public RhMarcacionOrigenApiClient(HttpClient http) => _http = http ?? throw new ArgumentNullException(nameof(http));

        public async Task<RhMarcacionOrigenImportResultDto> ImportarAOrigen(RhMarcacionOrigenImportInputDto input)
        {
            // A null input becomes an empty DTO, so a JSON body is always present.
            using var request = NuevaEscritura("api/rhmarcacion/importar-origen", JsonContent.Create(input ?? new RhMarcacionOrigenImportInputDto()));
            // This is the only call routed through GuardadoPara; the other methods use _http
            // unchanged.
            using var resp = await HttpFactory.GuardadoPara(_http).SendAsync(request).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RhMarcacionOrigenImportResultDto>().ConfigureAwait(false) ?? new RhMarcacionOrigenImportResultDto();
        }

        public async Task<RhMarcacionOrigenPreviewDto> ObtenerPreview(int codempresa, int mes, int anio)
        {
            using var resp = await _http.GetAsync($"api/rhmarcacion/origen-preview?codempresa={codempresa}&mes={mes}&anio={anio}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RhMarcacionOrigenPreviewDto>().ConfigureAwait(false) ?? new RhMarcacionOrigenPreviewDto();
        }

        public async Task<int> Reprocesar(int codempresaImporta, int mes, int anio, string pin)
        {
            // The company parameter here is codempresaImporta, not codempresa. A null pin is sent
            // as an empty escaped value.
            var url = $"api/rhmarcacion/origen-reprocesar?codempresaImporta={codempresaImporta}&mes={mes}&anio={anio}" +
                      "&pin=" + Uri.EscapeDataString(pin ?? "");
            using var request = NuevaEscritura(url, null);
            using var resp = await _http.SendAsync(request).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Reads a bare int from the body. An empty or non-numeric body throws during
            // deserialization.
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<RhMarcacionOrigenPromocionDto> Promover(int codempresaDestino, int mes, int anio)
        {
            // Targets codempresaDestino, which is the company parameter name the route expects.
            using var request = NuevaEscritura($"api/rhmarcacion/origen-promover?codempresaDestino={codempresaDestino}&mes={mes}&anio={anio}", null);
            using var resp = await _http.SendAsync(request).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RhMarcacionOrigenPromocionDto>().ConfigureAwait(false) ?? new RhMarcacionOrigenPromocionDto();
        }

        public async Task<int> ExcluirMarcacion(long id, bool excluir, string motivo)
        {
            // id is a long identifying one marking. motivo is escaped, with null sent as "".
            var url = $"api/rhmarcacion/origen-excluir?id={id}&excluir={(excluir ? "true" : "false")}" +
                      "&motivo=" + Uri.EscapeDataString(motivo ?? "");
            using var request = NuevaEscritura(url, null);
            using var resp = await _http.SendAsync(request).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<RhPinConflictoDto>> ObtenerConflictos(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/rhmarcacion/pines-conflicto?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A null body becomes an empty list.
            return await resp.Content.ReadFromJsonAsync<List<RhPinConflictoDto>>().ConfigureAwait(false) ?? new List<RhPinConflictoDto>();
        }

        /// <summary>
        /// Same helper as in RhMarcacionImportApiClient: a fresh POST per call, passed through
        /// IdempotencyKeyHelper.Apply.
        /// </summary>
        private static HttpRequestMessage NuevaEscritura(string url, HttpContent content)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = content };
            IdempotencyKeyHelper.Apply(request);
            return request;
        }
    }
}
