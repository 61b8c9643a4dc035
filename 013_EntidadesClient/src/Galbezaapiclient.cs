/*
 * Wraps the galbeza HTTP endpoints behind IGalbezaService: two list reads, three batch mutations,
 * and an agent flow made of requests, house and master lookups, verified registration and a
 * manifest. Every call goes through the one HttpClient in _http. The three batch mutations share
 * PostLoteAsync and differ only in URL. Lookups by key return null on 404 and throw on any other
 * error status, while RegistrarVerificadaAsync turns a 400 into a result object instead of an
 * exception.
 */
namespace Entidades.Client
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Json;
    using System.Threading.Tasks;
    using Entidades.Contracts.Dtos;
    using Entidades.Contracts.Services;

    /// <summary>
    /// Implementación de <see cref="IGalbezaService"/> como cliente HTTP contra
    /// <c>api/galbeza</c>. Toma el endpoint del mismo <see cref="HttpFactory"/> que el
    /// resto de los <c>*ApiClient</c>.
    /// </summary>
    public class GalbezaApiClient : IGalbezaService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// Passing null, or nothing, falls back to HttpFactory.Instance, whereas the other clients'
        /// HttpClient constructors throw on null.
        /// </summary>
        public GalbezaApiClient(HttpClient http = null)
        {
            _http = http ?? HttpFactory.Instance;
        }

        // ---- Lecturas ----
        public async Task<List<GalbezaBandejaItemDto>> BandejaAsync(int codempresa)
            => await _http.GetFromJsonAsync<List<GalbezaBandejaItemDto>>(
                   $"api/galbeza/bandeja?codempresa={codempresa}").ConfigureAwait(false)
               ?? new List<GalbezaBandejaItemDto>();

        /// <summary>
        /// GetFromJsonAsync throws on an error status, so only a body of JSON null reaches the
        /// empty-list fallback; BandejaAsync works the same way.
        /// </summary>
        public async Task<List<GalbezaDescartadaItemDto>> DescartadasAsync(int codempresa)
            => await _http.GetFromJsonAsync<List<GalbezaDescartadaItemDto>>(
                   $"api/galbeza/descartadas?codempresa={codempresa}").ConfigureAwait(false)
               ?? new List<GalbezaDescartadaItemDto>();

        // ---- Mutaciones: un POST con el lote en el body. ----
        public Task<GalbezaLoteResultadoDto> PromoverAsync(GalbezaLoteInputDto input)
            => PostLoteAsync("api/galbeza/promover", input);

        public Task<GalbezaLoteResultadoDto> DescartarAsync(GalbezaLoteInputDto input)
            => PostLoteAsync("api/galbeza/descartar", input);

        public Task<GalbezaLoteResultadoDto> RevertirDescarteAsync(GalbezaLoteInputDto input)
            => PostLoteAsync("api/galbeza/revertir-descarte", input);

        /// <summary>
        /// The status is checked before reading, so a failing call throws HttpRequestException
        /// instead of parsing an error body; a null body becomes an empty result, so the batch
        /// methods never return null.
        /// </summary>
        private async Task<GalbezaLoteResultadoDto> PostLoteAsync(string url, GalbezaLoteInputDto input)
        {
            var msg = await _http.PostAsJsonAsync(url, input).ConfigureAwait(false);
            msg.EnsureSuccessStatusCode();
            return await msg.Content.ReadFromJsonAsync<GalbezaLoteResultadoDto>().ConfigureAwait(false)
                   ?? new GalbezaLoteResultadoDto();
        }

        // ---- flujo por agente ----

        public async Task<GalbezaSolicitudDto> SolicitarAsync(GalbezaSolicitudInputDto input)
        {
            var msg = await _http.PostAsJsonAsync("api/galbeza/solicitudes", input)
                .ConfigureAwait(false);
            msg.EnsureSuccessStatusCode();
            // No fallback here: a body of JSON null returns null to the caller.
            return await msg.Content.ReadFromJsonAsync<GalbezaSolicitudDto>().ConfigureAwait(false);
        }

        public async Task<GalbezaSolicitudDto> EstadoSolicitudAsync(int idSenal, int codempresa)
        {
            var msg = await _http.GetAsync(
                $"api/galbeza/solicitudes/{idSenal}?codempresa={codempresa}").ConfigureAwait(false);
            // Only 404 maps to null; other error statuses throw on the next line, so callers can
            // tell "no such request" from a failure.
            if (msg.StatusCode == System.Net.HttpStatusCode.NotFound) return null; // no existe
            msg.EnsureSuccessStatusCode();
            return await msg.Content.ReadFromJsonAsync<GalbezaSolicitudDto>().ConfigureAwait(false);
        }

        public async Task<GalbezaHouseDto> HouseAsync(string numero, int codempresa)
        {
            // The number is URL-escaped so characters such as & or spaces stay inside one
            // parameter; null is sent as an empty value.
            var msg = await _http.GetAsync(
                $"api/galbeza/house?numero={Uri.EscapeDataString(numero ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            if (msg.StatusCode == System.Net.HttpStatusCode.NotFound) return null;
            msg.EnsureSuccessStatusCode();
            return await msg.Content.ReadFromJsonAsync<GalbezaHouseDto>().ConfigureAwait(false);
        }

        public async Task<GalbezaMasterOrigenDto> MasterOrigenAsync(int idAWB, int codempresa)
        {
            var msg = await _http.GetAsync(
                $"api/galbeza/master-origen?idAWB={idAWB}&codempresa={codempresa}").ConfigureAwait(false);
            if (msg.StatusCode == System.Net.HttpStatusCode.NotFound) return null;
            msg.EnsureSuccessStatusCode();
            return await msg.Content.ReadFromJsonAsync<GalbezaMasterOrigenDto>().ConfigureAwait(false);
        }

        public async Task<GalbezaRegistroResultadoDto> RegistrarVerificadaAsync(
            GalbezaRegistroVerificadoInputDto input)
        {
            var msg = await _http.PostAsJsonAsync("api/galbeza/registrar-verificada", input)
                .ConfigureAwait(false);
            // 400 is tested before EnsureSuccessStatusCode, which would otherwise throw for it.
            if (msg.StatusCode == System.Net.HttpStatusCode.BadRequest)
            {
                // Rechazo sin envelope → resultado sintético con el texto del body.
                var raw = await msg.Content.ReadAsStringAsync().ConfigureAwait(false);
                // Trim('"') strips the quotes of a body that is a plain JSON string, so "texto"
                // arrives as texto; a blank body gets a fixed message instead.
                return new GalbezaRegistroResultadoDto
                {
                    Resultado = "DATOS_INVALIDOS",
                    Mensaje = string.IsNullOrWhiteSpace(raw) ? "Solicitud rechazada (400)." : raw.Trim('"'),
                };
            }
            msg.EnsureSuccessStatusCode();
            // Any other error status has already thrown, and a JSON null body becomes
            // SIN_RESULTADO, so the method never returns null.
            return await msg.Content.ReadFromJsonAsync<GalbezaRegistroResultadoDto>().ConfigureAwait(false)
                   ?? new GalbezaRegistroResultadoDto
                   { Resultado = "SIN_RESULTADO", Mensaje = "Respuesta vacia." };
        }

        /// <summary>
        /// Same pattern as the other list reads: error statuses throw, and a JSON null body gives
        /// an empty list.
        /// </summary>
        public async Task<List<GalbezaManifiestoLineaDto>> ManifiestoAsync(int idAgente, int codempresa)
            => await _http.GetFromJsonAsync<List<GalbezaManifiestoLineaDto>>(
                   $"api/galbeza/manifiesto?idAgente={idAgente}&codempresa={codempresa}").ConfigureAwait(false)
               ?? new List<GalbezaManifiestoLineaDto>();
    }
}
