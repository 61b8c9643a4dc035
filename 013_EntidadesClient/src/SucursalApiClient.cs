/*
 * Implements the branch service over HTTP. Each public method builds a relative URL under
 * api/sucursal or api/v2/sucursal, turns a null string parameter into an empty one before escaping
 * it, and sends the request through the injected HttpClient. Single-record reads go through
 * GetSingle and list reads through GetList; these turn selected status codes into null or an empty
 * list and let other failures throw. Plain writes only check the status, the atomic saves read a
 * typed result through LeerResultadoAtomico, and CrearV2 hands the whole exchange to the durable
 * post client. No per-call state is kept, so the methods can be called in any order.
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
    // HttpClient -> api/sucursal.
    //  - Lecturas de un registro: 404/400/204 o cuerpo vacio -> null.
    //  - Listas: 404/400 o cuerpo null -> [] (nunca null).
    // GuardarAtomico retorna un resultado tipado; si el servidor no manda cuerpo,
    // Success=false.
    public class SucursalApiClient : ISucursalService
    {
        /// <summary>
        /// Shared by every call; the relative URLs resolve only if this client has a BaseAddress
        /// set.
        /// </summary>
        private readonly HttpClient _http;
        /// <summary>
        /// Used only by CrearV2; the constructor fills it, so it is never null.
        /// </summary>
        private readonly DurableHttpPostClient _durable;

        /// <summary>
        /// Parameterless form: uses the shared HttpFactory.Instance and lets the other constructor
        /// create a new durable client.
        /// </summary>
        public SucursalApiClient() : this(HttpFactory.Instance, null) { }

        public SucursalApiClient(HttpClient http, DurableHttpPostClient durable = null)
        {
            // A null http is rejected here instead of failing later at the first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _durable = durable ?? new DurableHttpPostClient();
        }

        /// <summary>
        /// A null code is sent as an empty value, e.g. codsucursal=null, codempresa=5 gives
        /// ?codsucursal=&amp;codempresa=5; a code such as "A&amp;B" is escaped to A%26B so it
        /// cannot split the query.
        /// </summary>
        public Task<SucursalDto> CargarPorPK(string codsucursal, int codempresa)
            => GetSingle($"api/sucursal/cargar-pk?codsucursal={Uri.EscapeDataString(codsucursal ?? "")}&codempresa={codempresa}");

        public Task<SucursalDto> Top1(string codsucursal, int codempresa)
            => GetSingle($"api/sucursal/top1?codsucursal={Uri.EscapeDataString(codsucursal ?? "")}&codempresa={codempresa}");

        public Task<List<SucursalDto>> ObtenerTodos(int codempresa)
            => GetList<SucursalDto>($"api/sucursal/obtener-todos?codempresa={codempresa}");

        public Task<List<SucursalDto>> ObtenerSucursales(string usuario, int codempresa)
            => GetList<SucursalDto>($"api/sucursal/por-usuario?usuario={Uri.EscapeDataString(usuario ?? "")}&codempresa={codempresa}");

        public Task<SucursalDto> ObtenerSucursal(string codsucursal, int codempresa)
            => GetSingle($"api/sucursal/uno?codsucursal={Uri.EscapeDataString(codsucursal ?? "")}&codempresa={codempresa}");

        public Task<List<SucursalCboDto>> CboSucursalNuevo(int codempresa)
            => GetList<SucursalCboDto>($"api/sucursal/cbo-nuevo?codempresa={codempresa}");

        public Task<List<SucursalCboDto>> CboSucursalRRUU(int codempresa)
            => GetList<SucursalCboDto>($"api/sucursal/cbo-rruu?codempresa={codempresa}");

        public Task<List<SucursalCboDto>> CboSucursalEstatico(string usuario, int codempresa)
            => GetList<SucursalCboDto>($"api/sucursal/cbo-estatico?usuario={Uri.EscapeDataString(usuario ?? "")}&codempresa={codempresa}");

        public Task<List<SucursalCboDto>> CboSucursalEstaticoPronosticos(string usuario)
            => GetList<SucursalCboDto>($"api/sucursal/cbo-estatico-pronosticos?usuario={Uri.EscapeDataString(usuario ?? "")}");

        public Task<List<SucursalPermisoPlataformaDto>> ObtenerPermisoPlataforma(string aux, string tipo1, string tipo2, int codempresa)
            => GetList<SucursalPermisoPlataformaDto>(
                $"api/sucursal/permiso-plataforma?aux={Uri.EscapeDataString(aux ?? "")}&tipo1={Uri.EscapeDataString(tipo1 ?? "")}&tipo2={Uri.EscapeDataString(tipo2 ?? "")}&codempresa={codempresa}");

        public Task<List<SucursalPresupuestoDto>> PresupuestoDiario(string usuario, int codempresa)
            => GetList<SucursalPresupuestoDto>($"api/sucursal/presupuesto-diario?usuario={Uri.EscapeDataString(usuario ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// Unlike GetSingle, any non-success status here, including 404, throws
        /// HttpRequestException; a 2xx body is parsed as a JSON true or false.
        /// </summary>
        public async Task<bool> ExisteReg(string codsucursal, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/sucursal/existe?codsucursal={Uri.EscapeDataString(codsucursal ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> ExistenMovimientos(string codsucursal, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/sucursal/existen-movimientos?codsucursal={Uri.EscapeDataString(codsucursal ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        /// <summary>
        /// A JSON null body yields "0" instead of null, so a successful call always returns a
        /// string.
        /// </summary>
        public async Task<string> ObtenerUltimoCod(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/sucursal/ultimo-cod?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "0";
        }

        /// <summary>
        /// Only the status matters: a non-success code throws and any response body is ignored.
        /// </summary>
        public async Task ModificarSerie(SucursalModificarSerieDto input)
        {
            (await _http.PostAsJsonAsync("api/sucursal/modificar-serie", input).ConfigureAwait(false)).EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Posts through the client that HttpFactory.GuardadoPara returns for _http, not through
        /// _http itself. A non-success status throws before the body is read, so the Success=false
        /// fallback covers only a 2xx reply with an empty or null body.
        /// </summary>
        public async Task<SucursalGuardarAtomicoResultDto> GuardarAtomico(SucursalGuardarAtomicoInputDto input)
        {
            // Sin cuerpo = Success=false.
            using var resp = await HttpFactory.GuardadoPara(_http).PostAsJsonAsync("api/sucursal/guardar-atomico", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await LeerResultadoAtomico(resp).ConfigureAwait(false);
        }

        /// <summary>Creacion atomica v2 via POST confirmado del cliente durable.</summary>
        public Task<SucursalCrearV2ResultDto> CrearV2(SucursalCrearV2InputDto input)
        {
            // A null input is replaced by an empty DTO so a body is always posted; status handling
            // and the result come entirely from PostConfirmedAsync, which is given this instance's
            // _http.
            input ??= new SucursalCrearV2InputDto();
            return _durable.PostConfirmedAsync<SucursalCrearV2ResultDto>(
                _http, "api/v2/sucursal", input);
        }

        /// <summary>
        /// The keys go in the query string and no request body is sent; a non-success status
        /// throws.
        /// </summary>
        public async Task Eliminar(string codsucursal, int codempresa)
        {
            (await _http.PostAsync($"api/sucursal/eliminar?codsucursal={Uri.EscapeDataString(codsucursal ?? "")}&codempresa={codempresa}", null).ConfigureAwait(false)).EnsureSuccessStatusCode();
        }

        public async Task AgregarPermisosAuxiliar(SucursalPermisoAuxiliarDto input)
        {
            (await _http.PostAsJsonAsync("api/sucursal/agregar-permiso-auxiliar", input).ConfigureAwait(false)).EnsureSuccessStatusCode();
        }

        public async Task EliminarPermisoAuxiliar(SucursalEliminarPermisoAuxiliarDto input)
        {
            (await _http.PostAsJsonAsync("api/sucursal/eliminar-permiso-auxiliar", input).ConfigureAwait(false)).EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Follows the same path as GuardarAtomico, so the same rules apply: a non-2xx status
        /// throws and an empty 2xx body gives Success=false.
        /// </summary>
        public async Task<SucursalGuardarAtomicoResultDto> GuardarPermisoPlataformaAtomico(SucursalPermisoPlataformaGuardarAtomicoInputDto input)
        {
            using var resp = await HttpFactory.GuardadoPara(_http).PostAsJsonAsync("api/sucursal/guardar-permiso-plataforma-atomico", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await LeerResultadoAtomico(resp).ConfigureAwait(false);
        }

        // ---- helpers ----
        // Sin cuerpo = Success=false.
        private static async Task<SucursalGuardarAtomicoResultDto> LeerResultadoAtomico(HttpResponseMessage resp)
        {
            // Reading into a string first lets an empty reply be detected, because deserializing
            // empty input throws. Web defaults match property names case-insensitively. A body
            // that is the JSON literal null also deserializes to null and gets the same fallback,
            // with PasoQueFallo set to "respuesta".
            var body = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
            return (string.IsNullOrWhiteSpace(body) ? null : System.Text.Json.JsonSerializer.Deserialize<SucursalGuardarAtomicoResultDto>(body, new System.Text.Json.JsonSerializerOptions(System.Text.Json.JsonSerializerDefaults.Web)))
                   ?? new SucursalGuardarAtomicoResultDto { Success = false, Error = "Respuesta vacia del servidor.", PasoQueFallo = "respuesta" };
        }

        /// <summary>
        /// The 404/400/204 check has to run before EnsureSuccessStatusCode, or 404 and 400 would
        /// throw instead of giving null. Example: 404 returns null, while 200 with the body "  "
        /// passes the status check and then returns null at the blank-body test.
        /// </summary>
        private async Task<SucursalDto> GetSingle(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest || resp.StatusCode == HttpStatusCode.NoContent)
                return null;                  // 200-empty / not-found / guard semantics
            resp.EnsureSuccessStatusCode();   // 500 = falla — nunca enmascarar como "no existe"
            var body = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (string.IsNullOrWhiteSpace(body))
                return null;
            // Case-insensitive matching lets a JSON key fill a DTO property whatever its casing.
            return System.Text.Json.JsonSerializer.Deserialize<SucursalDto>(body,
                new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        /// <summary>
        /// Only 404 and 400 become an empty list and other non-success statuses throw; a JSON null
        /// body is also replaced by an empty list, so callers never get null.
        /// </summary>
        private async Task<List<T>> GetList<T>(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return new List<T>();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<T>>().ConfigureAwait(false) ?? new List<T>();
        }
        /// <summary>
        /// Posts the DTO as JSON and only checks the status, the same as Modificar below.
        /// </summary>
        public async Task Agregar(SucursalWriteInputDto input)
        {
            (await _http.PostAsJsonAsync("api/sucursal/agregar", input).ConfigureAwait(false)).EnsureSuccessStatusCode();
        }

        public async Task Modificar(SucursalWriteInputDto input)
        {
            (await _http.PostAsJsonAsync("api/sucursal/modificar", input).ConfigureAwait(false)).EnsureSuccessStatusCode();
        }
    }
}
