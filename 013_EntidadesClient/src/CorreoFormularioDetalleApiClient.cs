/*
 * Carries out every correo-formulario-detalle operation as an HTTP call to the REST API through
 * one HttpClient held for the instance's lifetime. Reads are GETs that put the keys in the query
 * string and deserialize the JSON body into the result type. Agregar and Modificar POST the DTO as
 * JSON and return nothing. Any non-2xx status throws HttpRequestException, except in Top1, where
 * 404 and 400 mean no record and give null.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// Implementa ICorreoFormularioDetalleService reenviando todas las llamadas al API REST.
    /// </summary>
    public class CorreoFormularioDetalleApiClient
        : ICorreoFormularioDetalleService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// Crea el cliente usando la instancia compartida de HttpClient.
        /// </summary>
        public CorreoFormularioDetalleApiClient()
            : this(HttpFactory.Instance)
        {
        }

        /// <summary>
        /// Crea el cliente reutilizando un HttpClient ya configurado.
        /// Útil sobre todo en pruebas unitarias con un HttpMessageHandler falso.
        /// </summary>
        public CorreoFormularioDetalleApiClient(HttpClient http)
        {
            // Null is rejected once here so the request methods can use _http without checks.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<CorreoFormularioDetalleDto> Top1(
            string codformulario,
            int codempresa)
        {
            // The form code is escaped for the query string, and a null code is sent as empty
            // because EscapeDataString throws on null. For example, codformulario "A&B" with
            // codempresa 2 gives ?codformulario=A%26B&codempresa=2.
            using (var resp = await _http
                       .GetAsync(
                           $"api/correo-formulario-detalle/top1" +
                           $"?codformulario={Uri.EscapeDataString(codformulario ?? "")}" +
                           $"&codempresa={codempresa}")
                       .ConfigureAwait(false))
            {
                // Si no se encontró, devolvemos null sin excepción
                if (resp.StatusCode == System.Net.HttpStatusCode.NotFound
                 || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                {
                    return null;
                }

                // Only now do other failures such as 500 throw. The status checks above must stay
                // before this call, or 404 and 400 would throw too.
                resp.EnsureSuccessStatusCode();

                // A JSON null body also results in null, so callers see null both for no record
                // and for an empty reply.
                return await resp.Content
                                 .ReadFromJsonAsync<CorreoFormularioDetalleDto>()
                                 .ConfigureAwait(false);
            }
        }
        public async Task<int> CantReg(int codempresa)
        {
            using (var resp = await _http
                             .GetAsync(
                                 $"api/correo-formulario-detalle/cant-reg"
                               + $"?codempresa={codempresa}")
                             .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // The body must be a bare JSON number; a body that is not a number makes the
                // deserializer throw.
                return await resp.Content
                                 .ReadFromJsonAsync<int>()
                                 .ConfigureAwait(false);
            }
        }

        public async Task<List<CorreoFormularioDetalleDto>> ObtenerTodos(int codempresa)
        {
            using (var resp = await _http
                             .GetAsync(
                                 $"api/correo-formulario-detalle/obtener-todos"
                               + $"?codempresa={codempresa}")
                             .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // An empty list stands in for a JSON null body, so callers can iterate the result
                // without a null check.
                return await resp.Content
                                 .ReadFromJsonAsync<List<CorreoFormularioDetalleDto>>()
                                 .ConfigureAwait(false)
                       ?? new List<CorreoFormularioDetalleDto>();
            }
        }

        public async Task<bool> ExisteReg(string codformulario, int codempresa)
        {
            using (var resp = await _http
                             .GetAsync(
                                 $"api/correo-formulario-detalle/existe"
                               + $"?codformulario={Uri.EscapeDataString(codformulario ?? "")}"
                               + $"&codempresa={codempresa}")
                             .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content
                                 .ReadFromJsonAsync<bool>()
                                 .ConfigureAwait(false);
            }
        }

        public async Task Agregar(CorreoFormularioDetalleAgregarDto input)
        {
            using (var result = await _http
                .PostAsJsonAsync("api/correo-formulario-detalle/agregar", input)
                .ConfigureAwait(false))
            {
                // The response body is not read. Success is judged by the status code alone, and
                // the response is disposed when the using block ends.
                result.EnsureSuccessStatusCode();
            }
        }

        public async Task Modificar(CorreoFormularioDetalleAgregarDto input)
        {
            using (var result = await _http
                .PostAsJsonAsync("api/correo-formulario-detalle/modificar", input)
                .ConfigureAwait(false))
            {
                result.EnsureSuccessStatusCode();
            }
        }

    }

}
