/*
 * Implements IRhCuentasService over HTTP, using query-string GETs for reads and POSTs for writes.
 * tipo is escaped with Uri.EscapeDataString, and a null tipo is sent as an empty string. Top1
 * treats 404 and 400 as no row and returns null; every other method throws through
 * EnsureSuccessStatusCode on a non-success status. Only GuardarAtomico sends through the client
 * returned by HttpFactory.GuardadoPara rather than the stored client.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    using Entidades.Contracts.Dtos;
    using Entidades.Contracts.Services;

    public class RhCuentasApiClient : IRhCuentasService
    {
        private readonly HttpClient _http;

        public RhCuentasApiClient()
            : this(HttpFactory.Instance) { }

        public RhCuentasApiClient(HttpClient http)
        {
            // A null client is rejected at construction rather than on the first call.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<RhCuentasDto?> Top1(string tipo, int codempresa)
        {
            // For example, tipo "A B" is sent as tipo=A%20B; a null tipo becomes an empty
            // parameter.
            using var resp = await _http.GetAsync($"api/rh-cuentas/top1?tipo={Uri.EscapeDataString(tipo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            // This check comes before EnsureSuccessStatusCode so these two statuses map to null
            // instead of throwing.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
            {
                return null;
            }
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RhCuentasDto>().ConfigureAwait(false);
        }

        public async Task<bool> ExisteReg(int codempresa, string tipo)
        {
            using var resp = await _http.GetAsync($"api/rh-cuentas/existe?codempresa={codempresa}&tipo={Uri.EscapeDataString(tipo ?? "")}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<List<RhCuentasGridDto>> Cuentas(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/rh-cuentas/cuentas?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A null body yields an empty list, so RhCuentas.Cuentas can iterate the result
            // directly.
            return await resp.Content.ReadFromJsonAsync<List<RhCuentasGridDto>>().ConfigureAwait(false) ?? new List<RhCuentasGridDto>();
        }

        public async Task Agregar(RhCuentasDto input)
        {
            // The input is posted as given; this client does not substitute an empty DTO for null.
            using var resp = await _http.PostAsJsonAsync("api/rh-cuentas/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(RhCuentasDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/rh-cuentas/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(string tipo, int codempresa)
        {
            // The parameters travel in the query string, and the request has no body.
            using var resp = await _http.PostAsync($"api/rh-cuentas/eliminar?tipo={Uri.EscapeDataString(tipo ?? "")}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Guardado atómico de las cuentas de la empresa.
        /// </summary>
        public async Task<RhCuentasAtomicoResultDto> GuardarAtomico(RhCuentasAtomicoInputDto input)
        {
            // The client for this call is obtained from the stored one through
            // HttpFactory.GuardadoPara on each call; the rest follows the other POST methods.
            var http = HttpFactory.GuardadoPara(_http);
            using var resp = await http.PostAsJsonAsync("api/rh-cuentas/guardar-atomico", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RhCuentasAtomicoResultDto>().ConfigureAwait(false);
        }

    }
}
