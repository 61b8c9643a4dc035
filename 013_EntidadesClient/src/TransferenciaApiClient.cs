/*
 * Wraps the transfer HTTP API behind ITransferenciaService and mirrors the requisition client.
 * Reads and simple writes go straight through _http as GETs or POSTs on "api/transferencia/..."
 * routes. Delete, void and process become action DTOs posted through the shared _durable client.
 * Two further durable calls, batch-operation modification and detail confirmation, also go through
 * _durable on _http. The atomic add posts through _atomicHttp, and its stored payload can later be
 * marked applied or fetched for resumption by company.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class TransferenciaApiClient : ITransferenciaService
    {
        /// <summary>
        /// These three go through the client HttpFactory.GuardadoPara builds from _http.
        /// ModificarOpLoteAtomicoAsync just below passes _http itself.
        /// </summary>
        public Task<InventoryMutationResultDto> EliminarAtomicoAsync(InventoryDocumentActionDto input) => _durable.PostAsync<InventoryMutationResultDto>(HttpFactory.GuardadoPara(_http), "api/transferencia/eliminar-atomico", input);
        public Task<InventoryMutationResultDto> AnularAtomicoAsync(InventoryDocumentActionDto input) => _durable.PostAsync<InventoryMutationResultDto>(HttpFactory.GuardadoPara(_http), "api/transferencia/anular-atomico", input);
        public Task<InventoryMutationResultDto> ProcesarAtomicoAsync(InventoryDocumentActionDto input) => _durable.PostAsync<InventoryMutationResultDto>(HttpFactory.GuardadoPara(_http), "api/transferencia/procesar-atomico", input);

        /// <summary>
        /// Goes through the durable client with plain _http, and its result DTO is returned to the
        /// caller rather than discarded.
        /// </summary>
        public Task<InventoryMutationResultDto> ModificarOpLoteAtomicoAsync(TransferenciaModificarOpLoteInputDto input)
            => _durable.PostAsync<InventoryMutationResultDto>(_http, "api/transferencia/modificar-op-lote-atomico", input);
        private readonly HttpClient _http;
        /// <summary>
        /// Used only by AgregarTransferenciaAtomicoAsync.
        /// </summary>
        private readonly HttpClient _atomicHttp;
        private readonly InventoryDurableHttpPostClient _durable;

        /// <summary>
        /// Passing a client sets both _http and _atomicHttp to that same instance. With null,
        /// ordinary calls use HttpFactory.Instance and the atomic add uses
        /// HttpFactory.LongInstance.
        /// </summary>
        public TransferenciaApiClient(HttpClient http = null, InventoryDurableHttpPostClient durable = null) : this(http ?? HttpFactory.Instance, http ?? HttpFactory.LongInstance, durable) { }
        /// <summary>
        /// Neither client may be null. Omitting durable gives this instance its own
        /// InventoryDurableHttpPostClient.
        /// </summary>
        public TransferenciaApiClient(HttpClient http, HttpClient atomicHttp, InventoryDurableHttpPostClient durable = null)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _atomicHttp = atomicHttp ?? throw new ArgumentNullException(nameof(atomicHttp));
            _durable = durable ?? new InventoryDurableHttpPostClient();
        }

        public async Task<TransferenciaDto> Top1Async(int codtransferencia, int codempresa)
        {
            var r = await _http.GetAsync(
                $"api/transferencia/top1?codtransferencia={codtransferencia}&codempresa={codempresa}").ConfigureAwait(false);
            // A 404 or 400 returns null, while other failure statuses throw. A successful response
            // whose body is JSON null also returns null.
            if (r.StatusCode == HttpStatusCode.NotFound || r.StatusCode == HttpStatusCode.BadRequest) return null;
            r.EnsureSuccessStatusCode();
            return await r.Content.ReadFromJsonAsync<TransferenciaDto>().ConfigureAwait(false);
        }

        /// <summary>
        /// Returns a generic table rather than a TransferenciaDto. As a GetFromJsonAsync call, it
        /// throws on 404 instead of returning null.
        /// </summary>
        public async Task<GalvefenTablaDto> Top1ParaGuiaAsync(int codtransfer, int codempresa)
            => await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/transferencia/top1-para-guia?codtransfer={codtransfer}&codempresa={codempresa}").ConfigureAwait(false);

        public async Task<int> CantRegAsync(int codempresa)
            => await _http.GetFromJsonAsync<int>($"api/transferencia/cant-reg?codempresa={codempresa}").ConfigureAwait(false);

        public async Task<GalvefenTablaDto> ObtenerTodosCriterio2Async(int codempresa)
            => await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/transferencia/obtener-todos-criterio2?codempresa={codempresa}").ConfigureAwait(false);

        /// <summary>
        /// Unlike the requisition client, this paged read sends only the company, with no page
        /// number or page size.
        /// </summary>
        public async Task<GalvefenTablaDto> ObtenerTodosPaginadoAsync(int codempresa)
            => await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/transferencia/obtener-todos-paginado?codempresa={codempresa}").ConfigureAwait(false);

        /// <summary>
        /// The query string is built from concatenated interpolated pieces. Each free-text part is
        /// escaped with a null fallback because EscapeDataString rejects null.
        /// </summary>
        public async Task<TransferenciaPaginadoBusquedaResultDto> ObtenerTodosPaginadoBusquedaAsync(
            string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina)
            => await _http.GetFromJsonAsync<TransferenciaPaginadoBusquedaResultDto>(
                $"api/transferencia/obtener-paginado-busqueda?" +
                $"strsql={Uri.EscapeDataString(strsql ?? "")}&" +
                $"strsql2={Uri.EscapeDataString(strsql2 ?? "")}&" +
                $"codempresa={codempresa}&paginasolicitada={paginasolicitada}&registrospagina={registrospagina}").ConfigureAwait(false);

        public async Task<TransferenciaPosicionDto> ObtenerPosicionAsync(
            int codtransferencia, int codempresa, int registrospagina)
            => await _http.GetFromJsonAsync<TransferenciaPosicionDto>(
                $"api/transferencia/obtener-posicion?codtransferencia={codtransferencia}&codempresa={codempresa}&registrospagina={registrospagina}").ConfigureAwait(false);

        public async Task<bool> ExisteRegAsync(int codtransferencia, int codempresa)
            => await _http.GetFromJsonAsync<bool>(
                $"api/transferencia/existe?codtransferencia={codtransferencia}&codempresa={codempresa}").ConfigureAwait(false);

        public async Task AgregarAsync(TransferenciaDto input)
        {
            var resp = await _http.PostAsJsonAsync("api/transferencia/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<int> ObtenerNumeroAsync(int codempresa)
            => await _http.GetFromJsonAsync<int>($"api/transferencia/obtener-numero?codempresa={codempresa}").ConfigureAwait(false);

        public async Task<GalvefenTablaDto> ObtenerTodosCriterioAsync(string criterio, int codempresa)
            => await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/transferencia/obtener-todos-criterio?criterio={Uri.EscapeDataString(criterio ?? "")}&codempresa={codempresa}").ConfigureAwait(false);

        public async Task ModificarAsync(TransferenciaDto input)
        {
            var resp = await _http.PostAsJsonAsync("api/transferencia/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Each of these wrappers builds an action DTO with a fixed verb: "ELIMINAR" here, then
        /// "ANULAR" and "PROCESAR". Each awaits the matching atomic call and drops its result.
        /// </summary>
        public async Task EliminarAsync(int codtransferencia, int codempresa)
            => await EliminarAtomicoAsync(InventoryClientActions.Create(codtransferencia, codempresa, "ELIMINAR")).ConfigureAwait(false);

        public async Task AnularTransferenciaAsync(int codtransferencia, int codempresa)
            => await AnularAtomicoAsync(InventoryClientActions.Create(codtransferencia, codempresa, "ANULAR")).ConfigureAwait(false);

        /// <summary>
        /// The status travels in the query string and the POST has no body. Only the response
        /// status is checked.
        /// </summary>
        public async Task UpdateAsync(string status, int codtransferencia, int codempresa)
        {
            var resp = await _http.PostAsync(
                $"api/transferencia/update-status?status={Uri.EscapeDataString(status ?? "")}" +
                $"&codtransferencia={codtransferencia}&codempresa={codempresa}",
                null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Null warehouse names are sent as empty strings. The using block disposes the response
        /// once its body has been read.
        /// </summary>
        public async Task<GalvefenTablaDto> TransferenciaAutomaticaAsync(
            string bodegaori, string bodegades, int codempresa, int dias)
        {
            using (var resp = await _http.PostAsJsonAsync("api/transferencia/transferencia-automatica",
                new TransferenciaAutomaticaInputDto
                {
                    bodegaori   = bodegaori ?? "",
                    bodegades   = bodegades ?? "",
                    codempresa  = codempresa,
                    dias        = dias
                }).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A JSON null body is turned into an empty GalvefenTablaDto, so callers never get
                // null from this method.
                return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false)
                       ?? new GalvefenTablaDto();
            }
        }

        public async Task ProcesarTransferenciaAsync(int codtransferencia, int codempresa)
            => await ProcesarAtomicoAsync(InventoryClientActions.Create(codtransferencia, codempresa, "PROCESAR")).ConfigureAwait(false);

        /// <summary>
        /// A null input is replaced by an empty confirmation DTO, then posted through _durable on
        /// _http, and the resulting table is returned.
        /// </summary>
        public async Task<GalvefenTablaDto> ConfirmarTransferenciaDetAsync(TransferenciaConfirmarDetalleInputDto input)
            => await _durable.PostAsync<GalvefenTablaDto>(_http, "api/transferencia/confirmar-detalle", input ?? new TransferenciaConfirmarDetalleInputDto()).ConfigureAwait(false);

        /// <summary>
        /// A null input becomes an empty TransferenciaAtomicoInputDto. This is the only call using
        /// _atomicHttp and PostForConfirmedResultAsync.
        /// </summary>
        public async Task<TransferenciaAtomicoResultDto> AgregarTransferenciaAtomicoAsync(TransferenciaAtomicoInputDto input)
            => await _durable.PostForConfirmedResultAsync<TransferenciaAtomicoResultDto>(_atomicHttp, "api/transferencia/agregar-atomico", input ?? new TransferenciaAtomicoInputDto()).ConfigureAwait(false);
        public bool ConfirmarAplicacionAtomica(string idempotencyKey) => _durable.MarkApplied(idempotencyKey);
        /// <summary>
        /// The stored payload is looked up under the same "agregar-atomico" route string used for
        /// posting, filtered to entries whose Codempresa equals the argument.
        /// </summary>
        public bool TryRecuperarGuardadoAtomico(int codempresa, out TransferenciaAtomicoInputDto input)
            => _durable.TryGetResumablePayload<TransferenciaAtomicoInputDto>("api/transferencia/agregar-atomico", value => value.Codempresa == codempresa, out input);
    }
}
