/*
 * Wraps the requisition HTTP API behind IRequisicionService, turning each operation into a GET or
 * POST against an "api/requisicion/..." route with the arguments placed in the query string or
 * sent as a JSON body. Plain reads and writes go straight through _http. Delete, void and process
 * are built as action DTOs and posted through the shared _durable client. The atomic save posts
 * through _atomicHttp via the same durable client, and that client is also asked to mark a save as
 * applied or to hand back a stored payload to resume, keyed by company.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class RequisicionApiClient : IRequisicionService
    {
        /// <summary>
        /// The three *AtomicoAsync methods post through _durable using whatever client
        /// HttpFactory.GuardadoPara returns for _http, not _atomicHttp. The Eliminar, Anular and
        /// Procesar wrappers further down all funnel into them.
        /// </summary>
        public Task<InventoryMutationResultDto> EliminarAtomicoAsync(InventoryDocumentActionDto input) => _durable.PostAsync<InventoryMutationResultDto>(HttpFactory.GuardadoPara(_http), "api/requisicion/eliminar-atomico", input);
        public Task<InventoryMutationResultDto> AnularAtomicoAsync(InventoryDocumentActionDto input) => _durable.PostAsync<InventoryMutationResultDto>(HttpFactory.GuardadoPara(_http), "api/requisicion/anular-atomico", input);
        public Task<InventoryMutationResultDto> ProcesarAtomicoAsync(InventoryDocumentActionDto input) => _durable.PostAsync<InventoryMutationResultDto>(HttpFactory.GuardadoPara(_http), "api/requisicion/procesar-atomico", input);
        private readonly HttpClient _http;
        /// <summary>
        /// Only AgregarRequisicionAtomica uses this client; every other call goes through _http or
        /// GuardadoPara(_http).
        /// </summary>
        private readonly HttpClient _atomicHttp;
        private readonly InventoryDurableHttpPostClient _durable;

        /// <summary>
        /// A caller-supplied client fills both slots, so _http and _atomicHttp become the same
        /// instance. Only when http is null do the defaults split into HttpFactory.Instance for
        /// ordinary calls and HttpFactory.LongInstance for the atomic save.
        /// </summary>
        public RequisicionApiClient(HttpClient http = null, InventoryDurableHttpPostClient durable = null) : this(http ?? HttpFactory.Instance, http ?? HttpFactory.LongInstance, durable) { }
        /// <summary>
        /// Both clients are mandatory here. A null durable client is replaced by a fresh
        /// InventoryDurableHttpPostClient, so any state it holds belongs to this instance unless
        /// the same durable client is passed to several API clients.
        /// </summary>
        public RequisicionApiClient(HttpClient http, HttpClient atomicHttp, InventoryDurableHttpPostClient durable = null)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _atomicHttp = atomicHttp ?? throw new ArgumentNullException(nameof(atomicHttp));
            _durable = durable ?? new InventoryDurableHttpPostClient();
        }

        public async Task<RequisicionDto> Top1ByCodigoAsync(int codrequisicion, int codempresa)
        {
            var r = await _http.GetAsync(
                $"api/requisicion/top1-by-codigo?codrequisicion={codrequisicion}&codempresa={codempresa}").ConfigureAwait(false);
            // 404 and 400 both become null, so a caller cannot tell a missing record from a
            // rejected query. Any other failure status throws HttpRequestException from
            // EnsureSuccessStatusCode, and a body of JSON null also yields null.
            if (r.StatusCode == HttpStatusCode.NotFound || r.StatusCode == HttpStatusCode.BadRequest) return null;
            r.EnsureSuccessStatusCode();
            return await r.Content.ReadFromJsonAsync<RequisicionDto>().ConfigureAwait(false);
        }
        public async Task<RequisicionDto> Top1ByNrocontrolAsync(string nrocontrol, int codempresa)
        {
            var r = await _http.GetAsync(
                $"api/requisicion/top1-by-nrocontrol?nrocontrol={Uri.EscapeDataString(nrocontrol ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            if (r.StatusCode == HttpStatusCode.NotFound || r.StatusCode == HttpStatusCode.BadRequest) return null;
            r.EnsureSuccessStatusCode();
            return await r.Content.ReadFromJsonAsync<RequisicionDto>().ConfigureAwait(false);
        }
        /// <summary>
        /// GetFromJsonAsync throws HttpRequestException on any failure status, so unlike the Top1
        /// lookups these count and list reads have no null result for 404.
        /// </summary>
        public async Task<int> CantRegAsync(int codempresa)
            => await _http.GetFromJsonAsync<int>($"api/requisicion/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
        public async Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa)
            => await _http.GetFromJsonAsync<GalvefenTablaDto>($"api/requisicion/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
        public async Task<GalvefenTablaDto> ObtenerTodosPaginadoAsync(int codempresa, int paginasolicitada, int registrospagina)
            => await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/requisicion/obtener-todos-paginado?codempresa={codempresa}&paginasolicitada={paginasolicitada}&registrospagina={registrospagina}").ConfigureAwait(false);
        /// <summary>
        /// strsql and strsql2 are passed escaped in the query string; how they are applied is
        /// decided by the server.
        /// </summary>
        public async Task<RequisicionPaginadoBusquedaResultDto> ObtenerTodosPaginadoBusquedaAsync(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina)
            => await _http.GetFromJsonAsync<RequisicionPaginadoBusquedaResultDto>(
                $"api/requisicion/obtener-paginado-busqueda?strsql={Uri.EscapeDataString(strsql ?? "")}&strsql2={Uri.EscapeDataString(strsql2 ?? "")}&codempresa={codempresa}&paginasolicitada={paginasolicitada}&registrospagina={registrospagina}").ConfigureAwait(false);
        public async Task<GalvefenTablaDto> ObtenerTodosCriterioAsync(string criterio, int codempresa)
            => await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/requisicion/obtener-todos-criterio?criterio={Uri.EscapeDataString(criterio ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
        public async Task<bool> ExisteRegAsync(int codrequisicion, int codempresa)
            => await _http.GetFromJsonAsync<bool>(
                $"api/requisicion/existe?codrequisicion={codrequisicion}&codempresa={codempresa}").ConfigureAwait(false);
        public async Task<bool> ExisteRegByNrocontrolAsync(string nrocontrol, int codempresa)
            => await _http.GetFromJsonAsync<bool>(
                $"api/requisicion/existe-by-nrocontrol?nrocontrol={Uri.EscapeDataString(nrocontrol ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
        public async Task AgregarAsync(RequisicionDto input)
        {
            // Only the status is checked; the response body is not read.
            var resp = await _http.PostAsJsonAsync("api/requisicion/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
        public async Task<int> ObtenerNumeroAsync(int codempresa)
            => await _http.GetFromJsonAsync<int>($"api/requisicion/obtener-numero?codempresa={codempresa}").ConfigureAwait(false);
        public async Task<RequisicionPosicionDto> ObtenerPosicionAsync(int codrequisicion, int codempresa, int registrospagina)
            => await _http.GetFromJsonAsync<RequisicionPosicionDto>(
                $"api/requisicion/obtener-posicion?codrequisicion={codrequisicion}&codempresa={codempresa}&registrospagina={registrospagina}").ConfigureAwait(false);
        public async Task ModificarAsync(RequisicionDto input)
        {
            var resp = await _http.PostAsJsonAsync("api/requisicion/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
        /// <summary>
        /// The InventoryMutationResultDto from EliminarAtomicoAsync is awaited and dropped, so
        /// callers see only exceptions. InventoryClientActions.Create gets the id, the company and
        /// the verb "ELIMINAR"; the two wrappers below pass "ANULAR" and "PROCESAR" the same way.
        /// </summary>
        public async Task EliminarAsync(int codrequisicion, int codempresa)
            => await EliminarAtomicoAsync(InventoryClientActions.Create(codrequisicion, codempresa, "ELIMINAR")).ConfigureAwait(false);
        public async Task AnularRequisicionAsync(int codrequisicion, int codempresa)
            => await AnularAtomicoAsync(InventoryClientActions.Create(codrequisicion, codempresa, "ANULAR")).ConfigureAwait(false);
        public async Task ProcesarRequisicionAsync(int codrequisicion, int codempresa)
            => await ProcesarAtomicoAsync(InventoryClientActions.Create(codrequisicion, codempresa, "PROCESAR")).ConfigureAwait(false);
        /// <summary>
        /// Asks whether a purchase with this code is tied to a requisition; the orden variant below
        /// follows the same pattern.
        /// </summary>
        public async Task<bool> ExisteCompraRelacionadoAsync(int codcompra, int codempresa)
            => await _http.GetFromJsonAsync<bool>($"api/requisicion/existe-compra-relacionado?codcompra={codcompra}&codempresa={codempresa}").ConfigureAwait(false);
        public async Task<bool> ExisteOrdenRelacionadoAsync(int codorden, int codempresa)
            => await _http.GetFromJsonAsync<bool>($"api/requisicion/existe-orden-relacionado?codorden={codorden}&codempresa={codempresa}").ConfigureAwait(false);
        public async Task<int> ObtenerUltimoNumeroAsync(int codempresa)
            => await _http.GetFromJsonAsync<int>($"api/requisicion/obtener-ultimo-numero?codempresa={codempresa}").ConfigureAwait(false);
        public async Task<RequisicionAtomicoResultDto> AgregarRequisicionAtomica(RequisicionAtomicoInputDto input)
            => await _durable.PostForConfirmedResultAsync<RequisicionAtomicoResultDto>(_atomicHttp, "api/requisicion/guardar-atomico", input ?? new RequisicionAtomicoInputDto()).ConfigureAwait(false);
        /// <summary>
        /// Delegates straight to the durable client, returning its bool for the given idempotency
        /// key.
        /// </summary>
        public bool ConfirmarAplicacionAtomica(string idempotencyKey) => _durable.MarkApplied(idempotencyKey);
        /// <summary>
        /// Asks the durable client for a stored payload under the same "guardar-atomico" route
        /// string that AgregarRequisicionAtomica posts to, accepting only one whose Codempresa
        /// equals the given company.
        /// </summary>
        public bool TryRecuperarGuardadoAtomico(int codempresa, out RequisicionAtomicoInputDto input)
            => _durable.TryGetResumablePayload<RequisicionAtomicoInputDto>("api/requisicion/guardar-atomico", value => value.Codempresa == codempresa, out input);
    }
}
