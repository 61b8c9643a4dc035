/*
 * Implements IReportesService by turning each report request into a GET against an api/reportes
 * route and deserializing the JSON reply, usually into a GalvefenTablaDto and in a few cases into
 * a list, a string or a summary DTO. Each public method only builds the query string and hands it
 * to a private helper. It escapes text values and formats doubles with the invariant culture. The
 * choice of helper decides which of the three HttpClient instances carries the request and how
 * failures are treated. The lenient path (Get, GetLibro, GetDocumento) turns 404 and 400 into an
 * empty table and throws on other failures. The strict path (GetLibroEstricto) throws on every
 * failure, with a message built by ExtraerMensajeError from the error body. The only state is the
 * three clients fixed at construction, so calls do not depend on each other or on call order.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    // ============================================================
    // ReportesApiClient
    // ------------------------------------------------------------
    // Cliente HTTP que consume el API de reportes (/api/reportes/*).
    // ============================================================
    public class ReportesApiClient : IReportesService
    {
        /// <summary>
        /// Client for the default route. Every plain Get call uses it, as do the methods that read
        /// their own response (LibroMayorTipodeCuenta and the bank reconciliation summary). With
        /// the one-argument constructor it is the same object as the other two fields.
        /// </summary>
        private readonly HttpClient _http;
        /// <summary>
        /// Client used by GetLibro, GetLibroEstricto and GetLibroVarias, which carry most ledger,
        /// balance, listing, pivot and inventory reports. It may be the same object as _http,
        /// depending on which constructor built the instance.
        /// </summary>
        private readonly HttpClient _httpLibro;
        /// <summary>
        /// Client used only by GetDocumento, which serves the invoice, RIDE invoice, cash
        /// withholding and accounting journal documents. Both the one- and two-argument
        /// constructors point it at the same instance as _http.
        /// </summary>
        private readonly HttpClient _httpDocumento;

        /// <summary>
        /// Parameterless constructor that takes its clients from HttpFactory.Instance, LongInstance
        /// and DocumentoInstance, in that order, for the default, ledger and document routes. The
        /// relative api/reportes paths below are resolved against whatever BaseAddress those
        /// clients carry.
        /// </summary>
        public ReportesApiClient() : this(Entidades.Client.HttpFactory.Instance, Entidades.Client.HttpFactory.LongInstance, Entidades.Client.HttpFactory.DocumentoInstance) { }
        /// <summary>
        /// Single-client form: all three routes share http. The lenient/strict split still applies,
        /// but every request uses one client's base address and settings.
        /// </summary>
        public ReportesApiClient(HttpClient http) : this(http, http, http) { }
        /// <summary>
        /// Two-client form: ledger-style requests go to httpLibroContable, while both the default
        /// and the document routes reuse http.
        /// </summary>
        public ReportesApiClient(HttpClient http, HttpClient httpLibroContable) : this(http, httpLibroContable, http) { }
        /// <summary>
        /// Full constructor that the other three chain into and the only place the fields are
        /// assigned. Each argument is checked, so a null client fails here with an
        /// ArgumentNullException naming the parameter instead of failing later on the first
        /// request.
        /// </summary>
        public ReportesApiClient(HttpClient http, HttpClient httpLibroContable, HttpClient httpDocumento)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _httpLibro = httpLibroContable ?? throw new ArgumentNullException(nameof(httpLibroContable));
            _httpDocumento = httpDocumento ?? throw new ArgumentNullException(nameof(httpDocumento));
        }

        // ------------------------------------------------------------
        // Ventas / Facturación
        // ------------------------------------------------------------
        public Task<GalvefenTablaDto> Factura(int codfactura, int codempresa, double montopagado, double vuelto)
            => GetDocumento(FormattableString.Invariant($"api/reportes/factura?codfactura={codfactura}&codempresa={codempresa}&montopagado={montopagado}&vuelto={vuelto}"));
        /// <summary>
        /// Same shape as Factura but on the factura-ride route. Both go through GetDocumento and
        /// FormattableString.Invariant, so the two double amounts always use a dot decimal
        /// separator. For example, montopagado 20.5 and vuelto 4.25 produce
        /// montopagado=20.5&amp;vuelto=4.25, not 20,5 under a comma-decimal culture.
        /// </summary>
        public Task<GalvefenTablaDto> FacturaRide(int codfactura, int codempresa, double montopagado, double vuelto)
            => GetDocumento(FormattableString.Invariant($"api/reportes/factura-ride?codfactura={codfactura}&codempresa={codempresa}&montopagado={montopagado}&vuelto={vuelto}"));
        /// <summary>
        /// Unlike the two invoice prints above, the accounting view of an invoice goes through the
        /// default client with plain interpolation. It only carries integers, so decimal-separator
        /// formatting does not arise.
        /// </summary>
        public Task<GalvefenTablaDto> FacturaContable(int codfactura, int codempresa)
            => Get($"api/reportes/factura-contable?codfactura={codfactura}&codempresa={codempresa}");
        /// <summary>
        /// The three Cotizacion variants send the same four arguments as Factura and also format
        /// them invariantly. They use the lenient default route, so a quotation answered with 404
        /// or 400 yields an empty GalvefenTablaDto instead of an exception.
        /// </summary>
        public Task<GalvefenTablaDto> Cotizacion2(int codfactura, int codempresa, double montopagado, double vuelto)
            => Get(FormattableString.Invariant($"api/reportes/cotizacion2?codfactura={codfactura}&codempresa={codempresa}&montopagado={montopagado}&vuelto={vuelto}"));
        public Task<GalvefenTablaDto> Cotizacion3(int codfactura, int codempresa, double montopagado, double vuelto)
            => Get(FormattableString.Invariant($"api/reportes/cotizacion3?codfactura={codfactura}&codempresa={codempresa}&montopagado={montopagado}&vuelto={vuelto}"));
        public Task<GalvefenTablaDto> Cotizacion(int codfactura, int codempresa, double montopagado, double vuelto)
            => Get(FormattableString.Invariant($"api/reportes/cotizacion?codfactura={codfactura}&codempresa={codempresa}&montopagado={montopagado}&vuelto={vuelto}"));
        /// <summary>
        /// Text parameters are wrapped in Uri.EscapeDataString with an empty-string fallback. A
        /// null tipo becomes tipo= instead of an ArgumentNullException from EscapeDataString. A
        /// value such as A&amp;B becomes A%26B, so it cannot split into an extra query parameter.
        /// </summary>
        public Task<GalvefenTablaDto> RetencionCaja(int movcaja, int codempresa, string tipo, string sucursal)
            => GetDocumento($"api/reportes/retencion-caja?movcaja={movcaja}&codempresa={codempresa}&tipo={Uri.EscapeDataString(tipo ?? "")}&sucursal={Uri.EscapeDataString(sucursal ?? "")}");

        /// <summary>
        /// Employee bank-movement journal on the lenient default route, like the movbanco-based
        /// siblings further down that take the same two integers.
        /// </summary>
        public Task<GalvefenTablaDto> MovBancoDiarioEmpleados2(int movbanco, int codempresa)
            => Get($"api/reportes/mov-banco-diario-empleados2?movbanco={movbanco}&codempresa={codempresa}");

        /// <summary>
        /// Every string filter here is escaped on its own, so an empty cliente, sucursal or
        /// vendedor is still sent as a present but empty parameter. lendoc and lendoc2 are passed
        /// through unchanged as integers.
        /// </summary>
        public Task<GalvefenTablaDto> VentasX_Cliente_Consultas(int codempresa, string fechaini, string fechafin, string cliente, string sucursal, string vendedor, int lendoc, int lendoc2)
            => Get($"api/reportes/ventas-cliente-consultas?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&cliente={Uri.EscapeDataString(cliente ?? "")}&sucursal={Uri.EscapeDataString(sucursal ?? "")}&vendedor={Uri.EscapeDataString(vendedor ?? "")}&lendoc={lendoc}&lendoc2={lendoc2}");

        /// <summary>
        /// Date arguments are plain strings, not DateTime. The caller chooses the format and this
        /// method only URL-escapes it, so the server must accept whatever textual form is sent.
        /// </summary>
        public Task<GalvefenTablaDto> DiarioVentas(int codempresa, string fechaini, string sucursal)
            => GetLibro($"api/reportes/diario-ventas?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&sucursal={Uri.EscapeDataString(sucursal ?? "")}");

        /// <summary>
        /// Grid counterpart of DiarioVentas with identical parameters and the same ledger client;
        /// only the route differs.
        /// </summary>
        public Task<GalvefenTablaDto> DiarioVenta_Grid(int codempresa, string fechaini, string sucursal)
            => GetLibro($"api/reportes/diario-venta-grid?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&sucursal={Uri.EscapeDataString(sucursal ?? "")}");

        /// <summary>
        /// Forecast version of the daily sales report. Unlike the two above, it uses the default
        /// client rather than the ledger client.
        /// </summary>
        public Task<GalvefenTablaDto> DiarioVentasPronostico(int codempresa, string fechaini, string sucursal)
            => Get($"api/reportes/diario-ventas-pronostico?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&sucursal={Uri.EscapeDataString(sucursal ?? "")}");

        // ------------------------------------------------------------
        // Contabilidad / Balances
        // ------------------------------------------------------------
        public Task<GalvefenTablaDto> BalanceGeneral_async(int codempresa, string fechaini, string fechafin, int numero)
            => GetLibro($"api/reportes/balance-general?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&numero={numero}");
        /// <summary>
        /// The balance sheet variants share one signature and differ only by route. All of them use
        /// the ledger client with lenient error handling, and numero is forwarded as given.
        /// </summary>
        public Task<GalvefenTablaDto> BalanceGeneral2025_async(int codempresa, string fechaini, string fechafin, int numero)
            => GetLibro($"api/reportes/balance-general-2025?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&numero={numero}");
        public Task<GalvefenTablaDto> BalanceGeneral2026_async(int codempresa, string fechaini, string fechafin, int numero)
            => GetLibro($"api/reportes/balance-general-2026?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&numero={numero}");
        public Task<GalvefenTablaDto> BalanceGeneral2026_Dif_async(int codempresa, string fechaini, string fechafin, int numero)
            => GetLibro($"api/reportes/balance-general-2026-dif?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&numero={numero}");
        public Task<GalvefenTablaDto> BalanceGeneral2026_Cte_async(int codempresa, string fechaini, string fechafin, int numero)
            => GetLibro($"api/reportes/balance-general-2026-cte?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&numero={numero}");
        public Task<GalvefenTablaDto> BalanceGeneralCompleto_async(int codempresa, string fechaini, string fechafin, int numero)
            => GetLibro($"api/reportes/balance-general-completo?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&numero={numero}");
        /// <summary>
        /// General ledger query: anio and arrastrar are integers sent verbatim, codcuenta is
        /// escaped, and the reply goes through the lenient ledger path.
        /// </summary>
        public Task<GalvefenTablaDto> LibroMayor_async(int codempresa, string fechaini, string fechafin, int anio, string codcuenta, int arrastrar)
            => GetLibro($"api/reportes/libro-mayor?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&anio={anio}&codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&arrastrar={arrastrar}");
        public Task<GalvefenTablaDto> LibroMayor2025_async(int codempresa, string fechaini, string fechafin, int anio, string codcuenta, int arrastrar)
            => GetLibro($"api/reportes/libro-mayor-2025?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&anio={anio}&codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&arrastrar={arrastrar}");
        /// <summary>
        /// The V2 ledger uses the strict ledger path, so a 400 or 404 raises an
        /// HttpRequestException carrying the server's code and detail instead of quietly returning
        /// an empty table. auxiliar defaults to an empty string and is sent in every request, even
        /// when blank.
        /// </summary>
        public Task<GalvefenTablaDto> LibroMayorV2_async(int codempresa, string fechaini, string fechafin, int anio, string codcuenta, int arrastrar, string codcuenta2, string modo, string auxiliar = "")
            => GetLibroEstricto($"api/reportes/libro-mayor-v2?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&anio={anio}&codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&arrastrar={arrastrar}&codcuenta2={Uri.EscapeDataString(codcuenta2 ?? "")}&modo={Uri.EscapeDataString(modo ?? "")}&auxiliar={Uri.EscapeDataString(auxiliar ?? "")}");
        /// <summary>
        /// The close/opening preview also uses the strict path. With the default
        /// codcuentaresultados, the request still carries codcuentaresultados= with an empty value.
        /// </summary>
        public Task<GalvefenTablaDto> PreviewCierreAperturaV2_async(int codempresa, int anio, string operacion, string codcentrocostos, string codcuentaresultados = "")
            => GetLibroEstricto($"api/reportes/cierre-apertura-v2?codempresa={codempresa}&anio={anio}&operacion={Uri.EscapeDataString(operacion ?? "")}&codcentrocostos={Uri.EscapeDataString(codcentrocostos ?? "")}&codcuentaresultados={Uri.EscapeDataString(codcuentaresultados ?? "")}");
        /// <summary>
        /// Returns a single JSON string rather than a table, read straight from the default client
        /// without going through the table helpers.
        /// </summary>
        public async Task<string> LibroMayorTipodeCuenta(string codcuenta)
        {
            using (var resp = await _http.GetAsync($"api/reportes/libro-mayor-tipo-cuenta?codcuenta={Uri.EscapeDataString(codcuenta ?? "")}").ConfigureAwait(false))
            {
                // Unlike the lenient table helpers, any non-success status here, including 404,
                // throws HttpRequestException from EnsureSuccessStatusCode.
                resp.EnsureSuccessStatusCode();
                // A JSON null body deserializes to null and is replaced by an empty string, so
                // this method never hands null to its caller.
                return (await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false)) ?? "";
            }
        }
        /// <summary>
        /// The -sync routes (this one and BalanceResultado2) are awaited asynchronously like every
        /// other method. The suffix only selects a different server route.
        /// </summary>
        public Task<GalvefenTablaDto> BalanceGeneral(int codempresa, string fechaini, string fechafin, int numero)
            => GetLibro($"api/reportes/balance-general-sync?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&numero={numero}");

        /// <summary>
        /// Trial balance, with the same parameter shape and lenient ledger path as the balance
        /// sheet calls.
        /// </summary>
        public Task<GalvefenTablaDto> BalanceComprobacion_async(int codempresa, string fechaini, string fechafin, int numero)
            => GetLibro($"api/reportes/balance-comprobacion?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&numero={numero}");

        public Task<GalvefenTablaDto> BalanceResultadoAnual_async(int codempresa, string fechaini, string fechafin, int numero)
            => GetLibro($"api/reportes/balance-resultado-anual?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&numero={numero}");
        /// <summary>
        /// Result statement filtered by cost centre. centro is appended last and escaped like the
        /// other text filters, so a blank centre is sent as centro=.
        /// </summary>
        public Task<GalvefenTablaDto> BalanceResultado_Centro_async(int codempresa, string fechaini, string fechafin, int numero, string centro)
            => GetLibro($"api/reportes/balance-resultado-centro?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&numero={numero}&centro={Uri.EscapeDataString(centro ?? "")}");

        public Task<GalvefenTablaDto> BalanceResultado2_async(int codempresa, string fechaini, string fechafin, int numero)
            => GetLibro($"api/reportes/balance-resultado2?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&numero={numero}");

        public Task<GalvefenTablaDto> BalanceResultado2(int codempresa, string fechaini, string fechafin, int numero)
            => GetLibro($"api/reportes/balance-resultado2-sync?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&numero={numero}");

        public Task<GalvefenTablaDto> BalanceResultado2_Dif_async(int codempresa, string fechaini, string fechafin, int numero)
            => GetLibro($"api/reportes/balance-resultado2-dif?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&numero={numero}");


        // devuelve una lista de tablas, una por cada bloque del reporte.
        public Task<List<GalvefenTablaDto>> BalanceGeneralComparativoAnios_async(int codempresa, int nivel, int anioDesde)
            => GetLibroVarias($"api/reportes/balance-general-comparativo-anios?codempresa={codempresa}&nivel={nivel}&anioDesde={anioDesde}");

        /// <summary>
        /// Like the balance-sheet comparison above it, this returns one table per report block and
        /// travels through GetLibroVarias rather than the single-table helpers.
        /// </summary>
        public Task<List<GalvefenTablaDto>> EstadoResultadoComparativoAnios_async(int codempresa, int nivel, int anioDesde)
            => GetLibroVarias($"api/reportes/estado-resultado-comparativo-anios?codempresa={codempresa}&nivel={nivel}&anioDesde={anioDesde}");

        /// <summary>
        /// List-returning helper on the ledger client. It has no 404/400 special case, so any
        /// non-success status throws instead of yielding an empty list.
        /// </summary>
        private async Task<List<GalvefenTablaDto>> GetLibroVarias(string url)
        {
            using (var resp = await _httpLibro.GetAsync(url).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A JSON null body is mapped to an empty list, and an empty JSON array also
                // deserializes to an empty list. Either way, callers can iterate the result
                // without a null check.
                return (await resp.Content.ReadFromJsonAsync<List<GalvefenTablaDto>>().ConfigureAwait(false)) ?? new List<GalvefenTablaDto>();
            }
        }

        /// <summary>
        /// Takes only company and year, with no date strings.
        /// </summary>
        public Task<GalvefenTablaDto> BalanceResultadoAnual2025_async(int codempresa, int anio)
            => GetLibro($"api/reportes/balance-resultado-anual-2025?codempresa={codempresa}&anio={anio}");

        public Task<GalvefenTablaDto> LibroMayor2026_async(int codempresa, string fechaini, string fechafin, int anio, string codcuenta, int arrastrar)
            => GetLibro($"api/reportes/libro-mayor-2026?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&anio={anio}&codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&arrastrar={arrastrar}");

        /// <summary>
        /// Range form of the ledger. It sends both codcuenta and codcuenta2 escaped, plus the same
        /// integer anio and arrastrar as LibroMayor_async.
        /// </summary>
        public Task<GalvefenTablaDto> LibroMayorBetween_async(int codempresa, string fechaini, string fechafin, int anio, string codcuenta, int arrastrar, string codcuenta2)
            => GetLibro($"api/reportes/libro-mayor-between?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&anio={anio}&codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&arrastrar={arrastrar}&codcuenta2={Uri.EscapeDataString(codcuenta2 ?? "")}");

        public Task<GalvefenTablaDto> LibroDiario_async(int codempresa, string fechaini, string fechafin)
            => GetLibro($"api/reportes/libro-diario?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}");

        /// <summary>
        /// Journal filtered by origen and centro, both escaped. Blank filters are still sent as
        /// empty values rather than omitted.
        /// </summary>
        public Task<GalvefenTablaDto> LibroDiarioOrigen_async(int codempresa, string fechaini, string fechafin, string origen, string centro)
            => GetLibro($"api/reportes/libro-diario-origen?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&origen={Uri.EscapeDataString(origen ?? "")}&centro={Uri.EscapeDataString(centro ?? "")}");

        public Task<GalvefenTablaDto> AsientoGeneral(int codpago, int codempresa)
            => Get($"api/reportes/asiento-general?codpago={codpago}&codempresa={codempresa}");

        /// <summary>
        /// Single journal voucher printed through the document client. The aplicaciones variant
        /// below uses a nested path segment instead of a hyphenated route.
        /// </summary>
        public Task<GalvefenTablaDto> DiarioContable(int numerocomprobante, int codempresa)
            => GetDocumento($"api/reportes/diario-contable?numerocomprobante={numerocomprobante}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> DiarioContableAplicaciones(int numerocomprobante, int codempresa)
            => GetDocumento($"api/reportes/diario-contable/aplicaciones?numerocomprobante={numerocomprobante}&codempresa={codempresa}");

        /// <summary>
        /// The query keys follow the signature order (movbanco, origen, codempresa), and only
        /// origen is escaped.
        /// </summary>
        public Task<GalvefenTablaDto> DiarioContaOrigen(int movbanco, string origen, int codempresa)
            => Get($"api/reportes/diario-conta-origen?movbanco={movbanco}&origen={Uri.EscapeDataString(origen ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// Receipts by document take two payment-form strings, forma1 and forma2, each escaped. The
        /// forma variant below drops them and keeps only the date range and company.
        /// </summary>
        public Task<GalvefenTablaDto> ReciboDeCobroDocum(string fechaini, string fechafin, int codempresa, string forma1, string forma2)
            => Get($"api/reportes/recibo-cobro-docum?fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&codempresa={codempresa}&forma1={Uri.EscapeDataString(forma1 ?? "")}&forma2={Uri.EscapeDataString(forma2 ?? "")}");

        public Task<GalvefenTablaDto> ReciboDeCobroForma(string fechaini, string fechafin, int codempresa)
            => Get($"api/reportes/recibo-cobro-forma?fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> ReciboDePagoDocumP(string fechaini, string fechafin, int codempresa, string forma1, string forma2)
            => Get($"api/reportes/recibo-pago-docum?fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&codempresa={codempresa}&forma1={Uri.EscapeDataString(forma1 ?? "")}&forma2={Uri.EscapeDataString(forma2 ?? "")}");

        public Task<GalvefenTablaDto> ReciboDePagoForma(string fechaini, string fechafin, int codempresa)
            => Get($"api/reportes/recibo-pago-forma?fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&codempresa={codempresa}");

        // ------------------------------------------------------------
        // Guias / Gastos / Transportistas
        // ------------------------------------------------------------
        public Task<GalvefenTablaDto> Guias_Pivot(int mes, int anio, int codempresa)
            => Get($"api/reportes/guias-pivot?mes={mes}&anio={anio}&codempresa={codempresa}");

        /// <summary>
        /// Expense pivot for one guide. guia is a string and is escaped, while the month variant
        /// below takes an integer mes that needs no escaping.
        /// </summary>
        public Task<GalvefenTablaDto> GastosPivot(string guia, int codempresa)
            => GetLibro($"api/reportes/gastos-pivot?guia={Uri.EscapeDataString(guia ?? "")}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> GastosPivotMes(int mes, int codempresa)
            => GetLibro($"api/reportes/gastos-pivot-mes?mes={mes}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> VentasPivot(string guia, int codempresa)
            => GetLibro($"api/reportes/ventas-pivot?guia={Uri.EscapeDataString(guia ?? "")}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> VentasPivotMES(int mes, int codempresa)
            => GetLibro($"api/reportes/ventas-pivot-mes?mes={mes}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> VentasCantidadTotalPivot(string guia, int codempresa)
            => GetLibro($"api/reportes/ventas-cantidad-total-pivot?guia={Uri.EscapeDataString(guia ?? "")}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> VentasValorizadoTotalPivot(string guia, int codempresa)
            => GetLibro($"api/reportes/ventas-valorizado-total-pivot?guia={Uri.EscapeDataString(guia ?? "")}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> VentasDETALLADAPivot(string guia, int codempresa)
            => GetLibro($"api/reportes/ventas-detallada-pivot?guia={Uri.EscapeDataString(guia ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// Takes a year and company only and uses the default client, unlike the guide-based sales
        /// pivots above, which use the ledger client.
        /// </summary>
        public Task<GalvefenTablaDto> VentasLineas_2(int anio, int codempresa)
            => Get($"api/reportes/ventas-lineas-2?anio={anio}&codempresa={codempresa}");

        // ------------------------------------------------------------
        // Retenciones
        // ------------------------------------------------------------
        public Task<GalvefenTablaDto> RetencionPronosticos(int codempresa, string sucursal, string fechaini, string fechafin)
            => Get($"api/reportes/retencion-pronosticos?codempresa={codempresa}&sucursal={Uri.EscapeDataString(sucursal ?? "")}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}");

        /// <summary>
        /// The combined sales and withholding forecast goes through the ledger client, whereas the
        /// withholding-only forecast above uses the default client.
        /// </summary>
        public Task<GalvefenTablaDto> VentasyRetencionPronosticos(int codempresa, string sucursal, string fechaini, string fechafin)
            => GetLibro($"api/reportes/ventas-retencion-pronosticos?codempresa={codempresa}&sucursal={Uri.EscapeDataString(sucursal ?? "")}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}");

        /// <summary>
        /// The withholding reports for receivables and payables share the date-range shape and the
        /// lenient ledger path. A range answered with 404 or 400 comes back as an empty table.
        /// </summary>
        public Task<GalvefenTablaDto> RetencionCxC(int codempresa, string fechaini, string fechafin)
            => GetLibro($"api/reportes/retencion-cxc?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}");
        public Task<GalvefenTablaDto> RetencionCxCTarifaCero(int codempresa, string fechaini, string fechafin)
            => GetLibro($"api/reportes/retencion-cxc-tarifa-cero?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}");

        public Task<GalvefenTablaDto> RetencionCxP(int codempresa, string fechaini, string fechafin)
            => GetLibro($"api/reportes/retencion-cxp?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}");

        public Task<GalvefenTablaDto> RetencionCxP_GRID(int codempresa, string fechaini, string fechafin)
            => GetLibro($"api/reportes/retencion-cxp-grid?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}");

        // ------------------------------------------------------------
        // Cuentas por Pagar / Cobrar
        // ------------------------------------------------------------
        public Task<GalvefenTablaDto> AnalisisVencimiento(int codempresa, string fecha, string fechafin, string codproveedor)
            => GetLibro($"api/reportes/analisis-vencimiento?codempresa={codempresa}&fecha={Uri.EscapeDataString(fecha ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&codproveedor={Uri.EscapeDataString(codproveedor ?? "")}");

        /// <summary>
        /// MP variant of the ageing analysis with the same four parameters. The first date is sent
        /// under the key fecha rather than fechaini.
        /// </summary>
        public Task<GalvefenTablaDto> AnalisisVencimientoMP(int codempresa, string fecha, string fechafin, string codproveedor)
            => GetLibro($"api/reportes/analisis-vencimiento-mp?codempresa={codempresa}&fecha={Uri.EscapeDataString(fecha ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&codproveedor={Uri.EscapeDataString(codproveedor ?? "")}");

        /// <summary>
        /// The receivables ageing takes a single fecha and a codcliente, and sends no fechafin.
        /// </summary>
        public Task<GalvefenTablaDto> AnalisisVencimientoCxC(int codempresa, string fecha, string codcliente)
            => GetLibro($"api/reportes/analisis-vencimiento-cxc?codempresa={codempresa}&fecha={Uri.EscapeDataString(fecha ?? "")}&codcliente={Uri.EscapeDataString(codcliente ?? "")}");

        public Task<GalvefenTablaDto> EstadoProveedor(int codempresa, string fechaini, string fechafin, string codproveedor)
            => GetLibro($"api/reportes/estado-proveedor?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&codproveedor={Uri.EscapeDataString(codproveedor ?? "")}");

        public Task<GalvefenTablaDto> EstadoProveedorMP(int codempresa, string fechaini, string fechafin, string codproveedor)
            => GetLibro($"api/reportes/estado-proveedor-mp?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&codproveedor={Uri.EscapeDataString(codproveedor ?? "")}");
        /// <summary>
        /// The customer statement uses the strict ledger path. Its last parameter is named
        /// codproveedor and is sent under that same key.
        /// </summary>
        public Task<GalvefenTablaDto> EstadoCliente(int codempresa, string fechaini, string fechafin, string codproveedor)
            => GetLibroEstricto($"api/reportes/estado-cliente?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&codproveedor={Uri.EscapeDataString(codproveedor ?? "")}");
        public Task<GalvefenTablaDto> EstadoClienteAllCategoria(int codempresa, string fechaini, string fechafin, string codproveedor, string sucursal)
            => GetLibroEstricto($"api/reportes/estado-cliente-all-categoria?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&sucursal={Uri.EscapeDataString(sucursal ?? "")}");
        /// <summary>
        /// The statement and receipt reports from EstadoCliente through
        /// RecibosPagosProveedorAllPagos all use GetLibroEstricto. A server rejection therefore
        /// surfaces as an exception whose message comes from ExtraerMensajeError instead of an
        /// empty grid.
        /// </summary>
        public Task<GalvefenTablaDto> RecibosCobroCliente(int codempresa, string fechaini, string fechafin, string codproveedor, string sucursal)
            => GetLibroEstricto($"api/reportes/recibos-cobro-cliente?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&sucursal={Uri.EscapeDataString(sucursal ?? "")}");
        /// <summary>
        /// The -vacio variant takes exactly the same arguments as RecibosCobroCliente; only the
        /// route differs.
        /// </summary>
        public Task<GalvefenTablaDto> RecibosCobroClienteVacio(int codempresa, string fechaini, string fechafin, string codproveedor, string sucursal)
            => GetLibroEstricto($"api/reportes/recibos-cobro-cliente-vacio?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&sucursal={Uri.EscapeDataString(sucursal ?? "")}");
        public Task<GalvefenTablaDto> RecibosPagosProveedorAllCategoria(int codempresa, string fechaini, string fechafin, string codproveedor)
            => GetLibroEstricto($"api/reportes/recibos-pagos-proveedor-all-categoria?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&codproveedor={Uri.EscapeDataString(codproveedor ?? "")}");
        public Task<GalvefenTablaDto> RecibosPagosProveedorAllPagos(int codempresa, string fechaini, string fechafin, string codproveedor)
            => GetLibroEstricto($"api/reportes/recibos-pagos-proveedor-all-pagos?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&codproveedor={Uri.EscapeDataString(codproveedor ?? "")}");


        public Task<GalvefenTablaDto> ListadoAdelantos(int codempresa, string fechaini, string fechafin, string codproveedor)
            => GetLibro($"api/reportes/listado-adelantos?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&codproveedor={Uri.EscapeDataString(codproveedor ?? "")}");

        public Task<GalvefenTablaDto> ReportePagoPlanificado(int codempresa, string fechaini, string fechafin, string codproveedor)
            => GetLibro($"api/reportes/reporte-pago-planificado?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&codproveedor={Uri.EscapeDataString(codproveedor ?? "")}");

        /// <summary>
        /// pagado is an integer forwarded verbatim. The other arguments match
        /// ReportePagoPlanificado.
        /// </summary>
        public Task<GalvefenTablaDto> ReportePagoPlanificado1(int codempresa, string fechaini, string fechafin, string codproveedor, int pagado)
            => GetLibro($"api/reportes/reporte-pago-planificado-1?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&pagado={pagado}");

        // ------------------------------------------------------------
        // Listados de compras y ventas
        // ------------------------------------------------------------
        public Task<GalvefenTablaDto> ListadoCompras(int codempresa, string fechaini, string fechafin)
            => GetLibro($"api/reportes/listado-compras?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}");

        public Task<GalvefenTablaDto> ListadoLiq(int codempresa, string fechaini, string fechafin)
            => GetLibro($"api/reportes/listado-liq?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}");

        public Task<GalvefenTablaDto> ListadoComprasNC(int codempresa, string fechaini, string fechafin)
            => GetLibro($"api/reportes/listado-compras-nc?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}");

        /// <summary>
        /// autorizado is sent as an integer, so callers pass a numeric value rather than a boolean.
        /// serie and sucursal are escaped strings.
        /// </summary>
        public Task<GalvefenTablaDto> ListadoFacturas2(int codempresa, string fechaini, string fechafin, string serie, string sucursal, int autorizado)
            => GetLibro($"api/reportes/listado-facturas2?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&serie={Uri.EscapeDataString(serie ?? "")}&sucursal={Uri.EscapeDataString(sucursal ?? "")}&autorizado={autorizado}");

        public Task<GalvefenTablaDto> VentasX_Cliente(int codempresa, string fechaini, string fechafin, string cliente, string sucursal, int autorizado)
            => GetLibro($"api/reportes/ventas-cliente?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&cliente={Uri.EscapeDataString(cliente ?? "")}&sucursal={Uri.EscapeDataString(sucursal ?? "")}&autorizado={autorizado}");

        public Task<GalvefenTablaDto> VentasX_ClienteANU_CxC(int codempresa, string fechaini, string fechafin, string cliente, string sucursal, int autorizado)
            => GetLibro($"api/reportes/ventas-cliente-anu-cxc?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&cliente={Uri.EscapeDataString(cliente ?? "")}&sucursal={Uri.EscapeDataString(sucursal ?? "")}&autorizado={autorizado}");

        /// <summary>
        /// The three inc* integers are forwarded as they are, under keys that keep the exact casing
        /// of the parameter names.
        /// </summary>
        public Task<GalvefenTablaDto> VentasX_Cliente2(int codempresa, string fechaini, string fechafin, string codalmacen, int incSalidas, int incEntradas, int incAjustes)
            => GetLibro($"api/reportes/ventas-cliente2?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&codalmacen={Uri.EscapeDataString(codalmacen ?? "")}&incSalidas={incSalidas}&incEntradas={incEntradas}&incAjustes={incAjustes}");

        public Task<GalvefenTablaDto> ListadoFacturasConRetencion(int codempresa, string fechaini, string fechafin, string serie, int autorizado)
            => GetLibro($"api/reportes/listado-facturas-con-retencion?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&serie={Uri.EscapeDataString(serie ?? "")}&autorizado={autorizado}");

        public Task<GalvefenTablaDto> ListadoFacturasConRetencionDescrip(int codempresa, string fechaini, string fechafin, string serie, int autorizado)
            => GetLibro($"api/reportes/listado-facturas-con-retencion-descrip?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&serie={Uri.EscapeDataString(serie ?? "")}&autorizado={autorizado}");

        public Task<GalvefenTablaDto> ListadoNotasCredito(int codempresa, string fechaini, string fechafin)
            => GetLibro($"api/reportes/listado-notas-credito?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}");

        /// <summary>
        /// Takes only the company, with no other filters.
        /// </summary>
        public Task<GalvefenTablaDto> ReporteCtaProducto(int codempresa)
            => GetLibro($"api/reportes/reporte-cta-producto?codempresa={codempresa}");

        // ------------------------------------------------------------
        // Inventario
        // ------------------------------------------------------------
        public Task<GalvefenTablaDto> Kardex(string codarticulo, int codempresa, string fecha)
            => GetLibro($"api/reportes/kardex?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}&fecha={Uri.EscapeDataString(fecha ?? "")}");

        /// <summary>
        /// Same parameters as Kardex on a different route. Both escape codarticulo and fecha.
        /// </summary>
        public Task<GalvefenTablaDto> KardexUlt(string codarticulo, int codempresa, string fecha)
            => GetLibro($"api/reportes/kardex-ultimo?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}&fecha={Uri.EscapeDataString(fecha ?? "")}");

        /// <summary>
        /// tipo is an integer forwarded unchanged, and the three code filters are escaped strings.
        /// </summary>
        public Task<GalvefenTablaDto> TomaInventario(int codempresa, string codalmacen, string codgrupo, string codsubgrupo, int tipo)
            => GetLibro($"api/reportes/toma-inventario?codempresa={codempresa}&codalmacen={Uri.EscapeDataString(codalmacen ?? "")}&codgrupo={Uri.EscapeDataString(codgrupo ?? "")}&codsubgrupo={Uri.EscapeDataString(codsubgrupo ?? "")}&tipo={tipo}");

        /// <summary>
        /// Single inventory count by number on the default client, so a count answered with 404 or
        /// 400 yields an empty table.
        /// </summary>
        public Task<GalvefenTablaDto> Toma(int toma, int codempresa)
            => Get($"api/reportes/toma?toma={toma}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> Guias(int codempresa, string fechaini, string fechafin)
            => GetLibro($"api/reportes/guias?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}");

        public Task<GalvefenTablaDto> AjusteAux(int codajuste, int codempresa)
            => Get($"api/reportes/ajuste-aux?codajuste={codajuste}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> Ajustes(int codempresa, string fechaini, string fechafin)
            => GetLibro($"api/reportes/ajustes?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}");

        public Task<GalvefenTablaDto> Transferencias(int codempresa, string fechaini, string fechafin)
            => GetLibro($"api/reportes/transferencias?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}");

        public Task<GalvefenTablaDto> TransferenciasDetalle(int codempresa, string fechaini, string fechafin)
            => GetLibro($"api/reportes/transferencias-detalle?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}");

        public Task<GalvefenTablaDto> TransferenciasDetalle_Grid(int codempresa, string fechaini, string fechafin)
            => GetLibro($"api/reportes/transferencias-detalle-grid?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}");

        /// <summary>
        /// MuestraCosto is an integer sent under that exact capitalised key. ValorInventario2 adds
        /// an escaped corte value.
        /// </summary>
        public Task<GalvefenTablaDto> ValorInventario(int codempresa, string codalmacen, int MuestraCosto)
            => GetLibro($"api/reportes/valor-inventario?codempresa={codempresa}&codalmacen={Uri.EscapeDataString(codalmacen ?? "")}&MuestraCosto={MuestraCosto}");

        public Task<GalvefenTablaDto> ValorInventario2(int codempresa, string codalmacen, int MuestraCosto, string corte)
            => GetLibro($"api/reportes/valor-inventario-2?codempresa={codempresa}&codalmacen={Uri.EscapeDataString(codalmacen ?? "")}&MuestraCosto={MuestraCosto}&corte={Uri.EscapeDataString(corte ?? "")}");

        /// <summary>
        /// Chart of accounts for one company, on the default client.
        /// </summary>
        public Task<GalvefenTablaDto> PlanContable(int codempresa)
            => Get($"api/reportes/plan-contable?codempresa={codempresa}");

        // ------------------------------------------------------------
        // Gerencial
        // ------------------------------------------------------------
        public Task<GalvefenTablaDto> Gerencial(int codempresa, string fechaini, string fechafin, string sucursal)
            => GetLibro($"api/reportes/gerencial?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&sucursal={Uri.EscapeDataString(sucursal ?? "")}");

        /// <summary>
        /// The management breakdowns share the same four arguments and the ledger client; only the
        /// grouping route changes.
        /// </summary>
        public Task<GalvefenTablaDto> GerencialGrupo(int codempresa, string fechaini, string fechafin, string sucursal)
            => GetLibro($"api/reportes/gerencial-grupo?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&sucursal={Uri.EscapeDataString(sucursal ?? "")}");

        public Task<GalvefenTablaDto> GerencialSubgrupo(int codempresa, string fechaini, string fechafin, string sucursal)
            => GetLibro($"api/reportes/gerencial-subgrupo?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&sucursal={Uri.EscapeDataString(sucursal ?? "")}");

        public Task<GalvefenTablaDto> GerencialCliente(int codempresa, string fechaini, string fechafin, string sucursal)
            => GetLibro($"api/reportes/gerencial-cliente?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&sucursal={Uri.EscapeDataString(sucursal ?? "")}");

        public Task<GalvefenTablaDto> GerencialParroqua(int codempresa, string fechaini, string fechafin, string sucursal)
            => GetLibro($"api/reportes/gerencial-parroqua?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&sucursal={Uri.EscapeDataString(sucursal ?? "")}");

        /// <summary>
        /// Uses the default client with the same four arguments as the Gerencial reports, which go
        /// through the ledger client.
        /// </summary>
        public Task<GalvefenTablaDto> CorregirCostosLibroVentas(int codempresa, string fechaini, string fechafin, string sucursal)
            => Get($"api/reportes/corregir-costos-libro-ventas?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&sucursal={Uri.EscapeDataString(sucursal ?? "")}");

        // ------------------------------------------------------------
        // Dashboard Inventario
        // ------------------------------------------------------------
        public Task<GalvefenTablaDto> DashInv_ListarAlmacenes(int codempresa)
            => Get($"api/reportes/dashinv-listar-almacenes?codempresa={codempresa}");

        /// <summary>
        /// The dashboard queries all go through the default client. codalmacen is escaped, so an
        /// empty value is sent as a blank parameter.
        /// </summary>
        public Task<GalvefenTablaDto> DashInv_StockBajo(int codempresa, string codalmacen)
            => Get($"api/reportes/dashinv-stock-bajo?codempresa={codempresa}&codalmacen={Uri.EscapeDataString(codalmacen ?? "")}");

        /// <summary>
        /// dias is forwarded as an integer after the escaped codalmacen.
        /// </summary>
        public Task<GalvefenTablaDto> DashInv_Rotacion(int codempresa, string codalmacen, int dias)
            => Get($"api/reportes/dashinv-rotacion?codempresa={codempresa}&codalmacen={Uri.EscapeDataString(codalmacen ?? "")}&dias={dias}");

        /// <summary>
        /// status is escaped like the other text filters. The full argument order is mirrored in
        /// the query string.
        /// </summary>
        public Task<GalvefenTablaDto> DashInv_Transferencias(int codempresa, string fechaini, string fechafin, string codalmacen, string status)
            => Get($"api/reportes/dashinv-transferencias?codempresa={codempresa}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&codalmacen={Uri.EscapeDataString(codalmacen ?? "")}&status={Uri.EscapeDataString(status ?? "")}");


        public Task<GalvefenTablaDto> HojaProduccion(int codempresa, int numero)
            => Get($"api/reportes/hoja-produccion?codempresa={codempresa}&numero={numero}");

        public Task<GalvefenTablaDto> RecepcionMantenimiento(int numero, int codempresa)
            => Get($"api/reportes/recepcion-mantenimiento?numero={numero}&codempresa={codempresa}");



        // ------------------------------------------------------------
        // Contabilidad movimiento interno
        // ------------------------------------------------------------
        public Task<GalvefenTablaDto> Horas(int registro, int codempresa)
            => GetLibro($"api/reportes/horas?registro={registro}&codempresa={codempresa}");

        /// <summary>
        /// The payroll summaries RolGeneral and RolGeneralQuincena use the ledger client, while the
        /// per-employee Rol and RolQuincena below use the default client.
        /// </summary>
        public Task<GalvefenTablaDto> RolGeneral(int rol, int codempresa)
            => GetLibro($"api/reportes/rol-general?rol={rol}&codempresa={codempresa}");

        /// <summary>
        /// codempleado is a string and is escaped, while rol and codempresa are plain integers.
        /// </summary>
        public Task<GalvefenTablaDto> Rol(string codempleado, int rol, int codempresa)
            => Get($"api/reportes/rol?codempleado={Uri.EscapeDataString(codempleado ?? "")}&rol={rol}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> RolQuincena(string codempleado, int rol, int codempresa)
            => Get($"api/reportes/rol-quincena?codempleado={Uri.EscapeDataString(codempleado ?? "")}&rol={rol}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> RolGeneralQuincena(int rol, int codempresa)
            => GetLibro($"api/reportes/rol-general-quincena?rol={rol}&codempresa={codempresa}");

        /// <summary>
        /// The loan report takes month and year as integers plus an escaped employee code.
        /// </summary>
        public Task<GalvefenTablaDto> PrestamoActual(int codempresa, int mes, int anio, string codempleado)
            => Get($"api/reportes/prestamo-actual?codempresa={codempresa}&mes={mes}&anio={anio}&codempleado={Uri.EscapeDataString(codempleado ?? "")}");

        public Task<GalvefenTablaDto> DescuentosAllEmpleado(int rol, int codempresa)
            => GetLibro($"api/reportes/descuentos-all-empleado?rol={rol}&codempresa={codempresa}");

        /// <summary>
        /// Cash flow for one cash box and year, on the ledger client.
        /// </summary>
        public Task<GalvefenTablaDto> FlujoCaja(string codcaja, int codempresa, int anio)
            => GetLibro($"api/reportes/flujo-caja?codcaja={Uri.EscapeDataString(codcaja ?? "")}&codempresa={codempresa}&anio={anio}");

        /// <summary>
        /// Bank account statement that puts codcuenta first and codempresa last, an order mirrored
        /// in the query string.
        /// </summary>
        public Task<GalvefenTablaDto> EstadoCtaBco(string codcuenta, string fechaini, string fechafin, int codempresa)
            => GetLibro($"api/reportes/estado-cta-bco?codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> EstadoCtaBco_DescripcionExtendida(string codcuenta, string fechaini, string fechafin, int codempresa)
            => GetLibro($"api/reportes/estado-cta-bco-descripcion-extendida?codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> EstadoCtaCja(string codcuenta, string fechaini, string fechafin, int codempresa)
            => GetLibro($"api/reportes/estado-cta-cja?codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&fechaini={Uri.EscapeDataString(fechaini ?? "")}&fechafin={Uri.EscapeDataString(fechafin ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// This report, its V2 and its V2 reverso take the same two integers and use the lenient
        /// default client.
        /// </summary>
        public Task<GalvefenTablaDto> MovBancoDiarioEmpleados(int movbanco, int codempresa)
            => Get($"api/reportes/mov-banco-diario-empleados?movbanco={movbanco}&codempresa={codempresa}");
        public Task<GalvefenTablaDto> MovBancoDiarioEmpleadosV2(int movbanco, int codempresa)
            => Get($"api/reportes/mov-banco-diario-empleados-v2?movbanco={movbanco}&codempresa={codempresa}");
        public Task<GalvefenTablaDto> MovBancoDiarioEmpleadosV2_Reverso(int movbanco, int codempresa)
            => Get($"api/reportes/mov-banco-diario-empleados-v2-reverso?movbanco={movbanco}&codempresa={codempresa}");

        /// <summary>
        /// conciliado is sent as escaped text rather than as a number or boolean.
        /// </summary>
        public Task<GalvefenTablaDto> Conciliacion(int codconciliacion, string conciliado, int codempresa)
            => Get($"api/reportes/conciliacion?codconciliacion={codconciliacion}&conciliado={Uri.EscapeDataString(conciliado ?? "")}&codempresa={codempresa}");
        /// <summary>
        /// Returns a dedicated summary DTO instead of a table and shares the default client.
        /// </summary>
        public async Task<ConciliacionResumenReporteDto> ObtenerResumenConciliacionBancariaAsync(int codconciliacion, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/reportes/resumen-conciliacion-bancaria?codconciliacion={codconciliacion}&codempresa={codempresa}").ConfigureAwait(false))
            {
                // There is no 404/400 leniency here: a missing reconciliation throws
                // HttpRequestException rather than returning an empty summary.
                resp.EnsureSuccessStatusCode();
                // A JSON null body becomes a default-constructed ConciliacionResumenReporteDto, so
                // the caller always receives an object.
                return (await resp.Content.ReadFromJsonAsync<ConciliacionResumenReporteDto>().ConfigureAwait(false)) ?? new ConciliacionResumenReporteDto();
            }
        }

        /// <summary>
        /// The cash closing reports and the arqueo report each take one integer id plus the
        /// company, on the default client.
        /// </summary>
        public Task<GalvefenTablaDto> CierreDeCaja(int codarqueo, int codempresa)
            => Get($"api/reportes/cierre-de-caja?codarqueo={codarqueo}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> CierredeCajaPronostico(int codarqueo, int codempresa)
            => Get($"api/reportes/cierre-de-caja-pronostico?codarqueo={codarqueo}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> ArqueoReportado(int arqueo, int codempresa)
            => Get($"api/reportes/arqueo-reportado?arqueo={arqueo}&codempresa={codempresa}");

        // ------------------------------------------------------------
        // Pagos / Cobros / Cheques
        // ------------------------------------------------------------
        public Task<GalvefenTablaDto> Cheque(string origen, int codorigen, int codpago, int registro, int codempresa)
            => Get($"api/reportes/cheque?origen={Uri.EscapeDataString(origen ?? "")}&codorigen={codorigen}&codpago={codpago}&registro={registro}&codempresa={codempresa}");

        /// <summary>
        /// Same five arguments as Cheque on the MP route. origen is escaped, and the three ids are
        /// integers.
        /// </summary>
        public Task<GalvefenTablaDto> ChequeMP(string origen, int codorigen, int codpago, int registro, int codempresa)
            => Get($"api/reportes/cheque-mp?origen={Uri.EscapeDataString(origen ?? "")}&codorigen={codorigen}&codpago={codpago}&registro={registro}&codempresa={codempresa}");

        /// <summary>
        /// Looks up the cheque by bank movement alone, needing only two integers.
        /// </summary>
        public Task<GalvefenTablaDto> ChequePorMovimientoBanco(int codmovimientobanco, int codempresa)
            => Get($"api/reportes/cheque-por-movimiento-banco?codmovimientobanco={codmovimientobanco}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> ProvisionCO(int codempresa, int numero)
            => Get($"api/reportes/provision-co?codempresa={codempresa}&numero={numero}");

        public Task<GalvefenTablaDto> Transferencia(int codempresa, int numero)
            => Get($"api/reportes/transferencia?codempresa={codempresa}&numero={numero}");

        public Task<GalvefenTablaDto> ResumenCO(int codempresa, int numero)
            => Get($"api/reportes/resumen-co?codempresa={codempresa}&numero={numero}");

        /// <summary>
        /// The purchase order documents OC and OCMP and the provision reports all send codempresa
        /// first and numero second.
        /// </summary>
        public Task<GalvefenTablaDto> OC(int codempresa, int numero)
            => Get($"api/reportes/oc?codempresa={codempresa}&numero={numero}");

        public Task<GalvefenTablaDto> OCMP(int codempresa, int numero)
            => Get($"api/reportes/ocmp?codempresa={codempresa}&numero={numero}");

        public Task<GalvefenTablaDto> Provision(int codempresa, int numero)
            => Get($"api/reportes/provision?codempresa={codempresa}&numero={numero}");

        public Task<GalvefenTablaDto> ProvisionPagos(int codempresa, int numero)
            => Get($"api/reportes/provision-pagos?codempresa={codempresa}&numero={numero}");

        /// <summary>
        /// The advance and payment reports from here on take codpago first and codempresa second,
        /// the reverse of the OC and provision order above. Positional arguments must be given in
        /// that order.
        /// </summary>
        public Task<GalvefenTablaDto> Adelanto(int codpago, int codempresa)
            => Get($"api/reportes/adelanto?codpago={codpago}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> AdelantoMP(int codpago, int codempresa)
            => Get($"api/reportes/adelanto-mp?codpago={codpago}&codempresa={codempresa}");

        /// <summary>
        /// The customer advance is keyed by codcobro rather than codpago.
        /// </summary>
        public Task<GalvefenTablaDto> AdelantoCliente(int codcobro, int codempresa)
            => Get($"api/reportes/adelanto-cliente?codcobro={codcobro}&codempresa={codempresa}");


        public Task<GalvefenTablaDto> Pago(int codpago, int codempresa)
            => Get($"api/reportes/pago?codpago={codpago}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> PagoAux(int codpago, int codempresa)
            => Get($"api/reportes/pago-aux?codpago={codpago}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> PagoMP(int codpago, int codempresa)
            => Get($"api/reportes/pago-mp?codpago={codpago}&codempresa={codempresa}");

        /// <summary>
        /// The payment request uses the generic key codigo.
        /// </summary>
        public Task<GalvefenTablaDto> PagoSolicitud2(int codigo, int codempresa)
            => Get($"api/reportes/pago-solicitud2?codigo={codigo}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> PagoLiquidacionTransporte(int codpago, int codempresa)
            => Get($"api/reportes/pago-liquidacion-transporte?codpago={codpago}&codempresa={codempresa}");

        /// <summary>
        /// Cobro and Cobro2 take the same two integers and differ only by route.
        /// </summary>
        public Task<GalvefenTablaDto> Cobro(int codcobro, int codempresa)
            => Get($"api/reportes/cobro?codcobro={codcobro}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> Cobro2(int codcobro, int codempresa)
            => Get($"api/reportes/cobro2?codcobro={codcobro}&codempresa={codempresa}");

        // "estricto" = si el endpoint responde con cualquier código de error
        // (incluidos 404 y 400) lanza excepción con el mensaje del servidor
        // en lugar de devolver un DataTable vacío.
        private Task<GalvefenTablaDto> Get(string url) => Get(_http, url);
        /// <summary>
        /// GetLibro and GetDocumento differ from Get only in which client they pass to the shared
        /// static worker. Error handling is identical for all three.
        /// </summary>
        private Task<GalvefenTablaDto> GetLibro(string url) => Get(_httpLibro, url);
        private Task<GalvefenTablaDto> GetDocumento(string url) => Get(_httpDocumento, url);
        /// <summary>
        /// Being static, it reads no fields; the three wrappers above supply the client. It sends
        /// the GET and maps 404 and 400 to an empty table. Any other non-success status throws
        /// through EnsureSuccessStatusCode; otherwise the body is deserialized.
        /// </summary>
        private async static Task<GalvefenTablaDto> Get(HttpClient http, string url)
        {
            // The using block disposes the response, and with it the content, on every exit path.
            // That includes the early empty return and a thrown exception.
            using (var resp = await http.GetAsync(url).ConfigureAwait(false))
            {
                // 404 y 400 se tratan como "sin datos": se devuelve un GalvefenTablaDto
                // vacío en lugar de lanzar excepción.
                if (resp.StatusCode == System.Net.HttpStatusCode.NotFound ||
                    resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                {
                    // Here callers receive a default-constructed GalvefenTablaDto, the same result
                    // they get when a successful body is JSON null.
                    return new GalvefenTablaDto();
                }
                // Any other failure, such as 401 or 500, throws HttpRequestException. The body is
                // not read, so the server's message does not reach the caller on this path.
                resp.EnsureSuccessStatusCode();
                // ReadFromJsonAsync returns null for a JSON null body, and that is replaced by a
                // new empty DTO, so this method never returns null.
                return (await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false)) ?? new GalvefenTablaDto();
            }
        }
        private Task<GalvefenTablaDto> GetEstricto(string url) => GetEstricto(_http, url);
        /// <summary>
        /// Strict ledger wrapper used by the V2 ledger, the close/opening preview and the customer
        /// and supplier statement reports.
        /// </summary>
        private Task<GalvefenTablaDto> GetLibroEstricto(string url) => GetEstricto(_httpLibro, url);
        /// <summary>
        /// Same request and deserialization as Get, but every non-success status, including 404 and
        /// 400, ends in an exception whose text comes from the error body.
        /// </summary>
        private async static Task<GalvefenTablaDto> GetEstricto(HttpClient http, string url)
        {
            using (var resp = await http.GetAsync(url).ConfigureAwait(false))
            {
                if (!resp.IsSuccessStatusCode)
                {
                    // Se arma un mensaje limpio a partir del cuerpo de la respuesta
                    // de error; si no hay cuerpo, se usa el Reason phrase.
                    var body = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // ReasonPhrase may be null. ExtraerMensajeError treats null like blank and
                    // then falls back to its fixed message.
                    var mensaje = ExtraerMensajeError(body, resp.ReasonPhrase);
                    // Only the built message goes into the exception. The status code is not
                    // attached to it here.
                    throw new HttpRequestException(mensaje);
                }
                // Reached only for 2xx responses. A JSON null body again becomes an empty DTO.
                return (await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false)) ?? new GalvefenTablaDto();
            }
        }

        // Intenta extraer `code` y `detail` (o `title`) del JSON de error. Si el
        // cuerpo no es JSON valido o no trae esos campos, devuelve el cuerpo
        // recortado; si esta vacio, el reason del HTTP o un mensaje generico.
        private static string ExtraerMensajeError(string contenido, string respaldo)
        {
            // A null, empty or whitespace body skips parsing entirely and goes straight to the
            // reason-phrase fallback below.
            if (!string.IsNullOrWhiteSpace(contenido))
            {
                try
                {
                    // JsonDocument is disposable because it rents pooled memory. The using
                    // releases it after GetString has copied the values out.
                    using (var doc = JsonDocument.Parse(contenido))
                    {
                        var root = doc.RootElement;
                        // A property that exists but is not a JSON string counts as missing, so
                        // {"code":42} gives an empty codigo.
                        var codigo = root.TryGetProperty("code", out var c) && c.ValueKind == JsonValueKind.String ? c.GetString() : "";
                        // detail takes precedence over title. For example, {"title":"Bad
                        // Request","detail":"Fecha invalida"} yields "Fecha invalida"; title is
                        // used only when detail is absent or not a string.
                        var detail = root.TryGetProperty("detail", out var d) && d.ValueKind == JsonValueKind.String ? d.GetString()
                                  : root.TryGetProperty("title",  out var t) && t.ValueKind == JsonValueKind.String ? t.GetString() : "";
                        // Worked example: {"code":"E01","detail":"Cuenta inexistente"} returns
                        // "E01: Cuenta inexistente".
                        if (!string.IsNullOrWhiteSpace(codigo) && !string.IsNullOrWhiteSpace(detail))
                        {
                            return codigo + ": " + detail;
                        }
                        if (!string.IsNullOrWhiteSpace(detail))
                        {
                            return detail;
                        }
                        // With a code but no usable detail or title, the bare code is returned, so
                        // {"code":"E01"} gives "E01".
                        if (!string.IsNullOrWhiteSpace(codigo))
                        {
                            return codigo;
                        }
                    }
                }
                catch (JsonException) { /* body no es JSON */ }
                // Reached both when the body is not JSON and when it parses but has none of the
                // three fields. A plain-text body "  Timeout " returns "Timeout", and
                // {"error":"x"} returns that JSON text unchanged.
                return contenido.Trim();
            }
            // Reached only for a blank body. The HTTP reason phrase, such as "Not Found", is used
            // when present.
            if (!string.IsNullOrWhiteSpace(respaldo))
            {
                return respaldo;
            }
            // Last fallback when both the body and the reason phrase are blank, so the thrown
            // exception never has an empty message.
            return "El servidor rechazo la consulta.";
        }
    }
}
