/*
 * Wraps the detalle-factura HTTP API behind IDetalleFacturaService, turning each call into a GET
 * or POST on a relative path under api/detalle-factura and reading JSON back. Every method sends
 * its request through the single _http client set in the constructor and disposes the response
 * once it has been read. Failed responses throw through EnsureSuccessStatusCode. The exceptions
 * are Top1, which returns null on 404 or 400, and the ten Obtener… table methods, which go through
 * GetTablaAsync and return an empty DetalleFacturaTablaDto in that case. List and table reads fall
 * back to an empty object when the body deserializes to null, so only Top1 can return null.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>Cliente HTTP para la API de Detalle de factura.</summary>
    public class DetalleFacturaApiClient : IDetalleFacturaService
    {
        /// <summary>
        /// Shared by every request in this class. All paths are relative, so they resolve against
        /// this client's BaseAddress.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// Passes HttpFactory.Instance through the other constructor, so the shared instance gets
        /// the same null check.
        /// </summary>
        public DetalleFacturaApiClient()
            : this(HttpFactory.Instance) { }

        public DetalleFacturaApiClient(HttpClient http)
        {
            // Rejecting null here means no method needs its own check, and a missing client fails
            // at construction instead of at the first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        /// <summary>
        /// Returns null when the server answers 404 or 400. Any other non-success status throws,
        /// and a 2xx yields the deserialized row.
        /// </summary>
        public async Task<DetalleFacturaDto> Top1(int registro, int codfactura, int codempresa)
        {
            // Example: registro 3, codfactura 120 and codempresa 1 give
            // "api/detalle-factura/top1?registro=3&codfactura=120&codempresa=1". Integers need no
            // escaping.
            var url = $"api/detalle-factura/top1?registro={registro}&codfactura={codfactura}&codempresa={codempresa}";
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                // This has to be checked before EnsureSuccessStatusCode, which would otherwise
                // throw for these two codes too.
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                    return null;
                // Any other non-2xx status, such as 500, throws HttpRequestException out to the
                // caller.
                resp.EnsureSuccessStatusCode();
                // A 2xx whose body is the JSON literal null still comes back as null here, because
                // there is no fallback.
                return await resp.Content.ReadFromJsonAsync<DetalleFacturaDto>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Unlike Top1, a 404 or 400 here throws instead of returning a default count.
        /// </summary>
        public async Task<int> CantReg(int codfactura, int codempresa)
        {
            var url = $"api/detalle-factura/cant-reg?codfactura={codfactura}&codempresa={codempresa}";
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // The body must be a bare JSON number, for example 7, to deserialize as int.
                return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            }
        }

        /// <summary>No devuelve null: si no hay filas, Tabla.Rows.Count == 0.</summary>
        public Task<DetalleFacturaTablaDto> ObtenerTodos(int codfactura, int codempresa) =>
            GetTablaAsync("obtener-todos", codfactura, codempresa);

        /// <summary>No devuelve null: si no hay filas, Tabla.Rows.Count == 0.</summary>
        public Task<DetalleFacturaTablaDto> ObtenerTodosN(int codfactura, int codempresa) =>
            GetTablaAsync("obtener-todos-n", codfactura, codempresa);

        /// <summary>No devuelve null: si no hay filas, Tabla.Rows.Count == 0.</summary>
        public Task<DetalleFacturaTablaDto> ObtenerTodosM(int codfactura, int codempresa) =>
            GetTablaAsync("obtener-todos-m", codfactura, codempresa);

        /// <summary>No devuelve null: si no hay filas, Tabla.Rows.Count == 0.</summary>
        public Task<DetalleFacturaTablaDto> ObtenerTodosNC(int codfactura, int codempresa) =>
            GetTablaAsync("obtener-todos-nc", codfactura, codempresa);

        /// <summary>No devuelve null: si no hay filas, Tabla.Rows.Count == 0.</summary>
        public Task<DetalleFacturaTablaDto> ObtenerTodosNC_sinLimite(int codfactura, int codempresa) =>
            GetTablaAsync("obtener-todos-nc-sinlimite", codfactura, codempresa);

        /// <summary>No devuelve null: si no hay filas, Tabla.Rows.Count == 0.</summary>
        public Task<DetalleFacturaTablaDto> ObtenerTodosParaBuscar(int codfactura, int codempresa) =>
            GetTablaAsync("obtener-todos-buscar", codfactura, codempresa);

        /// <summary>No devuelve null: si no hay filas, Tabla.Rows.Count == 0.</summary>
        public Task<DetalleFacturaTablaDto> ObtenerTodosParaBuscar2(int codfactura, int codempresa) =>
            GetTablaAsync("obtener-todos-buscar2", codfactura, codempresa);

        /// <summary>No devuelve null: si no hay filas, Tabla.Rows.Count == 0.</summary>
        public Task<DetalleFacturaTablaDto> ObtenerTodosParaBuscar3(int codfactura, int codempresa) =>
            GetTablaAsync("obtener-todos-buscar3", codfactura, codempresa);

        /// <summary>No devuelve null: si no hay filas, Tabla.Rows.Count == 0.</summary>
        public Task<DetalleFacturaTablaDto> ObtenerTodosParaBuscarFactM(int codfactura, int codempresa) =>
            GetTablaAsync("obtener-todos-buscar-factm", codfactura, codempresa);

        /// <summary>No devuelve null: si no hay filas, Tabla.Rows.Count == 0.</summary>
        public Task<DetalleFacturaTablaDto> ObtenerTodosSeleccion(int codfactura, int codempresa) =>
            GetTablaAsync("obtener-todos-seleccion", codfactura, codempresa);

        /// <summary>
        /// Shared body of the ten Obtener… table methods. seg is the last path segment that picks
        /// the server query, so adding a variant only needs a new segment string.
        /// </summary>
        private async Task<DetalleFacturaTablaDto> GetTablaAsync(string seg, int codfactura, int codempresa)
        {
            var url = $"api/detalle-factura/{seg}?codfactura={codfactura}&codempresa={codempresa}";
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                // An empty DTO stands in for "no rows" on 404 or 400. This is what lets the public
                // summaries promise a non-null result.
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                    return new DetalleFacturaTablaDto();
                resp.EnsureSuccessStatusCode();
                // The ?? covers a 2xx whose body is JSON null, so a null never reaches the caller
                // on any success path.
                return await resp.Content.ReadFromJsonAsync<DetalleFacturaTablaDto>().ConfigureAwait(false) ?? new DetalleFacturaTablaDto();
            }
        }

        /// <summary>Vista - detalle factura con placas (por proveedor). No devuelve null.</summary>
        public async Task<DetalleFacturaTablaDto> ObtenerDetalleConPlacas(string codproveedor, int codempresa)
        {
            // A null codproveedor is sent as an empty value ("codproveedor=&codempresa=…").
            // Escaping keeps characters like & from splitting the query, so "A&B" is sent as
            // "A%26B".
            var url = $"api/detalle-factura/detalle-con-placas?codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}";
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                // Unlike GetTablaAsync, a 404 or 400 throws here instead of yielding an empty
                // table.
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<DetalleFacturaTablaDto>().ConfigureAwait(false) ?? new DetalleFacturaTablaDto();
            }
        }

        /// <summary>Vista - detalle factura con placas sin usar (por proveedor). No devuelve null.</summary>
        public async Task<DetalleFacturaTablaDto> ObtenerDetalleConPlacasSinUso(string codproveedor, int codempresa)
        {
            var url = $"api/detalle-factura/detalle-con-placas-sinuso?codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&codempresa={codempresa}";
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<DetalleFacturaTablaDto>().ConfigureAwait(false) ?? new DetalleFacturaTablaDto();
            }
        }

        /// <summary>Vista - Detalle de factura único. Filtros: proveedor, fecha1, fecha2. No devuelve null.</summary>
        public async Task<DetalleFacturaTablaDto> ObtenerDetalleConPlacasUnico(string codproveedor, string fecha1, string fecha2, int codempresa)
        {
            // All three strings are escaped separately, and a null becomes an empty value. The
            // date strings are sent as given, with no format check on this side.
            var url = $"api/detalle-factura/detalle-con-placas-unico?codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&fecha1={Uri.EscapeDataString(fecha1 ?? "")}&fecha2={Uri.EscapeDataString(fecha2 ?? "")}&codempresa={codempresa}";
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<DetalleFacturaTablaDto>().ConfigureAwait(false) ?? new DetalleFacturaTablaDto();
            }
        }

        /// <summary>Descripciones por empresa. No devuelve null.</summary>
        public async Task<System.Collections.Generic.List<DetalleFacturaDescripcionesDto>> ObtenerDescripciones(int codempresa)
        {
            var url = $"api/detalle-factura/obtener-descripciones?codempresa={codempresa}";
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A null body becomes an empty list, but a non-2xx status still throws first.
                return await resp.Content.ReadFromJsonAsync<System.Collections.Generic.List<DetalleFacturaDescripcionesDto>>().ConfigureAwait(false) ?? new System.Collections.Generic.List<DetalleFacturaDescripcionesDto>();
            }
        }

        /// <summary>
        /// Serializes input as the JSON request body. No response content is read, so success means
        /// only that the status was 2xx.
        /// </summary>
        public async Task Agregar(DetalleFacturaDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/detalle-factura/agregar", input).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Same pattern as Agregar, but posts the separate AgregarM input type to its own endpoint.
        /// </summary>
        public async Task AgregarM(DetalleFacturaAgregarMInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/detalle-factura/agregar-m", input).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Posts the same DTO type as Agregar, to the agregar-fm endpoint.
        /// </summary>
        public async Task AgregarFM(DetalleFacturaDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/detalle-factura/agregar-fm", input).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Modify is sent as a POST, like the inserts, and only the status code is checked.
        /// </summary>
        public async Task Modificar(DetalleFacturaDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/detalle-factura/modificar", input).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async System.Threading.Tasks.Task<System.Collections.Generic.List<FacturaBusquedaDto>> BuscarFacturasPorRango(int codempresa, string fecha1, string fecha2)
        {
            // codempresa comes first here, unlike the other queries, but order does not matter in
            // a query string. The fecha values are escaped, and null becomes empty.
            var url = $"api/detalle-factura/buscar-facturas-rango?codempresa={codempresa}&fecha1={Uri.EscapeDataString(fecha1 ?? "")}&fecha2={Uri.EscapeDataString(fecha2 ?? "")}";
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<System.Collections.Generic.List<FacturaBusquedaDto>>().ConfigureAwait(false) ?? new System.Collections.Generic.List<FacturaBusquedaDto>();
            }
        }

        /// <summary>
        /// Returns an empty list when the body is JSON null, and throws on any non-2xx.
        /// </summary>
        public async System.Threading.Tasks.Task<System.Collections.Generic.List<DetalleFacturaCostoDto>> ObtenerCostos(int codfactura, int codempresa)
        {
            var url = $"api/detalle-factura/obtener-costos?codfactura={codfactura}&codempresa={codempresa}";
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<System.Collections.Generic.List<DetalleFacturaCostoDto>>().ConfigureAwait(false) ?? new System.Collections.Generic.List<DetalleFacturaCostoDto>();
            }
        }

        /// <summary>
        /// Posts the whole ActualizarCostoInputDto as JSON. Nothing is read back.
        /// </summary>
        public async System.Threading.Tasks.Task ActualizarCosto(ActualizarCostoInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/detalle-factura/actualizar-costo", input).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codfactura, int codempresa)
        {
            // The keys travel in the query string and the POST body is null, so nothing is
            // serialized.
            using (var resp = await _http.PostAsync($"api/detalle-factura/eliminar?codfactura={codfactura}&codempresa={codempresa}", null).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }
    }
}
