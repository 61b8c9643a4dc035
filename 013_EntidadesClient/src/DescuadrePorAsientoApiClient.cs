/*
 * Implements IDescuadrePorAsientoService over HTTP, with each method calling one endpoint under
 * api/descuadre-por-asiento on the shared HttpClient: GET for the listing and JSON POST for
 * everything else. Because the paths are relative, the client needs a BaseAddress. Listar and
 * Reparar throw on any non-success status. The three accounting actions instead turn 401 and 403
 * into a failed result carrying the SinPermiso message, and throw only on other errors. A body
 * that deserializes to null is replaced by an empty DTO.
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
    public class DescuadrePorAsientoApiClient : IDescuadrePorAsientoService
    {
        private readonly HttpClient _http;
        private const string SinPermiso = "Su usuario no tiene permiso para contabilizar (perfiles Administradores o Contadores).";

        /// <summary>
        /// The parameterless constructor uses HttpFactory.Instance, and the other one rejects a
        /// null client with ArgumentNullException.
        /// </summary>
        public DescuadrePorAsientoApiClient() : this(HttpFactory.Instance) { }
        public DescuadrePorAsientoApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<DescuadrePorAsientoTablaDto> Listar(int anio, int mes, int codempresa, string seccion)
        {
            // seccion is percent-encoded so that spaces or ampersands stay inside the query value;
            // for example, "a&b" is sent as "a%26b". A null seccion is sent as an empty value.
            using var resp = await _http.GetAsync($"api/descuadre-por-asiento/listar?anio={anio}&mes={mes}&codempresa={codempresa}&seccion={Uri.EscapeDataString(seccion ?? "")}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DescuadrePorAsientoTablaDto>().ConfigureAwait(false) ?? new DescuadrePorAsientoTablaDto();
        }

        public async Task<DescuadrePorAsientoTablaDto> Reparar(DescuadrePorAsientoRepararInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/descuadre-por-asiento/reparar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DescuadrePorAsientoTablaDto>().ConfigureAwait(false) ?? new DescuadrePorAsientoTablaDto();
        }

        public async Task<DescuadreAccionResultDto> RecontabilizarDocumento(DescuadreDocumentoInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/descuadre-por-asiento/recontabilizar-documento", input).ConfigureAwait(false);
            // This check runs before EnsureSuccessStatusCode, so a permission refusal returns an
            // Ok = false result with Code "FORBIDDEN" instead of throwing an HttpRequestException.
            if (resp.StatusCode == HttpStatusCode.Forbidden || resp.StatusCode == HttpStatusCode.Unauthorized)
                return new DescuadreAccionResultDto { Ok = false, Resultado = "ERROR", Code = "FORBIDDEN", Mensaje = SinPermiso };
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DescuadreAccionResultDto>().ConfigureAwait(false) ?? new DescuadreAccionResultDto();
        }

        public async Task<DescuadrePropuestaAsientoDto> SimularContabilizacion(DescuadreDocumentoInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/descuadre-por-asiento/simular-contabilizacion", input).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.Forbidden || resp.StatusCode == HttpStatusCode.Unauthorized)
                return new DescuadrePropuestaAsientoDto { Ok = false, Mensaje = SinPermiso };
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DescuadrePropuestaAsientoDto>().ConfigureAwait(false) ?? new DescuadrePropuestaAsientoDto();
        }

        public async Task<DescuadreAccionResultDto> ContabilizarAsientoEditado(DescuadreAsientoEditadoInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/descuadre-por-asiento/contabilizar-asiento-editado", input).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.Forbidden || resp.StatusCode == HttpStatusCode.Unauthorized)
                return new DescuadreAccionResultDto { Ok = false, Resultado = "ERROR", Code = "FORBIDDEN", Mensaje = SinPermiso };
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DescuadreAccionResultDto>().ConfigureAwait(false) ?? new DescuadreAccionResultDto();
        }
    }
}
