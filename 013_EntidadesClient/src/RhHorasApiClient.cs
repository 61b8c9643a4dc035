/*
 * Typed HTTP client for the rh-horas API. Each method builds a relative URL or JSON body, sends
 * one request through the injected HttpClient and throws HttpRequestException on a non-success
 * status through EnsureSuccessStatusCode. It then deserializes the JSON reply into the return
 * type. The two single-record lookups turn 404 and 400 into null instead of an exception, and the
 * list and table methods substitute an empty result when the body deserializes to null. No state
 * is kept between calls apart from the HttpClient.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client;

public class RhHorasApiClient : IRhHorasService
{
    /// <summary>
    /// Every path here is relative, such as api/rh-horas/..., so this client must have a
    /// BaseAddress set or each request throws InvalidOperationException.
    /// </summary>
    private readonly HttpClient _http;

    /// <summary>
    /// The parameterless form uses the HttpClient taken from HttpFactory.Instance.
    /// </summary>
    public RhHorasApiClient() : this(HttpFactory.Instance)
    {
    }

    public RhHorasApiClient(HttpClient http)
    {
        _http = http ?? throw new ArgumentNullException(nameof(http));
    }

    public async Task<RhHorasDto?> Top1(string codempleado, string tipo, DateTime fecha, int codempresa)
    {
        // Invariant formatting with the yyyy-MM-dd pattern sends only the date part whatever the
        // current culture is. EscapeDataString keeps a code like A&B from splitting the query by
        // turning it into A%26B, and a null codempleado or tipo goes out as an empty value.
        var url = FormattableString.Invariant($"api/rh-horas/top1?codempleado={Uri.EscapeDataString(codempleado ?? "")}&tipo={Uri.EscapeDataString(tipo ?? "")}&fecha={fecha:yyyy-MM-dd}&codempresa={codempresa}");

        using var resp = await _http.GetAsync(url).ConfigureAwait(false);
        // Both not-found and bad-request reach the caller as null, while any other failure status
        // still throws on the next line; a 200 whose body is JSON null also yields null.
        if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
            return null;
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<RhHorasDto>().ConfigureAwait(false);
    }

    public async Task<int> CantReg(int codempresa)
    {
        using var resp = await _http.GetAsync($"api/rh-horas/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
    }

    public async Task<bool> ExisteReg(int registro, int codempresa)
    {
        using var resp = await _http.GetAsync($"api/rh-horas/existe?registro={registro}&codempresa={codempresa}").ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
    }

    public async Task<List<RhHorasDto>> ObtenerTodos(int codempresa)
    {
        using var resp = await _http.GetAsync($"api/rh-horas/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        // A JSON null body yields an empty list rather than null, so callers can iterate without a
        // check.
        return await resp.Content.ReadFromJsonAsync<List<RhHorasDto>>().ConfigureAwait(false) ?? new List<RhHorasDto>();
    }

    // === Métodos para WinForms DataGridView ===

    public async Task<RhHorasTablaDto> ObtenerTodosGrid(int codempresa)
    {
        using var resp = await _http.GetAsync($"api/rh-horas/obtener-todos-grid?codempresa={codempresa}").ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        // The fallback has empty column and row arrays, so a grid bound to it shows an empty table
        // instead of failing on null.
        return await resp.Content.ReadFromJsonAsync<RhHorasTablaDto>().ConfigureAwait(false) ?? new RhHorasTablaDto { Columnas = Array.Empty<string>(), Filas = Array.Empty<object[]>() };
    }

    public async Task<List<RhHorasDto>> ObtenerPorEmpleado(int codempresa, string codempleado, DateTime fIni, DateTime fFin)
    {
        // The date and escaping rules match Top1: fIni and fFin are sent as dates only, and a null
        // codempleado becomes an empty value.
        var url = FormattableString.Invariant($"api/rh-horas/obtener-por-empleado?codempresa={codempresa}&codempleado={Uri.EscapeDataString(codempleado ?? "")}&fIni={fIni:yyyy-MM-dd}&fFin={fFin:yyyy-MM-dd}");
        using var resp = await _http.GetAsync(url).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<List<RhHorasDto>>().ConfigureAwait(false) ?? new List<RhHorasDto>();
    }

    public async Task<decimal> SumarHorasEmpleado(int codempresa, string codempleado, DateTime fIni, DateTime fFin)
    {
        var url = FormattableString.Invariant($"api/rh-horas/sumar?codempresa={codempresa}&codempleado={Uri.EscapeDataString(codempleado ?? "")}&fIni={fIni:yyyy-MM-dd}&fFin={fFin:yyyy-MM-dd}");
        using var resp = await _http.GetAsync(url).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        // A failure status throws before deserializing, so 0 here means the server replied 0, not
        // that the request failed.
        return await resp.Content.ReadFromJsonAsync<decimal>().ConfigureAwait(false);
    }

    public async Task<int> SiguienteRegistro(int codempresa)
    {
        using var resp = await _http.GetAsync($"api/rh-horas/siguiente-registro?codempresa={codempresa}").ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
    }

    public async Task<RhHorasTablaDto> Agregar(RhHorasAgregarInputDto input)
    {
        // The input is serialized as the JSON request body, and the reply is read as a table DTO
        // with the same empty fallback as ObtenerTodosGrid.
        using var resp = await _http.PostAsJsonAsync("api/rh-horas/agregar", input).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<RhHorasTablaDto>().ConfigureAwait(false) ?? new RhHorasTablaDto { Columnas = Array.Empty<string>(), Filas = Array.Empty<object[]>() };
    }

    public async Task Modificar(RhHorasDto input)
    {
        // Only the status is checked, and any response body is ignored.
        using var resp = await _http.PostAsJsonAsync("api/rh-horas/modificar", input).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    public async Task Eliminar(int registro, int codempresa)
    {
        // Both keys travel in the query string, and the POST has no body because its content is
        // null.
        using var resp = await _http.PostAsync($"api/rh-horas/eliminar?registro={registro}&codempresa={codempresa}", null).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    public async Task<RhHorasDto?> Top1ByRegistro(int registro, int codempresa)
    {
        var url = $"api/rh-horas/top1-registro?registro={registro}&codempresa={codempresa}";
        
        using var resp = await _http.GetAsync(url).ConfigureAwait(false);
        // As in Top1, a 404 or 400 becomes null instead of an exception.
        if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
            return null;
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<RhHorasDto>().ConfigureAwait(false);
    }

    public async Task<RhHorasTablaDto> EliminarConResultado(int registro, int codempresa)
    {
        // Unlike Eliminar, this reads a table from the reply and falls back to empty arrays when
        // the body is JSON null.
        using var resp = await _http.PostAsync($"api/rh-horas/eliminar-con-resultado?registro={registro}&codempresa={codempresa}", null).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<RhHorasTablaDto>().ConfigureAwait(false) ?? new RhHorasTablaDto { Columnas = Array.Empty<string>(), Filas = Array.Empty<object[]>() };
    }
}
