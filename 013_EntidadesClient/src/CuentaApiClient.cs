/*
 * Implements the account service by issuing HTTP calls through one shared `HttpClient`. Each
 * public method builds a relative `api/cuenta/...` path, appends the company code as a query
 * string when it reads, and hands off to one of three helpers. `GetList` and `GetTabla` turn 404
 * and 400 responses into empty results and throw on other failures. `Post` sends the DTO as JSON
 * and throws on any non-success status.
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
    public class CuentaApiClient : ICuentaService
    {
        /// <summary>
        /// Shared by every request. The relative paths below only resolve if this client has a
        /// `BaseAddress`, because `HttpClient` rejects relative URIs without one.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// Chains to the other constructor, so the null check there also covers
        /// `HttpFactory.Instance`.
        /// </summary>
        public CuentaApiClient() : this(HttpFactory.Instance) { }
        /// <summary>
        /// Rejects a null client at construction, so the error surfaces before any request is
        /// attempted.
        /// </summary>
        public CuentaApiClient(HttpClient http)
            => _http = http ?? throw new ArgumentNullException(nameof(http));

        /// <summary>
        /// The company code is an `int` interpolated straight into the query, so it needs no
        /// escaping; for example, -1 becomes `codempresa=-1`.
        /// </summary>
        public Task<List<CuentaTipoArticuloDto>> ObtenerTipoArticulo(int codempresa)
            => GetList<CuentaTipoArticuloDto>($"api/cuenta/tipo-articulo?codempresa={codempresa}");

        public Task<List<CuentaTipoArticuloMPDto>> ObtenerTipoArticulo_MP(int codempresa)
            => GetList<CuentaTipoArticuloMPDto>($"api/cuenta/tipo-articulo-mp?codempresa={codempresa}");

        public Task<List<CuentaTipoArticuloCuentaDto>> ObtenerTipoArticuloCuenta(int codempresa)
            => GetList<CuentaTipoArticuloCuentaDto>($"api/cuenta/tipo-articulo-cuenta?codempresa={codempresa}");

        /// <summary>
        /// Shares its DTO type with `ObtenerTipoArticuloCuenta` but calls the
        /// `tipo-articulo-compra` route instead.
        /// </summary>
        public Task<List<CuentaTipoArticuloCuentaDto>> ObtenerTipoArticuloCuentaCompra(int codempresa)
            => GetList<CuentaTipoArticuloCuentaDto>($"api/cuenta/tipo-articulo-compra?codempresa={codempresa}");

        public Task<List<CuentaAuxiliarDto>> CuentasAuxiliares(int codempresa)
            => GetList<CuentaAuxiliarDto>($"api/cuenta/auxiliares?codempresa={codempresa}");

        // Tablas (GalvefenTablaDto)
        public Task<GalvefenTablaDto> ObtenerTodosCuentaBancariaCuenta(int codempresa)
            => GetTabla($"api/cuenta/todos-cuentabancaria-cuenta?codempresa={codempresa}");

        /// <summary>
        /// Like every table read, it returns an empty `GalvefenTablaDto`, not null, when the server
        /// answers 404 or 400.
        /// </summary>
        public Task<GalvefenTablaDto> ObtenerTodosCajaCuenta(int codempresa)
            => GetTabla($"api/cuenta/todos-caja-cuenta?codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerTodosClienteCuenta(int codempresa)
            => GetTabla($"api/cuenta/todos-cliente-cuenta?codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerTodosDocumentoCuenta(int codempresa)
            => GetTabla($"api/cuenta/todos-documento-cuenta?codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerTodosConceptosRetencionesCuenta(int codempresa)
            => GetTabla($"api/cuenta/todos-conceptos-retenciones?codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerTodosImpuestoCuenta(int codempresa)
            => GetTabla($"api/cuenta/todos-impuesto-cuenta?codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerTodosProveedorCuenta(int codempresa)
            => GetTabla($"api/cuenta/todos-proveedor-cuenta?codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerTodosTipoAjusteCuenta(int codempresa)
            => GetTabla($"api/cuenta/todos-tipoajuste-cuenta?codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerTodosTipoArticuloCuenta(int codempresa)
        => GetTabla($"api/cuenta/todos-tipoarticulo-cuenta?codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerCuentasGenerales(int codempresa)
        => GetTabla($"api/cuenta/cuentas-generales?codempresa={codempresa}");

        public Task<GalvefenTablaDto> CuentasExportacionImportacion(int codempresa)
        => GetTabla($"api/cuenta/exportacion-importacion?codempresa={codempresa}");


        // Updates
        public Task ActualizarBancoCuenta(CuentaActualizarBancoDto dto)
            => Post("api/cuenta/actualizar-banco-cuenta", dto);

        /// <summary>
        /// Update methods return no data; a failed status surfaces as an exception from the awaited
        /// task.
        /// </summary>
        public Task ActualizarCajaCuenta(CuentaActualizarCajaDto dto)
            => Post("api/cuenta/actualizar-caja-cuenta", dto);

        public Task ActualizarClienteCuenta(CuentaActualizarClienteDto dto)
            => Post("api/cuenta/actualizar-cliente-cuenta", dto);

        public Task ActualizarDocumentoCuenta(CuentaActualizarDocumentoDto dto)
            => Post("api/cuenta/actualizar-documento-cuenta", dto);

        /// <summary>
        /// The route is `actualizar-concepto-cuenta`, not a name derived from the method, so match
        /// on the path when pairing it with the server.
        /// </summary>
        public Task ActualizarConceptoRetencionesCuenta(CuentaActualizarConceptoDto dto)
            => Post("api/cuenta/actualizar-concepto-cuenta", dto);

        public Task ActualizarImpuestoCuenta(CuentaActualizarImpuestoDto dto)
            => Post("api/cuenta/actualizar-impuesto-cuenta", dto);

        public Task ActualizarProveedorCuenta(CuentaActualizarProveedorDto dto)
            => Post("api/cuenta/actualizar-proveedor-cuenta", dto);

        public Task ActualizarTipoAjusteCuenta(CuentaActualizarTipoAjusteDto dto)
            => Post("api/cuenta/actualizar-tipoajuste-cuenta", dto);

		public Task ActualizarTipoArticulo(CuentaActualizarTipoArticuloDto dto)
			=> Post("api/cuenta/actualizar-tipoarticulo", dto);

        public Task ActualizarGenerales(CuentaActualizarGeneralesDto dto)
            => Post("api/cuenta/actualizar-generales", dto);


        // Helpers
        private async Task<List<T>> GetList<T>(string url)
        {
            // The `using` keeps the response alive until its body has been read and disposes it
            // afterwards. `ConfigureAwait(false)` avoids resuming on a captured synchronization
            // context.
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            // A 404 or 400 becomes an empty list, so callers cannot tell a rejected or unknown
            // company code from one with no rows.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return new List<T>();
            // Any other non-2xx status, such as 500, throws `HttpRequestException` here, before
            // deserialization is attempted.
            resp.EnsureSuccessStatusCode();
            // A body of JSON `null` deserializes to null and is replaced with an empty list, so
            // this helper never returns null.
            return await resp.Content.ReadFromJsonAsync<List<T>>().ConfigureAwait(false)
                   ?? new List<T>();
        }

        /// <summary>
        /// Follows the same status and null rules as `GetList`, but yields a single table object
        /// instead of a list.
        /// </summary>
        private async Task<GalvefenTablaDto> GetTabla(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return new GalvefenTablaDto();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false)
                   ?? new GalvefenTablaDto();
        }

        /// <summary>
        /// Serializes the body as JSON and never reads the response content.
        /// </summary>
        private async Task Post<T>(string url, T body)
        {
            using var resp = await _http.PostAsJsonAsync(url, body).ConfigureAwait(false);
            // Unlike the reads, 404 and 400 are not forgiven here; every non-2xx status throws.
            resp.EnsureSuccessStatusCode();
        }
    }
}
