/*
 * Implements IEjercicioService over HTTP, with each method sending one request to a relative path
 * under api/ejercicio and reading its JSON reply. Lookups use GET with query-string parameters;
 * writes and searches POST a JSON body, and the delete calls POST an empty body with the keys in
 * the query string. Non-success statuses throw through EnsureSuccessStatusCode, except in Top1,
 * which maps 404 and 400 to null. When the reply body deserializes to null, list methods return
 * empty lists and the atomic methods return a failure result in place of null.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class EjercicioApiClient : IEjercicioService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// The parameterless constructor uses the shared HttpFactory.Instance; the other one
        /// accepts any client but rejects null immediately.
        /// </summary>
        public EjercicioApiClient() : this(HttpFactory.Instance) { }

        public EjercicioApiClient(HttpClient http)
        {
            _http = http ?? throw new System.ArgumentNullException(nameof(http));
        }

        public async Task<EjercicioDto> Top1(int ejercicio, int codempresa)
        {
            // Disposing the response at the end of the method is safe because the content is fully
            // read before returning.
            using var resp = await _http.GetAsync($"api/ejercicio/top1?ejercicio={ejercicio}&codempresa={codempresa}").ConfigureAwait(false);
            // These two statuses are checked before EnsureSuccessStatusCode, so they mean "no
            // record" and return null instead of throwing; other error statuses still throw.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<EjercicioDto>().ConfigureAwait(false);
        }

        public async Task<int> CantReg(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/ejercicio/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // There is no fallback for scalar results: a body that is not a JSON number makes
            // deserialization throw rather than return 0.
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<EjercicioListaDto>> ObtenerTodos(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/ejercicio/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<EjercicioListaDto>>().ConfigureAwait(false) ?? new List<EjercicioListaDto>();
        }

        public async Task<bool> ExisteReg(int ejercicio, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/ejercicio/existe?ejercicio={ejercicio}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<EjercicioGuardarAtomicoResultDto> GuardarAtomico(EjercicioGuardarAtomicoInputDto input)
        {
            // The save goes through the client returned by HttpFactory.GuardadoPara for _http
            // rather than through _http directly.
            using var resp = await HttpFactory.GuardadoPara(_http).PostAsJsonAsync("api/ejercicio/guardar-atomico", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // An empty reply becomes Success false with PasoQueFallo "respuesta", so callers that
            // test Success see a failure instead of a null.
            return await resp.Content.ReadFromJsonAsync<EjercicioGuardarAtomicoResultDto>().ConfigureAwait(false)
                   ?? new EjercicioGuardarAtomicoResultDto { Success = false, Error = "Respuesta vacia del servidor.", PasoQueFallo = "respuesta" };
        }

        public async Task<EjercicioEliminarAtomicoResultDto> EliminarAtomico(int ejercicio, int codempresa)
        {
            // Null content sends a POST with no body; the server gets both keys from the query
            // string.
            using var resp = await _http.PostAsync($"api/ejercicio/eliminar-atomico?ejercicio={ejercicio}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<EjercicioEliminarAtomicoResultDto>().ConfigureAwait(false)
                   ?? new EjercicioEliminarAtomicoResultDto { Success = false, Error = "Respuesta vacia del servidor.", PasoQueFallo = "respuesta" };
        }

        public async Task<int> EjercicioProximo(int ejercicio, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/ejercicio/proximo?ejercicio={ejercicio}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task Agregar(EjercicioDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/ejercicio/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(EjercicioDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/ejercicio/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Cerrar(EjercicioCerrarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/ejercicio/cerrar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int ejercicio, int codempresa)
        {
            // Only the status is checked: no body is read, and any 2xx counts as success.
            using var resp = await _http.PostAsync($"api/ejercicio/eliminar?ejercicio={ejercicio}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<int> ObtenerEjercicio(int mes, int anio, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/ejercicio/obtener-ejercicio?mes={mes}&anio={anio}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<int> PeridoCerrado(int anio, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/ejercicio/perido-cerrado?anio={anio}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<EjercicioValidezPeriodoDto>> ValidezPeriodo(int mes, int anio, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/ejercicio/validez-periodo?mes={mes}&anio={anio}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<EjercicioValidezPeriodoDto>>().ConfigureAwait(false)
                   ?? new List<EjercicioValidezPeriodoDto>();
        }

        public async Task<List<int>> PeriodosAbiertos(int anioActual, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/ejercicio/periodos-abiertos?anioActual={anioActual}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<int>>().ConfigureAwait(false) ?? new List<int>();
        }

        public async Task<List<EjercicioBuscarDto>> Buscar(EjercicioBuscarInputDto input)
        {
            // The search term goes in a JSON body rather than the URL, so it needs no query-string
            // escaping.
            using var resp = await _http.PostAsJsonAsync("api/ejercicio/buscar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<EjercicioBuscarDto>>().ConfigureAwait(false) ?? new List<EjercicioBuscarDto>();
        }
    
    }
}
