/*
 * Answers the TienePermisoOri and TienePermisoDes yes/no checks for a user on an almacen, lists a
 * user's almacen permissions and granted almacenes for a codempresa, and adds or deletes them. It
 * does this by forwarding to the service in ServiceLocator.PermisosAlmacen. PermisosAlmacen has
 * awaitable and blocking versions of each call, converts returned lists into DataTable objects,
 * and its Agregar methods send the values of its five properties. PermisosAlmacenApiClient
 * implements the service contract with GET and POST requests to api/permisos-almacen routes,
 * escaping text values and throwing on a non-success status.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Each Async method and its blocking twin call the same service method and build the same
    /// table. The blocking ones wait with GetAwaiter().GetResult(), which rethrows the task's
    /// original exception.
    /// </summary>
    public class PermisosAlmacen
    {
        public async Task<bool> TienePermisoOriAsync(string almacen, string usuario)
        {
            return await ServiceLocator.PermisosAlmacen.TienePermisoOri(almacen, usuario).ConfigureAwait(false);
        }

        public async Task<bool> TienePermisoDesAsync(string almacen, string usuario)
        {
            return await ServiceLocator.PermisosAlmacen.TienePermisoDes(almacen, usuario).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds five columns in this order: codalmacen, nombre, Permiso, permisoDestino and
        /// permisoReportes. The order matters because Rows.Add fills columns by position. Null
        /// codalmacen or nombre become empty strings, while the three int values are copied as they
        /// come.
        /// </summary>
        public async Task<DataTable> ObtenerPermisosAsync(string usuario, int codempresa)
        {
            var list = await ServiceLocator.PermisosAlmacen.ObtenerPermisos(usuario, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("Permiso", typeof(int));
            dt.Columns.AddDedup("permisoDestino", typeof(int));
            dt.Columns.AddDedup("permisoReportes", typeof(int));
            foreach (var x in list)
                dt.Rows.Add(x.codalmacen ?? "", x.nombre ?? "", x.Permiso, x.permisoDestino, x.permisoReportes);
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Gives a one-column table named almacen with one row per returned string. A null entry is
        /// stored as an empty string, and an empty list gives zero rows.
        /// </summary>
        public async Task<DataTable> AlmacenesConcedidosAsync(string usuario, int codempresa)
        {
            var list = await ServiceLocator.PermisosAlmacen.AlmacenesConcedidos(usuario, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("almacen", typeof(string));
            foreach (var x in list)
                dt.Rows.Add(x ?? "");
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Sends the current almacen, usuario, permiso, permisoDestino and permisoReportes
        /// properties, so set them first. Null text becomes an empty string, and an int property
        /// that was never set goes out as 0.
        /// </summary>
        public async Task AgregarAsync()
        {
            await ServiceLocator.PermisosAlmacen.Agregar(new PermisosAlmacenAgregarInputDto
            {
                almacen = almacen ?? "",
                usuario = usuario ?? "",
                permiso = permiso,
                permisoDestino = permisoDestino,
                permisoReportes = permisoReportes
            }).ConfigureAwait(false);
        }

        public async Task EliminarAsync(string usuario)
        {
            await ServiceLocator.PermisosAlmacen.Eliminar(usuario).ConfigureAwait(false);
        }

        /// <summary>
        /// These are the values the Agregar methods send. The usuario parameter of Eliminar and of
        /// the query methods is separate from this property and does not change it.
        /// </summary>
        public string almacen { get; set; }
        public string usuario { get; set; }
        public int permiso { get; set; }
        public int permisoDestino { get; set; }
        public int permisoReportes { get; set; }

        public bool TienePermisoOri(string almacen, string usuario)
        {
            return ServiceLocator.PermisosAlmacen.TienePermisoOri(almacen, usuario).GetAwaiter().GetResult();
        }

        public bool TienePermisoDes(string almacen, string usuario)
        {
            return ServiceLocator.PermisosAlmacen.TienePermisoDes(almacen, usuario).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Builds the same five-column table as ObtenerPermisosAsync, filled by position in the
        /// same order.
        /// </summary>
        public DataTable ObtenerPermisos(string usuario, int codempresa)
        {
            var list = ServiceLocator.PermisosAlmacen.ObtenerPermisos(usuario, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("Permiso", typeof(int));
            dt.Columns.AddDedup("permisoDestino", typeof(int));
            dt.Columns.AddDedup("permisoReportes", typeof(int));
            foreach (var x in list)
                dt.Rows.Add(x.codalmacen ?? "", x.nombre ?? "", x.Permiso, x.permisoDestino, x.permisoReportes);
            dt.AcceptChanges();
            return dt;
        }

        public DataTable AlmacenesConcedidos(string usuario, int codempresa)
        {
            var list = ServiceLocator.PermisosAlmacen.AlmacenesConcedidos(usuario, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("almacen", typeof(string));
            foreach (var x in list)
                dt.Rows.Add(x ?? "");
            dt.AcceptChanges();
            return dt;
        }

        public void Agregar()
        {
            ServiceLocator.PermisosAlmacen.Agregar(new PermisosAlmacenAgregarInputDto
            {
                almacen = almacen ?? "",
                usuario = usuario ?? "",
                permiso = permiso,
                permisoDestino = permisoDestino,
                permisoReportes = permisoReportes
            }).GetAwaiter().GetResult();
        }

        public void Eliminar(string usuario)
        {
            ServiceLocator.PermisosAlmacen.Eliminar(usuario).GetAwaiter().GetResult();
        }
    }

    /// <summary>
    /// Every request uses the HttpClient given at construction, which is HttpFactory.Instance by
    /// default. Text query values are escaped after null is replaced with an empty string.
    /// EnsureSuccessStatusCode turns a non-2xx status into an HttpRequestException before any body
    /// is read.
    /// </summary>
    public class PermisosAlmacenApiClient : IPermisosAlmacenService
    {
        private readonly HttpClient _http;

        public PermisosAlmacenApiClient() : this(HttpFactory.Instance) { }

        public PermisosAlmacenApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<bool> TienePermisoOri(string almacen, string usuario)
        {
            // Example: almacen "01 A" and usuario "x" give tiene-ori?almacen=01%20A&usuario=x,
            // because EscapeDataString encodes the space.
            var url = "api/permisos-almacen/tiene-ori?almacen=" + Uri.EscapeDataString(almacen ?? "") + "&usuario=" + Uri.EscapeDataString(usuario ?? "");
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }

        public async Task<bool> TienePermisoDes(string almacen, string usuario)
        {
            var url = "api/permisos-almacen/tiene-des?almacen=" + Uri.EscapeDataString(almacen ?? "") + "&usuario=" + Uri.EscapeDataString(usuario ?? "");
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }

        public async Task<List<PermisosAlmacenObtenerDto>> ObtenerPermisos(string usuario, int codempresa)
        {
            // codempresa is an int and goes into the query unescaped; only usuario is escaped.
            var url = $"api/permisos-almacen/obtener-permisos?usuario={Uri.EscapeDataString(usuario ?? "")}&codempresa={codempresa}";
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A JSON null body is replaced by an empty list, so callers get zero items instead
                // of null.
                return await resp.Content.ReadFromJsonAsync<List<PermisosAlmacenObtenerDto>>().ConfigureAwait(false) ?? new List<PermisosAlmacenObtenerDto>();
            }
        }

        public async Task<List<string>> AlmacenesConcedidos(string usuario, int codempresa)
        {
            var url = $"api/permisos-almacen/almacenes-concedidos?usuario={Uri.EscapeDataString(usuario ?? "")}&codempresa={codempresa}";
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // Applies the same null-to-empty rule to the list of strings.
                return await resp.Content.ReadFromJsonAsync<List<string>>().ConfigureAwait(false) ?? new List<string>();
            }
        }

        public async Task Agregar(PermisosAlmacenAgregarInputDto input)
        {
            // Posts the DTO as JSON; only the status is checked and no body is read.
            using (var resp = await _http.PostAsJsonAsync("api/permisos-almacen/agregar", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task Eliminar(string usuario)
        {
            // Deletes by usuario alone with a body-less POST; no codempresa is part of this
            // request.
            using (var resp = await _http.PostAsync("api/permisos-almacen/eliminar?usuario=" + Uri.EscapeDataString(usuario ?? ""), null).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }
    }
}
