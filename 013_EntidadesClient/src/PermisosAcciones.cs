/*
 * Answers action-permission questions for a profile or user, and reads, adds and deletes those
 * permissions, by forwarding each call to the service held in ServiceLocator.PermisosAcciones.
 * PermisosAcciones offers each operation as an awaitable method and as a blocking method, and
 * turns returned lists and counts into DataTable objects with fixed column names. Agregar and
 * AgregarAsync read the accion and perfil properties, so those must be set first.
 * PermisosAccionesApiClient implements the service contract by sending HTTP GET and POST requests
 * to api/permisos-acciones routes, escaping text query values and throwing when the status is not
 * a success.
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
    /// Each Async method and its same-named blocking method below call the same service method and
    /// build the same table. The blocking ones wait on that task with GetAwaiter().GetResult().
    /// </summary>
    public class PermisosAcciones
    {
        public async Task<bool> TienePermisoLegacyAsync(string accion, string perfil)
        {
            return await ServiceLocator.PermisosAcciones.TienePermiso(accion, perfil).ConfigureAwait(false);
        }

        public async Task<bool> TienePermiso2Async(string accion, string usuario)
        {
            return await ServiceLocator.PermisosAcciones.TienePermiso2(accion, usuario).ConfigureAwait(false);
        }

        public async Task<DataTable> ObtenerTodasAccionesPermisosAsync(string perfil)
        {
            return BuildAccionesDt(await ServiceLocator.PermisosAcciones.ObtenerTodasAccionesPermisos(perfil).ConfigureAwait(false));
        }

        /// <summary>
        /// Builds the same table shape as the one-argument overload, but asks the service for the
        /// list restricted by codempresa.
        /// </summary>
        public async Task<DataTable> ObtenerTodasAccionesPermisosAsync(string perfil, int codempresa)
        {
            return BuildAccionesDt(await ServiceLocator.PermisosAcciones.ObtenerTodasAccionesPermisosPorEmpresa(perfil, codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Wraps the count returned by the service in a single-row table with one int column named
        /// cantreg, so a count of 3 gives one row holding 3. AcceptChanges leaves that row
        /// Unchanged rather than Added.
        /// </summary>
        public async Task<DataTable> TienePermiso_DTAsync(string accion, string perfil)
        {
            int cant = await ServiceLocator.PermisosAcciones.TienePermisoCantReg(accion, perfil).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("cantreg", typeof(int));
            dt.Rows.Add(cant);
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Builds the DTO from the accion and perfil properties, not from arguments, so set both
        /// before calling. A null property is sent as an empty string.
        /// </summary>
        public async Task AgregarAsync(int codempresa)
        {
            await ServiceLocator.PermisosAcciones.Agregar(new PermisosAccionesDto
            {
                accion = accion ?? "",
                perfil = perfil ?? "",
                codempresa = codempresa
            }).ConfigureAwait(false);
        }

        public async Task EliminarAsync(string perfil)
        {
            await ServiceLocator.PermisosAcciones.Eliminar(perfil).ConfigureAwait(false);
        }

        public async Task EliminarAsync(string perfil, int codempresa)
        {
            await ServiceLocator.PermisosAcciones.EliminarPorEmpresa(perfil, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// accion and perfil are the values Agregar and AgregarAsync send. Method parameters with
        /// the same names elsewhere in the class shadow these properties and do not change them.
        /// </summary>
        public string accion { get; set; }
        public string perfil { get; set; }
        public string formularios { get; set; }

        /// <summary>
        /// Blocks the calling thread until the service task finishes. GetResult rethrows the task's
        /// own exception rather than an AggregateException.
        /// </summary>
        public bool TienePermiso(string accion, string perfil)
        {
            return ServiceLocator.PermisosAcciones.TienePermiso(accion, perfil).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Returns the service task without awaiting it, so no extra state machine is added and any
        /// failure surfaces when the caller awaits.
        /// </summary>
        public Task<bool> TienePermisoAsync(string accion, string perfil)
        {
            return ServiceLocator.PermisosAcciones.TienePermiso(accion, perfil);
        }

        public bool TienePermiso2(string accion, string usuario)
        {
            return ServiceLocator.PermisosAcciones.TienePermiso2(accion, usuario).GetAwaiter().GetResult();
        }

        public DataTable ObtenerTodasAccionesPermisos(string perfil)
        {
            return BuildAccionesDt(ServiceLocator.PermisosAcciones.ObtenerTodasAccionesPermisos(perfil).GetAwaiter().GetResult());
        }

        public DataTable ObtenerTodasAccionesPermisos(string perfil, int codempresa)
        {
            return BuildAccionesDt(ServiceLocator.PermisosAcciones.ObtenerTodasAccionesPermisosPorEmpresa(perfil, codempresa).GetAwaiter().GetResult());
        }

        public DataTable TienePermiso_DT(string accion, string perfil)
        {
            var cant = ServiceLocator.PermisosAcciones.TienePermisoCantReg(accion, perfil).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("cantreg", typeof(int));
            dt.Rows.Add(cant);
            dt.AcceptChanges();
            return dt;
        }

        public void Agregar(int codempresa)
        {
            ServiceLocator.PermisosAcciones.Agregar(new PermisosAccionesDto
            {
                accion = accion ?? "",
                perfil = perfil ?? "",
                codempresa = codempresa
            }).GetAwaiter().GetResult();
        }

        public void Eliminar(string perfil)
        {
            ServiceLocator.PermisosAcciones.Eliminar(perfil).GetAwaiter().GetResult();
        }

        public void Eliminar(string perfil, int codempresa)
        {
            ServiceLocator.PermisosAcciones.EliminarPorEmpresa(perfil, codempresa).GetAwaiter().GetResult();
        }
        /// <summary>
        /// Copies each list item into a row of accion, documento, formularios and permiso, in the
        /// column order Rows.Add fills by position. A null text field becomes an empty string, and
        /// permiso is copied unchanged. An empty list gives a table with the four columns and no
        /// rows.
        /// </summary>
        private static DataTable BuildAccionesDt(List<PermisosAccionesListaDto> list)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("accion", typeof(string));
            dt.Columns.AddDedup("documento", typeof(string));
            dt.Columns.AddDedup("formularios", typeof(string));
            dt.Columns.AddDedup("permiso", typeof(int));
            foreach (var x in list)
                dt.Rows.Add(x.accion ?? "", x.documento ?? "", x.formularios ?? "", x.permiso);
            dt.AcceptChanges();
            return dt;
        }
    }

    /// <summary>
    /// Each method builds a relative URL, sends it with the stored HttpClient and, after
    /// EnsureSuccessStatusCode, reads the JSON body. Relative paths resolve against the client's
    /// BaseAddress.
    /// </summary>
    public class PermisosAccionesApiClient : IPermisosAccionesService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// Uses the HttpClient from HttpFactory.Instance. The second constructor lets a caller pass
        /// its own client and rejects null.
        /// </summary>
        public PermisosAccionesApiClient() : this(HttpFactory.Instance) { }

        public PermisosAccionesApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<bool> TienePermiso(string accion, string perfil)
        {
            // Uri.EscapeDataString throws on null, hence the ?? "". Escaping keeps a value such as
            // A&B from splitting the query, because it is sent as A%26B.
            var url = "api/permisos-acciones/tiene-permiso?accion=" + Uri.EscapeDataString(accion ?? "") + "&perfil=" + Uri.EscapeDataString(perfil ?? "");
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A body that is not a JSON boolean makes ReadFromJsonAsync throw.
                return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }

        public async Task<bool> TienePermiso2(string accion, string usuario)
        {
            var url = "api/permisos-acciones/tiene-permiso2?accion=" + Uri.EscapeDataString(accion ?? "") + "&usuario=" + Uri.EscapeDataString(usuario ?? "");
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }

        public async Task<List<PermisosAccionesListaDto>> ObtenerTodasAccionesPermisos(string perfil)
        {
            var url = "api/permisos-acciones/obtener-todas-acciones-permisos?perfil=" + Uri.EscapeDataString(perfil ?? "");
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A JSON null body deserializes to null, so it is replaced by an empty list and
                // callers never receive null.
                return await resp.Content.ReadFromJsonAsync<List<PermisosAccionesListaDto>>().ConfigureAwait(false) ?? new List<PermisosAccionesListaDto>();
            }
        }

        public async Task<List<PermisosAccionesListaDto>> ObtenerTodasAccionesPermisosPorEmpresa(string perfil, int codempresa)
        {
            // codempresa is an int, so it is inserted without escaping. Only perfil needs
            // EscapeDataString.
            var url = $"api/permisos-acciones/obtener-todas-acciones-permisos-por-empresa?perfil={Uri.EscapeDataString(perfil ?? "")}&codempresa={codempresa}";
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<List<PermisosAccionesListaDto>>().ConfigureAwait(false) ?? new List<PermisosAccionesListaDto>();
            }
        }

        public async Task<int> TienePermisoCantReg(string accion, string perfil)
        {
            var url = "api/permisos-acciones/tiene-permiso-cant-reg?accion=" + Uri.EscapeDataString(accion ?? "") + "&perfil=" + Uri.EscapeDataString(perfil ?? "");
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            }
        }

        public async Task Agregar(PermisosAccionesDto input)
        {
            // The DTO is serialized as the JSON request body. No response content is read; only
            // the status is checked.
            using (var resp = await _http.PostAsJsonAsync("api/permisos-acciones/agregar", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task Eliminar(string perfil)
        {
            // This delete is a POST with no body. perfil travels only in the query string, escaped
            // the same way as in the GET routes.
            using (var resp = await _http.PostAsync("api/permisos-acciones/eliminar?perfil=" + Uri.EscapeDataString(perfil ?? ""), null).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task EliminarPorEmpresa(string perfil, int codempresa)
        {
            var url = $"api/permisos-acciones/eliminar-por-empresa?perfil={Uri.EscapeDataString(perfil ?? "")}&codempresa={codempresa}";
            using (var resp = await _http.PostAsync(url, null).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }
    }
}
