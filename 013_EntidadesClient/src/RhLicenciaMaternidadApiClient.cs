/*
 * Implements IRhLicenciaMaternidadService over HTTP on the api/rh-licencia-maternidad routes.
 * Reads are GET requests with query parameters, and writes are POST requests. Each response is
 * disposed, and a non-success status throws through EnsureSuccessStatusCode. The only exception is
 * Top1, which returns null for 404 or 400.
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
    /// <summary>
    /// Cliente HTTP del servicio de licencia de maternidad.
    /// </summary>
    public class RhLicenciaMaternidadApiClient : IRhLicenciaMaternidadService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// Uses HttpFactory.Instance. Because every URL here is relative, that client must have a
        /// BaseAddress.
        /// </summary>
        public RhLicenciaMaternidadApiClient() : this(HttpFactory.Instance) { }
        /// <summary>
        /// A null client throws at construction rather than on the first request.
        /// </summary>
        public RhLicenciaMaternidadApiClient(HttpClient http) => _http = http ?? throw new ArgumentNullException(nameof(http));

        public async Task<List<RhLicenciaMaternidadListaDto>> ObtenerTodos(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/rh-licencia-maternidad/obtener-todos?codempresa={codempresa}")
                                        .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body becomes an empty list, so callers such as ObtenerTodosAsync never
            // get null.
            return await resp.Content.ReadFromJsonAsync<List<RhLicenciaMaternidadListaDto>>().ConfigureAwait(false)
                   ?? new List<RhLicenciaMaternidadListaDto>();
        }

        public async Task<RhLicenciaMaternidadDto> Top1(int codigo, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/rh-licencia-maternidad/top1?codigo={codigo}&codempresa={codempresa}")
                                        .ConfigureAwait(false);
            // A missing record or a rejected key returns null, which makes Cargar return false.
            // Any other error status still throws below.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RhLicenciaMaternidadDto>().ConfigureAwait(false);
        }

        public async Task<bool> EstaProtegida(int codempresa, string codempleado, DateTime fecha)
        {
            // A null codempleado is sent as "". The date uses the round-trip "o" format, which
            // keeps the time and the DateTimeKind. It is escaped because that format contains ':'
            // and may contain '+'.
            using var resp = await _http.GetAsync(
                    $"api/rh-licencia-maternidad/esta-protegida?codempresa={codempresa}" +
                    $"&codempleado={Uri.EscapeDataString(codempleado ?? "")}" +
                    $"&fecha={Uri.EscapeDataString(fecha.ToString("o"))}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<int> Agregar(RhLicenciaMaternidadDto input)
        {
            // Posts the DTO as JSON and reads the int the server returns.
            using var resp = await _http.PostAsJsonAsync("api/rh-licencia-maternidad/agregar", input)
                                        .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task Modificar(int codigo, int codempresa, RhLicenciaMaternidadDto input)
        {
            using var resp = await _http.PostAsJsonAsync($"api/rh-licencia-maternidad/modificar?codigo={codigo}&codempresa={codempresa}", input)
                                        .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codigo, int codempresa)
        {
            // Deletion is a POST with no body, with the key carried only in the query string.
            using var resp = await _http.PostAsync($"api/rh-licencia-maternidad/eliminar?codigo={codigo}&codempresa={codempresa}", content: null)
                                        .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
