/*
 * Fetches correo-formulario records from the REST API over a supplied or shared HttpClient,
 * implementing ICorreoFormularioService. Both calls issue a GET to a relative path, so the
 * HttpClient needs a BaseAddress. A non-2xx reply throws HttpRequestException, and a JSON null
 * body is replaced by an empty object or an empty list.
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
    public class CorreoFormularioApiClient : ICorreoFormularioService
    {
        private readonly HttpClient _http;

        public CorreoFormularioApiClient()
            : this(HttpFactory.Instance)
        {
        }

        public CorreoFormularioApiClient(HttpClient http)
        {
            // Null is rejected here so every later request can use _http without a check.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<CorreoFormularioDto> Top1(string codformulario)
        {
            // EscapeDataString throws on null, so a null code is sent as an empty value; a code
            // such as "A B" goes out as A%20B.
            using (var resp = await _http
                       .GetAsync($"api/correo-formulario/top1?codformulario={Uri.EscapeDataString(codformulario ?? "")}")
                       .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                var dto = await resp.Content
                                    .ReadFromJsonAsync<CorreoFormularioDto>()
                                    .ConfigureAwait(false);

                // A JSON null body yields an object with four empty strings, so callers never
                // receive null from this method.
                return dto ?? new CorreoFormularioDto
                {
                    codformulario = "",
                    nombre = "",
                    descripcion = "",
                    modulo = ""
                };
            }
        }

        public async Task<List<CorreoFormularioDto>> ObtenerTodos()
        {
            using (var resp = await _http
                       .GetAsync("api/correo-formulario/obtener-todos")
                       .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A JSON null body becomes an empty list, so the result can be iterated without a
                // null check.
                return await resp.Content
                                 .ReadFromJsonAsync<List<CorreoFormularioDto>>()
                                 .ConfigureAwait(false)
                       ?? new List<CorreoFormularioDto>();
            }
        }
    }
}
