/*
 * Implements IDevolucionFacturaService as an HTTP client for the api/devolucion-factura routes,
 * turning each service call into a GET or POST and reading the JSON reply into the matching
 * contract DTO. Plain queries and updates go through _http; most lookups read 404 and 400 as "no
 * data", and other failed statuses throw. Credit-note operations go through a durable path
 * instead: PrepararOperacionDurable registers the request in the DurableHttpOperationStore under
 * an operation id, EnviarOperacionDurableAsync posts the stored payload over _atomicHttp with that
 * id as idempotency key and records the outcome, and the public wrappers return a failed result
 * DTO rather than throw. ReanudarOperacionesPendientes later resends stored pending or confirmed
 * operations for one company, and ConfirmarAplicacionDurable lets the caller mark an operation in
 * the store.
 */
using Entidades.Client.Outbox;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;



namespace Entidades.Client
{
    /// <summary>
    /// Every public member makes one asynchronous server call, except ConfirmarAplicacionDurable,
    /// which only updates the store, and ReanudarOperacionesPendientes, which makes one call per
    /// matching stored operation. Nothing is cached between calls. The only state kept across calls
    /// is in the durable operation store.
    /// </summary>
    public class DevolucionFacturaApiClient : IDevolucionFacturaService
    {
        private readonly HttpClient _http;
        /// <summary>
        /// Only EnviarOperacionDurableAsync uses this client; every other call goes through _http.
        /// The one- and two-argument public constructors point both fields at the same HttpClient,
        /// so a separate client only exists through the default or the three-argument constructor.
        /// </summary>
        private readonly HttpClient _atomicHttp;
        /// <summary>
        /// Holds the durable operation records shared by the durable sends, recovery and
        /// ConfirmarAplicacionDurable. Every operation created by this instance is written here
        /// before its first POST.
        /// </summary>
        private readonly DurableHttpOperationStore _durableOperations;

        /// <summary>
        /// Web defaults give camelCase property names and case-insensitive reading. The same
        /// options build the fingerprint, the stored payload, the recovery parsing and the result
        /// parsing, so a payload serializes the same way each time it is hashed or replayed.
        /// </summary>
        private static readonly JsonSerializerOptions DurableJsonOptions =
            new JsonSerializerOptions(JsonSerializerDefaults.Web);

        /// <summary>
        /// Uses HttpFactory.Instance for ordinary calls and HttpFactory.LongInstance for the
        /// durable posts, with a new store for this client instance.
        /// </summary>
        public DevolucionFacturaApiClient()
            : this(HttpFactory.Instance, HttpFactory.LongInstance, new DurableHttpOperationStore())
        {
        }

        /// <summary>
        /// Uses the given client for both ordinary and durable calls and creates a new store.
        /// </summary>
        public DevolucionFacturaApiClient(HttpClient http)
            : this(http, http, new DurableHttpOperationStore())
        {
        }

        /// <summary>
        /// Lets the caller share one store across client instances while still using one HttpClient
        /// for every call.
        /// </summary>
        public DevolucionFacturaApiClient(HttpClient http, DurableHttpOperationStore durableOperations)
            : this(http, http, durableOperations)
        {
        }

        /// <summary>
        /// The constructor that all the others chain to. All three dependencies are required.
        /// </summary>
        public DevolucionFacturaApiClient(
            HttpClient http,
            HttpClient atomicHttp,
            DurableHttpOperationStore durableOperations)
        {
            // A null argument fails here at construction, not later on the first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _atomicHttp = atomicHttp ?? throw new ArgumentNullException(nameof(atomicHttp));
            _durableOperations = durableOperations ?? throw new ArgumentNullException(nameof(durableOperations));
        }





        /// <summary>
        /// Returns null when the server answers 404 or 400, throws HttpRequestException from
        /// EnsureSuccessStatusCode for any other non-success status, and otherwise returns the
        /// deserialized DTO. The integer ids go straight into the query string.
        /// </summary>
        public async Task<DevolucionFacturaDto> Top1Ctor(int coddevolucionfactura, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/devolucion-factura/top1-ctor?coddevolucionfactura={coddevolucionfactura}&codempresa={codempresa}")
                .ConfigureAwait(false);

            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound ||
                resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return null;

            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DevolucionFacturaDto>().ConfigureAwait(false);
        }

        public async Task<DevolucionFacturaDto> Top1CtorPorAutorizacion(string nroautorizacion, int codempresa)
        {
            // A null authorization number is sent as an empty value
            // ("nroautorizacion=&codempresa=…"), so the request is still made and the server
            // decides what an empty value returns.
            using var resp = await _http.GetAsync(
                $"api/devolucion-factura/top1-ctor-aut?nroautorizacion={Uri.EscapeDataString(nroautorizacion ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);

            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound ||
                resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return null;

            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DevolucionFacturaDto>().ConfigureAwait(false);
        }


        /// <summary>
        /// Unlike the lookups above, this method has no 404/400 branch, so any non-success status
        /// throws.
        /// </summary>
        public async Task<int> CantReg(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/devolucion-factura/cant-reg?codempresa={codempresa}")
                .ConfigureAwait(false);
            // With an unsuccessful status no body is read; the exception carries the status.
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        /// <summary>
        /// Delegates to GetTablaAsync, so a 404 or 400 gives an empty table rather than null or an
        /// exception.
        /// </summary>
        public async Task<DevolucionFacturaTablaDto> ObtenerTodos(int codempresa)
        {
            return await GetTablaAsync(
                $"api/devolucion-factura/obtener-todos?codempresa={codempresa}")
                .ConfigureAwait(false);
        }

        /// <summary>
        /// A null criterio is escaped as an empty string, so the parameter is always present in the
        /// URL.
        /// </summary>
        public async Task<DevolucionFacturaTablaDto> ObtenerTodosCriterio(string criterio, int codempresa)
        {
            return await GetTablaAsync(
                $"api/devolucion-factura/obtener-todos-criterio?criterio={Uri.EscapeDataString(criterio ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
        }

        public async Task<DevolucionFacturaTablaDto> ObtenerTodosPaginado(int codempresa)
        {
            return await GetTablaAsync(
                $"api/devolucion-factura/obtener-todos-paginado?codempresa={codempresa}")
                .ConfigureAwait(false);
        }

        /// <summary>
        /// A null sucursal is sent as an empty value, the same as criterio above.
        /// </summary>
        public async Task<DevolucionFacturaTablaDto> ObtenerTodosPaginadoSucursal(string sucursal, int codempresa)
        {
            return await GetTablaAsync(
                $"api/devolucion-factura/obtener-todos-paginado-sucursal?sucursal={Uri.EscapeDataString(sucursal ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Posts the paging input as JSON. There is no 404/400 branch, so any non-success status
        /// throws. A JSON null body still gives a new, empty result DTO, so this method never
        /// returns null.
        /// </summary>
        public async Task<DevolucionFacturaPaginadoResultDto> ObtenerPaginado(DevolucionFacturaPaginadoInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync(
                "api/devolucion-factura/obtener-paginado-v2", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DevolucionFacturaPaginadoResultDto>().ConfigureAwait(false)
                  ?? new DevolucionFacturaPaginadoResultDto();
        }


        /// <summary>
        /// Uses the same empty-table fallback as the other table queries through GetTablaAsync.
        /// </summary>
        public async Task<DevolucionFacturaTablaDto> InfoSerie_TipoFacturacion(int coddevolucionfactura, int codempresa)
        {
            return await GetTablaAsync(
                $"api/devolucion-factura/info-serie?coddevolucionfactura={coddevolucionfactura}&codempresa={codempresa}")
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Throws on any non-success status, including 404; there is no "not found" value such as 0
        /// or null.
        /// </summary>
        public async Task<int> ObtenerCodFacturaPorDevolucion(int coddevolucionfactura, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/devolucion-factura/codfactura-por-devolucion?coddevolucionfactura={coddevolucionfactura}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        /// <summary>
        /// Shared by every method that returns DevolucionFacturaTablaDto. 404 and 400 give an empty
        /// table, and a JSON null body does too, so callers can use the result without a null
        /// check. Other failed statuses still throw.
        /// </summary>
        private async Task<DevolucionFacturaTablaDto> GetTablaAsync(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);

            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound ||
                resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return new DevolucionFacturaTablaDto();

            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DevolucionFacturaTablaDto>().ConfigureAwait(false) ?? new DevolucionFacturaTablaDto();
        }

        /// <summary>
        /// The Existe… methods share GetBoolAsync, so a 404 or 400 reads as "does not exist"
        /// (false) instead of an error.
        /// </summary>
        public async Task<bool> ExisteReg(int coddevolucionfactura, int codempresa)
        {
            return await GetBoolAsync(
                $"api/devolucion-factura/existe?coddevolucionfactura={coddevolucionfactura}&codempresa={codempresa}")
                .ConfigureAwait(false);
        }

        /// <summary>
        /// A null serie is sent as an empty value, and the server's answer for that value is
        /// returned as is.
        /// </summary>
        public async Task<bool> ExisteRegSer(string serie, int codempresa)
        {
            return await GetBoolAsync(
                $"api/devolucion-factura/existe-ser?serie={Uri.EscapeDataString(serie ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
        }

        public async Task<bool> ExisteFacturaRelacionado(int codfactura, int codempresa)
        {
            return await GetBoolAsync(
                $"api/devolucion-factura/existe-factura-rel?codfactura={codfactura}&codempresa={codempresa}")
                .ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegCobroRelacionado(int codcobro, int codempresa)
        {
            return await GetBoolAsync(
                $"api/devolucion-factura/existe-cobro-rel?codcobro={codcobro}&codempresa={codempresa}")
                .ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegNotaCreditoRelacionada(int codnotacredito, int codempresa)
        {
            return await GetBoolAsync(
                $"api/devolucion-factura/existe-nc-rel?codnotacredito={codnotacredito}&codempresa={codempresa}")
                .ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegDevolucionFacturaRelacionada(int codfactura, int codempresa)
        {
            return await GetBoolAsync(
                $"api/devolucion-factura/existe-devol-rel?codfactura={codfactura}&codempresa={codempresa}")
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Returns an int, not a bool, and calls the server directly rather than through
        /// GetBoolAsync, so a 404 or 400 throws here instead of mapping to false.
        /// </summary>
        public async Task<int> ExisteRegDevolucionFacturaRelacionada_2(int codfactura, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/devolucion-factura/existe-devol-rel-2?codfactura={codfactura}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        /// <summary>
        /// 404 and 400 become false. Any other non-success status throws. A 2xx body is read as a
        /// JSON boolean.
        /// </summary>
        private async Task<bool> GetBoolAsync(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);

            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound ||
                resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return false;

            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }




        /// <summary>
        /// Posts the whole DTO as JSON and returns nothing; the only sign of success is that
        /// EnsureSuccessStatusCode does not throw.
        /// </summary>
        public async Task Agregar(DevolucionFacturaDto input)
        {
            using var response = await _http.PostAsJsonAsync(
                "api/devolucion-factura/agregar", input).ConfigureAwait(false);

            response.EnsureSuccessStatusCode();
            return;
        }
        /// <summary>
        /// Returns the number the server computes for the company. Any non-success status throws.
        /// </summary>
        public async Task<int> ObtenerNumero(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/devolucion-factura/obtener-numero?codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }


        /// <summary>
        /// registrospagina is passed through unchanged; any paging arithmetic happens on the
        /// server. A JSON null body gives an empty position DTO.
        /// </summary>
        public async Task<DevolucionFacturaPosicionDto> ObtenerPosicion(int coddevolucionfactura, int codempresa, int registrospagina)
        {
            using var resp = await _http.GetAsync(
                $"api/devolucion-factura/obtener-posicion?coddevolucionfactura={coddevolucionfactura}&codempresa={codempresa}&registrospagina={registrospagina}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DevolucionFacturaPosicionDto>().ConfigureAwait(false) 
                  ?? new DevolucionFacturaPosicionDto();
        }



        /// <summary>
        /// Same pattern as Agregar, on the modificar route.
        /// </summary>
        public async Task Modificar(DevolucionFacturaDto input)
        {
            using var response = await _http.PostAsJsonAsync(
                "api/devolucion-factura/modificar", input).ConfigureAwait(false);

            response.EnsureSuccessStatusCode();
            return;
        }




        /// <summary>
        /// Every argument travels in the query string and the POST has no body (null content). A
        /// null seguro is sent as an empty value.
        /// </summary>
        public async Task UPTipo(string seguro, int cod, int codempresa)
        {
            using var response = await _http.PostAsync(
                $"api/devolucion-factura/up-tipo?seguro={Uri.EscapeDataString(seguro ?? "")}&cod={cod}&codempresa={codempresa}",
                null).ConfigureAwait(false);

            response.EnsureSuccessStatusCode();
            return;
        }




        /// <summary>
        /// Bodyless POST. Any non-success status throws.
        /// </summary>
        public async Task Eliminar(int coddevolucionfactura, int codempresa)
        {
            using var response = await _http.PostAsync(
                $"api/devolucion-factura/eliminar?coddevolucionfactura={coddevolucionfactura}&codempresa={codempresa}",
                null).ConfigureAwait(false);

            response.EnsureSuccessStatusCode();
            return;
        }

        /// <summary>
        /// The only method here that does not use _http directly; it posts through the client
        /// returned by HttpFactory.GuardadoPara for _http.
        /// </summary>
        public async Task AnularDevolucionFactura(int coddevolucionfactura, int codempresa)
        {
            using var response = await HttpFactory.GuardadoPara(_http).PostAsync(
                $"api/devolucion-factura/anular?coddevolucionfactura={coddevolucionfactura}&codempresa={codempresa}",
                null).ConfigureAwait(false);

            response.EnsureSuccessStatusCode();
            return;
        }

        /// <summary>
        /// The pending amount comes back as a JSON number read into a double. Any non-success
        /// status throws.
        /// </summary>
        public async Task<double> PendienteDevolverFactura(int renglonorigen, int nroorigen, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/devolucion-factura/pendiente-devolver?renglonorigen={renglonorigen}&nroorigen={nroorigen}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<double>().ConfigureAwait(false);
        }






        /// <summary>
        /// The three Actualizar… methods below are bodyless POSTs whose ids all travel in the query
        /// string.
        /// </summary>
        public async Task ActualizarArqueo(int codarqueo, int coddevolucion, int codempresa)
        {
            using var response = await _http.PostAsync(
                $"api/devolucion-factura/actualizar-arqueo?codarqueo={codarqueo}&coddevolucion={coddevolucion}&codempresa={codempresa}",
                null).ConfigureAwait(false);

            response.EnsureSuccessStatusCode();
            return;
        }

        public async Task ActualizarCobro(int codcobro, int coddevolucion, int codempresa)
        {
            using var response = await _http.PostAsync(
                $"api/devolucion-factura/actualizar-cobro?codcobro={codcobro}&coddevolucion={coddevolucion}&codempresa={codempresa}",
                null).ConfigureAwait(false);

            response.EnsureSuccessStatusCode();
            return;
        }

        public async Task ActualizarOtros(int codajustepositivo, int codmovimientocaja, int coddevolucion, int codempresa)
        {
            using var response = await _http.PostAsync(
                $"api/devolucion-factura/actualizar-otros?codajustepositivo={codajustepositivo}&codmovimientocaja={codmovimientocaja}&coddevolucion={coddevolucion}&codempresa={codempresa}",
                null).ConfigureAwait(false);

            response.EnsureSuccessStatusCode();
            return;
        }

        /// <summary>
        /// Both string codes are escaped, and null becomes an empty value.
        /// </summary>
        public async Task<string> ObtenerTipoCajaCorrelativo(string tipodoc, string codcaja, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/devolucion-factura/tipo-caja-correlativo?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&codcaja={Uri.EscapeDataString(codcaja ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // If the body is the JSON literal null, the fixed string "001001" is returned in place
            // of null. A non-success status still throws before this point.
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "001001";
        }

        public async Task<string> Obtenerultimonumero(int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/devolucion-factura/ultimo-numero?codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body gives the string "0" rather than null.
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "0";
        }

        // ==================== NOTA DE CREDITO ====================

        public async Task ActualizarNCredito(DevolucionFacturaActualizarNCInputDto input)
        {
            // Posts the input DTO as JSON with no durable tracking; a failed status throws to the
            // caller.
            using var response = await _http.PostAsJsonAsync(
                "api/devolucion-factura/actualizar-ncredito", input).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
        }

        public async Task ActualizarStatusSRI(string status, int codnotacredito, int codempresa)
        {
            // A null status is sent as an empty value.
            using var response = await _http.PostAsync(
                $"api/devolucion-factura/actualizar-status-sri?status={Uri.EscapeDataString(status ?? "")}&codnotacredito={codnotacredito}&codempresa={codempresa}",
                null).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
        }


        /// <summary>
        /// The one-argument overload passes no requested key, so any key already in
        /// input.IdempotencyKey becomes the candidate operation id.
        /// </summary>
        public Task<NotaCreditoAtomicaResultDto> CrearNotaCreditoAtomica(
            NotaCreditoAtomicaInputDto input) => CrearNotaCreditoAtomica(input, null);

        public async Task<NotaCreditoAtomicaResultDto> CrearNotaCreditoAtomica(
            NotaCreditoAtomicaInputDto input, string idempotencyKey)
        {
            // A null input is replaced by an empty DTO so that the durable path and the catch
            // block can always read and write input.IdempotencyKey.
            input ??= new NotaCreditoAtomicaInputDto();
            try
            {
                // The getter and setter lambdas let PrepararOperacionDurable clear, restore and
                // finally overwrite the key inside the body. The predicate treats only a non-null
                // result with Success true as a business confirmation.
                var send = await EnviarDurableAsync<NotaCreditoAtomicaInputDto, NotaCreditoAtomicaResultDto>(
                    "api/devolucion-factura/nota-credito-atomica",
                    input,
                    idempotencyKey,
                    () => input.IdempotencyKey,
                    value => input.IdempotencyKey = value,
                    value => value != null && value.Success).ConfigureAwait(false);
                // A null Result means the body was empty, whitespace or not parseable as this DTO.
                // The failure is then built from the HTTP status and raw body, for example "HTTP
                // 502: Bad Gateway" when the body is empty.
                var result = send.Result ??
                             new NotaCreditoAtomicaResultDto
                             {
                                 Success = false,
                                 Error = ErrorRespuesta(send),
                                 PasoQueFallo = "http_response_sin_body"
                             };
                // Whatever key the server echoed is replaced by the local operation id, which is
                // the key ConfirmarAplicacionDurable expects.
                result.IdempotencyKey = send.OperationId;
                return result;
            }
            catch (Exception ex)
            {
                // Any exception, from key validation, the store or the network, becomes a failed
                // DTO. By this point input.IdempotencyKey may already hold the operation id
                // written back during preparation.
                return FalloNotaCredito(input.IdempotencyKey, ex);
            }
        }

        public Task<NotaCreditoAtomicaResultDto> ModificarNotaCreditoAtomica(
            NotaCreditoAtomicaInputDto input) => ModificarNotaCreditoAtomica(input, null);

        /// <summary>
        /// Identical to CrearNotaCreditoAtomica except for the route. ReanudarOperacionesPendientes
        /// tells the two apart by the "-modificar" suffix.
        /// </summary>
        public async Task<NotaCreditoAtomicaResultDto> ModificarNotaCreditoAtomica(
            NotaCreditoAtomicaInputDto input, string idempotencyKey)
        {
            input ??= new NotaCreditoAtomicaInputDto();
            try
            {
                var send = await EnviarDurableAsync<NotaCreditoAtomicaInputDto, NotaCreditoAtomicaResultDto>(
                    "api/devolucion-factura/nota-credito-atomica-modificar",
                    input,
                    idempotencyKey,
                    () => input.IdempotencyKey,
                    value => input.IdempotencyKey = value,
                    value => value != null && value.Success).ConfigureAwait(false);
                var result = send.Result ??
                             new NotaCreditoAtomicaResultDto
                             {
                                 Success = false,
                                 Error = ErrorRespuesta(send),
                                 PasoQueFallo = "http_response_sin_body"
                             };
                result.IdempotencyKey = send.OperationId;
                return result;
            }
            catch (Exception ex)
            {
                return FalloNotaCredito(input.IdempotencyKey, ex);
            }
        }

        public Task<NotaCreditoCajaEgresoResultDto> CrearEgresoCajaNc(
            NotaCreditoCajaEgresoInputDto input) => CrearEgresoCajaNc(input, null);

        /// <summary>
        /// Same durable flow as the credit-note methods, but the failure DTOs set no PasoQueFallo.
        /// </summary>
        public async Task<NotaCreditoCajaEgresoResultDto> CrearEgresoCajaNc(
            NotaCreditoCajaEgresoInputDto input, string idempotencyKey)
        {
            input ??= new NotaCreditoCajaEgresoInputDto();
            try
            {
                var send = await EnviarDurableAsync<NotaCreditoCajaEgresoInputDto, NotaCreditoCajaEgresoResultDto>(
                    "api/devolucion-factura/nota-credito-egreso-caja",
                    input,
                    idempotencyKey,
                    () => input.IdempotencyKey,
                    value => input.IdempotencyKey = value,
                    value => value != null && value.Success).ConfigureAwait(false);
                var result = send.Result ??
                             new NotaCreditoCajaEgresoResultDto
                             {
                                 Success = false,
                                 Error = ErrorRespuesta(send)
                             };
                result.IdempotencyKey = send.OperationId;
                return result;
            }
            catch (Exception ex)
            {
                // Unlike FalloNotaCredito, the key is not coalesced, so IdempotencyKey can be null
                // here if the input never had one.
                return new NotaCreditoCajaEgresoResultDto
                {
                    Success = false,
                    IdempotencyKey = input.IdempotencyKey,
                    Error = ErrorDurable(ex)
                };
            }
        }

        public Task<NotaCreditoAnulacionResultDto> AnularNotaCreditoAtomica(
            NotaCreditoAnulacionInputDto input) => AnularNotaCreditoAtomica(input, null);

        /// <summary>
        /// Same durable flow on the anular-atomico route. Its failures are labelled with the step
        /// "http_response_sin_body" or "durable_operation".
        /// </summary>
        public async Task<NotaCreditoAnulacionResultDto> AnularNotaCreditoAtomica(
            NotaCreditoAnulacionInputDto input, string idempotencyKey)
        {
            input ??= new NotaCreditoAnulacionInputDto();
            try
            {
                var send = await EnviarDurableAsync<NotaCreditoAnulacionInputDto, NotaCreditoAnulacionResultDto>(
                    "api/devolucion-factura/anular-atomico",
                    input,
                    idempotencyKey,
                    () => input.IdempotencyKey,
                    value => input.IdempotencyKey = value,
                    value => value != null && value.Success).ConfigureAwait(false);
                var result = send.Result ??
                             new NotaCreditoAnulacionResultDto
                             {
                                 Success = false,
                                 Error = ErrorRespuesta(send),
                                 PasoQueFallo = "http_response_sin_body"
                             };
                result.IdempotencyKey = send.OperationId;
                return result;
            }
            catch (Exception ex)
            {
                return new NotaCreditoAnulacionResultDto
                {
                    Success = false,
                    IdempotencyKey = input.IdempotencyKey,
                    Error = ErrorDurable(ex),
                    PasoQueFallo = "durable_operation"
                };
            }
        }

        public Task<NotaCreditoReprocesoResultDto> ReprocesarNotaCreditoAtomica(
            NotaCreditoReprocesoInputDto input) => ReprocesarNotaCreditoAtomica(input, null);

        /// <summary>
        /// Same durable flow on the reprocesar-atomico route.
        /// </summary>
        public async Task<NotaCreditoReprocesoResultDto> ReprocesarNotaCreditoAtomica(
            NotaCreditoReprocesoInputDto input, string idempotencyKey)
        {
            input ??= new NotaCreditoReprocesoInputDto();
            try
            {
                var send = await EnviarDurableAsync<NotaCreditoReprocesoInputDto, NotaCreditoReprocesoResultDto>(
                    "api/devolucion-factura/reprocesar-atomico",
                    input,
                    idempotencyKey,
                    () => input.IdempotencyKey,
                    value => input.IdempotencyKey = value,
                    value => value != null && value.Success).ConfigureAwait(false);
                var result = send.Result ??
                             new NotaCreditoReprocesoResultDto
                             {
                                 Success = false,
                                 Error = ErrorRespuesta(send),
                                 PasoQueFallo = "http_response_sin_body"
                             };
                result.IdempotencyKey = send.OperationId;
                return result;
            }
            catch (Exception ex)
            {
                return new NotaCreditoReprocesoResultDto
                {
                    Success = false,
                    IdempotencyKey = input.IdempotencyKey,
                    Error = ErrorDurable(ex),
                    PasoQueFallo = "durable_operation"
                };
            }
        }

        /// <summary>
        /// There is no overload with a requested key: null is passed below, so the operation id
        /// comes only from input.IdempotencyKey, or is left to the store when that is blank.
        /// </summary>
        public async Task<DevolucionCruceAtomicoResultDto> CruzarDevolucionAtomicoAsync(
            DevolucionCruceAtomicoInputDto input)
        {
            input ??= new DevolucionCruceAtomicoInputDto();
            try
            {
                var send = await EnviarDurableAsync<DevolucionCruceAtomicoInputDto, DevolucionCruceAtomicoResultDto>(
                    "api/devolucion-factura/cruzar-devolucion-atomico",
                    input,
                    null,
                    () => input.IdempotencyKey,
                    value => input.IdempotencyKey = value,
                    value => value != null && value.Success).ConfigureAwait(false);
                var result = send.Result ??
                             new DevolucionCruceAtomicoResultDto
                             {
                                 Success = false,
                                 Error = ErrorRespuesta(send),
                                 PasoQueFallo = "http_response_sin_body"
                             };
                result.IdempotencyKey = send.OperationId;
                return result;
            }
            catch (Exception ex)
            {
                return new DevolucionCruceAtomicoResultDto
                {
                    Success = false,
                    IdempotencyKey = input.IdempotencyKey,
                    Error = ErrorDurable(ex),
                    PasoQueFallo = "durable_operation"
                };
            }
        }

        /// <summary>
        /// Returns whatever MarkApplied reports for the key. Any exception from the store,
        /// including one for a null or unknown key, is swallowed and returns false.
        /// </summary>
        public bool ConfirmarAplicacionDurable(string idempotencyKey)
        {
            try { return _durableOperations.MarkApplied(idempotencyKey); }
            catch { return false; }
        }

        /// <summary>
        /// Resends stored operations one at a time, oldest first, and returns one entry for each
        /// operation it handled for the company. Operations that belong to another company, or
        /// whose route matches none of the branches below, are skipped with no entry and stay in
        /// the store as they were.
        /// </summary>
        public async Task<IReadOnlyList<NotaCreditoOperacionRecuperadaDto>>
            ReanudarOperacionesPendientes(int codempresa)
        {
            // Filled in loop order, so the returned list follows the operations' creation order.
            var recovered = new List<NotaCreditoOperacionRecuperadaDto>();

            // Only Pending and Confirmed operations are resent; null entries and every other state
            // are skipped. Sorting by CreatedAtUtc keeps replays in the order the operations were
            // first prepared.
            var operations = _durableOperations.LoadAll()
                .Where(value => value != null &&
                                (value.State == DurableHttpOperationStates.Pending || value.State == DurableHttpOperationStates.Confirmed))
                .OrderBy(value => value.CreatedAtUtc)
                .ToList();

            // Sends are awaited one after another, so an operation is not posted until the one
            // before it has finished.
            foreach (var operation in operations)
            {
                try
                {
                    // Both the create and modify routes share one payload type, so they share this
                    // branch.
                    if (operation.Route ==
                        "api/devolucion-factura/nota-credito-atomica" ||
                        operation.Route ==
                        "api/devolucion-factura/nota-credito-atomica-modificar")
                    {
                        // The stored payload is parsed only to read the company code. The resend
                        // uses operation.PayloadJson itself, so nothing in this parsed copy
                        // changes what is posted.
                        var input = JsonSerializer
                            .Deserialize<NotaCreditoAtomicaInputDto>(
                                operation.PayloadJson, DurableJsonOptions);
                        // A payload that parses to JSON null, or one from another company, is
                        // skipped without an entry in the result list.
                        if (input == null || input.codempresa != codempresa)
                            continue;

                        // Goes straight to EnviarOperacionDurableAsync, not EnviarDurableAsync, so
                        // the stored id and payload are reused and no new operation is prepared.
                        var send = await EnviarOperacionDurableAsync<NotaCreditoAtomicaResultDto>(
                            operation,
                            value => value != null && value.Success).ConfigureAwait(false);
                        var result = send.Result;

                        // For a failed replay the Error comes from the server result if there is
                        // one, otherwise from the HTTP status and body through ErrorRespuesta. Ids
                        // missing from a null result default to 0.
                        recovered.Add(new NotaCreditoOperacionRecuperadaDto
                        {
                            TipoOperacion = operation.Route.EndsWith("-modificar")
                                ? "MODIFICACION" : "ALTA",
                            IdempotencyKey = operation.OperationId,
                            Success = result != null && result.Success,
                            Error = result != null && result.Success ? result.Error : (result?.Error ?? ErrorRespuesta(send)),
                            coddevolucionfactura = result?.coddevolucionfactura ?? 0,
                            codnotacredito = result?.codnotacredito ?? 0,
                            codcobro = result?.codcobro ?? 0,
                            codmovimiento = result?.codmovimiento ?? 0,
                            DocumentoAsignado = result?.DocumentoAsignado,
                            ClaveAccesoAsignada = result?.ClaveAccesoAsignada
                        });
                        continue;
                    }

                    // Egress replays fall back to the devolución id from the stored input when the
                    // server result is missing.
                    if (operation.Route ==
                        "api/devolucion-factura/nota-credito-egreso-caja")
                    {
                        var input = JsonSerializer
                            .Deserialize<NotaCreditoCajaEgresoInputDto>(
                                operation.PayloadJson, DurableJsonOptions);
                        if (input == null || input.codempresa != codempresa)
                            continue;

                        var send = await EnviarOperacionDurableAsync<NotaCreditoCajaEgresoResultDto>(
                            operation,
                            value => value != null && value.Success).ConfigureAwait(false);
                        var result = send.Result;
                        recovered.Add(new NotaCreditoOperacionRecuperadaDto
                        {
                            TipoOperacion = "EGRESO",
                            IdempotencyKey = operation.OperationId,
                            Success = result != null && result.Success,
                            Error = result != null && result.Success ? result.Error : (result?.Error ?? ErrorRespuesta(send)),
                            coddevolucionfactura =
                                result?.coddevolucionfactura ?? input.coddevolucionfactura,
                            codmovimiento = result?.codmovimiento ?? 0
                        });
                        continue;
                    }

                    // Cancellation replays take the devolución id from the result when there is
                    // one, and from the stored input otherwise.
                    if (operation.Route ==
                        "api/devolucion-factura/anular-atomico")
                    {
                        var input = JsonSerializer
                            .Deserialize<NotaCreditoAnulacionInputDto>(
                                operation.PayloadJson, DurableJsonOptions);
                        if (input == null || input.codempresa != codempresa)
                            continue;

                        var send = await EnviarOperacionDurableAsync<NotaCreditoAnulacionResultDto>(
                            operation,
                            value => value != null && value.Success).ConfigureAwait(false);
                        var result = send.Result;
                        recovered.Add(new NotaCreditoOperacionRecuperadaDto
                        {
                            TipoOperacion = "ANULACION",
                            IdempotencyKey = operation.OperationId,
                            Success = result != null && result.Success,
                            Error = result != null && result.Success ? result.Error : (result?.Error ?? ErrorRespuesta(send)),
                            coddevolucionfactura =
                                result?.coddevolucionfactura ?? input.coddevolucionfactura,
                            codnotacredito = result?.codnotacredito ?? 0,
                            codcobro = result?.codcobro ?? 0,
                            codmovimiento = result?.codmovimiento ?? 0
                        });
                        continue;
                    }

                    // The cruce input exposes the company as Codempresa, with different casing
                    // from the other inputs, and that is the property compared here.
                    if (operation.Route ==
                        "api/devolucion-factura/cruzar-devolucion-atomico")
                    {
                        var input = JsonSerializer
                            .Deserialize<DevolucionCruceAtomicoInputDto>(
                                operation.PayloadJson, DurableJsonOptions);
                        if (input == null || input.Codempresa != codempresa)
                            continue;

                        var send = await EnviarOperacionDurableAsync<DevolucionCruceAtomicoResultDto>(
                            operation,
                            value => value != null && value.Success).ConfigureAwait(false);
                        var result = send.Result;
                        // For a cruce, the devolución and credit-note ids always come from the
                        // stored input, and only the cobro and movimiento ids come from the
                        // result.
                        recovered.Add(new NotaCreditoOperacionRecuperadaDto
                        {
                            TipoOperacion = "CRUCE",
                            IdempotencyKey = operation.OperationId,
                            Success = result != null && result.Success,
                            Error = result != null && result.Success ? result.Error : (result?.Error ?? ErrorRespuesta(send)),
                            coddevolucionfactura = input.coddevolucionfactura,
                            codnotacredito = input.codnotacredito,
                            codcobro = result?.Codcobro ?? 0,
                            codmovimiento = result?.Codmovimiento ?? 0
                        });
                        continue;
                    }

                    // Distribution replays report only the devolución id, from the result when
                    // present.
                    if (operation.Route ==
                        "api/devolucion-factura/distribuir-nota-credito")
                    {
                        var input = JsonSerializer
                            .Deserialize<NotaCreditoDistribucionInputDto>(
                                operation.PayloadJson, DurableJsonOptions);
                        if (input == null || input.codempresa != codempresa)
                            continue;

                        var send = await EnviarOperacionDurableAsync<NotaCreditoDistribucionResultDto>(
                            operation,
                            value => value != null && value.Success).ConfigureAwait(false);
                        var result = send.Result;
                        recovered.Add(new NotaCreditoOperacionRecuperadaDto
                        {
                            TipoOperacion = "DISTRIBUCION_REEMBOLSO",
                            IdempotencyKey = operation.OperationId,
                            Success = result != null && result.Success,
                            Error = result != null && result.Success ? result.Error : (result?.Error ?? ErrorRespuesta(send)),
                            coddevolucionfactura =
                                result?.coddevolucionfactura ?? input.coddevolucionfactura
                        });
                        continue;
                    }

                    if (operation.Route ==
                        "api/devolucion-factura/ejecutar-transferencia-pendiente")
                    {
                        var input = JsonSerializer
                            .Deserialize<NotaCreditoTransferenciaPendienteInputDto>(
                                operation.PayloadJson, DurableJsonOptions);
                        if (input == null || input.codempresa != codempresa)
                            continue;

                        var send = await EnviarOperacionDurableAsync<NotaCreditoTransferenciaPendienteResultDto>(
                            operation,
                            value => value != null && value.Success).ConfigureAwait(false);
                        var result = send.Result;
                        // The bank movement id of the transfer result is reported in the shared
                        // codmovimiento field.
                        recovered.Add(new NotaCreditoOperacionRecuperadaDto
                        {
                            TipoOperacion = "TRANSFERENCIA_PENDIENTE",
                            IdempotencyKey = operation.OperationId,
                            Success = result != null && result.Success,
                            Error = result != null && result.Success ? result.Error : (result?.Error ?? ErrorRespuesta(send)),
                            coddevolucionfactura = input.coddevolucionfactura,
                            codmovimiento = result?.CodMovimientoBanco ?? 0
                        });
                        continue;
                    }

                    // These replays report only the devolución id, taken from the stored input.
                    if (operation.Route ==
                        "api/devolucion-factura/anulacion-distribucion-accion")
                    {
                        var input = JsonSerializer
                            .Deserialize<NotaCreditoAnulacionAccionInputDto>(
                                operation.PayloadJson, DurableJsonOptions);
                        if (input == null || input.codempresa != codempresa)
                            continue;

                        var send = await EnviarOperacionDurableAsync<NotaCreditoAnulacionAccionResultDto>(
                            operation,
                            value => value != null && value.Success).ConfigureAwait(false);
                        var result = send.Result;
                        recovered.Add(new NotaCreditoOperacionRecuperadaDto
                        {
                            TipoOperacion = "ANULACION_DISTRIBUCION",
                            IdempotencyKey = operation.OperationId,
                            Success = result != null && result.Success,
                            Error = result != null && result.Success ? result.Error : (result?.Error ?? ErrorRespuesta(send)),
                            coddevolucionfactura = input.coddevolucionfactura
                        });
                        continue;
                    }

                    // This is the last branch, so it needs no continue; an unmatched route simply
                    // falls through to the next operation.
                    if (operation.Route == "api/devolucion-factura/reprocesar-atomico")
                    {
                        var input = JsonSerializer
                            .Deserialize<NotaCreditoReprocesoInputDto>(
                                operation.PayloadJson, DurableJsonOptions);
                        if (input == null || input.codempresa != codempresa)
                            continue;

                        var send = await EnviarOperacionDurableAsync<NotaCreditoReprocesoResultDto>(
                            operation,
                            value => value != null && value.Success).ConfigureAwait(false);
                        var result = send.Result;
                        recovered.Add(new NotaCreditoOperacionRecuperadaDto
                        {
                            TipoOperacion = "REPROCESO",
                            IdempotencyKey = operation.OperationId,
                            Success = result != null && result.Success,
                            Error = result != null && result.Success ? result.Error : (result?.Error ?? ErrorRespuesta(send)),
                            coddevolucionfactura =
                                result?.coddevolucionfactura ?? input.coddevolucionfactura,
                            DocumentoAsignado = result?.DocumentoAsignado,
                            ClaveAccesoAsignada = result?.ClaveAccesoAsignada
                        });
                    }
                }
                catch (Exception ex)
                {
                    // Any exception for one operation, such as a malformed payload (JsonException)
                    // or a network failure, is recorded as a RECUPERACION entry, and the loop
                    // moves on to the next operation instead of stopping.
                    recovered.Add(new NotaCreditoOperacionRecuperadaDto
                    {
                        TipoOperacion = "RECUPERACION",
                        IdempotencyKey = operation.OperationId,
                        Success = false,
                        Error = ErrorDurable(ex)
                    });
                }
            }
            // An empty list means nothing pending matched the company, or the store held no
            // operations.
            return recovered;
        }

        /// <summary>
        /// Prepares or reuses the stored operation for this request and then sends it. These two
        /// steps are what every public durable method does.
        /// </summary>
        private async Task<DurableSendResult<TResult>> EnviarDurableAsync<TInput, TResult>(
            string endpoint,
            TInput input,
            string                         requestedKey,
            Func<string>                   readBodyKey,
            Action<string>                 writeBodyKey,
            Func<TResult, bool> isBusinessConfirmed)
            where TInput : class
            where TResult : class
        {
            // Preparation runs before any network activity, so a key mismatch throws here without
            // sending anything.
            var operation = PrepararOperacionDurable(
                endpoint, input, requestedKey, readBodyKey, writeBodyKey);
            return await EnviarOperacionDurableAsync(operation, isBusinessConfirmed)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Posts one stored operation and records the outcome in the store. It returns the raw
        /// status, reason phrase and body, plus the parsed result, and leaves the choice of a
        /// failure DTO to the caller.
        /// </summary>
        private async Task<DurableSendResult<TResult>> EnviarOperacionDurableAsync<TResult>(
            DurableHttpOperation operation,
            Func<TResult, bool> isBusinessConfirmed) where TResult : class
        {
            try
            {
                // The attempt is registered before the request is built, so the store has a record
                // of it even if the send then fails or hangs.
                _durableOperations.RegisterAttempt(operation.OperationId);
                // The route and payload come from the stored operation, not from the caller's DTO,
                // so a replay posts exactly the bytes stored the first time.
                using var request = new HttpRequestMessage(
                    HttpMethod.Post, operation.Route);
                request.Content = new StringContent(
                    operation.PayloadJson, Encoding.UTF8, "application/json");
                // The operation id is attached as the request's idempotency key. Reusing the same
                // id on every resend is what lets the server recognise a repeat.
                IdempotencyKeyHelper.ApplyExact(request, operation.OperationId);

                using var response = await _atomicHttp.SendAsync(request)
                    .ConfigureAwait(false);
                // A missing content object is treated as an empty body.
                var body = response.Content == null
                    ? ""
                    : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                // Result stays null for an empty or whitespace body and for a body that is not
                // valid JSON for TResult.
                TResult result = null;
                if (!string.IsNullOrWhiteSpace(body))
                {
                    try
                    {
                        result = JsonSerializer
                            .Deserialize<TResult>(body, DurableJsonOptions);
                    }
                    catch (JsonException)
                    {
                        // Un cuerpo no legible se conserva como respuesta HTTP
                        // sin confirmacion de negocio; nunca se trata como exito.
                    }
                }

                // Confirmed only when all three hold: a 2xx status, a parsed result, and the
                // caller's predicate (Success true). A 2xx reply whose body fails to parse is
                // therefore not confirmed.
                var businessConfirmed = response.IsSuccessStatusCode &&
                    result != null &&
                    isBusinessConfirmed(result);
                // Marked retryable when the status is 500 or higher, 408, 425 or 429, or when the
                // status is 2xx but not confirmed. For example, 200 with {"success":false} is
                // retryable, while 400 or 409 is not.
                var shouldRetry = (int)response.StatusCode >= 500 ||
                    response.StatusCode == System.Net.HttpStatusCode.RequestTimeout ||
                    (int)response.StatusCode == 425 ||
                    (int)response.StatusCode == 429 ||
                    (response.IsSuccessStatusCode && !businessConfirmed);

                // Every received HTTP response is recorded, whatever its status, together with its
                // content type, its body and the two flags computed above.
                _durableOperations.RecordResponse(
                    operation.OperationId,
                    (int)response.StatusCode,
                    response.Content?.Headers?.ContentType?.ToString(),
                    body,
                    businessConfirmed,
                    shouldRetry);

                // The result goes back to the caller even for error statuses; only transport
                // exceptions leave this method by throwing.
                return new DurableSendResult<TResult>
                {
                    OperationId = operation.OperationId,
                    StatusCode = (int)response.StatusCode,
                    ReasonPhrase = response.ReasonPhrase,
                    ResponseBody = body,
                    Result = result
                };
            }
            catch (HttpRequestException ex)
            {
                // Transport failures are recorded against the operation and then rethrown
                // unchanged, so the public wrapper turns them into its failure DTO. Exceptions of
                // any other type propagate without being recorded here.
                TryRecordTransportFailure(operation.OperationId, ex.Message);
                throw;
            }
            catch (TaskCanceledException ex)
            {
                // A TaskCanceledException, the type HttpClient raises on timeout, is handled in
                // the same way.
                TryRecordTransportFailure(operation.OperationId, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Builds the durable operation for a request. It checks the key, computes a payload
        /// fingerprint that leaves the key out, gets or creates the stored operation, and finally
        /// writes the operation id back into the input's key field.
        /// </summary>
        private DurableHttpOperation PrepararOperacionDurable<TInput>(
            string endpoint,
            TInput input,
            string requestedKey,
            Func<string>   readBodyKey,
            Action<string> writeBodyKey) where TInput : class
        {
            // A null body key is treated as an empty string for the comparison and the restore
            // below.
            var bodyKey = readBodyKey() ?? "";
            // Throws only when both keys are valid GUIDs and differ by ordinal comparison. The
            // same GUID written in upper case in one key and lower case in the other still throws.
            // If the body key is empty or not a GUID, no check is made and the requested key wins.
            if (!string.IsNullOrWhiteSpace(requestedKey) &&
                Guid.TryParse(requestedKey, out _) &&
                Guid.TryParse(bodyKey, out _) &&
                !string.Equals(requestedKey, bodyKey, StringComparison.Ordinal))
            {
                throw new InvalidOperationException(
                    "La clave solicitada no coincide exactamente con la clave del cuerpo.");
            }

            // The key is cleared before hashing so the fingerprint depends only on the business
            // data; two requests with identical data but different keys hash the same.
            writeBodyKey("");
            string fingerprintJson;
            try
            {
                // This serialization is used only for the hash; the stored payload is serialized
                // separately below.
                fingerprintJson = JsonSerializer.Serialize(input, DurableJsonOptions);
            }
            finally
            {
                // Restores the original key even when serialization throws, so the caller's input
                // is not left with its key cleared.
                writeBodyKey(bodyKey);
            }

            // A non-blank requested key takes precedence over the body key; with neither, an empty
            // candidate goes to the store.
            var candidateKey = !string.IsNullOrWhiteSpace(requestedKey)
                ? requestedKey
                : bodyKey;
            // The store receives the method, the route, the payload hash and the candidate key.
            // The factory it is given writes a key into the body before serializing, so a payload
            // built by the factory carries that key inside it.
            var operation = _durableOperations.GetOrCreate(
                "POST", endpoint,
                DurableHttpOperationStore.ComputePayloadHash(fingerprintJson),
                candidateKey,
                key =>
                {
                    writeBodyKey(key);
                    return JsonSerializer.Serialize(input, DurableJsonOptions);
                });
            // Whatever id the store settled on is written into the input, which is why callers see
            // input.IdempotencyKey hold the operation id afterwards.
            writeBodyKey(operation.OperationId);
            return operation;
        }

        /// <summary>
        /// Records a network failure. The original exception is then rethrown by the caller.
        /// </summary>
        private void TryRecordTransportFailure(string operationId, string error)
        {
            try
            {
                _durableOperations.RecordTransportFailure(operationId, error);
            }
            catch
            {
                // No enmascara la excepcion original de red ni provoca reenvios
                // inseguros si el marcador local no se puede actualizar.
            }
        }

        /// <summary>
        /// Builds the failed result shared by the create and modify credit-note wrappers; a null id
        /// becomes an empty string.
        /// </summary>
        private static NotaCreditoAtomicaResultDto FalloNotaCredito(
            string operationId, Exception exception)
        {
            return new NotaCreditoAtomicaResultDto
            {
                Success = false,
                IdempotencyKey = operationId ?? "",
                Error = ErrorDurable(exception),
                PasoQueFallo = "durable_operation"
            };
        }

        /// <summary>
        /// Turns an exception into a readable message. Any TaskCanceledException gets the "Timeout"
        /// prefix and any HttpRequestException gets "Error de red". Everything else, such as the
        /// InvalidOperationException for a key mismatch or a store error, gets the generic
        /// durable-operation prefix.
        /// </summary>
        private static string ErrorDurable(Exception exception)
        {
            if (exception is TaskCanceledException)
                return "Timeout: " + exception.Message;
            if (exception is HttpRequestException)
                return "Error de red: " + exception.Message;
            return "No se pudo preparar o confirmar la operacion durable: " +
                   exception.Message;
        }

        /// <summary>
        /// Builds the error text from a response that had no usable result. With status 409, a
        /// whitespace body and reason "Conflict", this gives "HTTP 409: Conflict". With no reason
        /// phrase it ends in "respuesta sin cuerpo". A non-empty body is quoted whole instead.
        /// </summary>
        private static string ErrorRespuesta<TResult>(
            DurableSendResult<TResult> send) where TResult : class
        {
            return "HTTP " + send.StatusCode +
                ": " +
                (string.IsNullOrWhiteSpace(send.ResponseBody)
                    ? send.ReasonPhrase ?? "respuesta sin cuerpo"
                    : send.ResponseBody);
        }

        /// <summary>
        /// Carries what EnviarOperacionDurableAsync saw back to its caller. Result is null when the
        /// body could not be parsed, and the other properties still hold the raw response for error
        /// messages.
        /// </summary>
        private sealed class DurableSendResult<TResult> where TResult : class
        {
            public string OperationId { get; set; }
            public int StatusCode { get; set; }
            public string ReasonPhrase { get; set; }
            public string ResponseBody { get; set; }
            public TResult Result { get; set; }
        }

        // Un cuerpo vacio o no JSON (un error HTTP con otro formato) no se
        // propaga: da null y el llamador devuelve el resultado de error con el codigo HTTP.
        private static async Task<T> LeerPrevalidacionAsync<T>(HttpResponseMessage response) where T : class
        {
            try
            {
                return await response.Content.ReadFromJsonAsync<T>().ConfigureAwait(false);
            }
            catch { return null; }
        }

        /// <summary>
        /// Asks the server to validate a distribution before running it. No exception is thrown for
        /// an error status: any parseable body is returned as is, even with a 4xx or 5xx status.
        /// </summary>
        public async Task<NotaCreditoDistribucionPreflightResultDto>
            PrevalidarDistribucionNotaCreditoAsync(
                NotaCreditoDistribucionPreflightDto input)
        {
            input ??= new NotaCreditoDistribucionPreflightDto();
            // The two numeric codes are appended as they are, and only usuario is escaped; a null
            // usuario is sent as an empty value.
            var url = "api/devolucion-factura/distribucion-preflight" +
                      "?codempresa=" + input.codempresa +
                      "&coddevolucionfactura=" + input.coddevolucionfactura +
                      "&usuario=" + Uri.EscapeDataString(input.usuario ?? "");
            using var response = await _http.GetAsync(url).ConfigureAwait(false);
            var result = await LeerPrevalidacionAsync<NotaCreditoDistribucionPreflightResultDto>(response).ConfigureAwait(false);
            // Reached only when the body was empty, unparseable or JSON null. For example, a 500
            // with an HTML page gives "HTTP 500: Internal Server Error" as the error.
            return result ?? new NotaCreditoDistribucionPreflightResultDto
            {
                Success = false,
                Error = "HTTP " + (int)response.StatusCode + ": " +
                        (response.ReasonPhrase ?? "respuesta sin cuerpo")
            };
        }

        /// <summary>
        /// Runs the distribution through the durable path. Its route is one that
        /// ReanudarOperacionesPendientes knows how to replay.
        /// </summary>
        public async Task<NotaCreditoDistribucionResultDto>
            DistribuirNotaCreditoAsync(NotaCreditoDistribucionInputDto input)
        {
            input ??= new NotaCreditoDistribucionInputDto();
            try
            {
                // The body's own key is also passed as the requested key. The two strings are
                // always equal, so the GUID mismatch check in PrepararOperacionDurable can never
                // throw here.
                var send = await EnviarDurableAsync<NotaCreditoDistribucionInputDto, NotaCreditoDistribucionResultDto>(
                    "api/devolucion-factura/distribuir-nota-credito",
                    input,
                    input.IdempotencyKey,
                    () => input.IdempotencyKey,
                    value => input.IdempotencyKey = value,
                    value => value != null && value.Success).ConfigureAwait(false);
                var result = send.Result ??
                             new NotaCreditoDistribucionResultDto
                             {
                                 Success = false,
                                 Error = ErrorRespuesta(send),
                                 PasoQueFallo = "http_response_sin_body"
                             };
                result.IdempotencyKey = send.OperationId;
                return result;
            }
            catch (Exception ex)
            {
                // Unlike the egress wrapper, a null key is reported as an empty string.
                return new NotaCreditoDistribucionResultDto
                {
                    Success = false,
                    IdempotencyKey = input.IdempotencyKey ?? "",
                    Error = ErrorDurable(ex),
                    PasoQueFallo = "durable_operation"
                };
            }
        }

        /// <summary>
        /// Works like the distribution preflight, on the anulacion-distribucion-preflight route,
        /// with the same fallback error when the body is unusable.
        /// </summary>
        public async Task<NotaCreditoAnulacionPreflightResultDto>
            PrevalidarAnulacionNotaCreditoAsync(
                NotaCreditoAnulacionPreflightDto input)
        {
            input ??= new NotaCreditoAnulacionPreflightDto();
            var url = "api/devolucion-factura/anulacion-distribucion-preflight" +
                      "?codempresa=" + input.codempresa +
                      "&coddevolucionfactura=" + input.coddevolucionfactura +
                      "&usuario=" + Uri.EscapeDataString(input.usuario ?? "");
            using var response = await _http.GetAsync(url).ConfigureAwait(false);
            var result = await LeerPrevalidacionAsync<NotaCreditoAnulacionPreflightResultDto>(response).ConfigureAwait(false);
            return result ?? new NotaCreditoAnulacionPreflightResultDto
            {
                Success = false,
                Error = "HTTP " + (int)response.StatusCode + ": " +
                        (response.ReasonPhrase ?? "respuesta sin cuerpo")
            };
        }

        /// <summary>
        /// Durable action on an annulled distribution. The requested key is the body key, as in
        /// DistribuirNotaCreditoAsync.
        /// </summary>
        public async Task<NotaCreditoAnulacionAccionResultDto>
            EjecutarAccionAnulacionNotaCreditoAsync(
                NotaCreditoAnulacionAccionInputDto input)
        {
            input ??= new NotaCreditoAnulacionAccionInputDto();
            try
            {
                // Replays of this route are reported with the type ANULACION_DISTRIBUCION by
                // ReanudarOperacionesPendientes.
                var send = await EnviarDurableAsync<NotaCreditoAnulacionAccionInputDto, NotaCreditoAnulacionAccionResultDto>(
                    "api/devolucion-factura/anulacion-distribucion-accion",
                    input,
                    input.IdempotencyKey,
                    () => input.IdempotencyKey,
                    value => input.IdempotencyKey = value,
                    value => value != null && value.Success).ConfigureAwait(false);
                var result = send.Result ??
                             new NotaCreditoAnulacionAccionResultDto
                             {
                                 Success = false,
                                 Error = ErrorRespuesta(send),
                                 PasoQueFallo = "http_response_sin_body"
                             };
                result.IdempotencyKey = send.OperationId;
                return result;
            }
            catch (Exception ex)
            {
                return new NotaCreditoAnulacionAccionResultDto
                {
                    Success = false,
                    IdempotencyKey = input.IdempotencyKey ?? "",
                    Error = ErrorDurable(ex),
                    PasoQueFallo = "durable_operation"
                };
            }
        }

        /// <summary>
        /// Runs a pending transfer through the durable path. The requested key is again the body's
        /// own key.
        /// </summary>
        public async Task<NotaCreditoTransferenciaPendienteResultDto>
            EjecutarTransferenciaPendienteNotaCreditoAsync(
                NotaCreditoTransferenciaPendienteInputDto input)
        {
            input ??= new NotaCreditoTransferenciaPendienteInputDto();
            try
            {
                // A replay of this route reports the result's bank movement id as codmovimiento.
                var send = await EnviarDurableAsync<NotaCreditoTransferenciaPendienteInputDto, NotaCreditoTransferenciaPendienteResultDto>(
                    "api/devolucion-factura/ejecutar-transferencia-pendiente",
                    input,
                    input.IdempotencyKey,
                    () => input.IdempotencyKey,
                    value => input.IdempotencyKey = value,
                    value => value != null && value.Success).ConfigureAwait(false);
                var result = send.Result ??
                             new NotaCreditoTransferenciaPendienteResultDto
                             {
                                 Success = false,
                                 Error = ErrorRespuesta(send),
                                 PasoQueFallo = "http_response_sin_body"
                             };
                result.IdempotencyKey = send.OperationId;
                return result;
            }
            catch (Exception ex)
            {
                return new NotaCreditoTransferenciaPendienteResultDto
                {
                    Success = false,
                    IdempotencyKey = input.IdempotencyKey ?? "",
                    Error = ErrorDurable(ex),
                    PasoQueFallo = "durable_operation"
                };
            }
        }
    }
}
