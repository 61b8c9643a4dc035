/*
 * Implements IMesasService over HTTP against relative api/mesas paths, plus api/v2/mesas for
 * CrearV2, all on one HttpClient. Reads use GetFromJsonAsync, which throws HttpRequestException on
 * a non-success status. Top1Async is the exception: it reads the status itself and maps 404 and
 * 400 to null. Table-shaped reads return the GalvefenTablaDto as deserialized and leave conversion
 * to callers such as Mesas. Writes post JSON or query-string parameters and check only the status,
 * while CrearV2 hands its payload to DurableHttpPostClient.PostConfirmedAsync.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP concreto de <see cref="IMesasService"/>. Endpoints base: api/mesas/*.
    /// </summary>
    public class MesasApiClient : IMesasService
    {
        private readonly HttpClient _http;
        private readonly DurableHttpPostClient _durable;

        public MesasApiClient(HttpClient? http = null, DurableHttpPostClient? durable = null)
        {
            // Both dependencies are optional: a null client falls back to HttpFactory.Instance,
            // and a null poster to a new DurableHttpPostClient.
            _http = http ?? HttpFactory.Instance;
            _durable = durable ?? new DurableHttpPostClient();
        }

        public async Task<MesasDto?> Top1Async(string codmesas, int codempresa)
        {
            // A null codmesas goes out as an empty value, and escaping keeps reserved characters
            // such as & inside the parameter.
            var resp = await _http.GetAsync($"api/mesas/top1?codmesas={Uri.EscapeDataString(codmesas ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            // 404 and 400 become null, so a missing mesa is not an exception; other failures throw
            // on the next line.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<MesasDto>().ConfigureAwait(false);
        }

        public async Task<int> CantRegAsync(int codempresa)
            => await _http.GetFromJsonAsync<int>($"api/mesas/cant-reg?codempresa={codempresa}").ConfigureAwait(false);

        /// <summary>
        /// Returns null when the body is JSON null; Mesas.ToDtTipado turns that into an empty
        /// table.
        /// </summary>
        public async Task<Entidades.Contracts.Dtos.GalvefenTablaDto?> ObtenerTodosAsync(int codempresa)
            => await _http.GetFromJsonAsync<Entidades.Contracts.Dtos.GalvefenTablaDto>($"api/mesas/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);

        public async Task<Entidades.Contracts.Dtos.GalvefenTablaDto?> ObtenerTodosGridAsync(int codempresa)
            => await _http.GetFromJsonAsync<Entidades.Contracts.Dtos.GalvefenTablaDto>($"api/mesas/obtener-todos-grid?codempresa={codempresa}").ConfigureAwait(false);

        public async Task<Entidades.Contracts.Dtos.GalvefenTablaDto?> ObtenerTodosSoloPendientesAsync(int codempresa)
            => await _http.GetFromJsonAsync<Entidades.Contracts.Dtos.GalvefenTablaDto>($"api/mesas/obtener-todos-solo-pendientes?codempresa={codempresa}").ConfigureAwait(false);

        public async Task<Entidades.Contracts.Dtos.GalvefenTablaDto?> ObtenerTodosOrdenesAsync(int codempresa)
            => await _http.GetFromJsonAsync<Entidades.Contracts.Dtos.GalvefenTablaDto>($"api/mesas/obtener-todos-ordenes?codempresa={codempresa}").ConfigureAwait(false);

        public async Task<Entidades.Contracts.Dtos.GalvefenTablaDto?> ObtenerTodosOrdenesConOrdenesAsync(int codempresa)
            => await _http.GetFromJsonAsync<Entidades.Contracts.Dtos.GalvefenTablaDto>($"api/mesas/obtener-todos-ordenes-con-ordenes?codempresa={codempresa}").ConfigureAwait(false);

        public async Task<Entidades.Contracts.Dtos.GalvefenTablaDto?> CboBancoAsync(int codempresa)
            => await _http.GetFromJsonAsync<Entidades.Contracts.Dtos.GalvefenTablaDto>($"api/mesas/cbo-banco?codempresa={codempresa}").ConfigureAwait(false);

        public async Task<int> ObtenerUltnumAsync()
            => await _http.GetFromJsonAsync<int>("api/mesas/obtener-ultnum").ConfigureAwait(false);

        public async Task<string> ObtenerUltimoCodAsync(int codempresa)
            => await _http.GetFromJsonAsync<string>($"api/mesas/obtener-ultimo-cod?codempresa={codempresa}").ConfigureAwait(false);

        public async Task<bool> ExisteRegAsync(string codmesas)
            => await _http.GetFromJsonAsync<bool>("api/mesas/existe?codmesas=" + Uri.EscapeDataString(codmesas ?? "")).ConfigureAwait(false);

        public async Task AgregarAsync(MesasDto input)
        {
            // The response body is ignored; only a non-success status matters, and it throws
            // HttpRequestException.
            var resp = await _http.PostAsJsonAsync("api/mesas/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public Task<MesasCrearV2ResultDto> CrearV2(MesasCrearV2InputDto input)
        {
            // A null input is replaced by a default DTO, so an object body is always posted.
            input = input ?? new MesasCrearV2InputDto();
            return _durable.PostConfirmedAsync<MesasCrearV2ResultDto>(_http, "api/v2/mesas", input);
        }

        public async Task ModificarAsync(MesasDto input)
        {
            var resp = await _http.PostAsJsonAsync("api/mesas/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ModificarEstadoAsync(string codmesas, string estado, int codempresa)
        {
            // This POST has no body; codmesas, estado and codempresa all travel in the query
            // string, with the two strings escaped and null sent as empty.
            var resp = await _http.PostAsync($"api/mesas/modificar-estado?codmesas={Uri.EscapeDataString(codmesas ?? "")}&estado={Uri.EscapeDataString(estado ?? "")}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task EliminarAsync(string codmesas)
        {
            var resp = await _http.PostAsync("api/mesas/eliminar?codmesas=" + Uri.EscapeDataString(codmesas ?? ""), null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
