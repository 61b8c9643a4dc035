/*
 * Client for the search, selector and catalog endpoints under api/{entidad}/. The entity segment
 * is fixed at construction, and Ruta builds paths from it. Text searches are checked locally
 * against MinimoCaracteres, and a term that is too short returns a result with TerminoCorto set,
 * without any request. Bulk code lookups are trimmed, deduplicated and sent in batches of
 * MaximoSemillas. The full-listing and export methods map 403 to UnauthorizedAccessException. The
 * Proveedor* methods always call api/proveedor paths, whatever entity was chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class BusquedaTercerosApiClient
    {
        /// <summary>
        /// Minimum trimmed length of a search term; BuscarAsync requires it always, while the
        /// catalog searches also accept an empty term.
        /// </summary>
        public const int MinimoCaracteres = 3;
        /// <summary>
        /// Maximum number of codes sent in one selector-items request.
        /// </summary>
        public const int MaximoSemillas = 100;

        private readonly HttpClient _http;
        /// <summary>
        /// Trimmed, lower-cased entity used as the second path segment.
        /// </summary>
        private readonly string _entidad;

        public BusquedaTercerosApiClient(string entidad = "cliente")
            : this(HttpFactory.Instance, entidad)
        {
        }

        public BusquedaTercerosApiClient(HttpClient http, string entidad = "cliente")
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
            // Blank input becomes "cliente", and " Proveedor " becomes "proveedor". Other values
            // are not checked against known names and are placed in the path unescaped.
            _entidad = string.IsNullOrWhiteSpace(entidad) ? "cliente" : entidad.Trim().ToLowerInvariant();
        }

        /// <summary>
        /// The factory methods all use the shared HttpFactory.Instance client.
        /// </summary>
        public static BusquedaTercerosApiClient Clientes()
            => new BusquedaTercerosApiClient("cliente");

        public static BusquedaTercerosApiClient Proveedores()
            => new BusquedaTercerosApiClient("proveedor");

        public static BusquedaTercerosApiClient Terceros()
            => new BusquedaTercerosApiClient("terceros");

        /// <summary>
        /// With entity "proveedor", Ruta("buscar-selector") gives "api/proveedor/buscar-selector".
        /// </summary>
        private string Ruta(string accion) => "api/" + _entidad + "/" + accion;

        /// <summary>
        /// Busqueda acotada (min 3 caracteres) para popups/autocompletar. Entidad por defecto: cliente.
        /// </summary>
        public async Task<TerceroSelectorResultDto> BuscarAsync(int codempresa, string texto, string variante = "general", CancellationToken ct = default)
        {
            var limpio = (texto ?? "").Trim();
            // Null counts as empty. For example, "ab " trims to length 2, which is below 3, so no
            // HTTP call is made.
            if (limpio.Length < MinimoCaracteres)
                return new TerceroSelectorResultDto { TerminoCorto = true };

            var url = Ruta("buscar-selector")
                + "?codempresa=" + codempresa
                + "&texto=" + Uri.EscapeDataString(limpio)
                + "&variante=" + Uri.EscapeDataString(variante ?? "general");
            using var resp = await _http.GetAsync(url, ct).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Non-success statuses throw; a JSON null body becomes an empty result without
            // TerminoCorto set.
            return await resp.Content.ReadFromJsonAsync<TerceroSelectorResultDto>(cancellationToken: ct).ConfigureAwait(false)
                   ?? new TerceroSelectorResultDto();
        }

        /// <summary>Item del selector por codigo exacto.</summary>
        public async Task<TerceroSelectorItemDto> SelectorItemAsync(int codempresa, string codigo, string variante = "general", CancellationToken ct = default)
        {
            var codigoLimpio = (codigo ?? "").Trim();
            // A blank code returns null without a request.
            if (codigoLimpio.Length == 0)
                return null;

            var url = Ruta("selector-item")
                + "?codempresa=" + codempresa
                + "&codigo=" + Uri.EscapeDataString(codigoLimpio)
                + "&variante=" + Uri.EscapeDataString(variante ?? "general");
            using var resp = await _http.GetAsync(url, ct).ConfigureAwait(false);
            // Only 404 means "not found" here; other failures throw.
            if (resp.StatusCode == HttpStatusCode.NotFound)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<TerceroSelectorItemDto>(cancellationToken: ct).ConfigureAwait(false);
        }

        /// <summary>Items del selector por lista de codigos, en lotes.</summary>
        public async Task<List<TerceroSelectorItemDto>> SelectorItemsAsync(int codempresa, IEnumerable<string> codigos, string variante = "general", CancellationToken ct = default)
        {
            // Trims each code, drops blanks and removes case-insensitive duplicates, keeping the
            // first spelling. For example, ["A1", " a1", "", null, "B2"] becomes ["A1", "B2"].
            var unicos = (codigos ?? Enumerable.Empty<string>())
                .Select(x => (x ?? "").Trim())
                .Where(x => x.Length > 0)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();

            var res = new List<TerceroSelectorItemDto>();
            // 250 codes produce requests of 100, 100 and 50; an empty list sends no request and
            // returns an empty list.
            for (int i = 0; i < unicos.Count; i += MaximoSemillas)
            {
                // Each code is escaped on its own and the codes are joined with literal commas, so
                // a comma inside a code travels as %2C and cannot split it.
                var lote = string.Join(",", unicos.Skip(i).Take(MaximoSemillas).Select(Uri.EscapeDataString));
                var url = Ruta("selector-items")
                    + "?codempresa=" + codempresa
                    + "&codigos=" + lote
                    + "&variante=" + Uri.EscapeDataString(variante ?? "general");
                using (var resp = await _http.GetAsync(url, ct).ConfigureAwait(false))
                {
                    resp.EnsureSuccessStatusCode();
                    var parte = await resp.Content.ReadFromJsonAsync<List<TerceroSelectorItemDto>>(cancellationToken: ct).ConfigureAwait(false);
                    // Results are appended in batch order, and a null batch body adds nothing. A
                    // failing batch throws, and items already gathered are not returned.
                    if (parte != null) res.AddRange(parte);
                }
            }
            return res;
        }

        /// <summary>Busqueda del catalogo de la entidad.</summary>
        public async Task<ClienteCatalogoResultDto> CatalogoBuscarAsync(int codempresa, string texto, string campo = "todos", CancellationToken ct = default)
        {
            var limpio = (texto ?? "").Trim();
            // An empty term is allowed and sent as-is; only terms of 1 or 2 characters are
            // rejected locally.
            if (limpio.Length > 0 && limpio.Length < MinimoCaracteres)
                return new ClienteCatalogoResultDto { TerminoCorto = true };

            var url = Ruta("catalogo-buscar")
                + "?codempresa=" + codempresa
                + "&texto=" + Uri.EscapeDataString(limpio)
                + "&campo=" + Uri.EscapeDataString(campo ?? "todos");
            using var resp = await _http.GetAsync(url, ct).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ClienteCatalogoResultDto>(cancellationToken: ct).ConfigureAwait(false)
                   ?? new ClienteCatalogoResultDto();
        }

        /// <summary>Listado completo paginado (solo administradores).</summary>
        public async Task<ClientePaginadoResultDto> CatalogoCompletoAsync(int codempresa, int pagina)
        {
            var url = Ruta("catalogo-completo")
                + "?codempresa=" + codempresa
                + "&pagina=" + pagina;
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            // A 403 is turned into UnauthorizedAccessException before EnsureSuccessStatusCode, so
            // callers can tell a permission denial apart from other HTTP failures.
            if (resp.StatusCode == HttpStatusCode.Forbidden)
                throw new System.UnauthorizedAccessException("El listado completo es solo para el perfil Administradores.");
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ClientePaginadoResultDto>().ConfigureAwait(false)
                   ?? new ClientePaginadoResultDto();
        }

        /// <summary>Busqueda del catalogo de proveedores.</summary>
        public async Task<ProveedorCatalogoResultDto> ProveedorCatalogoBuscarAsync(int codempresa, string texto, string campo = "todos", CancellationToken ct = default)
        {
            var limpio = (texto ?? "").Trim();
            if (limpio.Length > 0 && limpio.Length < MinimoCaracteres)
                return new ProveedorCatalogoResultDto { TerminoCorto = true };

            // The proveedor path is fixed and does not depend on the entity chosen at
            // construction.
            var url = "api/proveedor/catalogo-buscar"
                + "?codempresa=" + codempresa
                + "&texto=" + Uri.EscapeDataString(limpio)
                + "&campo=" + Uri.EscapeDataString(campo ?? "todos");
            using var resp = await _http.GetAsync(url, ct).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ProveedorCatalogoResultDto>(cancellationToken: ct).ConfigureAwait(false)
                   ?? new ProveedorCatalogoResultDto();
        }

        /// <summary>Listado completo paginado de proveedores (solo administradores).</summary>
        public async Task<ProveedorPaginadoResultDto> ProveedorCatalogoCompletoAsync(int codempresa, int pagina)
        {
            // Same 403 handling as CatalogoCompletoAsync, but always against the proveedor
            // catalog.
            var url = "api/proveedor/catalogo-completo?codempresa=" + codempresa + "&pagina=" + pagina;
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.Forbidden)
                throw new System.UnauthorizedAccessException("El listado completo es solo para el perfil Administradores.");
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ProveedorPaginadoResultDto>().ConfigureAwait(false)
                   ?? new ProveedorPaginadoResultDto();
        }

        /// <summary>Tabla para exportacion del catalogo de proveedores (solo administradores).</summary>
        public async Task<ProveedorTablaDto> ProveedorCatalogoExportarAsync(int codempresa)
        {
            // Export of the proveedor table; a 403 throws UnauthorizedAccessException and a null
            // body becomes an empty ProveedorTablaDto.
            var url = "api/proveedor/catalogo-exportar?codempresa=" + codempresa;
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.Forbidden)
                throw new System.UnauthorizedAccessException("La exportacion es solo para el perfil Administradores.");
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ProveedorTablaDto>().ConfigureAwait(false)
                   ?? new ProveedorTablaDto();
        }

        /// <summary>Filas para exportacion del catalogo de la entidad (solo administradores).</summary>
        public async Task<List<ClienteGridDevDto>> CatalogoExportarAsync(int codempresa)
        {
            // Follows the configured entity path, but the rows are always decoded as
            // ClienteGridDevDto.
            var url = Ruta("catalogo-exportar") + "?codempresa=" + codempresa;
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.Forbidden)
                throw new System.UnauthorizedAccessException("La exportacion es solo para el perfil Administradores.");
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<ClienteGridDevDto>>().ConfigureAwait(false)
                   ?? new List<ClienteGridDevDto>();
        }
    }
}
