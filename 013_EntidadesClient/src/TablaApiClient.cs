using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// Implementación de <see cref="ITablaService"/> como cliente HTTP contra
    /// <c>api/tabla/*</c>. Usa la base URL y el handler del
    /// <see cref="HttpFactory"/> estático.
    /// </summary>
    public class TablaApiClient : ITablaService
    {
        private readonly HttpClient _http;

        public TablaApiClient()
            : this(HttpFactory.Instance)
        {
        }

        public TablaApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<TablaDto> Top1(string codtabla)
        {
            using var resp = await _http.GetAsync($"api/tabla/top1?codtabla={Uri.EscapeDataString(codtabla ?? "")}")
                .ConfigureAwait(false);

            // NotFound o BadRequest → el contrato del cliente es "null = sin datos".
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound
                || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<TablaDto>().ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerValoresTabla(string query)
        {
            using var resp = await _http.PostAsJsonAsync("api/tabla/obtener-valores-tabla", query ?? "")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false)
                ?? new GalvefenTablaDto();
        }
    }
}
