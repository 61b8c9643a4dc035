/*
 * Calls the HTTP API under api/retencion-pendiente to list pending retention records, list
 * candidate invoices for a client, link a retention and check whether a user receives them. Both
 * table queries go through GetTabla, which turns a 404 or 400 into an empty table instead of an
 * error. The other calls throw on any non-success status.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class RetencionPendienteApiClient : IRetencionPendienteService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// The parameterless constructor uses the shared HttpFactory.Instance client. The second
        /// constructor accepts a caller's client and rejects null.
        /// </summary>
        public RetencionPendienteApiClient() : this(HttpFactory.Instance) { }
        public RetencionPendienteApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        /// <summary>
        /// The flag is written as lowercase true or false by hand, since bool.ToString would give
        /// True or False.
        /// </summary>
        public Task<GalvefenTablaDto> Listar(int codempresa, bool soloPendientes)
            => GetTabla($"api/retencion-pendiente/listar?codempresa={codempresa}&soloPendientes={(soloPendientes ? "true" : "false")}");

        /// <summary>
        /// A null client code or filter is sent as an empty value. Both are escaped, so characters
        /// such as &amp; or spaces cannot break the query string.
        /// </summary>
        public Task<GalvefenTablaDto> ListarFacturasCandidatas(string codcliente, int codempresa, string filtro)
            => GetTabla($"api/retencion-pendiente/facturas-candidatas?codcliente={Uri.EscapeDataString(codcliente ?? "")}&codempresa={codempresa}&filtro={Uri.EscapeDataString(filtro ?? "")}");

        public async Task<RetencionVincularResultDto> Vincular(RetencionVincularInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/retencion-pendiente/vincular", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A null body gives a result with code -99 and a message, so callers always receive an
            // object.
            return await resp.Content.ReadFromJsonAsync<RetencionVincularResultDto>().ConfigureAwait(false)
                   ?? new RetencionVincularResultDto { resultado = -99, mensaje = "Sin respuesta del servidor." };
        }

        public async Task<bool> UsuarioRecibe(string usuario, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/retencion-pendiente/usuario-recibe?usuario={Uri.EscapeDataString(usuario ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        private async Task<GalvefenTablaDto> GetTabla(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            // Only 404 and 400 become an empty table. Any other failure status throws
            // HttpRequestException at the next line.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return new GalvefenTablaDto();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false) ?? new GalvefenTablaDto();
        }
    }
}
