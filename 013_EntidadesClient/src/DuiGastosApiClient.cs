/*
 * Implements IDuiGastosService with a single GET to api/dui-gastos/cbo-gasto. It throws
 * HttpRequestException on a non-2xx status and returns an empty list when the body deserializes to
 * null.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class DuiGastosApiClient : IDuiGastosService
    {
        private readonly HttpClient _http;

        public DuiGastosApiClient() : this(HttpFactory.Instance) { }
        /// <summary>
        /// A null client is rejected at construction, so CboGasto never dereferences a missing one.
        /// </summary>
        public DuiGastosApiClient(HttpClient http) { _http = http ?? throw new System.ArgumentNullException(nameof(http)); }

        public async Task<List<DuiGastosCboDto>> CboGasto()
        {
            using var resp = await _http.GetAsync("api/dui-gastos/cbo-gasto").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<DuiGastosCboDto>>().ConfigureAwait(false) ?? new();
        }
    }
}
