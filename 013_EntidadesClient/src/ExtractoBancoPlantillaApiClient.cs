/*
 * Implements IExtractoBancoPlantillaService over HTTP, calling relative
 * api/extracto-banco-plantilla endpoints on a shared or supplied HttpClient. Codes travel in query
 * strings and the save input as a JSON body. Each call disposes its response and throws through
 * EnsureSuccessStatusCode on a failure status, except for the not-found case in Top1. A null JSON
 * body is replaced by an empty DTO, so callers get an object rather than null.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client;

public class ExtractoBancoPlantillaApiClient : IExtractoBancoPlantillaService
{
    private readonly HttpClient _http;

    /// <summary>
    /// Uses HttpFactory.Instance; the relative URLs below resolve only if that client has a base
    /// address.
    /// </summary>
    public ExtractoBancoPlantillaApiClient() : this(HttpFactory.Instance) { }
    public ExtractoBancoPlantillaApiClient(HttpClient http)
    {
        _http = http ?? throw new ArgumentNullException(nameof(http));
    }

    public async Task<ExtractoBancoPlantillaDto> Top1(int codplantilla, int codempresa)
    {
        using var resp = await _http.GetAsync($"api/extracto-banco-plantilla/top1?codplantilla={codplantilla}&codempresa={codempresa}").ConfigureAwait(false);
        // A 404 is checked before EnsureSuccessStatusCode and returned as a DTO with Found false,
        // so a missing template does not throw; ExtractoBancoPlantilla checks Found.
        if (resp.StatusCode == System.Net.HttpStatusCode.NotFound) return new ExtractoBancoPlantillaDto { Found = false };
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<ExtractoBancoPlantillaDto>().ConfigureAwait(false) ?? new ExtractoBancoPlantillaDto { Found = false };
    }

    public async Task<ExtractoBancoPlantillaGuardarResultDto> Guardar(ExtractoBancoPlantillaGuardarInputDto input)
    {
        // A null input is sent as an empty input DTO instead of a null body.
        using var resp = await _http.PostAsJsonAsync("api/extracto-banco-plantilla/guardar", input ?? new ExtractoBancoPlantillaGuardarInputDto()).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<ExtractoBancoPlantillaGuardarResultDto>().ConfigureAwait(false) ?? new ExtractoBancoPlantillaGuardarResultDto();
    }

    public async Task Anular(int codplantilla, int codempresa)
    {
        // Posts with no body; both codes travel only in the query string.
        using var resp = await _http.PostAsync($"api/extracto-banco-plantilla/anular?codplantilla={codplantilla}&codempresa={codempresa}", null).ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
    }

    public async Task<ExtractoBancoPlantillaTablaDto> ObtenerPorCuentaYBanco(int codempresa, string codctabco, string tipobanco)
    {
        // Text values are escaped for the query; a null account is sent as "" and a null type as
        // "O".
        using var resp = await _http.GetAsync($"api/extracto-banco-plantilla/obtener-por-cuenta-y-banco?codempresa={codempresa}&codctabco={Uri.EscapeDataString(codctabco ?? "")}&tipobanco={Uri.EscapeDataString(tipobanco ?? "O")}").ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<ExtractoBancoPlantillaTablaDto>().ConfigureAwait(false) ?? new ExtractoBancoPlantillaTablaDto();
    }

    public async Task<ExtractoBancoPlantillaTablaDto> ObtenerPorCuenta(int codempresa, string codctabco)
    {
        using var resp = await _http.GetAsync($"api/extracto-banco-plantilla/obtener-por-cuenta?codempresa={codempresa}&codctabco={Uri.EscapeDataString(codctabco ?? "")}").ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadFromJsonAsync<ExtractoBancoPlantillaTablaDto>().ConfigureAwait(false) ?? new ExtractoBancoPlantillaTablaDto();
    }
}
