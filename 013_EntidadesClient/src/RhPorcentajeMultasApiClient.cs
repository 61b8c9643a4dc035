/*
 * Implements IRhPorcentajeMultasService over HTTP, with one endpoint per method under
 * api/rh-porcentaje-multas. Every method disposes its HttpResponseMessage through using. Each
 * calls EnsureSuccessStatusCode, so non-success responses throw HttpRequestException. Top1 is the
 * one exception, treating 404 and 400 as no result. String keys are escaped with
 * Uri.EscapeDataString after a null is turned into an empty string.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class RhPorcentajeMultasApiClient : IRhPorcentajeMultasService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// The parameterless constructor uses HttpFactory.Instance. The other constructor rejects
        /// null with ArgumentNullException instead of falling back.
        /// </summary>
        public RhPorcentajeMultasApiClient() : this(HttpFactory.Instance) { }

        public RhPorcentajeMultasApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        /// <summary>
        /// Returns null when the server answers 404 Not Found or 400 Bad Request.
        /// RhPorcentajeMultas then keeps its defaults; any other non-success status throws.
        /// </summary>
        public async Task<RhPorcentajeMultasDto> Top1(int codempresa, string tipo)
        {
            using var resp = await _http
                .GetAsync($"api/rh-porcentaje-multas/top1?codempresa={codempresa}&tipo={Uri.EscapeDataString(tipo ?? "")}")
                .ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            // A JSON null body also deserializes to null here.
            return await resp.Content.ReadFromJsonAsync<RhPorcentajeMultasDto>().ConfigureAwait(false);
        }

        public async Task<int> CantReg(int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/rh-porcentaje-multas/cant-reg?codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The body is read as a bare JSON number; a non-numeric body makes deserialization
            // throw.
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<bool> ExisteReg(int codempresa, string tipo)
        {
            using var resp = await _http
                .GetAsync($"api/rh-porcentaje-multas/existe?codempresa={codempresa}&tipo={Uri.EscapeDataString(tipo ?? "")}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<List<RhPorcentajeMultasDto>> ObtenerTodos(int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/rh-porcentaje-multas/obtener-todos?codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A null deserialized body becomes an empty list, so the DataTable builders can
            // iterate the result without a null check.
            return await resp.Content.ReadFromJsonAsync<List<RhPorcentajeMultasDto>>().ConfigureAwait(false)
                ?? new List<RhPorcentajeMultasDto>();
        }

        public async Task<List<RhPorcentajeMultasDto>> ObtenerPorTipo(int codempresa, string tipo)
        {
            using var resp = await _http
                .GetAsync($"api/rh-porcentaje-multas/obtener-por-tipo?codempresa={codempresa}&tipo={Uri.EscapeDataString(tipo ?? "")}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<RhPorcentajeMultasDto>>().ConfigureAwait(false)
                ?? new List<RhPorcentajeMultasDto>();
        }

        /// <summary>
        /// Posts the DTO as JSON and ignores any response body.
        /// </summary>
        public async Task Agregar(RhPorcentajeMultasDto input)
        {
            using var resp = await _http
                .PostAsJsonAsync("api/rh-porcentaje-multas/agregar", input)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(RhPorcentajeMultasDto input)
        {
            using var resp = await _http
                .PostAsJsonAsync("api/rh-porcentaje-multas/modificar", input)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// The input carries both the old and the new tipo in a single request.
        /// </summary>
        public async Task ModificarClave(RhPorcentajeMultasModificarClaveInputDto input)
        {
            using var resp = await _http
                .PostAsJsonAsync("api/rh-porcentaje-multas/modificar-clave", input)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Deletes through a POST with the key in the query string and null content.
        /// </summary>
        public async Task Eliminar(int codempresa, string tipo)
        {
            using var resp = await _http
                .PostAsync($"api/rh-porcentaje-multas/eliminar?codempresa={codempresa}&tipo={Uri.EscapeDataString(tipo ?? "")}", null)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
