/*
 * Sends the employee shift service calls to an HTTP API. Each method POSTs its DTO as JSON to its
 * own endpoint under `api/rh-empleado-turno`, replacing a null input with a new default DTO. Each
 * throws on a non-success status. Only `ObtenerTodos` reads a body, and it returns an empty table
 * DTO when that body is null.
 */
using System;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class RhEmpleadoTurnoApiClient : IRhEmpleadoTurnoService
    {
        private readonly System.Net.Http.HttpClient _http;
        public RhEmpleadoTurnoApiClient() : this(HttpFactory.Instance) { }
        /// <summary>
        /// A null client throws at construction, so `_http` is never null.
        /// </summary>
        public RhEmpleadoTurnoApiClient(System.Net.Http.HttpClient http) => _http = http ?? throw new ArgumentNullException(nameof(http));

        public async Task<RhEmpleadoTurnoTablaDto> ObtenerTodos(RhEmpleadoTurnoEmpresaInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/rh-empleado-turno/obtener-todos", input ?? new RhEmpleadoTurnoEmpresaInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RhEmpleadoTurnoTablaDto>().ConfigureAwait(false) ?? new RhEmpleadoTurnoTablaDto();
        }
        /// <summary>
        /// Success is judged only by the status code. The response body is not read, here or in
        /// `Modificar` and `Eliminar`.
        /// </summary>
        public async Task Agregar(RhEmpleadoTurnoDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/rh-empleado-turno/agregar", input ?? new RhEmpleadoTurnoDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
        public async Task Modificar(RhEmpleadoTurnoDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/rh-empleado-turno/modificar", input ?? new RhEmpleadoTurnoDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
        public async Task Eliminar(RhEmpleadoTurnoEliminarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/rh-empleado-turno/eliminar", input ?? new RhEmpleadoTurnoEliminarInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
