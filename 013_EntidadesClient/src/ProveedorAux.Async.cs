/*
 * Implements IProveedorAuxService over HTTP by turning each call into a request under
 * api/proveedor-aux and decoding the JSON reply. Reads use GET with query strings. Writes use
 * POST, either with a JSON body or, for deletion, with query parameters and no body. Every method
 * throws HttpRequestException on a non-success status, except Top1, which turns 404 and 400 into
 * null.
 */
using System;
using System.Net.Http.Json;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>Wrapper HTTP para /api/proveedor-aux.</summary>
    public class ProveedorAuxApiClient : IProveedorAuxService
    {
        private readonly System.Net.Http.HttpClient _http;

        /// <summary>
        /// Without an argument the shared client from HttpFactory.Instance is used, so the relative
        /// paths below resolve against that client's base address.
        /// </summary>
        public ProveedorAuxApiClient() : this(HttpFactory.Instance) { }
        public ProveedorAuxApiClient(System.Net.Http.HttpClient http)
        { _http = http ?? throw new ArgumentNullException(nameof(http)); }

        public async System.Threading.Tasks.Task<ProveedorAuxDto> Top1(string codproveedor, int codempresa)
        {
            // Null strings are replaced by "" because Uri.EscapeDataString throws on null;
            // codempresa is an int and is formatted directly.
            using var resp = await _http.GetAsync(
                $"api/proveedor-aux/top1?codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            // Not found and bad request both give null, so callers can treat either as no record;
            // any other failure still throws on the next line.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ProveedorAuxDto>().ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task<System.Collections.Generic.List<ProveedorAuxListaDto>> ObtenerTodos(string codproveedor, string tipo, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/proveedor-aux/obtener-todos?codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&tipo={Uri.EscapeDataString(tipo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body deserializes to null, so the fallback hands callers an empty list
            // instead.
            return await resp.Content.ReadFromJsonAsync<System.Collections.Generic.List<ProveedorAuxListaDto>>().ConfigureAwait(false) ?? new System.Collections.Generic.List<ProveedorAuxListaDto>();
        }

        public async System.Threading.Tasks.Task<bool> ExisteRegistro(string codproveedor, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/proveedor-aux/existe-registro?codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The body must be a bare JSON true or false; anything else makes ReadFromJsonAsync
            // throw.
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task Agregar(ProveedorAuxDto input)
        { using var resp = await _http.PostAsJsonAsync("api/proveedor-aux/agregar", input).ConfigureAwait(false); resp.EnsureSuccessStatusCode(); }

        public async System.Threading.Tasks.Task Modificar(ProveedorAuxDto input)
        { using var resp = await _http.PostAsJsonAsync("api/proveedor-aux/modificar", input).ConfigureAwait(false); resp.EnsureSuccessStatusCode(); }

        /// <summary>
        /// PostAsync with null content sends an empty body, so the key travels only in the query
        /// string.
        /// </summary>
        public async System.Threading.Tasks.Task Eliminar(string codproveedor, int codempresa)
        { using var resp = await _http.PostAsync($"api/proveedor-aux/eliminar?codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}", null).ConfigureAwait(false); resp.EnsureSuccessStatusCode(); }

        public async System.Threading.Tasks.Task ValidarAcuerdo(ProveedorAuxValidarAcuerdoInputDto input)
        { using var resp = await _http.PostAsJsonAsync("api/proveedor-aux/validar-acuerdo", input).ConfigureAwait(false); resp.EnsureSuccessStatusCode(); }
    }
}
