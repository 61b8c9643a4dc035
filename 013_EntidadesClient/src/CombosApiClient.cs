/*
 * Posts the purchase-combos inputs as JSON and reads back a list of tables. Any non-success status
 * throws HttpRequestException.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// HttpClient para /api/combos/* (transporte puro; el DataSet lo arma Combos.cs).
    /// </summary>
    public class CombosApiClient : ICombosService
    {
        private readonly HttpClient _http;
        public CombosApiClient() : this(HttpFactory.Instance) { }
        /// <summary>
        /// A null client throws at construction, not on the first request.
        /// </summary>
        public CombosApiClient(HttpClient http) { _http = http ?? throw new ArgumentNullException(nameof(http)); }

        public async Task<List<CombosTablaDto>> FrmCompra(FrmCompraCombosInputDto input)
        {
            // A null input is replaced with an empty DTO, so a JSON object is always posted.
            using var resp = await _http.PostAsJsonAsync("api/combos/frmcompra", input ?? new FrmCompraCombosInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var b = await resp.Content.ReadFromJsonAsync<List<CombosTablaDto>>().ConfigureAwait(false);
            // A null body becomes an empty list, so callers always receive a list.
            return b ?? new List<CombosTablaDto>();
        }

        public async Task<List<CombosTablaDto>> CargaCompra(CargaCompraInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/combos/cargacompra", input ?? new CargaCompraInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var b = await resp.Content.ReadFromJsonAsync<List<CombosTablaDto>>().ConfigureAwait(false);
            return b ?? new List<CombosTablaDto>();
        }
    }
}
