/*
 * Client for received-document reconciliation: three GET queries by company and date that return
 * lists, and one POST that requests a download by key. Dates are sent as invariant yyyy-MM-dd and
 * the type is URL-escaped. Non-success statuses throw HttpRequestException through
 * EnsureSuccessStatusCode instead of being returned as results.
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
    public sealed class SriCuadreRecibidoApiClient : ISriCuadreRecibidoService
    {
        private readonly HttpClient _http;
        public SriCuadreRecibidoApiClient() : this(HttpFactory.Instance) { }
        public SriCuadreRecibidoApiClient(HttpClient http) { _http = http ?? throw new ArgumentNullException(nameof(http)); }

        /// <summary>
        /// Only the date part is sent, so the time of day in desde and hasta is dropped.
        /// </summary>
        public Task<List<SriCuadreRecibidoDiaDto>> ListarAsync(int codempresa, DateTime desde, DateTime hasta, CancellationToken cancellationToken = default)
        {
            string url = "api/sri-cuadre-recibidos?codempresa=" + codempresa.ToString(CultureInfo.InvariantCulture) + "&desde=" + Fecha(desde) + "&hasta=" + Fecha(hasta);
            return GetListaAsync<SriCuadreRecibidoDiaDto>(url, cancellationToken);
        }

        public Task<List<SriCuadreRecibidoDetalleDto>> DetalleAsync(int codempresa, DateTime fecha, string tipoSri, CancellationToken cancellationToken = default)
        {
            return GetListaAsync<SriCuadreRecibidoDetalleDto>("api/sri-cuadre-recibidos/detalle" + Query(codempresa, fecha, tipoSri), cancellationToken);
        }

        public Task<List<SriRecibidosFallidoDto>> FallidosAsync(int codempresa, DateTime fecha, string tipoSri, CancellationToken cancellationToken = default)
        {
            return GetListaAsync<SriRecibidosFallidoDto>("api/sri-cuadre-recibidos/fallidos" + Query(codempresa, fecha, tipoSri), cancellationToken);
        }

        /// <summary>
        /// Throws on null input before any request is built. The whole input is sent as JSON, and
        /// input.IdempotencyKey goes to IdempotencyKeyHelper.ApplyExact as given, without the GUID
        /// normalization used for authorization requests.
        /// </summary>
        public async Task<SriCuadreDescargarClaveResultDto> DescargarClaveAsync(SriCuadreDescargarClaveDto input, CancellationToken cancellationToken = default)
        {
            if (input == null) throw new ArgumentNullException(nameof(input));
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "api/sri-cuadre-recibidos/descargar-clave"))
            {
                request.Content = JsonContent.Create(input);
                IdempotencyKeyHelper.ApplyExact(request, input.IdempotencyKey);
                using (HttpResponseMessage response = await _http.SendAsync(request, cancellationToken).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    // No fallback is applied, so a body holding the JSON literal null returns
                    // null.
                    return await response.Content.ReadFromJsonAsync<SriCuadreDescargarClaveResultDto>().ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// InvariantCulture keeps the date format and separators fixed regardless of the machine's
        /// culture settings.
        /// </summary>
        private static string Fecha(DateTime f) { return f.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture); }
        /// <summary>
        /// A null tipoSri is sent as an empty tipo parameter. Other values are escaped, so
        /// characters such as '&amp;' or spaces cannot split the query.
        /// </summary>
        private static string Query(int codempresa, DateTime fecha, string tipoSri)
        {
            return "?codempresa=" + codempresa.ToString(CultureInfo.InvariantCulture) + "&fecha=" + Fecha(fecha) + "&tipo=" + Uri.EscapeDataString(tipoSri ?? "");
        }
        /// <summary>
        /// Shared GET for the list endpoints. It throws on a non-success status, and a null JSON
        /// body yields an empty list.
        /// </summary>
        private async Task<List<T>> GetListaAsync<T>(string url, CancellationToken ct)
        {
            using (HttpResponseMessage response = await _http.GetAsync(url, ct).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadFromJsonAsync<List<T>>().ConfigureAwait(false) ?? new List<T>();
            }
        }
    }
}
