/*
 * Implements the concepto-retencion service contract over HTTP. Each method builds a relative URL
 * under api/concepto-retencion, sends a GET or POST through one shared HttpClient, and reads the
 * JSON body. Lookups treat 404 and 400 as "nothing found" and return null or an empty list; any
 * other non-success status throws HttpRequestException through EnsureSuccessStatusCode. Writes
 * only check the status and return no data. Relative URLs need the client to have a BaseAddress,
 * otherwise HttpClient throws InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class ConceptoRetencionApiClient : IConceptoRetencionService
    {
        /// <summary>
        /// Each call disposes its own response, but nothing in this class disposes the client, so
        /// one client serves every call on the instance.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// Uses whatever HttpFactory.Instance returns, so default-constructed clients share its
        /// configuration, including the base address.
        /// </summary>
        public ConceptoRetencionApiClient() : this(HttpFactory.Instance) { }
        /// <summary>
        /// A null client fails here at construction instead of on the first request.
        /// </summary>
        public ConceptoRetencionApiClient(HttpClient http) { _http = http ?? throw new ArgumentNullException(nameof(http)); }

        public async Task<ConceptoRetencionDto> Top1(string codconcepto)
        {
            // A null code is sent as an empty value. EscapeDataString keeps the code from
            // splitting the query string; for example, "A B&C" is sent as "A%20B%26C".
            using var resp = await _http.GetAsync($"api/concepto-retencion/top1?codconcepto={Uri.EscapeDataString(codconcepto ?? "")}").ConfigureAwait(false);
            // These two statuses are mapped to null before EnsureSuccessStatusCode runs. Callers
            // get null, not an exception, for an unknown or rejected code.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            // A body that is the JSON literal null also yields null.
            return await resp.Content.ReadFromJsonAsync<ConceptoRetencionDto>().ConfigureAwait(false);
        }

        public Task<List<ConceptoRetencionDto>> ObtenerTodos()
            => GetList<ConceptoRetencionDto>($"api/concepto-retencion/obtener-todos");

        public Task<List<ConceptoRetencionCboDto>> CboConceptos()
            => GetList<ConceptoRetencionCboDto>("api/concepto-retencion/cbo");

        public Task<List<ConceptoRetencionCboDto>> CboConceptosAll()
            => GetList<ConceptoRetencionCboDto>("api/concepto-retencion/cbo-all");

        public Task<List<ConceptoRetencionCboDto>> CboConceptosIVA()
            => GetList<ConceptoRetencionCboDto>("api/concepto-retencion/cbo-iva");

        public async Task<bool> ExisteReg(string codconcepto)
        {
            // Unlike Top1 and GetList, 404 and 400 are not special-cased here: any non-success
            // status throws instead of returning false.
            using var resp = await _http.GetAsync($"api/concepto-retencion/existe?codconcepto={Uri.EscapeDataString(codconcepto ?? "")}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public Task<List<ConceptoRetencionCuentaDto>> ConceptoCuentas(int codempresa)
            => GetList<ConceptoRetencionCuentaDto>($"api/concepto-retencion/concepto-cuentas?codempresa={codempresa}");

        public async Task<List<ConceptoRetencionBuscarDto>> Buscar(ConceptoRetencionBuscarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/concepto-retencion/buscar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The filter travels as a JSON body. 404 and 400 throw here, unlike GetList, but a
            // JSON null body still becomes an empty list.
            return await resp.Content.ReadFromJsonAsync<List<ConceptoRetencionBuscarDto>>().ConfigureAwait(false) ?? new List<ConceptoRetencionBuscarDto>();
        }

        public Task<List<ConceptoRetencionCtaRetDto>> ConceptoCuentasRetencion(string codconcepto, int codempresa)
            => GetList<ConceptoRetencionCtaRetDto>($"api/concepto-retencion/concepto-cuentas-retencion?codconcepto={Uri.EscapeDataString(codconcepto ?? "")}&codempresa={codempresa}");

        public async Task<bool> ExisteReg2(string codconcepto, string codproveedor, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/concepto-retencion/existe2?codconcepto={Uri.EscapeDataString(codconcepto ?? "")}&codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task Agregar(ConceptoRetencionDto dto)
        {
            using var resp = await _http.PostAsJsonAsync("api/concepto-retencion/agregar", dto).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(ConceptoRetencionDto dto)
        {
            using var resp = await _http.PostAsJsonAsync("api/concepto-retencion/modificar", dto).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(string codconcepto)
        {
            // The code goes in the query string, and the POST carries no content.
            using var resp = await _http.PostAsync($"api/concepto-retencion/eliminar?codconcepto={Uri.EscapeDataString(codconcepto ?? "")}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizaCtas(ConceptoRetencionActualizaCtasInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/concepto-retencion/actualiza-ctas", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<ConceptoRetencionGuardarAtomicoResultDto> GuardarAtomico(ConceptoRetencionGuardarAtomicoInputDto input)
        {
            // This is the only call sent through the client returned by
            // HttpFactory.GuardadoPara(_http) rather than through _http directly. A non-success
            // status throws before the null fallback below is reached.
            using var resp = await HttpFactory.GuardadoPara(_http).PostAsJsonAsync("api/concepto-retencion/guardar-atomico", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var r = await resp.Content.ReadFromJsonAsync<ConceptoRetencionGuardarAtomicoResultDto>().ConfigureAwait(false);
            // Nunca devolver null (el caller usa r.Success).
            return r ?? new ConceptoRetencionGuardarAtomicoResultDto { Success = false, Error = "Respuesta vacia del servidor.", PasoQueFallo = "respuesta" };
        }

        /// <summary>
        /// Shared GET helper for the list endpoints. 404 or 400 yields an empty list, other errors
        /// throw, and a JSON null body also becomes an empty list, so its callers never receive
        /// null.
        /// </summary>
        private async Task<List<T>> GetList<T>(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return new List<T>();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<T>>().ConfigureAwait(false) ?? new List<T>();
        }
    }
}
