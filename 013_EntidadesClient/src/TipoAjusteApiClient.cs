/*
 * Implements ITipoAjusteService over HTTP against the api/tipo-ajuste routes, using query-string
 * GETs for lookups and JSON POSTs for searches and writes. Top1 and the list reads treat 404 and
 * 400 as "nothing found" and return null or an empty list. For other failures,
 * EnsureSuccessStatusCode throws. The existence, count, search and write calls throw on any
 * non-success status. GuardarAtomico is the one call that adds a per-call idempotency header and
 * sends through HttpFactory.GuardadoPara instead of the plain client.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class TipoAjusteApiClient : ITipoAjusteService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// The parameterless form uses the shared HttpFactory.Instance client. The relative URLs
        /// below resolve against that client's BaseAddress.
        /// </summary>
        public TipoAjusteApiClient() : this(HttpFactory.Instance) { }

        public TipoAjusteApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }
        /// <summary>
        /// Returns null for 404 or 400, so callers can treat a missing code as no record; other
        /// error statuses throw HttpRequestException. A null code is sent as an empty value because
        /// Uri.EscapeDataString rejects null. For example, "A B&amp;C" goes out as A%20B%26C.
        /// </summary>
        public async Task<TipoAjusteDto> Top1(string codtipoajuste, int codempresa)
        {
            using (var resp = await _http.GetAsync(
                $"api/tipo-ajuste/top1?codtipoajuste={Uri.EscapeDataString(codtipoajuste ?? "")}&codempresa={codempresa}").ConfigureAwait(false))
            {
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                    return null;
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<TipoAjusteDto>().ConfigureAwait(false);
            }
        }
        public Task<List<TipoAjusteDto>> ObtenerTodos(int codempresa)
            => GetList<TipoAjusteDto>($"api/tipo-ajuste/obtener-todos?codempresa={codempresa}");

        public Task<List<TipoAjusteDto>> ObtenerTodosPermisos(string usuario, int codempresa)
            => GetList<TipoAjusteDto>($"api/tipo-ajuste/permisos?usuario={Uri.EscapeDataString(usuario ?? "")}&codempresa={codempresa}");

        public Task<List<TipoAjusteCboDto>> ObtenerCbo(int codempresa)
            => GetList<TipoAjusteCboDto>($"api/tipo-ajuste/cbo?codempresa={codempresa}");

        public Task<List<TipoAjusteCboDto>> ObtenerCboPermisos(string usuario, int codempresa)
            => GetList<TipoAjusteCboDto>($"api/tipo-ajuste/cbo-permisos?usuario={Uri.EscapeDataString(usuario ?? "")}&codempresa={codempresa}");

        public Task<List<TipoAjusteDto>> ObtenerTodosByTipo(string tipo, int codempresa)
            => GetList<TipoAjusteDto>($"api/tipo-ajuste/by-tipo?tipo={Uri.EscapeDataString(tipo ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// There is no 404/400 shortcut here, so any error status throws; a missing record has to
        /// come back as a false body.
        /// </summary>
        public async Task<bool> ExisteReg(string codtipoajuste, int codempresa)
        {
            using (var resp = await _http.GetAsync(
                $"api/tipo-ajuste/existe?codtipoajuste={Uri.EscapeDataString(codtipoajuste ?? "")}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }

        public async Task<List<TipoAjusteBuscarDto>> Buscar(TipoAjusteBuscarInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/tipo-ajuste/buscar", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<List<TipoAjusteBuscarDto>>().ConfigureAwait(false)
                       ?? new List<TipoAjusteBuscarDto>();
            }
        }

        /// <summary>
        /// A fresh GUID is made on each call, so two calls with identical data carry different
        /// keys, and a null input is replaced by an empty DTO. An empty response body becomes a
        /// failure result with PasoQueFallo "respuesta" instead of null.
        /// </summary>
        public async Task<TipoAjusteGuardarAtomicoResultDto> GuardarAtomico(TipoAjusteGuardarAtomicoInputDto input)
        {
            var req = new HttpRequestMessage(HttpMethod.Post, "api/tipo-ajuste/guardar-atomico")
            {
                Content = JsonContent.Create(input ?? new TipoAjusteGuardarAtomicoInputDto())
            };
            req.Headers.Add("X-Idempotency-Key", Guid.NewGuid().ToString());

            using (var resp = await HttpFactory.GuardadoPara(_http).SendAsync(req).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<TipoAjusteGuardarAtomicoResultDto>().ConfigureAwait(false)
                       ?? new TipoAjusteGuardarAtomicoResultDto
                       {
                           Success = false,
                           Error = "Respuesta vacia del servidor.",
                           PasoQueFallo = "respuesta"
                       };
            }
        }

        /// <summary>
        /// Identifies the record only through the query string and posts no body.
        /// </summary>
        public async Task Eliminar(string codtipoajuste, int codempresa)
        {
            using (var resp = await _http.PostAsync(
                $"api/tipo-ajuste/eliminar?codtipoajuste={Uri.EscapeDataString(codtipoajuste ?? "")}&codempresa={codempresa}",
                null).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Shared list fetch. A 404, a 400 and a null JSON body all become an empty list, so
        /// callers never receive null.
        /// </summary>
        private async Task<List<T>> GetList<T>(string url)
        {
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                    return new List<T>();
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<List<T>>().ConfigureAwait(false) ?? new List<T>();
            }
        }
        public async Task<int> CantReg(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/tipo-ajuste/cantreg?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// These write endpoints are not read for a body; only the status code is checked.
        /// </summary>
        public async Task Agregar(TipoAjusteGuardarAtomicoInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/tipo-ajuste/agregar", input).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async Task AgregarCuenta(TipoAjusteGuardarAtomicoInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/tipo-ajuste/agregar-cuenta", input).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(TipoAjusteGuardarAtomicoInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/tipo-ajuste/modificar", input).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }
    }
}
