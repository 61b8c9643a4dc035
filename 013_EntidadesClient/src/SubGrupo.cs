/*
 * Wraps a remote sub-group service so callers can work with sub-group records through awaitable
 * methods or through blocking methods with the same names minus the Async suffix. Every operation
 * goes through ServiceLocator.SubGrupo. SubGrupoApiClient is an ISubGrupoService that turns each
 * call into an HTTP request under api/sub-grupo and reads a JSON reply. List results are reshaped
 * into DataTable objects with fixed string columns. A SubGrupo also holds one record's state,
 * filled by the blocking constructor or by CreateAsync. Agregar and Modificar send whatever the
 * four properties hold at the moment of the call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Entidad Sub Grupo: run-time llama a la API (por servicios). Soporta new SubGrupo(codsubgrupo, codempresa) y métodos con parámetros.
    /// </summary>
    public class SubGrupo
    {
        /// <summary>
        /// Each method in the asynchronous family awaits the matching ServiceLocator.SubGrupo call
        /// and returns its value unchanged, except the list methods, which convert the result to a
        /// DataTable. ConfigureAwait(false) lets the continuation run without returning to the
        /// caller's synchronization context.
        /// </summary>
        public async Task<int> CantRegAsync(int codempresa)
        {
            return await ServiceLocator.SubGrupo.CantReg(codempresa).ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegAsync(string codsubgrupo, int codempresa)
        {
            return await ServiceLocator.SubGrupo.ExisteReg(codsubgrupo, codempresa).ConfigureAwait(false);
        }

        public async Task<bool> ExisteReg2Async(string codgrupo, string codsubgrupo, int codempresa)
        {
            return await ServiceLocator.SubGrupo.ExisteReg2(codgrupo, codsubgrupo, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// The check is scoped by codgrupo as well as codempresa, so the same description can be
        /// tested within one group.
        /// </summary>
        public async Task<bool> ExisteRegDescriAsync(string codgrupo, string descripcion, int codempresa)
        {
            return await ServiceLocator.SubGrupo.ExisteRegDescri(codgrupo, descripcion, codempresa).ConfigureAwait(false);
        }

        public async Task<bool> ExistenMovimientosAsync(string codsubgrupo, int codempresa)
        {
            return await ServiceLocator.SubGrupo.ExistenMovimientos(codsubgrupo, codempresa).ConfigureAwait(false);
        }

        public async Task<string> ObtCodigoAsync(string descripcion, int codempresa)
        {
            return await ServiceLocator.SubGrupo.ObtCodigo(descripcion, codempresa).ConfigureAwait(false);
        }

        public async Task<string> ObtenerUltnumAsync(int codempresa)
        {
            return await ServiceLocator.SubGrupo.ObtenerUltnum(codempresa).ConfigureAwait(false);
        }

        public async Task<string> ObtenerUltnumAsync(int codempresa, string codgrupo)
        {
            return await ServiceLocator.SubGrupo.ObtenerUltnum(codempresa).ConfigureAwait(false);
        }

        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            // SubGrupoApiClient replaces a null JSON body with an empty list. When it is the
            // service, an empty result yields a table with its columns and no rows.
            var list = await ServiceLocator.SubGrupo.ObtenerTodos(codempresa).ConfigureAwait(false);
            var table = new DataTable();
            // Column order must match the order of values passed to Rows.Add below, because
            // Rows.Add(params object[]) assigns values by position.
            table.Columns.AddDedup("codsubgrupo", typeof(string));
            table.Columns.AddDedup("codgrupo", typeof(string));
            table.Columns.AddDedup("descripcion", typeof(string));
            table.Columns.AddDedup("descripcionsubgrupo", typeof(string));
            // Null DTO fields become empty strings, so no cell holds DBNull. For example, a row
            // whose descripcionsubgrupo is null is stored with an empty string in that column.
            foreach (var r in list)
                table.Rows.Add(r.codsubgrupo ?? "", r.codgrupo ?? "", r.descripcion ?? "", r.descripcionsubgrupo ?? "");
            // AcceptChanges marks every added row Unchanged, so the returned table reports no
            // pending inserts through RowState or GetChanges.
            table.AcceptChanges();
            return table;
        }

        public async Task<DataTable> CboSubGrupoAsync(int codempresa)
        {
            // Combo-box data has two columns, Codigo and Nombre, in the same positional order as
            // the Rows.Add call.
            var list = await ServiceLocator.SubGrupo.CboSubGrupo(codempresa).ConfigureAwait(false);
            var table = new DataTable();
            table.Columns.AddDedup("Codigo", typeof(string));
            table.Columns.AddDedup("Nombre", typeof(string));
            foreach (var r in list)
                table.Rows.Add(r.Codigo ?? "", r.Nombre ?? "");
            table.AcceptChanges();
            return table;
        }

        public async Task<DataTable> CboSubGrupoUnicoAsync(string codgrupo, int codempresa)
        {
            // Builds the same Codigo/Nombre shape as CboSubGrupoAsync, but the service call also
            // receives codgrupo.
            var list = await ServiceLocator.SubGrupo.CboSubGrupoUnico(codgrupo, codempresa).ConfigureAwait(false);
            var table = new DataTable();
            table.Columns.AddDedup("Codigo", typeof(string));
            table.Columns.AddDedup("Nombre", typeof(string));
            foreach (var r in list)
                table.Rows.Add(r.Codigo ?? "", r.Nombre ?? "");
            table.AcceptChanges();
            return table;
        }

        public async Task<DataTable> ObtenerTodosGrupoAsync(string codgrupo, int codempresa)
        {
            // Uses the same four-column layout as ObtenerTodosAsync, with codgrupo passed along to
            // the service.
            var list = await ServiceLocator.SubGrupo.ObtenerTodosGrupo(codgrupo, codempresa).ConfigureAwait(false);
            var table = new DataTable();
            table.Columns.AddDedup("codsubgrupo", typeof(string));
            table.Columns.AddDedup("codgrupo", typeof(string));
            table.Columns.AddDedup("descripcion", typeof(string));
            table.Columns.AddDedup("descripcionsubgrupo", typeof(string));
            foreach (var r in list)
                table.Rows.Add(r.codsubgrupo ?? "", r.codgrupo ?? "", r.descripcion ?? "", r.descripcionsubgrupo ?? "");
            table.AcceptChanges();
            return table;
        }

        public async Task AgregarAsync()
        {
            // Builds the DTO from the current instance properties, sending empty strings for null
            // text fields and codempresa as stored. The properties should therefore be set by a
            // constructor, by CreateAsync or by hand before this is called.
            await ServiceLocator.SubGrupo.Agregar(new SubGrupoDto
            {
                codsubgrupo = codsubgrupo ?? "",
                codgrupo = codgrupo ?? "",
                descripcion = descripcion ?? "",
                codempresa = codempresa
            }).ConfigureAwait(false);
        }

        public async Task ModificarAsync()
        {
            // Sends the same four-field snapshot as AgregarAsync, but to the modify operation,
            // using the values the properties hold at call time.
            await ServiceLocator.SubGrupo.Modificar(new SubGrupoDto
            {
                codsubgrupo = codsubgrupo ?? "",
                codgrupo = codgrupo ?? "",
                descripcion = descripcion ?? "",
                codempresa = codempresa
            }).ConfigureAwait(false);
        }

        public async Task EliminarAsync(string codsubgrupo, int codempresa)
        {
            // Uses only the arguments, not the instance properties, so the record chosen does not
            // depend on what this instance holds.
            await ServiceLocator.SubGrupo.Eliminar(codsubgrupo, codempresa).ConfigureAwait(false);
        }

        public async Task<DataTable> BuscarAsync(int codempresa, string? codigo, string? nombre, bool descripcionContiene)
        {
            // codigo and nombre are passed through without null replacement, unlike the text
            // parameters of the other methods. descripcionContiene is copied as given.
            var list = await ServiceLocator.SubGrupo.Buscar(new SubGrupoBuscarInputDto
            {
                codempresa = codempresa,
                codigo = codigo,
                nombre = nombre,
                descripcionContiene = descripcionContiene
            }).ConfigureAwait(false);
            var table = new DataTable();
            table.Columns.AddDedup("codsubgrupo", typeof(string));
            table.Columns.AddDedup("codgrupo", typeof(string));
            table.Columns.AddDedup("descripcion", typeof(string));
            table.Columns.AddDedup("descripcionsubgrupo", typeof(string));
            foreach (var r in list)
                table.Rows.Add(r.codsubgrupo ?? "", r.codgrupo ?? "", r.descripcion ?? "", r.descripcionsubgrupo ?? "");
            table.AcceptChanges();
            return table;
        }

        /// <summary>Carga desde API.</summary>
        private async Task InitializeFromApiAsync(string codsubgrupo, int codempresa)
        {
            // Top1 yields null when no record is returned; SubGrupoApiClient maps 404 and 400
            // responses to null.
            var dto = await ServiceLocator.SubGrupo.Top1(codsubgrupo, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                codgrupo = dto.codgrupo ?? "";
                // The stored code is the argument, not a value read from the DTO. codgrupo,
                // descripcion and codempresa come from the response.
                this.codsubgrupo = codsubgrupo;
                descripcion = dto.descripcion ?? "";
                this.codempresa = dto.codempresa;
            }
            else
            {
                // When nothing is found, every property is reset. Empty strings and codempresa 0
                // mark an instance that loaded nothing.
                codgrupo = "";
                this.codsubgrupo = "";
                descripcion = "";
                this.codempresa = 0;
            }
        }

        /// <summary>Crea una entidad desde la API (constructor async).</summary>
        public static async Task<SubGrupo> CreateAsync(string codsubgrupo, int codempresa)
        {
            // The parameterless constructor avoids the blocking lookup done by the two-argument
            // constructor; the load happens afterwards under await.
            var instance = new SubGrupo();
            await instance.InitializeFromApiAsync(codsubgrupo, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// These properties are the record state read by AgregarAsync/Agregar and
        /// ModificarAsync/Modificar. They are nullable, and null is sent as an empty string.
        /// </summary>
        public string? codsubgrupo { get; set; }
        public string? codgrupo { get; set; }
        public string? descripcion { get; set; }
        public int codempresa { get; set; }

        /// <summary>
        /// Leaves every property at its default, with null strings and codempresa 0, and makes no
        /// service call.
        /// </summary>
        public SubGrupo() { }

        public SubGrupo(string codsubgrupo, int codempresa)
        {
            // Blocks the calling thread until Top1 finishes, and GetResult rethrows the original
            // exception rather than an AggregateException. Result handling mirrors
            // InitializeFromApiAsync: a response with codempresa 5 sets codempresa to 5, while a
            // null result leaves it at 0.
            var dto = ServiceLocator.SubGrupo.Top1(codsubgrupo, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                codgrupo = dto.codgrupo ?? "";
                this.codsubgrupo = codsubgrupo;
                descripcion = dto.descripcion ?? "";
                this.codempresa = dto.codempresa;
            }
            else
            {
                codgrupo = "";
                this.codsubgrupo = "";
                descripcion = "";
                this.codempresa = 0;
            }
        }

        /// <summary>
        /// Each method in the blocking family calls the same service operation as its Async
        /// counterpart and waits with GetAwaiter().GetResult(). Failures such as
        /// HttpRequestException therefore surface directly to the caller.
        /// </summary>
        public int CantReg(int codempresa)
        {
            return ServiceLocator.SubGrupo.CantReg(codempresa).GetAwaiter().GetResult();
        }

        public bool ExisteReg(string codsubgrupo, int codempresa)
        {
            return ServiceLocator.SubGrupo.ExisteReg(codsubgrupo, codempresa).GetAwaiter().GetResult();
        }

        public bool ExisteReg2(string codgrupo, string codsubgrupo, int codempresa)
        {
            return ServiceLocator.SubGrupo.ExisteReg2(codgrupo, codsubgrupo, codempresa).GetAwaiter().GetResult();
        }

        public bool ExisteRegDescri(string codgrupo, string descripcion, int codempresa)
        {
            return ServiceLocator.SubGrupo.ExisteRegDescri(codgrupo, descripcion, codempresa).GetAwaiter().GetResult();
        }

        public bool ExistenMovimientos(string codsubgrupo, int codempresa)
        {
            return ServiceLocator.SubGrupo.ExistenMovimientos(codsubgrupo, codempresa).GetAwaiter().GetResult();
        }

        public string ObtCodigo(string descripcion, int codempresa)
        {
            return ServiceLocator.SubGrupo.ObtCodigo(descripcion, codempresa).GetAwaiter().GetResult();
        }

        public string ObtenerUltnum(int codempresa)
        {
            return ServiceLocator.SubGrupo.ObtenerUltnum(codempresa).GetAwaiter().GetResult();
        }

        public string ObtenerUltnum(int codempresa, string codgrupo)
        {
            return ServiceLocator.SubGrupo.ObtenerUltnum(codempresa).GetAwaiter().GetResult();
        }

        public DataTable ObtenerTodos(int codempresa)
        {
            // Builds the same four-column table as ObtenerTodosAsync after blocking on the service
            // call, including the empty-string replacement and AcceptChanges.
            var list = ServiceLocator.SubGrupo.ObtenerTodos(codempresa).GetAwaiter().GetResult();
            var table = new DataTable();
            table.Columns.AddDedup("codsubgrupo", typeof(string));
            table.Columns.AddDedup("codgrupo", typeof(string));
            table.Columns.AddDedup("descripcion", typeof(string));
            table.Columns.AddDedup("descripcionsubgrupo", typeof(string));
            foreach (var r in list)
                table.Rows.Add(r.codsubgrupo ?? "", r.codgrupo ?? "", r.descripcion ?? "", r.descripcionsubgrupo ?? "");
            table.AcceptChanges();
            return table;
        }

        public DataTable CboSubGrupo(int codempresa)
        {
            // This is the blocking counterpart of CboSubGrupoAsync, producing the same
            // Codigo/Nombre columns.
            var list = ServiceLocator.SubGrupo.CboSubGrupo(codempresa).GetAwaiter().GetResult();
            var table = new DataTable();
            table.Columns.AddDedup("Codigo", typeof(string));
            table.Columns.AddDedup("Nombre", typeof(string));
            foreach (var r in list)
                table.Rows.Add(r.Codigo ?? "", r.Nombre ?? "");
            table.AcceptChanges();
            return table;
        }

        public DataTable CboSubGrupoUnico(string codgrupo, int codempresa)
        {
            var list = ServiceLocator.SubGrupo.CboSubGrupoUnico(codgrupo, codempresa).GetAwaiter().GetResult();
            var table = new DataTable();
            table.Columns.AddDedup("Codigo", typeof(string));
            table.Columns.AddDedup("Nombre", typeof(string));
            foreach (var r in list)
                table.Rows.Add(r.Codigo ?? "", r.Nombre ?? "");
            table.AcceptChanges();
            return table;
        }

        public DataTable ObtenerTodosGrupo(string codgrupo, int codempresa)
        {
            // This is the blocking counterpart of ObtenerTodosGrupoAsync, with codgrupo forwarded
            // to the service.
            var list = ServiceLocator.SubGrupo.ObtenerTodosGrupo(codgrupo, codempresa).GetAwaiter().GetResult();
            var table = new DataTable();
            table.Columns.AddDedup("codsubgrupo", typeof(string));
            table.Columns.AddDedup("codgrupo", typeof(string));
            table.Columns.AddDedup("descripcion", typeof(string));
            table.Columns.AddDedup("descripcionsubgrupo", typeof(string));
            foreach (var r in list)
                table.Rows.Add(r.codsubgrupo ?? "", r.codgrupo ?? "", r.descripcion ?? "", r.descripcionsubgrupo ?? "");
            table.AcceptChanges();
            return table;
        }

        public void Agregar()
        {
            // This is the blocking version of AgregarAsync. The DTO is taken from the current
            // properties, with null text sent as empty strings.
            ServiceLocator.SubGrupo.Agregar(new SubGrupoDto
            {
                codsubgrupo = codsubgrupo ?? "",
                codgrupo = codgrupo ?? "",
                descripcion = descripcion ?? "",
                codempresa = codempresa
            }).GetAwaiter().GetResult();
        }

        public void Modificar()
        {
            // This is the blocking version of ModificarAsync, sending the same four-field
            // snapshot.
            ServiceLocator.SubGrupo.Modificar(new SubGrupoDto
            {
                codsubgrupo = codsubgrupo ?? "",
                codgrupo = codgrupo ?? "",
                descripcion = descripcion ?? "",
                codempresa = codempresa
            }).GetAwaiter().GetResult();
        }

        public void Eliminar(string codsubgrupo, int codempresa)
        {
            // As in EliminarAsync, the parameters choose the record, not the instance properties.
            ServiceLocator.SubGrupo.Eliminar(codsubgrupo, codempresa).GetAwaiter().GetResult();
        }

        public DataTable Buscar(int codempresa, string? codigo, string? nombre, bool descripcionContiene)
        {
            // This is the blocking counterpart of BuscarAsync, with the same input DTO and table
            // layout.
            var list = ServiceLocator.SubGrupo.Buscar(new SubGrupoBuscarInputDto
            {
                codempresa = codempresa,
                codigo = codigo,
                nombre = nombre,
                descripcionContiene = descripcionContiene
            }).GetAwaiter().GetResult();
            var table = new DataTable();
            table.Columns.AddDedup("codsubgrupo", typeof(string));
            table.Columns.AddDedup("codgrupo", typeof(string));
            table.Columns.AddDedup("descripcion", typeof(string));
            table.Columns.AddDedup("descripcionsubgrupo", typeof(string));
            foreach (var r in list)
                table.Rows.Add(r.codsubgrupo ?? "", r.codgrupo ?? "", r.descripcion ?? "", r.descripcionsubgrupo ?? "");
            table.AcceptChanges();
            return table;
        }
    }

    /// <summary>Cliente API genérico para Sub Grupo (run-time).</summary>
    public class SubGrupoApiClient : ISubGrupoService
    {
        /// <summary>
        /// The same client is shared by every request. All paths are relative, so it needs a
        /// BaseAddress to resolve them against.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// Uses the client exposed by HttpFactory.Instance.
        /// </summary>
        public SubGrupoApiClient() : this(HttpFactory.Instance) { }

        public SubGrupoApiClient(HttpClient http)
        {
            // Rejects a null client at construction, so a missing client fails here rather than on
            // the first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<SubGrupoDto?> Top1(string codsubgrupo, int codempresa)
        {
            // Text parameters go through Uri.EscapeDataString after null becomes an empty string.
            // For example, codsubgrupo A B with codempresa 3 requests
            // api/sub-grupo/top1?codsubgrupo=A%20B&codempresa=3. The using declaration disposes
            // the response when the method returns, after the body has been read.
            using var resp = await _http.GetAsync($"api/sub-grupo/top1?codsubgrupo={Uri.EscapeDataString(codsubgrupo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            // To callers, 404 and 400 both mean no record, and callers then reset the entity to
            // empty. Any other non-success status throws from EnsureSuccessStatusCode below.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            // A JSON null body also yields null, which callers treat the same as not found.
            return await resp.Content.ReadFromJsonAsync<SubGrupoDto>().ConfigureAwait(false);
        }

        public async Task<int> CantReg(int codempresa)
        {
            // Here and in the query methods below, any non-success status throws
            // HttpRequestException from EnsureSuccessStatusCode. Only Top1 treats some statuses as
            // an empty result.
            using var resp = await _http.GetAsync($"api/sub-grupo/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<SubGrupoListaDto>> ObtenerTodos(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/sub-grupo/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body becomes an empty list, so callers can enumerate the result without
            // a null check.
            return await resp.Content.ReadFromJsonAsync<List<SubGrupoListaDto>>().ConfigureAwait(false) ?? new List<SubGrupoListaDto>();
        }

        public async Task<List<SubGrupoCboDto>> CboSubGrupo(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/sub-grupo/cbo-sub-grupo?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<SubGrupoCboDto>>().ConfigureAwait(false) ?? new List<SubGrupoCboDto>();
        }

        public async Task<List<SubGrupoCboDto>> CboSubGrupoUnico(string codgrupo, int codempresa)
        {
            // codgrupo is escaped, so a value containing & or = stays inside its own query
            // parameter.
            using var resp = await _http.GetAsync($"api/sub-grupo/cbo-sub-grupo-unico?codgrupo={Uri.EscapeDataString(codgrupo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<SubGrupoCboDto>>().ConfigureAwait(false) ?? new List<SubGrupoCboDto>();
        }

        public async Task<List<SubGrupoListaDto>> ObtenerTodosGrupo(string codgrupo, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/sub-grupo/obtener-todos-grupo?codgrupo={Uri.EscapeDataString(codgrupo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<SubGrupoListaDto>>().ConfigureAwait(false) ?? new List<SubGrupoListaDto>();
        }

        public async Task<bool> ExisteReg(string codsubgrupo, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/sub-grupo/existe?codsubgrupo={Uri.EscapeDataString(codsubgrupo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The reply body is read as a JSON boolean.
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> ExisteReg2(string codgrupo, string codsubgrupo, int codempresa)
        {
            // Both codes are escaped separately, so each travels intact in its own parameter.
            using var resp = await _http.GetAsync($"api/sub-grupo/existe2?codgrupo={Uri.EscapeDataString(codgrupo ?? "")}&codsubgrupo={Uri.EscapeDataString(codsubgrupo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegDescri(string codgrupo, string descripcion, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/sub-grupo/existe-descri?codgrupo={Uri.EscapeDataString(codgrupo ?? "")}&descripcion={Uri.EscapeDataString(descripcion ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> ExistenMovimientos(string codsubgrupo, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/sub-grupo/existen-mov?codsubgrupo={Uri.EscapeDataString(codsubgrupo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<string> ObtCodigo(string descripcion, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/sub-grupo/obt-codigo?descripcion={Uri.EscapeDataString(descripcion ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A null JSON string is returned as 0 in text form rather than null.
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "0";
        }

        public async Task<string> ObtenerUltnum(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/sub-grupo/obtener-ultnum?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // As in ObtCodigo, a null reply is turned into the text 0.
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "0";
        }

        public async Task Agregar(SubGrupoDto input)
        {
            // The DTO is serialized as the JSON request body. No response content is read; only
            // the status is checked.
            using var resp = await _http.PostAsJsonAsync("api/sub-grupo/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(SubGrupoDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/sub-grupo/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(string codsubgrupo, int codempresa)
        {
            // Sends a POST with no body, so both key values travel in the query string.
            using var resp = await _http.PostAsync($"api/sub-grupo/eliminar?codsubgrupo={Uri.EscapeDataString(codsubgrupo ?? "")}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<List<SubGrupoListaDto>> Buscar(SubGrupoBuscarInputDto input)
        {
            // The search criteria go in the JSON body instead of the query string, and a null
            // reply becomes an empty list.
            using var resp = await _http.PostAsJsonAsync("api/sub-grupo/buscar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<SubGrupoListaDto>>().ConfigureAwait(false) ?? new List<SubGrupoListaDto>();
        }
    }
}
