/*
 * Implements IRhCicloLargoEmpleadoService over HTTP. Every operation POSTs its input DTO as JSON
 * to a route under api/rh-ciclo-largo-empleado, and EnsureSuccessStatusCode throws on a
 * non-success status. A null input is replaced by a new empty DTO before sending, so each request
 * carries a JSON object. Table results fall back to an empty table DTO when the body reads as
 * null, and the two checks read the body as a JSON boolean.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    using Entidades.Contracts.Dtos;
    using Entidades.Contracts.Services;

    public class RhCicloLargoEmpleadoApiClient : IRhCicloLargoEmpleadoService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// Uses the shared HttpFactory.Instance client; the relative routes depend on that client's
        /// base address.
        /// </summary>
        public RhCicloLargoEmpleadoApiClient()
            : this(HttpFactory.Instance) { }

        public RhCicloLargoEmpleadoApiClient(HttpClient http)
        {
            // A null client is rejected at construction rather than on the first call.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<RhCicloLargoEmpleadoTablaDto> ObtenerPorCiclo(RhCicloLargoEmpleadoPorCicloInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/rh-ciclo-largo-empleado/obtener-por-ciclo", input ?? new RhCicloLargoEmpleadoPorCicloInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The response is disposed by the using declaration after the body is read.
            return await resp.Content.ReadFromJsonAsync<RhCicloLargoEmpleadoTablaDto>().ConfigureAwait(false) ?? new RhCicloLargoEmpleadoTablaDto();
        }

        public async Task<RhCicloLargoEmpleadoTablaDto> ObtenerEmpleadosElegibles(RhCicloLargoEmpleadoEmpresaInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/rh-ciclo-largo-empleado/obtener-empleados-elegibles", input ?? new RhCicloLargoEmpleadoEmpresaInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RhCicloLargoEmpleadoTablaDto>().ConfigureAwait(false) ?? new RhCicloLargoEmpleadoTablaDto();
        }

        public async Task<bool> EmpleadoEsElegible(RhCicloLargoEmpleadoEmpleadoInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/rh-ciclo-largo-empleado/empleado-es-elegible", input ?? new RhCicloLargoEmpleadoEmpleadoInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The result is read straight from the body, with no null fallback as in the table
            // methods.
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> TieneCicloActivoSolapado(RhCicloLargoEmpleadoSolapadoInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/rh-ciclo-largo-empleado/tiene-ciclo-activo-solapado", input ?? new RhCicloLargoEmpleadoSolapadoInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task Agregar(RhCicloLargoEmpleadoDto input)
        {
            // Only the status code is checked; no response body is read.
            using var resp = await _http.PostAsJsonAsync("api/rh-ciclo-largo-empleado/agregar", input ?? new RhCicloLargoEmpleadoDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(RhCicloLargoEmpleadoEliminarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/rh-ciclo-largo-empleado/eliminar", input ?? new RhCicloLargoEmpleadoEliminarInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
