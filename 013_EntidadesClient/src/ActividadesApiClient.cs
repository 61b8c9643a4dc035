/*
 * Implements IActividadesService over a single HttpClient, with one HTTP call per method to
 * endpoints under api/actividades. GET methods put their arguments in the query string, while the
 * POST methods send a JSON body. Every call runs EnsureSuccessStatusCode before reading the body,
 * so any non-success status becomes an HttpRequestException. When a JSON body deserializes to
 * null, the methods that read a body return an empty DTO in its place. The paths are relative, so
 * they resolve against the BaseAddress of the injected or default client.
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
    /// Cliente HTTP para endpoints legacy de Actividades.
    /// </summary>
    public class ActividadesApiClient : IActividadesService
    {
        private readonly HttpClient _http;

        public ActividadesApiClient() : this(HttpFactory.Instance) { }

        public ActividadesApiClient(HttpClient http)
        {
            // Rejecting a null client here means no later call can fail on a null _http.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<ActividadesDto> Top1(string tipodoc, int numero, string usuario, int codempresa)
        {
            // Nulls in the string arguments become empty strings, and those values are
            // percent-escaped, so tipodoc "FA 1" is sent as "FA%201". The int values are inserted
            // as they are.
            string q = $"api/actividades/top1?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&numero={numero}&usuario={Uri.EscapeDataString(usuario ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(q).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var dto = await resp.Content.ReadFromJsonAsync<ActividadesDto>().ConfigureAwait(false);
            // A literal JSON null body becomes a default ActividadesDto, so callers such as
            // Actividades get an object whose Top1Found is left at its default value.
            return dto ?? new ActividadesDto();
        }

        public async Task<ActividadesPaginadoDto> ObtenerPaginado(ActividadesConsultaDto input)
        {
            if (input == null) throw new ArgumentNullException(nameof(input));
            // The dates use the round-trip "O" format, which keeps fractional seconds and any
            // offset. Escaping turns characters like ':' and '+' into percent codes, so the query
            // string cannot split or misread them.
            string q = "api/actividades/obtener-paginado"
                + $"?Codempresa={input.Codempresa}"
                + "&FechaInicio=" + Uri.EscapeDataString(input.FechaInicio.ToString("O"))
                + "&FechaFin=" + Uri.EscapeDataString(input.FechaFin.ToString("O"))
                + $"&Usuario={Uri.EscapeDataString(input.Usuario ?? "")}"
                + $"&Tipodoc={Uri.EscapeDataString(input.Tipodoc ?? "")}"
                + $"&Pagina={input.Pagina}&TamanoPagina={input.TamanoPagina}";
            using var resp = await _http.GetAsync(q).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var dto = await resp.Content.ReadFromJsonAsync<ActividadesPaginadoDto>().ConfigureAwait(false);
            return dto ?? new ActividadesPaginadoDto();
        }

        public async Task<ActividadesTablaDto> ObtenerTodos(int codempresa)
        {
            string q = $"api/actividades/obtener-todos?codempresa={codempresa}";
            using var resp = await _http.GetAsync(q).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var dto = await resp.Content.ReadFromJsonAsync<ActividadesTablaDto>().ConfigureAwait(false);
            return dto ?? new ActividadesTablaDto();
        }

        public async Task<ActividadesTablaDto> ObtenerTodosporUsuario(ActividadesObtenerPorUsuarioInputDto input)
        {
            // A null input is replaced by a default DTO, so the request always carries a JSON
            // object rather than null.
            using var resp = await _http
                .PostAsJsonAsync("api/actividades/obtener-todos-por-usuario", input ?? new ActividadesObtenerPorUsuarioInputDto())
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var dto = await resp.Content.ReadFromJsonAsync<ActividadesTablaDto>().ConfigureAwait(false);
            return dto ?? new ActividadesTablaDto();
        }

        public async Task<ActividadesTablaDto> ObtenerXdoc(int numero, string tipodoc, int codempresa)
        {
            string q = $"api/actividades/obtener-xdoc?numero={numero}&tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(q).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var dto = await resp.Content.ReadFromJsonAsync<ActividadesTablaDto>().ConfigureAwait(false);
            return dto ?? new ActividadesTablaDto();
        }

        public async Task Agregar(ActividadesAgregarInputDto input)
        {
            // No response body is read here, so success only means the status check passed.
            using var resp = await _http
                .PostAsJsonAsync("api/actividades/agregar", input ?? new ActividadesAgregarInputDto())
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task AgregarProcedure(ActividadesAgregarProcedureInputDto input)
        {
            using var resp = await _http
                .PostAsJsonAsync("api/actividades/agregar-procedure", input ?? new ActividadesAgregarProcedureInputDto())
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
