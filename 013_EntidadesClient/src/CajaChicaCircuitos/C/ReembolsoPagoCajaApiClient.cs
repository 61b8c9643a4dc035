/*
 * Calls the caja-chica reimbursement payment endpoints. The two lookups GET through the first
 * HttpClient. When the response body deserializes to null, they return a DTO with Code
 * "SIN_RESPUESTA" instead of null. Authorization, payment and annulment POST through the injected
 * DurableHttpPostClient on the second HttpClient, all with the same EstadosNegocio list. Each of
 * them then copies the input's IdempotencyKey into the result when the server left it blank, so
 * the caller can hand the result's key to MarcarAplicada afterwards.
 */
namespace Entidades.Client.CajaChicaCircuitos.C
{
    using System.Net.Http;
    using System.Net.Http.Json;
    using System.Threading.Tasks;
    using Entidades.Contracts.CajaChicaCircuitos.C;

    public class ReembolsoPagoCajaApiClient
    {
        /// <summary>
        /// This list is shared by every POST in this class and passed to the durable client
        /// unchanged; being static, a change to it affects all instances.
        /// </summary>
        private static readonly int[] EstadosNegocio = { 400, 403, 409, 410, 422 };
        private readonly HttpClient _http;
        private readonly HttpClient _atomicHttp;
        private readonly DurableHttpPostClient _durable;

        /// <summary>
        /// The default wiring uses the shared HttpFactory clients and a new DurableHttpPostClient
        /// for each instance.
        /// </summary>
        public ReembolsoPagoCajaApiClient()
            : this(HttpFactory.Instance, HttpFactory.LongInstance, new DurableHttpPostClient())
        {
        }

        public ReembolsoPagoCajaApiClient(HttpClient http, HttpClient atomicHttp, DurableHttpPostClient durable)
        {
            _http = http ?? throw new System.ArgumentNullException(nameof(http));
            _atomicHttp = atomicHttp ?? throw new System.ArgumentNullException(nameof(atomicHttp));
            _durable = durable ?? throw new System.ArgumentNullException(nameof(durable));
        }

        public async Task<ReembolsoCajasPagadorasResultDto> CajasPagadorasAsync(int codempresa)
        {
            var ruta = "api/reembolso/caja-chica/cajas-pagadoras?codempresa=" + codempresa;
            using (var resp = await _http.GetAsync(ruta).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                var dto = await resp.Content
                    .ReadFromJsonAsync<ReembolsoCajasPagadorasResultDto>().ConfigureAwait(false);
                // A null deserialization result, such as a body of JSON null, becomes an error
                // DTO, so callers check Code rather than null; non-success statuses still throw
                // from EnsureSuccessStatusCode.
                return dto ?? new ReembolsoCajasPagadorasResultDto
                    { Code = "SIN_RESPUESTA", Error = "Sin respuesta del servidor." };
            }
        }

        public async Task<ReembolsoEvaluacionPagoDto> EvaluarPagoAsync(
            int codempresa, int codreembolso, string codcaja)
        {
            var ruta = "api/reembolso/caja-chica/evaluar-pago?codempresa=" + codempresa
                + "&codreembolso=" + codreembolso + "&codcaja=" + System.Uri.EscapeDataString(codcaja ?? "");
            using (var resp = await _http.GetAsync(ruta).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                var dto = await resp.Content
                    .ReadFromJsonAsync<ReembolsoEvaluacionPagoDto>().ConfigureAwait(false);
                return dto ?? new ReembolsoEvaluacionPagoDto
                    { Code = "SIN_RESPUESTA", Error = "Sin respuesta del servidor." };
            }
        }

        public async Task<ReembolsoAutorizarPagoResultDto> AutorizarPagoAsync(ReembolsoAutorizarPagoInputDto input)
        {
            // A null input is rejected here, unlike in the B client, because the input's key is
            // read after the call.
            if (input == null) throw new System.ArgumentNullException(nameof(input));
            // This call uses PostForResultAsync, not the confirmed variant used by PagarAsync and
            // AnularPagoAsync, and it passes no leading numeric argument.
            var result = await _durable.PostForResultAsync<ReembolsoAutorizarPagoResultDto>(
                _atomicHttp, "api/reembolso/caja-chica/autorizar-pago", input, EstadosNegocio)
                .ConfigureAwait(false);
            // Falls back to the key the caller sent. For example, a result whose IdempotencyKey is
            // "  " takes input.IdempotencyKey, so MarcarAplicada can be called with the result's
            // key.
            if (string.IsNullOrWhiteSpace(result.IdempotencyKey))
                result.IdempotencyKey = input.IdempotencyKey;
            return result;
        }

        public async Task<ReembolsoPagoCajaAtomicoResultDto> PagarAsync(ReembolsoPagoCajaAtomicoInputDto input)
        {
            if (input == null) throw new System.ArgumentNullException(nameof(input));
            var result = await _durable.PostForConfirmedResultAsync<ReembolsoPagoCajaAtomicoResultDto>(
                _atomicHttp, "api/reembolso/pagar-caja-atomico", input, 1, EstadosNegocio)
                .ConfigureAwait(false);
            if (string.IsNullOrWhiteSpace(result.IdempotencyKey))
                result.IdempotencyKey = input.IdempotencyKey;
            return result;
        }

        public async Task<ReembolsoAnularPagoCajaResultDto> AnularPagoAsync(ReembolsoAnularPagoCajaInputDto input)
        {
            if (input == null) throw new System.ArgumentNullException(nameof(input));
            var result = await _durable.PostForConfirmedResultAsync<ReembolsoAnularPagoCajaResultDto>(
                _atomicHttp, "api/reembolso/anular-pago-caja-atomico", input,
                1, EstadosNegocio).ConfigureAwait(false);
            if (string.IsNullOrWhiteSpace(result.IdempotencyKey))
                result.IdempotencyKey = input.IdempotencyKey;
            return result;
        }

        public bool MarcarAplicada(string idempotencyKey)
        {
            // A null or blank key returns false without touching the durable client; any other key
            // returns the durable client's answer as is.
            return !string.IsNullOrWhiteSpace(idempotencyKey) && _durable.MarkApplied(idempotencyKey);
        }
    }
}
