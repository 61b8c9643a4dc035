/*
 * Implements the conciliation log service by posting each entry as JSON to the log endpoint, using
 * the factory's shared client unless one is supplied.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class ConciliacionBancariaLogApiClient : IConciliacionBancariaLogService
    {
        private readonly System.Net.Http.HttpClient _http;

        public ConciliacionBancariaLogApiClient() : this(HttpFactory.Instance) { }

        public ConciliacionBancariaLogApiClient(System.Net.Http.HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task Insertar(ConciliacionBancariaLogInsertarDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/conciliacion-bancaria-log/insertar", input).ConfigureAwait(false))
            {
                // Any non-success status throws HttpRequestException; the response body is never
                // read.
                resp.EnsureSuccessStatusCode();
            }
        }
    }
}
