/*
 * Implements IPoliticaVentaService by turning each call into one HTTP request on the HttpClient it
 * holds. Operational sales-policy calls go under api/politica-venta and administration calls under
 * api/politica-venta-admin. Scalar arguments travel in the query string, with text escaped by E,
 * and DTO inputs are serialized as the JSON body of a POST. Every request goes through one of the
 * three private helpers, so a non-success status always surfaces as the HttpRequestException from
 * EnsureSuccessStatusCode, and successful bodies are read as JSON into the declared return type.
 */
using System;
using System.Collections.Generic;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente del API de politica de venta.
    /// HTTP directo -> APIREST, sin ADO.NET.
    /// </summary>
    public class PoliticaVentaApiClient : IPoliticaVentaService
    {
        /// <summary>
        /// The relative paths built below resolve against this client's BaseAddress, so the
        /// instance must have one set.
        /// </summary>
        private readonly System.Net.Http.HttpClient _http;

        /// <summary>
        /// Chains to the other constructor with HttpFactory.Instance, so the client can be created
        /// without arguments.
        /// </summary>
        public PoliticaVentaApiClient() : this(HttpFactory.Instance) { }

        public PoliticaVentaApiClient(System.Net.Http.HttpClient http)
        {
            // A null client fails here at construction rather than at the first request;
            // PoolCifApiClient instead falls back to the default.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        /// <summary>
        /// Null becomes an empty parameter, and reserved characters are percent-encoded, so
        /// "A&amp;B" is sent as A%26B and cannot split into a second query parameter.
        /// </summary>
        private static string E(string s) => Uri.EscapeDataString(s ?? "");

        private async Task<T> Get<T>(string url)
        {
            // The body is read inside this using scope, so the response is disposed only after
            // deserialization finishes.
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            // A 4xx or 5xx status throws here before any read, so a failed call never hands the
            // caller a default value.
            resp.EnsureSuccessStatusCode();
            // A JSON null body yields null for reference types, while an empty or non-JSON body
            // makes the read throw.
            return await resp.Content.ReadFromJsonAsync<T>().ConfigureAwait(false);
        }

        private async Task<T> Post<T>(string url, object body)
        {
            using var resp = await _http.PostAsJsonAsync(url, body).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<T>().ConfigureAwait(false);
        }

        /// <summary>
        /// Variant for endpoints with no result: the status is checked but the response body is
        /// never read.
        /// </summary>
        private async Task Post(string url, object body)
        {
            using var resp = await _http.PostAsJsonAsync(url, body).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        // politica-venta (vistas operativas)

        public Task<PoliticasVigentesDto> Vigentes(int codempresa, string codvendedorDoc, string codcliente) =>
            Get<PoliticasVigentesDto>($"api/politica-venta/vigentes?codempresa={codempresa}&codvendedorDoc={E(codvendedorDoc)}&codcliente={E(codcliente)}");

        public Task<PoliticaReglaSupervisorDto> ReglaSupervisor(int codempresa, string codcaja) =>
            Get<PoliticaReglaSupervisorDto>($"api/politica-venta/regla-supervisor?codempresa={codempresa}&codcaja={E(codcaja)}");

        public Task<PoliticaResultadoDto> ValidarPin(PoliticaValidarPinInputDto input) =>
            Post<PoliticaResultadoDto>("api/politica-venta/validar-pin", input);

        /// <summary>
        /// The success body must be a bare JSON number, which is returned as a long.
        /// </summary>
        public Task<long> RegistrarExcepcion(PoliticaExcepcionInputDto input) =>
            Post<long>("api/politica-venta/excepcion", input);

        public Task CompletarDocumento(PoliticaCompletarDocInputDto input) =>
            Post("api/politica-venta/excepcion-documento", input);

        public Task<List<PoliticaCostoItemDto>> Costos(PoliticaCostosInputDto input) =>
            Post<List<PoliticaCostoItemDto>>("api/politica-venta/costos", input);

        public Task<PoliticaSupervisorSolicitudDto> SupervisorSolicitudCrear(PoliticaSupervisorSolicitudInputDto input) =>
            Post<PoliticaSupervisorSolicitudDto>("api/politica-venta/supervisor-solicitud", input);

        public Task<PoliticaSupervisorSolicitudEstadoDto> SupervisorSolicitudEstado(int codempresa, long id) =>
            Get<PoliticaSupervisorSolicitudEstadoDto>($"api/politica-venta/supervisor-solicitud/estado?codempresa={codempresa}&id={id}");

        /// <summary>
        /// The identifiers go in the query string, and the empty anonymous object serializes as {}
        /// so the POST still carries a JSON body.
        /// </summary>
        public Task<bool> SupervisorSolicitudCancelar(int codempresa, long id) =>
            Post<bool>($"api/politica-venta/supervisor-solicitud/cancelar?codempresa={codempresa}&id={id}", new { });

        // politica-venta-admin (Politica_ADM)

        public Task<List<PoliticaEmpresaDto>> ListarEmpresa(int codempresa) =>
            Get<List<PoliticaEmpresaDto>>($"api/politica-venta-admin/empresa?codempresa={codempresa}");

        public Task GuardarEmpresa(PoliticaGuardarEmpresaInputDto input) =>
            Post("api/politica-venta-admin/empresa", input);

        public Task<List<PoliticaVendedorResumenDto>> VendedoresListar(int codempresa) =>
            Get<List<PoliticaVendedorResumenDto>>($"api/politica-venta-admin/vendedores?codempresa={codempresa}");

        public Task<List<PoliticaVendedorDto>> ListarVendedor(int codempresa, string codvendedor) =>
            Get<List<PoliticaVendedorDto>>($"api/politica-venta-admin/vendedor?codempresa={codempresa}&codvendedor={E(codvendedor)}");

        public Task GuardarVendedor(PoliticaGuardarVendedorInputDto input) =>
            Post("api/politica-venta-admin/vendedor", input);

        public Task<List<PoliticaClienteRestriccionDto>> ClienteBuscar(int codempresa, string texto) =>
            Get<List<PoliticaClienteRestriccionDto>>($"api/politica-venta-admin/cliente-buscar?codempresa={codempresa}&texto={E(texto)}");

        public Task<PoliticaResultadoDto> ClienteGuardar(PoliticaGuardarClienteInputDto input) =>
            Post<PoliticaResultadoDto>("api/politica-venta-admin/cliente", input);

        public Task<List<PoliticaClienteHistorialDto>> ClienteHistorial(int codempresa, string codcliente) =>
            Get<List<PoliticaClienteHistorialDto>>($"api/politica-venta-admin/cliente-historial?codempresa={codempresa}&codcliente={E(codcliente)}");

        public Task<List<PoliticaChequeDevueltoDto>> ChequesListar(int codempresa, string codcliente) =>
            Get<List<PoliticaChequeDevueltoDto>>($"api/politica-venta-admin/cheques?codempresa={codempresa}&codcliente={E(codcliente)}");

        public Task ChequeGuardar(PoliticaChequeInputDto input) =>
            Post("api/politica-venta-admin/cheque", input);

        public Task ChequeDesactivar(PoliticaChequeDesactivarInputDto input) =>
            Post("api/politica-venta-admin/cheque-desactivar", input);

        public Task<List<PoliticaCarteraDto>> CarteraListar(int codempresa, string codvendedor) =>
            Get<List<PoliticaCarteraDto>>($"api/politica-venta-admin/cartera?codempresa={codempresa}&codvendedor={E(codvendedor)}");

        public Task CarteraAsignar(PoliticaCarteraInputDto input) =>
            Post("api/politica-venta-admin/cartera", input);

        public Task<List<PoliticaSupervisorDto>> SupervisoresListar(int codempresa) =>
            Get<List<PoliticaSupervisorDto>>($"api/politica-venta-admin/supervisores?codempresa={codempresa}");

        public Task<PoliticaResultadoDto> SupervisorGuardar(PoliticaSupervisorInputDto input) =>
            Post<PoliticaResultadoDto>("api/politica-venta-admin/supervisor", input);

        /// <summary>
        /// FormattableString.Invariant formats the dates with the invariant culture, and the
        /// yyyy-MM-dd pattern drops the time of day, so both bounds are sent as plain calendar days
        /// whatever the machine's culture.
        /// </summary>
        public Task<List<PoliticaExcepcionReporteDto>> ExcepcionReporte(int codempresa, DateTime desde, DateTime hasta, string codvendedor) =>
            Get<List<PoliticaExcepcionReporteDto>>(FormattableString.Invariant($"api/politica-venta-admin/bitacora?codempresa={codempresa}&desde={desde:yyyy-MM-dd}&hasta={hasta:yyyy-MM-dd}&codvendedor={E(codvendedor)}"));
    }
}
