/*
 * Implements IAuxiliar_CaracteristicasPorUsuarioService with one call, which posts the given DTO
 * as JSON to api/auxiliar-caracteristicas-por-usuario/agregar and throws HttpRequestException on a
 * non-success status. The HttpClient comes from the caller or from HttpFactory.Instance.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class Auxiliar_CaracteristicasPorUsuarioApiClient : IAuxiliar_CaracteristicasPorUsuarioService
    {
        private readonly HttpClient _http;

        public Auxiliar_CaracteristicasPorUsuarioApiClient() : this(HttpFactory.Instance) { }

        public Auxiliar_CaracteristicasPorUsuarioApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task Agregar(Auxiliar_CaracteristicasPorUsuarioAgregarDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/auxiliar-caracteristicas-por-usuario/agregar", input).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }
    }
}
