/*
 * Wraps an HTTP API for third-party bank accounts in two layers. CuentaBancariaTerceros holds one
 * account's fields and offers async and blocking methods that call
 * ServiceLocator.CuentaBancariaTerceros, turning the returned lists into DataTable objects.
 * CuentaBancariaTercerosApiClient implements the service contract with GET and POST requests to
 * api/cuenta-bancaria-terceros routes and decodes the JSON replies. An instance is loaded by a
 * CreateAsync overload or a looking-up constructor, and both copy one fetched DTO into the
 * properties through CopyFrom. Agregar and Modificar send the instance's current property values,
 * so those must be set or loaded first.
 */
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// Doubles as a data holder for one account and as a gateway for list, count and write calls.
    /// Methods that take key arguments ignore the instance's properties, while Agregar and
    /// Modificar read them.
    /// </summary>
    public class CuentaBancariaTerceros
    {
        //MARK: Async methods - Direct client usage

        /// <summary>
        /// Cuenta cantidad de registros. ASÍNCRONO.
        /// </summary>
        public async Task<int> CantRegAsync(int codempresa)
        {
            return await ServiceLocator.CuentaBancariaTerceros.CantReg(codempresa).ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegAsync(string codigo, int codempresa)
        {
            return await ServiceLocator.CuentaBancariaTerceros.ExisteReg(codigo, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds a three-column table (Cuenta, Tipo, Banco) from the summary list. Each null field
        /// is written as an empty string, so every cell holds a string.
        /// </summary>
        public async Task<System.Data.DataTable> ObtenerTodosAsync(string tipoTitular, string codigo, int codempresa)
        {
            var lista = await ServiceLocator.CuentaBancariaTerceros.ObtenerTodos(tipoTitular, codigo, codempresa).ConfigureAwait(false);
            var dt = new System.Data.DataTable();
            dt.Columns.AddDedup("Cuenta", typeof(string));
            dt.Columns.AddDedup("Tipo", typeof(string));
            dt.Columns.AddDedup("Banco", typeof(string));
            // A null list still yields the table with its columns and no rows, so callers can bind
            // the result without checking.
            if (lista != null)
            {
                foreach (var item in lista)
                {
                    dt.Rows.Add(
                        item.Cuenta ?? "",
                        item.Tipo ?? "",
                        item.Banco ?? "");
                }
            }
            return dt;
        }

        /// <summary>
        /// Same shape as ObtenerTodosAsync, but the columns are Codigo, Tipo and Nombre. These
        /// names differ from the ones ListaToDt produces, so code that binds by column name must
        /// use these.
        /// </summary>
        public async Task<System.Data.DataTable> CboAsync(string proveedor, int codempresa)
        {
            var lista = await ServiceLocator.CuentaBancariaTerceros.Cbo(proveedor, codempresa).ConfigureAwait(false);
            var dt = new System.Data.DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Tipo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            if (lista != null)
            {
                foreach (var item in lista)
                {
                    dt.Rows.Add(
                        item.Codigo ?? "",
                        item.Tipo ?? "",
                        item.Nombre ?? "");
                }
            }
            return dt;
        }

        /// <summary>
        /// Unlike the summary lists, the criterio and titular queries return full DTOs. They go
        /// through ListaToDt, which gives six columns including an int codempresa.
        /// </summary>
        public async Task<System.Data.DataTable> ObtenerTodosCriterioAsync(string criterio, int codempresa)
        {
            var lista = await ServiceLocator.CuentaBancariaTerceros.ObtenerTodosCriterio(criterio, codempresa).ConfigureAwait(false);
            return ListaToDt(lista);
        }

        public async Task<System.Data.DataTable> ObtenerPorTitularAsync(string tipoTitular, int codempresa)
        {
            var lista = await ServiceLocator.CuentaBancariaTerceros.ObtenerPorTitular(tipoTitular, codempresa).ConfigureAwait(false);
            return ListaToDt(lista);
        }

        /// <summary>
        /// Sends the instance's six key and account fields, but not nombreproveedor_ERROR, and
        /// returns the int the service answers with.
        /// </summary>
        public async Task<int> AgregarAsync()
        {
            return await ServiceLocator.CuentaBancariaTerceros.Agregar(new Entidades.Contracts.Dtos.CuentaBancariaTercerosAgregarDto
            {
                codigo = codigo,
                tipoTitular = tipoTitular,
                codempresa = codempresa,
                nrocuenta = nrocuenta,
                tipocta = tipocta,
                bco = bco
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the same field set as AgregarAsync through the modify DTO. The instance is not
        /// changed afterwards.
        /// </summary>
        public async Task ModificarAsync()
        {
            await ServiceLocator.CuentaBancariaTerceros.Modificar(new Entidades.Contracts.Dtos.CuentaBancariaTercerosModificarDto
            {
                codigo = codigo,
                tipoTitular = tipoTitular,
                codempresa = codempresa,
                nrocuenta = nrocuenta,
                tipocta = tipocta,
                bco = bco
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// The key values come from the arguments, not the instance. These parameters shadow the
        /// properties with the same names.
        /// </summary>
        public async Task EliminarAsync(string nrocuenta, string codigo, string tipoTitular, int codempresa)
        {
            await ServiceLocator.CuentaBancariaTerceros.Eliminar(nrocuenta, codigo, tipoTitular, codempresa).ConfigureAwait(false);
        }

        //MARK: Async factory - use for property initializers

        /// <summary>
        /// Crea e inicializa una instancia desde la API. Usar cuando se necesita inicializar propiedades.
        /// </summary>
        public static async Task<CuentaBancariaTerceros> CreateAsync(string codigo, int codempresa)
        {
            // The instance is created with the parameterless constructor, so no blocking lookup
            // runs, and the fetch then fills it in place. If the guard fails or nothing is found,
            // it keeps its defaults: empty strings and codempresa 0.
            var instance = new CuentaBancariaTerceros();
            await instance.InitializeFromApiAsync1(codigo, codempresa).ConfigureAwait(false);
            return instance;
        }
        /// <summary>
        /// Looks up by holder type and account instead of by code. The extra string parameter is
        /// what separates this overload from the two-argument one.
        /// </summary>
        public static async Task<CuentaBancariaTerceros> CreateAsync(string tipoTitular, string cuenta, int codempresa)
        {
            var instance = new CuentaBancariaTerceros();
            await instance.InitializeFromApiAsync2(tipoTitular, cuenta, codempresa).ConfigureAwait(false);
            return instance;
        }

        //MARK: Private async init logic

        private async Task InitializeFromApiAsync1(string codigo, int codempresa)
        {
            // Skips the network call for a blank code or a non-positive company. For example,
            // codigo "  " or codempresa 0 leaves every property at its default.
            if (string.IsNullOrWhiteSpace(codigo) || codempresa <= 0) return;
            var dto = await ServiceLocator.CuentaBancariaTerceros.Top1ByCodigo(codigo, codempresa).ConfigureAwait(false);
            if (dto != null) CopyFrom(dto);
        }
        private async Task InitializeFromApiAsync2(string tipoTitular, string cuenta, int codempresa)
        {
            // Only tipoTitular and codempresa are checked; cuenta is passed on as given, even when
            // blank.
            if (string.IsNullOrWhiteSpace(tipoTitular) || codempresa <= 0) return;
            var dto = await ServiceLocator.CuentaBancariaTerceros.Top1ByTitularCuenta(tipoTitular, cuenta, codempresa).ConfigureAwait(false);
            if (dto != null) CopyFrom(dto);
        }

        //MARK: Properties
        public int codempresa { get; set; }
        /// <summary>
        /// The string properties start as empty strings, so a skipped or empty load leaves no nulls
        /// behind.
        /// </summary>
        public string codigo { get; set; } = "";
        public string tipoTitular { get; set; } = "";
        public string nrocuenta { get; set; } = "";
        public string tipocta { get; set; } = "";
        public string bco { get; set; } = "";
        /// <summary>
        /// Filled only by CopyFrom; neither Agregar nor Modificar sends it.
        /// </summary>
        public string nombreproveedor_ERROR { get; set; } = "";

        //MARK: Constructors
        public CuentaBancariaTerceros() { }

        /// <summary>
        /// Blocking counterpart of CreateAsync(codigo, codempresa). It uses the same guard and
        /// copy, but waits on the service task inside the constructor.
        /// </summary>
        public CuentaBancariaTerceros(string codigo, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(codigo) || codempresa <= 0) return;
            var dto = ServiceLocator.CuentaBancariaTerceros.Top1ByCodigo(codigo, codempresa).GetAwaiter().GetResult();
            if (dto != null) CopyFrom(dto);
        }

        /// <summary>
        /// Blocking counterpart of the three-argument CreateAsync, with the same guard on
        /// tipoTitular and codempresa.
        /// </summary>
        public CuentaBancariaTerceros(string tipoTitular, string cuenta, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(tipoTitular) || codempresa <= 0) return;
            var dto = ServiceLocator.CuentaBancariaTerceros.Top1ByTitularCuenta(tipoTitular, cuenta, codempresa).GetAwaiter().GetResult();
            if (dto != null) CopyFrom(dto);
        }

        /// <summary>
        /// Overwrites every property and maps null strings to empty ones. codempresa is taken from
        /// the DTO, not from the lookup argument.
        /// </summary>
        private void CopyFrom(Entidades.Contracts.Dtos.CuentaBancariaTercerosDto d)
        {
            codigo = d.codigo ?? "";
            tipoTitular = d.tipoTitular ?? "";
            codempresa = d.codempresa;
            nrocuenta = d.nrocuenta ?? "";
            tipocta = d.tipocta ?? "";
            bco = d.bco ?? "";
            nombreproveedor_ERROR = d.NombreProveedor_Error ?? "";
        }

        //MARK: Wrappers API

        public int CantReg(int codempresa) => ServiceLocator.CuentaBancariaTerceros.CantReg(codempresa).GetAwaiter().GetResult();
        /// <summary>
        /// The blocking wrappers from here on mirror the async methods one for one and return the
        /// same table shapes.
        /// </summary>
        public bool ExisteReg(string codigo, int codempresa) => ServiceLocator.CuentaBancariaTerceros.ExisteReg(codigo, codempresa).GetAwaiter().GetResult();
        public System.Data.DataTable ObtenerTodos(string tipoTitular, string codigo, int codempresa)
        {
            var lista = ServiceLocator.CuentaBancariaTerceros.ObtenerTodos(tipoTitular, codigo, codempresa).GetAwaiter().GetResult();
            var dt = new System.Data.DataTable();
            dt.Columns.AddDedup("Cuenta", typeof(string));
            dt.Columns.AddDedup("Tipo", typeof(string));
            dt.Columns.AddDedup("Banco", typeof(string));
            if (lista != null)
                foreach (var item in lista)
                    dt.Rows.Add(
                        item.Cuenta ?? "", 
                        item.Tipo ?? "", 
                        item.Banco ?? "");
            return dt;
        }
        public System.Data.DataTable Cbo(string proveedor, int codempresa)
        {
            var lista = ServiceLocator.CuentaBancariaTerceros.Cbo(proveedor, codempresa).GetAwaiter().GetResult();
            var dt = new System.Data.DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Tipo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            if (lista != null)
                foreach (var item in lista)
                    dt.Rows.Add(
                        item.Codigo?? "", 
                        item.Tipo?? "", 
                        item.Nombre?? "");
            return dt;
        }
        public System.Data.DataTable ObtenerTodosCriterio(string criterio, int codempresa) => ListaToDt(ServiceLocator.CuentaBancariaTerceros.ObtenerTodosCriterio(criterio, codempresa).GetAwaiter().GetResult());
        public System.Data.DataTable ObtenerPorTitular(string tipoTitular, int codempresa) => ListaToDt(ServiceLocator.CuentaBancariaTerceros.ObtenerPorTitular(tipoTitular, codempresa).GetAwaiter().GetResult());
        /// <summary>
        /// Passes the page number and page size through and returns the rows as a ListaToDt table.
        /// totalpaginas is read from the response; a null response gives 0 pages and an empty
        /// six-column table.
        /// </summary>
        public System.Data.DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            var r = ServiceLocator.CuentaBancariaTerceros.ObtenerTodosPaginado(codempresa, paginasolicitada, registrospagina).GetAwaiter().GetResult();
            totalpaginas = r?.totalpaginas ?? 0;
            return ListaToDt(r?.filas ?? new System.Collections.Generic.List<Entidades.Contracts.Dtos.CuentaBancariaTercerosDto>());
        }
        /// <summary>
        /// Blocking form of AgregarAsync, sending the same DTO built from the current properties.
        /// </summary>
        public int Agregar() => ServiceLocator.CuentaBancariaTerceros.Agregar(new Entidades.Contracts.Dtos.CuentaBancariaTercerosAgregarDto
        {
            codigo = codigo,
            tipoTitular = tipoTitular,
            codempresa = codempresa,
            nrocuenta = nrocuenta,
            tipocta = tipocta,
            bco = bco
        }).GetAwaiter().GetResult();
        /// <summary>
        /// Blocking form of ModificarAsync, sending the same field set.
        /// </summary>
        public void Modificar() => ServiceLocator.CuentaBancariaTerceros.Modificar(new Entidades.Contracts.Dtos.CuentaBancariaTercerosModificarDto
        {
            codigo = codigo,
            tipoTitular = tipoTitular,
            codempresa = codempresa,
            nrocuenta = nrocuenta,
            tipocta = tipocta,
            bco = bco
        }).GetAwaiter().GetResult();
        public void Eliminar(string nrocuenta, string codigo, string tipoTitular, int codempresa) => ServiceLocator.CuentaBancariaTerceros.Eliminar(nrocuenta, codigo, tipoTitular, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Shared converter for full DTO lists. It makes six columns named after the DTO fields,
        /// with codempresa typed int and copied as is, and null strings becoming empty. For
        /// example, an item with codigo "P1", bco null and codempresa 3 gives a row with "P1"
        /// first, 3 in the third cell and "" last.
        /// </summary>
        private static System.Data.DataTable ListaToDt(System.Collections.Generic.List<Entidades.Contracts.Dtos.CuentaBancariaTercerosDto> lista)
        {
            var dt = new System.Data.DataTable();
            dt.Columns.AddDedup("codigo", typeof(string));
            dt.Columns.AddDedup("tipoTitular", typeof(string));
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("nrocuenta", typeof(string));
            dt.Columns.AddDedup("tipocta", typeof(string));
            dt.Columns.AddDedup("bco", typeof(string));
            if (lista != null)
                foreach (var item in lista)
                    dt.Rows.Add(
                        item.codigo ?? "", 
                        item.tipoTitular ?? "", 
                        item.codempresa, 
                        item.nrocuenta ?? "", 
                        item.tipocta ?? "", 
                        item.bco ?? "");
            return dt;
        }
    }

    /// <summary>
    /// Implements the service contract over HTTP. Every route is relative, so it resolves against
    /// the HttpClient's base address.
    /// </summary>
    public class CuentaBancariaTercerosApiClient : Entidades.Contracts.Services.ICuentaBancariaTercerosService
    {
        private readonly System.Net.Http.HttpClient _http;
        /// <summary>
        /// The parameterless constructor uses HttpFactory.Instance. The other constructor takes any
        /// client but throws ArgumentNullException for null.
        /// </summary>
        public CuentaBancariaTercerosApiClient() : this(HttpFactory.Instance) { }
        public CuentaBancariaTercerosApiClient(System.Net.Http.HttpClient http)
        {
            _http = http ?? throw new System.ArgumentNullException(nameof(http));
        }
        public async System.Threading.Tasks.Task<Entidades.Contracts.Dtos.CuentaBancariaTercerosDto> Top1ByCodigo(string codigo, int codempresa)
        {
            // String query values are escaped with Uri.EscapeDataString, and null is sent as an
            // empty value. codempresa is interpolated directly.
            using var resp = await _http.GetAsync($"api/cuenta-bancaria-terceros/top1-by-codigo?codigo={System.Uri.EscapeDataString(codigo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            // A 404 or 400 means "no record" and returns null, which the callers' null checks turn
            // into an unchanged instance. Any other non-success status throws HttpRequestException
            // from EnsureSuccessStatusCode.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<Entidades.Contracts.Dtos.CuentaBancariaTercerosDto>().ConfigureAwait(false);
        }
        public async System.Threading.Tasks.Task<Entidades.Contracts.Dtos.CuentaBancariaTercerosDto> Top1ByTitularCuenta(string tipoTitular, string cuenta, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/cuenta-bancaria-terceros/top1-by-titular-cuenta?tipoTitular={System.Uri.EscapeDataString(tipoTitular ?? "")}&cuenta={System.Uri.EscapeDataString(cuenta ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<Entidades.Contracts.Dtos.CuentaBancariaTercerosDto>().ConfigureAwait(false);
        }
        public async System.Threading.Tasks.Task<int> CantReg(int codempresa)
        {
            // Count, existence and list calls have no not-found branch, so any non-success status
            // throws.
            using var resp = await _http.GetAsync($"api/cuenta-bancaria-terceros/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }
        public async System.Threading.Tasks.Task<bool> ExisteReg(string codigo, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/cuenta-bancaria-terceros/existe?codigo={System.Uri.EscapeDataString(codigo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }
        public async System.Threading.Tasks.Task<System.Collections.Generic.List<Entidades.Contracts.Dtos.CuentaBancariaTercerosObtenerTodosDto>> ObtenerTodos(string tipoTitular, string codigo, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/cuenta-bancaria-terceros/obtener-todos?tipoTitular={System.Uri.EscapeDataString(tipoTitular ?? "")}&codigo={System.Uri.EscapeDataString(codigo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body becomes an empty list, so a successful call never hands callers a
            // null list.
            return await resp.Content.ReadFromJsonAsync<System.Collections.Generic.List<Entidades.Contracts.Dtos.CuentaBancariaTercerosObtenerTodosDto>>().ConfigureAwait(false) ?? new System.Collections.Generic.List<Entidades.Contracts.Dtos.CuentaBancariaTercerosObtenerTodosDto>();
        }
        public async System.Threading.Tasks.Task<System.Collections.Generic.List<Entidades.Contracts.Dtos.CuentaBancariaTercerosCboDto>> Cbo(string proveedor, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/cuenta-bancaria-terceros/cbo?proveedor={System.Uri.EscapeDataString(proveedor ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<System.Collections.Generic.List<Entidades.Contracts.Dtos.CuentaBancariaTercerosCboDto>>().ConfigureAwait(false) ?? new System.Collections.Generic.List<Entidades.Contracts.Dtos.CuentaBancariaTercerosCboDto>();
        }
        public async System.Threading.Tasks.Task<System.Collections.Generic.List<Entidades.Contracts.Dtos.CuentaBancariaTercerosDto>> ObtenerTodosCriterio(string criterio, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/cuenta-bancaria-terceros/obtener-todos-criterio?criterio={System.Uri.EscapeDataString(criterio ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<System.Collections.Generic.List<Entidades.Contracts.Dtos.CuentaBancariaTercerosDto>>().ConfigureAwait(false) ?? new System.Collections.Generic.List<Entidades.Contracts.Dtos.CuentaBancariaTercerosDto>();
        }
        public async System.Threading.Tasks.Task<System.Collections.Generic.List<Entidades.Contracts.Dtos.CuentaBancariaTercerosDto>> ObtenerPorTitular(string tipoTitular, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/cuenta-bancaria-terceros/obtener-por-titular?tipoTitular={System.Uri.EscapeDataString(tipoTitular ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<System.Collections.Generic.List<Entidades.Contracts.Dtos.CuentaBancariaTercerosDto>>().ConfigureAwait(false) ?? new System.Collections.Generic.List<Entidades.Contracts.Dtos.CuentaBancariaTercerosDto>();
        }
        public async System.Threading.Tasks.Task<Entidades.Contracts.Dtos.CuentaBancariaTercerosPaginadoDto> ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina)
        {
            using var resp = await _http.GetAsync($"api/cuenta-bancaria-terceros/obtener-todos-paginado?codempresa={codempresa}&paginasolicitada={paginasolicitada}&registrospagina={registrospagina}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body becomes a new paginated DTO instead of null, which is why the
            // caller's null handling is only a fallback.
            return await resp.Content.ReadFromJsonAsync<Entidades.Contracts.Dtos.CuentaBancariaTercerosPaginadoDto>().ConfigureAwait(false) ?? new Entidades.Contracts.Dtos.CuentaBancariaTercerosPaginadoDto();
        }
        public async System.Threading.Tasks.Task<int> Agregar(Entidades.Contracts.Dtos.CuentaBancariaTercerosAgregarDto input)
        {
            // Posts the DTO as JSON and reads an int back from the response body.
            using var resp = await _http.PostAsJsonAsync("api/cuenta-bancaria-terceros/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }
        public async System.Threading.Tasks.Task Modificar(Entidades.Contracts.Dtos.CuentaBancariaTercerosModificarDto input)
        {
            // Only the status is checked; any response body is ignored.
            using var resp = await _http.PostAsJsonAsync("api/cuenta-bancaria-terceros/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
        public async System.Threading.Tasks.Task Eliminar(string nrocuenta, string codigo, string tipoTitular, int codempresa)
        {
            // The delete is a POST with no body; all four key values travel in the escaped query
            // string.
            using var resp = await _http.PostAsync($"api/cuenta-bancaria-terceros/eliminar?nrocuenta={System.Uri.EscapeDataString(nrocuenta ?? "")}&codigo={System.Uri.EscapeDataString(codigo ?? "")}&tipoTitular={System.Uri.EscapeDataString(tipoTitular ?? "")}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
