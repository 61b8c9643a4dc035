/*
 * Calls the caja-chica cierre and movimiento endpoints over HTTP to implement
 * ICajaChicaOperacionBService. Read operations build query strings and go through GetAsync on the
 * first HttpClient, which throws on a non-success status and deserializes the JSON body. Write
 * operations post through a DurableHttpPostClient on the second HttpClient. That durable client
 * wraps the DurableHttpOperationStore given to the constructor. ConfirmarAplicacionDurable passes
 * a key back to the same durable client through MarkApplied. All state is set once in the
 * constructor and never reassigned.
 */
namespace Entidades.Client.CajaChicaCircuitos.B
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Net.Http;
    using System.Net.Http.Json;
    using System.Threading.Tasks;
    using Entidades.Client.Outbox;
    using Entidades.Contracts.CajaChicaCircuitos;
    using Entidades.Contracts.CajaChicaCircuitos.B;

    public class CajaChicaOperacionBApiClient : ICajaChicaOperacionBService
    {
        private readonly HttpClient _http;
        private readonly HttpClient _atomicHttp;
        private readonly DurableHttpPostClient _post;

        /// <summary>
        /// The parameterless constructor wires the shared HttpFactory clients and a new
        /// DurableHttpOperationStore, so each instance built this way gets its own store object.
        /// </summary>
        public CajaChicaOperacionBApiClient()
            : this(HttpFactory.Instance, HttpFactory.LongInstance, new DurableHttpOperationStore())
        {
        }

        public CajaChicaOperacionBApiClient(
            HttpClient http, HttpClient atomicHttp, DurableHttpOperationStore operaciones)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _atomicHttp = atomicHttp ?? throw new ArgumentNullException(nameof(atomicHttp));
            // The store is wrapped here, so the POST helper belongs to this instance only; a null
            // store is rejected before the wrapper is built.
            _post = new DurableHttpPostClient(
                operaciones ?? throw new ArgumentNullException(nameof(operaciones)));
        }

        public Task<List<CajaChicaCierreDto>> ListarCierresAsync(int codempresa, string codcaja)
        {
            return GetAsync<List<CajaChicaCierreDto>>(
                "api/caja-chica/cierres/listar?codempresa=" + codempresa + "&codcaja=" + Q(codcaja));
        }

        public Task<CajaChicaCierreDto> PrevisualizarCierreAsync(int codempresa, string codcaja, DateTime fechaCorte)
        {
            return GetAsync<CajaChicaCierreDto>(
                "api/caja-chica/cierres/previsualizar?codempresa=" + codempresa + "&codcaja=" + Q(codcaja)
                + "&fechaCorte=" + fechaCorte.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
        }

        public async Task<CajaChicaCierreResultDto> RegistrarCierreAsync(CajaChicaCierreRegistrarInputDto input)
        {
            // A null input is replaced with an empty DTO rather than rejected, which leaves
            // validation to the server. The trailing numbers go unchanged to the durable client,
            // which decides how they are handled. ReabrirCierreAsync and CompletarSustentoAsync
            // follow the same pattern.
            return await _post.PostForConfirmedResultAsync<CajaChicaCierreResultDto>(
                _atomicHttp, "api/caja-chica/cierres/registrar", input ?? new CajaChicaCierreRegistrarInputDto(),
                1, 400, 403, 409, 422)
                .ConfigureAwait(false);
        }

        public async Task<CajaChicaCierreResultDto> ReabrirCierreAsync(CajaChicaCierreReabrirInputDto input)
        {
            return await _post.PostForConfirmedResultAsync<CajaChicaCierreResultDto>(
                _atomicHttp, "api/caja-chica/cierres/reabrir", input ?? new CajaChicaCierreReabrirInputDto(),
                1, 400, 403, 409, 422)
                .ConfigureAwait(false);
        }

        public Task<CajaChicaMovimientoClasificacionDto> ObtenerClasificacionAsync(int codempresa, int codmovimiento)
        {
            return GetAsync<CajaChicaMovimientoClasificacionDto>(
                "api/caja-chica/movimientos/clasificacion?codempresa=" + codempresa
                + "&codmovimiento=" + codmovimiento);
        }

        public async Task<CajaChicaSustentoCompletarResultDto> CompletarSustentoAsync(
            CajaChicaSustentoCompletarInputDto input)
        {
            return await _post.PostForConfirmedResultAsync<CajaChicaSustentoCompletarResultDto>(
                _atomicHttp, "api/caja-chica/movimientos/sustento/completar",
                input ?? new CajaChicaSustentoCompletarInputDto(),
                1, 400, 403, 409, 422)
                .ConfigureAwait(false);
        }

        public bool ConfirmarAplicacionDurable(string idempotencyKey)
        {
            return _post.MarkApplied(idempotencyKey);
        }

        private async Task<T> GetAsync<T>(string ruta)
        {
            using (var respuesta = await _http.GetAsync(ruta).ConfigureAwait(false))
            {
                // Any non-success status throws HttpRequestException before the body is read; a
                // body of JSON null yields null for reference types.
                respuesta.EnsureSuccessStatusCode();
                return await respuesta.Content.ReadFromJsonAsync<T>().ConfigureAwait(false);
            }
        }

        private static string Q(string valor)
        {
            return System.Uri.EscapeDataString(valor ?? "");
        }
    }
}
