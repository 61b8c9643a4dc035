/*
 * Implements IMantenimientoRecepcionService over HTTP: each method sends one request to a route
 * under api/mantenimiento-recepcion and either maps the JSON reply to DTOs or only checks the
 * status. Identifiers such as codficha and codempresa travel in the query string, while filter
 * objects and free-text values go in a JSON body. Every response is disposed inside its using
 * block. A non-success status surfaces as HttpRequestException from EnsureSuccessStatusCode,
 * except that Top1 turns 404 and 400 into null. The list-returning methods replace a null body
 * with an empty list, so callers can enumerate the result without a null check.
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
    public class MantenimientoRecepcionApiClient : IMantenimientoRecepcionService
    {
        /// <summary>
        /// Every route is relative, so this client needs a BaseAddress; without one each send
        /// throws InvalidOperationException.
        /// </summary>
        private readonly HttpClient _http;

     
        /// <summary>
        /// Takes its client from HttpFactory.Instance; the null check in the other constructor also
        /// applies to that value.
        /// </summary>
        public MantenimientoRecepcionApiClient() : this(HttpFactory.Instance) { }

        // Ctor recomendado: recibir HttpClient inyectado
        public MantenimientoRecepcionApiClient(HttpClient http)
        {
            // Fails at construction rather than at the first request when no client is supplied.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<MantenimientoRecepcionFichaDto> Top1(int codficha, int codempresa)
        {
            using (var resp = await _http
                       .GetAsync($"api/mantenimiento-recepcion/top1?codficha={codficha}&codempresa={codempresa}")
                       .ConfigureAwait(false))
            {
                // Both 404 and 400 mean "no ficha" to the caller, so a rejected
                // codficha/codempresa pair looks the same as a missing one; any other failure code
                // still throws below.
                if (resp.StatusCode == HttpStatusCode.NotFound ||
                    resp.StatusCode == HttpStatusCode.BadRequest)
                {
                    return null;
                }

                resp.EnsureSuccessStatusCode();
                // Can still return null when the body is the JSON literal null.
                return await resp.Content
                           .ReadFromJsonAsync<MantenimientoRecepcionFichaDto>()
                           .ConfigureAwait(false);
            }
        }

        public async Task<List<MantenimientoRecepcionGridDto>> ObtenerTodosGrid(int codempresa)
        {
            using (var resp = await _http
                       .GetAsync($"api/mantenimiento-recepcion/obtener-todos-grid?codempresa={codempresa}")
                       .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                var list = await resp.Content
                           .ReadFromJsonAsync<List<MantenimientoRecepcionGridDto>>()
                           .ConfigureAwait(false);
                // An empty or null body yields an empty list, e.g. a company with no recepciones
                // gives Count 0 rather than null.
                return list ?? new List<MantenimientoRecepcionGridDto>();
            }
        }

        public async Task<List<MantenimientoRecepcionBucarDto>> BucarRecepciones(MantenimientoRecepcionBuscarInputDto filtro, int codempresa)
        {
            // A null filter is replaced by an empty input DTO so the server always receives a JSON
            // object rather than null.
            using (var resp = await _http
                       .PostAsJsonAsync($"api/mantenimiento-recepcion/bucar-recepciones?codempresa={codempresa}", filtro ?? new MantenimientoRecepcionBuscarInputDto())
                       .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content
                           .ReadFromJsonAsync<List<MantenimientoRecepcionBucarDto>>()
                           .ConfigureAwait(false) ?? new List<MantenimientoRecepcionBucarDto>();
            }
        }

        public async Task<List<MantenimientoRecepcionBucarDto>> BucarRecepciones(
            MantenimientoRecepcionBuscarInputDto filtro,
            string codcliente,
            int codempresa)
        {
            // codcliente is escaped before it goes in the query, e.g. "A&B" becomes "A%26B" and
            // stays one parameter; null is sent as an empty value.
            using (var resp = await _http
                .PostAsJsonAsync(
                    $"api/mantenimiento-recepcion/bucar-recepciones-cliente?codcliente={Uri.EscapeDataString(codcliente ?? "")}&codempresa={codempresa}",
                    filtro ?? new MantenimientoRecepcionBuscarInputDto())
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content
                           .ReadFromJsonAsync<List<MantenimientoRecepcionBucarDto>>()
                           .ConfigureAwait(false) ?? new List<MantenimientoRecepcionBucarDto>();
            }
        }

        public async Task<MantenimientoRecepcionAgregarResultDto> Agregar(
            MantenimientoRecepcionAgregarInputDto input)
        {
            // The request is built by hand rather than with PostAsJsonAsync so it can be passed to
            // IdempotencyKeyHelper.Apply before SendAsync; the key passed is null when input is
            // null.
            using (var req = new HttpRequestMessage(HttpMethod.Post, "api/mantenimiento-recepcion/agregar-atomico"))
            {
                req.Content = JsonContent.Create(input);
                IdempotencyKeyHelper.Apply(req, input?.claveIdempotencia);

                using (var resp = await _http.SendAsync(req).ConfigureAwait(false))
                {
                    resp.EnsureSuccessStatusCode();
                    var result = await resp.Content.ReadFromJsonAsync<MantenimientoRecepcionAgregarResultDto>().ConfigureAwait(false);
                    // A success status with a null body is still treated as a failure, since the
                    // caller needs the returned ficha number.
                    return result ?? throw new InvalidOperationException("La API no devolvió el número de ficha.");
                }
            }
        }

        public async Task Modificar(MantenimientoRecepcionModificarInputDto input)
        {
            using (var resp = await _http
                       .PostAsJsonAsync("api/mantenimiento-recepcion/modificar", input)
                       .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task UpdateFactura(int codficha, int codfactura, int codempresa)
        {
            // No body is sent: codficha, codfactura and codempresa all travel in the query string.
            using (var resp = await _http
                       .PostAsync(
                           $"api/mantenimiento-recepcion/update-factura?codficha={codficha}&codfactura={codfactura}&codempresa={codempresa}",
                           content: null)
                       .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task ModificarDiagnostico1(int codficha, string diagnostico1, int codempresa)
        {
            // The diagnostic text is sent as a JSON string body; null becomes "" so the body is an
            // empty JSON string rather than the literal null.
            using (var resp = await _http
                       .PostAsJsonAsync(
                           $"api/mantenimiento-recepcion/modificar-diagnostico1?codficha={codficha}&codempresa={codempresa}",
                           diagnostico1 ?? "")
                       .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task ModificarDiagnostico2(int codficha, string diagnostico2, int codempresa)
        {
            // Same shape as ModificarDiagnostico1, differing only in the route.
            using (var resp = await _http
                       .PostAsJsonAsync(
                           $"api/mantenimiento-recepcion/modificar-diagnostico2?codficha={codficha}&codempresa={codempresa}",
                           diagnostico2 ?? "")
                       .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task RegistraRetiro(int codficha, string entrega, int satisfaccion, int codempresa)
        {
            // satisfaccion goes in the query while entrega goes as a JSON string body, with null
            // sent as an empty string.
            using (var resp = await _http
                       .PostAsJsonAsync(
                           $"api/mantenimiento-recepcion/registra-retiro?codficha={codficha}&satisfaccion={satisfaccion}&codempresa={codempresa}",
                           entrega ?? "")
                       .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task RegistraNotifica(int codficha, int notificacion, int codempresa)
        {
            // Like UpdateFactura, sends no body and checks only the status.
            using (var resp = await _http
                       .PostAsync(
                           $"api/mantenimiento-recepcion/registra-notifica?codficha={codficha}&notificacion={notificacion}&codempresa={codempresa}",
                           content: null)
                       .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task RegistraSinSolucion(int codficha, int sinSolucion, int codempresa)
        {
            // sinSolucion is passed as an int query value; the call has no body and returns
            // nothing on success.
            using (var resp = await _http
                       .PostAsync(
                           $"api/mantenimiento-recepcion/registra-sin-solucion?codficha={codficha}&sinSolucion={sinSolucion}&codempresa={codempresa}",
                           content: null)
                       .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }
    }
}
