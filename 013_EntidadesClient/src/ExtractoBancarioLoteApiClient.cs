/*
 * HTTP implementation of the statement-batch service contract against the extracto-bancario-lote
 * API routes. Reads use plain GET or POST with EnsureSuccessStatusCode. The atomic save and atomic
 * cancel go through DurableHttpPostClient, passing the statuses 400, 404, 409 and 422 along with
 * the request. Before a save is posted, its JSON size is measured against a 32 MiB ceiling. The
 * two old header/detail operations now return faulted tasks.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>Implementacion HTTP de <see cref="IExtractoBancarioLoteService"/>.</summary>
    public class ExtractoBancarioLoteApiClient : IExtractoBancarioLoteService
    {
        private readonly HttpClient _http;
        private readonly DurableHttpPostClient _durable;
        /// <summary>
        /// The parameterless constructor uses HttpFactory.LongInstance and a new
        /// DurableHttpPostClient. The other constructors let callers supply their own.
        /// </summary>
        public ExtractoBancarioLoteApiClient() : this(HttpFactory.LongInstance, new DurableHttpPostClient()) { }
        public ExtractoBancarioLoteApiClient(HttpClient http)
            : this(http, new DurableHttpPostClient())
        { }
        public ExtractoBancarioLoteApiClient(HttpClient http, DurableHttpPostClient durable)
        {
            // Both dependencies are required. A null client fails at construction rather than on
            // the first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _durable = durable ?? throw new ArgumentNullException(nameof(durable));
        }

        /// <summary>
        /// Returns a faulted task instead of throwing. Callers see the NotSupportedException only
        /// when they await the result.
        /// </summary>
        [Obsolete("Ruta insegura deshabilitada. Use GuardarLoteAtomico.")]
        public Task<CrearLoteResultDto> CrearLote(CrearLoteInputDto input)
            => Task.FromException<CrearLoteResultDto>(new NotSupportedException(
                "CrearLote fue retirado porque podia dejar cabeceras huerfanas. Use GuardarLoteAtomico."));

        [Obsolete("Ruta insegura deshabilitada. Use GuardarLoteAtomico.")]
        public Task AgregarDetalleBatch(AgregarDetalleBatchInputDto input)
            => Task.FromException(new NotSupportedException(
                "AgregarDetalleBatch fue retirado porque no era atomico. Use GuardarLoteAtomico."));

        /// <summary>
        /// A null input becomes an empty DTO, so the size check and the POST always have a body to
        /// work with.
        /// </summary>
        public async Task<GuardarLoteExtractoResultDto> GuardarLoteAtomico(GuardarLoteExtractoInputDto input)
        {
            input = input ?? new GuardarLoteExtractoInputDto();
            // Runs before any network call. An oversized batch fails locally with
            // InvalidOperationException and sends nothing.
            EnsurePayloadWithinLimit(input);

            // El POST idempotente podia resolverse en el servidor mientras la conexion
            // local moria al leer la respuesta. Reintento con el MISMO cuerpo/clave en
            // cualquier fallo de red/proxy/timeout; errores de negocio 4xx no reintentan.
            var result = await _durable.PostForResultAsync<GuardarLoteExtractoResultDto>(
                _http, "api/extracto-bancario-lote/guardar-atomico", input,
                400, 404, 409, 422).ConfigureAwait(false);
            // Overwrites the key on the result with the one that was sent. The caller always gets
            // back the key used for this exact body.
            result.IdempotencyKey = input.IdempotencyKey;
            return result;
        }

        /// <summary>
        /// Account and hash are URL-escaped and null becomes empty. A non-2xx reply throws
        /// HttpRequestException, and the body is read as a JSON boolean.
        /// </summary>
        public async Task<bool> ExisteArchivoHash(int codempresa, string codctabco, string hasharchivo)
        {
            using var resp = await _http.GetAsync(
                $"api/extracto-bancario-lote/existe-archivo-hash?codempresa={codempresa}&codctabco={Uri.EscapeDataString(codctabco ?? "")}&hasharchivo={Uri.EscapeDataString(hasharchivo ?? "")}"
            ).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<ExtractoBancarioLoteTablaDto> ObtenerLotes(ObtenerLotesFiltroDto filtro)
        {
            using var resp = await _http.PostAsJsonAsync(
                "api/extracto-bancario-lote/obtener-lotes", filtro ?? new ObtenerLotesFiltroDto()
            ).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // An empty or null JSON body becomes an empty table DTO, so callers never receive
            // null.
            return await resp.Content.ReadFromJsonAsync<ExtractoBancarioLoteTablaDto>().ConfigureAwait(false)
                   ?? new ExtractoBancarioLoteTablaDto();
        }

        public async Task<ExtractoBancarioLoteTablaDto> ObtenerDetalleLote(int codlote, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/extracto-bancario-lote/obtener-detalle-lote?codlote={codlote}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ExtractoBancarioLoteTablaDto>().ConfigureAwait(false)
                   ?? new ExtractoBancarioLoteTablaDto();
        }

        public async Task<AnularLoteExtractoResultDto> AnularLoteAtomico(AnularLoteExtractoInputDto input)
        {
            input = input ?? new AnularLoteExtractoInputDto();
            // Anular ya es idempotente por IdempotencyKey: un reintento ante perdida de
            // red devuelve el recibo de la misma operacion sin volver a aplicar efectos.
            var result = await _durable.PostForResultAsync<AnularLoteExtractoResultDto>(
                _http, "api/extracto-bancario-lote/anular-lote-atomico", input,
                400, 404, 409, 422).ConfigureAwait(false);
            result.IdempotencyKey = input.IdempotencyKey;
            return result;
        }

        /// <summary>
        /// Wraps AnularLoteAtomico without an idempotency key and converts Success false into an
        /// exception.
        /// </summary>
        [Obsolete("Use AnularLoteAtomico para conservar idempotencia y auditoria TX1.")]
        public async Task AnularLote(int codlote, int codempresa)
        {
            var result = await AnularLoteAtomico(new AnularLoteExtractoInputDto
            {
                codlote = codlote,
                codempresa = codempresa
            }).ConfigureAwait(false);
            if (!result.Success)
                throw new InvalidOperationException(result.Error ?? "No se pudo anular el lote de extracto.");
        }

        private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);

        private static void EnsurePayloadWithinLimit(GuardarLoteExtractoInputDto input)
        {
            // Measures the payload with the Web JSON defaults. The raw file bytes serialize as
            // base64, about four bytes per three, so a 24 MiB file alone already reaches the 32
            // MiB limit.
            var bytes = JsonSerializer.SerializeToUtf8Bytes(input, JsonOptions).LongLength;
            // A blank key adds 36 bytes to the measured size. A batch measuring 33,554,400 bytes
            // with no key counts as 33,554,436 and exceeds 33,554,432.
            if (string.IsNullOrWhiteSpace(input.IdempotencyKey)) bytes += 36;
            const long maximo = 32L * 1024 * 1024;
            if (bytes > maximo)
                throw new InvalidOperationException(
                    $"El lote normalizado ocupa {bytes} bytes y supera el limite idempotente de {maximo} bytes. " +
                    "El archivo excede la capacidad de un lote mensual unico.");
        }
    }
}
