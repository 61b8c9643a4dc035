/*
 * Fetches tabular query results from five GET endpoints under api/consultas-generales, each keyed
 * by company code and year, and returns each reply as a GalvefenTablaDto. Every public method
 * builds its query string and passes it to the private Get, which decides how each status code
 * maps to a result.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>Cliente del servicio de consultas generales GALVEFEN.</summary>
    public class ConsultasGeneralesApiClient : IConsultasGeneralesService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// The parameterless path takes its client from HttpFactory.Instance. The other constructor
        /// rejects null, so Get never works with a missing client.
        /// </summary>
        public ConsultasGeneralesApiClient() : this(HttpFactory.Instance) { }
        public ConsultasGeneralesApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public Task<GalvefenTablaDto> ObtenerNoContabilizado(int codempresa, int anio)
            => Get($"api/consultas-generales/no-contabilizado?codempresa={codempresa}&anio={anio}");
        public Task<GalvefenTablaDto> ObtenerContabilizados(int codempresa, int anio)
            => Get($"api/consultas-generales/contabilizados?codempresa={codempresa}&anio={anio}");
        public Task<GalvefenTablaDto> ObtenerSinRetencion(int codempresa, int anio)
            => Get($"api/consultas-generales/sin-retencion?codempresa={codempresa}&anio={anio}");
        public Task<GalvefenTablaDto> ObtenerAnulados(int codempresa, int anio)
            => Get($"api/consultas-generales/anulados?codempresa={codempresa}&anio={anio}");
        /// <summary>
        /// variacion and descuadres are appended as plain integers. No escaping is needed because
        /// every parameter is an int.
        /// </summary>
        public Task<GalvefenTablaDto> ObtenerContabilizadoDescuadres(int codempresa, int anio, int variacion, int descuadres)
            => Get($"api/consultas-generales/contabilizado-descuadres?codempresa={codempresa}&anio={anio}&variacion={variacion}&descuadres={descuadres}");

        private async Task<GalvefenTablaDto> Get(string path)
        {
            using (var resp = await _http.GetAsync(path).ConfigureAwait(false))
            {
                // 404 and 400 are not treated as errors here; the caller gets an empty table. Any
                // other non-2xx status throws HttpRequestException from EnsureSuccessStatusCode.
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                    return new GalvefenTablaDto(); // sin datos / filtros inválidos -> tabla vacía
                resp.EnsureSuccessStatusCode();
                // A body of JSON null deserializes to null and is also replaced by an empty table,
                // so callers never receive null.
                return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false) ?? new GalvefenTablaDto();
            }
        }
    }
}
