/*
 * Wraps the promotions, price-by-quantity and rounding-prize endpoints of a REST API behind typed
 * async methods. The GET methods build query strings, throw on any non-success status and replace
 * a JSON null body with an empty DTO or list. Every write operation goes through the private
 * PostAsync, which sends the input as JSON. Unlike the GETs, it also reads a 400 response as a
 * result object, so validation outcomes reach the caller as data rather than as exceptions. The
 * only state is the HttpClient, which is either passed in or taken from HttpFactory.Instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class PromocionesApiClient
    {
        private readonly HttpClient _http;

        public PromocionesApiClient() : this(HttpFactory.Instance) { }
        /// <summary>
        /// Rejects a null client up front, so later calls cannot fail on a null field.
        /// </summary>
        public PromocionesApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<PromocionesTableroDto> TableroAsync(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/promociones/tablero?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<PromocionesTableroDto>().ConfigureAwait(false) ?? new PromocionesTableroDto();
        }

        /// <summary>
        /// Like every POST wrapper, this returns the deserialized result even for a 400 response,
        /// so callers must inspect the returned DTO rather than rely on an exception.
        /// </summary>
        public Task<PromocionOperacionResultDto> GuardarPoliticasAsync(PromocionPoliticasGuardarDto input) =>
            PostAsync<PromocionOperacionResultDto>("api/promociones/politicas/guardar", input);

        public Task<PromocionOperacionResultDto> GuardarArticulosAsync(PromocionArticulosGuardarDto input) =>
            PostAsync<PromocionOperacionResultDto>("api/promociones/articulos/guardar", input);

        public Task<PromocionOperacionResultDto> CaducarArticuloAsync(PromocionCaducarDto input) =>
            PostAsync<PromocionOperacionResultDto>("api/promociones/articulos/caducar", input);

        public Task<PromocionOperacionResultDto> GuardarGeneralesAsync(PromocionGeneralesGuardarDto input) =>
            PostAsync<PromocionOperacionResultDto>("api/promociones/generales/guardar", input);

        public Task<PromocionOperacionResultDto> GuardarPreciosCantidadAsync(PoliticaPrecioCantidadGuardarDto input) =>
            PostAsync<PromocionOperacionResultDto>("api/promociones/precio-cantidad/guardar", input);

        public Task<PromocionOperacionResultDto> MarcarEntregadoAsync(PromocionGanadorEntregarDto input) =>
            PostAsync<PromocionOperacionResultDto>("api/promociones/ganadores/entregar", input);

        public async Task<PoliticaPrecioEscalasDto> EscalasAsync(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/promociones/precio-cantidad/escalas?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<PoliticaPrecioEscalasDto>().ConfigureAwait(false) ?? new PoliticaPrecioEscalasDto();
        }

        public async Task<PoliticaPrecioResolverResultDto> ResolverPrecioAsync(int codempresa, string codarticulo, decimal cantidad, string codlista)
        {
            // Text codes are escaped and null becomes empty. The invariant culture writes a
            // quantity of 2.5 as "2.5", never as "2,5" under a comma-decimal culture.
            var url = "api/promociones/precio-cantidad/resolver?codempresa=" + codempresa
                + "&codarticulo=" + Uri.EscapeDataString(codarticulo ?? "")
                + "&cantidad=" + cantidad.ToString(CultureInfo.InvariantCulture)
                + "&codlista=" + Uri.EscapeDataString(codlista ?? "");
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<PoliticaPrecioResolverResultDto>().ConfigureAwait(false) ?? new PoliticaPrecioResolverResultDto();
        }

        public async Task<List<PromocionPremioAvisoDto>> PremiosVentaAsync(int codempresa, int codfactura)
        {
            using var resp = await _http.GetAsync($"api/promociones/premios-venta?codempresa={codempresa}&codfactura={codfactura}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<PromocionPremioAvisoDto>>().ConfigureAwait(false) ?? new List<PromocionPremioAvisoDto>();
        }

        public async Task<PremioRedondeoVistaPreviaDto> RedondeoVistaPreviaAsync(int codempresa, int codfactura, decimal premio)
        {
            // premio also uses the invariant culture, so the decimal separator in the query is
            // always a dot.
            var url = "api/premio-redondeo/vista-previa?codempresa=" + codempresa
                + "&codfactura=" + codfactura
                + "&premio=" + premio.ToString(CultureInfo.InvariantCulture);
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<PremioRedondeoVistaPreviaDto>().ConfigureAwait(false) ?? new PremioRedondeoVistaPreviaDto();
        }

        public Task<PremioRedondeoResultDto> RegistrarRedondeoAsync(PremioRedondeoRegistrarInputDto input) =>
            PostAsync<PremioRedondeoResultDto>("api/premio-redondeo/registrar", input);

        public async Task<PremioRedondeoResultDto> RedondeoDeMovimientoAsync(int codempresa, int codmovimientoPremio)
        {
            // The movement code is a path segment, while the company goes in the query string.
            using var resp = await _http.GetAsync($"api/premio-redondeo/movimiento/{codmovimientoPremio}?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<PremioRedondeoResultDto>().ConfigureAwait(false) ?? new PremioRedondeoResultDto();
        }

        /// <summary>
        /// The class and new() constraints let a JSON null body fall back to new T().
        /// </summary>
        private async Task<T> PostAsync<T>(string url, object body) where T : class, new()
        {
            using var resp = await _http.PostAsJsonAsync(url, body).ConfigureAwait(false);
            // Un 400 se deserializa igual; otros códigos lanzan.
            if (!resp.IsSuccessStatusCode && resp.StatusCode != HttpStatusCode.BadRequest)
                resp.EnsureSuccessStatusCode();
            try
            {
                // For a 400 response this reads the error payload as T, and a JSON null gives a
                // default-constructed T.
                return await resp.Content.ReadFromJsonAsync<T>().ConfigureAwait(false) ?? new T();
            }
            catch
            {
                // If parsing fails on a 400 response, for example because the body is plain text
                // or HTML, the parse error is replaced by the HttpRequestException for the status.
                // On a success status the original parse exception is rethrown.
                if (!resp.IsSuccessStatusCode) resp.EnsureSuccessStatusCode();
                throw;
            }
        }
    }
}
