/*
 * Calls the rh-rol-quincena HTTP API for fortnightly payroll runs. Read methods issue GETs with
 * query-string parameters and deserialize the JSON reply. State-changing methods all go through
 * one DurableHttpPostClient built over an operation store. The accounting, provisioning and
 * activation posts carry their parameters in the query string on the regular client. The save,
 * pay, revert and recalculate operations send a body DTO on the long client and ask the durable
 * client for a confirmed result, then the three private helpers fill in a missing IdempotencyKey
 * from the request object. MarkAtomicOperationApplied hands an operation id back to that same
 * durable client.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using Entidades.Client.Outbox;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class RhRolQuincenaApiClient : IRhRolQuincenaService
    {
        /// <summary>
        /// Used for ordinary GETs and the query-string posts; it is the injected client when one is
        /// given, otherwise HttpFactory.Instance.
        /// </summary>
        private readonly HttpClient _http;
        /// <summary>
        /// Serves generar-quincena-v2 and every body-carrying post; when a client is injected this
        /// is the same object as _http, so only the default path switches to
        /// HttpFactory.LongInstance.
        /// </summary>
        private readonly HttpClient _httpLong;
        /// <summary>
        /// The one durable post client of this instance; every post and MarkAtomicOperationApplied
        /// go through it, so they all use the store passed to the constructor.
        /// </summary>
        private readonly DurableHttpPostClient _post;

        /// <summary>
        /// Each instance built this way gets its own new DurableHttpOperationStore rather than
        /// sharing one with other clients.
        /// </summary>
        public RhRolQuincenaApiClient(HttpClient http = null)
            : this(http, new DurableHttpOperationStore())
        {
        }

        public RhRolQuincenaApiClient(HttpClient http, DurableHttpOperationStore operations)
        {
            _http = http ?? HttpFactory.Instance;
            _httpLong = http ?? HttpFactory.LongInstance;
            _post = new DurableHttpPostClient(operations);
        }

        /// <summary>
        /// Returns whatever the durable client reports for this id; no HTTP request is made here.
        /// </summary>
        public bool MarkAtomicOperationApplied(string operationId)
        {
            return _post.MarkApplied(operationId);
        }

        /// <summary>
        /// Returns the GetFromJsonAsync task without awaiting it, so a non-success status surfaces
        /// as an HttpRequestException only when the caller awaits.
        /// </summary>
        public Task<bool> UsaModeloRolAsync(int codempresa, int anio, int mes)
            => _http.GetFromJsonAsync<bool>($"api/rh-rol-quincena/usa-modelo-rol?codempresa={codempresa}&anio={anio}&mes={mes}");

        public async Task<RhRolQuincenaDto> Top1ByCodRolQuincenaAsync(int codRolQuincena)
        {
            var resp = await _http.GetAsync($"api/rh-rol-quincena/top1-by-cod-rol-quincena?codRolQuincena={codRolQuincena}").ConfigureAwait(false);
            // 404 and 400 both become null for the caller; any other non-success status throws
            // from EnsureSuccessStatusCode, so only success bodies are deserialized.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RhRolQuincenaDto>().ConfigureAwait(false);
        }

        public async Task<RhRolQuincenaDto> BuscarActivoAsync(int codempresa, int mes, int anio, int quincena)
        {
            var resp = await _http.GetAsync(
                $"api/rh-rol-quincena/buscar-activo?codempresa={codempresa}&mes={mes}&anio={anio}&quincena={quincena}").ConfigureAwait(false);
            // Uses the same null mapping as Top1ByCodRolQuincenaAsync: a missing or rejected
            // active period gives null instead of an exception.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RhRolQuincenaDto>().ConfigureAwait(false);
        }

        /// <summary>
        /// Unlike the two lookups above, GetFromJsonAsync throws on every non-success status, 404
        /// included.
        /// </summary>
        public async Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa)
            => await _http.GetFromJsonAsync<GalvefenTablaDto>(
                   $"api/rh-rol-quincena/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);

        /// <summary>
        /// This read runs on the regular client, while GenerarQuincenaV2Async sends the same query
        /// on _httpLong.
        /// </summary>
        public async Task<GalvefenTablaDto> GenerarQuincenaAsync(int codempresa, int mes, int anio, int quincena, int diaCorte)
            => await _http.GetFromJsonAsync<GalvefenTablaDto>(
                   $"api/rh-rol-quincena/generar-quincena?codempresa={codempresa}&mes={mes}&anio={anio}&quincena={quincena}&diaCorte={diaCorte}").ConfigureAwait(false);

        /// <summary>
        /// The parameters travel in a JSON body built by PostGuardarAsync, not in the query string.
        /// </summary>
        public async Task<RhRolQuincenaOperacionResultDto> GuardarQuincenaAsync(int codempresa, int mes, int anio, int quincena, int diaCorte, string usuario)
            => await PostGuardarAsync("guardar-quincena", codempresa, mes, anio, quincena, diaCorte, usuario).ConfigureAwait(false);

        /// <summary>
        /// Null strings are sent as empty strings, so these body fields are never null; FechaCorte
        /// is the only field that can stay null.
        /// </summary>
        public async Task<RhRolQuincenaOperacionResultDto> PagarQuincenaAsync(int codRolQuincena, string forma, string cuenta, string codcuentaingresoegreso, DateTime? fechaCorte, string usuario)
            => await PostOperacionAsync("pagar-quincena", new RhRolQuincenaOperacionInputDto
            {
                CodRolQuincena = codRolQuincena,
                Forma = forma ?? "",
                Cuenta = cuenta ?? "",
                CodCuentaIngresoEgreso = codcuentaingresoegreso ?? "",
                FechaCorte = fechaCorte,
                Usuario = usuario ?? ""
            }).ConfigureAwait(false);

        /// <summary>
        /// Only the id and the user are set; every other input field keeps the DTO's default.
        /// </summary>
        public async Task<RhRolQuincenaOperacionResultDto> RevertirQuincenaAsync(int codRolQuincena, string usuario)
            => await PostOperacionAsync("revertir-quincena", new RhRolQuincenaOperacionInputDto
            {
                CodRolQuincena = codRolQuincena,
                Usuario = usuario ?? ""
            }).ConfigureAwait(false);

        public async Task<List<GalvefenTablaDto>> ContabilizarMensualQuincenaAsync(int codempresa, int mes, int anio, int ejercicio, string codtipocomprobante,
            string codcentrocostos, string numeracion, string auxiliarc, string usuario)
        {
            // Integers are interpolated as they are, while each string becomes empty when null and
            // is then escaped with Uri.EscapeDataString. For example, a centre code 'A B' travels
            // as 'A%20B', and an '&' inside a value cannot split the query.
            var ruta = $"api/rh-rol-quincena/contabilizar-mensual?codempresa={codempresa}&mes={mes}&anio={anio}&ejercicio={ejercicio}"
                + $"&codtipocomprobante={Uri.EscapeDataString(codtipocomprobante ?? "")}&codcentrocostos={Uri.EscapeDataString(codcentrocostos ?? "")}"
                + $"&numeracion={Uri.EscapeDataString(numeracion ?? "")}&auxiliarc={Uri.EscapeDataString(auxiliarc ?? "")}&usuario={Uri.EscapeDataString(usuario ?? "")}";
            // Posted without a body on the regular client, unlike the save and pay operations,
            // which use _httpLong.
            return await _post.PostAsync<List<GalvefenTablaDto>>(_http, ruta).ConfigureAwait(false);
        }

        public async Task<List<GalvefenTablaDto>> ProvisionarMensualQuincenaAsync(int codempresa, int mes, int anio, int ejercicio, string codtipocomprobante,
            string codcentrocostos, string numeracion, string auxiliarc, string usuario)
        {
            // Built exactly like the contabilizar-mensual route; only the path segment differs.
            var ruta = $"api/rh-rol-quincena/provisionar-mensual?codempresa={codempresa}&mes={mes}&anio={anio}&ejercicio={ejercicio}"
                + $"&codtipocomprobante={Uri.EscapeDataString(codtipocomprobante ?? "")}&codcentrocostos={Uri.EscapeDataString(codcentrocostos ?? "")}"
                + $"&numeracion={Uri.EscapeDataString(numeracion ?? "")}&auxiliarc={Uri.EscapeDataString(auxiliarc ?? "")}&usuario={Uri.EscapeDataString(usuario ?? "")}";
            return await _post.PostAsync<List<GalvefenTablaDto>>(_http, ruta).ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerQuincenaAsync(int codRolQuincena, int codempresa)
            => await _http.GetFromJsonAsync<GalvefenTablaDto>(
                   $"api/rh-rol-quincena/obtener-quincena?codRolQuincena={codRolQuincena}&codempresa={codempresa}").ConfigureAwait(false);

        /// <summary>
        /// codigo is escaped, and a null codigo is sent as an empty value.
        /// </summary>
        public async Task<int> LeerParametroAsync(int codempresa, string codigo)
            => await _http.GetFromJsonAsync<int>(
                   $"api/rh-rol-quincena/leer-parametro?codempresa={codempresa}&codigo={Uri.EscapeDataString(codigo ?? "")}").ConfigureAwait(false);

        public async Task<bool> ExisteQuincenaPendienteAsync(int codempresa)
            => await _http.GetFromJsonAsync<bool>(
                   $"api/rh-rol-quincena/existe-quincena-pendiente?codempresa={codempresa}").ConfigureAwait(false);

        /// <summary>
        /// The flag is written out as lowercase 'true'/'false', because interpolating a bool would
        /// produce 'True'/'False'.
        /// </summary>
        public async Task GuardarActivacionAsync(int codempresa, bool activo)
            => await _post.PostAsync(_http,
                   $"api/rh-rol-quincena/guardar-activacion?codempresa={codempresa}&activo={(activo ? "true" : "false")}").ConfigureAwait(false);

        /// <summary>
        /// This is the only GET in the class routed through _httpLong.
        /// </summary>
        public async Task<GalvefenTablaDto> GenerarQuincenaV2Async(int codempresa, int mes, int anio, int quincena, int diaCorte)
            => await _httpLong.GetFromJsonAsync<GalvefenTablaDto>(
                   $"api/rh-rol-quincena/generar-quincena-v2?codempresa={codempresa}&mes={mes}&anio={anio}&quincena={quincena}&diaCorte={diaCorte}").ConfigureAwait(false);

        public async Task<RhRolQuincenaOperacionResultDto> GuardarQuincenaV2Async(int codempresa, int mes, int anio, int quincena, int diaCorte, string usuario)
            => await PostGuardarAsync("guardar-quincena-v2", codempresa, mes, anio, quincena, diaCorte, usuario).ConfigureAwait(false);

        public async Task<RhRolQuincenaOperacionResultDto> RevertirQuincenaV2Async(int codRolQuincena, string usuario)
            => await PostOperacionAsync("revertir-quincena-v2", new RhRolQuincenaOperacionInputDto
            {
                CodRolQuincena = codRolQuincena,
                Usuario = usuario ?? ""
            }).ConfigureAwait(false);

        public async Task<RhRolQuincenaOperacionResultDto> RecalcularIRQuincenaAsync(int codRolQuincena, string usuario)
            => await PostOperacionAsync("recalcular-ir-quincena", new RhRolQuincenaOperacionInputDto
            {
                CodRolQuincena = codRolQuincena,
                Usuario = usuario ?? ""
            }).ConfigureAwait(false);

        public async Task<GalvefenTablaDto> ObtenerEmpleadosParaPagoAsync(int codRolQuincena, int codempresa)
            => await _http.GetFromJsonAsync<GalvefenTablaDto>(
                   $"api/rh-rol-quincena/obtener-empleados-para-pago?codRolQuincena={codRolQuincena}&codempresa={codempresa}").ConfigureAwait(false);

        /// <summary>
        /// Both detailed-payment variants share PostPagoAsync and differ only in the route.
        /// </summary>
        public async Task<RhRolQuincenaOperacionResultDto> PagarQuincenaDetalladoAsync(RhRolQuincenaPagoDetalladoRequestDto req)
            => await PostPagoAsync("pagar-quincena-detallado", req).ConfigureAwait(false);

        public async Task<RhRolQuincenaOperacionResultDto> PagarQuincenaDetalladoV2Async(RhRolQuincenaPagoDetalladoRequestDto req)
            => await PostPagoAsync("pagar-quincena-detallado-v2", req).ConfigureAwait(false);

        private async Task<RhRolQuincenaOperacionResultDto> PostPagoAsync(string ruta, RhRolQuincenaPagoDetalladoRequestDto req)
        {
            // A null request is replaced by an empty DTO, so the post still has a body and the key
            // fallback below has an object to read.
            req = req ?? new RhRolQuincenaPagoDetalladoRequestDto();
            // The value 1 and the 400/409/422 status list are passed unchanged to the durable
            // client, which decides how they are applied; all three helpers pass identical values.
            var result = await _post.PostForConfirmedResultAsync<RhRolQuincenaOperacionResultDto>(
                _httpLong, $"api/rh-rol-quincena/{ruta}", req,
                1, new[] { 400, 409, 422 }).ConfigureAwait(false);
            // When the server result has no key (null, empty or whitespace), the request's
            // IdempotencyKey as it stands after the call is copied in, so a key held by the
            // request can also be read from the result.
            if (string.IsNullOrWhiteSpace(result.IdempotencyKey))
            {
                result.IdempotencyKey = req.IdempotencyKey;
            }
            return result;
        }

        private async Task<RhRolQuincenaOperacionResultDto> PostGuardarAsync(string ruta, int codempresa, int mes, int anio, int quincena, int diaCorte, string usuario)
        {
            // A null usuario becomes empty; IdempotencyKey is not assigned here.
            var input = new RhRolQuincenaGuardarOperacionInputDto
            {
                Codempresa = codempresa,
                Mes = mes,
                Anio = anio,
                Quincena = quincena,
                DiaCorte = diaCorte,
                Usuario = usuario ?? ""
            };
            var result = await _post.PostForConfirmedResultAsync<RhRolQuincenaOperacionResultDto>(
                _httpLong, $"api/rh-rol-quincena/{ruta}", input,
                1, new[] { 400, 409, 422 }).ConfigureAwait(false);
            // Same key fallback as in PostPagoAsync, read from this input object.
            if (string.IsNullOrWhiteSpace(result.IdempotencyKey))
            {
                result.IdempotencyKey = input.IdempotencyKey;
            }
            return result;
        }

        private async Task<RhRolQuincenaOperacionResultDto> PostOperacionAsync(string ruta, RhRolQuincenaOperacionInputDto input)
        {
            // Same client, route prefix and extra arguments as the other two helpers; only the
            // input type differs.
            var result = await _post.PostForConfirmedResultAsync<RhRolQuincenaOperacionResultDto>(
                _httpLong, $"api/rh-rol-quincena/{ruta}", input,
                1, new[] { 400, 409, 422 }).ConfigureAwait(false);
            if (string.IsNullOrWhiteSpace(result.IdempotencyKey))
            {
                result.IdempotencyKey = input.IdempotencyKey;
            }
            return result;
        }

        /// <summary>
        /// A GET on the regular client; a non-success status throws rather than being turned into a
        /// validation result.
        /// </summary>
        public async Task<RhRolQuincenaValidacionDto> PuedeGenerarAsync(int codempresa, int mes, int anio, int quincena)
            => await _http.GetFromJsonAsync<RhRolQuincenaValidacionDto>(
                   $"api/rh-rol-quincena/puede-generar?codempresa={codempresa}&mes={mes}&anio={anio}&quincena={quincena}").ConfigureAwait(false);

        public async Task<RhRolQuincenaValidacionDto> PuedeContabilizarAsync(int codempresa, int mes, int anio)
            => await _http.GetFromJsonAsync<RhRolQuincenaValidacionDto>(
                   $"api/rh-rol-quincena/puede-contabilizar?codempresa={codempresa}&mes={mes}&anio={anio}").ConfigureAwait(false);

        public async Task<GalvefenTablaDto> ObtenerCierreQuincenaAsync(int codempresa, int mes, int anio)
            => await _http.GetFromJsonAsync<GalvefenTablaDto>(
                   $"api/rh-rol-quincena/obtener-cierre-quincena?codempresa={codempresa}&mes={mes}&anio={anio}").ConfigureAwait(false);
    }
}
