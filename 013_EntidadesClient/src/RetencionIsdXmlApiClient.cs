/*
 * Sends retention XML to a REST backend and reads JSON replies, implementing
 * IRetencionIsdXmlService. Parsear and Guardar post the raw XML built by CrearSolicitudXml, while
 * Consultar and Obtener issue GETs with the company code in the query string. Every call passes
 * the response through VerificarAsync before deserializing, so a non-success status surfaces as
 * InvalidOperationException rather than as an empty DTO. A JSON null body is replaced by a new
 * empty DTO, so a successful call returns a non-null result.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP para el backend de Retención ISD. La UI y automatizaciones usan
    /// <see cref="IRetencionIsdXmlService"/>; este cliente traduce a llamadas REST.
    /// </summary>
    public sealed class RetencionIsdXmlApiClient : IRetencionIsdXmlService
    {
        private readonly HttpClient _http;

        /// <summary>Usa <see cref="HttpFactory.GalvefenInstance"/>.</summary>
        public RetencionIsdXmlApiClient() : this(HttpFactory.GalvefenInstance) { }

        /// <param name="http">
        /// HttpClient con BaseAddress = URL de la API protegida.
        /// </param>
        public RetencionIsdXmlApiClient(HttpClient http)
        {
            // A null client is rejected at construction, so later calls never fail on a null
            // _http.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<RetencionIsdXmlComprobanteDto> Parsear(int codempresa, string contenidoXml)
        {
            using var request = CrearSolicitudXml(HttpMethod.Post, "api/retencion-isd/parse?codempresa=" + codempresa, contenidoXml);
            using var response = await _http.SendAsync(request).ConfigureAwait(false);
            await VerificarAsync(response).ConfigureAwait(false);
            return await response.Content.ReadFromJsonAsync<RetencionIsdXmlComprobanteDto>().ConfigureAwait(false)
                ?? new RetencionIsdXmlComprobanteDto();
        }

        /// <summary>
        /// Takes a key from IdempotencyKeyHelper.NewKey on each call. To send the same key again on
        /// a retry, call the three-argument overload with that key.
        /// </summary>
        public Task<RetencionIsdXmlResultadoGuardadoDto> Guardar(int codempresa, string contenidoXml)
        {
            return Guardar(codempresa, contenidoXml, IdempotencyKeyHelper.NewKey());
        }

        public async Task<RetencionIsdXmlResultadoGuardadoDto> Guardar(int codempresa, string contenidoXml, string idempotencyKey)
        {
            using var request = CrearSolicitudXml(HttpMethod.Post, "api/retencion-isd?codempresa=" + codempresa, contenidoXml);
            // ApplyExact puts the caller's key on this request only, so the key travels with this
            // one POST.
            IdempotencyKeyHelper.ApplyExact(request, idempotencyKey);
            using var response = await _http.SendAsync(request).ConfigureAwait(false);
            await VerificarAsync(response).ConfigureAwait(false);
            return await response.Content.ReadFromJsonAsync<RetencionIsdXmlResultadoGuardadoDto>().ConfigureAwait(false)
                ?? new RetencionIsdXmlResultadoGuardadoDto();
        }

        public async Task<System.Collections.Generic.List<RetencionIsdXmlListaDto>> Consultar(int codempresa, int anio, int mes)
        {
            var url = "api/retencion-isd?codempresa=" + codempresa + "&anio=" + anio + "&mes=" + mes;
            using var response = await _http.GetAsync(url).ConfigureAwait(false);
            await VerificarAsync(response).ConfigureAwait(false);
            return await response.Content.ReadFromJsonAsync<System.Collections.Generic.List<RetencionIsdXmlListaDto>>().ConfigureAwait(false)
                ?? new System.Collections.Generic.List<RetencionIsdXmlListaDto>();
        }

        public async Task<RetencionIsdXmlObtenerDto> Obtener(int codempresa, int idRetencionIsd)
        {
            // Example: Obtener(7, 42) requests api/retencion-isd/42?codempresa=7, resolved against
            // the HttpClient BaseAddress.
            var url = "api/retencion-isd/" + idRetencionIsd + "?codempresa=" + codempresa;
            using var response = await _http.GetAsync(url).ConfigureAwait(false);
            await VerificarAsync(response).ConfigureAwait(false);
            return await response.Content.ReadFromJsonAsync<RetencionIsdXmlObtenerDto>().ConfigureAwait(false)
                ?? new RetencionIsdXmlObtenerDto();
        }

        private static HttpRequestMessage CrearSolicitudXml(HttpMethod method, string url, string contenidoXml)
        {
            // A null XML is sent as an empty UTF-8 body labeled application/xml, so the request
            // always carries content.
            return new HttpRequestMessage(method, url)
            {
                Content = new StringContent(contenidoXml ?? "", Encoding.UTF8, "application/xml")
            };
        }

        private static async Task VerificarAsync(HttpResponseMessage response)
        {
            // On failure, LeerDetalleAsync reads the detail from the response and it becomes the
            // exception message, so callers get more than the bare status code.
            if (response.IsSuccessStatusCode) return;
            var detalle = await ApiErrorHelper.LeerDetalleAsync(response).ConfigureAwait(false);
            throw new InvalidOperationException(detalle);
        }
    }
}
