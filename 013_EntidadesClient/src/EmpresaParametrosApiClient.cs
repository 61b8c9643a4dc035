/*
 * Implements IEmpresaParametrosService over HTTP, with one GET or POST per method to a relative
 * api/empresa-parametros path. Each response is disposed when its method finishes. Reads
 * deserialize JSON bodies, and writes send either a JSON body or query-string values. A
 * non-success status that is not handled earlier raises HttpRequestException through
 * EnsureSuccessStatusCode.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class EmpresaParametrosApiClient : IEmpresaParametrosService
    {
        /// <summary>
        /// Every request uses a relative path, so this client must have a BaseAddress; without one,
        /// the requests throw InvalidOperationException.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// Uses the shared client from HttpFactory.Instance.
        /// </summary>
        public EmpresaParametrosApiClient() : this(HttpFactory.Instance) { }
        /// <summary>
        /// A null client is rejected at construction, so later calls can use _http without checks.
        /// </summary>
        public EmpresaParametrosApiClient(HttpClient http) { _http = http ?? throw new ArgumentNullException(nameof(http)); }

        public async Task<EmpresaParametrosDto> Top1(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/empresa-parametros/top1?codempresa={codempresa}").ConfigureAwait(false))
            {
                // 404 and 400 map to null; any other failing status throws on the next line.
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                    return null;
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<EmpresaParametrosDto>().ConfigureAwait(false);
            }
        }

        public async Task<List<EmpresaParametrosDto>> Top1AsList(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/empresa-parametros/top1-list?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                var list = await resp.Content.ReadFromJsonAsync<List<EmpresaParametrosDto>>().ConfigureAwait(false);
                // A JSON null body becomes an empty list, so the list methods never return null to
                // callers.
                return list ?? new List<EmpresaParametrosDto>();
            }
        }

        public async Task<List<EmpresaParametros2Dto>> Top2(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/empresa-parametros/top2?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                var list = await resp.Content.ReadFromJsonAsync<List<EmpresaParametros2Dto>>().ConfigureAwait(false);
                return list ?? new List<EmpresaParametros2Dto>();
            }
        }

        public async Task<List<EmpresaParametrosAtajoDto>> Atajos(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/empresa-parametros/atajos?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                var list = await resp.Content.ReadFromJsonAsync<List<EmpresaParametrosAtajoDto>>().ConfigureAwait(false);
                return list ?? new List<EmpresaParametrosAtajoDto>();
            }
        }

        public async Task ActualizarContabilidadEnLinea(int valor, int codempresa)
        {
            // Both values travel in the query string with no request body; they are ints, so no
            // escaping is needed.
            using (HttpResponseMessage resp = await _http.PostAsync($"api/empresa-parametros/actualizar-contabilidad-en-linea?valor={valor}&codempresa={codempresa}", null).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task ActualizarLogo2(EmpresaParametrosActualizarLogoInputDto input)
        {
            // The input DTO is serialized as the JSON body, including the logo bytes.
            using (HttpResponseMessage resp = await _http.PostAsJsonAsync("api/empresa-parametros/actualizar-logo2", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task ActualizarParametros(EmpresaParametrosActualizarParametrosInputDto input)
        {
            // The parameter DTO is posted as JSON; a failing status throws and nothing is
            // returned.
            using (HttpResponseMessage resp = await _http.PostAsJsonAsync("api/empresa-parametros/actualizar-parametros", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task ActualizarOrdenDiarios(int ordenDiarios, int codempresa)
        {
            // Sends ordenDiarios and codempresa as query values with an empty body.
            using (HttpResponseMessage resp = await _http.PostAsync($"api/empresa-parametros/actualizar-orden-diarios?ordenDiarios={ordenDiarios}&codempresa={codempresa}", null).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }
    }
}
