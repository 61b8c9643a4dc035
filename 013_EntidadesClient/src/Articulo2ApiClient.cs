/*
 * Implements IArticulo2Service by turning each call into one HTTP request against relative
 * api/articulo2 routes, plus one api/mobile route, so callers work with DTOs and never with HTTP.
 * Every method follows the same pipeline. It builds a query string with escaped text parameters,
 * or serializes an input DTO as JSON, and sends it through the single HttpClient held in _http. It
 * throws on a non-success status, then deserializes the JSON body; most methods substitute an
 * empty DTO, an empty list or "0" when the body is the JSON literal null. The instance shares no
 * state besides that client, so calls can be made in any order and none depends on an earlier one.
 * Three envase writes build their request by hand to attach a fresh X-Idempotency-Key header, and
 * two of those send through the client HttpFactory.GuardadoPara returns for _http.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente REST de IArticulo2Service contra el API server-side.
    /// </summary>
    public class Articulo2ApiClient : IArticulo2Service
    {
        /// <summary>
        /// The only state of the instance, and every request goes through it. Because the URLs are
        /// relative paths such as "api/articulo2/top1", the client needs a BaseAddress, or each
        /// send fails with InvalidOperationException.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// For callers that do not inject a client: it chains to the other constructor with
        /// HttpFactory.Instance, so a null Instance throws the same ArgumentNullException.
        /// </summary>
        public Articulo2ApiClient() : this(HttpFactory.Instance) { }
        /// <summary>
        /// Rejecting null here makes a missing client fail at construction instead of on the first
        /// request, where it would surface as a NullReferenceException inside an async call.
        /// </summary>
        public Articulo2ApiClient(HttpClient http) { _http = http ?? throw new ArgumentNullException(nameof(http)); }

        /// <summary>
        /// Fetches one article by code. A null codarticulo is sent as an empty value
        /// ("codarticulo="). EscapeDataString keeps reserved characters from splitting the query:
        /// "A&amp;B 1" travels as "A%26B%201", so the server sees one parameter and no stray "B 1"
        /// key.
        /// </summary>
        public async Task<Articulo2Dto> Top1(string codarticulo, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/articulo2/top1?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            // Throws HttpRequestException on any non-2xx status, so a 404 or 500 reaches the
            // caller as an exception. The empty-DTO fallback below covers only a successful body
            // that deserializes to null.
            resp.EnsureSuccessStatusCode();
            // ConfigureAwait(false) on each await lets the continuation run without the caller's
            // synchronization context. The "?? new" turns a JSON null body into a
            // default-constructed DTO, so callers never receive null from this method.
            return await resp.Content.ReadFromJsonAsync<Articulo2Dto>().ConfigureAwait(false) ?? new Articulo2Dto();
        }

        /// <summary>
        /// Same pipeline as Top1, but the lookup key is the bar code in the codbarra parameter.
        /// </summary>
        public async Task<Articulo2Dto> Top1PorBarra(string codbarra, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/articulo2/top1-por-barra?codbarra={Uri.EscapeDataString(codbarra ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<Articulo2Dto>().ConfigureAwait(false) ?? new Articulo2Dto();
        }

        /// <summary>
        /// Value-type results have no fallback. A body of null or of non-numeric text makes the
        /// JSON deserializer throw instead of yielding 0, so a 2xx response still has to carry a
        /// number.
        /// </summary>
        public async Task<int> CantReg(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/articulo2/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        /// <summary>
        /// As with CantReg, the body must be JSON true or false. Anything else throws during
        /// deserialization, after the status check has already passed.
        /// </summary>
        public async Task<bool> ExisteReg(string codarticulo, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/articulo2/existe?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        /// <summary>
        /// Bar-code twin of ExisteReg. The code is escaped the same way, so a code containing "+"
        /// is sent as "%2B" and is not read as a space by the server.
        /// </summary>
        public async Task<bool> ExisteRegPorBarra(string codbarra, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/articulo2/existe-por-barra?codbarra={Uri.EscapeDataString(codbarra ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        /// <summary>
        /// List endpoints return an empty list instead of null when the body is null, so callers
        /// can enumerate the result without a null check.
        /// </summary>
        public async Task<List<Articulo2CboDto>> ObtenerTodosCbo(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/articulo2/obtener-todos-cbo?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<Articulo2CboDto>>().ConfigureAwait(false) ?? new List<Articulo2CboDto>();
        }

        /// <summary>
        /// codimp is escaped like the article codes, and a null codimp goes out as an empty value,
        /// not as the text "null".
        /// </summary>
        public async Task<List<Articulo2CboImpDto>> ObtenerTodosCboPorImp(string codimp, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/articulo2/obtener-todos-cbo-por-imp?codimp={Uri.EscapeDataString(codimp ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<Articulo2CboImpDto>>().ConfigureAwait(false) ?? new List<Articulo2CboImpDto>();
        }

        /// <summary>
        /// The name filter is free text, so escaping matters most here: "caja 1/2" goes out as
        /// "caja%201%2F2" and the slash does not alter the route.
        /// </summary>
        public async Task<Articulo2TablaDto> ObtenerTodosNombre2(string nombre, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/articulo2/obtener-todos-nombre2?nombre={Uri.EscapeDataString(nombre ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<Articulo2TablaDto>().ConfigureAwait(false) ?? new Articulo2TablaDto();
        }

        /// <summary>
        /// Sends the article code to the buscbarra route and returns the table DTO, or an empty one
        /// when the body is null.
        /// </summary>
        public async Task<Articulo2TablaDto> Buscbarra(string codarticulo, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/articulo2/buscbarra?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<Articulo2TablaDto>().ConfigureAwait(false) ?? new Articulo2TablaDto();
        }

        /// <summary>
        /// Same parameters as Top1, but deserializes into the table DTO instead of Articulo2Dto;
        /// only the route segment distinguishes the two on the wire.
        /// </summary>
        public async Task<Articulo2TablaDto> Top1Tabla(string codarticulo, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/articulo2/top1-tabla?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<Articulo2TablaDto>().ConfigureAwait(false) ?? new Articulo2TablaDto();
        }

        /// <summary>
        /// Takes only the company, so the URL has no user text and nothing to escape.
        /// </summary>
        public async Task<Articulo2TablaDto> ObtenerTodosGridControl(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/articulo2/obtener-todos-gridcontrol?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<Articulo2TablaDto>().ConfigureAwait(false) ?? new Articulo2TablaDto();
        }

        /// <summary>
        /// Differs from ObtenerTodosGridControl only in the "-oc" route suffix; the response shape
        /// is the same table DTO.
        /// </summary>
        public async Task<Articulo2TablaDto> ObtenerTodosGridControlOC(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/articulo2/obtener-todos-gridcontrol-oc?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<Articulo2TablaDto>().ConfigureAwait(false) ?? new Articulo2TablaDto();
        }

        /// <summary>
        /// The only read that sends two integer company values. codempresa and codempresaPermiso
        /// are separate query parameters and the client does not compare them. usuario is escaped
        /// like the article code.
        /// </summary>
        public async Task<Articulo2TablaDto> ObtenerStockTodosAlmacenesNombre(string codarticulo, string usuario, int codempresa, int codempresaPermiso)
        {
            using var resp = await _http.GetAsync($"api/articulo2/obtener-stock-todos-almacenes-nombre?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&usuario={Uri.EscapeDataString(usuario ?? "")}&codempresa={codempresa}&codempresaPermiso={codempresaPermiso}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<Articulo2TablaDto>().ConfigureAwait(false) ?? new Articulo2TablaDto();
        }

        /// <summary>
        /// String results fall back to "0", not to null or "". A caller that parses the value as a
        /// number gets zero when the body is JSON null.
        /// </summary>
        public async Task<string> ObtenerDUC(string codarticulo, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/articulo2/obtener-duc?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "0";
        }

        /// <summary>
        /// Same "0" fallback as ObtenerDUC; only the route segment "obtener-duv" differs.
        /// </summary>
        public async Task<string> ObtenerDUV(string codarticulo, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/articulo2/obtener-duv?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "0";
        }

        /// <summary>
        /// Third member of the same string-returning trio, with the same escaping and the same "0"
        /// fallback.
        /// </summary>
        public async Task<string> ObtenerDSC(string codarticulo, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/articulo2/obtener-dsc?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "0";
        }

        /// <summary>
        /// Returns the table DTO for the article's auxiliary values, or an empty table on a null
        /// body.
        /// </summary>
        public async Task<Articulo2TablaDto> ObtenerAuxiliarValor(string codarticulo, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/articulo2/obtener-auxiliar-valor?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<Articulo2TablaDto>().ConfigureAwait(false) ?? new Articulo2TablaDto();
        }

        /// <summary>
        /// tipo1 is an int here and goes into the query as its number, without escaping;
        /// ObtenerImagenesLocales below takes tipo1 as a string instead.
        /// </summary>
        public async Task<Articulo2TablaDto> ObtenerAuxiliarNombre(string codarticulo, int tipo1, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/articulo2/obtener-auxiliar-nombre?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&tipo1={tipo1}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<Articulo2TablaDto>().ConfigureAwait(false) ?? new Articulo2TablaDto();
        }

        /// <summary>
        /// First of the grid-final / grid-eliminados family. Each member sends aut and codempresa
        /// unchanged, and they differ only in route segment, so adding a variant means copying this
        /// shape with a new route.
        /// </summary>
        public async Task<Articulo2TablaDto> ObtenerTodosGridControlFinalTodos(int aut, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/articulo2/grid-final-todos?aut={aut}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<Articulo2TablaDto>().ConfigureAwait(false) ?? new Articulo2TablaDto();
        }

        public async Task<Articulo2TablaDto> ObtenerTodosGridControlEliminadosTodos(int aut, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/articulo2/grid-eliminados-todos?aut={aut}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<Articulo2TablaDto>().ConfigureAwait(false) ?? new Articulo2TablaDto();
        }

        /// <summary>
        /// Route grid-final-homo; parameters and fallback match ObtenerTodosGridControlFinalTodos.
        /// </summary>
        public async Task<Articulo2TablaDto> ObtenerTodosGridControlFinalHomo(int aut, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/articulo2/grid-final-homo?aut={aut}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<Articulo2TablaDto>().ConfigureAwait(false) ?? new Articulo2TablaDto();
        }

        /// <summary>
        /// Route grid-final-nohomo; otherwise identical to the homo variant.
        /// </summary>
        public async Task<Articulo2TablaDto> ObtenerTodosGridControlFinalNoHomo(int aut, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/articulo2/grid-final-nohomo?aut={aut}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<Articulo2TablaDto>().ConfigureAwait(false) ?? new Articulo2TablaDto();
        }

        /// <summary>
        /// Route grid-final-sinmovimientos; same aut and codempresa query pair.
        /// </summary>
        public async Task<Articulo2TablaDto> ObtenerTodosGridControlFinalSinMovimientos(int aut, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/articulo2/grid-final-sinmovimientos?aut={aut}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<Articulo2TablaDto>().ConfigureAwait(false) ?? new Articulo2TablaDto();
        }

        /// <summary>
        /// Route grid-final-nocomprados; same shape as the rest of the family.
        /// </summary>
        public async Task<Articulo2TablaDto> ObtenerTodosGridControlFinalNoComprados(int aut, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/articulo2/grid-final-nocomprados?aut={aut}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<Articulo2TablaDto>().ConfigureAwait(false) ?? new Articulo2TablaDto();
        }

        /// <summary>
        /// Route grid-final-novendidos; same shape as the rest of the family.
        /// </summary>
        public async Task<Articulo2TablaDto> ObtenerTodosGridControlFinalNoVendidos(int aut, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/articulo2/grid-final-novendidos?aut={aut}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<Articulo2TablaDto>().ConfigureAwait(false) ?? new Articulo2TablaDto();
        }

        /// <summary>
        /// Route grid-final-posefracciones; same shape as the rest of the family.
        /// </summary>
        public async Task<Articulo2TablaDto> ObtenerTodosGridControlFinalPoseFracciones(int aut, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/articulo2/grid-final-posefracciones?aut={aut}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<Articulo2TablaDto>().ConfigureAwait(false) ?? new Articulo2TablaDto();
        }

        /// <summary>
        /// Route grid-final-noposefracciones, the last member of the family.
        /// </summary>
        public async Task<Articulo2TablaDto> ObtenerTodosGridControlFinalNoPoseFracciones(int aut, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/articulo2/grid-final-noposefracciones?aut={aut}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<Articulo2TablaDto>().ConfigureAwait(false) ?? new Articulo2TablaDto();
        }

        /// <summary>
        /// Unfiltered listing for one company, returned as the table DTO.
        /// </summary>
        public async Task<Articulo2TablaDto> ObtenerTodos(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/articulo2/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<Articulo2TablaDto>().ConfigureAwait(false) ?? new Articulo2TablaDto();
        }

        /// <summary>
        /// Stock comes back as a double with no fallback. Like CantReg, a null body throws instead
        /// of returning 0. Both the article and warehouse codes are escaped.
        /// </summary>
        public async Task<double> ObtenerStockUnAlmacen(string codarticulo, string codalmacen, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/articulo2/obtener-stock-un-almacen?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codalmacen={Uri.EscapeDataString(codalmacen ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<double>().ConfigureAwait(false);
        }

        /// <summary>
        /// Same parameters and result type as ObtenerStockUnAlmacen, sent to the committed-stock
        /// route.
        /// </summary>
        public async Task<double> ObtenerStockComprometidoUnAlmacen(string codarticulo, string codalmacen, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/articulo2/obtener-stock-comprometido-un-almacen?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codalmacen={Uri.EscapeDataString(codalmacen ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<double>().ConfigureAwait(false);
        }

        /// <summary>
        /// Builds the input DTO from the arguments, mapping a null code to "". It awaits the POST
        /// done by EliminarSiSinMovimientos and wraps the returned int so callers that expect a
        /// table can read it.
        /// </summary>
        public async Task<Articulo2TablaDto> ExistenMovimientosYarticulo(string codarticulo, int codempresa)
        {
            // Delega en EliminarSiSinMovimientos y devuelve el estado como tabla de una fila.
            int estado = await EliminarSiSinMovimientos(new ArticuloEliminarInputDto
            {
                Codarticulo = codarticulo ?? "",
                Codempresa = codempresa
            }).ConfigureAwait(false);
            // The collection initializers have no "new", so they call Add on the Columnas and
            // Filas instances the DTO already holds, and those must be non-null after
            // construction. For example, estado 1 yields Columnas ["estado"] and Filas [[1]].
            return new Articulo2TablaDto
            {
                Columnas = { "estado" },
                Filas = { new List<object?> { estado } }
            };
        }

        /// <summary>
        /// Posts the input as JSON and reads a bare int from the body. As with the other value
        /// types, a null or non-numeric body throws.
        /// </summary>
        public async Task<int> EliminarSiSinMovimientos(ArticuloEliminarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/articulo2/eliminar-si-sin-movimientos", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        /// <summary>
        /// Both text parameters are escaped here, including tipo1, which is a string in this
        /// method. A null tipo1 goes out as "tipo1=".
        /// </summary>
        public async Task<Articulo2TablaDto> ObtenerImagenesLocales(string codigo, string tipo1, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/articulo2/obtener-imagenes-locales?codigo={Uri.EscapeDataString(codigo ?? "")}&tipo1={Uri.EscapeDataString(tipo1 ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<Articulo2TablaDto>().ConfigureAwait(false) ?? new Articulo2TablaDto();
        }

        /// <summary>
        /// PostAsJsonAsync serializes the DTO with web defaults (camelCase property names) and sets
        /// the JSON content type. The server's binding must match those names.
        /// </summary>
        public async Task<Articulo2WriteResultDto> Agregar(Articulo2GuardarDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/articulo2/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A null body yields a default-constructed write result; what its default field values
            // signal is defined by that DTO, not here.
            return await resp.Content.ReadFromJsonAsync<Articulo2WriteResultDto>().ConfigureAwait(false) ?? new Articulo2WriteResultDto();
        }

        /// <summary>
        /// Same request and fallback as Agregar, sent to the modificar route.
        /// </summary>
        public async Task<Articulo2WriteResultDto> Modificar(Articulo2GuardarDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/articulo2/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<Articulo2WriteResultDto>().ConfigureAwait(false) ?? new Articulo2WriteResultDto();
        }

        /// <summary>
        /// The POST carries no body (null content). The article and company travel only in the
        /// query string, escaped like the GET parameters.
        /// </summary>
        public async Task<Articulo2WriteResultDto> Eliminar(string codarticulo, int codempresa)
        {
            using var resp = await _http.PostAsync($"api/articulo2/eliminar?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<Articulo2WriteResultDto>().ConfigureAwait(false) ?? new Articulo2WriteResultDto();
        }

        /// <summary>
        /// Posts the DUC update DTO as JSON; the result follows the shared write-result fallback.
        /// </summary>
        public async Task<Articulo2WriteResultDto> ActualizaDUC(Articulo2ActualizaDucDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/articulo2/actualiza-duc", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<Articulo2WriteResultDto>().ConfigureAwait(false) ?? new Articulo2WriteResultDto();
        }

        /// <summary>
        /// Posts the auxiliary-data DTO as JSON to actualiza-datos-auxiliar.
        /// </summary>
        public async Task<Articulo2WriteResultDto> ActualizaDatosAuxiliar(Articulo2DatosAuxiliarDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/articulo2/actualiza-datos-auxiliar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<Articulo2WriteResultDto>().ConfigureAwait(false) ?? new Articulo2WriteResultDto();
        }

        /// <summary>
        /// Posts the creation DTO to crear-articulo-h and returns the shared write-result type.
        /// </summary>
        public async Task<Articulo2WriteResultDto> CrearArticuloH(Articulo2CrearArticuloHDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/articulo2/crear-articulo-h", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<Articulo2WriteResultDto>().ConfigureAwait(false) ?? new Articulo2WriteResultDto();
        }

        /// <summary>
        /// Posts the stock update as JSON. The client does no arithmetic; the quantities in the DTO
        /// are sent as given.
        /// </summary>
        public async Task<Articulo2WriteResultDto> ActualizarStock(Articulo2ActualizarStockDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/articulo2/actualizar-stock", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<Articulo2WriteResultDto>().ConfigureAwait(false) ?? new Articulo2WriteResultDto();
        }

        /// <summary>
        /// Posts the image registration DTO; the image data travels inside the JSON body as the DTO
        /// defines it.
        /// </summary>
        public async Task<Articulo2WriteResultDto> RegistrarImagen(Articulo2RegistrarImagenDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/articulo2/registrar-imagen", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<Articulo2WriteResultDto>().ConfigureAwait(false) ?? new Articulo2WriteResultDto();
        }

        #region Envases retornables (api/articulo2/envases)

        /// <summary>
        /// Returns the envase groups for the company, with an empty list on a null body.
        /// </summary>
        public async Task<List<EnvaseGrupoDto>> ObtenerGruposEnvase(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/articulo2/envases/grupos?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<EnvaseGrupoDto>>().ConfigureAwait(false) ?? new List<EnvaseGrupoDto>();
        }

        /// <summary>
        /// Empty filters are sent as empty values instead of being omitted, so both tipoEnvase and
        /// estado are always in the query, e.g. "&amp;tipoEnvase=&amp;estado=".
        /// </summary>
        public async Task<List<EnvaseRetornableDto>> ObtenerEnvases(int codempresa, string tipoEnvase, string estado)
        {
            var url = $"api/articulo2/envases/grid?codempresa={codempresa}"
                      + $"&tipoEnvase={Uri.EscapeDataString(tipoEnvase ?? "")}"
                      + $"&estado={Uri.EscapeDataString(estado ?? "")}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<EnvaseRetornableDto>>().ConfigureAwait(false) ?? new List<EnvaseRetornableDto>();
        }

        /// <summary>
        /// Unlike the other reads, there is no fallback: a JSON null body returns null, so callers
        /// must handle a null EnvaseRetornableDto.
        /// </summary>
        public async Task<EnvaseRetornableDto?> ObtenerEnvase(string codarticulo, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/articulo2/envases/uno?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<EnvaseRetornableDto>().ConfigureAwait(false);
        }

        /// <summary>
        /// Posts the envase DTO to envases/agregar and falls back to an empty EnvaseWriteResultDto.
        /// </summary>
        public async Task<EnvaseWriteResultDto> AgregarEnvase(EnvaseGuardarDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/articulo2/envases/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<EnvaseWriteResultDto>().ConfigureAwait(false) ?? new EnvaseWriteResultDto();
        }

        /// <summary>
        /// Same DTO type as AgregarEnvase, sent to the modificar route.
        /// </summary>
        public async Task<EnvaseWriteResultDto> ModificarEnvase(EnvaseGuardarDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/articulo2/envases/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<EnvaseWriteResultDto>().ConfigureAwait(false) ?? new EnvaseWriteResultDto();
        }

        /// <summary>
        /// Bodyless POST like Eliminar; the identifying values are only in the query string.
        /// </summary>
        public async Task<EnvaseWriteResultDto> EliminarEnvase(string codarticulo, int codempresa)
        {
            using var resp = await _http.PostAsync($"api/articulo2/envases/eliminar?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<EnvaseWriteResultDto>().ConfigureAwait(false) ?? new EnvaseWriteResultDto();
        }

        /// <summary>
        /// Uses a hand-built HttpRequestMessage because the idempotency header is set per request,
        /// not on the shared client. Setting it on the client would change every later request.
        /// </summary>
        public async Task<EnvaseWriteResultDto> CambiarEstadoEnvase(EnvaseCambiarEstadoDto input)
        {
            // Idempotency-Key nueva por llamada
            using var req = new HttpRequestMessage(HttpMethod.Post, "api/articulo2/envases/cambiar-estado-atomico")
            {
                Content = JsonContent.Create(input)
            };
            // The key is a new GUID in "D" format: 32 hex digits with hyphens, 36 characters. It
            // is created inside the method and never returned, so two calls always carry two
            // distinct keys. TryAddWithoutValidation skips the header value parsing that Add
            // performs.
            req.Headers.TryAddWithoutValidation("X-Idempotency-Key", Guid.NewGuid().ToString("D"));
            // Both req and resp are disposed by their using declarations once the body has been
            // read.
            using var resp = await _http.SendAsync(req).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<EnvaseWriteResultDto>().ConfigureAwait(false) ?? new EnvaseWriteResultDto();
        }

        /// <summary>
        /// Same hand-built request and fresh key as CambiarEstadoEnvase, but the request goes
        /// through a different client.
        /// </summary>
        public async Task<EnvaseImportarResultDto> ImportarEnvases(EnvaseImportarDto input)
        {
            // Idempotency-Key nueva por llamada + HttpClient de guardado.
            using var req = new HttpRequestMessage(HttpMethod.Post, "api/articulo2/envases/importar-atomico")
            {
                Content = JsonContent.Create(input)
            };
            req.Headers.TryAddWithoutValidation("X-Idempotency-Key", Guid.NewGuid().ToString("D"));
            // Sends through the client HttpFactory.GuardadoPara returns for _http, not through
            // _http directly. The message and its key are built first, so that client receives
            // them unchanged.
            using var resp = await HttpFactory.GuardadoPara(_http).SendAsync(req).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<EnvaseImportarResultDto>().ConfigureAwait(false) ?? new EnvaseImportarResultDto();
        }

        public async Task<List<EnvaseCompraDto>> BuscarComprasEnvases(int codempresa, string texto)
        {
            // The search text is escaped, and a null texto becomes an empty value.
            var url = $"api/articulo2/envases/compras?codempresa={codempresa}&texto={Uri.EscapeDataString(texto ?? "")}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<EnvaseCompraDto>>().ConfigureAwait(false) ?? new List<EnvaseCompraDto>();
        }

        /// <summary>
        /// codcompra is an int and goes into the query unescaped, next to the company.
        /// </summary>
        public async Task<List<EnvaseCompraLineaDto>> ObtenerLineasCompraEnvases(int codempresa, int codcompra)
        {
            using var resp = await _http.GetAsync($"api/articulo2/envases/compras/lineas?codempresa={codempresa}&codcompra={codcompra}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<EnvaseCompraLineaDto>>().ConfigureAwait(false) ?? new List<EnvaseCompraLineaDto>();
        }

        /// <summary>
        /// Mirrors ImportarEnvases: a per-call GUID key and the client from
        /// HttpFactory.GuardadoPara.
        /// </summary>
        public async Task<EnvaseRegistrarDesdeCompraResultDto> RegistrarEnvasesDesdeCompra(EnvaseRegistrarDesdeCompraDto input)
        {
            // Idempotency-Key nueva por llamada + HttpClient de guardado.
            using var req = new HttpRequestMessage(HttpMethod.Post, "api/articulo2/envases/registrar-desde-compra-atomico")
            {
                Content = JsonContent.Create(input)
            };
            req.Headers.TryAddWithoutValidation("X-Idempotency-Key", Guid.NewGuid().ToString("D"));
            // As in ImportarEnvases, the request carrying the key is sent through the GuardadoPara
            // client.
            using var resp = await HttpFactory.GuardadoPara(_http).SendAsync(req).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<EnvaseRegistrarDesdeCompraResultDto>().ConfigureAwait(false) ?? new EnvaseRegistrarDesdeCompraResultDto();
        }

        /// <summary>
        /// Returns the summary DTO, or an empty one when the body is null.
        /// </summary>
        public async Task<EnvaseResumenDto> ObtenerResumenEnvases(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/articulo2/envases/resumen?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<EnvaseResumenDto>().ConfigureAwait(false) ?? new EnvaseResumenDto();
        }

        /// <summary>
        /// The only method on the api/mobile/logistica route instead of api/articulo2.
        /// </summary>
        public async Task<EnvaseInventarioPaginaDto> ObtenerInventarioEnvases(int codempresa, string tipoEnvase, string ubicacion, string estado, string texto, int pagina, int tamanoPagina)
        {
            // Query names differ from the parameter names: tipoEnvase is sent as "tipo" and
            // tamanoPagina as "tamano". pagina and tamanoPagina pass through unchecked, so pagina
            // 2 with tamanoPagina 50 yields "&pagina=2&tamano=50".
            var url = $"api/mobile/logistica/envases?codempresa={codempresa}"
                      + $"&tipo={Uri.EscapeDataString(tipoEnvase ?? "")}"
                      + $"&ubicacion={Uri.EscapeDataString(ubicacion ?? "")}"
                      + $"&estado={Uri.EscapeDataString(estado ?? "")}"
                      + $"&texto={Uri.EscapeDataString(texto ?? "")}"
                      + $"&pagina={pagina}&tamano={tamanoPagina}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<EnvaseInventarioPaginaDto>().ConfigureAwait(false) ?? new EnvaseInventarioPaginaDto();
        }

        /// <summary>
        /// Lists the envase transit guides for the company, with an empty list on a null body.
        /// </summary>
        public async Task<List<EnvaseGuiaTransitoDto>> ObtenerGuiasEnTransitoEnvases(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/articulo2/envases/en-transito-por-guia?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<EnvaseGuiaTransitoDto>>().ConfigureAwait(false) ?? new List<EnvaseGuiaTransitoDto>();
        }

        #endregion
    }
}
