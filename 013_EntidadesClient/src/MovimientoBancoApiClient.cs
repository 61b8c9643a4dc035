/*
 * Wraps the movimiento-banco HTTP API behind IMovimientoBancoService. Most methods build a query
 * string or JSON body and call _http. A non-2xx status throws through EnsureSuccessStatusCode, and
 * a JSON null body becomes an empty DTO. The atomic operations take another path.
 * PrepareDurableOperation serializes the input into a DurableHttpOperationStore entry and writes
 * the entry's key back into the input. EnviarDurableAsync then posts the stored payload through
 * _atomicHttp and records whether the answer confirmed the step or may be retried, and
 * EnviarAtomico turns every outcome or exception into a result DTO. ReanudarOperacionesPendientes
 * later reads the same store and resends unfinished entries of one company under their original
 * key.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Client.Outbox;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente de API para operaciones de movimiento de banco.
    /// Implementa IMovimientoBancoService y usa JSON para comunicación con el servidor.
    /// </summary>
    public class MovimientoBancoApiClient : IMovimientoBancoService
    {
        /// <summary>
        /// Client for the plain reads and writes. Each method below calls it directly except
        /// AnularMovimientoBanco, which passes it through HttpFactory.GuardadoPara first.
        /// </summary>
        private readonly HttpClient _http;
        /// <summary>
        /// Used only in EnviarDurableAsync for the idempotent atomic POSTs. The one- and
        /// two-argument constructors make it the same instance as _http.
        /// </summary>
        private readonly HttpClient _atomicHttp;
        /// <summary>
        /// Store shared by preparation, sending, recovery and confirmation. It holds each
        /// operation's payload, key, state and last response.
        /// </summary>
        private readonly DurableHttpOperationStore _durableOperations;
        /// <summary>
        /// Web defaults mean camelCase property names and case-insensitive reading. The same
        /// options serialize the payload that is hashed and stored, parse atomic responses and
        /// parse stored payloads during recovery. Changing them changes the hash computed for an
        /// unchanged input.
        /// </summary>
        private static readonly JsonSerializerOptions DurableJsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web);

        /// <summary>
        /// Plain calls go through HttpFactory.Instance and atomic calls through
        /// HttpFactory.LongInstance, with a newly created store.
        /// </summary>
        public MovimientoBancoApiClient()
            : this(HttpFactory.Instance, HttpFactory.LongInstance, new DurableHttpOperationStore())
        {
        }

        public MovimientoBancoApiClient(HttpClient http)
            : this(http, http, new DurableHttpOperationStore())
        {
        }

        public MovimientoBancoApiClient(HttpClient http, DurableHttpOperationStore durableOperations)
            : this(http, http, durableOperations)
        {
        }

        /// <summary>
        /// Every dependency is required. A null argument throws ArgumentNullException here instead
        /// of failing on first use.
        /// </summary>
        public MovimientoBancoApiClient(HttpClient http, HttpClient atomicHttp,
            DurableHttpOperationStore durableOperations)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _atomicHttp = atomicHttp ?? throw new ArgumentNullException(nameof(atomicHttp));
            _durableOperations = durableOperations ?? throw new ArgumentNullException(nameof(durableOperations));
        }

        /// <summary>
        /// GETs one movement by code and company. EnsureSuccessStatusCode throws
        /// HttpRequestException on any non-2xx status, and a body that is the JSON literal null
        /// yields an empty DTO instead of null. The other read methods follow this same pattern.
        /// </summary>
        public async Task<MovimientoBancoDto> Top1(int codmovimiento, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/movimiento-banco/top1?codmovimiento={codmovimiento}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content
                .ReadFromJsonAsync<MovimientoBancoDto>()
                .ConfigureAwait(false) ?? new MovimientoBancoDto();
        }

        public async Task<int> CantReg(int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/movimiento-banco/cant-reg?codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // An int has no null fallback, so the body must be a JSON number or ReadFromJsonAsync
            // throws JsonException.
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<MovimientoBancoTablaDto> ObtenerTodos(int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/movimiento-banco/obtener-todos?codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content
                .ReadFromJsonAsync<MovimientoBancoTablaDto>()
                .ConfigureAwait(false) ?? new MovimientoBancoTablaDto();
        }

        public async Task<MovimientoBancoTablaDto> ObtenerTodosOrigen(string origen, int nroOrigen, int codempresa)
        {
            // Uri.EscapeDataString percent-encodes the origin, so spaces, & or = in it cannot
            // break the query. A null origin is sent as an empty value.
            using var resp = await _http
                .GetAsync($"api/movimiento-banco/obtener-todos-origen?origen={Uri.EscapeDataString(origen ?? "")}&nroOrigen={nroOrigen}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content
                .ReadFromJsonAsync<MovimientoBancoTablaDto>()
                .ConfigureAwait(false) ?? new MovimientoBancoTablaDto();
        }

        public async Task<bool> TieneComprobanteReversadoBAN(int codmovimiento, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/movimiento-banco/tiene-comprobante-reversado-ban?codmovimiento={codmovimiento}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The body must be JSON true or false; anything else makes ReadFromJsonAsync throw.
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<MovimientoBancoFilaDto> ObtenerParReversoSiExiste(int codmovimientoActual, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/movimiento-banco/par-reverso?codmovimientoActual={codmovimientoActual}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // An empty row DTO comes back when the server sends JSON null, so callers always get
            // an object even when no pair exists.
            return await resp.Content
                .ReadFromJsonAsync<MovimientoBancoFilaDto>()
                .ConfigureAwait(false) ?? new MovimientoBancoFilaDto();
        }

        public async Task<MovimientoBancoFilaDto> ObtenerDocumentoOriginalSiEsReverso(int codmovimientoActual, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/movimiento-banco/documento-original-si-reverso?codmovimientoActual={codmovimientoActual}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content
                .ReadFromJsonAsync<MovimientoBancoFilaDto>()
                .ConfigureAwait(false) ?? new MovimientoBancoFilaDto();
        }

        public async Task<AvisoPeriodoConciliadoDto> ObtenerAvisoPeriodoConciliadoAsync(string codcuenta, DateTime fecha, int codempresa)
        {
            // The date is always sent as invariant four-digit year, two-digit month and two-digit
            // day joined by dashes, whatever the thread culture, and its time part is dropped. The
            // account code is escaped, and null becomes empty.
            var url = "api/movimiento-banco/aviso-periodo-conciliado?codcuenta=" + Uri.EscapeDataString(codcuenta ?? "")
                + $"&fecha={Uri.EscapeDataString(fecha.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture))}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<AvisoPeriodoConciliadoDto>().ConfigureAwait(false) ?? new AvisoPeriodoConciliadoDto();
        }

        public async Task<MovimientoBancoTablaDto> ObtenerTodosPaginadoConciliacion(
            string codcuenta,
            int mes,
            int ano,
            int codempresa,
            int paginasolicitada,
            int registrospagina,
            string codtipo,
            bool incluirPendientesPrevios = false)
        {
            // bool.ToString gives True or False, so it is lowered to true or false for the query.
            // The two free-text codes are escaped, and null becomes empty.
            using var resp = await _http
                .GetAsync($"api/movimiento-banco/paginado-conciliacion?codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&mes={mes}&ano={ano}&codempresa={codempresa}&paginasolicitada={paginasolicitada}&registrospagina={registrospagina}&codtipo={Uri.EscapeDataString(codtipo ?? "")}&incluirPendientesPrevios={incluirPendientesPrevios.ToString().ToLowerInvariant()}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content
                .ReadFromJsonAsync<MovimientoBancoTablaDto>()
                .ConfigureAwait(false) ?? new MovimientoBancoTablaDto();
        }

        public async Task<MovimientoBancoTablaDto> ObtenerTodosPorSucursal(string sucursal, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/movimiento-banco/obtener-todos-por-sucursal?sucursal={Uri.EscapeDataString(sucursal ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content
                .ReadFromJsonAsync<MovimientoBancoTablaDto>()
                .ConfigureAwait(false) ?? new MovimientoBancoTablaDto();
        }

        public async Task<MovimientoBancoTablaDto> ObtenerTodosPorRelacionar(string sucursal, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/movimiento-banco/obtener-todos-por-relacionar?sucursal={Uri.EscapeDataString(sucursal ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content
                .ReadFromJsonAsync<MovimientoBancoTablaDto>()
                .ConfigureAwait(false) ?? new MovimientoBancoTablaDto();
        }

        public async Task<MovimientoBancoTablaDto> ObtenerMovimiento(int codmovimiento, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/movimiento-banco/obtener-movimiento?codmovimiento={codmovimiento}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content
                .ReadFromJsonAsync<MovimientoBancoTablaDto>()
                .ConfigureAwait(false) ?? new MovimientoBancoTablaDto();
        }

        public async Task<MovimientoBancoTablaDto> ObtenerTodosNoANU(string sucursal, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/movimiento-banco/obtener-todos-no-anu?sucursal={Uri.EscapeDataString(sucursal ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content
                .ReadFromJsonAsync<MovimientoBancoTablaDto>()
                .ConfigureAwait(false) ?? new MovimientoBancoTablaDto();
        }

        /// <summary>
        /// Like CantReg, the body must be a JSON integer since there is no null fallback.
        /// </summary>
        public async Task<int> ObtenerNumero(int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/movimiento-banco/obtener-numero?codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task AnularMovimientoBanco(int codmovimiento, int codempresa)
        {
            // Unlike the other writes, this POST goes through the client that
            // HttpFactory.GuardadoPara returns for _http. It sends no body, and a non-2xx status
            // throws.
            using var resp = await HttpFactory.GuardadoPara(_http)
                .PostAsync($"api/movimiento-banco/anular?codmovimiento={codmovimiento}&codempresa={codempresa}", null)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<MovimientoBancoActivarResultadoDto> ActivarMovimientoBanco(int codmovimiento, int codempresa)
        {
            // Posts with no body. Returns the server's result, or an empty result DTO when the
            // body is JSON null.
            using var resp = await _http.PostAsync($"api/movimiento-banco/activar?codmovimiento={codmovimiento}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<MovimientoBancoActivarResultadoDto>().ConfigureAwait(false) ?? new MovimientoBancoActivarResultadoDto();
        }

        public async Task<bool> ExisteReg(int codmovimiento, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/movimiento-banco/existe?codmovimiento={codmovimiento}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task Agregar(MovimientoBancoAgregarInputDto input)
        {
            // PostAsJsonAsync uses its own web defaults here, not DurableJsonOptions. Any non-2xx
            // status throws and nothing is read back.
            using var resp = await _http.PostAsJsonAsync("api/movimiento-banco/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task AgregarSp(MovimientoBancoAgregarInputDto input)
        {
            // Same body as Agregar, sent to the agregar-sp route.
            using var resp = await _http.PostAsJsonAsync("api/movimiento-banco/agregar-sp", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<MovimientoBancoAgregar2ResultDto> Agregar2(MovimientoBancoAgregarInputDto input)
        {
            // Same input as Agregar, but the server's result DTO is read back, or an empty one on
            // JSON null.
            using var resp = await _http.PostAsJsonAsync("api/movimiento-banco/agregar2", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<MovimientoBancoAgregar2ResultDto>().ConfigureAwait(false) ?? new MovimientoBancoAgregar2ResultDto();
        }

        public async Task Modificar(MovimientoBancoAgregarInputDto input)
        {
            // Reuses the add DTO for the update route.
            using var resp = await _http.PostAsJsonAsync("api/movimiento-banco/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ModificarConciliado(int codmovimiento, int conciliado, int codempresa)
        {
            // conciliado travels as an integer query value, not a bool.
            using var resp = await _http.PostAsync($"api/movimiento-banco/modificar-conciliado?codmovimiento={codmovimiento}&conciliado={conciliado}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ModificarOrigen(string origen, int numorigen, int codmovi, int codempresa)
        {
            // Only origen is text and gets escaped, with null sent empty. The other three values
            // are integers.
            using var resp = await _http.PostAsync($"api/movimiento-banco/modificar-origen?origen={Uri.EscapeDataString(origen ?? "")}&numorigen={numorigen}&codmovi={codmovi}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ModificarConciliado2(MovimientoBancoModificarConciliado2InputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/movimiento-banco/modificar-conciliado2", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codmovimiento, int codempresa)
        {
            using var resp = await _http.PostAsync($"api/movimiento-banco/eliminar?codmovimiento={codmovimiento}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<string> ObtenerConsultaBanco(string fecha, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/movimiento-banco/obtener-consulta-banco?fecha={Uri.EscapeDataString(fecha ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body becomes the string 0 rather than null.
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "0";
        }

        public async Task<double> ObtenerSaldo(string codcuenta, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/movimiento-banco/obtener-saldo?codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Parsed as a double. The body must be a JSON number or JsonException is thrown.
            return await resp.Content.ReadFromJsonAsync<double>().ConfigureAwait(false);
        }

        public async Task<MovimientoBancoTablaDto> ObtenerDatosProveedor(string codmovimiento, int codempresa)
        {
            // The movement code is a string in this method, so it is escaped like the other text
            // values.
            using var resp = await _http.GetAsync($"api/movimiento-banco/obtener-datos-proveedor?codmovimiento={Uri.EscapeDataString(codmovimiento ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<MovimientoBancoTablaDto>().ConfigureAwait(false) ?? new MovimientoBancoTablaDto();
        }

        public async Task<MovimientoBancoTablaDto> ObtenerMovimientosRealizados(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/movimiento-banco/obtener-movimientos-realizados?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<MovimientoBancoTablaDto>().ConfigureAwait(false) ?? new MovimientoBancoTablaDto();
        }

        public async Task AgregarProveedor(string codproveedor, string codcompra, int codmovimiento, int codempresa, double monto)
        {
            // The amount is written with the invariant culture, so the decimal separator is always
            // a dot. For example, 1234.5 stays 1234.5 even under a culture that would write
            // 1234,5. Both text codes are escaped.
            using var resp = await _http.PostAsync($"api/movimiento-banco/agregar-proveedor?codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&codcompra={Uri.EscapeDataString(codcompra ?? "")}&codmovimiento={codmovimiento}&codempresa={codempresa}&monto={monto.ToString(CultureInfo.InvariantCulture)}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task SaldoImportacion(int codcompra, int codempresa, double monto, string op)
        {
            // Uses the same invariant formatting of the amount. op is escaped, and null becomes
            // empty.
            using var resp = await _http.PostAsync($"api/movimiento-banco/saldo-importacion?codcompra={codcompra}&codempresa={codempresa}&monto={monto.ToString(CultureInfo.InvariantCulture)}&op={Uri.EscapeDataString(op ?? "")}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizarComentario(MovimientoBancoActualizarComentarioInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/movimiento-banco/actualizar-comentario", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ModificarDatos(MovimientoBancoModificarDatosInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/movimiento-banco/modificar-datos", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<MovimientoBancoPaginadoResultDto> ObtenerPaginadoAsync(MovimientoBancoPaginadoInputDto input)
        {
            // A null input is replaced by an empty paging DTO, so the server always receives a
            // JSON object.
            using var resp = await _http.PostAsJsonAsync("api/movimiento-banco/obtener-paginado", input ?? new MovimientoBancoPaginadoInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<MovimientoBancoPaginadoResultDto>().ConfigureAwait(false) ?? new MovimientoBancoPaginadoResultDto();
        }

        /// <summary>
        /// Creates or fetches the durable entry for a standalone movement without sending anything,
        /// and returns its OperationId. The requested key and the body key are both
        /// input.IdempotencyKey, so the mismatch check cannot fire here. Afterwards
        /// input.IdempotencyKey holds the OperationId, so a later AgregarStandaloneAtomicoAsync
        /// with the same input reaches the store with that key.
        /// </summary>
        public string PrepararStandaloneDurable(MovimientoBancoStandaloneAtomicoInputDto input)
        {
            if (input == null) throw new ArgumentNullException(nameof(input));
            return PrepareDurableOperation(
                "api/movimiento-banco/standalone-atomico",
                input,
                input.IdempotencyKey,
                () => input.IdempotencyKey,
                key => input.IdempotencyKey = key).OperationId;
        }

        /// <summary>
        /// Resends one company's unfinished durable operations, oldest first, and reports each
        /// outcome. An entry counts when its state is Pending or Confirmed and its route is one of
        /// five atomic routes; anular-por-origen-atomico is not among them. Entries whose payload
        /// names another company are skipped without a report.
        /// </summary>
        public async Task<IReadOnlyList<MovimientoBancoOperacionRecuperadaDto>> ReanudarOperacionesPendientes(int codempresa)
        {
            var recuperadas = new List<MovimientoBancoOperacionRecuperadaDto>();
            // Null items are dropped before State is read. Ordering by CreatedAtUtc resends
            // entries in creation order.
            var pendientes = _durableOperations.LoadAll()
                .Where(item => item != null && (item.State == DurableHttpOperationStates.Pending || item.State == DurableHttpOperationStates.Confirmed))
                .Where(item => item.Route == "api/movimiento-banco/standalone-atomico"
                    || item.Route == "api/movimiento-banco/anular-atomico"
                    || item.Route == "api/movimiento-banco/activar-atomico"
                    || item.Route == "api/movimiento-banco/origen-cobro-pago-editar-atomico"
                    || item.Route == "api/movimiento-banco/origen-cobro-pago-anular-atomico")
                .OrderBy(item => item.CreatedAtUtc)
                .ToList();

            foreach (var operation in pendientes)
            {
                // Each entry has its own try. A bad payload or a failed send adds a RECUPERACION
                // entry with the exception message, and the loop moves on to the next entry.
                try
                {
                    if (operation.Route == "api/movimiento-banco/standalone-atomico")
                    {
                        // The stored JSON already contains the operation's key. It is parsed with
                        // the same options that wrote it.
                        var input = JsonSerializer.Deserialize<MovimientoBancoStandaloneAtomicoInputDto>(
                            operation.PayloadJson,
                            DurableJsonOptions);
                        // The company filter reads the payload, not the store entry. A payload
                        // that is JSON null is skipped as well.
                        if (input == null || input.Codempresa != codempresa) continue;
                        // When DurableReenvioConsulta.NoReenviarAsync returns true, the entry is
                        // reported unconfirmed with Success false and is not resent.
                        if (await DurableReenvioConsulta.NoReenviarAsync(operation).ConfigureAwait(false))
                        {
                            recuperadas.Add(new MovimientoBancoOperacionRecuperadaDto
                            {
                                TipoOperacion = input.EsModificacion ? "MODIFICACION" : "ALTA",
                                IdempotencyKey = operation.OperationId,
                                Success = false,
                                Error = "Sin confirmar: revise el historial antes de volver a registrar"
                            });
                            continue;
                        }
                        // Resends with the stored OperationId as the requested key, so the same
                        // idempotency key reaches the server. PrepareDurableOperation throws if
                        // the payload's own key is a different GUID.
                        var send = await EnviarDurableAsync<
                            MovimientoBancoStandaloneAtomicoInputDto,
                            MovimientoBancoStandaloneAtomicoResultDto>(
                            operation.Route,
                            input,
                            operation.OperationId,
                            () => input.IdempotencyKey,
                            key => input.IdempotencyKey = key,
                            value => value != null && value.Success,
                            value => value != null && value.Retryable)
                            .ConfigureAwait(false);
                        var result = send.Result;
                        // On success, Error passes through whatever the server put there. On
                        // failure it is the server's error, or the HTTP status text when no body
                        // was parsed. Missing codes become 0.
                        recuperadas.Add(new MovimientoBancoOperacionRecuperadaDto
                        {
                            TipoOperacion = input.EsModificacion ? "MODIFICACION" : "ALTA",
                            IdempotencyKey = operation.OperationId,
                            Success = result != null && result.Success,
                            Error = result != null && result.Success ? result.Error : (result?.Error ?? ErrorRespuestaDurable(send)),
                            Codmovimiento = result?.CodmovimientoBanco ?? 0,
                            CodmovimientoBancoSG = result?.CodmovimientoBancoSG ?? 0,
                            CodmovimientoCaja = result?.CodmovimientoCaja ?? 0,
                            NumeroComprobante = result?.NumeroComprobante ?? 0
                        });
                        continue;
                    }

                    // Anular and activar share one input and one result type. The label depends on
                    // whether the route contains anular, so activar-atomico gives ACTIVACION.
                    if (operation.Route == "api/movimiento-banco/anular-atomico"
                        || operation.Route == "api/movimiento-banco/activar-atomico")
                    {
                        var input = JsonSerializer.Deserialize<MovimientoBancoCicloAtomicoInputDto>(
                            operation.PayloadJson,
                            DurableJsonOptions);
                        if (input == null || input.Codempresa != codempresa) continue;
                        if (await DurableReenvioConsulta.NoReenviarAsync(operation).ConfigureAwait(false))
                        {
                            recuperadas.Add(new MovimientoBancoOperacionRecuperadaDto
                            {
                                TipoOperacion = operation.Route.Contains("anular") ? "ANULACION" : "ACTIVACION",
                                IdempotencyKey = operation.OperationId,
                                Success = false,
                                Error = "Sin confirmar: revise el historial antes de volver a registrar"
                            });
                            continue;
                        }
                        var send = await EnviarDurableAsync<
                            MovimientoBancoCicloAtomicoInputDto,
                            MovimientoBancoCicloAtomicoResultDto>(
                            operation.Route,
                            input,
                            operation.OperationId,
                            () => input.IdempotencyKey,
                            key => input.IdempotencyKey = key,
                            value => value != null && value.Success,
                            value => value != null && value.Retryable)
                            .ConfigureAwait(false);
                        var result = send.Result;
                        // Without a parsed result, the movement code falls back to the one in the
                        // stored payload, so the report still names the movement.
                        recuperadas.Add(new MovimientoBancoOperacionRecuperadaDto
                        {
                            TipoOperacion = operation.Route.Contains("anular") ? "ANULACION" : "ACTIVACION",
                            IdempotencyKey = operation.OperationId,
                            Success = result != null && result.Success,
                            Error = result != null && result.Success ? result.Error : (result?.Error ?? ErrorRespuestaDurable(send)),
                            Codmovimiento = result?.Codmovimiento ?? input.codmovimiento,
                            NumeroComprobante = result?.NumeroComprobante ?? 0,
                            NumeroReverso = result?.NumeroReverso ?? 0
                        });
                        continue;
                    }

                    // Given the route filter above, only origen-cobro-pago-editar-atomico ends
                    // with editar-atomico.
                    if (operation.Route.EndsWith("editar-atomico", StringComparison.Ordinal))
                    {
                        var input = JsonSerializer.Deserialize<MovimientoOrigenCobroPagoEditarDto>(
                            operation.PayloadJson,
                            DurableJsonOptions);
                        if (input == null || input.Codempresa != codempresa) continue;
                        if (await DurableReenvioConsulta.NoReenviarAsync(operation).ConfigureAwait(false))
                        {
                            recuperadas.Add(new MovimientoBancoOperacionRecuperadaDto
                            {
                                TipoOperacion = "ORIGEN_MODIFICACION",
                                IdempotencyKey = operation.OperationId,
                                Success = false,
                                Error = "Sin confirmar: revise el historial antes de volver a registrar"
                            });
                            continue;
                        }
                        var send = await EnviarDurableAsync<
                            MovimientoOrigenCobroPagoEditarDto,
                            MovimientoOrigenCobroPagoAtomicoResultDto>(
                            operation.Route,
                            input,
                            operation.OperationId,
                            () => input.IdempotencyKey,
                            key => input.IdempotencyKey = key,
                            value => value != null && value.Success,
                            value => value != null && value.Retryable)
                            .ConfigureAwait(false);
                        var result = send.Result;
                        // The movement code comes from the result's Estado when present, and from
                        // the payload otherwise.
                        recuperadas.Add(new MovimientoBancoOperacionRecuperadaDto
                        {
                            TipoOperacion = "ORIGEN_MODIFICACION",
                            IdempotencyKey = operation.OperationId,
                            Success = result != null && result.Success,
                            Error = result != null && result.Success ? result.Error : (result?.Error ?? ErrorRespuestaDurable(send)),
                            Codmovimiento = result?.Estado?.Codmovimiento ?? input.Codmovimiento
                        });
                        continue;
                    }

                    {
                        // Only origen-cobro-pago-anular-atomico reaches this block, because it is
                        // the one filtered route the three branches above do not take. A route
                        // added to the filter without its own branch would be parsed as this type.
                        var input = JsonSerializer.Deserialize<MovimientoOrigenCobroPagoAnularDto>(
                            operation.PayloadJson,
                            DurableJsonOptions);
                        if (input == null || input.Codempresa != codempresa) continue;
                        if (await DurableReenvioConsulta.NoReenviarAsync(operation).ConfigureAwait(false))
                        {
                            recuperadas.Add(new MovimientoBancoOperacionRecuperadaDto
                            {
                                TipoOperacion = "ORIGEN_ANULACION",
                                IdempotencyKey = operation.OperationId,
                                Success = false,
                                Error = "Sin confirmar: revise el historial antes de volver a registrar"
                            });
                            continue;
                        }
                        var send = await EnviarDurableAsync<
                            MovimientoOrigenCobroPagoAnularDto,
                            MovimientoOrigenCobroPagoAtomicoResultDto>(
                            operation.Route,
                            input,
                            operation.OperationId,
                            () => input.IdempotencyKey,
                            key => input.IdempotencyKey = key,
                            value => value != null && value.Success,
                            value => value != null && value.Retryable)
                            .ConfigureAwait(false);
                        var result = send.Result;
                        recuperadas.Add(new MovimientoBancoOperacionRecuperadaDto
                        {
                            TipoOperacion = "ORIGEN_ANULACION",
                            IdempotencyKey = operation.OperationId,
                            Success = result != null && result.Success,
                            Error = result != null && result.Success ? result.Error : (result?.Error ?? ErrorRespuestaDurable(send)),
                            Codmovimiento = result?.Estado?.Codmovimiento ?? input.Codmovimiento
                        });
                    }
                }
                catch (Exception ex)
                {
                    // RECUPERACION marks a failure of the recovery itself, not a server answer.
                    // Examples are unreadable stored JSON or a network error rethrown by
                    // EnviarDurableAsync.
                    recuperadas.Add(new MovimientoBancoOperacionRecuperadaDto
                    {
                        TipoOperacion = "RECUPERACION",
                        IdempotencyKey = operation.OperationId,
                        Success = false,
                        Error = ex.Message
                    });
                }
            }
            // Empty when nothing was pending for the company. Entries appear in processing order.
            return recuperadas;
        }

        /// <summary>
        /// Builds the fallback message when no result body could be read. Status 503 with reason
        /// Service Unavailable gives HTTP 503: Service Unavailable, and a null reason gives
        /// respuesta sin cuerpo.
        /// </summary>
        private static string ErrorRespuestaDurable<TResult>(DurableSendResult<TResult> send)
            where TResult : class
        {
            return "HTTP " + send.StatusCode + ": " + (send.ReasonPhrase ?? "respuesta sin cuerpo");
        }

        /// <summary>
        /// Sends a standalone movement through the durable path, replacing a null input with an
        /// empty DTO. Any parsed server result is returned with IdempotencyKey set to the operation
        /// id. Transport or preparation failures come back as a failed DTO with PasoQueFallo
        /// operacion_durable instead of throwing. The next five methods differ only in route and
        /// types.
        /// </summary>
        public Task<MovimientoBancoStandaloneAtomicoResultDto> AgregarStandaloneAtomicoAsync(
            MovimientoBancoStandaloneAtomicoInputDto input)
        {
            input = input ?? new MovimientoBancoStandaloneAtomicoInputDto();
            return EnviarAtomico<MovimientoBancoStandaloneAtomicoInputDto, MovimientoBancoStandaloneAtomicoResultDto>(
                "api/movimiento-banco/standalone-atomico", input,
                () => input.IdempotencyKey, key => input.IdempotencyKey = key,
                result => result != null && result.Success,
                result => result != null && result.Retryable,
                (result, key) => result.IdempotencyKey = key,
                (key, error) => new MovimientoBancoStandaloneAtomicoResultDto
                {
                    Success = false,
                    IdempotencyKey = key,
                    Error = error,
                    PasoQueFallo = "operacion_durable"
                });
        }

        /// <summary>
        /// Same durable path for anular-atomico; recovery labels it ANULACION.
        /// </summary>
        public Task<MovimientoBancoCicloAtomicoResultDto> AnularAtomicoAsync(
            MovimientoBancoCicloAtomicoInputDto input)
        {
            input = input ?? new MovimientoBancoCicloAtomicoInputDto();
            return EnviarAtomico<MovimientoBancoCicloAtomicoInputDto, MovimientoBancoCicloAtomicoResultDto>(
                "api/movimiento-banco/anular-atomico", input,
                () => input.IdempotencyKey, key => input.IdempotencyKey = key,
                result => result != null && result.Success,
                result => result != null && result.Retryable,
                (result, key) => result.IdempotencyKey = key,
                (key, error) => new MovimientoBancoCicloAtomicoResultDto
                {
                    Success = false,
                    IdempotencyKey = key,
                    Error = error,
                    PasoQueFallo = "operacion_durable"
                });
        }

        /// <summary>
        /// Activation variant, whose route ends in activar-atomico; recovery labels it ACTIVACION.
        /// </summary>
        public Task<MovimientoBancoCicloAtomicoResultDto> ActivarAtomicoAsync(
            MovimientoBancoCicloAtomicoInputDto input)
        {
            input = input ?? new MovimientoBancoCicloAtomicoInputDto();
            return EnviarAtomico<MovimientoBancoCicloAtomicoInputDto, MovimientoBancoCicloAtomicoResultDto>(
                "api/movimiento-banco/activar-atomico", input,
                () => input.IdempotencyKey, key => input.IdempotencyKey = key,
                result => result != null && result.Success,
                result => result != null && result.Retryable,
                (result, key) => result.IdempotencyKey = key,
                (key, error) => new MovimientoBancoCicloAtomicoResultDto
                {
                    Success = false,
                    IdempotencyKey = key,
                    Error = error,
                    PasoQueFallo = "operacion_durable"
                });
        }

        /// <summary>
        /// Edit variant for origen-cobro-pago-editar-atomico; recovery reports it as
        /// ORIGEN_MODIFICACION.
        /// </summary>
        public Task<MovimientoOrigenCobroPagoAtomicoResultDto> EditarOrigenCobroPagoAtomicoAsync(
            MovimientoOrigenCobroPagoEditarDto input)
        {
            input = input ?? new MovimientoOrigenCobroPagoEditarDto();
            return EnviarAtomico<MovimientoOrigenCobroPagoEditarDto, MovimientoOrigenCobroPagoAtomicoResultDto>(
                "api/movimiento-banco/origen-cobro-pago-editar-atomico", input,
                () => input.IdempotencyKey, key => input.IdempotencyKey = key,
                result => result != null && result.Success,
                result => result != null && result.Retryable,
                (result, key) => result.IdempotencyKey = key,
                (key, error) => new MovimientoOrigenCobroPagoAtomicoResultDto
                {
                    Success = false,
                    IdempotencyKey = key,
                    Error = error,
                    PasoQueFallo = "operacion_durable"
                });
        }

        /// <summary>
        /// Annulment variant for origen-cobro-pago-anular-atomico; recovery reports it as
        /// ORIGEN_ANULACION.
        /// </summary>
        public Task<MovimientoOrigenCobroPagoAtomicoResultDto> AnularOrigenCobroPagoAtomicoAsync(
            MovimientoOrigenCobroPagoAnularDto input)
        {
            input = input ?? new MovimientoOrigenCobroPagoAnularDto();
            return EnviarAtomico<MovimientoOrigenCobroPagoAnularDto, MovimientoOrigenCobroPagoAtomicoResultDto>(
                "api/movimiento-banco/origen-cobro-pago-anular-atomico", input,
                () => input.IdempotencyKey, key => input.IdempotencyKey = key,
                result => result != null && result.Success,
                result => result != null && result.Retryable,
                (result, key) => result.IdempotencyKey = key,
                (key, error) => new MovimientoOrigenCobroPagoAtomicoResultDto
                {
                    Success = false,
                    IdempotencyKey = key,
                    Error = error,
                    PasoQueFallo = "operacion_durable"
                });
        }

        /// <summary>
        /// Durable send for anular-por-origen-atomico. This route is not in
        /// ReanudarOperacionesPendientes' list, so that method does not resend entries left for it.
        /// </summary>
        public Task<MovimientoBancoAnularPorOrigenResultDto> AnularPorOrigenAtomicoAsync(
            MovimientoBancoAnularPorOrigenInputDto input)
        {
            input = input ?? new MovimientoBancoAnularPorOrigenInputDto();
            return EnviarAtomico<MovimientoBancoAnularPorOrigenInputDto, MovimientoBancoAnularPorOrigenResultDto>(
                "api/movimiento-banco/anular-por-origen-atomico", input,
                () => input.IdempotencyKey, key => input.IdempotencyKey = key,
                result => result != null && result.Success,
                result => result != null && result.Retryable,
                (result, key) => result.IdempotencyKey = key,
                (key, error) => new MovimientoBancoAnularPorOrigenResultDto
                {
                    Success = false,
                    IdempotencyKey = key,
                    Error = error,
                    PasoQueFallo = "operacion_durable"
                });
        }

        /// <summary>
        /// Turns one durable send into a typed result and never throws. The body's current key is
        /// passed as the requested key, so the mismatch check compares the key with itself. A
        /// parsed body is returned even when its Success is false or the status was not 2xx. Only
        /// an empty or unreadable body produces the HTTP status error.
        /// </summary>
        private async Task<TResult> EnviarAtomico<TInput, TResult>(
            string endpoint,
            TInput input,
            Func<string> readBodyKey,
            Action<string> writeBodyKey,
            Func<TResult, bool> isBusinessConfirmed,
            Func<TResult, bool> isRetryable,
            Action<TResult, string> writeResultKey,
            Func<string, string, TResult> createError)
            where TInput : class
            where TResult : class
        {
            try
            {
                var send = await EnviarDurableAsync(
                    endpoint, input, readBodyKey(), readBodyKey, writeBodyKey,
                    isBusinessConfirmed, isRetryable).ConfigureAwait(false);
                if (send.Result != null)
                {
                    // Stamps the operation id on the result, so the caller sees the key actually
                    // used even if the server echoed none.
                    writeResultKey(send.Result, send.OperationId);
                    return send.Result;
                }

                return createError(
                    send.OperationId,
                    "HTTP " + send.StatusCode + ": " + (send.ReasonPhrase ?? "respuesta sin cuerpo"));
            }
            catch (HttpRequestException ex)
            {
                // If preparation finished, readBodyKey returns the OperationId written into the
                // body. If preparation failed earlier, the key read may still be the caller's
                // original one.
                return createError(readBodyKey(), "Error de red: " + ex.Message);
            }
            catch (TaskCanceledException ex)
            {
                // HttpClient raises TaskCanceledException on its timeout, hence the Timeout label.
                // A caller-side cancellation would get the same label.
                return createError(readBodyKey(), "Timeout: " + ex.Message);
            }
            catch (Exception ex)
            {
                // Catches the key-mismatch InvalidOperationException, serialization errors and
                // store failures, so none of them escapes to the caller.
                return createError(readBodyKey(), "No se pudo preparar o confirmar la operacion durable: " + ex.Message);
            }
        }

        /// <summary>
        /// Prepares the operation, records an attempt, POSTs the stored payload and records the
        /// classified response in the store. It never checks the status code itself; the caller
        /// gets the status, the reason and the parsed body, if any. Transport failures are recorded
        /// and rethrown, while other exceptions propagate unrecorded.
        /// </summary>
        private async Task<DurableSendResult<TResult>> EnviarDurableAsync<TInput, TResult>(
            string endpoint,
            TInput input,
            string requestedKey,
            Func<string> readBodyKey,
            Action<string> writeBodyKey,
            Func<TResult, bool> isBusinessConfirmed,
            Func<TResult, bool> isRetryable)
            where TInput : class
            where TResult : class
        {
            var operation = PrepareDurableOperation(endpoint, input, requestedKey, readBodyKey, writeBodyKey);
            try
            {
                // The attempt is registered before sending, so it is counted even if the request
                // never leaves.
                _durableOperations.RegisterAttempt(operation.OperationId);
                using var request = new HttpRequestMessage(HttpMethod.Post, operation.Route);
                // Sends operation.PayloadJson, the stored body, not a fresh serialization of
                // input. A resend therefore repeats exactly what was first stored.
                request.Content = new StringContent(operation.PayloadJson, Encoding.UTF8, "application/json");
                // IdempotencyKeyHelper.ApplyExact is given the OperationId, the same key that sits
                // in the body.
                IdempotencyKeyHelper.ApplyExact(request, operation.OperationId);

                using var response = await _atomicHttp.SendAsync(request).ConfigureAwait(false);
                // The body is read as text first, so it can be stored verbatim and parsed
                // leniently.
                string content = response.Content == null
                    ? ""
                    : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                TResult typed = null;
                // An empty or whitespace body, or one that is not valid JSON for TResult, leaves
                // typed null rather than failing the send.
                if (!string.IsNullOrWhiteSpace(content))
                {
                    try
                    {
                        typed = JsonSerializer.Deserialize<TResult>(content, DurableJsonOptions);
                    }
                    catch (JsonException)
                    {
                        typed = null;
                    }
                }
                // Confirmed only with a 2xx status, a parsed body and the caller's check returning
                // true. For example, 200 with success true is confirmed, while 200 with an empty
                // body is not.
                bool businessConfirmed = response.IsSuccessStatusCode
                    && typed != null
                    && isBusinessConfirmed(typed);
                // Retryable on any 5xx, 408, 425 or 429 status, when the body says Retryable, or
                // on a 2xx without a parsed body, since the outcome is then unknown. For example,
                // 400 with success false and retryable false is neither confirmed nor retryable,
                // and 503 is retryable whatever the body says.
                bool retryable = (int)response.StatusCode >= 500
                    || response.StatusCode == System.Net.HttpStatusCode.RequestTimeout
                    || response.StatusCode == (System.Net.HttpStatusCode)425
                    || response.StatusCode == (System.Net.HttpStatusCode)429
                    || (typed != null && isRetryable(typed))
                    || (response.IsSuccessStatusCode && typed == null);
                // Stores the status, content type, raw body and both flags under the operation id.
                // Recovery later filters on the State this leaves in the store.
                _durableOperations.RecordResponse(
                    operation.OperationId,
                    (int)response.StatusCode,
                    response.Content?.Headers?.ContentType?.ToString(),
                    content,
                    businessConfirmed,
                    retryable);

                return new DurableSendResult<TResult>
                {
                    OperationId = operation.OperationId,
                    StatusCode = (int)response.StatusCode,
                    ReasonPhrase = response.ReasonPhrase,
                    Result = typed
                };
            }
            catch (HttpRequestException ex)
            {
                // Recording is best effort, so a store error cannot replace the original network
                // exception, which is rethrown for EnviarAtomico or recovery to report.
                TryRecordTransportFailure(operation.OperationId, ex.Message);
                throw;
            }
            catch (TaskCanceledException ex)
            {
                TryRecordTransportFailure(operation.OperationId, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Gets or creates the store entry for this input and leaves its OperationId in the body's
        /// key. The payload hash is computed with the key blanked, so the same data under a
        /// different key gives the same hash.
        /// </summary>
        private DurableHttpOperation PrepareDurableOperation<TInput>(
            string endpoint,
            TInput input,
            string requestedKey,
            Func<string> readBodyKey,
            Action<string> writeBodyKey)
            where TInput : class
        {
            string currentKey = readBodyKey() ?? "";
            // Rejects the call only when both keys parse as GUIDs and differ by ordinal
            // comparison. A blank or non-GUID key on either side passes, so requested abc with any
            // GUID in the body goes on.
            if (!string.IsNullOrWhiteSpace(requestedKey)
                && Guid.TryParse(requestedKey, out _)
                && Guid.TryParse(currentKey, out _)
                && !string.Equals(requestedKey, currentKey, StringComparison.Ordinal))
            {
                throw new InvalidOperationException("La clave solicitada no coincide exactamente con la clave del cuerpo.");
            }

            // The key is blanked before serializing and restored in finally, even if serialization
            // throws, so the input is not left without its key.
            writeBodyKey("");
            string bodyJson;
            try
            {
                bodyJson = JsonSerializer.Serialize(input, DurableJsonOptions);
            }
            finally
            {
                writeBodyKey(currentKey);
            }

            // A non-blank requested key wins. Otherwise the body's key, possibly empty, is offered
            // to the store.
            string operationKey = !string.IsNullOrWhiteSpace(requestedKey) ? requestedKey : currentKey;
            // The factory receives the key chosen by the store, writes it into the body and
            // serializes again, so the stored payload carries that key.
            var operation = _durableOperations.GetOrCreate(
                "POST",
                endpoint,
                DurableHttpOperationStore.ComputePayloadHash(bodyJson),
                operationKey,
                key =>
                {
                    writeBodyKey(key);
                    return JsonSerializer.Serialize(input, DurableJsonOptions);
                });
            // Leaves the caller's input holding OperationId, which may differ from the key it came
            // with. EnviarAtomico and PrepararStandaloneDurable rely on reading it back.
            writeBodyKey(operation.OperationId);
            return operation;
        }

        private void TryRecordTransportFailure(string operationId, string error)
        {
            // Swallows every store exception, so the caller's rethrow keeps the transport error.
            try { _durableOperations.RecordTransportFailure(operationId, error); } catch { }
        }

        public bool ConfirmarAplicacionDurable(string idempotencyKey)
        {
            // Returns the store's MarkApplied answer for the key, or false if the store throws. A
            // false result therefore does not tell the two cases apart.
            try { return _durableOperations.MarkApplied(idempotencyKey); }
            catch { return false; }
        }

        /// <summary>
        /// Outcome of one durable POST. Result is null when the body was empty or not valid JSON
        /// for TResult. ReasonPhrase is copied from the response, so it can be null despite its
        /// empty default.
        /// </summary>
        private sealed class DurableSendResult<TResult>
            where TResult : class
        {
            public string OperationId { get; set; } = "";
            public int StatusCode { get; set; }
            public string ReasonPhrase { get; set; } = "";
            public TResult Result { get; set; }
        }
    }
}
