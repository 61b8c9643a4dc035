/*
 * Wraps the caja chica payment-order HTTP endpoints behind IOrdenPagoCajaChicaService.
 * ClasificarAsync is a plain GET: its query string is built from the two integer codes, and the
 * JSON body is read only after a success check. The five write operations all go through PostAsync
 * into one DurableHttpPostClient, which is built around the operation store given at construction.
 * ConfirmarAplicacionDurable passes an idempotency key to that same client's MarkApplied and
 * returns its result.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.CajaChicaCircuitos.A;
using Entidades.Client.Outbox;

namespace Entidades.Client.CajaChicaCircuitos.A
{
    // Cliente de Orden de Pago Caja Chica. La clasificacion usa el cliente HTTP normal;
    // modificar, pagar, revertir, anular y activar usan el cliente HTTP largo y se envian
    // por el canal durable, con un solo intento.
    public class OrdenPagoCajaChicaApiClient : IOrdenPagoCajaChicaService
    {
        /// <summary>
        /// Normal client, used only by ClasificarAsync.
        /// </summary>
        private readonly HttpClient _http;
        /// <summary>
        /// Long client, used by PostAsync for every write operation.
        /// </summary>
        private readonly HttpClient _atomicHttp;
        /// <summary>
        /// Built once in the constructor around the given store; every POST and every MarkApplied
        /// call goes through this single instance.
        /// </summary>
        private readonly DurableHttpPostClient _post;

        /// <summary>
        /// Uses the shared HttpFactory instances and a new DurableHttpOperationStore.
        /// </summary>
        public OrdenPagoCajaChicaApiClient()
            : this(HttpFactory.Instance, HttpFactory.LongInstance, new DurableHttpOperationStore())
        {
        }

        /// <summary>
        /// Each dependency is null-checked, and a null throws ArgumentNullException naming that
        /// parameter.
        /// </summary>
        public OrdenPagoCajaChicaApiClient(HttpClient http, HttpClient atomicHttp, DurableHttpOperationStore operaciones)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _atomicHttp = atomicHttp ?? throw new ArgumentNullException(nameof(atomicHttp));
            _post = new DurableHttpPostClient(operaciones ?? throw new ArgumentNullException(nameof(operaciones)));
        }

        public async Task<OrdenPagoCajaChicaClasificacionDto> ClasificarAsync(int codempresa, int codorden)
        {
            // The integer codes are concatenated directly, so codempresa 1 and codorden 25 give
            // "...clasificar?codempresa=1&codorden=25"; the using block disposes the response
            // after the body is read.
            using (var respuesta = await _http.GetAsync(
                "api/ordenpago/caja-chica/clasificar?codempresa=" + codempresa + "&codorden=" + codorden)
                .ConfigureAwait(false))
            {
                // A non-success status throws here, before the body is read, so an error body is
                // never deserialized into the DTO.
                respuesta.EnsureSuccessStatusCode();
                return await respuesta.Content.ReadFromJsonAsync<OrdenPagoCajaChicaClasificacionDto>()
                    .ConfigureAwait(false);
            }
        }

        public Task<OrdenPagoCajaChicaResultDto> ModificarAsync(OrdenPagoCajaChicaModificarInputDto input)
        {
            // A null input is replaced by a default DTO, so a body is always sent; the four
            // operations below do the same.
            return PostAsync("api/ordenpago/caja-chica/modificar-atomico",
                input ?? new OrdenPagoCajaChicaModificarInputDto());
        }

        public Task<OrdenPagoCajaChicaResultDto> PagarAsync(OrdenPagoCajaChicaOperacionInputDto input)
        {
            return PostAsync("api/ordenpago/caja-chica/pagar",
                input ?? new OrdenPagoCajaChicaOperacionInputDto());
        }

        public Task<OrdenPagoCajaChicaResultDto> RevertirPagoAsync(OrdenPagoCajaChicaOperacionInputDto input)
        {
            return PostAsync("api/ordenpago/caja-chica/revertir-pago",
                input ?? new OrdenPagoCajaChicaOperacionInputDto());
        }

        public Task<OrdenPagoCajaChicaResultDto> AnularAsync(OrdenPagoCajaChicaOperacionInputDto input)
        {
            return PostAsync("api/ordenpago/caja-chica/anular",
                input ?? new OrdenPagoCajaChicaOperacionInputDto());
        }

        public Task<OrdenPagoCajaChicaResultDto> ActivarAsync(OrdenPagoCajaChicaOperacionInputDto input)
        {
            return PostAsync("api/ordenpago/caja-chica/activar",
                input ?? new OrdenPagoCajaChicaOperacionInputDto());
        }

        /// <summary>
        /// Returns whatever MarkApplied reports for the key.
        /// </summary>
        public bool ConfirmarAplicacionDurable(string idempotencyKey) => _post.MarkApplied(idempotencyKey);

        private async Task<OrdenPagoCajaChicaResultDto> PostAsync(string ruta, object input)
        {
            // The attempt count of 1 and the status codes 400, 403, 409 and 422 are fixed here, so
            // all five write operations share them.
            return await _post.PostForConfirmedResultAsync<OrdenPagoCajaChicaResultDto>(
                _atomicHttp,
                ruta,
                input,
                1,
                new[] { 400, 403, 409, 422 }).ConfigureAwait(false);
        }
    }
}
