/*
 * Implements IRhRolService as an HTTP client for the api/rh-rol endpoints, turning each call's
 * arguments into query strings or JSON bodies. Reads are sent as GETs on _http and deserialized
 * from JSON. Every POST goes through the shared DurableHttpPostClient instead of posting directly,
 * and the two contabiliza posts wrap _http with HttpFactory.GuardadoPara. The five atomic monthly
 * operations use a separate _atomicHttp client and PostForConfirmedResultAsync, then fill a blank
 * IdempotencyKey on the result from the input DTO. MarkAtomicOperationApplied passes operation ids
 * through to that same post client's MarkApplied.
 */
using Entidades.Client.Outbox;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// Holds no per-call state: each method builds its own URL or input DTO, so concurrent calls
    /// share only the two HttpClients and the post client.
    /// </summary>
    public class RhRolApiClient : IRhRolService
    {
        private readonly HttpClient _http;
        /// <summary>
        /// Used only by the five atomic methods; when no client is passed, the constructors give it
        /// HttpFactory.LongInstance rather than the regular instance.
        /// </summary>
        private readonly HttpClient _atomicHttp;
        /// <summary>
        /// Built from the operation store given to the constructor; every POST in this class,
        /// atomic or not, is sent through it.
        /// </summary>
        private readonly DurableHttpPostClient _post;

        /// <summary>
        /// With no argument, regular calls use HttpFactory.Instance and atomic calls use
        /// HttpFactory.LongInstance, backed by a new DurableHttpOperationStore; passing a client
        /// makes that one client serve both roles.
        /// </summary>
        public RhRolApiClient(HttpClient http = null)
            : this(http ?? HttpFactory.Instance, http ?? HttpFactory.LongInstance, new DurableHttpOperationStore())
        {
        }

        /// <summary>
        /// Same client fallback as the parameterless form, but the caller chooses the operation
        /// store.
        /// </summary>
        public RhRolApiClient(
            HttpClient http,
            DurableHttpOperationStore operations)
            : this(http ?? HttpFactory.Instance, http ?? HttpFactory.LongInstance, operations)
        {
        }

        public RhRolApiClient(
            HttpClient http,
            HttpClient atomicHttp,
            DurableHttpOperationStore operations)
        {
            // A null regular client falls back to HttpFactory.Instance, but a null atomic client
            // throws ArgumentNullException; the chained constructors substitute LongInstance
            // before reaching this point.
            _http = http ?? HttpFactory.Instance;
            _atomicHttp = atomicHttp ?? throw new ArgumentNullException(nameof(atomicHttp));
            _post = new DurableHttpPostClient(operations);
        }

        public bool MarkAtomicOperationApplied(string operationId)
        {
            // Delegates to the post client's MarkApplied and returns its result unchanged.
            return _post.MarkApplied(operationId);
        }

        public async Task<RhRolDto> Top1ByMesAnioAsync(int mes, int anio, int codempresa)
        {
            var resp = await _http.GetAsync(
                $"api/rh-rol/top1-by-mes-anio?mes={mes}&anio={anio}&codempresa={codempresa}")
                .ConfigureAwait(false);
            // The body is read inside the using block, so the response is disposed only after
            // deserialization finishes.
            using (resp)
            {
                // Not found and bad request are both reported to the caller as null; any other
                // non-success status throws HttpRequestException from EnsureSuccessStatusCode.
                if (resp.StatusCode == HttpStatusCode.NotFound ||
                    resp.StatusCode == HttpStatusCode.BadRequest)
                    return null;

                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<RhRolDto>()
                    .ConfigureAwait(false);
            }
        }

        public async Task<RhRolDto> Top1ByCodRolAsync(int codRol, int codempresa)
        {
            var resp = await _http.GetAsync(
                $"api/rh-rol/top1-by-cod-rol?codRol={codRol}&codempresa={codempresa}")
                .ConfigureAwait(false);
            using (resp)
            {
                // Same status handling as Top1ByMesAnioAsync: 404 and 400 give null and other
                // failures throw.
                if (resp.StatusCode == HttpStatusCode.NotFound ||
                    resp.StatusCode == HttpStatusCode.BadRequest)
                    return null;

                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<RhRolDto>()
                    .ConfigureAwait(false);
            }
        }

        public async Task<int> CantRegAsync(int codempresa)
        {
            // GetFromJsonAsync throws HttpRequestException on any non-success status, so unlike
            // the Top1 lookups a 404 here surfaces as an exception rather than null.
            return await _http.GetFromJsonAsync<int>(
                $"api/rh-rol/cant-reg?codempresa={codempresa}")
                .ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/rh-rol/obtener-todos?codempresa={codempresa}")
                .ConfigureAwait(false);
        }

        public async Task<int> ObtenerUltimoAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<int>(
                $"api/rh-rol/obtener-ultimo?codempresa={codempresa}")
                .ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> CalculaDescuentoCuotasAsync(
            int codempresa, int mes, int anio, int codrol, string comentario)
        {
            // The free-text comment is escaped so characters such as & or = cannot split the query
            // string. For example, "pago & ajuste" is sent as pago%20%26%20ajuste, and a null
            // comment becomes an empty parameter.
            return await _post.PostAsync<GalvefenTablaDto>(
                _http,
                $"api/rh-rol/calcula-descuento-cuotas?codempresa={codempresa}&mes={mes}" +
                $"&anio={anio}&codrol={codrol}&comentario={Uri.EscapeDataString(comentario ?? "")}")
                .ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> VerificarCuotasPrestamoAsync(
            int codempresa, int mes, int anio)
        {
            // Sent with no body; all inputs travel in the query string.
            return await _post.PostAsync<GalvefenTablaDto>(
                _http,
                $"api/rh-rol/verificar-cuotas-prestamo?codempresa={codempresa}" +
                $"&mes={mes}&anio={anio}")
                .ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> CalculaDescuentoCuotasRetroactivaAsync(
            int codempresa, int mes, int anio, int codrol, string comentario)
        {
            return await _post.PostAsync<GalvefenTablaDto>(
                _http,
                $"api/rh-rol/calcula-descuento-cuotas-retroactiva" +
                $"?codempresa={codempresa}&mes={mes}&anio={anio}" +
                $"&codrol={codrol}&comentario={Uri.EscapeDataString(comentario ?? "")}")
                .ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ContabilizaRolAsync(
            int codempresa, int mes, int anio, int codrol, string comentario)
        {
            // Unlike the other posts, the two contabiliza calls send through
            // HttpFactory.GuardadoPara(_http) instead of _http directly.
            return await _post.PostAsync<GalvefenTablaDto>(
                HttpFactory.GuardadoPara(_http),
                $"api/rh-rol/contabiliza-rol?codempresa={codempresa}&mes={mes}" +
                $"&anio={anio}&codrol={codrol}&comentario={Uri.EscapeDataString(comentario ?? "")}")
                .ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ContabilizaRolxEmpleadoAsync(
            int codempresa, int mes, int anio, int codrol, string comentario)
        {
            return await _post.PostAsync<GalvefenTablaDto>(
                HttpFactory.GuardadoPara(_http),
                $"api/rh-rol/contabiliza-rol-x-empleado?codempresa={codempresa}" +
                $"&mes={mes}&anio={anio}&codrol={codrol}" +
                $"&comentario={Uri.EscapeDataString(comentario ?? "")}")
                .ConfigureAwait(false);
        }

        public async Task<int> MarcarAdelantosDescontadosAsync(
            int codempresa, int mes, int anio, int codrol)
        {
            // The post client reads an int from the response here, not a table.
            return await _post.PostAsync<int>(
                _http,
                $"api/rh-rol/marcar-adelantos-descontados" +
                $"?codempresa={codempresa}&mes={mes}&anio={anio}&codrol={codrol}")
                .ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> EliminaRolAsync(
            int codempresa, int mes, int anio, int codrol, int solosicoincide)
        {
            // solosicoincide is passed through as an int query parameter with no check on this
            // side.
            return await _post.PostAsync<GalvefenTablaDto>(
                _http,
                $"api/rh-rol/elimina-rol?codempresa={codempresa}&mes={mes}" +
                $"&anio={anio}&codrol={codrol}&solosicoincide={solosicoincide}")
                .ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> RecalcularIRMensualAsync(
            int codempresa, int mes, int anio)
        {
            return await _post.PostAsync<GalvefenTablaDto>(
                _http,
                $"api/rh-rol/recalcular-ir-mensual?codempresa={codempresa}" +
                $"&mes={mes}&anio={anio}")
                .ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerProvisionVsPagadoAsync(
            int codempresa, int anio, string codempleado)
        {
            // codempleado is a string key, so it is escaped and a null becomes an empty value,
            // while the integer parameters are formatted directly.
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/rh-rol/obtener-provision-vs-pagado?codempresa={codempresa}" +
                $"&anio={anio}&codempleado={Uri.EscapeDataString(codempleado ?? "")}")
                .ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerResumenContableAsync(
            int codempresa, int codrol, int mes, int anio)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/rh-rol/obtener-resumen-contable?codempresa={codempresa}" +
                $"&codrol={codrol}&mes={mes}&anio={anio}")
                .ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerMayorCuentaMesAsync(
            int codempresa, string codcuenta, int mes, int anio)
        {
            // The account code is escaped like other string parameters; mes and anio follow it in
            // the query.
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/rh-rol/obtener-mayor-cuenta-mes?codempresa={codempresa}" +
                $"&codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&mes={mes}&anio={anio}")
                .ConfigureAwait(false);
        }

        public async Task<RhRolPaginadoResultDto> ObtenerTodosPaginadoAsync(
            int codempresa, int paginasolicitada, int registrospagina)
        {
            // Page number and page size are forwarded unvalidated; the server decides how
            // out-of-range values behave.
            return await _http.GetFromJsonAsync<RhRolPaginadoResultDto>(
                $"api/rh-rol/obtener-todos-paginado?codempresa={codempresa}" +
                $"&paginasolicitada={paginasolicitada}&registrospagina={registrospagina}")
                .ConfigureAwait(false);
        }

        public async Task<RhRolPosicionDto> ObtenerPosicionAsync(
            int codRol, int codempresa, int registrospagina)
        {
            return await _http.GetFromJsonAsync<RhRolPosicionDto>(
                $"api/rh-rol/obtener-posicion?codRol={codRol}" +
                $"&codempresa={codempresa}&registrospagina={registrospagina}")
                .ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegAsync(int codRol, int codempresa)
        {
            return await _http.GetFromJsonAsync<bool>(
                $"api/rh-rol/existe?codRol={codRol}&codempresa={codempresa}")
                .ConfigureAwait(false);
        }

        public async Task AgregarAsync(RhRolAgregarInputDto input)
        {
            await _post.PostAsync(_http, "api/rh-rol/agregar", input)
                .ConfigureAwait(false);
        }

        public async Task<RhRolMensualProcesoResultDto> GuardarRolAtomicoAsync(
            RhRolGuardarAtomicoInputDto input)
        {
            // A null input is replaced by an empty DTO, so a JSON body is always sent and the key
            // backfill below has an object to read from.
            input = input ?? new RhRolGuardarAtomicoInputDto();
            // Uses the atomic client and the confirmed-result post. The literal 1 and the status
            // list 400, 409 and 422 are passed unchanged to PostForConfirmedResultAsync, and all
            // five atomic methods use the same values.
            var resultado = await _post.PostForConfirmedResultAsync<RhRolMensualProcesoResultDto>(
                _atomicHttp,
                "api/rh-rol/guardar-atomico",
                input,
                1,
                new[] { 400, 409, 422 })
                .ConfigureAwait(false);
            // When the result's IdempotencyKey is null, empty or whitespace, it is filled from the
            // input DTO so the caller can still match the result to its request.
            if (string.IsNullOrWhiteSpace(resultado.IdempotencyKey))
                resultado.IdempotencyKey = input.IdempotencyKey;
            return resultado;
        }

        public async Task<RhRolMensualProcesoResultDto> GuardarRolPorOrdenAsync(
            RhRolGuardarPorOrdenInputDto input)
        {
            input = input ?? new RhRolGuardarPorOrdenInputDto();
            // Same post arguments and key backfill as GuardarRolAtomicoAsync, against the
            // por-orden endpoint.
            var resultado = await _post.PostForConfirmedResultAsync<RhRolMensualProcesoResultDto>(
                _atomicHttp,
                "api/rh-rol/guardar-por-orden-atomico",
                input,
                1,
                new[] { 400, 409, 422 })
                .ConfigureAwait(false);
            if (string.IsNullOrWhiteSpace(resultado.IdempotencyKey))
                resultado.IdempotencyKey = input.IdempotencyKey;
            return resultado;
        }

        public async Task<RhRolMensualProcesoResultDto> ContabilizarMensualAtomicoAsync(
            int codempresa,
            int codrol,
            bool usarCuotasRetroactivas)
        {
            // IdempotencyKey is not set here, so the backfill below uses whatever value that DTO
            // property holds once the post returns.
            var input = new RhRolMensualOperacionInputDto
            {
                Codempresa = codempresa,
                CodRol = codrol,
                UsarCuotasRetroactivas = usarCuotasRetroactivas,
            };
            var resultado = await _post.PostForConfirmedResultAsync<RhRolMensualProcesoResultDto>(
                _atomicHttp,
                "api/rh-rol/contabilizar-mensual-atomico",
                input,
                1,
                new[] { 400, 409, 422 })
                .ConfigureAwait(false);
            if (string.IsNullOrWhiteSpace(resultado.IdempotencyKey))
                resultado.IdempotencyKey = input.IdempotencyKey;
            return resultado;
        }

        public async Task<RhRolEliminarMensualResultDto> EliminarMensualAtomicoAsync(
            int codRol,
            int codempresa)
        {
            // UsarCuotasRetroactivas and Comentario stay at the DTO's defaults for this deletion.
            var input = new RhRolMensualOperacionInputDto
            {
                Codempresa = codempresa,
                CodRol = codRol,
            };
            var resultado = await _post.PostForConfirmedResultAsync<RhRolEliminarMensualResultDto>(
                _atomicHttp,
                "api/rh-rol/eliminar-mensual-atomico",
                input,
                1,
                new[] { 400, 409, 422 })
                .ConfigureAwait(false);
            if (string.IsNullOrWhiteSpace(resultado.IdempotencyKey))
                resultado.IdempotencyKey = input.IdempotencyKey;
            return resultado;
        }

        public async Task<RhRolEliminarMensualResultDto> AnularMensualAtomicoAsync(
            int codRol,
            int codempresa,
            string comentario)
        {
            // A null comment is sent as an empty string in the JSON body.
            var input = new RhRolMensualOperacionInputDto
            {
                Codempresa = codempresa,
                CodRol = codRol,
                Comentario = comentario ?? "",
            };
            var resultado = await _post.PostForConfirmedResultAsync<RhRolEliminarMensualResultDto>(
                _atomicHttp,
                "api/rh-rol/anular-mensual-atomico",
                input,
                1,
                new[] { 400, 409, 422 })
                .ConfigureAwait(false);
            if (string.IsNullOrWhiteSpace(resultado.IdempotencyKey))
                resultado.IdempotencyKey = input.IdempotencyKey;
            return resultado;
        }

        public async Task<RhRolEstadoMesDto> ObtenerEstadoMesAsync(
            int codempresa, int anio, int mes)
        {
            // Any non-success status throws HttpRequestException from GetFromJsonAsync, unlike
            // ObtenerEstadoPagoRolAsync below.
            return await _http.GetFromJsonAsync<RhRolEstadoMesDto>(
                $"api/rh-rol/estado-mes?codempresa={codempresa}&anio={anio}&mes={mes}")
                .ConfigureAwait(false);
        }

        public async Task<RhRolEstadoMesDto> ObtenerEstadoPagoRolAsync(
            int codempresa, int codRol)
        {
            var resp = await _http.GetAsync(
                $"api/rh-rol/estado-pago?codempresa={codempresa}&codRol={codRol}")
                .ConfigureAwait(false);
            using (resp)
            {
                // Every non-success status, including 404, becomes an InvalidOperationException
                // whose message is the text ApiErrorHelper.LeerDetalleAsync returns for the
                // response, not a bare status code.
                if (!resp.IsSuccessStatusCode)
                    throw new InvalidOperationException(await ApiErrorHelper.LeerDetalleAsync(resp).ConfigureAwait(false));
                return await resp.Content.ReadFromJsonAsync<RhRolEstadoMesDto>()
                    .ConfigureAwait(false);
            }
        }

        public async Task ModificarAsync(RhRolAgregarInputDto input)
        {
            // Posts the same input type as AgregarAsync, but to the modificar endpoint.
            await _post.PostAsync(_http, "api/rh-rol/modificar", input)
                .ConfigureAwait(false);
        }

        public async Task EliminarAsync(int codRol, int codempresa)
        {
            // Passes an explicit null body; both keys travel in the query string.
            await _post.PostAsync(
                _http,
                $"api/rh-rol/eliminar?codRol={codRol}&codempresa={codempresa}",
                null)
                .ConfigureAwait(false);
        }
    }
}
