/*
 * Client for the external-payment endpoints. Read calls (availability, catalogs, pending items,
 * history, PDF receipt) are plain GETs through _http that throw on any non-success status.
 * Register and void go through _atomicHttp via a DurableHttpPostClient built over the
 * DurableHttpOperationStore passed to the constructor. ConfirmarAplicacionDurable uses that same
 * durable client, so registering, voiding and the local confirmation share one operation store per
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Client.Outbox;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP Cobro Externo directo hacia /api/cobro-externo/*.
    /// </summary>
    public class CobroExternoApiClient : ICobroExternoClient
    {
        /// <summary>
        /// Relative path, so every request resolves against the BaseAddress of the injected
        /// HttpClient.
        /// </summary>
        private const string Base = "api/cobro-externo/";
        private readonly HttpClient _http;
        private readonly HttpClient _atomicHttp;
        private readonly DurableHttpPostClient _post;

        public CobroExternoApiClient()
            : this(HttpFactory.Instance, HttpFactory.LongInstance, new DurableHttpOperationStore())
        {
        }

        /// <summary>
        /// Every dependency is required; a null for any of them throws ArgumentNullException here
        /// instead of on the first request.
        /// </summary>
        public CobroExternoApiClient(HttpClient http, HttpClient atomicHttp, DurableHttpOperationStore operaciones)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _atomicHttp = atomicHttp ?? throw new ArgumentNullException(nameof(atomicHttp));
            _post = new DurableHttpPostClient(operaciones ?? throw new ArgumentNullException(nameof(operaciones)));
        }

        public Task<CobroExternoDisponibleDto> DisponibleAsync(int codempresa)
            => GetAsync<CobroExternoDisponibleDto>($"{Base}disponible?codempresa={codempresa}");

        public Task<CobroExternoCatalogosDto> CatalogosAsync(int codempresa)
            => GetAsync<CobroExternoCatalogosDto>($"{Base}catalogos?codempresa={codempresa}");

        /// <summary>
        /// criterio is URL-escaped and null becomes empty, so "a b&amp;c" is sent as
        /// criterio=a%20b%26c instead of breaking into an extra query parameter.
        /// </summary>
        public Task<List<CobroExternoPendienteDto>> PendientesAsync(int codempresa, string criterio)
            => GetAsync<List<CobroExternoPendienteDto>>($"{Base}pendientes?codempresa={codempresa}&criterio={Uri.EscapeDataString(criterio ?? "")}");

        public Task<List<CobroExternoHistorialDto>> HistorialAsync(int codempresa, int codfactura)
            => GetAsync<List<CobroExternoHistorialDto>>($"{Base}historial?codempresa={codempresa}&codfactura={codfactura}");

        /// <summary>
        /// A null input is replaced with an empty DTO before posting. The route, the value 1 and
        /// the status codes 400, 403 and 409 are handed to the durable client, which produces the
        /// result.
        /// </summary>
        public Task<CobroExternoResultDto> RegistrarAsync(CobroExternoRegistrarInputDto input)
            => _post.PostForConfirmedResultAsync<CobroExternoResultDto>(
                _atomicHttp, "api/cobro-externo/registrar", input ?? new CobroExternoRegistrarInputDto(),
                1, new[] { 400, 403, 409 });

        public Task<CobroExternoResultDto> AnularAsync(CobroExternoAnularInputDto input)
            => _post.PostForConfirmedResultAsync<CobroExternoResultDto>(
                _atomicHttp, "api/cobro-externo/anular", input ?? new CobroExternoAnularInputDto(),
                1, new[] { 400, 403, 409 });

        /// <summary>Recibo PDF; el llamador lo guarda.</summary>
        public async Task<byte[]> ReciboPdfAsync(int codempresa, int idCobroExterno)
        {
            // The response is disposed when the method ends; a non-success status throws
            // HttpRequestException before any bytes are read.
            using var r = await _http.GetAsync($"{Base}recibo-pdf?codempresa={codempresa}&id={idCobroExterno}")
                .ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
            return await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Marca durablemente la operación como aplicada localmente.
        /// </summary>
        public bool ConfirmarAplicacionDurable(string idempotencyKey) => _post.MarkApplied(idempotencyKey);

        /// <summary>
        /// Used by every JSON read. A non-success status throws, and a body of literal null
        /// deserializes to default(T), so list results can come back null.
        /// </summary>
        private async Task<T> GetAsync<T>(string ruta)
        {
            using var respuesta = await _http.GetAsync(ruta).ConfigureAwait(false);
            respuesta.EnsureSuccessStatusCode();
            return await respuesta.Content.ReadFromJsonAsync<T>().ConfigureAwait(false);
        }
    }
}
