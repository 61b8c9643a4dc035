/*
 * Implements ITomaService over HTTP for inventory counts. Queries are GETs on _http, and Agregar
 * and Modificar post directly and throw on any non-success status. Deletion and the atomic save go
 * through InventoryDurableHttpPostClient, which keeps the operation so it can be replayed or
 * resumed. After a successful atomic save the accounting status is read separately and merged into
 * the result. TryRecuperarGuardadoAtomico and ConfirmarAplicacionAtomica give callers the pending
 * save and a way to mark it done.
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
    public class TomaApiClient : ITomaService
    {
        private readonly HttpClient _http;
        private readonly HttpClient _atomicHttp;
        private readonly InventoryDurableHttpPostClient _durable;

        public Task<InventoryMutationResultDto> EliminarAtomicoAsync(InventoryDocumentActionDto input)
            => _durable.PostAsync<InventoryMutationResultDto>(HttpFactory.GuardadoPara(_http), "api/toma/eliminar-atomico", input);

        /// <summary>
        /// A client passed in serves both plain and atomic calls; only when none is given do plain
        /// calls use HttpFactory.Instance and the atomic save HttpFactory.LongInstance.
        /// </summary>
        public TomaApiClient(HttpClient http = null, InventoryDurableHttpPostClient durable = null)
            : this(http ?? HttpFactory.Instance, http ?? HttpFactory.LongInstance, durable)
        {
        }

        public TomaApiClient(HttpClient http, HttpClient atomicHttp, InventoryDurableHttpPostClient durable = null)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _atomicHttp = atomicHttp ?? throw new ArgumentNullException(nameof(atomicHttp));
            // A null durable client gets a fresh one backed by a new operation store.
            _durable = durable ?? new InventoryDurableHttpPostClient();
        }

        public async Task<TomaDto> Top1Async(int codtoma, int codempresa)
        {
            // Ante NotFound o BadRequest retornamos null en lugar de lanzar.
            var resp = await _http.GetAsync($"api/toma/top1?codtoma={codtoma}&codempresa={codempresa}").ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return null;
            // Any other non-2xx status throws HttpRequestException here.
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<TomaDto>().ConfigureAwait(false);
        }

        public async Task<int> CantRegAsync(int codempresa)
        {
            // GetFromJsonAsync throws HttpRequestException on a non-success status, so these reads
            // never return a default value for a server error.
            return await _http.GetFromJsonAsync<int>($"api/toma/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<GalvefenTablaDto>($"api/toma/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerTodosPaginadoAsync(int codempresa, int paginasolicitada, int registrospagina)
        {
            var url = $"api/toma/obtener-todos-paginado?codempresa={codempresa}&paginasolicitada={paginasolicitada}&registrospagina={registrospagina}";
            return await _http.GetFromJsonAsync<GalvefenTablaDto>(url).ConfigureAwait(false);
        }

        public async Task<TomaPaginadoBusquedaResultDto> ObtenerTodosPaginadoBusquedaAsync(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina)
        {
            // Null search texts are sent as empty strings, and both are escaped so characters such
            // as & or = cannot break the query. A JSON null response becomes an empty result
            // object.
            var url = $"api/toma/obtener-paginado-busqueda?strsql={Uri.EscapeDataString(strsql ?? string.Empty)}&strsql2={Uri.EscapeDataString(strsql2 ?? string.Empty)}&codempresa={codempresa}&paginasolicitada={paginasolicitada}&registrospagina={registrospagina}";
            return await _http.GetFromJsonAsync<TomaPaginadoBusquedaResultDto>(url).ConfigureAwait(false) ?? new TomaPaginadoBusquedaResultDto();
        }

        public async Task<TomaPosicionDto> ObtenerPosicionAsync(int codtoma, int codempresa, int registrospagina)
        {
            return await _http.GetFromJsonAsync<TomaPosicionDto>($"api/toma/obtener-posicion?codtoma={codtoma}&codempresa={codempresa}&registrospagina={registrospagina}").ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegAsync(int codtoma, int codempresa)
        {
            return await _http.GetFromJsonAsync<bool>($"api/toma/existe?codtoma={codtoma}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegAjusteAsync(int codajuste, int codempresa)
        {
            return await _http.GetFromJsonAsync<bool>($"api/toma/existe-ajuste?codajuste={codajuste}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task AgregarAsync(TomaDto input)
        {
            var resp = await _http.PostAsJsonAsync("api/toma/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<int> ObtenerNumeroAsync(int codempresa)
        {
            return await _http.GetFromJsonAsync<int>($"api/toma/obtener-numero?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task ModificarAsync(TomaDto input)
        {
            var resp = await _http.PostAsJsonAsync("api/toma/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task EliminarAsync(int codtoma, int codempresa)
        {
            // Deletion reuses the durable atomic route instead of a plain request, with the action
            // DTO built by InventoryClientActions.Create for the verb ELIMINAR.
            await EliminarAtomicoAsync(InventoryClientActions.Create(codtoma, codempresa, "ELIMINAR")).ConfigureAwait(false);
        }

        public async Task<TomaCrearAjusteResultDto> CrearAjustePorTomaAsync(int codtoma, int codempresa)
        {
            // The POST has no body; both keys travel in the query string.
            var resp = await _http.PostAsync($"api/toma/crear-ajuste?codtoma={codtoma}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<TomaCrearAjusteResultDto>().ConfigureAwait(false);
        }

        public async Task<TomaAtomicoResultDto> GuardarTomaAtomicoAsync(TomaAtomicoInputDto input)
        {
            // Replacing null lets input.Codempresa still be read for the accounting status after
            // the save.
            input ??= new TomaAtomicoInputDto();
            TomaAtomicoResultDto result;
            try
            {
                // The durable client replays or resumes the same payload/key after a disconnect or timeout.
                result = await _durable.PostForConfirmedResultAsync<TomaAtomicoResultDto>(_atomicHttp, "api/toma/guardar-atomico", input).ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                // Extract a readable message from a JSON body embedded in the exception message.
                var raw = ex.Message ?? string.Empty;
                // Text before the first brace is kept as a prefix and the rest is parsed. A
                // message P{"detail":"D"} becomes PD, taking the first non-blank string among
                // error, detail, message and title, in that order.
                var start = raw.IndexOf('{');
                if (start >= 0)
                {
                    // Used when the JSON parses but none of the four properties holds a non-blank
                    // string, and when it does not parse at all.
                    var message = "No se pudo confirmar el guardado. Reintente la misma operacion para consultar su resultado.";
                    try
                    {
                        using var doc = JsonDocument.Parse(raw.Substring(start));
                        foreach (var property in new[] { "error", "detail", "message", "title" })
                        {
                            if (doc.RootElement.TryGetProperty(property, out var element)
                                && element.ValueKind == JsonValueKind.String
                                && !string.IsNullOrWhiteSpace(element.GetString()))
                            {
                                message = element.GetString();
                                break;
                            }
                        }
                    }
                    catch (JsonException)
                    {
                        // Keep the default message when the body is not JSON.
                    }
                    // The original exception stays as InnerException, so its full text is not
                    // lost.
                    throw new HttpRequestException(raw.Substring(0, start) + message, ex);
                }
                // Without a brace the original exception is rethrown unchanged; exceptions of
                // other types never enter this handler.
                throw;
            }

            // The status read runs only when Success is exactly true; a null result or a false
            // Success is returned as it came.
            if (result?.Success == true)
            {
                try
                {
                    // Queries with the code the server assigned in the result, not one taken from
                    // the input.
                    var status = await EstadoContabilizacionAsync(result.CodTomaAsignado, input.Codempresa).ConfigureAwait(false);
                    // A null status leaves the six accounting fields as the save returned them.
                    if (status != null)
                    {
                        result.EstadoContabilizacion = status.EstadoContabilizacion;
                        result.MensajeContabilizacion = status.MensajeContabilizacion;
                        result.CodigoContabilizacion = status.CodigoContabilizacion;
                        result.Numerocomprobante = status.Numerocomprobante;
                        result.PendienteContabilizacionId = status.PendienteContabilizacionId;
                        result.VersionContabilizacion = status.VersionContabilizacion;
                    }
                }
                catch
                {
                    // Keep the stock-confirmed response when the non-critical status read is temporarily unavailable.
                }
            }
            return result;
        }

        public Task<TomaAtomicoResultDto> EstadoContabilizacionAsync(int codtoma, int codempresa)
        {
            // Not awaited here, so a failing status or bad JSON surfaces only when the caller
            // awaits the task.
            return _http.GetFromJsonAsync<TomaAtomicoResultDto>($"api/toma/estado-contabilizacion?codtoma={codtoma}&codempresa={codempresa}");
        }

        public bool ConfirmarAplicacionAtomica(string idempotencyKey)
        {
            // Clear the durable replay marker without a second write.
            return _durable.MarkApplied(idempotencyKey);
        }

        public bool TryRecuperarGuardadoAtomico(int codempresa, out TomaAtomicoInputDto input)
            => TryRecuperarGuardadoAtomico(codempresa, out input, null);

        /// <summary>
        /// Searches pending payloads stored under the same route as the atomic save for the given
        /// company. A blank key matches any pending save of that company, while a non-blank key
        /// must equal the payload's IdempotencyKey, ignoring case.
        /// </summary>
        public bool TryRecuperarGuardadoAtomico(int codempresa, out TomaAtomicoInputDto input, string idempotencyKey)
            => _durable.TryGetResumablePayload("api/toma/guardar-atomico", value => value.Codempresa == codempresa
                && (string.IsNullOrWhiteSpace(idempotencyKey) || string.Equals(value.IdempotencyKey, idempotencyKey, StringComparison.OrdinalIgnoreCase)), out input);
    }
}
