/*
 * Implements IDetallePagoFormaService over HTTP on routes under api/detalle-pago-forma. Keys go in
 * the query string, with text values percent-escaped. Inserts and updates send a
 * DetallePagoFormaAgregarInputDto as JSON, and results are read back as JSON. Besides the queries
 * it shares with the forma2 client, it has two more list lookups: one driven by a posted input
 * object and one by purchase code and type. Top1 turns 404 and 400 into null, every other method
 * throws HttpRequestException on a non-success status, and the list methods turn a JSON null into
 * an empty list.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class DetallePagoFormaApiClient : IDetallePagoFormaService
    {
        private readonly HttpClient _http;

        public DetallePagoFormaApiClient() : this(HttpFactory.Instance) { }

        public DetallePagoFormaApiClient(HttpClient http)
        {
            // Fails immediately on a null client instead of at the first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<DetallePagoFormaDto> Top1(int registro, int codpago, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-pago-forma/top1?registro={registro}&codpago={codpago}&codempresa={codempresa}").ConfigureAwait(false);
            // Only these two statuses mean no record; a 500, for example, still reaches
            // EnsureSuccessStatusCode and throws.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DetallePagoFormaDto>().ConfigureAwait(false);
        }

        public async Task<int> CantReg(int codpago, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-pago-forma/cant-reg?codpago={codpago}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<int> RegistroDoc(string nrodocumento, int codpago, int codempresa)
        {
            // A null document number is sent as nrodocumento= with an empty value.
            using var resp = await _http.GetAsync($"api/detalle-pago-forma/registro-doc?nrodocumento={Uri.EscapeDataString(nrodocumento ?? "")}&codpago={codpago}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<DetallePagoFormaListaDto>> ObtenerTodos(int codpago, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-pago-forma/obtener-todos?codpago={codpago}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null response becomes an empty list.
            return await resp.Content.ReadFromJsonAsync<List<DetallePagoFormaListaDto>>().ConfigureAwait(false) ?? new List<DetallePagoFormaListaDto>();
        }

        public async Task<List<DetallePagoFormaPlanificadoDto>> ObtenerTodosPagoPlanificado(DetallePagoFormaPlanificadoInputDto input)
        {
            // Unlike the other queries this is a POST with a JSON body. A null input is replaced
            // by a new default input object, so the body is never JSON null.
            using var resp = await _http.PostAsJsonAsync("api/detalle-pago-forma/obtener-todos-pago-planificado", input ?? new DetallePagoFormaPlanificadoInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<DetallePagoFormaPlanificadoDto>>().ConfigureAwait(false) ?? new List<DetallePagoFormaPlanificadoDto>();
        }

        public async Task<List<DetallePagoFormaConsultaProvDto>> ObtenerTodosConsultaProveedor(int codcompra, string tipo, int codempresa)
        {
            // tipo is escaped like the other text values; codcompra and codempresa go in as plain
            // integers.
            using var resp = await _http.GetAsync($"api/detalle-pago-forma/obtener-todos-consulta-proveedor?codcompra={codcompra}&tipo={Uri.EscapeDataString(tipo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body becomes an empty list.
            return await resp.Content.ReadFromJsonAsync<List<DetallePagoFormaConsultaProvDto>>().ConfigureAwait(false) ?? new List<DetallePagoFormaConsultaProvDto>();
        }

        public async Task<bool> ExisteReg(int registro, int codpago, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-pago-forma/existe?registro={registro}&codpago={codpago}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task Agregar(DetallePagoFormaAgregarInputDto input)
        {
            // Inserts and updates use the same input DTO type and differ only in route. A
            // non-success status throws, so returning normally means the server accepted the
            // request.
            using var resp = await _http.PostAsJsonAsync("api/detalle-pago-forma/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(DetallePagoFormaAgregarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/detalle-pago-forma/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codpago, int codempresa)
        {
            // A POST without content; only codpago and codempresa select what is deleted, and
            // there is no registro key.
            using var resp = await _http.PostAsync($"api/detalle-pago-forma/eliminar?codpago={codpago}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<bool> ChequeUsado(int registro, int codpago, string nrocheque, string codcuentabancaria, int codempresa)
        {
            // nrocheque already arrives as a string here; escaping keeps characters such as & or #
            // inside the value instead of splitting the query.
            using var resp = await _http.GetAsync($"api/detalle-pago-forma/cheque-usado?registro={registro}&codpago={codpago}&nrocheque={Uri.EscapeDataString(nrocheque ?? "")}&codcuentabancaria={Uri.EscapeDataString(codcuentabancaria ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> TransferenciaRegistrada(string formaPag, int codpago, string nrocheque, int codempresa)
        {
            // Both text arguments are escaped, and null is sent as an empty value.
            using var resp = await _http.GetAsync($"api/detalle-pago-forma/transferencia-registrada?formaPag={Uri.EscapeDataString(formaPag ?? "")}&codpago={codpago}&nrocheque={Uri.EscapeDataString(nrocheque ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }
    }
}
