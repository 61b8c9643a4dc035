/*
 * Implements IChequeraService by turning each call into an HTTP request to an api/chequera route
 * on one HttpClient, then reading the JSON reply as DTOs, ints, bools or strings. Reads are GET
 * requests. String keys are escaped, and a null key is sent as an empty value. Writes and the
 * search are POST requests with a JSON body. Each call checks the status with
 * EnsureSuccessStatusCode, so a non-success reply throws. The exceptions are Top1 and the shared
 * helper GetList, which turn 404 and 400 into null or an empty list before that check. No state is
 * kept between calls apart from the client itself.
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
    public class ChequeraApiClient : IChequeraService
    {
        /// <summary>
        /// Used by every request in this class. The constructors make sure it is not null. The
        /// routes below are relative paths, so they depend on the client's BaseAddress.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// The parameterless form uses whatever HttpClient HttpFactory.Instance returns.
        /// </summary>
        public ChequeraApiClient()
            : this(HttpFactory.Instance)
        {
        }

        public ChequeraApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        /// <summary>
        /// Looks up one chequera by code and company. A 404 or 400 reply yields null instead of an
        /// exception, so callers must treat null as not found or rejected. Any other non-success
        /// status throws.
        /// </summary>
        public async Task<ChequeraDto> Top1(string codchequera, int codempresa)
        {
            // Example: codchequera "A B&C" is sent as codchequera=A%20B%26C, so the ampersand
            // cannot split the query string. A null code is sent as an empty value.
            using var resp = await _http
                .GetAsync($"api/chequera/top1?codchequera={Uri.EscapeDataString(codchequera ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);

            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;

            resp.EnsureSuccessStatusCode();
            // A JSON null body also yields null here.
            return await resp.Content.ReadFromJsonAsync<ChequeraDto>().ConfigureAwait(false);
        }

        /// <summary>
        /// Delegates to GetList, so a 404, a 400 or a JSON null reply becomes an empty list rather
        /// than null.
        /// </summary>
        public Task<List<ChequeraDto>> ObtenerTodos(string codcuenta, int codempresa)
        {
            return GetList<ChequeraDto>(
                $"api/chequera/obtener-todos?codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&codempresa={codempresa}");
        }

        /// <summary>
        /// Unlike Top1, any non-success status throws here, 404 included, and there is no fallback
        /// value.
        /// </summary>
        public async Task<int> ObtenerUltnum(int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/chequera/ultnum?codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<int> ObtenerUltCheque(string codcuenta, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/chequera/ult-cheque?codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public Task<List<ChequeraChequePrincipalDto>> ObtenerCheques(string codcuenta, int codempresa)
        {
            return GetList<ChequeraChequePrincipalDto>(
                $"api/chequera/cheques?codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&codempresa={codempresa}");
        }

        public Task<List<ChequeraListadoDto>> ListadoCheques(string codcuenta, int codempresa)
        {
            return GetList<ChequeraListadoDto>(
                $"api/chequera/listado?codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&codempresa={codempresa}");
        }

        /// <summary>
        /// Returns the server's JSON boolean. A 404 is not read as false; it throws through
        /// EnsureSuccessStatusCode.
        /// </summary>
        public async Task<bool> ExisteReg(string codchequera, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/chequera/existe?codchequera={Uri.EscapeDataString(codchequera ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> ChequeActivo(int nrocheque, string codcuentabancaria, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/chequera/cheque-activo?nrocheque={nrocheque}&codcuentabancaria={Uri.EscapeDataString(codcuentabancaria ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        /// <summary>
        /// The next number comes back as a JSON string, not an int.
        /// </summary>
        public async Task<string> ObtenerSiguienteCheque(string codcuenta, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/chequera/siguiente-cheque?codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var s = await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false);
            // A JSON null body is mapped to the text "-1", so callers get a marker string rather
            // than null.
            return s ?? "-1";
        }

        public async Task<int> ObtenerPrimerCheque(string codcuenta, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/chequera/primer-cheque?codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<bool> ChequeYaEmitido(int nrocheque, string codcuentabancaria, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/chequera/cheque-ya-emitido?nrocheque={nrocheque}&codcuentabancaria={Uri.EscapeDataString(codcuentabancaria ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<string> ObtenerSiguienteChequeDisponible(string codcuenta, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/chequera/siguiente-cheque-disponible?codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var s = await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false);
            // Uses the same "-1" mapping for a JSON null body as ObtenerSiguienteCheque.
            return s ?? "-1";
        }

        /// <summary>
        /// Posts the filter DTO as JSON. Unlike GetList, a 404 or 400 throws here, while a JSON
        /// null reply still becomes an empty list.
        /// </summary>
        public async Task<List<ChequeraBuscarDto>> Buscar(ChequeraBuscarInputDto input)
        {
            using var resp = await _http
                .PostAsJsonAsync("api/chequera/buscar", input)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<ChequeraBuscarDto>>().ConfigureAwait(false)
                   ?? new List<ChequeraBuscarDto>();
        }

        public async Task<int> CantReg(int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/chequera/cant-reg?codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task Agregar(ChequeraDto dto)
        {
            using var resp = await _http
                .PostAsJsonAsync("api/chequera/agregar", dto)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(ChequeraDto dto)
        {
            using var resp = await _http
                .PostAsJsonAsync("api/chequera/modificar", dto)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Only the code and company are filled in the ChequeraDto. Every other property keeps its
        /// default value in the posted body.
        /// </summary>
        public async Task Eliminar(string codchequera, int codempresa)
        {
            var dto = new ChequeraDto { codchequera = codchequera ?? "", codempresa = codempresa };
            using var resp = await _http
                .PostAsJsonAsync("api/chequera/eliminar", dto)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Null codchequera and accion are sent as empty strings. The int the server returns is
        /// passed back unchanged.
        /// </summary>
        public async Task<int> ActivarDesactivarChequera(string codchequera, string accion, int codempresa)
        {
            var body = new ChequeraActivarInputDto
            {
                codchequera = codchequera ?? "",
                accion = accion ?? "",
                codempresa = codempresa
            };
            using var resp = await _http
                .PostAsJsonAsync("api/chequera/activar-desactivar", body)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        /// <summary>
        /// Shared GET helper for the list endpoints. A 404 or 400 gives an empty list and other
        /// failures throw. A JSON null body is also replaced by an empty list, so callers never
        /// receive null.
        /// </summary>
        private async Task<List<T>> GetList<T>(string url)
        {
            // The response is disposed when the method returns, which is after its body has been
            // read.
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return new List<T>();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<T>>().ConfigureAwait(false) ?? new List<T>();
        }
    }
}
