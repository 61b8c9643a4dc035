/*
 * Posts a paging request as JSON to the obtener-paginado endpoint and reads the JSON reply into a
 * result DTO. It uses an HttpClient passed by the caller, or HttpFactory.Instance when the
 * parameterless constructor is used.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class ComprobantePaginadoApiClient : IComprobantePaginadoService
    {
        private readonly HttpClient _http;

        public ComprobantePaginadoApiClient() : this(HttpFactory.Instance) { }

        public ComprobantePaginadoApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<ComprobantePaginadoResultDto> ObtenerPaginadoAsync(ComprobantePaginadoInputDto input)
        {
            // A null input is replaced by a default DTO, so the server still receives a JSON body.
            using (var resp = await _http.PostAsJsonAsync("api/comprobante-paginado/obtener-paginado", input ?? new ComprobantePaginadoInputDto())
                                         .ConfigureAwait(false))
            {
                // Non-success status codes throw HttpRequestException here, before any parsing.
                resp.EnsureSuccessStatusCode();
                // A JSON null body yields an empty result DTO rather than null.
                return await resp.Content.ReadFromJsonAsync<ComprobantePaginadoResultDto>().ConfigureAwait(false)
                       ?? new ComprobantePaginadoResultDto();
            }
        }
    }
}
