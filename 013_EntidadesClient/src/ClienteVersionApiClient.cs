using System;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Reporta el resultado de mostrar el aviso de versión al servidor (best-effort).
    /// Si el servidor no responde, el reporte se pierde.
    /// </summary>
    public sealed class ClienteVersionApiClient
    {
        private readonly System.Net.Http.HttpClient _http;

        public ClienteVersionApiClient() : this(HttpFactory.Instance) { }

        public ClienteVersionApiClient(System.Net.Http.HttpClient http)
        {
            _http = http;
        }

        public async Task ReportarEstadoAsync(string eventoId, string estado)
        {
            if (_http == null || string.IsNullOrWhiteSpace(eventoId) || string.IsNullOrWhiteSpace(estado)) return;
            try
            {
                var dto = new VersionAvisoEstadoDto { EventoId = eventoId, Estado = estado };
                using (await _http.PostAsJsonAsync("api/clientes/version-aviso-estado", dto).ConfigureAwait(false)) { }
            }
            catch (Exception)
            {
                // best-effort
            }
        }
    }
}
