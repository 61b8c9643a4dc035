/*
 * Implements the quotation service contract by turning each call into an HTTP request on relative
 * api/cotizacion2 routes and reading the JSON reply. Reads use GET. Writes use POST, either with a
 * JSON body or with every argument in the query string and no body. Two private helpers shape most
 * results: GetTabla for table replies and ScalarBool for existence checks. Both turn 404 and 400
 * into an empty table or false instead of an exception. Other non-success statuses throw through
 * EnsureSuccessStatusCode. String arguments are escaped before they go into a URL, while integers
 * are interpolated directly.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// ICotizacion2Service apuntando a la API HTTP (api/cotizacion2/*).
    /// </summary>
    public class Cotizacion2ApiClient : ICotizacion2Service
    {
        /// <summary>
        /// Every route is relative, so this client must have a BaseAddress set or requests fail.
        /// This class only uses the client and never disposes it.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// Delegates to the injecting constructor with HttpFactory.Instance. Callers that need a
        /// different client use the second constructor.
        /// </summary>
        public Cotizacion2ApiClient() : this(HttpFactory.Instance) { }
        public Cotizacion2ApiClient(HttpClient http)
        {
            // A null client fails here at construction instead of at the first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<Cotizacion2Dto> Top1(int codcotizacion, int codempresa)
        {
            // Each response is disposed once it has been read. ConfigureAwait(false), used
            // throughout, keeps continuations off the caller's synchronization context, which
            // matters when a caller blocks on the task.
            using (var resp = await _http.GetAsync($"api/cotizacion2/top1?codcotizacion={codcotizacion}&codempresa={codempresa}").ConfigureAwait(false))
            {
                // A missing or rejected key yields null, so callers must null-check. The table
                // methods return an empty table in the same case.
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                    return null;
                resp.EnsureSuccessStatusCode();
                // A JSON null body also comes back as null, because no default is substituted
                // here.
                return await resp.Content.ReadFromJsonAsync<Cotizacion2Dto>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Uses the same key as Top1 but goes through GetTabla, so a 404 gives an empty table
        /// rather than null.
        /// </summary>
        public Task<Cotizacion2TablaDto> Top1Tabla(int codcotizacion, int codempresa)
            => GetTabla($"api/cotizacion2/top1-tabla?codcotizacion={codcotizacion}&codempresa={codempresa}");

        /// <summary>
        /// This method has no 404/400 branch, so those statuses throw. A JSON null body cannot
        /// become an int and makes deserialization throw.
        /// </summary>
        public async Task<int> CantReg(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/cotizacion2/cant-reg?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            }
        }

        public Task<Cotizacion2TablaDto> ObtenerTodos(int codempresa)
            => GetTabla($"api/cotizacion2/obtener-todos?codempresa={codempresa}");

        public Task<Cotizacion2TablaDto> ObtenerTodoGridControl(int codempresa)
            => GetTabla($"api/cotizacion2/obtener-todo-grid-control?codempresa={codempresa}");
        public Task<Cotizacion2TablaDto> ObtenerTodoGridControlPorSucursal(string vSucursal, int codempresa)
        {
            // A null branch is sent as an empty value. Escaping keeps spaces, & and = from
            // splitting the query; for example, "Norte & Sur" becomes "Norte%20%26%20Sur".
            string safeSucursal = Uri.EscapeDataString(vSucursal ?? "");
            return GetTabla($"api/cotizacion2/obtener-todo-grid-control-sucursal?vSucursal={safeSucursal}&codempresa={codempresa}");
        }

        public Task<Cotizacion2TablaDto> IniciaCotiza(int codempresa)
            => GetTabla($"api/cotizacion2/inicia-cotiza?codempresa={codempresa}");

        public Task<Cotizacion2TablaDto> ObtenerTodosCriterio(string criterio, int codempresa)
        {
            // Same null-to-empty and escaping rule as the branch filters, so free-text criteria
            // cannot inject extra query keys.
            string safeCrit = Uri.EscapeDataString(criterio ?? "");
            return GetTabla($"api/cotizacion2/obtener-todos-criterio?criterio={safeCrit}&codempresa={codempresa}");
        }

        /// <summary>
        /// The paging values are passed through unchecked, so zero or negative sizes are left to
        /// the server. The concatenated pieces form a single URL.
        /// </summary>
        public Task<Cotizacion2TablaDto> ObtenerTodosPaginado(int codempresa, int paginaSolicitada, int registrosPagina, int inicio)
            => GetTabla($"api/cotizacion2/obtener-todos-paginado" +
                        $"?codempresa={codempresa}" +
                        $"&paginaSolicitada={paginaSolicitada}" +
                        $"&registrosPagina={registrosPagina}" +
                        $"&inicio={inicio}");

        public Task<Cotizacion2TablaDto> ObtenerTodosPaginadoSucursal(string sucursal, int codempresa, int paginaSolicitada, int registrosPagina, int inicio)
        {
            // This route's query key is sucursal, while ObtenerTodoGridControlPorSucursal uses
            // vSucursal. Each key must match its own server route.
            string safeSucursal = Uri.EscapeDataString(sucursal ?? "");
            return GetTabla($"api/cotizacion2/obtener-todos-paginado-sucursal" +
                            $"?sucursal={safeSucursal}" +
                            $"&codempresa={codempresa}" +
                            $"&paginaSolicitada={paginaSolicitada}" +
                            $"&registrosPagina={registrosPagina}" +
                            $"&inicio={inicio}");
        }

        /// <summary>
        /// Returns the page count as a plain int. Unlike the table methods, a 404 or 400 throws
        /// here.
        /// </summary>
        public async Task<int> ObtenerTotalPaginas(int codempresa, int registrosPagina)
        {
            using (var resp = await _http.GetAsync($"api/cotizacion2/total-paginas?codempresa={codempresa}&registrosPagina={registrosPagina}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            }
        }

        public async Task<int> ObtenerTotalPaginasSucursal(string sucursal, int codempresa, int registrosPagina)
        {
            string safeSucursal = Uri.EscapeDataString(sucursal ?? "");
            using (var resp = await _http.GetAsync($"api/cotizacion2/total-paginas-sucursal?sucursal={safeSucursal}&codempresa={codempresa}&registrosPagina={registrosPagina}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Despite its name, this returns a table rather than a number, and it takes the same
        /// registrosPagina used for paging.
        /// </summary>
        public Task<Cotizacion2TablaDto> ObtenerPosicion(int codcotizacion, int codempresa, int registrosPagina)
            => GetTabla($"api/cotizacion2/obtener-posicion?codcotizacion={codcotizacion}&codempresa={codempresa}&registrosPagina={registrosPagina}");

        /// <summary>
        /// This is the only read sent as POST, because the filter travels as a JSON body. A null
        /// filter is replaced by a default DTO so a body is always sent. Unlike GetTabla, 404 and
        /// 400 throw here, although a JSON null result still becomes an empty table.
        /// </summary>
        public async Task<Cotizacion2TablaDto> ObtenerTodoGridControlPaginado(Cotizacion2PaginadoFiltroDto filtro, int codempresa)
        {
            using (var resp = await _http.PostAsJsonAsync($"api/cotizacion2/obtener-todo-grid-control-paginado?codempresa={codempresa}", filtro ?? new Cotizacion2PaginadoFiltroDto()).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<Cotizacion2TablaDto>().ConfigureAwait(false) ?? new Cotizacion2TablaDto();
            }
        }

        /// <summary>
        /// Through ScalarBool, a 404 or 400 reads as false, so "does not exist" and "request
        /// rejected" look the same to callers.
        /// </summary>
        public Task<bool> ExisteReg(int codcotizacion, int codempresa)
            => ScalarBool($"api/cotizacion2/existe?codcotizacion={codcotizacion}&codempresa={codempresa}");

        public Task<bool> ExisteRegSer(string serie, int codempresa)
            => ScalarBool($"api/cotizacion2/existe-ser?serie={Uri.EscapeDataString(serie ?? "")}&codempresa={codempresa}");

        public Task<bool> ExisteRegFactura(string numeroplanillaexp, int codempresa)
            => ScalarBool($"api/cotizacion2/existe-factura?numeroplanillaexp={Uri.EscapeDataString(numeroplanillaexp ?? "")}&codempresa={codempresa}");

        public Task<bool> ExisteRegFacturaExcepto(string numeroplanillaexp, int codempresa, int vfactura)
            => ScalarBool($"api/cotizacion2/existe-factura-excepto?numeroplanillaexp={Uri.EscapeDataString(numeroplanillaexp ?? "")}&codempresa={codempresa}&vfactura={vfactura}");

        public Task<bool> ExistePedidoRelacionado(int codpedido, int codempresa)
            => ScalarBool($"api/cotizacion2/existe-pedido-relacionado?codpedido={codpedido}&codempresa={codempresa}");

        public Task<bool> ExisteEntregaRelacionada(int codentrega, int codempresa)
            => ScalarBool($"api/cotizacion2/existe-entrega-relacionada?codentrega={codentrega}&codempresa={codempresa}");

        public Task<bool> ExisteCotizacionRelacionado(int codcotizacion, int codempresa)
            => ScalarBool($"api/cotizacion2/existe-cotizacion-relacionado?codcotizacion={codcotizacion}&codempresa={codempresa}");

        public Task<bool> ExisteDespachoRelacionado(int codcotizacion, int codempresa)
            => ScalarBool($"api/cotizacion2/existe-despacho-relacionado?codcotizacion={codcotizacion}&codempresa={codempresa}");

        /// <summary>
        /// The input is posted exactly as given, with no default substituted. Any non-success
        /// status throws, and the response body is ignored.
        /// </summary>
        public async Task Agregar(Cotizacion2Dto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/cotizacion2/agregar", input).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(Cotizacion2Dto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/cotizacion2/modificar", input).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codcotizacion, int codempresa)
        {
            // The content is null, so the POST carries no body and the key travels only in the
            // query string.
            using (var resp = await _http.PostAsync($"api/cotizacion2/eliminar?codcotizacion={codcotizacion}&codempresa={codempresa}", null).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizarSaldo(double saldo, int numero, int codempresa)
        {
            // Formatting with the invariant culture keeps a dot as the decimal separator. For
            // example, 1234.5 is sent as "1234.5" rather than "1234,5" under a comma-decimal
            // culture, which would change the value the server reads.
            var s = saldo.ToString(CultureInfo.InvariantCulture);
            using (var resp = await _http.PostAsync($"api/cotizacion2/actualizar-saldo?saldo={s}&numero={numero}&codempresa={codempresa}", null).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizaStatus(string nstatus, int codcotizacion, int codempresa)
        {
            var s = Uri.EscapeDataString(nstatus ?? "");
            using (var resp = await _http.PostAsync($"api/cotizacion2/actualiza-status?nstatus={s}&codcotizacion={codcotizacion}&codempresa={codempresa}", null).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizarArqueo(int codarqueo, int codcotizacion, int codempresa)
        {
            using (var resp = await _http.PostAsync($"api/cotizacion2/actualizar-arqueo?codarqueo={codarqueo}&codcotizacion={codcotizacion}&codempresa={codempresa}", null).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizarFormadepago(string formadepago, int codcotizacion, int codempresa)
        {
            var s = Uri.EscapeDataString(formadepago ?? "");
            using (var resp = await _http.PostAsync($"api/cotizacion2/actualizar-formadepago?formadepago={s}&codcotizacion={codcotizacion}&codempresa={codempresa}", null).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// The authorization number is the last parameter here, unlike the status methods, which
        /// take their string first. It is escaped like every other text argument.
        /// </summary>
        public async Task ActualizarFactura(int codcotizacion, int codempresa, string nroautorizacion)
        {
            var s = Uri.EscapeDataString(nroautorizacion ?? "");
            using (var resp = await _http.PostAsync($"api/cotizacion2/actualizar-factura?codcotizacion={codcotizacion}&codempresa={codempresa}&nroautorizacion={s}", null).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizarStatusSRI(string status, int codcotizacion, int codempresa)
        {
            var s = Uri.EscapeDataString(status ?? "");
            using (var resp = await _http.PostAsync($"api/cotizacion2/actualizar-status-sri?status={s}&codcotizacion={codcotizacion}&codempresa={codempresa}", null).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizarGuia(string ordencompra, string documento, int codempresa)
        {
            // Both strings are escaped independently, and a null becomes an empty value.
            var o = Uri.EscapeDataString(ordencompra ?? "");
            var d = Uri.EscapeDataString(documento ?? "");
            using (var resp = await _http.PostAsync($"api/cotizacion2/actualizar-guia?ordencompra={o}&documento={d}&codempresa={codempresa}", null).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async Task<int> ObtenerNumero(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/cotizacion2/obtener-numero?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// When the body is JSON null, this returns the string "0", not null. A 404 still throws.
        /// </summary>
        public async Task<string> Obtenerultimonumero(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/cotizacion2/obtener-ultimo-numero?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "0";
            }
        }

        public async Task<string> ObtenerTipoCajaCorrelativo(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/cotizacion2/obtener-tipo-caja-correlativo?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "0";
            }
        }

        /// <summary>
        /// A missing address also comes back as "0" rather than null or empty, so callers testing
        /// for an email must check for that value.
        /// </summary>
        public async Task<string> ObtenerCorreoCliente(int codcotizacion, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/cotizacion2/obtener-correo-cliente?codcotizacion={codcotizacion}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "0";
            }
        }

        /// <summary>
        /// The client code is a string and is escaped. The other keys are integers and need no
        /// escaping.
        /// </summary>
        public Task<Cotizacion2TablaDto> VentasPorCliente(int codempresa, string codcliente)
            => GetTabla($"api/cotizacion2/ventas-por-cliente?codempresa={codempresa}&codcliente={Uri.EscapeDataString(codcliente ?? "")}");

        public Task<Cotizacion2TablaDto> ICEporFactura(int codcotizacion, int codempresa)
            => GetTabla($"api/cotizacion2/ice-por-factura?codcotizacion={codcotizacion}&codempresa={codempresa}");

        /// <summary>
        /// Produces one of three outcomes: 404 or 400 gives an empty table, any other failure
        /// throws, and success gives the deserialized table or an empty one if the body was null.
        /// Callers therefore never receive null.
        /// </summary>
        private async Task<Cotizacion2TablaDto> GetTabla(string url)
        {
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                    return new Cotizacion2TablaDto();
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<Cotizacion2TablaDto>().ConfigureAwait(false) ?? new Cotizacion2TablaDto();
            }
        }

        /// <summary>
        /// Returns false on 404 or 400, throws on other failures, and otherwise deserializes a JSON
        /// boolean. A JSON null body makes deserialization throw, because bool is not nullable.
        /// </summary>
        private async Task<bool> ScalarBool(string url)
        {
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                    return false;
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }
    }
}
