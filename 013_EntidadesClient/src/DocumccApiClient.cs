/*
 * Implements IDocumccService by turning each call into an HTTP request against routes under
 * api/documcc. Queries use GET with query-string parameters, and writes use POST with either a
 * JSON body or parameters in the query string and no body. Each call that sends its own request
 * awaits the response, calls EnsureSuccessStatusCode so a non-success status surfaces as
 * HttpRequestException, and then deserializes the JSON body into the return type. Null string
 * arguments are sent as empty strings, and null input DTOs are replaced by new empty instances.
 * Most reference-type results fall back to a new empty DTO, list or string when the body
 * deserializes to null. The atomic add is handed to a DurableHttpPostClient and, like the bulk
 * import, is sent through HttpFactory.GuardadoPara(_http) instead of _http directly.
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
    /// Cliente HTTP para el servicio de documentos C&C.
    /// <para>
    /// Las consultas y las escrituras se envian por HTTP directo.
    /// <see cref="AgregarAtomicoAsync"/> se envia por la cola duradera
    /// <see cref="DurableHttpPostClient"/>.
    /// </para>
    /// </summary>
    public class DocumccApiClient : IDocumccService
    {
        /// <summary>
        /// Every inline request goes through this client with a relative URL, so HttpClient needs a
        /// BaseAddress set, or the calls throw InvalidOperationException before anything is sent.
        /// </summary>
        private readonly HttpClient _http;
        /// <summary>
        /// Created once per DocumccApiClient and used only by AgregarAtomicoAsync; all other
        /// methods bypass it.
        /// </summary>
        private readonly DurableHttpPostClient _durable = new DurableHttpPostClient();

        /// <summary>
        /// Uses whatever HttpClient HttpFactory.Instance exposes, so the base address and headers
        /// come from that factory.
        /// </summary>
        public DocumccApiClient() : this(HttpFactory.Instance) { }
        /// <summary>
        /// Rejects a null client at construction, so the failure shows up here rather than as a
        /// NullReferenceException on the first request.
        /// </summary>
        public DocumccApiClient(HttpClient http) { _http = http ?? throw new ArgumentNullException(nameof(http)); }

        // ---------- Consultas ----------

        public async Task<DocumccDto> Top1ByPk(string tipodoc, int numero, int codempresa)
        {
            // Uri.EscapeDataString throws on null, hence the ?? ""; escaping keeps spaces, & or =
            // inside tipodoc from splitting the query. For example, "FA C" is sent as "FA%20C".
            // The int parameters need no escaping.
            string url = $"api/documcc/top1-by-pk?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&numero={numero}&codempresa={codempresa}";
            // The using declaration disposes the response, and with it the content stream, when
            // the method returns after reading the body.
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            // A 404 or 500 throws here, so callers never see a default DTO for a failed request;
            // the empty DTO only covers a successful JSON null body.
            resp.EnsureSuccessStatusCode();
            // A body of literal null becomes a new empty DocumccDto, so callers get a non-null
            // object. An empty or malformed body still throws JsonException.
            return await resp.Content.ReadFromJsonAsync<DocumccDto>().ConfigureAwait(false) ?? new DocumccDto();
        }

        public async Task<DocumccDto> Top1ByAsociado(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
        {
            // Looks up by the associated document (tipodocaso, numerodocaso) plus the target
            // tipodoc; both string keys are escaped independently, and null values become empty
            // strings.
            string url = $"api/documcc/top1-by-asociado?tipodocaso={Uri.EscapeDataString(tipodocaso ?? "")}&numerodocaso={numerodocaso}&codempresa={codempresa}&tipodoc={Uri.EscapeDataString(tipodoc ?? "")}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DocumccDto>().ConfigureAwait(false) ?? new DocumccDto();
        }

        public async Task<int> CantReg(int codempresa)
        {
            string url = $"api/documcc/cant-reg?codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // int is a value type, so there is no null fallback; a JSON null or a non-numeric body
            // throws JsonException instead of returning 0.
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<DocumccTablaDto> ObtenerTodos(int codempresa)
        {
            string url = $"api/documcc/obtener-todos?codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DocumccTablaDto>().ConfigureAwait(false) ?? new DocumccTablaDto();
        }

        public async Task<DocumccTablaDto> ObtenerTodos2Tipo(int codempresa)
        {
            string url = $"api/documcc/obtener-todos2-tipo?codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DocumccTablaDto>().ConfigureAwait(false) ?? new DocumccTablaDto();
        }

        public async Task<DocumccTablaDto> ObtenerTodosTipoDoc(string tipo, int codempresa)
        {
            string url = $"api/documcc/obtener-todos-tipo-doc?tipo={Uri.EscapeDataString(tipo ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DocumccTablaDto>().ConfigureAwait(false) ?? new DocumccTablaDto();
        }

        public async Task<DocumccTablaDto> CuentaCxc(string codcliente, int codempresa)
        {
            string url = $"api/documcc/cuenta-cxc?codcliente={Uri.EscapeDataString(codcliente ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DocumccTablaDto>().ConfigureAwait(false) ?? new DocumccTablaDto();
        }

        public async Task<DocumccTablaDto> ObtenerDocumentosPendientes(int codcobro, string codcliente, int codempresa)
        {
            string url = $"api/documcc/obtener-documentos-pendientes?codcobro={codcobro}&codcliente={Uri.EscapeDataString(codcliente ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DocumccTablaDto>().ConfigureAwait(false) ?? new DocumccTablaDto();
        }

        public async Task<DocumccTablaDto> ObtenerPendientesGlobalFACTCXC(int codempresa, string cat1, string cat2)
        {
            string url = $"api/documcc/obtener-pendientes-global-factcxc?codempresa={codempresa}&cat1={Uri.EscapeDataString(cat1 ?? "")}&cat2={Uri.EscapeDataString(cat2 ?? "")}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DocumccTablaDto>().ConfigureAwait(false) ?? new DocumccTablaDto();
        }

        public async Task<DocumccPaginadoResultDto> ObtenerTodosPaginado(int codempresa, int paginaSolicitada, int registrosPagina)
        {
            // Page number and page size are sent unchecked; any range rules, such as whether pages
            // start at 0 or 1, are left to the server.
            string url = $"api/documcc/obtener-todos-paginado?codempresa={codempresa}&paginaSolicitada={paginaSolicitada}&registrosPagina={registrosPagina}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DocumccPaginadoResultDto>().ConfigureAwait(false) ?? new DocumccPaginadoResultDto();
        }

        public async Task<DocumccPaginadoResultDto> ObtenerTodosPaginadoBusqueda(DocumccPaginadoBusquedaInputDto input)
        {
            // The search criteria go in a JSON POST body rather than the query string; a null
            // input becomes an empty DTO, so the server always receives an object.
            using var resp = await _http.PostAsJsonAsync("api/documcc/obtener-todos-paginado-busqueda", input ?? new DocumccPaginadoBusquedaInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DocumccPaginadoResultDto>().ConfigureAwait(false) ?? new DocumccPaginadoResultDto();
        }

        public async Task<bool> ExisteReg(string tipodoc, int numero, int codempresa)
        {
            string url = $"api/documcc/existe-reg?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&numero={numero}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A false answer comes only from the body. A non-success status throws at the previous
            // line, so callers must catch HttpRequestException to distinguish "absent" from
            // "request failed".
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegAsociado(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
        {
            string url = $"api/documcc/existe-reg-asociado?tipodocaso={Uri.EscapeDataString(tipodocaso ?? "")}&numerodocaso={numerodocaso}&codempresa={codempresa}&tipodoc={Uri.EscapeDataString(tipodoc ?? "")}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Same shape as ExisteRegAsociado with the same four parameters; the two differ only
            // in the route they hit.
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegAsociado2(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
        {
            string url = $"api/documcc/existe-reg-asociado2?tipodocaso={Uri.EscapeDataString(tipodocaso ?? "")}&numerodocaso={numerodocaso}&codempresa={codempresa}&tipodoc={Uri.EscapeDataString(tipodoc ?? "")}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<int> ObtenerNumero(string tipodoc, int codempresa)
        {
            string url = $"api/documcc/obtener-numero?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Each call is a fresh round trip with no client-side caching, so two calls before a
            // write can return the same number.
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<int> ObtenerNumeroADEL(string tipodoc, int codempresa)
        {
            string url = $"api/documcc/obtener-numero-adel?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Same parameters and int result as ObtenerNumero, but read from the -adel route.
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<DocumccPosicionDto> ObtenerPosicion(string tipodoc, int numero, int codempresa, int registrosPagina)
        {
            // The record key (tipodoc, numero, codempresa) travels together with registrosPagina,
            // so the server receives the page size alongside the record it is locating.
            string url = $"api/documcc/obtener-posicion?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&numero={numero}&codempresa={codempresa}&registrosPagina={registrosPagina}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DocumccPosicionDto>().ConfigureAwait(false) ?? new DocumccPosicionDto();
        }

        // ---------- Escrituras ----------

        public async Task Agregar(DocumccAgregarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/documcc/agregar", input ?? new DocumccAgregarInputDto()).ConfigureAwait(false);
            // No result is read; success is signalled only by the status code, with failures
            // thrown here.
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Unlike the other writes, this request goes through HttpFactory.GuardadoPara(_http)
        /// rather than _http. It is still sent inline and awaited here, with its status checked
        /// before the result is read.
        /// </summary>
        public async Task<ImportarCatalogoResultDto> ImportarAtomico(List<DocumccAgregarInputDto> items)
        {
            // Lote grande puntual: se envia inline (sin cola).
            using var resp = await HttpFactory.GuardadoPara(_http).PostAsJsonAsync("api/documcc/importar-atomico", items).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ImportarCatalogoResultDto>().ConfigureAwait(false);
        }

        public async Task<int> AgregarSP(DocumccAgregarInputDto input)
        {
            // Returns the int the server writes in the response body; the value comes entirely
            // from the server.
            using var resp = await _http.PostAsJsonAsync("api/documcc/agregar-sp", input ?? new DocumccAgregarInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task Modificar(DocumccModificarInputDto input)
        {
            // Modificar and ModificarSP share DocumccModificarInputDto and differ only in the
            // route.
            using var resp = await _http.PostAsJsonAsync("api/documcc/modificar", input ?? new DocumccModificarInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ModificarSP(DocumccModificarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/documcc/modificar-sp", input ?? new DocumccModificarInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ModificarNCI(DocumccModificarNCIInputDto input)
        {
            // Takes its own DTO type, DocumccModificarNCIInputDto, so the modificar-nci route
            // receives a different body shape than modificar.
            using var resp = await _http.PostAsJsonAsync("api/documcc/modificar-nci", input ?? new DocumccModificarNCIInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizarTipoFactura(DocumccActualizarTipoFacturaInputDto input)
        {
            // Null input is replaced by an empty DTO, so the route always receives a JSON object
            // even when the caller passes nothing.
            using var resp = await _http.PostAsJsonAsync("api/documcc/actualizar-tipo-factura", input ?? new DocumccActualizarTipoFacturaInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(string tipodoc, int numero, int codempresa)
        {
            string url = $"api/documcc/eliminar?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&numero={numero}&codempresa={codempresa}";
            // Deletion is a POST with null content; the whole key is in the query string, and any
            // status failure throws at the next line.
            using var resp = await _http.PostAsync(url, null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizarSaldo(DocumccActualizarSaldoInputDto input)
        {
            // Like the other body-only writes, nothing is read back; only the status code reports
            // the outcome.
            using var resp = await _http.PostAsJsonAsync("api/documcc/actualizar-saldo", input ?? new DocumccActualizarSaldoInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Version ATOMICA. Se envia por la cola duradera
        /// <see cref="DurableHttpPostClient"/>.
        /// </summary>
        public async Task<DocumccAtomicoResultDto> AgregarAtomicoAsync(DocumccAtomicoInputDto input)
        {
            // Sending, status handling and deserialization are delegated to
            // _durable.PostForResultAsync. This method does not call EnsureSuccessStatusCode
            // itself, so its error and retry behaviour is whatever that client does. The request
            // goes out through the client returned by HttpFactory.GuardadoPara(_http).
            return await _durable.PostForResultAsync<DocumccAtomicoResultDto>(
                HttpFactory.GuardadoPara(_http),
                "api/documcc/agregar-atomico",
                input ?? new DocumccAtomicoInputDto()).ConfigureAwait(false);
        }

        public async Task<string> CodigoImpuestoExento()
        {
            using var resp = await _http.GetAsync("api/documcc/codigo-impuesto-exento").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A parameterless GET; a JSON null body becomes "", so callers get a non-null string.
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "";
        }

        public async Task<DocumccTablaDto> ActualizarCxC(string codcliente, int codempresa)
        {
            // The two arguments are wrapped in a DocumccActualizarCxcInputDto and sent as a JSON
            // body, not as query parameters; a null codcliente becomes "".
            using var resp = await _http.PostAsJsonAsync("api/documcc/actualizar-cxc",
                new DocumccActualizarCxcInputDto { codcliente = codcliente ?? "", codempresa = codempresa }).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Although this call writes, it also returns a table read from the response body,
            // falling back to an empty DocumccTablaDto on a JSON null.
            return await resp.Content.ReadFromJsonAsync<DocumccTablaDto>().ConfigureAwait(false) ?? new DocumccTablaDto();
        }

        public async Task<DocumccTablaDto> ObtenerDocumentosPendientesRet(int codRetencion, string codcliente, int codempresa)
        {
            // Mirrors ObtenerDocumentosPendientes but keys on codRetencion instead of codcobro and
            // uses the -ret route.
            string url = $"api/documcc/obtener-documentos-pendientes-ret?codRetencion={codRetencion}&codcliente={Uri.EscapeDataString(codcliente ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DocumccTablaDto>().ConfigureAwait(false) ?? new DocumccTablaDto();
        }

        public async Task AnularDocumcc(string tipodoc, int numerodoc, int codempresa)
        {
            // The query key here is numerodoc, not numero as in Eliminar, so the two must not be
            // swapped when the routes change.
            string url = $"api/documcc/anular-documcc?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&numerodoc={numerodoc}&codempresa={codempresa}";
            using var resp = await _http.PostAsync(url, null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActivarDocumcc(string tipodoc, int numerodoc, int codempresa)
        {
            string url = $"api/documcc/activar-documcc?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&numerodoc={numerodoc}&codempresa={codempresa}";
            // Same key and shape as AnularDocumcc, sent to the activar-documcc route instead.
            using var resp = await _http.PostAsync(url, null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task AnularDocumccAso(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
        {
            // Acts on documents found through the associated key (tipodocaso, numerodocaso) plus
            // tipodoc, with both strings escaped.
            string url = $"api/documcc/anular-documcc-aso?tipodocaso={Uri.EscapeDataString(tipodocaso ?? "")}&numerodocaso={numerodocaso}&codempresa={codempresa}&tipodoc={Uri.EscapeDataString(tipodoc ?? "")}";
            using var resp = await _http.PostAsync(url, null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActivarDocumccAso(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
        {
            string url = $"api/documcc/activar-documcc-aso?tipodocaso={Uri.EscapeDataString(tipodocaso ?? "")}&numerodocaso={numerodocaso}&codempresa={codempresa}&tipodoc={Uri.EscapeDataString(tipodoc ?? "")}";
            // Counterpart of AnularDocumccAso on the activar-documcc-aso route, with identical
            // parameters.
            using var resp = await _http.PostAsync(url, null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<string> SpCrearRetencioncxc(string tipodoc, int coddoc, int codempresa, string nroretiva)
        {
            // A POST with no body whose four parameters, two of them escaped strings, travel in
            // the query; the string result falls back to "" on a JSON null.
            string url = $"api/documcc/sp-crear-retencioncxc?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&coddoc={coddoc}&codempresa={codempresa}&nroretiva={Uri.EscapeDataString(nroretiva ?? "")}";
            using var resp = await _http.PostAsync(url, null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "";
        }

        public async Task<double> ObtenerSaldoPendiente(string codcliente, int codempresa)
        {
            string url = $"api/documcc/obtener-saldo-pendiente?codcliente={Uri.EscapeDataString(codcliente ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Deserialized as double, so a decimal amount such as 1234.56 is read as a binary
            // floating-point value; a JSON null throws rather than yielding 0.
            return await resp.Content.ReadFromJsonAsync<double>().ConfigureAwait(false);
        }

        public async Task<DocumccTablaDto> ObtenerDocumentosPendientesPositivos(string codcliente, int codempresa)
        {
            string url = $"api/documcc/obtener-documentos-pendientes-positivos?codcliente={Uri.EscapeDataString(codcliente ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Same parameters as ObtenerSaldoPendiente, but returns the document table instead of
            // a single amount.
            return await resp.Content.ReadFromJsonAsync<DocumccTablaDto>().ConfigureAwait(false) ?? new DocumccTablaDto();
        }

        public async Task<double> ObtenerSaldoFactura(int numero, int codempresa)
        {
            string url = $"api/documcc/obtener-saldo-factura?numero={numero}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Keyed only by numero and codempresa, with no tipodoc, so the route alone decides
            // which document type is looked up.
            return await resp.Content.ReadFromJsonAsync<double>().ConfigureAwait(false);
        }

        public async Task<DocumccTablaDto> ObtenerSaldoFactura_2(int numero, int codempresa)
        {
            string url = $"api/documcc/obtener-saldo-factura-2?numero={numero}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Same parameters as ObtenerSaldoFactura, but returns a DocumccTablaDto instead of a
            // single double.
            return await resp.Content.ReadFromJsonAsync<DocumccTablaDto>().ConfigureAwait(false) ?? new DocumccTablaDto();
        }

        public async Task<List<DocumccTablaDto>> VerificarRetencionesFactura(int codempresa, int codfactura)
        {
            string url = $"api/documcc/verificar-retenciones-factura?codempresa={codempresa}&codfactura={codfactura}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Returns a list of tables; a JSON null becomes an empty list, so callers can iterate
            // without a null check.
            return await resp.Content.ReadFromJsonAsync<List<DocumccTablaDto>>().ConfigureAwait(false) ?? new List<DocumccTablaDto>();
        }

        public async Task<DocumccTablaDto> ReconstruirSaldoFactura(int codempresa, int codfactura)
        {
            string url = $"api/documcc/reconstruir-saldo-factura?codempresa={codempresa}&codfactura={codfactura}";
            // Sent as a POST with null content and the parameters in the query. The resulting
            // table is read from the response, with an empty DTO on a JSON null.
            using var resp = await _http.PostAsync(url, null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DocumccTablaDto>().ConfigureAwait(false) ?? new DocumccTablaDto();
        }
    }
}
