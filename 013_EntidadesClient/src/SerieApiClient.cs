/*
 * Implements ISerieService by turning each call into one HTTP request under api/serie on a shared
 * HttpClient and decoding the JSON reply. Lookups send their arguments in the query string, and
 * writes send them either in the query string or as a JSON body. Every method calls
 * EnsureSuccessStatusCode, so unexpected failures surface as exceptions. Several paths first turn
 * 404 and 400 into a neutral result instead: null for single objects, an empty list, false or 0.
 * The only instance state is the HttpClient passed in or taken from HttpFactory.Instance.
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
    public class SerieApiClient : ISerieService
    {
        /// <summary>
        /// Every request uses a relative path such as api/serie/existe, so this client needs a
        /// BaseAddress for those paths to resolve; this class never disposes it.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// Chains to the other constructor, so the null check there also covers
        /// HttpFactory.Instance.
        /// </summary>
        public SerieApiClient() : this(HttpFactory.Instance) { }
        public SerieApiClient(HttpClient http) { _http = http ?? throw new ArgumentNullException(nameof(http)); }

        /// <summary>
        /// Escapes a value for a query string, so "A&amp;B" is sent as "A%26B" and cannot split
        /// into a second parameter; null becomes an empty value such as "codSerie=".
        /// </summary>
        private static string E(string v) => Uri.EscapeDataString(v ?? "");

        public async Task<SerieDto> Top1(string codSerie, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/serie/top1?codSerie={E(codSerie)}&codempresa={codempresa}").ConfigureAwait(false);
            // A 404 or 400 means "no such serie" to callers and yields null; any other non-success
            // status throws on the next line.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            // Can also be null when the server replies with a JSON null body.
            return await resp.Content.ReadFromJsonAsync<SerieDto>().ConfigureAwait(false);
        }

        public async Task<int> CantReg(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/serie/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
            // Unlike the numeric helpers further down, a 404 or 400 here throws instead of
            // becoming 0.
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<SerieListaDto>> ObtenerTodos(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/serie/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body becomes an empty list, so callers can iterate without a null check;
            // error statuses still throw.
            return await resp.Content.ReadFromJsonAsync<List<SerieListaDto>>().ConfigureAwait(false) ?? new List<SerieListaDto>();
        }

        public async Task<List<SerieListaDto>> ObtenerTop1(string codSerie, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/serie/obtener-top1?codSerie={E(codSerie)}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<SerieListaDto>>().ConfigureAwait(false) ?? new List<SerieListaDto>();
        }

        public async Task<List<string>> ObtenerLIQ_confirmacion(string serie, string nrodoc, int codempresa)
        {
            // Both serie and nrodoc go through E, so document numbers with separators such as "-"
            // or "/" arrive intact.
            using var resp = await _http.GetAsync($"api/serie/obtener-liq-confirmacion?serie={E(serie)}&nrodoc={E(nrodoc)}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<string>>().ConfigureAwait(false) ?? new List<string>();
        }

        public async Task<List<string>> ObtenerRETEN_confirmacion(string serie, string nrodoc, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/serie/obtener-reten-confirmacion?serie={E(serie)}&nrodoc={E(nrodoc)}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<string>>().ConfigureAwait(false) ?? new List<string>();
        }

        public async Task<SerieImpresoraDto> ObtenerImpresora(string serie, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/serie/obtener-impresora?serie={E(serie)}&codempresa={codempresa}").ConfigureAwait(false);
            // The same null-on-404/400 rule as Top1, so callers must null-check before reading
            // printer fields.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<SerieImpresoraDto>().ConfigureAwait(false);
        }

        public Task<List<SerieCboDto>> ObtenerTodosCbo(int codempresa) =>
            GetCbo($"api/serie/obtener-todos-cbo?codempresa={codempresa}");

        public Task<List<SerieCboDto>> ObtenerTodosCboRetencion(int codempresa) =>
            GetCbo($"api/serie/obtener-todos-cbo-retencion?codempresa={codempresa}");

        public Task<List<SerieCboDto>> ObtenerTodosCboFactura(int codempresa) =>
            GetCbo($"api/serie/obtener-todos-cbo-factura?codempresa={codempresa}");

        public Task<List<SerieCboDto>> ObtenerCboSucursal(int codempresa, string sucursal) =>
            GetCbo($"api/serie/obtener-cbo-sucursal?codempresa={codempresa}&sucursal={E(sucursal)}");

        public Task<List<SerieCboDto>> ObtenerCboSucursalRetencion(int codempresa, string sucursal) =>
            GetCbo($"api/serie/obtener-cbo-sucursal-retencion?codempresa={codempresa}&sucursal={E(sucursal)}");

        public Task<List<SerieCboDto>> ObtenerCboFacturaSucursal(int codempresa, string sucursal) =>
            GetCbo($"api/serie/obtener-cbo-factura-sucursal?codempresa={codempresa}&sucursal={E(sucursal)}");

        /// <summary>
        /// Shared by the six combo-box loaders, which differ only in endpoint and query. A 404 or
        /// 400 gives an empty list, the same as a list with no rows, so callers cannot tell a
        /// rejected request from no data.
        /// </summary>
        private async Task<List<SerieCboDto>> GetCbo(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return new List<SerieCboDto>();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<SerieCboDto>>().ConfigureAwait(false) ?? new List<SerieCboDto>();
        }

        public Task<bool> ExisteReg(string codSerie, int codempresa) =>
            GetBool($"api/serie/existe?codSerie={E(codSerie)}&codempresa={codempresa}");

        public Task<bool> SerieEnUsoFactura(string codSerie, int codempresa) =>
            GetBool($"api/serie/en-uso-factura?codSerie={E(codSerie)}&codempresa={codempresa}");

        public Task<bool> SerieEnUsoNcredito(string codSerie, int codempresa) =>
            GetBool($"api/serie/en-uso-ncredito?codSerie={E(codSerie)}&codempresa={codempresa}");

        public Task<bool> SerieEnUsoRetencion(string codSerie, int codempresa) =>
            GetBool($"api/serie/en-uso-retencion?codSerie={E(codSerie)}&codempresa={codempresa}");

        /// <summary>
        /// Shared by the existence and in-use checks. A 404 or 400 reads as false, so ExisteReg
        /// reports "not found" and "bad request" the same way, and a SerieEnUso check answers "not
        /// in use".
        /// </summary>
        private async Task<bool> GetBool(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return false;
            resp.EnsureSuccessStatusCode();
            // The body must be a JSON true or false; anything else makes the deserializer throw.
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task Agregar(SerieAgregarInputDto input)
        {
            // Sends the DTO as a JSON body; callers get no result, only an exception on failure.
            using var resp = await _http.PostAsJsonAsync("api/serie/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(SerieAgregarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/serie/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ModificarImpresoras(SerieModificarImpresorasInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/serie/modificar-impresoras", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ModificarSerie(string codsucursal, string serie, int codempresa)
        {
            // All arguments travel in the query string, and the null content means the POST has no
            // body.
            using var resp = await _http.PostAsync(
                $"api/serie/modificar-serie?codsucursal={E(codsucursal)}&serie={E(serie)}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(string codSerie, int codempresa)
        {
            using var resp = await _http.PostAsync($"api/serie/eliminar?codSerie={E(codSerie)}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizaFijo(int numero, string codSerie, int codempresa)
        {
            // numero is written into the URL as a plain integer, while codSerie is escaped.
            using var resp = await _http.PostAsync(
                $"api/serie/actualiza-fijo?numero={numero}&codSerie={E(codSerie)}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<SerieTipoFacturacionDto> ObtenerTipoFacturacion(string serie, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/serie/tipo-facturacion?serie={E(serie)}&codempresa={codempresa}").ConfigureAwait(false);
            // Like Top1, a missing or rejected serie yields null instead of an exception.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<SerieTipoFacturacionDto>().ConfigureAwait(false);
        }

        public async Task<string> ObtenerSerie(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/serie/obtener-serie?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body is replaced by the string "0", so callers never get null here but
            // must treat "0" as "no serie".
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "0";
        }

        /// <summary>
        /// These nine methods share PostNumero and differ only in the endpoint they post to.
        /// </summary>
        public Task<int> ObtenerFactura(string serie, int codempresa) => PostNumero("api/serie/obtener-factura", serie, codempresa);
        public Task<int> ObtenerGuia(string serie, int codempresa) => PostNumero("api/serie/obtener-guia", serie, codempresa);
        public Task<int> ObtenerNcre(string serie, int codempresa) => PostNumero("api/serie/obtener-ncre", serie, codempresa);
        public Task<int> ObtenerNdeb(string serie, int codempresa) => PostNumero("api/serie/obtener-ndeb", serie, codempresa);
        public Task<int> ObtenerLq(string serie, int codempresa) => PostNumero("api/serie/obtener-lq", serie, codempresa);
        public Task<int> ObtenerReten(string serie, int codempresa) => PostNumero("api/serie/obtener-reten", serie, codempresa);
        public Task<int> ObtenerReten_n(string serie, int codempresa) => PostNumero("api/serie/obtener-reten-n", serie, codempresa);
        public Task<int> ObtenerRetenAtomico(string serie, int codempresa) => PostNumero("api/serie/obtener-reten-atomico", serie, codempresa);
        public Task<int> ObtenerNcreAtomico(string serie, int codempresa) => PostNumero("api/serie/obtener-ncre-atomico", serie, codempresa);

        /// <summary>
        /// Unlike the query-string calls, serie and codempresa go in a JSON body; a null serie is
        /// sent as "", as E does for queries. A 404 or 400 returns 0, which callers cannot tell
        /// apart from a real number 0. For example, a rejected request to obtener-factura yields 0.
        /// </summary>
        private async Task<int> PostNumero(string url, string serie, int codempresa)
        {
            var body = new SerieNumeroInputDto { serie = serie ?? "", codempresa = codempresa };
            using var resp = await _http.PostAsJsonAsync(url, body).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return 0;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        /// <summary>
        /// Same 404/400-to-0 rule as PostNumero, but for GET endpoints that take their arguments in
        /// the URL.
        /// </summary>
        private async Task<int> GetInt(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return 0;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task ActualizaRet(int numero, string codSerie, int codempresa)
        {
            // Same query-only POST shape as ActualizaGuia; the server receives numero, codSerie
            // and codempresa as parameters.
            using var resp = await _http.PostAsync(
                $"api/serie/actualiza-ret?numero={numero}&codSerie={E(codSerie)}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizaLiq(string codSerie, int codempresa)
        {
            // Unlike ActualizaRet and ActualizaGuia, no numero is sent; only the serie and company
            // identify what the server updates.
            using var resp = await _http.PostAsync($"api/serie/actualiza-liq?codSerie={E(codSerie)}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizaGuia(int numero, string codSerie, int codempresa)
        {
            using var resp = await _http.PostAsync(
                $"api/serie/actualiza-guia?numero={numero}&codSerie={E(codSerie)}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<List<SerieBusquedaDto>> ObtenerTodosBusqueda(SerieBusquedaInputDto input)
        {
            // A null input is replaced by a default-constructed DTO, so the server receives an
            // object body rather than a JSON null.
            var body = input ?? new SerieBusquedaInputDto();
            using var resp = await _http.PostAsJsonAsync("api/serie/obtener-todos-busqueda", body).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // As with the other list reads, a null body becomes an empty list, while any error
            // status throws, including 404 and 400.
            return await resp.Content.ReadFromJsonAsync<List<SerieBusquedaDto>>().ConfigureAwait(false) ?? new List<SerieBusquedaDto>();
        }
    }
}
