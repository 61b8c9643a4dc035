/*
 * Implements IArqueoService as a thin HTTP client: most methods turn their arguments into a
 * request under api/arqueo, send it, and map any JSON reply back to a DTO or a plain value.
 * Queries and ordinary commands go through _http. Atomic operations go through _atomicHttp, either
 * as a hand-built POST passed to IdempotencyKeyHelper.Apply or through
 * DurableHttpPostClient.PostForConfirmedResultAsync. Calls that use an HttpClient directly throw
 * on a non-success status via EnsureSuccessStatusCode. For reference-type results they turn a JSON
 * null body into an empty DTO. One DurableHttpPostClient instance serves both the durable posts
 * and MarkAtomicOperationApplied.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP del servicio de arqueos.
    /// </summary>
    public class ArqueoApiClient : IArqueoService
    {
        /// <summary>
        /// Client for every GET and for the non-atomic POST commands. Its BaseAddress must be set,
        /// because each route here is relative, and HttpClient throws InvalidOperationException
        /// when a relative URI has no base address.
        /// </summary>
        private readonly HttpClient _http;
        /// <summary>
        /// Client for the atomic routes: the hand-built idempotent sends use it, and the durable
        /// posts receive it as their transport. The single-client constructor makes it the same
        /// instance as _http, so any timeout or default header set on one then applies to both.
        /// </summary>
        private readonly HttpClient _atomicHttp;
        /// <summary>
        /// Shared durable poster: the atomic methods that need a confirmed result post through it,
        /// and MarkAtomicOperationApplied forwards to it, so both act on this one instance.
        /// </summary>
        private readonly DurableHttpPostClient _durable;

        /// <summary>
        /// Default wiring takes the regular client from HttpFactory.Instance and the atomic one
        /// from HttpFactory.LongInstance, and builds its own DurableHttpPostClient.
        /// </summary>
        public ArqueoApiClient()
            : this(HttpFactory.Instance, HttpFactory.LongInstance, new DurableHttpPostClient())
        {
        }

        /// <summary>
        /// Uses one client for both regular and atomic calls. A null http reaches the full
        /// constructor in both client slots and is rejected by the first check, with the exception
        /// naming http.
        /// </summary>
        public ArqueoApiClient(HttpClient http)
            : this(http, http, new DurableHttpPostClient())
        {
        }

        /// <summary>
        /// Full constructor for callers that supply their own clients and durable poster; nothing
        /// is created here, the three references are only stored.
        /// </summary>
        public ArqueoApiClient(HttpClient http, HttpClient atomicHttp, DurableHttpPostClient durable)
        {
            // Checks run in argument order, so when several arguments are null the exception names
            // the first one, and construction aborts before any later field is set.
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _atomicHttp = atomicHttp ?? throw new ArgumentNullException(nameof(atomicHttp));
            _durable = durable ?? throw new ArgumentNullException(nameof(durable));
        }

        /// <summary>
        /// Forwards the operation id to the shared durable client and returns its answer unchanged;
        /// no HTTP request is made here.
        /// </summary>
        public bool MarkAtomicOperationApplied(string operationId) => _durable.MarkApplied(operationId);

        #region consultas

        /// <summary>
        /// Returns one ArqueoDto for the given arqueo and empresa. A JSON null body yields a new,
        /// empty ArqueoDto rather than null, so callers cannot use a null check to detect a missing
        /// record.
        /// </summary>
        public async Task<ArqueoDto> Top1(int codarqueo, int codempresa)
        {
            // Integers go into the query unescaped, since their text holds only digits and a sign.
            // ConfigureAwait(false) lets the continuation run off the caller's context, so a
            // caller blocking on the task from a UI thread does not deadlock.
            using (HttpResponseMessage resp = await _http.GetAsync($"api/arqueo/top1?codarqueo={codarqueo}&codempresa={codempresa}").ConfigureAwait(false))
            {
                // Any non-2xx status throws HttpRequestException before the body is read; the
                // using block still disposes the response as the exception leaves it.
                resp.EnsureSuccessStatusCode();
                // ReadFromJsonAsync returns null only for a literal JSON null; a body that is not
                // valid JSON for ArqueoDto throws JsonException instead of falling back to the
                // empty object.
                return (await resp.Content.ReadFromJsonAsync<ArqueoDto>().ConfigureAwait(false)) ?? new ArqueoDto();
            }
        }

        /// <summary>
        /// Cierre de caja atomico.
        /// </summary>
        public async Task CerrarArqueoAtomico(ArqueoCerrarAtomicoInputDto input)
        {
            // The request is built by hand, not with PostAsJsonAsync, so the message exists before
            // sending and IdempotencyKeyHelper can act on it. A null input is replaced by an empty
            // DTO, so the body is an object and never JSON null.
            var msg = new HttpRequestMessage(HttpMethod.Post, "api/arqueo/cerrar-atomico")
            {
                Content = JsonContent.Create(input ?? new ArqueoCerrarAtomicoInputDto())
            };
            // Must run before SendAsync, because anything Apply sets on the message only reaches
            // the server if it is applied first.
            IdempotencyKeyHelper.Apply(msg);
            // Sent on _atomicHttp. Only the status is checked and the response body is ignored, so
            // success here means a 2xx status and nothing more.
            using (HttpResponseMessage resp = await _atomicHttp.SendAsync(msg).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        /// <summary>
        /// Reads a bare JSON number into an int. Because int cannot be null, a JSON null body
        /// throws JsonException here rather than returning zero.
        /// </summary>
        public async Task<int> ObtenerNumero(int codempresa)
        {
            using (HttpResponseMessage resp = await _http.GetAsync($"api/arqueo/obtener-numero?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// System.Text.Json parses the JSON string into a DateTime. A trailing Z gives a UTC value,
        /// an explicit offset is converted to local time, and a value with neither stays
        /// Unspecified, so the Kind returned follows what the server writes.
        /// </summary>
        public async Task<DateTime> FechaServidor()
        {
            using (HttpResponseMessage resp = await _http.GetAsync("api/arqueo/fecha-servidor").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<DateTime>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Dates are sent in the round-trip "o" form, which keeps full tick precision plus a Z or
        /// an offset for UTC or local values, so the server receives the exact instant the caller
        /// holds rather than a culture-formatted string.
        /// </summary>
        public async Task<decimal> SaldoBaseAnterior(string sucursal, DateTime fecha, int codempresa)
        {
            // EscapeDataString is needed on the date as well as the text: the "o" form holds
            // colons and, for local values, a + offset, and an unescaped + in a query string is
            // commonly decoded as a space. A null sucursal is sent as an empty value, not omitted.
            using (HttpResponseMessage resp = await _http.GetAsync($"api/arqueo/saldo-base-anterior?sucursal={Uri.EscapeDataString(sucursal ?? "")}&fecha={Uri.EscapeDataString(fecha.ToString("o"))}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<decimal>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Only codempresa is sent and no count, so how many rows come back is decided by the
        /// server; a null body becomes an empty ArqueoTablaDto.
        /// </summary>
        public async Task<ArqueoTablaDto> Obtener100ultimos(int codempresa)
        {
            using (HttpResponseMessage resp = await _http.GetAsync($"api/arqueo/obtener-100-ultimos?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return (await resp.Content.ReadFromJsonAsync<ArqueoTablaDto>().ConfigureAwait(false)) ?? new ArqueoTablaDto();
            }
        }

        /// <summary>
        /// Sends the full timestamp of fecha, including the time of day, unlike the
        /// dia-no-registrado queries, which strip the time and send only yyyy-MM-dd.
        /// </summary>
        public async Task<ArqueoTablaDto> ArqueosDiarios(string sucursal, DateTime fecha, int codempresa)
        {
            using (HttpResponseMessage resp = await _http.GetAsync($"api/arqueo/arqueos-diarios?sucursal={Uri.EscapeDataString(sucursal ?? "")}&fecha={Uri.EscapeDataString(fecha.ToString("o"))}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return (await resp.Content.ReadFromJsonAsync<ArqueoTablaDto>().ConfigureAwait(false)) ?? new ArqueoTablaDto();
            }
        }

        /// <summary>
        /// The query keys appear in the order fecha, usuario, codempresa, and each value is paired
        /// with its key, so the keys are what carry meaning on the wire.
        /// </summary>
        public async Task<ArqueoTablaDto> EstadoArqueo(DateTime fecha, string usuario, int codempresa)
        {
            using (HttpResponseMessage resp = await _http.GetAsync($"api/arqueo/estado-arqueo?fecha={Uri.EscapeDataString(fecha.ToString("o"))}&usuario={Uri.EscapeDataString(usuario ?? "")}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return (await resp.Content.ReadFromJsonAsync<ArqueoTablaDto>().ConfigureAwait(false)) ?? new ArqueoTablaDto();
            }
        }

        /// <summary>
        /// The query keys are literal text, so renaming a C# parameter changes nothing on the wire,
        /// while editing a key such as resividoG or aprovadoG changes what the server receives. The
        /// four int flags are sent exactly as given.
        /// </summary>
        public async Task<ArqueoTablaDto> RecorrerArqueos(DateTime fecha, DateTime fecha1, string supervisor, int revisadoS, int enviadoS, int resividoG, int aprovadoG, int codempresa, string sucursal)
        {
            using (HttpResponseMessage resp = await _http.GetAsync($"api/arqueo/recorrer-arqueos?fecha={Uri.EscapeDataString(fecha.ToString("o"))}&fecha1={Uri.EscapeDataString(fecha1.ToString("o"))}&supervisor={Uri.EscapeDataString(supervisor ?? "")}&revisadoS={revisadoS}&enviadoS={enviadoS}&resividoG={resividoG}&aprovadoG={aprovadoG}&codempresa={codempresa}&sucursal={Uri.EscapeDataString(sucursal ?? "")}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return (await resp.Content.ReadFromJsonAsync<ArqueoTablaDto>().ConfigureAwait(false)) ?? new ArqueoTablaDto();
            }
        }

        /// <summary>
        /// The two sucursal values travel as separate keys, sucursal and sucursal2; each is escaped
        /// independently and becomes an empty value when null, while saldos is sent as a plain
        /// integer.
        /// </summary>
        public async Task<ArqueoTablaDto> CuentasPendientes(DateTime fecha1, DateTime fecha2, int codempresa, string sucursal, string sucursal2, int saldos)
        {
            using (HttpResponseMessage resp = await _http.GetAsync($"api/arqueo/cuentas-pendientes?fecha1={Uri.EscapeDataString(fecha1.ToString("o"))}&fecha2={Uri.EscapeDataString(fecha2.ToString("o"))}&codempresa={codempresa}&sucursal={Uri.EscapeDataString(sucursal ?? "")}&sucursal2={Uri.EscapeDataString(sucursal2 ?? "")}&saldos={saldos}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return (await resp.Content.ReadFromJsonAsync<ArqueoTablaDto>().ConfigureAwait(false)) ?? new ArqueoTablaDto();
            }
        }

        /// <summary>
        /// A date range sent as two round-trip timestamps plus empresa and sucursal; Diferencias
        /// builds the same query and differs only in route.
        /// </summary>
        public async Task<ArqueoTablaDto> Provisiones(DateTime fecha1, DateTime fecha2, int codempresa, string sucursal)
        {
            using (HttpResponseMessage resp = await _http.GetAsync($"api/arqueo/provisiones?fecha1={Uri.EscapeDataString(fecha1.ToString("o"))}&fecha2={Uri.EscapeDataString(fecha2.ToString("o"))}&codempresa={codempresa}&sucursal={Uri.EscapeDataString(sucursal ?? "")}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return (await resp.Content.ReadFromJsonAsync<ArqueoTablaDto>().ConfigureAwait(false)) ?? new ArqueoTablaDto();
            }
        }

        /// <summary>
        /// Unlike CuentasPendientes, only one sucursal accompanies the date range, and no saldos
        /// flag is sent.
        /// </summary>
        public async Task<ArqueoTablaDto> Diferencias(DateTime fecha1, DateTime fecha2, int codempresa, string sucursal)
        {
            using (HttpResponseMessage resp = await _http.GetAsync($"api/arqueo/diferencias?fecha1={Uri.EscapeDataString(fecha1.ToString("o"))}&fecha2={Uri.EscapeDataString(fecha2.ToString("o"))}&codempresa={codempresa}&sucursal={Uri.EscapeDataString(sucursal ?? "")}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return (await resp.Content.ReadFromJsonAsync<ArqueoTablaDto>().ConfigureAwait(false)) ?? new ArqueoTablaDto();
            }
        }

        /// <summary>
        /// Takes a single date rather than a range, and its full timestamp is sent, so two calls on
        /// the same day at different times produce different requests.
        /// </summary>
        public async Task<ArqueoTablaDto> Respuestas(DateTime fecha, int codempresa, string sucursal)
        {
            using (HttpResponseMessage resp = await _http.GetAsync($"api/arqueo/respuestas?fecha={Uri.EscapeDataString(fecha.ToString("o"))}&codempresa={codempresa}&sucursal={Uri.EscapeDataString(sucursal ?? "")}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return (await resp.Content.ReadFromJsonAsync<ArqueoTablaDto>().ConfigureAwait(false)) ?? new ArqueoTablaDto();
            }
        }

        /// <summary>
        /// Returns an int read from the body; as with ObtenerNumero, a JSON null throws rather than
        /// yielding zero.
        /// </summary>
        public async Task<int> UltimoArqueoReportado(int codempresa)
        {
            using (HttpResponseMessage resp = await _http.GetAsync($"api/arqueo/ultimo-reportado?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Same request and reading logic as UltimoArqueoReportado; only the route differs.
        /// </summary>
        public async Task<int> UltimoArqueoPrestamo(int codempresa)
        {
            using (HttpResponseMessage resp = await _http.GetAsync($"api/arqueo/ultimo-prestamo?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// No date is sent here, only sucursal and empresa, so the server alone decides which
        /// period the rows cover.
        /// </summary>
        public async Task<ArqueoTablaDto> VentaDeposito(string sucursal, int codempresa)
        {
            using (HttpResponseMessage resp = await _http.GetAsync($"api/arqueo/venta-deposito?sucursal={Uri.EscapeDataString(sucursal ?? "")}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return (await resp.Content.ReadFromJsonAsync<ArqueoTablaDto>().ConfigureAwait(false)) ?? new ArqueoTablaDto();
            }
        }

        public async Task<ArqueoTablaDto> CalcularBaseMultiTurno3(DateTime fecha, int codempresa, string sucursal)
        {
            using (HttpResponseMessage resp = await _http.GetAsync($"api/arqueo/calcular-base-multi-turno3?fecha={Uri.EscapeDataString(fecha.ToString("o"))}&codempresa={codempresa}&sucursal={Uri.EscapeDataString(sucursal ?? "")}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return (await resp.Content.ReadFromJsonAsync<ArqueoTablaDto>().ConfigureAwait(false)) ?? new ArqueoTablaDto();
            }
        }

        /// <summary>
        /// Four-key variant on its own route; it sends neither sucursal nor tipo1, both of which
        /// ObtenerDeducible includes.
        /// </summary>
        public async Task<ArqueoTablaDto> ObtenerDeducibleOLD(string tipoA, string tipo, int codarqueo, int codempresa)
        {
            using (HttpResponseMessage resp = await _http.GetAsync($"api/arqueo/obtener-deducible-old?tipoA={Uri.EscapeDataString(tipoA ?? "")}&tipo={Uri.EscapeDataString(tipo ?? "")}&codarqueo={codarqueo}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return (await resp.Content.ReadFromJsonAsync<ArqueoTablaDto>().ConfigureAwait(false)) ?? new ArqueoTablaDto();
            }
        }

        /// <summary>
        /// ObtenerDeducible, ObtenerPlataformas, ObtenerPlataformasCorrijeAdmin and
        /// ObtenerDeducibleInicial send the same six query keys in the same order and differ only
        /// in route, so the four requests stay alike only if edits are made to all of them.
        /// </summary>
        public async Task<ArqueoTablaDto> ObtenerDeducible(string tipoA, string tipo, int codarqueo, int codempresa, string sucursal, string tipo1)
        {
            using (HttpResponseMessage resp = await _http.GetAsync($"api/arqueo/obtener-deducible?tipoA={Uri.EscapeDataString(tipoA ?? "")}&tipo={Uri.EscapeDataString(tipo ?? "")}&codarqueo={codarqueo}&codempresa={codempresa}&sucursal={Uri.EscapeDataString(sucursal ?? "")}&tipo1={Uri.EscapeDataString(tipo1 ?? "")}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return (await resp.Content.ReadFromJsonAsync<ArqueoTablaDto>().ConfigureAwait(false)) ?? new ArqueoTablaDto();
            }
        }

        public async Task<ArqueoTablaDto> ObtenerPlataformas(string tipoA, string tipo, int codarqueo, int codempresa, string sucursal, string tipo1)
        {
            using (HttpResponseMessage resp = await _http.GetAsync($"api/arqueo/obtener-plataformas?tipoA={Uri.EscapeDataString(tipoA ?? "")}&tipo={Uri.EscapeDataString(tipo ?? "")}&codarqueo={codarqueo}&codempresa={codempresa}&sucursal={Uri.EscapeDataString(sucursal ?? "")}&tipo1={Uri.EscapeDataString(tipo1 ?? "")}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return (await resp.Content.ReadFromJsonAsync<ArqueoTablaDto>().ConfigureAwait(false)) ?? new ArqueoTablaDto();
            }
        }

        public async Task<ArqueoTablaDto> ObtenerPlataformasCorrijeAdmin(string tipoA, string tipo, int codarqueo, int codempresa, string sucursal, string tipo1)
        {
            using (HttpResponseMessage resp = await _http.GetAsync($"api/arqueo/obtener-plataformas-corrije-admin?tipoA={Uri.EscapeDataString(tipoA ?? "")}&tipo={Uri.EscapeDataString(tipo ?? "")}&codarqueo={codarqueo}&codempresa={codempresa}&sucursal={Uri.EscapeDataString(sucursal ?? "")}&tipo1={Uri.EscapeDataString(tipo1 ?? "")}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return (await resp.Content.ReadFromJsonAsync<ArqueoTablaDto>().ConfigureAwait(false)) ?? new ArqueoTablaDto();
            }
        }

        public async Task<ArqueoTablaDto> ObtenerDeducibleInicial(string tipoA, string tipo, int codarqueo, int codempresa, string sucursal, string tipo1)
        {
            using (HttpResponseMessage resp = await _http.GetAsync($"api/arqueo/obtener-deducible-inicial?tipoA={Uri.EscapeDataString(tipoA ?? "")}&tipo={Uri.EscapeDataString(tipo ?? "")}&codarqueo={codarqueo}&codempresa={codempresa}&sucursal={Uri.EscapeDataString(sucursal ?? "")}&tipo1={Uri.EscapeDataString(tipo1 ?? "")}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return (await resp.Content.ReadFromJsonAsync<ArqueoTablaDto>().ConfigureAwait(false)) ?? new ArqueoTablaDto();
            }
        }

        /// <summary>
        /// Sends sucursal before tipoA, the reverse of the key order in the other deducible
        /// queries.
        /// </summary>
        public async Task<ArqueoTablaDto> ObtenerDeducibleN(string sucursal, string tipoA, int codempresa)
        {
            using (HttpResponseMessage resp = await _http.GetAsync($"api/arqueo/obtener-deducible-n?sucursal={Uri.EscapeDataString(sucursal ?? "")}&tipoA={Uri.EscapeDataString(tipoA ?? "")}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return (await resp.Content.ReadFromJsonAsync<ArqueoTablaDto>().ConfigureAwait(false)) ?? new ArqueoTablaDto();
            }
        }

        /// <summary>
        /// Although grouped with the queries, this is a POST with no body: all four values go in
        /// the query string, and the reply is still read as an ArqueoTablaDto.
        /// </summary>
        public async Task<ArqueoTablaDto> BorrarMovimientos(int movimiento, int codempresa, string origen, int nroorigen)
        {
            using (HttpResponseMessage resp = await _http.PostAsync($"api/arqueo/borrar-movimientos?movimiento={movimiento}&codempresa={codempresa}&origen={Uri.EscapeDataString(origen ?? "")}&nroorigen={nroorigen}", null).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return (await resp.Content.ReadFromJsonAsync<ArqueoTablaDto>().ConfigureAwait(false)) ?? new ArqueoTablaDto();
            }
        }

        /// <summary>
        /// POST with both values in the query and a table read back. ActualizarSaldoCajaVoid posts
        /// the same two values to a different route and discards the body.
        /// </summary>
        public async Task<ArqueoTablaDto> ActualizarSaldoCaja(string caja, int codempresa)
        {
            using (HttpResponseMessage resp = await _http.PostAsync($"api/arqueo/actualizar-saldo-caja?caja={Uri.EscapeDataString(caja ?? "")}&codempresa={codempresa}", null).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return (await resp.Content.ReadFromJsonAsync<ArqueoTablaDto>().ConfigureAwait(false)) ?? new ArqueoTablaDto();
            }
        }

        /// <summary>
        /// GET counterpart of ActualizarSaldoCaja, using identical query keys.
        /// </summary>
        public async Task<ArqueoTablaDto> ConsultarSaldoCaja(string caja, int codempresa)
        {
            using (HttpResponseMessage resp = await _http.GetAsync($"api/arqueo/consultar-saldo-caja?caja={Uri.EscapeDataString(caja ?? "")}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return (await resp.Content.ReadFromJsonAsync<ArqueoTablaDto>().ConfigureAwait(false)) ?? new ArqueoTablaDto();
            }
        }

        #endregion

        #region comandos

        /// <summary>
        /// Serializes input as the JSON body with no null substitute, unlike the atomic methods, so
        /// a null input is posted as JSON null.
        /// </summary>
        public async Task Agregar(ArqueoAgregarInputDto input)
        {
            using (HttpResponseMessage resp = await _http.PostAsJsonAsync("api/arqueo/agregar", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task ActualizarObservacionMontos(ArqueoActualizarObservacionMontosInputDto input)
        {
            using (HttpResponseMessage resp = await _http.PostAsJsonAsync("api/arqueo/actualizar-observacion-montos", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        /// <summary>
        /// Posts to its own route with a different DTO type from ActualizarObservacionMontos; the
        /// two share no code, so changing one leaves the other as it is.
        /// </summary>
        public async Task ActualizarObservacionMontosCorreccion(ArqueoActualizarObservacionMontosCorreccionInputDto input)
        {
            using (HttpResponseMessage resp = await _http.PostAsJsonAsync("api/arqueo/actualizar-observacion-montos-correccion", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        /// <summary>
        /// Command with no body. sucursalP is escaped and sent as an empty value when null, and
        /// only the status is checked.
        /// </summary>
        public async Task ActualizaSucursalPrestamo(string sucursalP, int codarqueo, int codempresa)
        {
            using (HttpResponseMessage resp = await _http.PostAsync($"api/arqueo/actualiza-sucursal-prestamo?sucursalP={Uri.EscapeDataString(sucursalP ?? "")}&codarqueo={codarqueo}&codempresa={codempresa}", null).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task ActualizaSucursalPrestamoDevuelto(int codarqueo, int codempresa)
        {
            using (HttpResponseMessage resp = await _http.PostAsync($"api/arqueo/actualiza-sucursal-prestamo-devuelto?codarqueo={codarqueo}&codempresa={codempresa}", null).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        /// <summary>
        /// valija is an int and goes into the query unescaped, alongside codarqueo and codempresa.
        /// </summary>
        public async Task ActualizaValija(int valija, int codarqueo, int codempresa)
        {
            using (HttpResponseMessage resp = await _http.PostAsync($"api/arqueo/actualiza-valija?valija={valija}&codarqueo={codarqueo}&codempresa={codempresa}", null).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task ActualizarObservacion(ArqueoActualizarObservacionInputDto input)
        {
            using (HttpResponseMessage resp = await _http.PostAsJsonAsync("api/arqueo/actualizar-observacion", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        /// <summary>
        /// Solicita al servidor el recalculo del arqueo.
        /// </summary>
        public async Task CalcularArqueo(int codarqueo, int codempresa)
        {
            // Only triggers the recalculation and returns once a success status arrives; no
            // figures are read back, so any updated values have to be fetched with a separate
            // query.
            using (HttpResponseMessage resp = await _http.PostAsync($"api/arqueo/calcular-arqueo?codarqueo={codarqueo}&codempresa={codempresa}", null).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task AgregarReportado(ArqueoAgregarReportadoInputDto input)
        {
            using (HttpResponseMessage resp = await _http.PostAsJsonAsync("api/arqueo/agregar-reportado", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task AgregarPrestamo(ArqueoAgregarPrestamoInputDto input)
        {
            using (HttpResponseMessage resp = await _http.PostAsJsonAsync("api/arqueo/agregar-prestamo", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        /// <summary>
        /// The query key is Estado with a capital E, taken from the literal text of the route
        /// string, not from the parameter name.
        /// </summary>
        public async Task AprobarArqueo(string supervisor, int Estado, int codarqueo, int codempresa)
        {
            using (HttpResponseMessage resp = await _http.PostAsync($"api/arqueo/aprobar-arqueo?supervisor={Uri.EscapeDataString(supervisor ?? "")}&Estado={Estado}&codarqueo={codarqueo}&codempresa={codempresa}", null).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task AnularPorRobo(int Estado, int codarqueo, int codempresa)
        {
            using (HttpResponseMessage resp = await _http.PostAsync($"api/arqueo/anular-por-robo?Estado={Estado}&codarqueo={codarqueo}&codempresa={codempresa}", null).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        /// <summary>
        /// depositado is sent as the integer it is given; supervisor is escaped and replaced by an
        /// empty value when null.
        /// </summary>
        public async Task ActualizarDepositoBase(string supervisor, int depositado, int codarqueo, int codempresa)
        {
            using (HttpResponseMessage resp = await _http.PostAsync($"api/arqueo/actualizar-deposito-base?supervisor={Uri.EscapeDataString(supervisor ?? "")}&depositado={depositado}&codarqueo={codarqueo}&codempresa={codempresa}", null).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        /// <summary>
        /// The origin and destination sucursal strings are escaped independently, so a character
        /// such as &amp; in either cannot bleed into the other key.
        /// </summary>
        public async Task MovimientoCajaPrestamo(int transaccion, int codempresa, string sucursalOrigen, string sucursalDestino)
        {
            using (HttpResponseMessage resp = await _http.PostAsync($"api/arqueo/movimiento-caja-prestamo?transaccion={transaccion}&codempresa={codempresa}&sucursalOrigen={Uri.EscapeDataString(sucursalOrigen ?? "")}&sucursalDestino={Uri.EscapeDataString(sucursalDestino ?? "")}", null).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task MovimientoCajaRestarDeducibles(int codempresa, int arqueo, string tipo1)
        {
            using (HttpResponseMessage resp = await _http.PostAsync($"api/arqueo/movimiento-caja-restar-deducibles?codempresa={codempresa}&arqueo={arqueo}&tipo1={Uri.EscapeDataString(tipo1 ?? "")}", null).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task AgregarSobresAdministracion(int codrevision, int codempresa)
        {
            using (HttpResponseMessage resp = await _http.PostAsync($"api/arqueo/agregar-sobres-administracion?codrevision={codrevision}&codempresa={codempresa}", null).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        /// <summary>
        /// Decimals are formatted with InvariantCulture so the separator is always a dot. For
        /// example, 1500.75 is sent as 1500.75, whereas under a culture that writes decimal commas
        /// the default ToString would produce 1500,75.
        /// </summary>
        public async Task AgregarPrestamoCacino(int arqueo, int codempresa, decimal prestamo, decimal casino_negativo)
        {
            using (HttpResponseMessage resp = await _http.PostAsync($"api/arqueo/agregar-prestamo-cacino?arqueo={arqueo}&codempresa={codempresa}&prestamo={prestamo.ToString(System.Globalization.CultureInfo.InvariantCulture)}&casino_negativo={casino_negativo.ToString(System.Globalization.CultureInfo.InvariantCulture)}", null).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task AgregarReferenciaDeposito(ArqueoAgregarReferenciaDepositoInputDto input)
        {
            using (HttpResponseMessage resp = await _http.PostAsJsonAsync("api/arqueo/agregar-referencia-deposito", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task MovimientoCajaDepositoABase(int transaccion, int codempresa, string sucursalOrigen)
        {
            using (HttpResponseMessage resp = await _http.PostAsync($"api/arqueo/movimiento-caja-deposito-a-base?transaccion={transaccion}&codempresa={codempresa}&sucursalOrigen={Uri.EscapeDataString(sucursalOrigen ?? "")}", null).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        /// <summary>
        /// valor is formatted invariantly, as in AgregarPrestamoCacino, so the amount is the same
        /// text whatever the thread's culture.
        /// </summary>
        public async Task MovimientoCajaDepositoABaseAdministracion(int transaccion, int codempresa, string sucursalOrigen, decimal valor)
        {
            using (HttpResponseMessage resp = await _http.PostAsync($"api/arqueo/movimiento-caja-deposito-a-base-administracion?transaccion={transaccion}&codempresa={codempresa}&sucursalOrigen={Uri.EscapeDataString(sucursalOrigen ?? "")}&valor={valor.ToString(System.Globalization.CultureInfo.InvariantCulture)}", null).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        /// <summary>
        /// Same query layout as MovimientoCajaDepositoABaseAdministracion, posted to the venta
        /// route.
        /// </summary>
        public async Task MovimientoCajaDepositoVentaAdministracion(int transaccion, int codempresa, string sucursalOrigen, decimal valor)
        {
            using (HttpResponseMessage resp = await _http.PostAsync($"api/arqueo/movimiento-caja-deposito-venta-administracion?transaccion={transaccion}&codempresa={codempresa}&sucursalOrigen={Uri.EscapeDataString(sucursalOrigen ?? "")}&valor={valor.ToString(System.Globalization.CultureInfo.InvariantCulture)}", null).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task AgregarDeducible(ArqueoAgregarDeducibleInputDto input)
        {
            using (HttpResponseMessage resp = await _http.PostAsJsonAsync("api/arqueo/agregar-deducible", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        /// <summary>
        /// saldo uses invariant formatting; codigo and tipo2 are escaped, so values containing
        /// spaces, &amp; or = cannot split into extra query parameters.
        /// </summary>
        public async Task ModificarDeducible(int codarqueo, int codempresa, string codigo, string tipo2, decimal saldo)
        {
            using (HttpResponseMessage resp = await _http.PostAsync($"api/arqueo/modificar-deducible?codarqueo={codarqueo}&codempresa={codempresa}&codigo={Uri.EscapeDataString(codigo ?? "")}&tipo2={Uri.EscapeDataString(tipo2 ?? "")}&saldo={saldo.ToString(System.Globalization.CultureInfo.InvariantCulture)}", null).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        /// <summary>
        /// Both text filters are escaped, and a null tipo or tipo2 is sent as the key followed by
        /// nothing, rather than being left out of the query.
        /// </summary>
        public async Task BorrarDetallesAux(string tipo, string tipo2, int codarqueo, int codempresa)
        {
            using (HttpResponseMessage resp = await _http.PostAsync($"api/arqueo/borrar-detalles-aux?tipo={Uri.EscapeDataString(tipo ?? "")}&tipo2={Uri.EscapeDataString(tipo2 ?? "")}&codarqueo={codarqueo}&codempresa={codempresa}", null).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task BorrarDetallesAux3(int codarqueo, int codempresa)
        {
            using (HttpResponseMessage resp = await _http.PostAsync($"api/arqueo/borrar-detalles-aux3?codarqueo={codarqueo}&codempresa={codempresa}", null).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task EliminaMovimientosCajaDeducibles(int codempresa, int codarqueo)
        {
            using (HttpResponseMessage resp = await _http.PostAsync($"api/arqueo/elimina-movimientos-caja-deducibles?codempresa={codempresa}&codarqueo={codarqueo}", null).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        /// <summary>
        /// Counterpart of ActualizarSaldoCaja that puts codempresa before caja in the query and
        /// discards the response body.
        /// </summary>
        public async Task ActualizarSaldoCajaVoid(int codempresa, string caja)
        {
            using (HttpResponseMessage resp = await _http.PostAsync($"api/arqueo/actualizar-saldo-caja-void?codempresa={codempresa}&caja={Uri.EscapeDataString(caja ?? "")}", null).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        #endregion

        #region Atomicas

        /// <summary>
        /// Uses the same hand-built, Apply-marked POST on _atomicHttp as CerrarArqueoAtomico, but
        /// reads a result DTO back.
        /// </summary>
        public async Task<ArqueoAbrirAtomicoResultDto> AbrirCajaAtomico(ArqueoAbrirAtomicoInputDto input)
        {
            var msg = new HttpRequestMessage(HttpMethod.Post, "api/arqueo/abrir-caja-atomico")
            {
                Content = JsonContent.Create(input ?? new ArqueoAbrirAtomicoInputDto())
            };
            IdempotencyKeyHelper.Apply(msg);
            using (HttpResponseMessage resp = await _atomicHttp.SendAsync(msg).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A JSON null reply becomes an empty result DTO; a non-2xx status has already
                // thrown before this read.
                return (await resp.Content.ReadFromJsonAsync<ArqueoAbrirAtomicoResultDto>().ConfigureAwait(false))
                       ?? new ArqueoAbrirAtomicoResultDto();
            }
        }

        /// <summary>
        /// Same pattern as AbrirCajaAtomico on the guardar-inicial route, with its own input and
        /// result types.
        /// </summary>
        public async Task<ArqueoGuardarInicialAtomicoResultDto> GuardarInicialAtomico(ArqueoGuardarInicialAtomicoInputDto input)
        {
            var msg = new HttpRequestMessage(HttpMethod.Post, "api/arqueo/guardar-inicial-atomico")
            {
                Content = JsonContent.Create(input ?? new ArqueoGuardarInicialAtomicoInputDto())
            };
            IdempotencyKeyHelper.Apply(msg);
            using (HttpResponseMessage resp = await _atomicHttp.SendAsync(msg).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return (await resp.Content.ReadFromJsonAsync<ArqueoGuardarInicialAtomicoResultDto>().ConfigureAwait(false))
                       ?? new ArqueoGuardarInicialAtomicoResultDto();
            }
        }

        public async Task<ArqueoAperturaPlataformaAtomicoResultDto> AperturaPlataformaAtomico(ArqueoAperturaPlataformaAtomicoInputDto input)
        {
            var msg = new HttpRequestMessage(HttpMethod.Post, "api/arqueo/apertura-plataforma-atomico")
            {
                Content = JsonContent.Create(input ?? new ArqueoAperturaPlataformaAtomicoInputDto())
            };
            IdempotencyKeyHelper.Apply(msg);
            using (HttpResponseMessage resp = await _atomicHttp.SendAsync(msg).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return (await resp.Content.ReadFromJsonAsync<ArqueoAperturaPlataformaAtomicoResultDto>().ConfigureAwait(false))
                       ?? new ArqueoAperturaPlataformaAtomicoResultDto();
            }
        }

        /// <summary>
        /// Same hand-built idempotent POST; the input is replaced with an empty DTO when null, so
        /// the server always receives an object body.
        /// </summary>
        public async Task<ArqueoEliminarCierreAtomicoResultDto> EliminarCierreAtomico(ArqueoEliminarCierreAtomicoInputDto input)
        {
            var msg = new HttpRequestMessage(HttpMethod.Post, "api/arqueo/eliminar-cierre-atomico")
            {
                Content = JsonContent.Create(input ?? new ArqueoEliminarCierreAtomicoInputDto())
            };
            IdempotencyKeyHelper.Apply(msg);
            using (HttpResponseMessage resp = await _atomicHttp.SendAsync(msg).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return (await resp.Content.ReadFromJsonAsync<ArqueoEliminarCierreAtomicoResultDto>().ConfigureAwait(false))
                       ?? new ArqueoEliminarCierreAtomicoResultDto();
            }
        }

        /// <summary>
        /// Confirmed atomic posts go through DurableHttpPostClient rather than SendAsync. It
        /// receives the atomic client, the route, the input and the trailing numbers 1, 400, 409
        /// and 422, which are passed along unchanged.
        /// </summary>
        public async Task<ArqueoDepositoDiarioAtomicoResultDto> DepositoDiarioAtomico(ArqueoDepositoDiarioAtomicoInputDto input)
        {
            // A null input is replaced before posting, so the durable client and the key fallback
            // below both work on a real object.
            input = input ?? new ArqueoDepositoDiarioAtomicoInputDto();
            var result = await _durable.PostForConfirmedResultAsync<ArqueoDepositoDiarioAtomicoResultDto>(
                _atomicHttp, "api/arqueo/deposito-diario-atomico", input, 1, 400, 409, 422).ConfigureAwait(false);
            // When the returned result has no key (blank or whitespace counts as none), the
            // input's key is copied in. If the input's key is also blank, the result keeps its own
            // value.
            if (string.IsNullOrWhiteSpace(result.IdempotencyKey))
                result.IdempotencyKey = input.IdempotencyKey;
            return result;
        }

        /// <summary>
        /// Same durable pattern and trailing numbers as DepositoDiarioAtomico; only the route and
        /// the DTO types differ.
        /// </summary>
        public async Task<ArqueoReportarAtomicoResultDto> ReportarAtomico(ArqueoReportarAtomicoInputDto input)
        {
            input = input ?? new ArqueoReportarAtomicoInputDto();
            var result = await _durable.PostForConfirmedResultAsync<ArqueoReportarAtomicoResultDto>(
                _atomicHttp, "api/arqueo/reportar-atomico", input, 1, 400, 409, 422).ConfigureAwait(false);
            if (string.IsNullOrWhiteSpace(result.IdempotencyKey))
                result.IdempotencyKey = input.IdempotencyKey;
            return result;
        }

        public async Task<ArqueoPrestamoAtomicoResultDto> PrestamoAtomico(ArqueoPrestamoAtomicoInputDto input)
        {
            input = input ?? new ArqueoPrestamoAtomicoInputDto();
            var result = await _durable.PostForConfirmedResultAsync<ArqueoPrestamoAtomicoResultDto>(
                _atomicHttp, "api/arqueo/prestamo-atomico", input, 1, 400, 409, 422).ConfigureAwait(false);
            if (string.IsNullOrWhiteSpace(result.IdempotencyKey))
                result.IdempotencyKey = input.IdempotencyKey;
            return result;
        }

        public async Task<ArqueoDepositoBaseAtomicoResultDto> DepositoBaseAtomico(ArqueoDepositoBaseAtomicoInputDto input)
        {
            input = input ?? new ArqueoDepositoBaseAtomicoInputDto();
            var result = await _durable.PostForConfirmedResultAsync<ArqueoDepositoBaseAtomicoResultDto>(
                _atomicHttp, "api/arqueo/deposito-base-atomico", input, 1, 400, 409, 422).ConfigureAwait(false);
            if (string.IsNullOrWhiteSpace(result.IdempotencyKey))
                result.IdempotencyKey = input.IdempotencyKey;
            return result;
        }

        /// <summary>
        /// Passes 403 in addition to the numbers used by the deposit, report and loan posts. The
        /// lote posts and the dia-no-registrado durable posts share this longer list.
        /// </summary>
        public async Task<ArqueoAprobarLoteResultDto> AprobarLoteAtomico(ArqueoAprobarLoteInputDto input)
        {
            input = input ?? new ArqueoAprobarLoteInputDto();
            var result = await _durable.PostForConfirmedResultAsync<ArqueoAprobarLoteResultDto>(
                _atomicHttp, "api/arqueo/aprobar-lote-atomico", input, 1, 400, 403, 409, 422).ConfigureAwait(false);
            // For example, a reply whose key is only spaces is overwritten with the input's key,
            // while a reply with any non-blank key keeps it even if it differs from the input's.
            if (string.IsNullOrWhiteSpace(result.IdempotencyKey))
                result.IdempotencyKey = input.IdempotencyKey;
            return result;
        }

        public async Task<ArqueoRoboLoteResultDto> AnularPorRoboLoteAtomico(ArqueoRoboLoteInputDto input)
        {
            input = input ?? new ArqueoRoboLoteInputDto();
            var result = await _durable.PostForConfirmedResultAsync<ArqueoRoboLoteResultDto>(
                _atomicHttp, "api/arqueo/anular-robo-lote-atomico", input, 1, 400, 403, 409, 422).ConfigureAwait(false);
            if (string.IsNullOrWhiteSpace(result.IdempotencyKey))
                result.IdempotencyKey = input.IdempotencyKey;
            return result;
        }

        public async Task<ArqueoTablaDto> DiaNoRegistradoPlataformasPrevias(int codempresa, string sucursal, DateTime fecha)
        {
            // The dia-no-registrado queries drop the time with fecha.Date and format it as
            // yyyy-MM-dd in InvariantCulture. The text is therefore a Gregorian date with Western
            // digits whatever the thread's culture, and calls at different times on one day send
            // the same value.
            using (HttpResponseMessage resp = await _http.GetAsync(
                $"api/arqueo/dia-no-registrado/plataformas-previas?codempresa={codempresa}&sucursal={Uri.EscapeDataString(sucursal ?? "")}&fecha={Uri.EscapeDataString(fecha.Date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture))}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return (await resp.Content.ReadFromJsonAsync<ArqueoTablaDto>().ConfigureAwait(false)) ?? new ArqueoTablaDto();
            }
        }

        /// <summary>
        /// vendedor and usuario travel as separate escaped keys, and the date is sent as a bare
        /// day, as in the dia-no-registrado queries.
        /// </summary>
        public async Task<ArqueoTablaDto> UltimosDocumentosDia(int codempresa, string sucursal, string vendedor, string usuario, DateTime fecha)
        {
            using (HttpResponseMessage resp = await _http.GetAsync(
                $"api/arqueo/ultimos-documentos-dia?codempresa={codempresa}&sucursal={Uri.EscapeDataString(sucursal ?? "")}&vendedor={Uri.EscapeDataString(vendedor ?? "")}&usuario={Uri.EscapeDataString(usuario ?? "")}&fecha={Uri.EscapeDataString(fecha.Date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture))}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return (await resp.Content.ReadFromJsonAsync<ArqueoTablaDto>().ConfigureAwait(false)) ?? new ArqueoTablaDto();
            }
        }

        /// <summary>
        /// Both desde and hasta are cut to their date, so only whole days reach the server, and any
        /// time component the caller sets is lost.
        /// </summary>
        public async Task<ArqueoTablaDto> DiaNoRegistradoArqueos(int codempresa, string sucursal, DateTime desde, DateTime hasta)
        {
            using (HttpResponseMessage resp = await _http.GetAsync(
                $"api/arqueo/dia-no-registrado/arqueos?codempresa={codempresa}&sucursal={Uri.EscapeDataString(sucursal ?? "")}&desde={Uri.EscapeDataString(desde.Date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture))}&hasta={Uri.EscapeDataString(hasta.Date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture))}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return (await resp.Content.ReadFromJsonAsync<ArqueoTablaDto>().ConfigureAwait(false)) ?? new ArqueoTablaDto();
            }
        }

        /// <summary>
        /// Reads a decimal from the body with the same bare-day date format; a JSON null body
        /// throws rather than returning zero.
        /// </summary>
        public async Task<decimal> DiaNoRegistradoSaldoBase(int codempresa, string sucursal, DateTime fecha)
        {
            using (HttpResponseMessage resp = await _http.GetAsync(
                $"api/arqueo/dia-no-registrado/saldo-base?codempresa={codempresa}&sucursal={Uri.EscapeDataString(sucursal ?? "")}&fecha={Uri.EscapeDataString(fecha.Date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture))}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<decimal>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Durable confirmed post with the list that includes 403; its result falls back to the
        /// input's idempotency key like the other durable calls.
        /// </summary>
        public async Task<ArqueoDiaNoRegistradoResultDto> DiaNoRegistradoApertura(ArqueoDiaNoRegistradoAperturaInputDto input)
        {
            input = input ?? new ArqueoDiaNoRegistradoAperturaInputDto();
            var result = await _durable.PostForConfirmedResultAsync<ArqueoDiaNoRegistradoResultDto>(
                _atomicHttp, "api/arqueo/dia-no-registrado/apertura", input, 1, 400, 403, 409, 422).ConfigureAwait(false);
            if (string.IsNullOrWhiteSpace(result.IdempotencyKey))
                result.IdempotencyKey = input.IdempotencyKey;
            return result;
        }

        /// <summary>
        /// Returns the same ArqueoDiaNoRegistradoResultDto type as the apertura call, so both
        /// operations report through the same fields.
        /// </summary>
        public async Task<ArqueoDiaNoRegistradoResultDto> DiaNoRegistradoRecalcular(ArqueoDiaNoRegistradoRecalcularInputDto input)
        {
            input = input ?? new ArqueoDiaNoRegistradoRecalcularInputDto();
            var result = await _durable.PostForConfirmedResultAsync<ArqueoDiaNoRegistradoResultDto>(
                _atomicHttp, "api/arqueo/dia-no-registrado/recalcular", input, 1, 400, 403, 409, 422).ConfigureAwait(false);
            if (string.IsNullOrWhiteSpace(result.IdempotencyKey))
                result.IdempotencyKey = input.IdempotencyKey;
            return result;
        }

        /// <summary>
        /// The method is named Guardar but posts to cerrar-pronostico-atomico, using the shorter
        /// list without 403.
        /// </summary>
        public async Task<ArqueoCierrePronosticoAtomicoResultDto> GuardarCierrePronosticoAtomico(ArqueoCierrePronosticoAtomicoInputDto input)
        {
            input = input ?? new ArqueoCierrePronosticoAtomicoInputDto();
            var result = await _durable.PostForConfirmedResultAsync<ArqueoCierrePronosticoAtomicoResultDto>(
                _atomicHttp, "api/arqueo/cerrar-pronostico-atomico", input, 1, 400, 409, 422).ConfigureAwait(false);
            if (string.IsNullOrWhiteSpace(result.IdempotencyKey))
                result.IdempotencyKey = input.IdempotencyKey;
            return result;
        }

        #endregion
    }
}
