/*
 * Calls the rh-empleado HTTP API for employee lookups, listings, payroll roll generation, clock
 * linking and saves, and turns each response into a DTO, a null or an exception. Reads go straight
 * through the shared HttpClient. Among the posts, only the modify call goes through a durable post
 * client backed by an operation store. A pending save can then be detected by HayGuardadoPendiente
 * and confirmed with MarkOperationApplied. Lookups map 404 and 400 to null, while most writes turn
 * the server's error detail into exceptions.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using Entidades.Client.Outbox;

namespace Entidades.Client
{
    public class RhEmpleadoApiClient : IRhEmpleadoService
    {
        private readonly System.Net.Http.HttpClient _http;
        /// <summary>
        /// Holds the operation store given to the constructor. ModificarAsync, HayGuardadoPendiente
        /// and MarkOperationApplied all go through this one instance, so they work against the same
        /// stored operations.
        /// </summary>
        private readonly DurableHttpPostClient _post;

        /// <summary>
        /// With no store given, each client gets its own new DurableHttpOperationStore. A null
        /// HttpClient falls back to HttpFactory.Instance in the other constructor.
        /// </summary>
        public RhEmpleadoApiClient(System.Net.Http.HttpClient? http = null)
            : this(http, new DurableHttpOperationStore()) { }

        public RhEmpleadoApiClient(System.Net.Http.HttpClient? http, DurableHttpOperationStore operations)
        {
            _http = http ?? HttpFactory.Instance;
            _post = new DurableHttpPostClient(operations);
        }

        /// <summary>
        /// Lets a caller confirm a durable operation by its id outside ModificarAsync; the bool
        /// from the durable client is passed back unchanged.
        /// </summary>
        public bool MarkOperationApplied(string operationId)
        {
            return _post.MarkApplied(operationId);
        }

        public bool HayGuardadoPendiente()
        {
            // Only presence matters here, because the payload is discarded and the predicate
            // accepts any entry. The route must match the one ModificarAsync posts to, or a
            // pending save will not be found.
            RhEmpleadoAgregarInputDto ignored;
            return _post.TryGetResumablePayload<RhEmpleadoAgregarInputDto>(
                "api/rh-empleado/modificar",
                _ => true,
                out ignored);
        }

        public async Task<RhEmpleadoDto?> Top1ByCodempleadoAsync(string codempleado, int codempresa)
        {
            // A null code is sent as an empty string, and the value is escaped so characters such
            // as & or spaces cannot break the query.
            var resp = await _http.GetAsync($"api/rh-empleado/top1-by-codempleado?codempleado={Uri.EscapeDataString(codempleado ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            // Not found and bad request are both treated as no result and yield null. Any other
            // failure throws HttpRequestException from EnsureSuccessStatusCode.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RhEmpleadoDto>().ConfigureAwait(false);
        }

        public async Task<RhEmpleadoDto?> Top1ByCiAsync(string ci, int codempresa)
        {
            var resp = await _http.GetAsync($"api/rh-empleado/top1-by-ci?ci={Uri.EscapeDataString(ci ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RhEmpleadoDto>().ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegAsync(string codempleado, int codempresa)
        {
            // Unlike the Top1 lookups, GetFromJsonAsync throws on any non-success status,
            // including 404, instead of returning false.
            return await _http.GetFromJsonAsync<bool>($"api/rh-empleado/existe?codempleado={Uri.EscapeDataString(codempleado ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto?> ObtenerTodosAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>($"api/rh-empleado/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<List<RhEmpleadoSyncRelojDto>> ObtenerParaSyncRelojAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<List<RhEmpleadoSyncRelojDto>>($"api/rh-empleado/obtener-para-sync-reloj?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto?> ObtenerEmpleadosAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>($"api/rh-empleado/obtener-empleados?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto?> ObtenerEmpleadosPagadosAsync(int mes, int anio, int codempresa)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>($"api/rh-empleado/obtener-empleados-pagados?mes={mes}&anio={anio}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto?> ObtenerEmpleadosMovimientosAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>($"api/rh-empleado/obtener-empleados-movimientos?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto?> GeneraRolAsync(int codempresa, int mes, int anio)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>($"api/rh-empleado/genera-rol?codempresa={codempresa}&mes={mes}&anio={anio}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto?> GeneraRolConCorteAsync(int codempresa, int mes, int anio, DateTime fechaDesdeHoras, DateTime fechaCorteHoras)
        {
            // The date part goes through FormattableString.Invariant, so yyyy-MM-dd is formatted
            // the same under any current culture; the time of day is dropped.
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/rh-empleado/genera-rol-con-corte?codempresa={codempresa}&mes={mes}&anio={anio}" +
                FormattableString.Invariant($"&fechaDesdeHoras={fechaDesdeHoras:yyyy-MM-dd}&fechaCorteHoras={fechaCorteHoras:yyyy-MM-dd}")).ConfigureAwait(false);
        }

        public async Task<RhRolPropuestaDto?> GeneraRolPropuestaAsync(int codempresa, int mes, int anio, DateTime fechaDesdeHoras, DateTime fechaCorteHoras)
        {
            // The using declaration disposes the response once the body or the error detail has
            // been read.
            using var resp = await _http.GetAsync(
                $"api/rh-empleado/genera-rol-propuesta?codempresa={codempresa}&mes={mes}&anio={anio}" +
                FormattableString.Invariant($"&fechaDesdeHoras={fechaDesdeHoras:yyyy-MM-dd}&fechaCorteHoras={fechaCorteHoras:yyyy-MM-dd}")).ConfigureAwait(false);
            // Only 404 maps to null here. A 400 and every other failure throw
            // InvalidOperationException carrying the server's error detail.
            if (resp.StatusCode == HttpStatusCode.NotFound) return null;
            if (!resp.IsSuccessStatusCode)
            {
                var detalle = await Entidades.Client.ApiErrorHelper.LeerDetalleAsync(resp).ConfigureAwait(false);
                throw new InvalidOperationException(detalle);
            }
            return await resp.Content.ReadFromJsonAsync<RhRolPropuestaDto>().ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto?> CboObtenerEmpleadosAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>($"api/rh-empleado/cbo-obtener-empleados?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto?> CboObtenerEmpleadosActivosAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>($"api/rh-empleado/cbo-obtener-empleados-activos?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<string> ObtenerUltnumAsync(int codempresa)
        {
            // The null-forgiving operator only silences the nullable warning; a JSON null body
            // still comes back as null.
            return await _http.GetFromJsonAsync<string>($"api/rh-empleado/obtener-ultnum?codempresa={codempresa}").ConfigureAwait(false)!;
        }

        public async Task AgregarAsync(RhEmpleadoAgregarInputDto input)
        {
            // Unlike ModificarAsync, adding is a single plain post with no operation store
            // involved. A failure throws with the server's detail.
            var resp = await _http.PostAsJsonAsync("api/rh-empleado/agregar", input).ConfigureAwait(false);
            if (!resp.IsSuccessStatusCode)
            {
                var detalle = await Entidades.Client.ApiErrorHelper.LeerDetalleAsync(resp).ConfigureAwait(false);
                throw new InvalidOperationException(detalle);
            }
        }

        public async Task ModificarAsync(RhEmpleadoAgregarInputDto input)
        {
            // The post goes through the durable client with 400, 409 and 422 passed along. The
            // returned result, not the raw response, is inspected for success, operation id,
            // status and body.
            var durable = await _post.PostForProblemAsync(_http, "api/rh-empleado/modificar", input, 400, 409, 422).ConfigureAwait(false);
            if (durable.EsExito)
            {
                // On success the operation is confirmed to the store by its id before returning,
                // so the save is recorded as applied.
                _post.MarkApplied(durable.OperationId);
                return;
            }

            // Otherwise the body is parsed into a problem code and detail. Both travel with the
            // status code in RhEmpleadoRechazoException, so callers can branch on the code.
            var (codigo, detalle) = ApiErrorHelper.LeerProblema(durable.Body, durable.StatusCode);
            throw new RhEmpleadoRechazoException(detalle, codigo, durable.StatusCode);
        }

        /// <summary>
        /// A failure throws HttpRequestException without reading the server's error detail, unlike
        /// the other posts.
        /// </summary>
        public async Task ModificarRUtaAsync(RhEmpleadoModificarRutaInputDto input)
        {
            (await _http.PostAsJsonAsync("api/rh-empleado/modificar-ruta", input).ConfigureAwait(false)).EnsureSuccessStatusCode();
        }

        public async Task<RhEmpleadoIessDto?> ObtenerIessAsync(string codempleado, int codempresa)
        {
            var resp = await _http.GetAsync($"api/rh-empleado/obtener-iess?codempleado={Uri.EscapeDataString(codempleado ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            // Uses the same 404/400-to-null mapping as the Top1 lookups.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RhEmpleadoIessDto>().ConfigureAwait(false);
        }

        public async Task<RhEmpleadoAgregarDesdeExcelResultDto> AgregarDesdeExcelAsync(RhEmpleadoAgregarDesdeExcelInputDto input)
        {
            var resp = await _http.PostAsJsonAsync("api/rh-empleado/agregar-desde-excel", input).ConfigureAwait(false);
            // Any failure throws before the body is touched, so a result is only deserialized from
            // a success response.
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RhEmpleadoAgregarDesdeExcelResultDto>().ConfigureAwait(false);
        }

        public async Task<List<RhEmpleadoParaVincularRelojDto>> ObtenerParaVincularRelojAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<List<RhEmpleadoParaVincularRelojDto>>($"api/rh-empleado/obtener-para-vincular-reloj?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task VincularRelojAsync(RhEmpleadoVincularRelojInputDto input)
        {
            // Linking and unlinking share one error path: a non-success status reads the server
            // detail into InvalidOperationException.
            var resp = await _http.PostAsJsonAsync("api/rh-empleado/vincular-reloj", input).ConfigureAwait(false);
            if (!resp.IsSuccessStatusCode)
            {
                var detalle = await Entidades.Client.ApiErrorHelper.LeerDetalleAsync(resp).ConfigureAwait(false);
                throw new InvalidOperationException(detalle);
            }
        }

        public async Task DesvincularRelojAsync(RhEmpleadoDesvincularRelojInputDto input)
        {
            var resp = await _http.PostAsJsonAsync("api/rh-empleado/desvincular-reloj", input).ConfigureAwait(false);
            if (!resp.IsSuccessStatusCode)
            {
                var detalle = await Entidades.Client.ApiErrorHelper.LeerDetalleAsync(resp).ConfigureAwait(false);
                throw new InvalidOperationException(detalle);
            }
        }
    }
}
