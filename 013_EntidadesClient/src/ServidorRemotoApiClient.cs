/*
 * Implements IServidorRemotoService over HTTP by mapping each operation to a fixed path under
 * api/servidor-remoto, resolved against the HttpClient's base address. Reads use GET and JSON
 * deserialisation, while writes POST the DTO as JSON, or no body for eliminar. Each call disposes
 * its response and throws HttpRequestException on any non-success status through
 * EnsureSuccessStatusCode.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client;

public class ServidorRemotoApiClient : IServidorRemotoService
{
    private readonly HttpClient _http;

    /// <summary>
    /// The default constructor delegates to HttpFactory.Instance, so a null instance there fails
    /// the null check in the other constructor.
    /// </summary>
    public ServidorRemotoApiClient() : this(HttpFactory.Instance) { }
    public ServidorRemotoApiClient(HttpClient http) => _http = http ?? throw new ArgumentNullException(nameof(http));

    public async Task<ServidorRemotoDto> Top1()
    {
        using var resp = await _http.GetAsync("api/servidor-remoto/top1").ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();

        var dto = await resp.Content.ReadFromJsonAsync<ServidorRemotoDto>().ConfigureAwait(false);

        // A JSON body of literal null deserialises to null, and is replaced by an all-empty DTO,
        // so Top1 never hands null to its callers.
        if (dto is null)
        {
            dto = new ServidorRemotoDto
            {
                servidorftp = "",
                cuentaftp = "",
                claveftp = "",
                destinoftp = "",
                claveseguridadzip = "",
                subir = 0
            };
        }

        return dto;
    }

    public async Task<int> CantReg()
    {
        using var resp = await _http.GetAsync("api/servidor-remoto/cant-reg").ConfigureAwait(false);
        resp.EnsureSuccessStatusCode();
        // A body that is not a JSON number makes ReadFromJsonAsync throw.
        return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
    }

    public async Task Agregar(ServidorRemotoDto input)
    {
        using var r = await _http.PostAsJsonAsync("api/servidor-remoto/agregar", input).ConfigureAwait(false);
        r.EnsureSuccessStatusCode();
    }

    public async Task Modificar(ServidorRemotoDto input)
    {
        using var r = await _http.PostAsJsonAsync("api/servidor-remoto/modificar", input).ConfigureAwait(false);
        r.EnsureSuccessStatusCode();
    }

    public async Task Eliminar()
    {
        // Null content sends the POST with an empty body.
        using var r = await _http.PostAsync("api/servidor-remoto/eliminar", null).ConfigureAwait(false);
        r.EnsureSuccessStatusCode();
    }
}
