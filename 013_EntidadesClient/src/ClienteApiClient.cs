/*
 * Implements the client-service contract over HTTP against routes under api/cliente. Reads build a
 * query string, escaping text values with Uri.EscapeDataString after mapping null to empty, and go
 * through GetSingle, GetList or GetScalar, which turn 404 and 400 into null, an empty list or
 * default(T) and throw for other failures. Writes post JSON or an empty body and then check the
 * response either with EnsureSuccessStatusCode or through AsegurarGuardadoAsync, which hands the
 * check to MaestroTerceroHttp. ImportarAtomico and GuardarAtomico send through the client that
 * HttpFactory.GuardadoPara returns for _http instead of _http itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP que consume las rutas api/cliente del backend.
    /// Implementa IClienteService: consultas y escrituras.
    /// Cada método retorna Dtos (sin EF, sin CrystalDecisions).
    /// </summary>
    public class ClienteApiClient : IClienteService
    {
        /// <summary>
        /// Every URL here is relative, so it is resolved against this client's BaseAddress; a
        /// client without one fails on the first request, not here.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// Chains to the other constructor, so the null check there also covers
        /// HttpFactory.Instance.
        /// </summary>
        public ClienteApiClient() : this(HttpFactory.Instance) { }

        public ClienteApiClient(HttpClient http)
        {
            // Rejecting null here makes a missing client fail at construction rather than later
            // inside an awaited request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        // ----- Queries single-row (GET) ---------------------------------------

        public Task<ClienteDto> Top1(string codcliente, int codempresa)
            => GetSingle($"api/cliente/top1?codcliente={Uri.EscapeDataString(codcliente ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// Escaping keeps reserved characters inside the value: codcliente "A&amp;B" with
        /// codempresa 3 becomes ?codcliente=A%26B&amp;codempresa=3, whereas unescaped the &amp;
        /// would start a new parameter.
        /// </summary>
        public Task<ClienteDto> Top1ConSaldo(string codcliente, int codempresa)
            => GetSingle($"api/cliente/top1-con-saldo?codcliente={Uri.EscapeDataString(codcliente ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// The ?? "" is needed because Uri.EscapeDataString throws on null; a null ruc is sent as
        /// an empty ruc= parameter.
        /// </summary>
        public Task<ClienteDto> PorRuc(string ruc, int codempresa)
            => GetSingle($"api/cliente/por-ruc?ruc={Uri.EscapeDataString(ruc ?? "")}&codempresa={codempresa}");

        // ----- Listados completos ---------------------------------------------

        public Task<List<ClienteDto>> ObtenerTodos(int codempresa)
            => GetList<ClienteDto>($"api/cliente/obtener-todos?codempresa={codempresa}");

        /// <summary>Lista liviana para combos (GET cbo).</summary>
        public Task<List<ClienteCboDto>> ObtenerTodosCbo(int codempresa)
            => GetList<ClienteCboDto>($"api/cliente/cbo?codempresa={codempresa}");

        /// <summary>cbo para facturas.</summary>
        public Task<List<ClienteCboDto>> ObtenerTodosCboFacturas(int codempresa)
            => GetList<ClienteCboDto>($"api/cliente/cbo-facturas?codempresa={codempresa}");

        /// <summary>cbo para designación especial.</summary>
        public Task<List<ClienteCboDto>> ObtenerTodosCboFacturasDesignacionEspecial(int codempresa)
            => GetList<ClienteCboDto>($"api/cliente/cbo-facturas-designacion-especial?codempresa={codempresa}");

        /// <summary>Versión liviana del cbo.</summary>
        public Task<List<ClienteCboDto>> Cbo(int codempresa)
            => GetList<ClienteCboDto>($"api/cliente/cbo-slim?codempresa={codempresa}");

        /// <summary>
        /// Goes through GetList, so a 404 or 400 for the term comes back as an empty list, the same
        /// as a search with no matches.
        /// </summary>
        public Task<List<ClienteDto>> ObtenerTodosNombre(string termino, int codempresa)
            => GetList<ClienteDto>($"api/cliente/buscar-nombre?termino={Uri.EscapeDataString(termino ?? "")}&codempresa={codempresa}");

        // ----- Existencia (GET) y búsqueda (POST) -----------------------------

        public async Task<bool> ExisteReg(string codcliente, int codempresa)
        {
            // Unlike ExisteRuc, this check does not use GetScalar.
            var url = $"api/cliente/existe?codcliente={Uri.EscapeDataString(codcliente ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            // So a 404 or 400 throws HttpRequestException here instead of reading as false.
            resp.EnsureSuccessStatusCode();
            // The body must be a JSON boolean; any other content fails deserialization.
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<List<ClienteBuscarDto>> Buscar(ClienteBuscarInputDto input)
        {
            // The whole input DTO is serialized as the JSON body of the search request.
            using var resp = await _http.PostAsJsonAsync("api/cliente/buscar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A body of JSON null gives an empty list, so callers can iterate without a null
            // check.
            return await resp.Content.ReadFromJsonAsync<List<ClienteBuscarDto>>().ConfigureAwait(false)
                   ?? new List<ClienteBuscarDto>();
        }

        // ----- Writes (POST) --------------------------------------------------

        /// <summary>Alta del cliente. Si el servidor devuelve ClienteAgregarResultDto con el
        /// codcliente asignado, se propaga a 'input'.</summary>
        public async Task Agregar(ClienteGuardarDto input)
        {
            // The caller's DTO is posted as JSON and may be updated below with the code the server
            // assigns.
            using var resp = await _http.PostAsJsonAsync("api/cliente/agregar", input).ConfigureAwait(false);
            // The save check runs before the body is read, so a rejected save throws and leaves
            // input untouched.
            await AsegurarGuardadoAsync(resp).ConfigureAwait(false);

            ClienteAgregarResultDto res = null;
            // The bare catch swallows every read or parse failure, so an empty or non-JSON body
            // just means no code is copied back.
            try { res = await resp.Content.ReadFromJsonAsync<ClienteAgregarResultDto>().ConfigureAwait(false); }
            catch { /* body ausente o no parseable: se ignora */ }
            // A code is copied only when it has visible characters: a result with codcliente "  "
            // leaves input.codcliente as it was.
            if (input != null && res != null && !string.IsNullOrWhiteSpace(res.codcliente))
            {
                // Changing the caller's object is how the assigned code reaches the caller, since
                // the method returns no value.
                input.codcliente = res.codcliente;
            }
        }

        /// <summary>Alta por el camino agregar-n.</summary>
        public async Task AgregarN(ClienteGuardarDto input)
        {
            // Same request and save check as Agregar but on agregar-n, and the response body is
            // never read.
            using var resp = await _http.PostAsJsonAsync("api/cliente/agregar-n", input).ConfigureAwait(false);
            await AsegurarGuardadoAsync(resp).ConfigureAwait(false);
        }

        /// <summary>Carga Masiva: alta multi-ítem en un solo POST, con el HttpClient de guardado.
        /// Devuelve el resultado por fila.</summary>
        public async Task<ImportarCatalogoResultDto> ImportarAtomico(List<ClienteGuardarDto> items)
        {
            // The batch goes out as a single JSON array through the client from GuardadoPara, not
            // through _http.
            using var resp = await HttpFactory.GuardadoPara(_http)
                .PostAsJsonAsync("api/cliente/importar-atomico", items).ConfigureAwait(false);
            // Only the status code is checked here, not AsegurarGuardadoAsync, so any non-success
            // status throws HttpRequestException.
            resp.EnsureSuccessStatusCode();
            // The per-row result is whatever the body deserializes to; no default object is
            // substituted.
            return await resp.Content.ReadFromJsonAsync<ImportarCatalogoResultDto>().ConfigureAwait(false);
        }

        /// <summary>Modificación del cliente.</summary>
        public async Task Modificar(ClienteGuardarDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/cliente/modificar", input).ConfigureAwait(false);
            // Uses the same save check as Agregar, so failures surface the same way for create and
            // update.
            await AsegurarGuardadoAsync(resp).ConfigureAwait(false);
        }

        // ----- Grid maestro DEV -----------------------------------------------

        public Task<List<ClienteGridDevDto>> ObtenerTodosDEV(int codempresa)
            => GetList<ClienteGridDevDto>($"api/cliente/obtener-todos-dev?codempresa={codempresa}");

        /// <summary>Carga del grid maestro paginada en el servidor.</summary>
        public async Task<ClientePaginadoResultDto> ObtenerGridDevPaginadoAsync(ClientePaginadoInputDto input)
        {
            // Paging arguments travel in a JSON body (POST) rather than the query string.
            using var resp = await _http.PostAsJsonAsync("api/cliente/obtener-grid-dev-paginado", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body gives a new empty result object instead of null.
            return await resp.Content.ReadFromJsonAsync<ClientePaginadoResultDto>().ConfigureAwait(false)
                   ?? new ClientePaginadoResultDto();
        }

        /// <summary>
        /// Through GetScalar a 404 or 400 returns 0, which callers cannot tell apart from a real
        /// value of 0.
        /// </summary>
        public Task<int> ObtenerUltnum(int codempresa)
            => GetScalar<int>($"api/cliente/ultnum?codempresa={codempresa}");

        /// <summary>
        /// A 404 or 400 reads as false, so "does not exist" and "request rejected" look the same to
        /// the caller.
        /// </summary>
        public Task<bool> ExisteRuc(string ruc, int codempresa)
            => GetScalar<bool>($"api/cliente/existe-ruc?ruc={Uri.EscapeDataString(ruc ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// Same mapping as ExisteRuc: 404 or 400 gives false, other failures throw.
        /// </summary>
        public Task<bool> ExistenFacturas(string codcliente, int codempresa)
            => GetScalar<bool>($"api/cliente/existen-facturas?codcliente={Uri.EscapeDataString(codcliente ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// Same mapping as ExisteRuc: 404 or 400 gives false, other failures throw.
        /// </summary>
        public Task<bool> ExistenMovimientos(string codcliente, int codempresa)
            => GetScalar<bool>($"api/cliente/existen-movimientos?codcliente={Uri.EscapeDataString(codcliente ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// Both text parameters are escaped on their own, so an &amp; inside norden cannot break
        /// the codempresa parameter.
        /// </summary>
        public Task<bool> OrdenExiste(string codcliente, string norden, int codempresa)
            => GetScalar<bool>($"api/cliente/orden-existe?codcliente={Uri.EscapeDataString(codcliente ?? "")}&norden={Uri.EscapeDataString(norden ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// A 404 or 400 gives an empty list, not an exception.
        /// </summary>
        public Task<List<ClienteCorreoDto>> ObtenerCorreos(string codcliente, int codempresa)
            => GetList<ClienteCorreoDto>($"api/cliente/correos?codcliente={Uri.EscapeDataString(codcliente ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// A 404 or 400 gives an empty list, not an exception.
        /// </summary>
        public Task<List<ClienteAutomoDto>> ObtenerAutomo(string codcliente, int codempresa)
            => GetList<ClienteAutomoDto>($"api/cliente/automo?codcliente={Uri.EscapeDataString(codcliente ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// Same query as ObtenerAutomo plus an escaped norden filter.
        /// </summary>
        public Task<List<ClienteAutomoDto>> ObtenerAutomoOrden(string codcliente, string norden, int codempresa)
            => GetList<ClienteAutomoDto>($"api/cliente/automo-orden?codcliente={Uri.EscapeDataString(codcliente ?? "")}&norden={Uri.EscapeDataString(norden ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// A 404 or 400 gives an empty list, not an exception.
        /// </summary>
        public Task<List<ClienteAutomoFechasDto>> ObtenerAutomoFechas(string codcliente, int codempresa)
            => GetList<ClienteAutomoFechasDto>($"api/cliente/automo-fechas?codcliente={Uri.EscapeDataString(codcliente ?? "")}&codempresa={codempresa}");

        // ----- Escrituras -----------------------------------------------------

        public async Task Eliminar(string codcliente, int codempresa)
        {
            // Delete parameters travel in the query string only.
            var url = $"api/cliente/eliminar?codcliente={Uri.EscapeDataString(codcliente ?? "")}&codempresa={codempresa}";
            // Null content sends a POST with no body.
            using var resp = await _http.PostAsync(url, null).ConfigureAwait(false);
            // Goes through the save check rather than EnsureSuccessStatusCode, unlike the other
            // query-string posts that use PostNoBody.
            await AsegurarGuardadoAsync(resp).ConfigureAwait(false);
        }

        /// <summary>Baja lógica: devuelve un mensaje legible.</summary>
        public Task<string> EliminarLogico(string codcliente, int codempresa)
            => MaestroTerceroHttp.PostEstadoAsync(_http, "api/cliente/eliminar-logico",
                new ClienteEstadoLogicoInputDto { codcliente = codcliente ?? "", codempresa = codempresa });

        /// <summary>Reactivación del cliente.</summary>
        public Task<string> Reactivar(string codcliente, int codempresa)
            => MaestroTerceroHttp.PostEstadoAsync(_http, "api/cliente/reactivar",
                new ClienteEstadoLogicoInputDto { codcliente = codcliente ?? "", codempresa = codempresa });

        /// <summary>
        /// Any non-success status throws from PostNoBody; nothing is read back.
        /// </summary>
        public Task EliminarCuenta(string codcliente, int codempresa)
            => PostNoBody($"api/cliente/eliminar-cuenta?codcliente={Uri.EscapeDataString(codcliente ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// registro is an int and is inserted into the URL without escaping.
        /// </summary>
        public Task EliminarCorreo(string codcliente, int registro, int codempresa)
            => PostNoBody($"api/cliente/eliminar-correo?codcliente={Uri.EscapeDataString(codcliente ?? "")}&registro={registro}&codempresa={codempresa}");

        public async Task AgregarCorreo(ClienteCorreoNuevoInputDto input)
        {
            // The new mail data goes out as a JSON body.
            using var resp = await _http.PostAsJsonAsync("api/cliente/agregar-correo", input).ConfigureAwait(false);
            // Only the status is checked here; the save check is not used and the body is ignored.
            resp.EnsureSuccessStatusCode();
        }

        public async Task AgregarOrdenAutomo(ClienteOrdenAutomoInputDto input)
        {
            // The order data goes out as a JSON body, and any non-success status throws.
            using var resp = await _http.PostAsJsonAsync("api/cliente/agregar-orden-automo", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task EditarOrdenAutomo(ClienteOrdenAutomoInputDto input)
        {
            // Same request shape as AgregarOrdenAutomo on the edit route.
            using var resp = await _http.PostAsJsonAsync("api/cliente/editar-orden-automo", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizaEstados(ClienteEstadosInputDto input)
        {
            // Posts the JSON body and only checks the status code.
            using var resp = await _http.PostAsJsonAsync("api/cliente/actualiza-estados", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ModificarCorreoDir(ClienteCorreoUpdateInputDto input)
        {
            // Posts the JSON body and only checks the status code.
            using var resp = await _http.PostAsJsonAsync("api/cliente/modificar-correo-dir", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// A 404 or 400 gives an empty list.
        /// </summary>
        public Task<List<ClienteCboDto>> CboConCategoria(int codempresa)
            => GetList<ClienteCboDto>($"api/cliente/cbo-con-categoria?codempresa={codempresa}");

        /// <summary>
        /// Unlike ExisteReg, a 404 or 400 here gives 0 instead of throwing.
        /// </summary>
        public Task<int> ExisteRegEntero(string codcliente, int codempresa)
            => GetScalar<int>($"api/cliente/existe-entero?codcliente={Uri.EscapeDataString(codcliente ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// A 404 or 400 gives 0.
        /// </summary>
        public Task<int> CantReg(int codempresa)
            => GetScalar<int>($"api/cliente/cant-reg?codempresa={codempresa}");

        /// <summary>
        /// For a string, default(T) is null, so a 404 or 400 returns null.
        /// </summary>
        public Task<string> ObtenerCliente(int codempresa)
            => GetScalar<string>($"api/cliente/obtener-cliente?codempresa={codempresa}");

        /// <summary>
        /// The whole sqlQuery text is escaped into one query parameter, so spaces, quotes and &amp;
        /// reach the server unchanged.
        /// </summary>
        public Task<List<ClienteFacturaDto>> ObtenerClienteParaFactura(string sqlQuery, int codempresa)
            => GetList<ClienteFacturaDto>($"api/cliente/cliente-para-factura?sqlQuery={Uri.EscapeDataString(sqlQuery ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// A 404 or 400 returns null rather than an empty string.
        /// </summary>
        public Task<string> ObtenerNombre(string codcliente, int codempresa)
            => GetScalar<string>($"api/cliente/obtener-nombre?codcliente={Uri.EscapeDataString(codcliente ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// A 404 or 400 returns null.
        /// </summary>
        public Task<string> Obtenerruc(string codcliente, int codempresa)
            => GetScalar<string>($"api/cliente/obtener-ruc?codcliente={Uri.EscapeDataString(codcliente ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// Same escaping of sqlQuery as ObtenerClienteParaFactura; 404 or 400 gives an empty list.
        /// </summary>
        public Task<List<ClienteBuscarDto>> ObtenerTodosBusqueda(string sqlQuery, int codempresa)
            => GetList<ClienteBuscarDto>($"api/cliente/obtener-todos-busqueda?sqlQuery={Uri.EscapeDataString(sqlQuery ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// Calls cbo-sin-consumidor-final.
        /// </summary>
        public Task<List<ClienteCboDto>> ObtenerTodosCboSinConsumidorFinal(int codempresa)
            => GetList<ClienteCboDto>($"api/cliente/cbo-sin-consumidor-final?codempresa={codempresa}");

        /// <summary>
        /// Calls cbo-sin-consumidor-final-2, a different route from
        /// ObtenerTodosCboSinConsumidorFinal.
        /// </summary>
        public Task<List<ClienteCboDto>> ObtenerTodosCbo_SinConsumidorFinal(int codempresa)
            => GetList<ClienteCboDto>($"api/cliente/cbo-sin-consumidor-final-2?codempresa={codempresa}");

        /// <summary>
        /// Both text values are escaped separately and nothing is sent in the body.
        /// </summary>
        public Task AgregarCuenta(string codcliente, string cuenta, int codempresa)
            => PostNoBody($"api/cliente/agregar-cuenta?codcliente={Uri.EscapeDataString(codcliente ?? "")}&cuenta={Uri.EscapeDataString(cuenta ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// InvariantCulture fixes the decimal point: a monto of 1500.5 is sent as 1500.5, not as
        /// 1500,5 under a culture that uses a comma.
        /// </summary>
        public Task HabilitarCredito(string codcliente, int dias, double monto, int codempresa)
            => PostNoBody($"api/cliente/habilitar-credito?codcliente={Uri.EscapeDataString(codcliente ?? "")}&dias={dias}&monto={monto.ToString(CultureInfo.InvariantCulture)}&codempresa={codempresa}");

        /// <summary>Alta de ficha médica.</summary>
        public async Task AgregarFM(ClienteGuardarDto input)
        {
            // Posts the same ClienteGuardarDto shape as Agregar, but to agregar-fm.
            using var resp = await _http.PostAsJsonAsync("api/cliente/agregar-fm", input).ConfigureAwait(false);
            // Nothing is read back, not even a code assigned by the server.
            await AsegurarGuardadoAsync(resp).ConfigureAwait(false);
        }

        /// <summary>Guardado atómico del cliente en un solo endpoint, con el HttpClient de guardado.
        /// Si el servidor no devuelve cuerpo, se informa como fallo en el paso "respuesta".</summary>
        public async Task<ClienteGuardarAtomicoResultDto> GuardarAtomico(ClienteGuardarAtomicoInputDto input)
        {
            // Sent through the client from GuardadoPara, like ImportarAtomico.
            using var resp = await HttpFactory.GuardadoPara(_http)
                .PostAsJsonAsync("api/cliente/guardar-atomico", input).ConfigureAwait(false);
            // A failed save throws here, before any result object is built.
            await AsegurarGuardadoAsync(resp).ConfigureAwait(false);
            ClienteGuardarAtomicoResultDto r = null;
            // Only JsonException is caught, which covers an empty or malformed body; any other
            // exception from the read still reaches the caller.
            try { r = await resp.Content.ReadFromJsonAsync<ClienteGuardarAtomicoResultDto>().ConfigureAwait(false); }
            catch (System.Text.Json.JsonException) { /* body ausente: se informa abajo */ }
            // Also covers a body of JSON null, which deserializes to null without throwing.
            if (r == null)
            {
                // Filling in a failure result means callers get a non-null result once the save
                // check has passed.
                r = new ClienteGuardarAtomicoResultDto
                {
                    Success = false,
                    Error = "Respuesta vacia del servidor.",
                    PasoQueFallo = "respuesta",
                };
            }
            // Returns either the server's result or the failure result built above.
            return r;
        }

        /// <summary>Eliminación atómica del cliente en una sola llamada.
        /// Si el servidor no devuelve cuerpo, se informa como fallo en el paso "respuesta".</summary>
        public async Task<ClienteEliminarAtomicoResultDto> EliminarAtomico(string codcliente, int codempresa)
        {
            // Both keys are in the query string; no body is sent.
            var url = $"api/cliente/eliminar-atomico?codcliente={Uri.EscapeDataString(codcliente ?? "")}&codempresa={codempresa}";
            // Goes through _http, not the GuardadoPara client that GuardarAtomico uses.
            using var resp = await _http.PostAsync(url, null).ConfigureAwait(false);
            // Unlike GuardarAtomico, this uses EnsureSuccessStatusCode, so a non-success status
            // throws instead of going through the save check.
            resp.EnsureSuccessStatusCode();
            // Starts null so that a body that cannot be parsed falls through to the failure
            // result.
            ClienteEliminarAtomicoResultDto o = null;
            // An empty or malformed body raises JsonException, which is caught; other exceptions
            // propagate.
            try { o = await resp.Content.ReadFromJsonAsync<ClienteEliminarAtomicoResultDto>().ConfigureAwait(false); }
            catch (System.Text.Json.JsonException) { /* body ausente: se informa abajo */ }
            // Covers both a caught JsonException and a body of JSON null.
            if (o == null)
            {
                // The failure is reported at the "respuesta" step, the same way as in
                // GuardarAtomico.
                o = new ClienteEliminarAtomicoResultDto
                {
                    Success = false,
                    Error = "Respuesta vacia del servidor.",
                    PasoQueFallo = "respuesta",
                };
            }
            // Returns either the server's result or the failure result built above.
            return o;
        }

        /// <summary>Modificación de ficha médica.</summary>
        public async Task ModificarFM(ClienteGuardarDto input)
        {
            // Same save check as AgregarFM on the modify route.
            using var resp = await _http.PostAsJsonAsync("api/cliente/modificar-fm", input).ConfigureAwait(false);
            await AsegurarGuardadoAsync(resp).ConfigureAwait(false);
        }

        /// <summary>Modificación conjunta de correo y dirección.</summary>
        public async Task ModificarCorreoDirec(ClienteDatosUpdateInputDto input)
        {
            // Posts a ClienteDatosUpdateInputDto, unlike ModificarCorreoDir, and only checks the
            // status.
            using var resp = await _http.PostAsJsonAsync("api/cliente/modificar-correo-direc", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>Modificación de correo/dirección con transacción en el servidor.</summary>
        public async Task ModificarCorreoConTransaccion(ClienteGuardarDto input)
        {
            // Takes the full ClienteGuardarDto as body; only the status is checked.
            using var resp = await _http.PostAsJsonAsync("api/cliente/modificar-correo-con-transaccion", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        // ----- Consumidor final -----------------------------------------------

        /// <summary>
        /// Preset del consumidor final para prellenar la venta rápida.
        /// Devuelve null si el server responde 204 o 404.
        /// </summary>
        public async Task<ClienteConsumidorFinalDto> ObtenerConsumidorFinalAsync(int codempresa)
        {
            // The status is inspected before EnsureSuccessStatusCode because 204 counts as success
            // but carries no body to deserialize.
            using var resp = await _http.GetAsync($"api/cliente/consumidor-final?codempresa={codempresa}").ConfigureAwait(false);
            if (resp.StatusCode == System.Net.HttpStatusCode.NoContent
                || resp.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                // Null means "no preset"; a 400 is not mapped here and throws below.
                return null;
            }
            // Any other non-success status throws HttpRequestException.
            resp.EnsureSuccessStatusCode();
            // A 200 with a body of JSON null also yields null.
            return await resp.Content.ReadFromJsonAsync<ClienteConsumidorFinalDto>().ConfigureAwait(false);
        }

        // ----- Helpers --------------------------------------------------------

        /// <summary>
        /// Verifica la respuesta de un guardado mediante MaestroTerceroHttp.AsegurarGuardadoAsync.
        /// </summary>
        private static Task AsegurarGuardadoAsync(HttpResponseMessage resp) =>
            MaestroTerceroHttp.AsegurarGuardadoAsync(resp);

        /// <summary>
        /// Maps 404 or 400 to default(T): 0 for int, false for bool, null for string.
        /// </summary>
        private async Task<T> GetScalar<T>(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
            {
                // No body is read on this path.
                return default(T);
            }
            // Other failures, such as 500, throw HttpRequestException.
            resp.EnsureSuccessStatusCode();
            // For a value type such as int, a body of JSON null cannot deserialize and throws
            // JsonException instead of returning default.
            return await resp.Content.ReadFromJsonAsync<T>().ConfigureAwait(false);
        }

        /// <summary>
        /// Used by posts whose parameters are all in the URL; the response body is discarded.
        /// </summary>
        private async Task PostNoBody(string url)
        {
            using var resp = await _http.PostAsync(url, null).ConfigureAwait(false);
            // Any non-success status throws; the save check is not used.
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Shared by the three single-row lookups; 404 or 400 gives null, as in the Top1 case of a
        /// missing client.
        /// </summary>
        private async Task<ClienteDto> GetSingle(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
            {
                return null;
            }
            // Only after 404 and 400 are ruled out do other failures throw.
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ClienteDto>().ConfigureAwait(false);
        }

        /// <summary>
        /// Lets callers rely on a non-null list for 404, 400, an empty result and a body of JSON
        /// null.
        /// </summary>
        private async Task<List<T>> GetList<T>(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
            {
                // Returning an empty list here hides the difference between "no rows" and "request
                // rejected".
                return new List<T>();
            }
            resp.EnsureSuccessStatusCode();
            // The ?? covers a 200 whose body is JSON null.
            return await resp.Content.ReadFromJsonAsync<List<T>>().ConfigureAwait(false) ?? new List<T>();
        }
    }
}
