/*
 * Client for the compra-precios routes: a GET reads the price items of a purchase and a POST
 * updates them. The read throws InvalidOperationException with a readable message on any failure.
 * The update reads a typed result from the body whatever the status, and builds a failure result
 * when that body is JSON null.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Json;
    using System.Threading.Tasks;

    /// <summary>CompraPreciosService sobre HTTP (api/compra-precios). Usado por el cliente delgado.</summary>
    public class CompraPreciosApiClient : Entidades.Contracts.Services.ICompraPreciosService
    {
        private readonly HttpClient _http;
        public CompraPreciosApiClient() : this(HttpFactory.Instance) { }
public CompraPreciosApiClient(HttpClient http) { _http = http ?? throw new ArgumentNullException(nameof(http)); }

        public async Task<List<CompraPreciosItemDto>> ObtenerAsync(int codcompra, int codempresa)
        {
            using (var resp = await _http.GetAsync(
                $"api/compra-precios/obtener?codcompra={codcompra}&codempresa={codempresa}").ConfigureAwait(false))
            {
                // A 404 is treated as the route itself missing on the server, not as a purchase
                // without prices, so it gets its own message.
                if (resp.StatusCode == HttpStatusCode.NotFound)
                    throw new InvalidOperationException(
                        "El servidor no reconoce /api/compra-precios/obtener (HTTP 404). " +
                        "Es probable que BradarenApi no tenga desplegada esta version.");
                if (!resp.IsSuccessStatusCode)
                {
                    var body = resp.Content == null ? "" : await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // The body is cut to 400 characters, so a long error page adds at most 400
                    // characters to the exception message.
                    if (body != null && body.Length > 400) body = body.Substring(0, 400);
                    throw new InvalidOperationException(
                        $"No se pudieron obtener los precios (HTTP {(int)resp.StatusCode}). {body}");
                }
                return await resp.Content.ReadFromJsonAsync<List<CompraPreciosItemDto>>().ConfigureAwait(false)
                       ?? new List<CompraPreciosItemDto>();
            }
        }

        public async Task<CompraPreciosActualizarResultDto> ActualizarAsync(CompraPreciosActualizarInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/compra-precios/actualizar", input).ConfigureAwait(false))
            {
                // El API devuelve el resultado tipado en TODOS los casos (200 y 4xx).
                var dto = await resp.Content.ReadFromJsonAsync<CompraPreciosActualizarResultDto>().ConfigureAwait(false);
                // There is no status check: a 4xx carrying the result DTO is returned unchanged.
                // Only a JSON null body reaches this fallback, which keeps Codarticulo from the
                // input and sets five zeroed rentabilidades. An empty or non-JSON body makes the
                // read throw instead.
                return dto ?? new CompraPreciosActualizarResultDto
                {
                    Success = false,
                    Error = $"Respuesta vacia del servidor (HTTP {(int)resp.StatusCode}).",
                    PasoQueFallo = "transporte",
                    Codarticulo = input == null ? "" : input.Codarticulo,
                    RentabilidadesCalculadas = new double[5],
                };
            }
        }
    }
}
