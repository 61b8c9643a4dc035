/*
 * Wraps payment-method and formula data fetched from services obtained through ServiceLocator, and
 * turns it into DataTables and entity objects. FormaPago and Formula offer a blocking variant of
 * each call, which waits with GetAwaiter().GetResult(), and an Async variant, which awaits with
 * ConfigureAwait(false); both variants feed the same private converters. FormaPagoApiClient
 * implements the payment-method service contract by sending GET requests to relative URLs on its
 * HttpClient and reading JSON bodies, treating 404 and 400 as an empty result. Formula reshapes
 * the server's generic column/row tables into DataTables, converting JsonElement cells to .NET
 * values before it picks column types.
 */
using System.Data;
using Entidades.Client;

namespace Entidades.Client
{
    /// <summary>
    /// Payment-method entity with three string fields, filled by codtipo. Its query methods return
    /// a DataTable in one of two shapes: the four-column list shape built by ListaToDataTable, or
    /// the combo shape built by CboToDataTable.
    /// </summary>
    public class FormaPago
    {
        /// <summary>
        /// Each Async method does the same work as its blocking namesake below;
        /// ObtenerTodosLegacyAsync and ObtenerTodosAsync, for example, produce identical tables.
        /// </summary>
        public async System.Threading.Tasks.Task<System.Data.DataTable> ObtenerTodosLegacyAsync() { return ListaToDataTable(await ServiceLocator.FormaPago.ObtenerTodos().ConfigureAwait(false)); }
        public async System.Threading.Tasks.Task<System.Data.DataTable> ObtenerTodosTransporteLegacyAsync() { return ListaToDataTable(await ServiceLocator.FormaPago.ObtenerTodosTransporte().ConfigureAwait(false)); }
        public async System.Threading.Tasks.Task<System.Data.DataTable> CboFormaPagoCobroAsync() { return CboToDataTable(await ServiceLocator.FormaPago.CboFormaPagoCobro().ConfigureAwait(false), false); }
        public async System.Threading.Tasks.Task<System.Data.DataTable> CboFormaPagoAsync() { return CboToDataTable(await ServiceLocator.FormaPago.CboFormaPago().ConfigureAwait(false), false); }
        /// <summary>
        /// Only the transport combo passes true, so only its table has the third int column Tipo;
        /// the other combo tables have just Codigo and Nombre.
        /// </summary>
        public async System.Threading.Tasks.Task<System.Data.DataTable> CboFormaPagoTransporteAsync() { return CboToDataTable(await ServiceLocator.FormaPago.CboFormaPagoTransporte().ConfigureAwait(false), true); }
        /// <summary>
        /// ObtenerTodos2 gets combo DTOs from the service, so despite its list-style name its table
        /// has the Codigo/Nombre shape, not the four list columns.
        /// </summary>
        public async System.Threading.Tasks.Task<System.Data.DataTable> ObtenerTodos2Async() { return CboToDataTable(await ServiceLocator.FormaPago.ObtenerTodos2().ConfigureAwait(false), false); }
        public async System.Threading.Tasks.Task<System.Data.DataTable> ObtenerTodos3Async() { return ListaToDataTable(await ServiceLocator.FormaPago.ObtenerTodos3().ConfigureAwait(false)); }
        public async System.Threading.Tasks.Task<System.Data.DataTable> ObtenerTodos4Async() { return ListaToDataTable(await ServiceLocator.FormaPago.ObtenerTodos4().ConfigureAwait(false)); }
        public async System.Threading.Tasks.Task<System.Data.DataTable> CboTodos4Async() { return CboToDataTable(await ServiceLocator.FormaPago.CboTodos4().ConfigureAwait(false), false); }
        public async System.Threading.Tasks.Task<System.Data.DataTable> CboObtenerFormaAsync() { return CboToDataTable(await ServiceLocator.FormaPago.CboObtenerForma().ConfigureAwait(false), false); }
        public async System.Threading.Tasks.Task<System.Data.DataTable> CboObtenerFormaROLAsync() { return CboToDataTable(await ServiceLocator.FormaPago.CboObtenerFormaROL().ConfigureAwait(false), false); }
        public async System.Threading.Tasks.Task<bool> ExisteRegAsync(string codtipo) { return await ServiceLocator.FormaPago.ExisteReg(codtipo).ConfigureAwait(false); }
        private async System.Threading.Tasks.Task InitializeFromApiAsync1(string codtipo)
        {
            // A blank or whitespace codtipo skips the server call and leaves every field at its
            // empty-string default.
            if (string.IsNullOrWhiteSpace(codtipo)) return;
            var d = await ServiceLocator.FormaPago.Top1(codtipo).ConfigureAwait(false);
            // A null result, such as FormaPagoApiClient.Top1 returns for a 404 or 400 response,
            // also leaves the defaults, so a missing record yields an instance with empty codtipo
            // rather than an exception.
            if (d != null) CopyFrom(d);
        }
        /// <summary>
        /// Constructors cannot await, so this builds an empty instance and then fills it; from
        /// async code it avoids the blocking wait in the codtipo constructor.
        /// </summary>
        public static async System.Threading.Tasks.Task<FormaPago> CreateAsync(string codtipo)
        {
            var i = new FormaPago();
            await i.InitializeFromApiAsync1(codtipo).ConfigureAwait(false);
            return i;
        }
        /// <summary>
        /// The "" defaults mean an unloaded or not-found instance never exposes null strings.
        /// </summary>
        public string codtipo { get; set; } = "";
        public string nombre { get; set; } = "";
        /// <summary>
        /// Holds the DTO's tipo in text form through ToString, while ListaToDataTable stores the
        /// same value in an int column.
        /// </summary>
        public string tipo { get; set; } = "";

        public FormaPago() { }

        public FormaPago(string codtipo)
        {
            // Same blank-codtipo and not-found handling as InitializeFromApiAsync1, but the
            // constructor blocks the calling thread until Top1 completes.
            if (string.IsNullOrWhiteSpace(codtipo)) return;
            var d = ServiceLocator.FormaPago.Top1(codtipo).GetAwaiter().GetResult();
            if (d != null) CopyFrom(d);
        }



        /// <summary>
        /// The blocking methods wait with GetAwaiter().GetResult(), which rethrows the task's own
        /// exception unwrapped (for instance HttpRequestException for a failed status), not an
        /// AggregateException.
        /// </summary>
        public System.Data.DataTable ObtenerTodos() { return ListaToDataTable(ServiceLocator.FormaPago.ObtenerTodos().GetAwaiter().GetResult()); }

        public async System.Threading.Tasks.Task<System.Data.DataTable> ObtenerTodosAsync()
        { return ListaToDataTable(await ServiceLocator.FormaPago.ObtenerTodos().ConfigureAwait(false)); }

        public System.Data.DataTable ObtenerTodosTransporte() { return ListaToDataTable(ServiceLocator.FormaPago.ObtenerTodosTransporte().GetAwaiter().GetResult()); }

        public async System.Threading.Tasks.Task<System.Data.DataTable> ObtenerTodosTransporteAsync()
        { return ListaToDataTable(await ServiceLocator.FormaPago.ObtenerTodosTransporte().ConfigureAwait(false)); }

        public System.Data.DataTable CboFormaPagoCobro() { return CboToDataTable(ServiceLocator.FormaPago.CboFormaPagoCobro().GetAwaiter().GetResult(), false); }

        public System.Data.DataTable CboFormaPago() { return CboToDataTable(ServiceLocator.FormaPago.CboFormaPago().GetAwaiter().GetResult(), false); }

        public System.Data.DataTable CboFormaPagoTransporte() { return CboToDataTable(ServiceLocator.FormaPago.CboFormaPagoTransporte().GetAwaiter().GetResult(), true); }

        public System.Data.DataTable ObtenerTodos2() { return CboToDataTable(ServiceLocator.FormaPago.ObtenerTodos2().GetAwaiter().GetResult(), false); }

        public System.Data.DataTable ObtenerTodos3() { return ListaToDataTable(ServiceLocator.FormaPago.ObtenerTodos3().GetAwaiter().GetResult()); }

        public System.Data.DataTable ObtenerTodos4() { return ListaToDataTable(ServiceLocator.FormaPago.ObtenerTodos4().GetAwaiter().GetResult()); }

        public System.Data.DataTable CboTodos4() { return CboToDataTable(ServiceLocator.FormaPago.CboTodos4().GetAwaiter().GetResult(), false); }

        public System.Data.DataTable CboObtenerForma() { return CboToDataTable(ServiceLocator.FormaPago.CboObtenerForma().GetAwaiter().GetResult(), false); }

        public System.Data.DataTable CboObtenerFormaROL() { return CboToDataTable(ServiceLocator.FormaPago.CboObtenerFormaROL().GetAwaiter().GetResult(), false); }

        public bool ExisteReg(string codtipo) { return ServiceLocator.FormaPago.ExisteReg(codtipo).GetAwaiter().GetResult(); }

        private void CopyFrom(Entidades.Contracts.Dtos.FormaPagoDto d)
        {
            // Null code and name become ""; tipo is converted with ToString rather than copied as
            // a number.
            codtipo = d.codtipo ?? ""; nombre = d.nombre ?? ""; tipo = d.tipo.ToString();
        }
        // Columnas: codtipo, nombre, descripciontipo = "nombre - codtipo", tipo.
        private static System.Data.DataTable ListaToDataTable(System.Collections.Generic.List<Entidades.Contracts.Dtos.FormaPagoDto> lista)
        {
            // Rows.Add below passes values by position, so its argument order must match the four
            // columns added here in this order; tipo is typed int, so the DTO value must convert
            // to int.
            var t = new System.Data.DataTable();
            Entidades.Client.DataColumnDedupExtensions.AddDedup(t.Columns, "codtipo", typeof(string));
            Entidades.Client.DataColumnDedupExtensions.AddDedup(t.Columns, "nombre", typeof(string));
            Entidades.Client.DataColumnDedupExtensions.AddDedup(t.Columns, "descripciontipo", typeof(string));
            Entidades.Client.DataColumnDedupExtensions.AddDedup(t.Columns, "tipo", typeof(int));
            // A null list gives an empty table that still has all four columns. In each row, C#
            // string concatenation treats null as empty: a DTO with codtipo "EF" and nombre null
            // yields nombre "" and descripciontipo " - EF".
            if (lista != null)
                foreach (var x in lista)
                    t.Rows.Add(x.codtipo ?? "", x.nombre ?? "", (x.nombre + " - " + x.codtipo), x.tipo);
            return t;
        }
        // Columnas: Codigo/Nombre(/Tipo).
        private static System.Data.DataTable CboToDataTable(System.Collections.Generic.List<Entidades.Contracts.Dtos.FormaPagoCboDto> lista, bool incluirTipo)
        {
            // Whether the Tipo column exists depends on incluirTipo, and each Rows.Add must pass
            // exactly that many values, so the two branches below must stay in step with the
            // column setup.
            var t = new System.Data.DataTable();
            Entidades.Client.DataColumnDedupExtensions.AddDedup(t.Columns, "Codigo", typeof(string));
            Entidades.Client.DataColumnDedupExtensions.AddDedup(t.Columns, "Nombre", typeof(string));
            if (incluirTipo) Entidades.Client.DataColumnDedupExtensions.AddDedup(t.Columns, "Tipo", typeof(int));
            if (lista != null)
                foreach (var x in lista)
                {
                    // A null Tipo is written as 0, so an absent type cannot be told apart from
                    // type 0; a null Codigo or Nombre becomes "". A null list leaves the table
                    // empty but with its columns.
                    if (incluirTipo) t.Rows.Add(x.Codigo ?? "", x.Nombre ?? "", x.Tipo ?? 0);
                    else t.Rows.Add(x.Codigo ?? "", x.Nombre ?? "");
                }
            return t;
        }
    }
}

namespace Entidades.Client
{
    using System.Net.Http;
    using System.Net.Http.Json;
    using System.Threading.Tasks;
    using System.Collections.Generic;
    using Entidades.Client;

    /// <summary>
    /// Maps each IFormaPagoService call to one GET endpoint. The URLs are relative, so the
    /// HttpClient must have a BaseAddress or every request throws.
    /// </summary>
    public class FormaPagoApiClient : Entidades.Contracts.Services.IFormaPagoService
    {
        private readonly HttpClient _http;
        /// <summary>
        /// Uses the shared HttpFactory.Instance; this class never disposes _http, so every instance
        /// built this way shares that client.
        /// </summary>
        public FormaPagoApiClient() : this(HttpFactory.Instance) { }
        /// <summary>
        /// A null client is rejected here, so the request methods never need to check _http.
        /// </summary>
        public FormaPagoApiClient(HttpClient http) { _http = http ?? throw new System.ArgumentNullException(nameof(http)); }

        public async Task<Entidades.Contracts.Dtos.FormaPagoDto> Top1(string codtipo)
        {
            // EscapeDataString percent-encodes codtipo, so "A B&C" is sent as "A%20B%26C" and
            // cannot split the query; a null codtipo is sent as an empty value. The using block
            // disposes the response on every path.
            using (var resp = await _http.GetAsync("api/forma-pago/top1?codtipo=" + System.Uri.EscapeDataString(codtipo ?? "")).ConfigureAwait(false))
            {
                // 404 and 400 mean "no record" and return null; any other non-2xx status makes
                // EnsureSuccessStatusCode throw HttpRequestException.
                if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest) return null;
                resp.EnsureSuccessStatusCode();
                // A body that is the JSON literal null also gives null, so callers must handle
                // null on both paths.
                return await resp.Content.ReadFromJsonAsync<Entidades.Contracts.Dtos.FormaPagoDto>().ConfigureAwait(false);
            }
        }

        public Task<List<Entidades.Contracts.Dtos.FormaPagoDto>> ObtenerTodos() { return GetList<Entidades.Contracts.Dtos.FormaPagoDto>("api/forma-pago/obtener-todos"); }
        public Task<List<Entidades.Contracts.Dtos.FormaPagoDto>> ObtenerTodosTransporte() { return GetList<Entidades.Contracts.Dtos.FormaPagoDto>("api/forma-pago/obtener-todos-transporte"); }
        public Task<List<Entidades.Contracts.Dtos.FormaPagoCboDto>> CboFormaPagoCobro() { return GetList<Entidades.Contracts.Dtos.FormaPagoCboDto>("api/forma-pago/cbo-cobro"); }
        public Task<List<Entidades.Contracts.Dtos.FormaPagoCboDto>> CboFormaPago() { return GetList<Entidades.Contracts.Dtos.FormaPagoCboDto>("api/forma-pago/cbo"); }
        public Task<List<Entidades.Contracts.Dtos.FormaPagoCboDto>> CboFormaPagoTransporte() { return GetList<Entidades.Contracts.Dtos.FormaPagoCboDto>("api/forma-pago/cbo-transporte"); }
        public Task<List<Entidades.Contracts.Dtos.FormaPagoCboDto>> ObtenerTodos2() { return GetList<Entidades.Contracts.Dtos.FormaPagoCboDto>("api/forma-pago/obtener-todos2"); }
        public Task<List<Entidades.Contracts.Dtos.FormaPagoDto>> ObtenerTodos3() { return GetList<Entidades.Contracts.Dtos.FormaPagoDto>("api/forma-pago/obtener-todos3"); }
        public Task<List<Entidades.Contracts.Dtos.FormaPagoDto>> ObtenerTodos4() { return GetList<Entidades.Contracts.Dtos.FormaPagoDto>("api/forma-pago/obtener-todos4"); }
        public Task<List<Entidades.Contracts.Dtos.FormaPagoCboDto>> CboTodos4() { return GetList<Entidades.Contracts.Dtos.FormaPagoCboDto>("api/forma-pago/cbo-todos4"); }
        public Task<List<Entidades.Contracts.Dtos.FormaPagoCboDto>> CboObtenerForma() { return GetList<Entidades.Contracts.Dtos.FormaPagoCboDto>("api/forma-pago/cbo-obtener-forma"); }
        public Task<List<Entidades.Contracts.Dtos.FormaPagoCboDto>> CboObtenerFormaROL() { return GetList<Entidades.Contracts.Dtos.FormaPagoCboDto>("api/forma-pago/cbo-obtener-forma-rol"); }
        /// <summary>
        /// codempresa is an int, so it is put into the query without escaping.
        /// </summary>
        public Task<List<Entidades.Contracts.Dtos.FormaPagoCboDto>> CboCobroPagoEmpresa(int codempresa) { return GetList<Entidades.Contracts.Dtos.FormaPagoCboDto>($"api/forma-pago/cbo-cobro-pago-empresa?codempresa={codempresa}"); }
        public Task<List<Entidades.Contracts.Dtos.FormaPagoCboCobroDto>> CboCobroContextual() { return GetList<Entidades.Contracts.Dtos.FormaPagoCboCobroDto>("api/forma-pago/cbo-cobro-contextual"); }
        public Task<List<Entidades.Contracts.Dtos.FormaPagoCboCobroDto>> CboPagoContextual() { return GetList<Entidades.Contracts.Dtos.FormaPagoCboCobroDto>("api/forma-pago/cbo-pago-contextual"); }
        /// <summary>
        /// Unlike Top1 and GetList, there is no 404/400 fallback: any non-success status throws.
        /// The body must be a JSON boolean.
        /// </summary>
        public async Task<bool> ExisteReg(string codtipo) { using (var resp = await _http.GetAsync("api/forma-pago/existe?codtipo=" + System.Uri.EscapeDataString(codtipo ?? "")).ConfigureAwait(false)) { resp.EnsureSuccessStatusCode(); return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false); } }

        /// <summary>
        /// Shared GET helper that callers can rely on never to return null. A 404 or 400 and a JSON
        /// null body both give an empty list; other failed statuses throw. For example, a 400 on
        /// cbo-cobro gives an empty combo rather than an exception.
        /// </summary>
        private async Task<List<T>> GetList<T>(string url)
        {
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest) return new List<T>();
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<List<T>>().ConfigureAwait(false) ?? new List<T>();
            }
        }
    }
}

namespace Entidades.Client
{
    /// <summary>
    /// The instance fields are loaded through Top1Async and sent back through ToDto by Agregar and
    /// Modificar. The query methods return DataTables built from the server's column/row tables by
    /// ToDtTipado.
    /// </summary>
    public class Formula
    {
        public async System.Threading.Tasks.Task<int> CantRegAsync(int codempresa) { return await ServiceLocator.Formula.CantRegAsync(codempresa).ConfigureAwait(false); }
        public async System.Threading.Tasks.Task<System.Data.DataTable> ObtenerTodosAsync(int codempresa) { return ToDtTipado(await ServiceLocator.Formula.ObtenerTodosAsync(codempresa).ConfigureAwait(false)); }
        public async System.Threading.Tasks.Task<System.Data.DataTable> Top1Async(int codformula, int codempresa)
        {
            var d = await ServiceLocator.Formula.Top1Async(codformula, codempresa).ConfigureAwait(false);
            // Produces one row, or none when the formula is not found, under twelve object-typed
            // columns named with the contract's spelling. status is shown here but is not kept in
            // the instance fields. Null strings become "".
            var t = new System.Data.DataTable();
            foreach (var c2 in new[] { "codformula", "codcliente", "fecemis", "descripcion", "codtipoajusteentrada", "codtipoajustesalida", "codajuste", "status", "codarticulo", "cantidadprod", "costouni", "costototal" }) Entidades.Client.DataColumnDedupExtensions.AddDedup(t.Columns, c2, typeof(object));
            if (d != null)
            {
                var r = t.NewRow();
                r["codformula"] = d.codFormula; r["codcliente"] = d.codcliente ?? ""; r["fecemis"] = d.fecemis; r["descripcion"] = d.descripcion ?? "";
                r["codtipoajusteentrada"] = d.codtipoajusteentrada ?? ""; r["codtipoajustesalida"] = d.codtipoajustesalida ?? ""; r["codajuste"] = d.codajuste;
                r["status"] = d.status ?? ""; r["codarticulo"] = d.codarticulo ?? ""; r["cantidadprod"] = d.cantidadprod; r["costouni"] = d.costouni; r["costototal"] = d.costototal;
                t.Rows.Add(r);
            }
            return t;
        }
        public async System.Threading.Tasks.Task<System.Data.DataTable> ObtenerTodosPaginadoAsync(int codempresa) { return ToDtTipado(await ServiceLocator.Formula.ObtenerTodosPaginadoAsync(codempresa).ConfigureAwait(false)); }
        public async System.Threading.Tasks.Task<bool> ExisteRegAsync(int codformula, int codempresa) { return await ServiceLocator.Formula.ExisteRegAsync(codformula, codempresa).ConfigureAwait(false); }
        public async System.Threading.Tasks.Task<bool> ExisteFormulaAsync(string codarticulo, int codempresa) { return await ServiceLocator.Formula.ExisteFormulaAsync(codarticulo, codempresa).ConfigureAwait(false); }
        public async System.Threading.Tasks.Task AgregarAsync() { await ServiceLocator.Formula.AgregarAsync(ToDto()).ConfigureAwait(false); }
        public async System.Threading.Tasks.Task<int> ObtenerNumeroAsync(int codempresa) { return await ServiceLocator.Formula.ObtenerNumeroAsync(codempresa).ConfigureAwait(false); }
        public async System.Threading.Tasks.Task ModificarAsync() { await ServiceLocator.Formula.ModificarAsync(ToDto()).ConfigureAwait(false); }
        public async System.Threading.Tasks.Task EliminarAsync(int codFormula, int codempresa) { await ServiceLocator.Formula.EliminarAsync(codFormula, codempresa).ConfigureAwait(false); }
        public async System.Threading.Tasks.Task AnularFormulaAsync(int codFormula, string status, int codempresa) { await ServiceLocator.Formula.AnularFormulaAsync(codFormula, status, codempresa).ConfigureAwait(false); }
        public async System.Threading.Tasks.Task<System.Data.DataTable> ObtenerTodosCriterioAsync(int codempresa, string tipoarticulo, string tipoarticulo2, string codalmacen) { return ToDtTipado(await ServiceLocator.Formula.ObtenerTodosCriterioAsync(codempresa, tipoarticulo, tipoarticulo2, codalmacen).ConfigureAwait(false)); }
        public async System.Threading.Tasks.Task<System.Data.DataTable> ObtenerTodosArticulosFormsAsync(int codempresa, string tipoarticulo, string tipoarticulo2, string codalmacen) { return ToDtTipado(await ServiceLocator.Formula.ObtenerTodosArticulosFormsAsync(codempresa, tipoarticulo, tipoarticulo2, codalmacen).ConfigureAwait(false)); }
        /// <summary>
        /// These two query the article service, not the formula service, but their results go
        /// through the same ToDtTipado conversion.
        /// </summary>
        public async System.Threading.Tasks.Task<System.Data.DataTable> ObtenerTodosCriterioCAsync(int codempresa, string tipoarticulo, string tipoarticulo2) { return ToDtTipado(await ServiceLocator.Articulo.ObtenerTodosCriterioCParaFormulaAsync(codempresa, tipoarticulo, tipoarticulo2).ConfigureAwait(false)); }
        public async System.Threading.Tasks.Task<System.Data.DataTable> ObtenerTodosCriterio2Async(int codempresa, string codalmacen) { return ToDtTipado(await ServiceLocator.Articulo.ObtenerTodosCriterio2ParaFormulaAsync(codempresa, codalmacen).ConfigureAwait(false)); }
        private async System.Threading.Tasks.Task InitializeFromApiAsync1(int codFormula, int codempresa)
        { var d = await ServiceLocator.Formula.Top1Async(codFormula, codempresa).ConfigureAwait(false); if (d != null) Copy(d); }
        public static async System.Threading.Tasks.Task<Formula> CreateAsync(int codFormula, int codempresa)
        {
            var i = new Formula();
            // Async counterpart of the (codFormula, codempresa) constructor; it fills the fields
            // without blocking.
            await i.InitializeFromApiAsync1(codFormula, codempresa).ConfigureAwait(false);
            return i;
        }
        public int codFormula { get; set; }
        public System.DateTime fecemis { get; set; }
        public string descripcion { get; set; }
        public int codempresa { get; set; }
        // OJO: "codtiopoajusteentrada" (i antes de p) difiere del contrato (codtipoajusteentrada).
        // Se respeta el nombre tal cual.
        public string codtiopoajusteentrada { get; set; }
        public string codtiopoajustesalida { get; set; }
        public int codajuste { get; set; }
        public string codarticulo { get; set; }
        public double cantidadprod { get; set; }
        public double costouni { get; set; }
        public double costototal { get; set; }
        public string codcliente { get; set; }
        /// <summary>
        /// Numeric fields start at 0, fecemis at a fixed default date and the strings at "", so a
        /// formula that was not found has codFormula 0 and that date.
        /// </summary>
        public Formula() { fecemis = new System.DateTime(1901, 1, 1); descripcion = ""; codtiopoajusteentrada = ""; codtiopoajustesalida = ""; codarticulo = ""; codcliente = ""; }
        public Formula(int codFormula, int codempresa) : this()
        {
            // Chains to this() for the defaults, then blocks until Top1Async completes.
            var d = ServiceLocator.Formula.Top1Async(codFormula, codempresa).GetAwaiter().GetResult();
            if (d != null) Copy(d);
        }
        private void Copy(Entidades.Contracts.Dtos.FormulaDto d)
        {
            // Strings are assigned as the server sent them, so a null from the DTO can replace the
            // "" defaults here, unlike in the Top1 tables. status is not copied.
            codFormula = d.codFormula; fecemis = d.fecemis; descripcion = d.descripcion; codempresa = d.codempresa;
            // Maps the contract's codtipoajuste* fields into the codtiopo* properties.
            codtiopoajusteentrada = d.codtipoajusteentrada; codtiopoajustesalida = d.codtipoajustesalida; codajuste = d.codajuste;
            codarticulo = d.codarticulo; cantidadprod = d.cantidadprod; costouni = d.costouni; costototal = d.costototal; codcliente = d.codcliente;
        }
        public int CantReg(int codempresa) { return ServiceLocator.Formula.CantRegAsync(codempresa).GetAwaiter().GetResult(); }
        public System.Data.DataTable ObtenerTodos(int codempresa) { return ToDtTipado(ServiceLocator.Formula.ObtenerTodosAsync(codempresa).GetAwaiter().GetResult()); }
        public System.Data.DataTable Top1(int codformula, int codempresa)
        {
            var d = ServiceLocator.Formula.Top1Async(codformula, codempresa).GetAwaiter().GetResult();
            var t = new System.Data.DataTable();
            // The blocking twin of Top1Async; its column list and cell assignments must stay
            // identical to the async version so both produce the same table.
            foreach (var c in new[] { "codformula", "codcliente", "fecemis", "descripcion", "codtipoajusteentrada", "codtipoajustesalida", "codajuste", "status", "codarticulo", "cantidadprod", "costouni", "costototal" })
                Entidades.Client.DataColumnDedupExtensions.AddDedup(t.Columns, c, typeof(object));
            if (d != null)
            {
                var r = t.NewRow();
                r["codformula"] = d.codFormula;
                r["codcliente"] = d.codcliente ?? "";
                r["fecemis"] = d.fecemis;
                r["descripcion"] = d.descripcion ?? "";
                r["codtipoajusteentrada"] = d.codtipoajusteentrada ?? "";
                r["codtipoajustesalida"] = d.codtipoajustesalida ?? "";
                r["codajuste"] = d.codajuste;
                r["status"] = d.status ?? "";
                r["codarticulo"] = d.codarticulo ?? "";
                r["cantidadprod"] = d.cantidadprod;
                r["costouni"] = d.costouni;
                r["costototal"] = d.costototal;
                t.Rows.Add(r);
            }
            return t;
        }
        public System.Data.DataTable ObtenerTodosPaginado(int codempresa) { return ToDtTipado(ServiceLocator.Formula.ObtenerTodosPaginadoAsync(codempresa).GetAwaiter().GetResult()); }
        public void ObtenerPosicion(int codFormula, int codempresa, int registrospagina, out int pagina, out int fila)
        { var p = ServiceLocator.Formula.ObtenerPosicionAsync(codFormula, codempresa, registrospagina).GetAwaiter().GetResult(); pagina = p?.Pagina ?? 0; fila = p?.Fila ?? 0; }
        public bool ExisteReg(int codformula, int codempresa) { return ServiceLocator.Formula.ExisteRegAsync(codformula, codempresa).GetAwaiter().GetResult(); }
        public bool ExisteFormula(string codarticulo, int codempresa) { return ServiceLocator.Formula.ExisteFormulaAsync(codarticulo, codempresa).GetAwaiter().GetResult(); }
        public void Agregar() { ServiceLocator.Formula.AgregarAsync(ToDto()).GetAwaiter().GetResult(); }
        public int ObtenerNumero(int codempresa) { return ServiceLocator.Formula.ObtenerNumeroAsync(codempresa).GetAwaiter().GetResult(); }
        public void Modificar() { ServiceLocator.Formula.ModificarAsync(ToDto()).GetAwaiter().GetResult(); }
        public void Eliminar(int codFormula, int codempresa) { ServiceLocator.Formula.EliminarAsync(codFormula, codempresa).GetAwaiter().GetResult(); }
        public void AnularFormula(int codFormula, string status, int codempresa) { ServiceLocator.Formula.AnularFormulaAsync(codFormula, status, codempresa).GetAwaiter().GetResult(); }
        public System.Data.DataTable ObtenerTodosCriterio(int codempresa, string tipoarticulo, string tipoarticulo2, string codalmacen) { return ToDtTipado(ServiceLocator.Formula.ObtenerTodosCriterioAsync(codempresa, tipoarticulo, tipoarticulo2, codalmacen).GetAwaiter().GetResult()); }
        public System.Data.DataTable ObtenerTodosArticulosForms(int codempresa, string tipoarticulo, string tipoarticulo2, string codalmacen) { return ToDtTipado(ServiceLocator.Formula.ObtenerTodosArticulosFormsAsync(codempresa, tipoarticulo, tipoarticulo2, codalmacen).GetAwaiter().GetResult()); }
        private Entidades.Contracts.Dtos.FormulaAgregarInputDto ToDto()
        {
            // Writes the codtiopo* properties back under the contract spelling; status is not part
            // of what is sent.
            return new Entidades.Contracts.Dtos.FormulaAgregarInputDto { codFormula = codFormula, fecemis = fecemis, descripcion = descripcion, codempresa = codempresa, codtipoajusteentrada = codtiopoajusteentrada, codtipoajustesalida = codtiopoajustesalida, codajuste = codajuste, codarticulo = codarticulo, cantidadprod = cantidadprod, costouni = costouni, costototal = costototal, codcliente = codcliente };
        }
        // Puente servidor→DataTable: columnas con typeof(object) (boxing).
        private static System.Data.DataTable ToDt(Entidades.Contracts.Dtos.GalvefenTablaDto dto)
        {
            var t = new System.Data.DataTable();
            if (dto == null) return t;
            foreach (var c in dto.Columnas) Entidades.Client.DataColumnDedupExtensions.AddDedup(t.Columns, c, typeof(object));
            foreach (var fila in dto.Filas)
            {
                var r = t.NewRow();
                for (int i = 0; i < fila.Count && i < t.Columns.Count; i++) r[i] = Unwrap(fila[i]) ?? (object)System.DBNull.Value;
                t.Rows.Add(r);
            }
            return t;
        }
        // Presenta la respuesta servidor en una DataTable:
        // columnas string salvo que el primer valor no-nulo de la columna no sea texto.
        private static System.Data.DataTable ToDtTipado(Entidades.Contracts.Dtos.GalvefenTablaDto dto)
        {
            var t = new System.Data.DataTable();
            // A null DTO gives a table with no columns at all, not just no rows.
            if (dto == null) return t;
            // n is the declared column count. Short rows leave their trailing cells null, later
            // stored as DBNull; long rows are cut to n cells.
            int n = dto.Columnas.Count;
            // Cells are unwrapped into a buffer first, because a column's type can be chosen only
            // after its values have been scanned.
            var celdas = new System.Collections.Generic.List<object[]>();
            foreach (var fila in dto.Filas)
            {
                var raw = new object[n];
                for (int i = 0; i < n && i < fila.Count; i++) raw[i] = Unwrap(fila[i]);
                celdas.Add(raw);
            }
            for (int i = 0; i < n; i++)
            {
                bool tieneValor = false;
                bool esNumerico = false;
                // The type comes from the first non-null cell in row order. A column holding null,
                // "A", 5 becomes string; one holding null, 12, "x" becomes object; an all-null
                // column becomes string. A string that Unwrap turned into a DateTime makes the
                // column object.
                foreach (var fila in celdas) { if (fila[i] != null) { tieneValor = true; esNumerico = fila[i] is string; break; } }
                System.Type tipo = (esNumerico || !tieneValor) ? typeof(string) : typeof(object);
                Entidades.Client.DataColumnDedupExtensions.AddDedup(t.Columns, dto.Columnas[i], tipo);
            }
            foreach (var raw in celdas)
            {
                var r = t.NewRow();
                // Missing values are stored as DBNull, not as null references.
                for (int i = 0; i < n; i++) r[i] = raw[i] ?? (object)System.DBNull.Value;
                t.Rows.Add(r);
            }
            // Marks every row Unchanged, so the new table reports no pending changes; GetChanges,
            // for example, returns null.
            t.AcceptChanges();
            return t;
        }
        // JsonElement deserializado desde object → .NET apropiado (para que ToString dé el texto/ISO en vez de "System.Text.Json.JsonElement").
        private static object Unwrap(object v)
        {
            // Null stays null, and ToDtTipado later stores it as DBNull.
            if (v == null) return null;
            if (v is System.Text.Json.JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.String:
                        { var s = je.GetString(); System.DateTime dt; if (je.TryGetDateTime(out dt)) return dt; return s; }
                    case System.Text.Json.JsonValueKind.Number:
                        { long l; if (je.TryGetInt64(out l)) return l; double d; if (je.TryGetDouble(out d)) return d; return je.GetRawText(); }
                    case System.Text.Json.JsonValueKind.True: return true;
                    case System.Text.Json.JsonValueKind.False: return false;
                    case System.Text.Json.JsonValueKind.Null: return null;
                    // Objects and arrays are kept as their raw JSON text.
                    default: return je.GetRawText();
                }
            }
            // A value that is not a JsonElement passes through unchanged.
            return v;
        }
        public System.Data.DataTable ObtenerTodosCriterioC(int codempresa, string tipoarticulo, string tipoarticulo2) { return ToDtTipado(ServiceLocator.Articulo.ObtenerTodosCriterioCParaFormulaAsync(codempresa, tipoarticulo, tipoarticulo2).GetAwaiter().GetResult()); }
        public System.Data.DataTable ObtenerTodosCriterio2(int codempresa, string codalmacen) { return ToDtTipado(ServiceLocator.Articulo.ObtenerTodosCriterio2ParaFormulaAsync(codempresa, codalmacen).GetAwaiter().GetResult()); }
    }
}
