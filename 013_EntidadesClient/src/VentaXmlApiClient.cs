/*
 * Wraps the sales-XML routes of a remote HTTP API in typed async methods, one per route, so
 * callers work with DTOs instead of raw requests. Each method builds a relative URL (query strings
 * for reads, JSON bodies for writes), sends it, and turns any non-success status into an
 * HttpRequestException through EnsureSuccessStatusCode. It then deserializes the JSON reply,
 * substituting an empty DTO or list when the body is JSON null. Most calls use the injected
 * client, but the PDF, reconciliation, key-ingestion and ZIP-batch calls go through
 * HttpFactory.LongInstance, and contabilizar-factura goes through HttpFactory.GuardadoPara.
 * Withholding and staging operations require a GUID operation id, which is written into the body
 * and applied to the request through IdempotencyKeyHelper.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class VentaXmlApiClient
    {
        /// <summary>
        /// Client used by most methods; the relative api/venta-xml paths below resolve against its
        /// base address. It is supplied from outside and is not disposed by this class.
        /// </summary>
        private readonly System.Net.Http.HttpClient _http;

        /// <summary>
        /// Parameterless constructor falls back to whatever HttpFactory.Instance returns, so no
        /// client has to be passed in.
        /// </summary>
        public VentaXmlApiClient() : this(HttpFactory.Instance) { }
        public VentaXmlApiClient(System.Net.Http.HttpClient http)
        {
            // A null client fails here rather than at the first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<List<VentaEmitidaDto>> ObtenerEmitidosAsync(int codempresa)
        {
            // codempresa goes into the query string as a plain integer, e.g. 7 gives
            // api/venta-xml/emitidos?codempresa=7.
            using var resp = await _http.GetAsync($"api/venta-xml/emitidos?codempresa={codempresa}").ConfigureAwait(false);
            // A non-2xx status throws HttpRequestException before the body is read, so a server
            // error never comes back disguised as an empty list; every method below follows this
            // order.
            resp.EnsureSuccessStatusCode();
            // A body of JSON null yields an empty list, so callers can iterate without a null
            // check; a malformed body still throws a JSON exception.
            return await resp.Content.ReadFromJsonAsync<List<VentaEmitidaDto>>().ConfigureAwait(false) ?? new List<VentaEmitidaDto>();
        }

        public async Task<string> ObtenerXmlAsync(int id, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/venta-xml/{id}/xml?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The endpoint's XML is read as a JSON string literal, not raw text, so escaped quotes
            // and newlines are unescaped by the deserializer; JSON null becomes an empty string.
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "";
        }

        public async Task<IngestaVentaResultDto> IngestarXmlsAsync(int codempresa, List<string> xmls)
        {
            // A null xmls is replaced by an empty list so the body always carries an array, e.g.
            // {"codempresa":3,"xmls":[]}.
            var input = new { codempresa = codempresa, xmls = xmls ?? new List<string>() };
            using var resp = await _http.PostAsJsonAsync("api/venta-xml/ingestar-xmls", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<IngestaVentaResultDto>().ConfigureAwait(false) ?? new IngestaVentaResultDto();
        }

        public async Task<LeerPdfResultDto> LeerPdfAsync(LeerPdfInputDto input)
        {
            // Sent through HttpFactory.LongInstance instead of _http, so a client passed to the
            // constructor does not apply here; the same holds for the cuadre, ingerir-claves and
            // lote-zip methods below. A null input posts a default-constructed DTO.
            using var resp = await HttpFactory.LongInstance.PostAsJsonAsync("api/venta-xml/leer-pdf", input ?? new LeerPdfInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<LeerPdfResultDto>().ConfigureAwait(false) ?? new LeerPdfResultDto();
        }

        public async Task<CuadreEmitidosResultDto> CuadrarEmitidosAsync(CuadreEmitidosInputDto input)
        {
            using var resp = await HttpFactory.LongInstance.PostAsJsonAsync("api/venta-xml/cuadre-emitidos", input ?? new CuadreEmitidosInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<CuadreEmitidosResultDto>().ConfigureAwait(false) ?? new CuadreEmitidosResultDto();
        }

        public async Task<IngerirClavesResultDto> IngerirClavesAsync(IngerirClavesInputDto input)
        {
            using var resp = await HttpFactory.LongInstance.PostAsJsonAsync("api/venta-xml/ingerir-claves", input ?? new IngerirClavesInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<IngerirClavesResultDto>().ConfigureAwait(false) ?? new IngerirClavesResultDto();
        }

        public async Task<LoteZipIngresarResultDto> LoteZipIngresarAsync(LoteZipIngresarInputDto input)
        {
            using var resp = await HttpFactory.LongInstance.PostAsJsonAsync("api/venta-xml/lote-zip/ingresar", input ?? new LoteZipIngresarInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<LoteZipIngresarResultDto>().ConfigureAwait(false) ?? new LoteZipIngresarResultDto();
        }

        public async Task<LoteZipRegistrarResultDto> LoteZipRegistrarAsync(LoteZipRegistrarInputDto input)
        {
            using var resp = await HttpFactory.LongInstance.PostAsJsonAsync("api/venta-xml/lote-zip/registrar", input ?? new LoteZipRegistrarInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<LoteZipRegistrarResultDto>().ConfigureAwait(false) ?? new LoteZipRegistrarResultDto();
        }

        public async Task<DescargaEmitidosResultDto> DescargarEmitidosAsync(DescargaEmitidosInputDto input)
        {
            // Unlike the PDF and batch methods above, this call goes through the injected _http.
            using var resp = await _http.PostAsJsonAsync("api/venta-xml/descargar-emitidos", input ?? new DescargaEmitidosInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DescargaEmitidosResultDto>().ConfigureAwait(false) ?? new DescargaEmitidosResultDto();
        }

        /// <summary>
        /// Convenience overload passing an empty modoLineas; calling the full overload with null
        /// behaves the same, since null is normalized to an empty string there.
        /// </summary>
        public Task<RegistrarVentaResultDto> RegistrarFacturaAsync(int id, int codempresa, bool afectarInventario, bool generarCxC, bool generarAsiento)
            => RegistrarFacturaAsync(id, codempresa, afectarInventario, generarCxC, generarAsiento, "");

        public async Task<RegistrarVentaResultDto> RegistrarFacturaAsync(int id, int codempresa, bool afectarInventario, bool generarCxC, bool generarAsiento, string modoLineas)
        {
            // modoLineas is coerced from null to an empty string, so the body always holds a
            // string for it.
            var input = new RegistrarVentaInputDto
            {
                id = id, codempresa = codempresa,
                afectarInventario = afectarInventario, generarCxC = generarCxC, generarAsiento = generarAsiento,
                modoLineas = modoLineas ?? ""
            };
            using var resp = await _http.PostAsJsonAsync("api/venta-xml/registrar-factura", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RegistrarVentaResultDto>().ConfigureAwait(false) ?? new RegistrarVentaResultDto();
        }

        /// <summary>
        /// Returns catalog items for the company; a JSON null reply becomes an empty list.
        /// </summary>
        public async Task<List<CatalogoItemVentaDto>> ObtenerTiposArticuloAsync(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/venta-xml/tipos-articulo?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<CatalogoItemVentaDto>>().ConfigureAwait(false) ?? new List<CatalogoItemVentaDto>();
        }

        public async Task<RegistrarVentaResultDto> ContabilizarFacturaAsync(int codfactura, int codempresa)
        {
            // All arguments travel in the query string and the POST has no content, e.g.
            // codfactura 15 and codempresa 2 post to
            // contabilizar-factura?codfactura=15&codempresa=2. The request goes through whatever
            // client HttpFactory.GuardadoPara returns for _http.
            using var resp = await HttpFactory.GuardadoPara(_http).PostAsync($"api/venta-xml/contabilizar-factura?codfactura={codfactura}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RegistrarVentaResultDto>().ConfigureAwait(false) ?? new RegistrarVentaResultDto();
        }

        /// <summary>
        /// Same shape as RegistrarFacturaAsync but targets registrar-nota-credito; this shorter
        /// overload again passes an empty modoLineas.
        /// </summary>
        public Task<RegistrarVentaResultDto> RegistrarNotaCreditoAsync(int id, int codempresa, bool afectarInventario, bool generarCxC, bool generarAsiento)
            => RegistrarNotaCreditoAsync(id, codempresa, afectarInventario, generarCxC, generarAsiento, "");

        public async Task<RegistrarVentaResultDto> RegistrarNotaCreditoAsync(int id, int codempresa, bool afectarInventario, bool generarCxC, bool generarAsiento, string modoLineas)
        {
            var input = new RegistrarVentaInputDto
            {
                id = id, codempresa = codempresa,
                afectarInventario = afectarInventario, generarCxC = generarCxC, generarAsiento = generarAsiento,
                modoLineas = modoLineas ?? ""
            };
            using var resp = await _http.PostAsJsonAsync("api/venta-xml/registrar-nota-credito", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RegistrarVentaResultDto>().ConfigureAwait(false) ?? new RegistrarVentaResultDto();
        }

        /// <summary>
        /// Generates a fresh key with IdempotencyKeyHelper.NewKey on every call, so two calls
        /// through this overload carry two different keys. A caller that wants a retry to reuse its
        /// key must hold one key and pass it to the overload below.
        /// </summary>
        public async Task<RegistrarVentaResultDto> RegistrarRetencionAsync(int id, int codempresa, bool afectarInventario, bool generarCxC, bool generarAsiento)
            => await RegistrarRetencionAsync(id, codempresa, afectarInventario, generarCxC, generarAsiento, IdempotencyKeyHelper.NewKey()).ConfigureAwait(false);

        public async Task<RegistrarVentaResultDto> RegistrarRetencionAsync(int id, int codempresa, bool afectarInventario, bool generarCxC, bool generarAsiento, string operationId)
        {
            // Guid.TryParse rejects null, empty or any non-GUID text, so a malformed id fails
            // before anything is sent.
            if (!Guid.TryParse(operationId, out _))
                throw new ArgumentException("La operacion de retencion requiere un GUID estable.", nameof(operationId));
            // Unlike the invoice and credit-note payloads, modoLineas is left unset, and the key
            // travels in the body as IdempotencyKey.
            var input = new RegistrarVentaInputDto
            {
                id = id, codempresa = codempresa,
                afectarInventario = afectarInventario, generarCxC = generarCxC, generarAsiento = generarAsiento,
                IdempotencyKey = operationId
            };
            // Built as an explicit HttpRequestMessage instead of PostAsJsonAsync so that
            // IdempotencyKeyHelper.ApplyExact can act on the request before it is sent.
            using var req = new HttpRequestMessage(HttpMethod.Post, "api/venta-xml/registrar-retencion")
            {
                Content = JsonContent.Create(input)
            };
            IdempotencyKeyHelper.ApplyExact(req, operationId);
            using var resp = await _http.SendAsync(req).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RegistrarVentaResultDto>().ConfigureAwait(false) ?? new RegistrarVentaResultDto();
        }

        /// <summary>
        /// Pending withholdings for the company; like the other list reads, a JSON null body gives
        /// an empty list.
        /// </summary>
        public async Task<List<RetencionSriAnalisisDto>> ObtenerRetencionesPendientesAsync(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/venta-xml/retenciones-pendientes?codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<RetencionSriAnalisisDto>>()
                .ConfigureAwait(false) ?? new List<RetencionSriAnalisisDto>();
        }

        public async Task<RetencionSriAnalisisDto> AnalizarRetencionAsync(int id, int codempresa)
        {
            // The staging id is part of the path, e.g. id 42 and codempresa 3 request
            // retenciones/42/analisis?codempresa=3.
            using var resp = await _http.GetAsync($"api/venta-xml/retenciones/{id}/analisis?codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RetencionSriAnalisisDto>()
                .ConfigureAwait(false) ?? new RetencionSriAnalisisDto();
        }

        public async Task<RetencionSriConfiguracionDto> ObtenerConfiguracionRetencionAsync(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/venta-xml/retenciones/configuracion?codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // If the body is JSON null, an empty configuration tagged with the requested
            // codempresa is returned, so the caller still knows which company it belongs to.
            return await resp.Content.ReadFromJsonAsync<RetencionSriConfiguracionDto>().ConfigureAwait(false)
                ?? new RetencionSriConfiguracionDto { codempresa = codempresa };
        }

        public async Task<RetencionSriConfiguracionDto> GuardarConfiguracionRetencionAsync(
            RetencionSriConfiguracionDto input, string operationId)
        {
            // Input and operationId are both checked before any request is built, and no default
            // DTO is substituted here. The caller's own object is then stamped with the key, so it
            // still holds IdempotencyKey after the call, even if the request fails.
            if (input == null) throw new ArgumentNullException(nameof(input));
            ExigirOperationId(operationId);
            input.IdempotencyKey = operationId;
            using var req = new HttpRequestMessage(HttpMethod.Put, "api/venta-xml/retenciones/configuracion")
            {
                Content = JsonContent.Create(input)
            };
            IdempotencyKeyHelper.ApplyExact(req, operationId);
            using var resp = await _http.SendAsync(req).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RetencionSriConfiguracionDto>().ConfigureAwait(false)
                ?? input;
        }

        public async Task<RetencionSriAnalisisDto> VincularFacturaRetencionAsync(
            RetencionSriVinculoFacturaInputDto input, string operationId)
        {
            if (input == null) throw new ArgumentNullException(nameof(input));
            ExigirOperationId(operationId);
            input.IdempotencyKey = operationId;
            // stagingId from the input is interpolated into the path, e.g. stagingId 42 targets
            // api/venta-xml/retenciones/42/vincular-factura.
            using var req = new HttpRequestMessage(HttpMethod.Post,
                $"api/venta-xml/retenciones/{input.stagingId}/vincular-factura")
            {
                Content = JsonContent.Create(input)
            };
            IdempotencyKeyHelper.ApplyExact(req, operationId);
            using var resp = await _http.SendAsync(req).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RetencionSriAnalisisDto>().ConfigureAwait(false)
                ?? new RetencionSriAnalisisDto();
        }

        /// <summary>
        /// Only the status code matters: no response body is read, so returning without an
        /// exception is the whole success signal.
        /// </summary>
        public async Task ReintentarContabilizacionRetencionAsync(
            RetencionSriReintentarContabilizacionInputDto input, string operationId)
        {
            if (input == null) throw new ArgumentNullException(nameof(input));
            ExigirOperationId(operationId);
            input.IdempotencyKey = operationId;
            using var req = new HttpRequestMessage(HttpMethod.Post,
                $"api/venta-xml/retenciones/{input.stagingId}/reintentar-contabilizacion")
            {
                Content = JsonContent.Create(input)
            };
            IdempotencyKeyHelper.ApplyExact(req, operationId);
            using var resp = await _http.SendAsync(req).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Shared GUID check for the configuration and staging operations; null, empty or non-GUID
        /// text throws ArgumentException naming operationId.
        /// </summary>
        private static void ExigirOperationId(string operationId)
        {
            if (!Guid.TryParse(operationId, out _))
                throw new ArgumentException("La operacion requiere un GUID estable.", nameof(operationId));
        }

        /// <summary>
        /// Lists articles reported as missing for the company; a JSON null reply becomes an empty
        /// list.
        /// </summary>
        public async Task<List<ArticuloFaltanteVentaDto>> ObtenerArticulosFaltantesAsync(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/venta-xml/articulos-faltantes?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<ArticuloFaltanteVentaDto>>().ConfigureAwait(false) ?? new List<ArticuloFaltanteVentaDto>();
        }

        public async Task<List<ArticuloHomologVentaDto>> ObtenerHomologacionesAsync(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/venta-xml/homologaciones?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<ArticuloHomologVentaDto>>().ConfigureAwait(false) ?? new List<ArticuloHomologVentaDto>();
        }

        /// <summary>
        /// A null dto posts a default ArticuloHomologVentaDto; the response body is ignored once
        /// the status check passes.
        /// </summary>
        public async Task UpsertArticuloHomologAsync(ArticuloHomologVentaDto dto)
        {
            using var resp = await _http.PostAsJsonAsync("api/venta-xml/homologaciones", dto ?? new ArticuloHomologVentaDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task EliminarHomologacionAsync(int codempresa, string codigoorigen)
        {
            // codigoorigen is escaped so reserved characters survive the query string, e.g. "A
            // B/1" becomes A%20B%2F1; null is sent as an empty value, codigoorigen=.
            using var resp = await _http.DeleteAsync($"api/venta-xml/homologaciones?codempresa={codempresa}&codigoorigen={Uri.EscapeDataString(codigoorigen ?? "")}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<CrearArticuloVentaResultDto> CrearArticuloMigracionAsync(CrearArticuloVentaInputDto dto)
        {
            // A null dto posts a default CrearArticuloVentaInputDto; a JSON null reply yields an
            // empty result DTO.
            using var resp = await _http.PostAsJsonAsync("api/venta-xml/crear-articulo", dto ?? new CrearArticuloVentaInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<CrearArticuloVentaResultDto>().ConfigureAwait(false) ?? new CrearArticuloVentaResultDto();
        }

        public async Task<CatalogosCreacionVentaDto> ObtenerCatalogosCreacionAsync(int codempresa)
        {
            // A single catalog bundle comes back here rather than a list, so the fallback is one
            // empty CatalogosCreacionVentaDto.
            using var resp = await _http.GetAsync($"api/venta-xml/catalogos-creacion?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<CatalogosCreacionVentaDto>().ConfigureAwait(false) ?? new CatalogosCreacionVentaDto();
        }

        /// <summary>
        /// Returns the same item shape as ObtenerTiposArticuloAsync, but read from the
        /// articulos-locales route.
        /// </summary>
        public async Task<List<CatalogoItemVentaDto>> ObtenerArticulosLocalesAsync(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/venta-xml/articulos-locales?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<CatalogoItemVentaDto>>().ConfigureAwait(false) ?? new List<CatalogoItemVentaDto>();
        }
    }
}
