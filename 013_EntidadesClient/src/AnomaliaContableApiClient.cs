/*
 * Talks to the accounting-anomaly endpoints under api/anomalias-contables: one long-running
 * listing, a parameter read, and three POST operations that each return an integer. The listing
 * goes through a separate static client with a longer timeout and honours the caller's
 * cancellation token. Every other call uses the injected client. All responses pass through
 * AsegurarAsync, which turns a failed status into an InvalidOperationException carrying either the
 * server's detail text or a fixed context message with the status code.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP del modulo de anomalias contables. Se comunica con la API
    /// /api/anomalias-contables.
    /// </summary>
    public class AnomaliaContableApiClient : IAnomaliaContableService
    {
        private readonly HttpClient _http;
        // La revision de anomalias puede tardar: usa un cliente con timeout de 10 minutos
        // y admite cancelacion por el token recibido.
        private static readonly HttpClient _httpLargo = HttpFactory.CreateClientWithTimeout(TimeSpan.FromMinutes(10));

        public AnomaliaContableApiClient() : this(HttpFactory.Instance) { }

        public AnomaliaContableApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<AnomaliaContableListaDto> Listar(int codempresa, DateTime desde, DateTime hasta, string? tipos, bool incluirRevisadas, CancellationToken ct = default)
        {
            // Dates are sent as yyyy-MM-dd with the invariant culture, so the query does not
            // depend on the machine's locale. tipos is left out entirely when null or blank. The
            // flag is spelled in lowercase, so incluirRevisadas false produces
            // &incluirRevisadas=false.
            var qs = $"api/anomalias-contables/listar?codempresa={codempresa}"
                   + $"&desde={desde.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}"
                   + $"&hasta={hasta.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}"
                   + (string.IsNullOrWhiteSpace(tipos) ? "" : "&tipos=" + Uri.EscapeDataString(tipos))
                   + $"&incluirRevisadas={(incluirRevisadas ? "true" : "false")}";

            using var resp = await _httpLargo.GetAsync(qs, ct).ConfigureAwait(false);
            await AsegurarAsync(resp, "La revision de anomalias no se pudo completar").ConfigureAwait(false);
            // The token is also passed to the body read, so cancellation applies to deserializing
            // the result and not only to sending the request.
            return await resp.Content.ReadFromJsonAsync<AnomaliaContableListaDto>(cancellationToken: ct).ConfigureAwait(false)
                   ?? new AnomaliaContableListaDto();
        }

        public async Task<List<AnomaliaContableParametroDto>> ObtenerParametros(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/anomalias-contables/parametros?codempresa={codempresa}").ConfigureAwait(false);
            await AsegurarAsync(resp, "No se pudieron leer los parametros").ConfigureAwait(false);
            return await resp.Content.ReadFromJsonAsync<List<AnomaliaContableParametroDto>>().ConfigureAwait(false)
                   ?? new List<AnomaliaContableParametroDto>();
        }

        public Task<int> GuardarParametros(AnomaliaContableParametrosGuardarInputDto input)
            => PostInt("api/anomalias-contables/parametros", input, "No se pudieron guardar los parametros");

        public Task<int> MarcarRevision(AnomaliaContableRevisionInputDto input)
            => PostInt("api/anomalias-contables/revision", input, "No se pudo guardar la revision");

        public Task<int> DeshacerRevision(AnomaliaContableRevisionDeshacerInputDto input)
            => PostInt("api/anomalias-contables/revision/deshacer", input, "No se pudo deshacer la revision");

        /// <summary>
        /// Shared by the three POST methods: the body is serialized as JSON, and the reply is read
        /// as a bare JSON integer.
        /// </summary>
        private async Task<int> PostInt(string url, object body, string contexto)
        {
            using var resp = await _http.PostAsJsonAsync(url, body).ConfigureAwait(false);
            await AsegurarAsync(resp, contexto).ConfigureAwait(false);
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        private static async Task AsegurarAsync(HttpResponseMessage resp, string contexto)
        {
            if (resp.IsSuccessStatusCode) return;
            string detalle = await ApiErrorHelper.LeerDetalleAsync(resp).ConfigureAwait(false);
            // Example: a 500 with no readable detail and the context "No se pudo guardar la
            // revision" produces the message "No se pudo guardar la revision (500).". Any
            // non-blank detail replaces the context message entirely.
            throw new InvalidOperationException(string.IsNullOrWhiteSpace(detalle)
                ? $"{contexto} ({(int)resp.StatusCode})."
                : detalle);
        }
    }
}
