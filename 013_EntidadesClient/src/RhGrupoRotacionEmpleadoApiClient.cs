/*
 * Implements IRhGrupoRotacionEmpleadoService over HTTP. Each method POSTs its input DTO as JSON to
 * a fixed relative route under api/rh-grupo-rotacion-empleado, with a null input replaced by an
 * empty DTO. Any non-success status is turned into an HttpRequestException, and the JSON body is
 * then read as the result. Because the routes are relative, the injected HttpClient must carry a
 * BaseAddress, or the request throws before anything is sent.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class RhGrupoRotacionEmpleadoApiClient : IRhGrupoRotacionEmpleadoService
    {
        /// <summary>
        /// Supplied by the caller and never disposed here, since this class does not implement
        /// IDisposable.
        /// </summary>
        private readonly HttpClient _http;

        public RhGrupoRotacionEmpleadoApiClient() : this(HttpFactory.Instance) { }
        public RhGrupoRotacionEmpleadoApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<RhGrupoRotacionEmpleadoTablaDto> ObtenerPorGrupo(RhGrupoRotacionEmpleadoPorGrupoInputDto input)
        {
            // The using disposes the response once the body has been read. ConfigureAwait(false)
            // keeps the continuation off the caller's synchronization context.
            using var resp = await _http
                .PostAsJsonAsync("api/rh-grupo-rotacion-empleado/obtener-por-grupo", input ?? new RhGrupoRotacionEmpleadoPorGrupoInputDto())
                .ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();

            // A literal JSON null body deserializes to null, so an empty table is returned instead
            // and callers never see null.
            return await resp.Content.ReadFromJsonAsync<RhGrupoRotacionEmpleadoTablaDto>().ConfigureAwait(false)
                   ?? new RhGrupoRotacionEmpleadoTablaDto();
        }

        public async Task<RhGrupoRotacionEmpleadoTablaDto> ObtenerEmpleadosElegibles(RhGrupoRotacionEmpleadoEmpresaInputDto input)
        {
            using var resp = await _http
                .PostAsJsonAsync("api/rh-grupo-rotacion-empleado/obtener-empleados-elegibles", input ?? new RhGrupoRotacionEmpleadoEmpresaInputDto())
                .ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();

            return await resp.Content.ReadFromJsonAsync<RhGrupoRotacionEmpleadoTablaDto>().ConfigureAwait(false)
                   ?? new RhGrupoRotacionEmpleadoTablaDto();
        }

        public async Task<bool> EmpleadoEsElegible(RhGrupoRotacionEmpleadoEmpleadoInputDto input)
        {
            using var resp = await _http
                .PostAsJsonAsync("api/rh-grupo-rotacion-empleado/empleado-es-elegible", input ?? new RhGrupoRotacionEmpleadoEmpleadoInputDto())
                .ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();

            // There is no fallback for bool. A body that is not JSON true or false, including
            // null, makes the deserializer throw instead of returning false.
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> TieneSolapamiento(RhGrupoRotacionEmpleadoSolapamientoInputDto input)
        {
            using var resp = await _http
                .PostAsJsonAsync("api/rh-grupo-rotacion-empleado/tiene-solapamiento", input ?? new RhGrupoRotacionEmpleadoSolapamientoInputDto())
                .ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();

            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        /// <summary>
        /// Only the status code matters here, and the response body is never read.
        /// </summary>
        public async Task Agregar(RhGrupoRotacionEmpleadoDto input)
        {
            using var resp = await _http
                .PostAsJsonAsync("api/rh-grupo-rotacion-empleado/agregar", input ?? new RhGrupoRotacionEmpleadoDto())
                .ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(RhGrupoRotacionEmpleadoEliminarInputDto input)
        {
            using var resp = await _http
                .PostAsJsonAsync("api/rh-grupo-rotacion-empleado/eliminar", input ?? new RhGrupoRotacionEmpleadoEliminarInputDto())
                .ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();
        }
    }
}
