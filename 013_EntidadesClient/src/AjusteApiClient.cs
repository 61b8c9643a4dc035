/*
 * Implements the adjustment service over HTTP against api/ajuste routes. Reads and plain writes
 * use _http and turn non-success statuses into exceptions, except Top1, which maps 404 and 400 to
 * null. Deletion and annulment build an inventory action and post it through the durable client,
 * and the atomic add posts through that client on its own connection. The durable client also
 * marks a key as applied and returns a stored add payload for a company. Null JSON bodies become
 * empty lists or DTOs wherever a fallback is given.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP contra /api/ajuste/*.
    /// </summary>
    public class AjusteApiClient : IAjusteService
    {
        /// <summary>
        /// Client for ordinary reads, plain writes and the contabilization status query.
        /// </summary>
        private readonly HttpClient _http;
        /// <summary>
        /// Used only by the atomic add; the default constructor passes HttpFactory.LongInstance
        /// here, while the two-client-less constructor reuses _http.
        /// </summary>
        private readonly HttpClient _atomicHttp;
        /// <summary>
        /// Durable poster shared by the atomic add, delete and annul calls and by the
        /// key-confirmation and recovery helpers.
        /// </summary>
        private readonly InventoryDurableHttpPostClient _durable;

        public AjusteApiClient() : this(HttpFactory.Instance, HttpFactory.LongInstance) { }

        public AjusteApiClient(HttpClient http, InventoryDurableHttpPostClient durable = null)
            : this(http, http, durable)
        {
        }

        public AjusteApiClient(HttpClient http, HttpClient atomicHttp, InventoryDurableHttpPostClient durable = null)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _atomicHttp = atomicHttp ?? throw new ArgumentNullException(nameof(atomicHttp));
            // A missing durable client is replaced with a new one rather than rejected, unlike the
            // two HttpClients.
            _durable = durable ?? new InventoryDurableHttpPostClient();
        }

        public async Task<AjusteDto> Top1(int codajuste, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/ajuste/top1?codajuste={codajuste}&codempresa={codempresa}")
                                         .ConfigureAwait(false))
            {
                // Not-found and bad-request both mean no such adjustment and are checked before
                // EnsureSuccessStatusCode, so they return null instead of throwing.
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                    return null;
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<AjusteDto>().ConfigureAwait(false);
            }
        }

        public async Task<List<AjusteCriterioDto>> ObtenerTodosCriterio(string criterio, int codempresa)
        {
            // A null criterio is sent as an empty value, and escaping keeps spaces or & in the
            // text from breaking the query string.
            using (var resp = await _http.GetAsync($"api/ajuste/obtener-todos-criterio?criterio={Uri.EscapeDataString(criterio ?? "")}&codempresa={codempresa}")
                                         .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<List<AjusteCriterioDto>>().ConfigureAwait(false)
                       ?? new List<AjusteCriterioDto>();
            }
        }

        public async Task<AjustePaginadoDto> ObtenerPaginadoNuevo(
            int codempresa, int page, int pageSize, string search,
            DateTime? desde, DateTime? hasta, string sortColumn, string sortDir)
        {
            // Sorting defaults to codajuste descending when null, and the optional filters below
            // are appended only when they are given.
            var url = $"api/ajuste/obtener-paginado-nuevo?codempresa={codempresa}&page={page}&pageSize={pageSize}"
                    + $"&sortColumn={Uri.EscapeDataString(sortColumn ?? "codajuste")}"
                    + $"&sortDir={Uri.EscapeDataString(sortDir ?? "desc")}";
            if (!string.IsNullOrEmpty(search)) url += $"&search={Uri.EscapeDataString(search)}";
            // The "s" format gives the sortable yyyy-MM-ddTHH:mm:ss pattern with no offset, and
            // escaping then encodes its colons.
            if (desde.HasValue) url += $"&desde={Uri.EscapeDataString(desde.Value.ToString("s"))}";
            if (hasta.HasValue) url += $"&hasta={Uri.EscapeDataString(hasta.Value.ToString("s"))}";

            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<AjustePaginadoDto>().ConfigureAwait(false)
                       ?? new AjustePaginadoDto();
            }
        }

        public async Task<List<AjusteAuxDto>> ObtenerAux(int codajuste, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/ajuste/obtener-aux?codajuste={codajuste}&codempresa={codempresa}")
                                         .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<List<AjusteAuxDto>>().ConfigureAwait(false)
                       ?? new List<AjusteAuxDto>();
            }
        }

        public async Task<bool> ExisteReg(int codajuste, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/ajuste/existe?codajuste={codajuste}&codempresa={codempresa}")
                                         .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // The body is read directly as a JSON boolean, with no fallback value.
                return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }

        public async Task<int> ObtenerNumero(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/ajuste/obtener-numero?codempresa={codempresa}")
                                         .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            }
        }

        public async Task<AjustePosicionDto> ObtenerPosicion(int codajuste, int codempresa, int registrospagina)
        {
            using (var resp = await _http.GetAsync($"api/ajuste/obtener-posicion?codajuste={codajuste}&codempresa={codempresa}&registrospagina={registrospagina}")
                                         .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<AjustePosicionDto>().ConfigureAwait(false)
                       ?? new AjustePosicionDto();
            }
        }

        public async Task Agregar(AjusteAgregarDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/ajuste/agregar", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task AgregarAux(AjusteAgregarAuxDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/ajuste/agregar-aux", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task Modificar(AjusteModificarDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/ajuste/modificar", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task Eliminar(int codajuste, int codempresa)
        {
            // Deletion posts an action tagged ELIMINAR through the durable path and discards the
            // mutation result, so the method still fits the interface's plain Task.
            await EliminarAtomicoAsync(InventoryClientActions.Create(
                codajuste,
                codempresa,
                "ELIMINAR")).ConfigureAwait(false);
        }

        public async Task<InventoryMutationResultDto> AnularAsync(
            int codajuste,
            int codempresa,
            string usuario,
            string pc,
            string motivo)
        {
            var input = InventoryClientActions.Create(
                codajuste,
                codempresa,
                "ELIMINAR");
            // User and machine replace the values set by Create only when non-blank, and are
            // trimmed; a blank reason defaults to ELIMINAR, the same tag as the action.
            if (!string.IsNullOrWhiteSpace(usuario)) input.Usuario = usuario.Trim();
            if (!string.IsNullOrWhiteSpace(pc)) input.Pc = pc.Trim();
            input.Motivo = string.IsNullOrWhiteSpace(motivo) ? "ELIMINAR" : motivo.Trim();
            return await EliminarAtomicoAsync(input).ConfigureAwait(false);
        }

        /// <summary>
        /// A null input is replaced by an empty DTO, so the post always carries a body.
        /// </summary>
        public async Task<AjusteAtomicoResultDto> AgregarAjusteAtomicoAsync(AjusteAtomicoInputDto input)
        {
            // POST durable con resultado confirmado sobre el cliente de larga duración (_atomicHttp).
            return await _durable.PostForConfirmedResultAsync<AjusteAtomicoResultDto>(
                _atomicHttp,
                "api/ajuste/agregar-atomico",
                input ?? new AjusteAtomicoInputDto()).ConfigureAwait(false);
        }

        public async Task<AjusteAtomicoResultDto> EstadoContabilizacionAsync(int codajuste, int codempresa)
        {
            // GetFromJsonAsync throws on a non-success status; unlike Top1, a missing record is
            // not mapped to null.
            return await _http.GetFromJsonAsync<AjusteAtomicoResultDto>(
                $"api/ajuste/estado-contabilizacion?codajuste={codajuste}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public bool ConfirmarAplicacionAtomica(string idempotencyKey)
        {
            // Returns whatever the durable client reports for the key; the key should be the one
            // its earlier atomic post used.
            return _durable.MarkApplied(idempotencyKey);
        }

        public bool TryRecuperarGuardadoAtomico(int codempresa, out AjusteAtomicoInputDto input)
        {
            // The route must match the one posted by AgregarAjusteAtomicoAsync, and only stored
            // payloads whose Codempresa equals the requested company qualify.
            return _durable.TryGetResumablePayload<AjusteAtomicoInputDto>(
                "api/ajuste/agregar-atomico",
                value => value.Codempresa == codempresa,
                out input);
        }

        public Task<InventoryMutationResultDto> EliminarAtomicoAsync(InventoryDocumentActionDto input)
        {
            // Returns the durable client's task directly, so the caller does the awaiting; the
            // HttpClient comes from HttpFactory.GuardadoPara applied to _http, not from
            // _atomicHttp.
            return _durable.PostAsync<InventoryMutationResultDto>(
                HttpFactory.GuardadoPara(_http), "api/ajuste/eliminar-atomico", input);
        }
    }
}
