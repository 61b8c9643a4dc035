/*
 * HTTP implementation of the article requisition service. It POSTs a JSON input DTO and reads back
 * a GalvefenTablaDto, for a query either by supplier or by text string.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class ArticuloRequisicionApiClient : IArticuloRequisicionService
    {
        private readonly HttpClient _http;

        public ArticuloRequisicionApiClient() : this(HttpFactory.Instance) { }
        public ArticuloRequisicionApiClient(HttpClient http)
        {
            // A null client throws here rather than at the first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<GalvefenTablaDto> ObtenerConsulta(ArticuloRequisicionConsultaInputDto input)
        {
            // Any non-success status throws from EnsureSuccessStatusCode. A JSON null body is
            // replaced by an empty GalvefenTablaDto, so callers never receive null.
            using var resp = await _http.PostAsJsonAsync("api/articulo-requisicion/obtener-consulta", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false) ?? new GalvefenTablaDto();
        }

        public async Task<GalvefenTablaDto> ObtenerConsultaCadena(ArticuloRequisicionConsultaCadenaInputDto input)
        {
            // Same flow as ObtenerConsulta, aimed at the text-string endpoint with its own input
            // shape.
            using var resp = await _http.PostAsJsonAsync("api/articulo-requisicion/obtener-consulta-cadena", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false) ?? new GalvefenTablaDto();
        }
    }
}
