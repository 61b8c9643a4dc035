/*
 * Forwards the employee exit and settlement service calls to an HTTP API. Query methods POST the
 * input as JSON through `_http`; the PDF method uses GET. They throw on a non-success status and
 * replace a null response body with an empty table or list. Every state-changing call goes through
 * `PostAtomicoAsync`, which passes the request to the durable post client together with
 * `_atomicHttp`. That helper turns a null outcome into a failure result. A null input is replaced
 * by a new default DTO before sending, so the server gets an empty object rather than JSON null.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System.Net.Http.Json;

namespace Entidades.Client
{
    // -------------------------------------------------------------------------
    //  Cliente HTTP que implementa IRhEmpleadoSalidaService.
    // -------------------------------------------------------------------------
    public class RhEmpleadoSalidaApiClient : IRhEmpleadoSalidaService
    {
        /// <summary>
        /// Used for queries and the PDF download. With the single-client constructor it is also the
        /// client passed for atomic operations.
        /// </summary>
        private readonly HttpClient _http;            // consultas / PDF
        /// <summary>
        /// Passed only to the durable client in `PostAtomicoAsync`. The default constructor fills
        /// it with `HttpFactory.LongInstance`, a different client from the query one.
        /// </summary>
        private readonly HttpClient _atomicHttp;      // operaciones atomicas
        /// <summary>
        /// The same instance serves both the atomic posts and `MarkApplied`, so both see whatever
        /// state it keeps.
        /// </summary>
        private readonly DurableHttpPostClient _durable;

        /// <summary>
        /// The default wiring uses the shared factory clients and a fresh durable client for each
        /// API client instance.
        /// </summary>
        public RhEmpleadoSalidaApiClient() : this(HttpFactory.Instance, HttpFactory.LongInstance, new DurableHttpPostClient()) { }
        /// <summary>
        /// One client serves both queries and atomic operations. A new durable client is still
        /// created.
        /// </summary>
        public RhEmpleadoSalidaApiClient(HttpClient http)
            : this(http, http, new DurableHttpPostClient())
        {
        }
        /// <summary>
        /// Throws `ArgumentNullException` for any null dependency, so none of the three fields is
        /// ever null after construction.
        /// </summary>
        public RhEmpleadoSalidaApiClient(HttpClient http, HttpClient atomicHttp, DurableHttpPostClient durable)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _atomicHttp = atomicHttp ?? throw new ArgumentNullException(nameof(atomicHttp));
            _durable = durable ?? throw new ArgumentNullException(nameof(durable));
        }
        /// <summary>
        /// Passes the operation id straight to the durable client and returns its answer unchanged.
        /// </summary>
        public bool MarkApplied(string operationId) => _durable.MarkApplied(operationId);

        /// <summary>
        /// Does not call the server directly; the request goes through `PostAtomicoAsync`, like the
        /// other `*-atomico` endpoints.
        /// </summary>
        public async Task<RhEmpleadoSalidaOperacionResultDto> Registrar(RegistrarSalidaInputDto input) =>
            await PostAtomicoAsync("api/rh-empleado-salida/registrar-atomico", input ?? new RegistrarSalidaInputDto()).ConfigureAwait(false);
        public async Task<RhEmpleadoSalidaOperacionResultDto> Anular(AnularSalidaInputDto input) =>
            await PostAtomicoAsync("api/rh-empleado-salida/anular-atomico", input ?? new AnularSalidaInputDto()).ConfigureAwait(false);

        /// <summary>
        /// A non-2xx status throws `HttpRequestException` from `EnsureSuccessStatusCode`. A 2xx
        /// response whose body is the JSON literal null returns an empty `RhEmpleadoSalidaTablaDto`
        /// instead of null.
        /// </summary>
        public async Task<RhEmpleadoSalidaTablaDto> Historial(SalidaPorEmpleadoInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/rh-empleado-salida/historial", input ?? new SalidaPorEmpleadoInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RhEmpleadoSalidaTablaDto>().ConfigureAwait(false) ?? new RhEmpleadoSalidaTablaDto();
        }

        /// <summary>
        /// Calculates through the query client only. Persisting the result is the separate atomic
        /// `GuardarFiniquito` call.
        /// </summary>
        public async Task<RhEmpleadoSalidaTablaDto> CalcularFiniquito(CalcularFiniquitoInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/rh-empleado-salida/calcular-finiquito", input ?? new CalcularFiniquitoInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RhEmpleadoSalidaTablaDto>().ConfigureAwait(false) ?? new RhEmpleadoSalidaTablaDto();
        }
        public async Task<RhEmpleadoSalidaOperacionResultDto> GuardarFiniquito(GuardarFiniquitoInputDto input) =>
            await PostAtomicoAsync("api/rh-empleado-salida/guardar-finiquito-atomico", input ?? new GuardarFiniquitoInputDto()).ConfigureAwait(false);

        public async Task<RhEmpleadoSalidaTablaDto> FiniquitosPorEmpleado(SalidaPorEmpleadoInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/rh-empleado-salida/finiquitos-por-empleado", input ?? new SalidaPorEmpleadoInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RhEmpleadoSalidaTablaDto>().ConfigureAwait(false) ?? new RhEmpleadoSalidaTablaDto();
        }

        public async Task<RhEmpleadoSalidaTablaDto> VerificarCuentas(VerificarCuentasFiniquitoInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/rh-empleado-salida/verificar-cuentas", input ?? new VerificarCuentasFiniquitoInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RhEmpleadoSalidaTablaDto>().ConfigureAwait(false) ?? new RhEmpleadoSalidaTablaDto();
        }

        public async Task<RhEmpleadoSalidaOperacionResultDto> Contabilizar(ContabilizarFiniquitoInputDto input) =>
            await PostAtomicoAsync("api/rh-empleado-salida/contabilizar-atomico", input ?? new ContabilizarFiniquitoInputDto()).ConfigureAwait(false);
        public async Task<RhEmpleadoSalidaOperacionResultDto> AnularContabilizacion(AnularContabilizacionInputDto input) =>
            await PostAtomicoAsync("api/rh-empleado-salida/anular-contabilizacion-atomico", input ?? new AnularContabilizacionInputDto()).ConfigureAwait(false);

        /// <summary>
        /// Returns an empty list, not null, when the body deserializes to null.
        /// </summary>
        public async Task<List<RhFiniquitoSustentoDto>> Sustento(FiniquitoSustentoInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/rh-empleado-salida/sustento", input ?? new FiniquitoSustentoInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<RhFiniquitoSustentoDto>>().ConfigureAwait(false) ?? new List<RhFiniquitoSustentoDto>();
        }
        /// <summary>
        /// The company code goes in the query string and the settlement id in the path. For
        /// example, codempresa 3 and idfiniquito 15 request
        /// `api/rh-empleado-salida/finiquito/15/pdf?codempresa=3`. The raw response bytes are
        /// returned without checking the content type.
        /// </summary>
        public async Task<byte[]> HojaPdf(int codempresa, int idfiniquito)
        {
            using var resp = await _http.GetAsync($"api/rh-empleado-salida/finiquito/{idfiniquito}/pdf?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
        }

        public async Task<RhEmpleadoSalidaOperacionResultDto> ContabilizarSinPago(ContabilizarSinPagoFiniquitoInputDto input) =>
            await PostAtomicoAsync("api/rh-empleado-salida/contabilizar-sin-pago-atomico", input ?? new ContabilizarSinPagoFiniquitoInputDto()).ConfigureAwait(false);

        public async Task<RhEmpleadoSalidaOperacionResultDto> RegistrarPago(RegistrarPagoFiniquitoInputDto input) =>
            await PostAtomicoAsync("api/rh-empleado-salida/registrar-pago-atomico", input ?? new RegistrarPagoFiniquitoInputDto()).ConfigureAwait(false);
        public async Task<RhEmpleadoSalidaOperacionResultDto> AnularPago(AnularPagoFiniquitoInputDto input) =>
            await PostAtomicoAsync("api/rh-empleado-salida/anular-pago-atomico", input ?? new AnularPagoFiniquitoInputDto()).ConfigureAwait(false);

        /// <summary>
        /// Like `Alertas` and `PorPagar`, this method falls back to an empty list when the body is
        /// null.
        /// </summary>
        public async Task<List<RhFiniquitoPagoDto>> Pagos(FiniquitoIdInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/rh-empleado-salida/pagos", input ?? new FiniquitoIdInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<RhFiniquitoPagoDto>>().ConfigureAwait(false) ?? new List<RhFiniquitoPagoDto>();
        }
        public async Task<List<RhFiniquitoLineaDto>> Alertas(FiniquitoIdInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/rh-empleado-salida/alertas", input ?? new FiniquitoIdInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<RhFiniquitoLineaDto>>().ConfigureAwait(false) ?? new List<RhFiniquitoLineaDto>();
        }
        public async Task<List<RhFiniquitoPorPagarDto>> PorPagar(FiniquitosPorPagarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/rh-empleado-salida/por-pagar", input ?? new FiniquitosPorPagarInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<RhFiniquitoPorPagarDto>>().ConfigureAwait(false) ?? new List<RhFiniquitoPorPagarDto>();
        }

        /// <summary>
        /// The only path for state-changing operations. A null from the durable client becomes a
        /// result with `Success` false and a message, so callers can test `Success` instead of
        /// checking for null.
        /// </summary>
        private async Task<RhEmpleadoSalidaOperacionResultDto> PostAtomicoAsync(string path, object input)
        {
            // The numeric arguments are passed unchanged to `PostForConfirmedResultAsync`, and
            // their meaning is defined there.
            var result = await _durable.PostForConfirmedResultAsync<RhEmpleadoSalidaOperacionResultDto>(
                _atomicHttp, path, input, 1, 400, 409, 422).ConfigureAwait(false);
            return result ?? new RhEmpleadoSalidaOperacionResultDto { Success = false, Mensaje = "El servidor no devolvio un resultado util." };
        }
    }
}
