using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP que implementa <see cref="IFormulariosSriService"/> consumiendo
    /// <c>api/formularios-sri/103|104/calcular</c> del ApiServer.
    /// </summary>
    public class FormulariosSriApiClient : IFormulariosSriService
    {
        private readonly HttpClient _http;

        public FormulariosSriApiClient() : this(HttpFactory.Instance) { }
        public FormulariosSriApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        /// <summary>
        /// Calcula el formulario 103 invocando la API REST:
        /// <c>POST api/formularios-sri/103/calcular</c> con el body serializado
        /// a JSON (Formulario103RequestDto → Formulario103ResultDto).
        /// </summary>
        public async Task<Formulario103ResultDto> Calcular103(Formulario103RequestDto request)
        {
            using var resp = await _http.PostAsJsonAsync("api/formularios-sri/103/calcular",
                request ?? new Formulario103RequestDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return (await resp.Content.ReadFromJsonAsync<Formulario103ResultDto>().ConfigureAwait(false)) ?? new Formulario103ResultDto();
        }

        /// <summary>
        /// Calcula el formulario 104 invocando la API REST:
        /// <c>POST api/formularios-sri/104/calcular</c> con el body serializado
        /// a JSON (Formulario104RequestDto → Formulario104ResultDto).
        /// </summary>
        public async Task<Formulario104ResultDto> Calcular104(Formulario104RequestDto request)
        {
            using var resp = await _http.PostAsJsonAsync("api/formularios-sri/104/calcular",
                request ?? new Formulario104RequestDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return (await resp.Content.ReadFromJsonAsync<Formulario104ResultDto>().ConfigureAwait(false)) ?? new Formulario104ResultDto();
        }
    }
}
