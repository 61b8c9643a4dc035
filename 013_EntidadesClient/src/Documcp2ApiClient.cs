/*
 * Implements the documcp2 service contract as an HTTP client: each method turns its arguments into
 * a request against a route under api/documcp2, resolved relative to the injected HttpClient's
 * base address, and decodes the JSON reply. Lookups use GET with query-string parameters. Writes
 * use POST, either with the DTO as a JSON body or with only query-string parameters and no body.
 * Every string argument is passed through Uri.EscapeDataString, with null sent as an empty value.
 * The methods differ mainly in how they treat 404, 400 and null bodies: single-record lookups
 * return null, table queries return an empty table, and the rest throw.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json; // ReadFromJsonAsync / PostAsJsonAsync

namespace Entidades.Client
{
    
    /// <summary>
    /// Holds no state besides the shared HttpClient, so concurrent calls on one instance only share
    /// that client.
    /// </summary>
    public class Documcp2ApiClient : IDocumcp2Service
    {
        /// <summary>
        /// Every route below is relative, so this client needs a BaseAddress; without one each
        /// request fails before it is sent.
        /// </summary>
        private readonly HttpClient _http;

      
        /// <summary>
        /// Parameterless constructor that borrows the shared instance from HttpFactory, so every
        /// object built this way uses the same client and base address.
        /// </summary>
        public Documcp2ApiClient() : this(HttpFactory.Instance) { }

      
        public Documcp2ApiClient(HttpClient http)
        {
            // Fails at construction rather than on the first request, so a missing client surfaces
            // where the object is created.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        
        /// <summary>
        /// Returns null when the server answers 404 or 400, so callers test for null rather than
        /// catch. For tipodoc "A B", numero 5 and codempresa 1 the query becomes
        /// tipodoc=A%20B&amp;numero=5&amp;codempresa=1. Any other non-success status throws
        /// HttpRequestException.
        /// </summary>
        public async System.Threading.Tasks.Task<Documcp2Dto> Top1ByTipoNumero(string tipodoc, int numero, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/documcp2/top1-by-tipo-numero?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&numero={numero}&codempresa={codempresa}")
                .ConfigureAwait(false);
            // The null return comes before EnsureSuccessStatusCode on purpose; moving it after
            // would turn "not found" into an exception.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            // A JSON body of null also yields null, so the caller cannot tell a missing record
            // from an empty reply.
            return await resp.Content.ReadFromJsonAsync<Documcp2Dto>().ConfigureAwait(false);
        }

        /// <summary>
        /// Same null-on-404/400 contract as Top1ByTipoNumero, but the record is located through its
        /// associated document type and number plus its own tipodoc.
        /// </summary>
        public async System.Threading.Tasks.Task<Documcp2Dto> Top1ByAsociado(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
        {
            using var resp = await _http
                .GetAsync($"api/documcp2/top1-by-asociado?tipodocaso={Uri.EscapeDataString(tipodocaso ?? "")}&numerodocaso={numerodocaso}&codempresa={codempresa}&tipodoc={Uri.EscapeDataString(tipodoc ?? "")}")
                .ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<Documcp2Dto>().ConfigureAwait(false);
        }

        /// <summary>
        /// Unlike the Top1 lookups, any non-success status here, including 404, throws, so a count
        /// is only returned for a successful reply.
        /// </summary>
        public async System.Threading.Tasks.Task<int> CantReg(int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/documcp2/cant-reg?codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // int is a value type, so a body that is not a JSON number throws instead of yielding
            // a default.
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        /// <summary>
        /// registrospagina is forwarded as-is for the server's position calculation; the client
        /// does no paging arithmetic itself.
        /// </summary>
        public async System.Threading.Tasks.Task<Documcp2PosicionDto> ObtenerPosicion(string tipodoc, int numero, int codempresa, int registrospagina)
        {
            using var resp = await _http
                .GetAsync($"api/documcp2/obtener-posicion?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&numero={numero}&codempresa={codempresa}&registrospagina={registrospagina}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A null body becomes a default-constructed DTO, so callers never receive null from
            // this method, though errors still throw.
            return await resp.Content.ReadFromJsonAsync<Documcp2PosicionDto>().ConfigureAwait(false) ?? new Documcp2PosicionDto();
        }

        /// <summary>
        /// Shared by every table query: both 404/400 and a null body produce an empty
        /// Documcp2TablaDto, so callers can read the result without a null check. Other error
        /// statuses still throw.
        /// </summary>
        private async System.Threading.Tasks.Task<Documcp2TablaDto> GetTabla(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            // Checked before EnsureSuccessStatusCode so that these two statuses give an empty
            // table and never an exception.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return new Documcp2TablaDto();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<Documcp2TablaDto>().ConfigureAwait(false) ?? new Documcp2TablaDto();
        }

        /// <summary>
        /// Each wrapper below only builds the route and query string and hands it to GetTabla, so
        /// they all share its empty-on-404/400 behaviour.
        /// </summary>
        public System.Threading.Tasks.Task<Documcp2TablaDto> ObtenerTodos(int codempresa)
            => GetTabla($"api/documcp2/obtener-todos?codempresa={codempresa}");

        public System.Threading.Tasks.Task<Documcp2TablaDto> ObtenerTodosTipoDoc(string tipo, int codempresa)
            => GetTabla($"api/documcp2/obtener-todos-tipodoc?tipo={Uri.EscapeDataString(tipo ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// The pendientes queries for pago differ only in route segment; codproveedor is escaped,
        /// so a code containing &amp; or = cannot split the query string.
        /// </summary>
        public System.Threading.Tasks.Task<Documcp2TablaDto> ObtenerDocumentosPendientes(int codpago, string codproveedor, int codempresa)
            => GetTabla($"api/documcp2/obtener-pendientes?codpago={codpago}&codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}");

        public System.Threading.Tasks.Task<Documcp2TablaDto> ObtenerDocumentosPendientesPlacaTransporte(int codpago, string codproveedor, int codempresa)
            => GetTabla($"api/documcp2/obtener-pendientes-placa-transporte?codpago={codpago}&codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}");

        public System.Threading.Tasks.Task<Documcp2TablaDto> ObtenerDocumentosPendientesCajaChica(int codpago, string codproveedor, int codempresa)
            => GetTabla($"api/documcp2/obtener-pendientes-caja-chica?codpago={codpago}&codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}");

        public System.Threading.Tasks.Task<Documcp2TablaDto> ObtenerDocumentosPendientesSinFactura(int codpago, string codproveedor, int codempresa)
            => GetTabla($"api/documcp2/obtener-pendientes-sin-factura?codpago={codpago}&codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// Unlike the pago variants, this one takes no codpago.
        /// </summary>
        public System.Threading.Tasks.Task<Documcp2TablaDto> ObtenerDocumentosPendientesISLR(string codproveedor, int codempresa)
            => GetTabla($"api/documcp2/obtener-pendientes-islr?codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// ISLR2 and ISLR3 take the same four arguments and differ only in the route they call.
        /// </summary>
        public System.Threading.Tasks.Task<Documcp2TablaDto> ObtenerDocumentosPendientesISLR2(int codretencion, int codcompra, string codproveedor, int codempresa)
            => GetTabla($"api/documcp2/obtener-pendientes-islr2?codretencion={codretencion}&codcompra={codcompra}&codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}");

        public System.Threading.Tasks.Task<Documcp2TablaDto> ObtenerDocumentosPendientesISLR3(int codretencion, int codcompra, string codproveedor, int codempresa)
            => GetTabla($"api/documcp2/obtener-pendientes-islr3?codretencion={codretencion}&codcompra={codcompra}&codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}");

        public System.Threading.Tasks.Task<Documcp2TablaDto> ObtenerDocumentosPendientesRIMUN(int codrimun, string codproveedor, int codempresa)
            => GetTabla($"api/documcp2/obtener-pendientes-rimun?codrimun={codrimun}&codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}");

        public System.Threading.Tasks.Task<Documcp2TablaDto> ObtenerDocumentosPendientesRIVA(int codriva, string codproveedor, int codempresa)
            => GetTabla($"api/documcp2/obtener-pendientes-riva?codriva={codriva}&codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}");

       
        /// <summary>
        /// Returns the server's boolean verdict; a 404 here throws instead of meaning false.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> ExisteReg(string tipodoc, int numero, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/documcp2/existe?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&numero={numero}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the whole DTO as a JSON body; success is judged only by the status code and the
        /// response body is ignored.
        /// </summary>
        public async System.Threading.Tasks.Task Agregar(Documcp2Dto input)
        {
            using var resp = await _http
                .PostAsJsonAsync("api/documcp2/agregar", input)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Returns whatever number the server computes for this tipodoc and company; the client
        /// itself neither increments nor reserves it.
        /// </summary>
        public async System.Threading.Tasks.Task<int> ObtenerNumero(string tipodoc, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/documcp2/obtener-numero?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        /// <summary>
        /// Same shape as Agregar but posted to the modificar route.
        /// </summary>
        public async System.Threading.Tasks.Task Modificar(Documcp2Dto input)
        {
            using var resp = await _http
                .PostAsJsonAsync("api/documcp2/modificar", input)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Uses POST with no body; the key of the record to delete travels entirely in the query
        /// string.
        /// </summary>
        public async System.Threading.Tasks.Task Eliminar(string tipodoc, int numero, int codempresa)
        {
            using var resp = await _http
                .PostAsync($"api/documcp2/eliminar?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&numero={numero}&codempresa={codempresa}", null)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Returns the server's integer result for a duplicate check keyed by company, supplier,
        /// type and document number; the three string arguments are escaped separately.
        /// </summary>
        public async System.Threading.Tasks.Task<int> EstaRepetido(int codcompra, string tipo, string nrodoc, string codproveedor, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/documcp2/esta-repetido?codcompra={codcompra}&tipo={Uri.EscapeDataString(tipo ?? "")}&nrodoc={Uri.EscapeDataString(nrodoc ?? "")}&codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        /// <summary>
        /// Same arguments and decoding as EstaRepetido, sent to the esta-repetido-10 route instead.
        /// </summary>
        public async System.Threading.Tasks.Task<int> EstaRepetido_10(int codcompra, string tipo, string nrodoc, string codproveedor, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/documcp2/esta-repetido-10?codcompra={codcompra}&tipo={Uri.EscapeDataString(tipo ?? "")}&nrodoc={Uri.EscapeDataString(nrodoc ?? "")}&codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        /// <summary>
        /// Posts the input DTO as JSON and expects only a success status back.
        /// </summary>
        public async System.Threading.Tasks.Task ActualizarSaldo(Documcp2ActualizarSaldoInputDto input)
        {
            using var resp = await _http
                .PostAsJsonAsync("api/documcp2/actualizar-saldo", input)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// A null JSON body is mapped to an empty string, so the result is never null.
        /// </summary>
        public async System.Threading.Tasks.Task<string> CodigoImpuestoExento()
        {
            using var resp = await _http.GetAsync("api/documcp2/codigo-impuesto-exento").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "";
        }

        /// <summary>
        /// ExisteRegAsociado and ExisteRegAsociado2 send identical parameters and differ only in
        /// route; both throw on any non-success status.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> ExisteRegAsociado(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
        {
            using var resp = await _http
                .GetAsync($"api/documcp2/existe-reg-asociado?tipodocaso={Uri.EscapeDataString(tipodocaso ?? "")}&numerodocaso={numerodocaso}&codempresa={codempresa}&tipodoc={Uri.EscapeDataString(tipodoc ?? "")}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task<bool> ExisteRegAsociado2(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
        {
            using var resp = await _http
                .GetAsync($"api/documcp2/existe-reg-asociado2?tipodocaso={Uri.EscapeDataString(tipodocaso ?? "")}&numerodocaso={numerodocaso}&codempresa={codempresa}&tipodoc={Uri.EscapeDataString(tipodoc ?? "")}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        /// <summary>
        /// Anular and Activar calls come in pairs that send the same key to opposite routes; each
        /// is a bodyless POST that only checks the status.
        /// </summary>
        public async System.Threading.Tasks.Task AnularDocumcc(string tipodoc, int numerodoc, int codempresa)
        {
            using var resp = await _http
                .PostAsync($"api/documcp2/anular-documcc?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&numerodoc={numerodoc}&codempresa={codempresa}", null)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async System.Threading.Tasks.Task ActivarDocumcc(string tipodoc, int numerodoc, int codempresa)
        {
            using var resp = await _http
                .PostAsync($"api/documcp2/activar-documcc?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&numerodoc={numerodoc}&codempresa={codempresa}", null)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Like AnularDocumcc, but the document is identified through its associated type and
        /// number plus its own tipodoc.
        /// </summary>
        public async System.Threading.Tasks.Task AnularDocumcpAso(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
        {
            using var resp = await _http
                .PostAsync($"api/documcp2/anular-documcp-aso?tipodocaso={Uri.EscapeDataString(tipodocaso ?? "")}&numerodocaso={numerodocaso}&codempresa={codempresa}&tipodoc={Uri.EscapeDataString(tipodoc ?? "")}", null)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async System.Threading.Tasks.Task ActivarDocumcpAso(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
        {
            using var resp = await _http
                .PostAsync($"api/documcp2/activar-documcp-aso?tipodocaso={Uri.EscapeDataString(tipodocaso ?? "")}&numerodocaso={numerodocaso}&codempresa={codempresa}&tipodoc={Uri.EscapeDataString(tipodoc ?? "")}", null)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// A bodyless POST that, unlike the other commands, returns a result decoded from the
        /// reply.
        /// </summary>
        public async System.Threading.Tasks.Task<Documcp2CrearRetencionResultDto> spCrearRetencioncxp(string tipodoc, int coddoc, int codempresa)
        {
            using var resp = await _http
                .PostAsync($"api/documcp2/crear-retencion-cxp?tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&coddoc={coddoc}&codempresa={codempresa}", null)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A null body becomes an empty result DTO rather than null.
            return await resp.Content.ReadFromJsonAsync<Documcp2CrearRetencionResultDto>().ConfigureAwait(false) ?? new Documcp2CrearRetencionResultDto();
        }

        /// <summary>
        /// Keyed by codpago rather than tipodoc; any failure throws, and the number is decoded as a
        /// plain int.
        /// </summary>
        public async System.Threading.Tasks.Task<int> ObtenerNumeroAdelanto(int codpago, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/documcp2/obtener-numero-adelanto?codpago={codpago}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }
    }
}
