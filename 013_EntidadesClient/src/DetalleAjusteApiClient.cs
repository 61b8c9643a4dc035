// Las respuestas de tablas son JSON-array de objetos {col:valor} y se convierten a
// List<Dictionary<string,object>> porque DetalleAjuste consume ese formato.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Implements IDetalleAjusteService over HTTP with routes under api/detalle-ajuste. The three
    /// queries share Tabla, while Agregar and Eliminar post and only check the status.
    /// </summary>
    public class DetalleAjusteApiClient : IDetalleAjusteService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// The parameterless constructor uses HttpFactory.Instance. Passing null to the other
        /// constructor throws ArgumentNullException instead of falling back.
        /// </summary>
        public DetalleAjusteApiClient() : this(HttpFactory.Instance) { }

        public DetalleAjusteApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<List<Dictionary<string, object>>> ObtenerTodosParaBuscar(int codcompra, int codempresa)
            => await Tabla($"api/detalle-ajuste/obtener-todos-para-buscar?codcompra={codcompra}&codempresa={codempresa}").ConfigureAwait(false);

        public async Task<List<Dictionary<string, object>>> ObtenerTodos(int codajuste, int codempresa)
            => await Tabla($"api/detalle-ajuste/obtener-todos?codajuste={codajuste}&codempresa={codempresa}").ConfigureAwait(false);

        /// <summary>
        /// almacen is percent-escaped, and a null almacen is sent as an empty value.
        /// </summary>
        public async Task<List<Dictionary<string, object>>> ObtenerExistencias(string almacen, int codajuste, int codempresa)
            => await Tabla($"api/detalle-ajuste/obtener-existencias?almacen={Uri.EscapeDataString(almacen ?? "")}&codajuste={codajuste}&codempresa={codempresa}").ConfigureAwait(false);

        public async Task Agregar(DetalleAjusteAgregarDto input)
        {
            // The response is disposed after the status check. A non-2xx status throws
            // HttpRequestException, and the body is never read.
            using var r = await _http.PostAsJsonAsync("api/detalle-ajuste/agregar", input).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codajuste, int codempresa)
        {
            using var r = await _http.PostAsync($"api/detalle-ajuste/eliminar?codajuste={codajuste}&codempresa={codempresa}", null).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        // ---------------- helpers ----------------
        private async Task<List<Dictionary<string, object>>> Tabla(string path)
        {
            using var resp = await _http.GetAsync(path).ConfigureAwait(false);
            // 404 and 400 both give an empty list, the same result as a server that returns [].
            // Any other failure throws on the next line.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return new List<Dictionary<string, object>>();
            resp.EnsureSuccessStatusCode();
            // With System.Text.Json each object value arrives as a JsonElement, which
            // DetalleAjuste later unwraps. A body holding the JSON literal null becomes an empty
            // list.
            return await resp.Content.ReadFromJsonAsync<List<Dictionary<string, object>>>().ConfigureAwait(false)
                   ?? new List<Dictionary<string, object>>();
        }
    }
}
