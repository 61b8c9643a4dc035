/*
 * Wraps the api/proveedor endpoints of an HTTP API as an IProveedorService: each interface call
 * becomes a GET or POST and its JSON reply is deserialized. Most lookups go through GetTabla,
 * GetBool, GetInt, GetDouble and GetString, which turn 404 and 400 into a default value (empty
 * table, false, 0, "0") and throw on any other failure status. Save operations check the response
 * with AsegurarGuardadoAsync or EnsureSuccessStatusCode, and some first add an idempotency key to
 * the request. Two HttpClient instances are held: _http for ordinary calls, and _longHttp for the
 * account-change operations and the v2 atomic save. String arguments are turned from null into ""
 * and escaped with Uri.EscapeDataString before they go into a query string.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class ProveedorApiClient : IProveedorService
    {
        /// <summary>
        /// Client for every call except SimularCambioCuenta, RevertirCambioCuenta and
        /// GuardarAtomico when GestionarCuentasV2 is set. GuardarAtomico's non-v2 path and
        /// ImportarAtomico pass this client through HttpFactory.GuardadoPara first.
        /// </summary>
        private readonly HttpClient _http;
        /// <summary>
        /// Client used only for the account-change simulation and revert, and for the v2 branch of
        /// GuardarAtomico.
        /// </summary>
        private readonly HttpClient _longHttp;

        /// <summary>
        /// Default wiring takes both clients from HttpFactory, so the long operations get
        /// HttpFactory.LongInstance instead of the ordinary instance.
        /// </summary>
        public ProveedorApiClient() : this(HttpFactory.Instance, HttpFactory.LongInstance)
        {
        }

        /// <summary>
        /// The one supplied client fills both roles. The long-running calls then run under whatever
        /// timeout and handlers this client has.
        /// </summary>
        public ProveedorApiClient(HttpClient http) : this(http, http)
        {
        }

        private ProveedorApiClient(HttpClient http, HttpClient longHttp)
        {
            // Both chained public constructors end here, so a null client fails at construction
            // rather than on the first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _longHttp = longHttp ?? throw new ArgumentNullException(nameof(longHttp));
        }

        public async Task<ProveedorDto> Top1ByCodigoConAux(string codproveedor, int codempresa)
        {
            // A null codproveedor is sent as an empty value, e.g. null with codempresa 5 gives
            // "?codproveedor=&codempresa=5". A code such as "A&B" is escaped to "A%26B" so it
            // cannot split the query.
            using var resp = await _http.GetAsync(
                $"api/proveedor/top1-by-codigo-con-aux?codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            // 404 and 400 both mean "no match" to the caller and yield null. Any other non-success
            // status throws HttpRequestException on the next line. A success reply whose body is
            // JSON null also returns null.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
            {
                return null;
            }
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ProveedorDto>().ConfigureAwait(false);
        }

        public async Task<ProveedorDto> Top1ByCodigo(string codproveedor, int codempresa)
        {
            // Same request and result rules as Top1ByCodigoConAux, against the top1-by-codigo
            // route.
            using var resp = await _http.GetAsync(
                $"api/proveedor/top1-by-codigo?codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
            {
                return null;
            }
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ProveedorDto>().ConfigureAwait(false);
        }

        public async Task<ProveedorDto> Top1ByRuc(string ruc, int codempresa)
        {
            // The lookup key is the RUC instead of the supplier code. A null ruc is sent as an
            // empty parameter, and 404 or 400 still give null.
            using var resp = await _http.GetAsync(
                $"api/proveedor/top1-by-ruc?ruc={Uri.EscapeDataString(ruc ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
            {
                return null;
            }
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ProveedorDto>().ConfigureAwait(false);
        }

        /// <summary>
        /// Goes through GetInt, so a 404 or 400 reply reads as a count of 0 and cannot be told
        /// apart from an empty result.
        /// </summary>
        public Task<int> CantReg(int codempresa) => GetInt($"api/proveedor/cant-reg?codempresa={codempresa}");
        /// <summary>
        /// The table endpoints share GetTabla, so callers always get a ProveedorTablaDto instance,
        /// empty on 404, 400 or a null body, never null.
        /// </summary>
        public Task<ProveedorTablaDto> ObtenerTodos(int codempresa) => GetTabla($"api/proveedor/obtener-todos?codempresa={codempresa}");
        public Task<ProveedorTablaDto> ObtenerTodosGridControl(int codempresa) => GetTabla($"api/proveedor/obtener-todos-grid?codempresa={codempresa}");
        public Task<ProveedorTablaDto> ObtenerTodosGridControl2(int codempresa) => GetTabla($"api/proveedor/obtener-todos-grid2?codempresa={codempresa}");

        public async Task<ProveedorPaginadoResultDto> ObtenerGridPaginadoAsync(ProveedorPaginadoInputDto input)
        {
            // The paging input travels as a JSON body in a POST. Unlike the GET helpers, a 404 or
            // 400 here is not mapped and throws.
            using var resp = await _http.PostAsJsonAsync(
                "api/proveedor/obtener-grid-paginado",
                input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A null body becomes an empty result object, so callers never receive null from this
            // method.
            return await resp.Content.ReadFromJsonAsync<ProveedorPaginadoResultDto>().ConfigureAwait(false)
                ?? new ProveedorPaginadoResultDto();
        }
        /// <summary>
        /// The combo-list variants below differ only in route and query parameters. All of them go
        /// through GetTabla and inherit its empty-table fallback.
        /// </summary>
        public Task<ProveedorTablaDto> CboProveedor(int codempresa) => GetTabla($"api/proveedor/cbo?codempresa={codempresa}");
        public Task<ProveedorTablaDto> CboProveedorMP(int codempresa) => GetTabla($"api/proveedor/cbo-mp?codempresa={codempresa}");
        public Task<ProveedorTablaDto> CboProveedorPorCategoria(string categoria, int codempresa) =>
            GetTabla($"api/proveedor/cbo-categoria?categoria={Uri.EscapeDataString(categoria ?? "")}&codempresa={codempresa}");
        public Task<ProveedorTablaDto> CboProveedorNacional(int codempresa) => GetTabla($"api/proveedor/cbo-nacional?codempresa={codempresa}");
        public Task<ProveedorTablaDto> CboProveedorNacional_sinCxP(int codempresa) => GetTabla($"api/proveedor/cbo-nacional-sin-cxp?codempresa={codempresa}");
        public Task<ProveedorTablaDto> CboObtenerCajaChica(int codempresa) => GetTabla($"api/proveedor/cbo-obtener-caja-chica?codempresa={codempresa}");
        public Task<ProveedorTablaDto> CboProveedorNacional_sinCxPCategoria(string categoria, int codempresa) =>
            GetTabla($"api/proveedor/cbo-nacional-sin-cxp-categoria?categoria={Uri.EscapeDataString(categoria ?? "")}&codempresa={codempresa}");
        public Task<ProveedorTablaDto> CboProveedorNacionalPorCategoria(string categoria, int codempresa) =>
            GetTabla($"api/proveedor/cbo-nacional-categoria?categoria={Uri.EscapeDataString(categoria ?? "")}&codempresa={codempresa}");
        /// <summary>
        /// Each category is escaped on its own, so a value that contains '&amp;' or '=' stays
        /// inside its own parameter.
        /// </summary>
        public Task<ProveedorTablaDto> CboProveedorNacional_Cat2(string categoria, string categoria2, int codempresa) =>
            GetTabla($"api/proveedor/cbo-nacional-cat2?categoria={Uri.EscapeDataString(categoria ?? "")}&categoria2={Uri.EscapeDataString(categoria2 ?? "")}&codempresa={codempresa}");
        public Task<ProveedorTablaDto> CboProveedorNacional_Pronosticos(int codempresa) => GetTabla($"api/proveedor/cbo-nacional-pronosticos?codempresa={codempresa}");
        public Task<ProveedorTablaDto> CboProveedorNacionalCaja(int codempresa) => GetTabla($"api/proveedor/cbo-nacional-caja?codempresa={codempresa}");
        public Task<ProveedorTablaDto> CboProveedorNacionalCaja_AdelantoOnly(int codempresa) => GetTabla($"api/proveedor/cbo-nacional-caja-adelanto-only?codempresa={codempresa}");
        /// <summary>
        /// This route takes its category under the parameter name "cat", unlike the other category
        /// routes, which use "categoria".
        /// </summary>
        public Task<ProveedorTablaDto> CboProveedorNacionalCaja_AdelantoOnlyPorCategoria(string cat, int codempresa) =>
            GetTabla($"api/proveedor/cbo-nacional-caja-adelanto-only-categoria?cat={Uri.EscapeDataString(cat ?? "")}&codempresa={codempresa}");
        public Task<ProveedorTablaDto> CboProveedorImporta(int codempresa) => GetTabla($"api/proveedor/cbo-importa?codempresa={codempresa}");
        public Task<ProveedorTablaDto> ObtenerCuentasProveedor(string codproveedor, int codempresa) =>
            GetTabla($"api/proveedor/obtener-cuentas?codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}");
        public Task<ProveedorTablaDto> ObtenerCuentasProvSimple(string codproveedor, int codempresa) =>
            GetTabla($"api/proveedor/obtener-cuentas-prov-simple?codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}");
        public Task<ProveedorTablaDto> ObtenerTodosNombre(string nombre, int codempresa) =>
            GetTabla($"api/proveedor/obtener-todos-nombre?nombre={Uri.EscapeDataString(nombre ?? "")}&codempresa={codempresa}");
        /// <summary>
        /// Goes through GetString, so a 404, a 400 or a null body all come back as the text "0".
        /// </summary>
        public Task<string> ObtenerCuentaCxP(int codempresa) => GetString($"api/proveedor/obtener-cuenta-cxp?codempresa={codempresa}");
        /// <summary>
        /// The query puts codempresa before codproveedor, matching the parameter order of the
        /// method.
        /// </summary>
        public Task<string> ObtenerUltimaSerieProvi(int codempresa, string codproveedor) =>
            GetString($"api/proveedor/ultima-serie-provi?codempresa={codempresa}&codproveedor={Uri.EscapeDataString(codproveedor ?? "")}");
        public Task<string> ObtenerUltimaSerieProvi_Sinterminar(int codempresa, string codproveedor) =>
            GetString($"api/proveedor/ultima-serie-provi-sinterminar?codempresa={codempresa}&codproveedor={Uri.EscapeDataString(codproveedor ?? "")}");
        public Task<string> ObtenerUltimaSerieCompr(int codempresa, string codproveedor) =>
            GetString($"api/proveedor/ultima-serie-compr?codempresa={codempresa}&codproveedor={Uri.EscapeDataString(codproveedor ?? "")}");
        /// <summary>
        /// Goes through GetBool: a 404 or 400 reads as false, so a rejected request looks the same
        /// as "does not exist".
        /// </summary>
        public Task<bool> ExisteReg(string codproveedor, int codempresa) =>
            GetBool($"api/proveedor/existe?codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}");
        public Task<bool> ExistenMovimientos(string codproveedor, int codempresa) =>
            GetBool($"api/proveedor/existen-movimientos?codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}");
        public Task<bool> ExistenProvisiones(string codproveedor, int codempresa) =>
            GetBool($"api/proveedor/existen-provisiones?codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}");
        public Task<bool> ExistenMovimientosImportacion(string codproveedor, int codempresa) =>
            GetBool($"api/proveedor/existen-movimientos-importacion?codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}");
        public Task<bool> ExisteRuc(string ruc, int codempresa) =>
            GetBool($"api/proveedor/existe-ruc?ruc={Uri.EscapeDataString(ruc ?? "")}&codempresa={codempresa}");
        public Task<bool> ExistenFacturas(string codproveedor, int codempresa) =>
            GetBool($"api/proveedor/existen-facturas?codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}");
        /// <summary>
        /// A 404 or 400 yields 0 through GetInt.
        /// </summary>
        public Task<int> ObtenerUltnum(int codempresa) => GetInt($"api/proveedor/obtener-ultnum?codempresa={codempresa}");
        /// <summary>
        /// Parsed as a double through GetDouble, so fractional balances come through.
        /// </summary>
        public Task<double> SaldoAnticipo(string codproveedor, int codempresa) =>
            GetDouble($"api/proveedor/saldo-anticipo?codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}");
        /// <summary>
        /// Parsed through GetInt: the body must be a JSON integer, and a value such as 12.5 makes
        /// ReadFromJsonAsync throw a JsonException.
        /// </summary>
        public Task<int> ObtenerSaldoAdelanto(string codproveedor, int codempresa) =>
            GetInt($"api/proveedor/obtener-saldo-adelanto?codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}");

        public async Task Agregar(ProveedorDto input)
        {
            // The body is serialized once into a string so that the exact text sent is also the
            // text given to IdempotencyScope.Aplicar. JsonSerializer.Serialize uses default
            // options, which keep property names as declared, while the PostAsJsonAsync calls in
            // this class use the web defaults with camelCase names.
            var json = JsonSerializer.Serialize(input);
            using var req = new HttpRequestMessage(HttpMethod.Post, "api/proveedor/agregar")
            {
                Content = new StringContent(json, Encoding.UTF8, "application/json")
            };
            // Called after the request and its content are built and before the send, so whatever
            // it attaches goes out with this request.
            IdempotencyScope.Aplicar(req, "api/proveedor/agregar", json);
            using var resp = await _http.SendAsync(req).ConfigureAwait(false);
            // Save check shared with Modificar, Eliminar and GuardarAtomico in place of a bare
            // EnsureSuccessStatusCode.
            await AsegurarGuardadoAsync(resp).ConfigureAwait(false);
        }

        public async Task<ImportarCatalogoResultDto> ImportarAtomico(List<ProveedorDto> items)
        {
            // JsonContent.Create serializes the list with web defaults. An empty list is still
            // posted as "[]".
            using var req = new HttpRequestMessage(HttpMethod.Post, "api/proveedor/importar-atomico")
            {
                Content = JsonContent.Create(items)
            };
            // The key is applied before SendAsync, so a repeated call builds a new request through
            // the same helper.
            IdempotencyKeyHelper.Apply(req);
            using var resp = await HttpFactory.GuardadoPara(_http).SendAsync(req).ConfigureAwait(false);
            // Only a plain status check is done here, and a JSON null body returns null rather
            // than a fallback object.
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ImportarCatalogoResultDto>().ConfigureAwait(false);
        }

        public async Task Modificar(ProveedorDto input)
        {
            // No idempotency key is attached, unlike Agregar and the atomic operations.
            using var resp = await _http.PostAsJsonAsync("api/proveedor/modificar", input).ConfigureAwait(false);
            await AsegurarGuardadoAsync(resp).ConfigureAwait(false);
        }

        public async Task ModificarCorreo(ProveedorModificarCorreoInputDto input)
        {
            // Failure statuses throw through EnsureSuccessStatusCode, without the save check used
            // by Modificar.
            using var resp = await _http.PostAsJsonAsync("api/proveedor/modificar-correo", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(string codproveedor, int codempresa)
        {
            // All parameters travel in the query string, and the POST carries no body (null
            // content).
            using var resp = await _http.PostAsync(
                $"api/proveedor/eliminar?codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}",
                null).ConfigureAwait(false);
            await AsegurarGuardadoAsync(resp).ConfigureAwait(false);
        }

        /// <summary>
        /// Inactivacion logica de un proveedor.
        /// </summary>
        public Task<string> EliminarLogico(string codproveedor, int codempresa) =>
            MaestroTerceroHttp.PostEstadoAsync(
                _http,
                "api/proveedor/eliminar-logico",
                new ProveedorEstadoLogicoInputDto
                {
                    codproveedor = codproveedor ?? "",
                    codempresa = codempresa
                });

        /// <summary>
        /// Reactiva logicamente un proveedor.
        /// </summary>
        public Task<string> Reactivar(string codproveedor, int codempresa) =>
            MaestroTerceroHttp.PostEstadoAsync(
                _http,
                "api/proveedor/reactivar",
                new ProveedorEstadoLogicoInputDto
                {
                    codproveedor = codproveedor ?? "",
                    codempresa = codempresa
                });

        public async Task EliminarCuenta(string codproveedor, int codempresa)
        {
            // Same shape as Eliminar, but the status is checked only with EnsureSuccessStatusCode.
            using var resp = await _http.PostAsync(
                $"api/proveedor/eliminar-cuenta?codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}",
                null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<ProveedorEliminarAtomicoResultDto> EliminarAtomico(string codproveedor, int codempresa)
        {
            // POST con clave de idempotencia: dos pulsaciones repetidas no
            // duplican el borrado si la primera respuesta tarda.
            var endpoint =
                $"api/proveedor/eliminar-atomico?codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}";
            // The request has no content; codproveedor and codempresa reach the server only
            // through the endpoint's query string.
            using var req = new HttpRequestMessage(HttpMethod.Post, endpoint);
            IdempotencyKeyHelper.Apply(req);
            using var resp = await _http.SendAsync(req).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A failure status throws, but an empty JSON reply turns into a failure object with
            // Success false and PasoQueFallo "respuesta". Callers therefore always get a non-null
            // result to inspect.
            return await resp.Content.ReadFromJsonAsync<ProveedorEliminarAtomicoResultDto>().ConfigureAwait(false)
                ?? new ProveedorEliminarAtomicoResultDto
                {
                    Success = false,
                    Error = "Respuesta vacia del servidor.",
                    PasoQueFallo = "respuesta"
                };
        }

        public async Task<ProveedorGuardarAtomicoResultDto> GuardarAtomico(ProveedorGuardarAtomicoInputDto input)
        {
            // Unificacion cuentas v2: endpoint y cliente HTTP largo solo si esta activa.
            var usarV2 = input != null && input.GestionarCuentasV2;
            // A null input falls back to the non-v2 route and client; JsonContent.Create then
            // posts the JSON literal null as the body.
            var cli = usarV2 ? _longHttp : HttpFactory.GuardadoPara(_http);
            // The route and the client are chosen by the same flag, so the v2 route is only ever
            // called through _longHttp.
            var endpoint = usarV2 ? "api/proveedor/guardar-atomico-cuentas-v2" : "api/proveedor/guardar-atomico";
            using var req = new HttpRequestMessage(HttpMethod.Post, endpoint)
            {
                Content = JsonContent.Create(input)
            };
            IdempotencyKeyHelper.Apply(req);
            using var resp = await cli.SendAsync(req).ConfigureAwait(false);
            // Runs before the body is read, so the result is parsed only if this check returns
            // without throwing.
            await AsegurarGuardadoAsync(resp).ConfigureAwait(false);
            // As in EliminarAtomico, an empty reply becomes a failure object rather than null,
            // with the same Error and PasoQueFallo text.
            return await resp.Content.ReadFromJsonAsync<ProveedorGuardarAtomicoResultDto>().ConfigureAwait(false)
                ?? new ProveedorGuardarAtomicoResultDto
                {
                    Success = false,
                    Error = "Respuesta vacia del servidor.",
                    PasoQueFallo = "respuesta"
                };
        }

        public async Task<ProveedorCuentaAnioAnteriorDto> ObtenerAnioAnteriorCuenta(int codempresa, int anioActual)
        {
            // The current year is sent and the server works out the previous-year account.
            using var resp = await _http.GetAsync(
                $"api/proveedor/cuenta-anio-anterior?codempresa={codempresa}&anioActual={anioActual}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A null body falls back to an object marked not available whose AnioAnterior is
            // computed locally as anioActual minus one, e.g. 8 gives 7.
            return await resp.Content.ReadFromJsonAsync<ProveedorCuentaAnioAnteriorDto>().ConfigureAwait(false)
                ?? new ProveedorCuentaAnioAnteriorDto
                {
                    AnioAnterior = anioActual - 1,
                    Disponible = false,
                    Motivo = "Respuesta vacia del servidor."
                };
        }

        public async Task<ProveedorCuentaCambioResultDto> SimularCambioCuenta(ProveedorCuentaCambioInputDto input)
        {
            // HTTP "largo": el cambio puede migrar muchos movimientos y tomar
            // mas que el timeout global de la aplicacion.
            using var resp = await _longHttp.PostAsJsonAsync("api/proveedor/simular-cambio-cuenta", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Unlike the atomic saves, an empty reply throws InvalidOperationException here
            // instead of returning a failure object.
            return await resp.Content.ReadFromJsonAsync<ProveedorCuentaCambioResultDto>().ConfigureAwait(false)
                ?? throw new InvalidOperationException("Respuesta vacia del servidor.");
        }

        public async Task<ProveedorCuentaRevertirResultDto> RevertirCambioCuenta(ProveedorCuentaRevertirInputDto input)
        {
            // Same long-timeout client as the simulation, since a revert can move as many records
            // as the change it undoes.
            using var resp = await _longHttp.PostAsJsonAsync("api/proveedor/revertir-cambio-cuenta", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A null body throws the same InvalidOperationException as in SimularCambioCuenta.
            return await resp.Content.ReadFromJsonAsync<ProveedorCuentaRevertirResultDto>().ConfigureAwait(false)
                ?? throw new InvalidOperationException("Respuesta vacia del servidor.");
        }

        public async Task AgregarCuenta(ProveedorAgregarCuentaInputDto input)
        {
            // Only the status is checked; no response body is read.
            using var resp = await _http.PostAsJsonAsync("api/proveedor/agregar-cuenta", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<List<ProveedorBuscarDto>> Buscar(ProveedorBuscarInputDto input)
        {
            // Search criteria travel as a JSON body. A 404 or 400 throws here instead of becoming
            // an empty list.
            using var resp = await _http.PostAsJsonAsync("api/proveedor/buscar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A null body becomes an empty list, so callers can enumerate the result without a
            // null check.
            return await resp.Content.ReadFromJsonAsync<List<ProveedorBuscarDto>>().ConfigureAwait(false) ?? new List<ProveedorBuscarDto>();
        }

        /// <summary>
        /// Agregar, Modificar, Eliminar and GuardarAtomico all go through this one wrapper, so
        /// their shared save check can be changed in one place.
        /// </summary>
        private static Task AsegurarGuardadoAsync(HttpResponseMessage resp) => MaestroTerceroHttp.AsegurarGuardadoAsync(resp);

        private async Task<ProveedorTablaDto> GetTabla(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            // 404 and 400 give a new empty table; other failures throw. Callers cannot tell
            // "nothing found" from a rejected query.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
            {
                return new ProveedorTablaDto();
            }
            resp.EnsureSuccessStatusCode();
            // A JSON null body also becomes an empty table, so this method never returns null.
            return await resp.Content.ReadFromJsonAsync<ProveedorTablaDto>().ConfigureAwait(false) ?? new ProveedorTablaDto();
        }

        private async Task<bool> GetBool(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            // 404 and 400 map to false. A JSON null body on a success reply cannot be read into
            // bool and makes ReadFromJsonAsync throw.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
            {
                return false;
            }
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        private async Task<int> GetInt(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            // 404 and 400 map to 0, which is also a legitimate count, so the two cases look the
            // same to callers.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
            {
                return 0;
            }
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        private async Task<double> GetDouble(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            // Same mapping as GetInt: 404 and 400 give 0.0, and other failures throw.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
            {
                return 0;
            }
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<double>().ConfigureAwait(false);
        }

        private async Task<string> GetString(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            // The fallback is the text "0", not null or an empty string, and callers of the serial
            // and account lookups receive it as is.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
            {
                return "0";
            }
            resp.EnsureSuccessStatusCode();
            // The body must be a JSON string literal in quotes; a JSON null also becomes "0".
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "0";
        }
    }
}
