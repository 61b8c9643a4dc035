/*
 * Implements IFeFacturadorService over HTTP. Each public method builds a relative GET URL under
 * api/fe-facturador, with its arguments as query parameters, and hands it to one of two private
 * readers: Tabla for FeFacturadorTablaDto results and Texto for string results. Agregar is the
 * exception and posts instead. String arguments pass through E so they are percent-escaped, while
 * int arguments are written straight into the URL. All requests share the one HttpClient given at
 * construction, which needs a BaseAddress for these relative paths, and any non-success status
 * throws HttpRequestException from EnsureSuccessStatusCode.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP de <see cref="IFeFacturadorService"/>: datos de los comprobantes electrónicos.
    /// </summary>
    public class FeFacturadorApiClient : IFeFacturadorService
    {
        /// <summary>
        /// Every call uses this client. The class does not dispose it, so its lifetime belongs to
        /// whoever supplied it.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// The parameterless form uses the shared HttpFactory.Instance client.
        /// </summary>
        public FeFacturadorApiClient()
            : this(HttpFactory.Instance)
        {
        }

        public FeFacturadorApiClient(HttpClient http)
        {
            // A null client fails here at construction rather than later on the first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        /// <summary>
        /// serie is escaped by E. For example, serie "001-002" with codempresa 1 gives
        /// serie=001-002&amp;codempresa=1, while a space or &amp; inside serie becomes %20 or %26
        /// so it cannot split the query.
        /// </summary>
        public Task<FeFacturadorTablaDto> ConfigComprobante(string serie, int codempresa)
            => Tabla($"api/fe-facturador/config-comprobante?serie={E(serie)}&codempresa={codempresa}");

        /// <summary>
        /// Integer codes go in unescaped because their text is only digits and an optional minus
        /// sign, e.g. codfactura 1532 gives codfactura=1532.
        /// </summary>
        public Task<FeFacturadorTablaDto> InfoSerieFactura(int codfactura, int codempresa)
            => Tabla($"api/fe-facturador/info-serie-factura?codfactura={codfactura}&codempresa={codempresa}");

        public Task<FeFacturadorTablaDto> ICEporFactura(int codfactura, int codempresa)
            => Tabla($"api/fe-facturador/ice-por-factura?codfactura={codfactura}&codempresa={codempresa}");

        public Task<FeFacturadorTablaDto> InfoAdicionalFactura(int codfactura, int codempresa)
            => Tabla($"api/fe-facturador/info-adicional-factura?codfactura={codfactura}&codempresa={codempresa}");

        public Task<FeFacturadorTablaDto> InfoAdicional2Factura(int codfactura, int codempresa)
            => Tabla($"api/fe-facturador/info-adicional2-factura?codfactura={codfactura}&codempresa={codempresa}");

        public Task<FeFacturadorTablaDto> ConfigComprobante_UNICO(string serie, int codempresa)
            => Tabla($"api/fe-facturador/config-comprobante-unico?serie={E(serie)}&codempresa={codempresa}");

        /// <summary>
        /// This is the only POST in the class. It sends a null body, so the request has no content,
        /// returns nothing on success and throws on a non-success status.
        /// </summary>
        public async Task Agregar(int codempresa)
        {
            using var resp = await _http.PostAsync($"api/fe-facturador/agregar?codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public Task<FeFacturadorTablaDto> ObtenerRutaAutorizados(int codempresa)
            => Tabla($"api/fe-facturador/obtener-ruta-autorizados?codempresa={codempresa}");

        public Task<FeFacturadorTablaDto> ObtenerRutaAutorizados_Unico(int codempresa)
            => Tabla($"api/fe-facturador/obtener-ruta-autorizados-unico?codempresa={codempresa}");

        public Task<FeFacturadorTablaDto> FormaPagoRet(int ss, int codempresa)
            => Tabla($"api/fe-facturador/forma-pago-ret?ss={ss}&codempresa={codempresa}");

        /// <summary>
        /// This is the one call with no parameters, so its URL carries no query string.
        /// </summary>
        public Task<FeFacturadorTablaDto> Obtenserie()
            => Tabla("api/fe-facturador/obtenserie");

        public Task<FeFacturadorTablaDto> ObtenerConfigCorreo(int codempresa)
            => Tabla($"api/fe-facturador/obtener-config-correo?codempresa={codempresa}");

        public Task<FeFacturadorTablaDto> ObtenerEmailCliente(string piDocto, int piTipoOp, int codempresa)
            => Tabla($"api/fe-facturador/obtener-email-cliente?piDocto={E(piDocto)}&piTipoOp={piTipoOp}&codempresa={codempresa}");

        public Task<FeFacturadorTablaDto> ObtenerEmailClienteTEMPORAL(string piDocto, int piTipoOp, int codempresa)
            => Tabla($"api/fe-facturador/obtener-email-cliente-temporal?piDocto={E(piDocto)}&piTipoOp={piTipoOp}&codempresa={codempresa}");

        public Task<FeFacturadorTablaDto> ObtenerDatosEmisor(string serie, int codempresa)
            => Tabla($"api/fe-facturador/obtener-datos-emisor?serie={E(serie)}&codempresa={codempresa}");

        public Task<FeFacturadorTablaDto> ObtenerDatosCliente(string piDocto, int piTipoOp, int codempresa)
            => Tabla($"api/fe-facturador/obtener-datos-cliente?piDocto={E(piDocto)}&piTipoOp={piTipoOp}&codempresa={codempresa}");

        public Task<FeFacturadorTablaDto> ObtenerTEMPORALDatosCliente(string piDocto, int piTipoOp, int codempresa)
            => Tabla($"api/fe-facturador/obtener-temporal-datos-cliente?piDocto={E(piDocto)}&piTipoOp={piTipoOp}&codempresa={codempresa}");

        public Task<FeFacturadorTablaDto> ObtenerDatosClientePronosticos(int codretencion, int codempresa)
            => Tabla($"api/fe-facturador/obtener-datos-cliente-pronosticos?codretencion={codretencion}&codempresa={codempresa}");

        /// <summary>
        /// EsPremioPronostico, ObtenerFechaAut and ObtenerRespuesta go through Texto, so the server
        /// reply must be a JSON string literal in quotes, not bare text, or deserialization throws.
        /// </summary>
        public Task<string> EsPremioPronostico(int codretencion, int codempresa)
            => Texto($"api/fe-facturador/es-premio-pronostico?codretencion={codretencion}&codempresa={codempresa}");

        public Task<FeFacturadorTablaDto> ObtenerDatosFacturar(string piDocto, int piTipoOp, int codempresa)
            => Tabla($"api/fe-facturador/obtener-datos-facturar?piDocto={E(piDocto)}&piTipoOp={piTipoOp}&codempresa={codempresa}");

        public Task<FeFacturadorTablaDto> ObtenerEstablecimiento(string serie, int codempresa)
            => Tabla($"api/fe-facturador/obtener-establecimiento?serie={E(serie)}&codempresa={codempresa}");

        public Task<FeFacturadorTablaDto> ObtenerFacturaSinIva(string piDocto, int piTipoOp, int codempresa)
            => Tabla($"api/fe-facturador/obtener-factura-sin-iva?piDocto={E(piDocto)}&piTipoOp={piTipoOp}&codempresa={codempresa}");

        public Task<FeFacturadorTablaDto> ObtenerDatosFactura(string piDocto, int piTipoOp, int codempresa)
            => Tabla($"api/fe-facturador/obtener-datos-factura?piDocto={E(piDocto)}&piTipoOp={piTipoOp}&codempresa={codempresa}");

        public Task<FeFacturadorTablaDto> ObtenerDatosFactura_Unico(string piDocto, int piTipoOp, int codempresa)
            => Tabla($"api/fe-facturador/obtener-datos-factura-unico?piDocto={E(piDocto)}&piTipoOp={piTipoOp}&codempresa={codempresa}");

        public Task<FeFacturadorTablaDto> ObtenerDatosLiquidacion(int codcompra, int codempresa)
            => Tabla($"api/fe-facturador/obtener-datos-liquidacion?codcompra={codcompra}&codempresa={codempresa}");

        public Task<string> ObtenerFechaAut(string claveAcceso, int codempresa)
            => Texto($"api/fe-facturador/obtener-fecha-aut?claveAcceso={E(claveAcceso)}&codempresa={codempresa}");

        public Task<FeFacturadorTablaDto> ObtenerRuc(string sRUC, int codempresa)
            => Tabla($"api/fe-facturador/obtener-ruc?sRUC={E(sRUC)}&codempresa={codempresa}");

        /// <summary>
        /// The C# parameter Documento is sent under the lowercase query key documento, because the
        /// URL text, not the parameter name, is what the server reads.
        /// </summary>
        public Task<string> ObtenerRespuesta(int tipoop, int Documento, int codempresa)
            => Texto($"api/fe-facturador/obtener-respuesta?tipoop={tipoop}&documento={Documento}&codempresa={codempresa}");

        public Task<FeFacturadorTablaDto> ObtenerFormaPago(string piDocto, int codempresa)
            => Tabla($"api/fe-facturador/obtener-forma-pago?piDocto={E(piDocto)}&codempresa={codempresa}");

        /// <summary>
        /// Here piDocto is an int and goes in unescaped, unlike the string piDocto of
        /// ObtenerFormaPago.
        /// </summary>
        public Task<FeFacturadorTablaDto> ObtenerFormaPagoLiquidacion(int piDocto, int codempresa)
            => Tabla($"api/fe-facturador/obtener-forma-pago-liquidacion?piDocto={piDocto}&codempresa={codempresa}");

        public Task<FeFacturadorTablaDto> ObtenerFormaPagoRet(int piDocto, int codempresa)
            => Tabla($"api/fe-facturador/obtener-forma-pago-ret?piDocto={piDocto}&codempresa={codempresa}");

        public Task<FeFacturadorTablaDto> ObtenerDetalleFactura(int TipoOp, string piDocto, int codempresa)
            => Tabla($"api/fe-facturador/obtener-detalle-factura?tipoOp={TipoOp}&piDocto={E(piDocto)}&codempresa={codempresa}");

        public Task<FeFacturadorTablaDto> ObtenerDetalleLiquidacion(int TipoOp, string piDocto, int codempresa)
            => Tabla($"api/fe-facturador/obtener-detalle-liquidacion?tipoOp={TipoOp}&piDocto={E(piDocto)}&codempresa={codempresa}");

        public Task<FeFacturadorTablaDto> ObtenerDetalleFacturaNCredito(int TipoOp, string piDocto, int codempresa)
            => Tabla($"api/fe-facturador/obtener-detalle-factura-n-credito?tipoOp={TipoOp}&piDocto={E(piDocto)}&codempresa={codempresa}");

        /// <summary>
        /// codarticulo and piDocto are escaped separately, so each stays a single query value even
        /// if it contains &amp; or =.
        /// </summary>
        public Task<FeFacturadorTablaDto> ObtenerDetalleSerie(string codarticulo, string piDocto, int codempresa)
            => Tabla($"api/fe-facturador/obtener-detalle-serie?codarticulo={E(codarticulo)}&piDocto={E(piDocto)}&codempresa={codempresa}");

        public Task<FeFacturadorTablaDto> ObtenerDatos(int TipoOp, string piDocto, int codempresa)
            => Tabla($"api/fe-facturador/obtener-datos?tipoOp={TipoOp}&piDocto={E(piDocto)}&codempresa={codempresa}");

        public Task<FeFacturadorTablaDto> ObtenerDetalleGuia(string piDocto, int codempresa)
            => Tabla($"api/fe-facturador/obtener-detalle-guia?piDocto={E(piDocto)}&codempresa={codempresa}");

        public Task<FeFacturadorTablaDto> ObtenerDestinatario(string piDocto, int codempresa)
            => Tabla($"api/fe-facturador/obtener-destinatario?piDocto={E(piDocto)}&codempresa={codempresa}");

        public Task<FeFacturadorTablaDto> ObtenerDetalleRetencion(string piDocto, int codempresa)
            => Tabla($"api/fe-facturador/obtener-detalle-retencion?piDocto={E(piDocto)}&codempresa={codempresa}");

        public Task<FeFacturadorTablaDto> ObtenerTipoDocSustentoPorRetencion(string piDocto, int codempresa)
            => Tabla($"api/fe-facturador/obtener-tipo-doc-sustento-por-retencion?piDocto={E(piDocto)}&codempresa={codempresa}");

        public Task<FeFacturadorTablaDto> ObtenerTEMPORALDetalleRetencion(string piDocto, int codempresa)
            => Tabla($"api/fe-facturador/obtener-temporal-detalle-retencion?piDocto={E(piDocto)}&codempresa={codempresa}");

        public Task<FeFacturadorTablaDto> ObtenerDetalleRetencionPronosticos(string piDocto, int codempresa)
            => Tabla($"api/fe-facturador/obtener-detalle-retencion-pronosticos?piDocto={E(piDocto)}&codempresa={codempresa}");

        public Task<FeFacturadorTablaDto> ObtenerSustentoRetencion(int piDocto, int codempresa)
            => Tabla($"api/fe-facturador/obtener-sustento-retencion?piDocto={piDocto}&codempresa={codempresa}");

        public Task<FeFacturadorTablaDto> ObtenerImpuestoSustento(int piDocto, int codempresa)
            => Tabla($"api/fe-facturador/obtener-impuesto-sustento?piDocto={piDocto}&codempresa={codempresa}");

        /// <summary>
        /// The existence answer comes back as a FeFacturadorTablaDto rather than a bool, so callers
        /// inspect the table.
        /// </summary>
        public Task<FeFacturadorTablaDto> ExisteNoComprobant(int piDocto, int piTipoOp, int codempresa)
            => Tabla($"api/fe-facturador/existe-no-comprobant?piDocto={piDocto}&piTipoOp={piTipoOp}&codempresa={codempresa}");

        public Task<FeFacturadorTablaDto> ObtenerImpNotaCredito(string piDocto, int piTipoOp, int codempresa)
            => Tabla($"api/fe-facturador/obtener-imp-nota-credito?piDocto={E(piDocto)}&piTipoOp={piTipoOp}&codempresa={codempresa}");

        /// <summary>
        /// Sends a GET to the relative url, throws on a non-success status, then deserializes the
        /// body as JSON. A body that is the JSON literal null yields a new empty
        /// FeFacturadorTablaDto, so callers never receive null, while an empty or malformed body
        /// throws JsonException.
        /// </summary>
        private async Task<FeFacturadorTablaDto> Tabla(string url)
        {
            // The response is disposed when the method returns, after the body has been read.
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // ConfigureAwait(false) keeps continuations off the caller's synchronization context,
            // so a UI thread blocking on this task does not deadlock.
            return await resp.Content.ReadFromJsonAsync<FeFacturadorTablaDto>().ConfigureAwait(false)
                   ?? new FeFacturadorTablaDto();
        }

        /// <summary>
        /// Follows the same flow as Tabla for a JSON string body. A JSON null becomes "", so the
        /// result is never null.
        /// </summary>
        private async Task<string> Texto(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "";
        }

        /// <summary>
        /// A null argument becomes an empty value instead of throwing, so a null serie is sent as
        /// serie= with nothing after it. For example, E("A B&amp;C") gives A%20B%26C.
        /// </summary>
        private static string E(string s) => Uri.EscapeDataString(s ?? "");
    }
}
