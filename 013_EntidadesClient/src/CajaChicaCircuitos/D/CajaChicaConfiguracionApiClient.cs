/*
 * Reads and saves petty-cash configuration over HTTP. GuardarAsync posts the input through a
 * DurableHttpPostClient on the atomic client. ConfirmarAplicacionDurable marks an operation
 * applied by its idempotency key, using the store that the same client holds. Each query does a
 * GET on the plain client, throws on any non-success status, and throws again if the JSON body
 * deserializes to null, so a failed read never reaches the caller as data.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.CajaChicaCircuitos;
using Entidades.Contracts.CajaChicaCircuitos.D;
using Entidades.Client.Outbox;

namespace Entidades.Client.CajaChicaCircuitos.D
{
    // Cliente HTTP de la configuracion y el resumen de caja chica (Juego D). El guardado viaja por el Outbox durable;
    // ConfirmarAplicacionDurable marca la operacion como aplicada.
    public class CajaChicaConfiguracionApiClient : ICajaChicaConfiguracionService
    {
        private readonly HttpClient _http;
        private readonly HttpClient _atomicHttp;
        private readonly DurableHttpPostClient _post;

        /// <summary>
        /// The parameterless constructor wires the shared HttpFactory clients to a new operation
        /// store per instance.
        /// </summary>
        public CajaChicaConfiguracionApiClient() : this(HttpFactory.Instance, HttpFactory.LongInstance, new DurableHttpOperationStore()) { }

        public CajaChicaConfiguracionApiClient(HttpClient http, HttpClient atomicHttp, DurableHttpOperationStore operaciones)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _atomicHttp = atomicHttp ?? throw new ArgumentNullException(nameof(atomicHttp));
            // The operation store is kept only inside the post client, so saves and confirmations
            // share the same store.
            _post = new DurableHttpPostClient(operaciones ?? throw new ArgumentNullException(nameof(operaciones)));
        }

        public async Task<CajaChicaConfiguracionResultDto> GuardarAsync(CajaChicaConfiguracionInputDto input)
        {
            // Null input is rejected before any durable operation is recorded.
            if (input == null) throw new ArgumentNullException(nameof(input));
            return await _post.PostForConfirmedResultAsync<CajaChicaConfiguracionResultDto>(_atomicHttp, "api/caja-chica/configuracion/guardar", input, 1, new int[] { 400 }).ConfigureAwait(false);
        }

        public bool ConfirmarAplicacionDurable(string idempotencyKey)
        {
            return _post.MarkApplied(idempotencyKey);
        }

        // Fail-closed: una consulta que no se pudo entregar o leer por completo nunca se presenta como datos: lanza
        // CajaChicaConsultaException (codigo HTTP + detalle canonico del servidor).
        public async Task<CajaChicaPoliticaDto> ObtenerPoliticaAsync(int codempresa, string codcaja)
        {
            // A null codcaja is sent as an empty escaped value, and codempresa is an int, so it
            // needs no escaping. The using block disposes the response after reading.
            using (HttpResponseMessage respuesta = await _http.GetAsync($"api/caja-chica/configuracion/politica?codempresa={codempresa}&codcaja={Uri.EscapeDataString(codcaja ?? "")}").ConfigureAwait(false))
            {
                // This must run before deserializing, so an error body is never parsed as a DTO.
                // It throws CajaChicaConsultaException with the HTTP code.
                await CajaChicaErrorHttp.AsegurarExitoAsync(respuesta).ConfigureAwait(false);
                CajaChicaPoliticaDto politica = await respuesta.Content.ReadFromJsonAsync<CajaChicaPoliticaDto>().ConfigureAwait(false);
                // A body of literal JSON null yields null here. It is reported as status 200 with
                // an empty code.
                return politica ?? throw new CajaChicaConsultaException(200, "", "Respuesta vacia de la politica de caja.");
            }
        }

        public async Task<System.Collections.Generic.List<CajaChicaResumenMaestroDto>> ObtenerResumenMaestroAsync(int codempresa)
        {
            using (HttpResponseMessage respuesta = await _http.GetAsync($"api/caja-chica/configuracion/resumen-maestro?codempresa={codempresa}").ConfigureAwait(false))
            {
                await CajaChicaErrorHttp.AsegurarExitoAsync(respuesta).ConfigureAwait(false);
                System.Collections.Generic.List<CajaChicaResumenMaestroDto> filas = await respuesta.Content.ReadFromJsonAsync<System.Collections.Generic.List<CajaChicaResumenMaestroDto>>().ConfigureAwait(false);
                // An empty JSON array returns an empty list, and only a null result throws.
                return filas ?? throw new CajaChicaConsultaException(200, "", "Respuesta vacia del resumen de caja chica.");
            }
        }

        public async Task<System.Collections.Generic.List<CajaChicaUsuarioActivoDto>> ListarUsuariosActivosAsync(int codempresa)
        {
            using (HttpResponseMessage respuesta = await _http.GetAsync($"api/caja-chica/configuracion/usuarios-activos?codempresa={codempresa}").ConfigureAwait(false))
            {
                await CajaChicaErrorHttp.AsegurarExitoAsync(respuesta).ConfigureAwait(false);
                System.Collections.Generic.List<CajaChicaUsuarioActivoDto> usuarios = await respuesta.Content.ReadFromJsonAsync<System.Collections.Generic.List<CajaChicaUsuarioActivoDto>>().ConfigureAwait(false);
                // Same rule: [] gives zero users, while null throws.
                return usuarios ?? throw new CajaChicaConsultaException(200, "", "Respuesta vacia de usuarios activos.");
            }
        }
    }
}
