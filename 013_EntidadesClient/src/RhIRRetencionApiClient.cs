/*
 * Implements IRhIRRetencionService over HTTP. Simulation and declaration lookup go directly
 * through an HttpClient, while saving a declaration goes through a DurableHttpPostClient built on
 * an operation store. A null client falls back to HttpFactory.LongInstance, but a null store
 * passed explicitly is rejected.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using Entidades.Client.Outbox;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client;

public class RhIRRetencionApiClient : IRhIRRetencionService
{
    private readonly System.Net.Http.HttpClient _http;
    private readonly DurableHttpPostClient _post;

    public RhIRRetencionApiClient(System.Net.Http.HttpClient http = null)
        : this(http, new DurableHttpOperationStore())
    {
    }

    public RhIRRetencionApiClient(System.Net.Http.HttpClient http, DurableHttpOperationStore operations)
    {
        _http = http ?? HttpFactory.LongInstance;
        _post = new DurableHttpPostClient(operations ?? throw new ArgumentNullException(nameof(operations)));
    }

    public async Task<RhIRSimulacionResultDto> SimularAsync(RhIRSimulacionInputDto input)
    {
        using var resp = await _http
            .PostAsJsonAsync("api/rh-ir/simular", input ?? new RhIRSimulacionInputDto())
            .ConfigureAwait(false);

        // A failed status becomes an InvalidOperationException carrying the numeric code and the
        // raw response body, so a 500 reply gives a message containing "(500)" followed by the
        // server text.
        if (!resp.IsSuccessStatusCode)
        {
            var body = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
            throw new InvalidOperationException(
                "No se pudo simular la retención IR (" + ((int)resp.StatusCode) + "). " + body);
        }

        // A JSON null body yields an empty result instead of null.
        return await resp.Content.ReadFromJsonAsync<RhIRSimulacionResultDto>().ConfigureAwait(false)
            ?? new RhIRSimulacionResultDto();
    }

    public async Task<RhIRDeclaracionAnualDto> ObtenerDeclaracionAsync(int codempresa, string codempleado, int anio)
    {
        // Non-success statuses surface from GetFromJsonAsync as HttpRequestException rather than
        // the custom message above; the employee code is escaped, so "A B" is sent as A%20B and a
        // null code as an empty value.
        return await _http.GetFromJsonAsync<RhIRDeclaracionAnualDto>(
            "api/rh-ir/declaracion?codempresa=" + codempresa +
            "&codempleado=" + Uri.EscapeDataString(codempleado ?? "") +
            "&anio=" + anio).ConfigureAwait(false);
    }

    public Task<RhIRDeclaracionAnualDto> GuardarDeclaracionAsync(RhIRDeclaracionAnualDto input)
    {
        return _post.PostAsync<RhIRDeclaracionAnualDto>(
            _http,
            "api/rh-ir/declaracion",
            input ?? new RhIRDeclaracionAnualDto());
    }
}
