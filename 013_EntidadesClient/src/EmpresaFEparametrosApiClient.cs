/*
 * Implements IEmpresaFEparametrosService over HTTP on the injected or shared HttpClient. Obtener
 * issues a GET to the obtener route and Guardar posts the DTO as JSON to the guardar route, and
 * both throw on any non-success status.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP para IEmpresaFEparametrosService. Usa HttpFactory.Instance
    /// (misma convención que EmpresaApiClient).
    /// </summary>
    public class EmpresaFEparametrosApiClient : IEmpresaFEparametrosService
    {
        private readonly HttpClient _http;

        public EmpresaFEparametrosApiClient() : this(HttpFactory.Instance) { }

        public EmpresaFEparametrosApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<EmpresaFEparametrosDto> Obtener(int codempresa)
        {
            using (var resp = await _http
                .GetAsync($"api/empresa-fe-parametros/obtener?codempresa={codempresa}")
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                var dto = await resp.Content
                    .ReadFromJsonAsync<EmpresaFEparametrosDto>()
                    .ConfigureAwait(false);
                // A JSON null body becomes a new DTO with only Codempresa set from the request, so
                // callers never receive null.
                return dto ?? new EmpresaFEparametrosDto { Codempresa = codempresa };
            }
        }

        public async Task Guardar(EmpresaFEparametrosDto dto)
        {
            using (var resp = await _http
                .PostAsJsonAsync("api/empresa-fe-parametros/guardar", dto)
                .ConfigureAwait(false))
            {
                // The response body is ignored, and only the status code is checked.
                resp.EnsureSuccessStatusCode();
            }
        }
    }
}
