/*
 * Provides the guía aérea service over HTTP. Each method builds a relative URL under
 * api/guia-aerea, escapes any string arguments and sends the request on one shared HttpClient.
 * Reads either return the deserialized JSON or throw on a failure status; Top1Async is the
 * exception and returns null for 404 or 400. Add and modify calls turn a 409 Conflict into
 * GuiaAereaYaRegistradaException so the UI can tell a duplicate from other errors. The atomic
 * master save is the only call that goes through a different client, the one obtained from
 * HttpFactory.GuardadoPara.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class GuiaAereaApiClient : IGuiaAereaService
    {
        private readonly HttpClient _http;
        /// <summary>
        /// With no client passed, the shared HttpFactory.Instance is used. Every path in this class
        /// is relative, so whichever client is used must have a BaseAddress.
        /// </summary>
        public GuiaAereaApiClient(HttpClient http = null) { _http = http ?? HttpFactory.Instance; }

        public async Task<GuiaAereaDto> Top1Async(string guia, int codempresa)
        {
            // A null guia is sent as an empty value, and EscapeDataString percent-encodes
            // characters such as & or spaces so they cannot split the query string.
            var r = await _http.GetAsync($"api/guia-aerea/top1?guia={Uri.EscapeDataString(guia ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            // Both 404 and 400 mean "no match" to the caller, who gets null. Any other failure
            // status throws on the next line.
            if (r.StatusCode == HttpStatusCode.NotFound || r.StatusCode == HttpStatusCode.BadRequest) return null;
            r.EnsureSuccessStatusCode();
            return await r.Content.ReadFromJsonAsync<GuiaAereaDto>().ConfigureAwait(false);
        }

        /// <summary>
        /// GetFromJsonAsync throws HttpRequestException on any non-success status, so unlike
        /// Top1Async a missing record is not turned into a default value.
        /// </summary>
        public Task<int> CantRegAsync(int codempresa) =>
            _http.GetFromJsonAsync<int>($"api/guia-aerea/cant-reg?codempresa={codempresa}");

        public Task<bool> ExisteRegAsync(int codigo, int codempresa) =>
            _http.GetFromJsonAsync<bool>($"api/guia-aerea/existe?codigo={codigo}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> ConsultaGuiaAsync(string guia, int codempresa) =>
            _http.GetFromJsonAsync<GalvefenTablaDto>($"api/guia-aerea/consulta-guia?guia={Uri.EscapeDataString(guia ?? "")}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa) =>
            _http.GetFromJsonAsync<GalvefenTablaDto>($"api/guia-aerea/obtener-todos?codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerTodosPendientesAsync(int codempresa) =>
            _http.GetFromJsonAsync<GalvefenTablaDto>($"api/guia-aerea/obtener-todos-pendientes?codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerAereoLineasAsync(int codempresa) =>
            _http.GetFromJsonAsync<GalvefenTablaDto>($"api/guia-aerea/obtener-aereolineas?codempresa={codempresa}");

        /// <summary>
        /// mes, year and codempresa go into the query unchanged. A null estado is sent as an empty
        /// string.
        /// </summary>
        public Task<GalvefenTablaDto> LibrasPorGuiasAsync(int mes, int year, int codempresa, string estado) =>
            _http.GetFromJsonAsync<GalvefenTablaDto>($"api/guia-aerea/libras-por-guias?mes={mes}&year={year}&codempresa={codempresa}&estado={Uri.EscapeDataString(estado ?? "")}");

        public Task<GalvefenTablaDto> CboAsync(int codempresa) =>
            _http.GetFromJsonAsync<GalvefenTablaDto>($"api/guia-aerea/cbo?codempresa={codempresa}");

        public Task<GalvefenTablaDto> CboTodasAsync(int codempresa) =>
            _http.GetFromJsonAsync<GalvefenTablaDto>($"api/guia-aerea/cbo-todas?codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerMastersApiPendientesAsync(int codempresa) =>
            _http.GetFromJsonAsync<GalvefenTablaDto>($"api/guia-aerea/masters-api-pendientes?codempresa={codempresa}");

        public async Task AgregarAsync(GuiaAereaDto input)
        {
            var r = await _http.PostAsJsonAsync("api/guia-aerea/agregar", input).ConfigureAwait(false);
            // A duplicate reported by the server becomes the typed exception. With a null input
            // both codes are null, and the message then shows only "-".
            if (r.StatusCode == HttpStatusCode.Conflict) throw new GuiaAereaYaRegistradaException(input?.codaerolinea, input?.codguia);
            r.EnsureSuccessStatusCode();
        }

        public async Task ModificarAsync(GuiaAereaDto input)
        {
            var r = await _http.PostAsJsonAsync("api/guia-aerea/modificar", input).ConfigureAwait(false);
            if (r.StatusCode == HttpStatusCode.Conflict) throw new GuiaAereaYaRegistradaException(input?.codaerolinea, input?.codguia);
            r.EnsureSuccessStatusCode();
        }

        public async Task EliminarAsync(int codigo, int codempresa)
        {
            // The POST has no body; both identifiers travel in the query string.
            var r = await _http.PostAsync($"api/guia-aerea/eliminar?codigo={codigo}&codempresa={codempresa}", null).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        public Task<GalvefenTablaDto> BuscarPorAerolineaYGuiaAsync(int codempresa, string codaerolinea, string codguia) =>
            _http.GetFromJsonAsync<GalvefenTablaDto>($"api/guia-aerea/buscar-por-aerolinea-y-guia?codempresa={codempresa}&codaerolinea={Uri.EscapeDataString(codaerolinea ?? "")}&codguia={Uri.EscapeDataString(codguia ?? "")}");

        /// <summary>
        /// Guarda la guía master en una sola llamada al servidor y devuelve el resultado.
        /// Usa el cliente “de guardado”.
        /// </summary>
        public async Task<GuiaMasterAtomicoResultDto> GuardarGuiaMasterAtomicoAsync(
            GuiaMasterAtomicoDto input)
        {
            // This request is posted through the client returned by
            // HttpFactory.GuardadoPara(_http), not through _http. Any settings that client carries
            // therefore apply only to this save.
            var r = await HttpFactory.GuardadoPara(_http)
                .PostAsJsonAsync("api/guia-aerea/guardar-master-atomico", input)
                .ConfigureAwait(false);
            // There is no 409 mapping here. Every failure status, including Conflict, surfaces as
            // HttpRequestException.
            r.EnsureSuccessStatusCode();
            return await r.Content.ReadFromJsonAsync<GuiaMasterAtomicoResultDto>().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Excepción de dominio tipada: la guía aérea (CodAerolinea-CodGuia) que se intentó
    /// insertar/modificar YA EXISTE en Guía aérea. El backend responde 409 Conflict; el
    /// cliente la traduce a esta excepción para mostrar el mensaje “amigable” en la UI.
    /// </summary>
    public sealed class GuiaAereaYaRegistradaException : System.InvalidOperationException
    {
        /// <summary>
        /// Both codes are trimmed and null becomes empty. For example, " AB " and "123 " produce
        /// "La guía AB-123 ya existe: ya está registrada en Guía aérea.".
        /// </summary>
        public GuiaAereaYaRegistradaException(string codaerolinea, string codguia)
            : base("La guía " + (codaerolinea ?? "").Trim() + "-" + (codguia ?? "").Trim() + " ya existe: ya está registrada en Guía aérea.")
        { }
    }
}
