/*
 * Implements IDetallePagoForma2Service over HTTP. Each method maps to one route under
 * api/detalle-pago-forma2, sends keys as query-string values or the DTO as a JSON body, and reads
 * a JSON result. The relative routes resolve against the HttpClient's base address; the
 * parameterless constructor uses HttpFactory.Instance. EnsureSuccessStatusCode throws
 * HttpRequestException for any non-success status, except in Top1, where 404 and 400 mean there is
 * no record. Each response is disposed when its method returns, after the body has been read.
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
    public class DetallePagoForma2ApiClient : IDetallePagoForma2Service
    {
        private readonly HttpClient _http;

        public DetallePagoForma2ApiClient() : this(HttpFactory.Instance) { }

        public DetallePagoForma2ApiClient(HttpClient http)
        {
            // A null client is rejected here, so the failure shows at construction rather than at
            // the first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<DetallePagoForma2Dto> Top1(int registro, int codpago, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-pago-forma2/top1?registro={registro}&codpago={codpago}&codempresa={codempresa}").ConfigureAwait(false);
            // Not found and bad request both become null, which DetallePagoForma2 treats as a
            // missing record; other error statuses still throw. A JSON null body also yields null.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DetallePagoForma2Dto>().ConfigureAwait(false);
        }

        public async Task<int> CantReg(int codpago, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-pago-forma2/cant-reg?codpago={codpago}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The body is parsed as a bare JSON number, for example 3; a non-numeric body throws
            // JsonException.
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<DetallePagoForma2ListaDto>> ObtenerTodos(int codpago, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-pago-forma2/obtener-todos?codpago={codpago}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A literal JSON null body becomes an empty list, so callers can iterate without
            // checking for null.
            return await resp.Content.ReadFromJsonAsync<List<DetallePagoForma2ListaDto>>().ConfigureAwait(false) ?? new List<DetallePagoForma2ListaDto>();
        }

        public async Task<bool> ExisteReg(int registro, int codpago, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-pago-forma2/existe?registro={registro}&codpago={codpago}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task Agregar(DetallePagoForma2Dto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/detalle-pago-forma2/agregar", input).ConfigureAwait(false);
            // No body is read; returning normally only means the server answered with a success
            // status.
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(DetallePagoForma2Dto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/detalle-pago-forma2/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codpago, int codempresa)
        {
            // The delete is a POST with no content; the keys travel only in the query string.
            using var resp = await _http.PostAsync($"api/detalle-pago-forma2/eliminar?codpago={codpago}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<int> RegistroDoc(string nrodocumento, int codpago, int codempresa)
        {
            // Text values are percent-escaped, so "12/3 A" becomes 12%2F3%20A, and slashes,
            // spaces, & or = cannot break the query. Null is sent as an empty value. Integer keys
            // need no escaping.
            using var resp = await _http.GetAsync($"api/detalle-pago-forma2/registro-doc?nrodocumento={Uri.EscapeDataString(nrodocumento ?? "")}&codpago={codpago}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<bool> ChequeUsado(int registro, int codpago, string nrocheque, string codcuentabancaria, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-pago-forma2/cheque-usado?registro={registro}&codpago={codpago}&nrocheque={Uri.EscapeDataString(nrocheque ?? "")}&codcuentabancaria={Uri.EscapeDataString(codcuentabancaria ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> TransferenciaRegistrada(string formaPag, int codpago, string nrocheque, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-pago-forma2/transferencia-registrada?formaPag={Uri.EscapeDataString(formaPag ?? "")}&codpago={codpago}&nrocheque={Uri.EscapeDataString(nrocheque ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }
    }
}
