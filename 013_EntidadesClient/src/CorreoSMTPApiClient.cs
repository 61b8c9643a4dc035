/*
 * Carries out every correo-smtp operation as an HTTP call to the REST API, keyed by company code
 * in the query string. GETs deserialize the JSON body into the result, while Agregar and Modificar
 * POST the DTO as JSON and check only the status. A non-2xx reply throws HttpRequestException,
 * except that Top1 turns 404 and 400 into null. Paths are relative, so the HttpClient needs a
 * BaseAddress.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// Implementa ICorreoSMTPService reenviando todas las llamadas al API REST.
    /// </summary>
    public class CorreoSMTPApiClient
        : ICorreoSMTPService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// Crea el cliente usando la instancia compartida de HttpClient.
        /// </summary>
        public CorreoSMTPApiClient()
            : this(HttpFactory.Instance)
        {
        }

        /// <summary>
        /// Permite inyectar un HttpClient ya configurado (p. ej. para pruebas unitarias).
        /// </summary>
        public CorreoSMTPApiClient(HttpClient http)
        {
            // Rejecting null here lets every method use _http without a check.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<CorreoSMTPDto> Top1(int codempresa)
        {
            using (var resp = await _http
                       .GetAsync($"api/correo-smtp/top1?codempresa={codempresa}")
                       .ConfigureAwait(false))
            {
                // These statuses are checked before EnsureSuccessStatusCode so they mean no record
                // rather than an exception; a 500 still throws below.
                if (resp.StatusCode == HttpStatusCode.NotFound ||
                    resp.StatusCode == HttpStatusCode.BadRequest)
                {
                    return null;
                }

                resp.EnsureSuccessStatusCode();
                // A JSON null body also gives null, so callers cannot tell it apart from a missing
                // record.
                return await resp.Content
                                 .ReadFromJsonAsync<CorreoSMTPDto>()
                                 .ConfigureAwait(false);
            }
        }
        public async Task<int> CantReg()
        {
            // This request sends no company code and no query string at all.
            using (var resp = await _http
                                 .GetAsync("api/correo-smtp/cant-reg")
                                 .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content
                                 .ReadFromJsonAsync<int>()
                                 .ConfigureAwait(false);
            }
        }

        public async Task<List<CorreoSMTPDto>> ObtenerTodos(int codempresa)
        {
            using (var resp = await _http
                                 .GetAsync($"api/correo-smtp/obtener-todos?codempresa={codempresa}")
                                 .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A JSON null body is replaced by an empty list.
                return await resp.Content
                                 .ReadFromJsonAsync<List<CorreoSMTPDto>>()
                                 .ConfigureAwait(false)
                       ?? new List<CorreoSMTPDto>();
            }
        }

        public async Task<bool> ExisteReg(int codempresa)
        {
            using (var resp = await _http
                                 .GetAsync($"api/correo-smtp/existe?codempresa={codempresa}")
                                 .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // The body must be JSON true or false; other content makes the deserializer throw.
                return await resp.Content
                                 .ReadFromJsonAsync<bool>()
                                 .ConfigureAwait(false);
            }
        }

        public async Task Agregar(CorreoSMTPDto input)
        {
            using (var result = await _http
                .PostAsJsonAsync("api/correo-smtp/agregar", input)
                .ConfigureAwait(false))
            {
                // The response body is ignored, and the response is disposed when the using block
                // ends.
                result.EnsureSuccessStatusCode();
            }
        }

        public async Task Modificar(CorreoSMTPDto input)
        {
            using (var result = await _http
                .PostAsJsonAsync("api/correo-smtp/modificar", input)
                .ConfigureAwait(false))
            {
                result.EnsureSuccessStatusCode();
            }
        }
    }
}
