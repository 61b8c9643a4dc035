/*
 * Implements the auxiliary-records service by turning each interface method into one HTTP call
 * under api/rh-auxiliares and decoding the JSON reply. Queries are sent as GET with their
 * arguments in the query string. Writes are sent as POST, either with a JSON body or, for
 * Eliminar, with query parameters only. Apart from PrepararSistemaNomina, every call disposes its
 * response, throws on a failing status once any special cases are handled, and returns an empty
 * list when a list body is null. PrepararSistemaNomina instead goes through the durable POST
 * helper, after making sure the input carries a GUID idempotency key.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Implementación de <see cref="IRhAuxiliaresService"/> que invoca el endpoint REST del
    /// servidor (api/rh-auxiliares/*).
    /// </summary>
    public class RhAuxiliaresApiClient : IRhAuxiliaresService
    {
        /// <summary>
        /// One client is used for every request. The paths below are relative, so this client must
        /// have a base address that points at the server.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// The parameterless form uses HttpFactory.Instance, so every instance built this way
        /// shares that one HttpClient.
        /// </summary>
        public RhAuxiliaresApiClient() : this(HttpFactory.Instance) { }

        public RhAuxiliaresApiClient(HttpClient http)
        {
            // Rejecting null here makes a missing client fail at construction rather than on the
            // first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<RhAuxiliaresDto> Top1(string codigo, string tipo, int codempresa)
        {
            // A null codigo or tipo is sent as an empty value. Escaping keeps reserved characters
            // inside their own value: for example, tipo "A&B" is sent as A%26B instead of starting
            // a new parameter.
            using var resp = await _http
                .GetAsync($"api/rh-auxiliares/top1?codigo={Uri.EscapeDataString(codigo ?? "")}&tipo={Uri.EscapeDataString(tipo ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            // Both 404 and 400 return null to the caller instead of throwing. Any other failing
            // status still throws on the next line.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            // A JSON null body also returns null, so callers must handle null coming from both
            // paths.
            return await resp.Content.ReadFromJsonAsync<RhAuxiliaresDto>().ConfigureAwait(false);
        }

        public async Task<List<RhAuxiliaresDto>> ObtenerTodos(int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/rh-auxiliares/obtener-todos?codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A null JSON body becomes an empty list, so callers can loop over the result without
            // a null check. The other list queries use the same fallback.
            return await resp.Content.ReadFromJsonAsync<List<RhAuxiliaresDto>>().ConfigureAwait(false)
                   ?? new List<RhAuxiliaresDto>();
        }

        public async Task<List<RhAuxiliaresTipoListaDto>> ObtenerTodosPorTipo(string tipo, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/rh-auxiliares/obtener-por-tipo?tipo={Uri.EscapeDataString(tipo ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<RhAuxiliaresTipoListaDto>>().ConfigureAwait(false)
                   ?? new List<RhAuxiliaresTipoListaDto>();
        }

        public async Task<List<RhAuxiliaresDescuentoListaDto>> ObtenerTodosDescuento(string tipo, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/rh-auxiliares/obtener-descuento?tipo={Uri.EscapeDataString(tipo ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<RhAuxiliaresDescuentoListaDto>>().ConfigureAwait(false)
                   ?? new List<RhAuxiliaresDescuentoListaDto>();
        }

        public async Task<string> ObtenerUltnum(string tipo, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/rh-auxiliares/ultnum?tipo={Uri.EscapeDataString(tipo ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The body is read as a JSON string. When it is null, the method returns the text "0".
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "0";
        }

        public async Task<List<RhAuxiliaresCboDto>> ObtenerAreaCbo(int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/rh-auxiliares/area-cbo?codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<RhAuxiliaresCboDto>>().ConfigureAwait(false)
                   ?? new List<RhAuxiliaresCboDto>();
        }

        public async Task<double> ObtenerSueldoBasico(int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/rh-auxiliares/sueldo-basico?codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The body is read as a bare JSON number. Unlike the list queries, this result has no
            // fallback value.
            return await resp.Content.ReadFromJsonAsync<double>().ConfigureAwait(false);
        }

        public async Task<List<RhAuxiliaresCboDto>> ObtenerCargoCbo(int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/rh-auxiliares/cargo-cbo?codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<RhAuxiliaresCboDto>>().ConfigureAwait(false)
                   ?? new List<RhAuxiliaresCboDto>();
        }

        public async Task<List<RhAuxiliaresCboDto>> ObtenerDescuentoCbo(int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/rh-auxiliares/descuento-cbo?codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<RhAuxiliaresCboDto>>().ConfigureAwait(false)
                   ?? new List<RhAuxiliaresCboDto>();
        }

        public async Task Agregar(RhAuxiliaresDto input)
        {
            // The DTO is sent as the JSON body and nothing is read back, so success depends only
            // on the status code.
            using var resp = await _http.PostAsJsonAsync("api/rh-auxiliares/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(RhAuxiliaresDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/rh-auxiliares/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ModificarSBU(RhAuxiliaresModificarSBUInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/rh-auxiliares/modificar-sbu", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(string tipo, int codempresa)
        {
            // The delete arguments travel in the query string, and the POST has no body.
            using var resp = await _http
                .PostAsync($"api/rh-auxiliares/eliminar?tipo={Uri.EscapeDataString(tipo ?? "")}&codempresa={codempresa}", null)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// POST durable con idempotency key. Asigna una clave si el DTO no la trae.
        /// </summary>
        private readonly DurableHttpPostClient _durable = new DurableHttpPostClient();

        public async Task<RhPrepararSistemaNominaResultDto> PrepararSistemaNomina(RhPrepararSistemaNominaInputDto input)
        {
            // A null input is refused before any key handling or network call.
            if (input == null) throw new ArgumentNullException(nameof(input));
            // Any key that does not parse as a GUID (null, empty or other text) is replaced. The
            // new key is written into the caller's object, so retrying with the same object sends
            // the same key again.
            if (!Guid.TryParse(input.IdempotencyKey, out _))
                input.IdempotencyKey = IdempotencyKeyHelper.NewKey();

            // The durable helper performs the POST and decodes the result, using the shared client
            // passed to it.
            return await _durable.PostAsync<RhPrepararSistemaNominaResultDto>(
                _http, "api/rh-auxiliares/preparar-sistema-nomina", input).ConfigureAwait(false);
        }
    }
}
