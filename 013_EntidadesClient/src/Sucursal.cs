/*
 * Holds one branch record in memory and sends its data operations to ServiceLocator.Sucursal,
 * turning the results into DataTables with fixed columns. Reads go through DtosToDataTable,
 * CboToDataTable, or inline column lists in the permission and budget queries, and a null list
 * from the service gives an empty table that still has its columns. The writes Agregar, Modificar,
 * GuardarAtomico and ModificarSerie build their DTOs from the instance properties, so those
 * properties must be loaded or set before the call. Each sync method blocks on the service task
 * with GetAwaiter().GetResult(), and its Async twin awaits the same call with
 * ConfigureAwait(false).
 */
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// The string properties start as "" rather than null. codalmacen2 and codcajafija are filled
    /// only by CopyFrom, because no write DTO built here sends them.
    /// </summary>
    public class Sucursal
    {
        #region Propiedades

        /// <summary>
        /// codempresa is half of the key used with codsucursal; both loading paths skip the lookup
        /// when it is zero or negative.
        /// </summary>
        public int codempresa { get; set; }
        public int multiturnos { get; set; }

        public string codsucursal { get; set; } = "";
        public string sucursal { get; set; } = "";
        public string serie { get; set; } = "";
        public string codalmacen { get; set; } = "";
        public string codalmacen2 { get; set; } = "";
        public string codcajafija { get; set; } = "";

        #endregion

        #region Ctors

        /// <summary>
        /// Leaves every property at its default; CreateAsync starts from this before loading
        /// asynchronously.
        /// </summary>
        public Sucursal() { }

        /// <summary>
        /// Blocking load by key. It returns with defaults when codsucursal is null or whitespace,
        /// when codempresa &lt;= 0, or when the service returns null. For example, ("  ", 5) makes
        /// no call and leaves codsucursal as "", which is the same state as a key that was not
        /// found.
        /// </summary>
        public Sucursal(string codsucursal, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(codsucursal) || codempresa <= 0)
                return;
            // GetAwaiter().GetResult() blocks the calling thread until the call finishes and
            // rethrows the task's own exception rather than an AggregateException.
            var d = ServiceLocator.Sucursal.CargarPorPK(codsucursal, codempresa).GetAwaiter().GetResult();
            if (d != null) CopyFrom(d);
        }

        /// <summary>
        /// Async form of the loading constructor, with the same guards applied by
        /// InitializeFromApiAsync. Because of ConfigureAwait(false), the code after the await may
        /// run off the caller's synchronization context.
        /// </summary>
        public static async Task<Sucursal> CreateAsync(string codsucursal, int codempresa)
        {
            var instance = new Sucursal();
            await instance.InitializeFromApiAsync(codsucursal, codempresa).ConfigureAwait(false);
            return instance;
        }

        #endregion

        #region Operaciones sync

        /// <summary>
        /// The sucursal parameter hides the property of the same name, so this query ignores the
        /// instance's own values.
        /// </summary>
        public DataTable Top1(string sucursal, int codempresa)
        {
            var d = ServiceLocator.Sucursal.Top1(sucursal, codempresa).GetAwaiter().GetResult();
            // Wrapping the single DTO in a list lets DtosToDataTable return one row, or zero rows
            // when the service returns null.
            return DtosToDataTable(d != null ? new() { d } : new());
        }

        /// <summary>
        /// Returns every branch for the company in the DtosToDataTable layout; a null result gives
        /// an empty table that keeps all ten columns.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
            => DtosToDataTable(ServiceLocator.Sucursal.ObtenerTodos(codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Same layout as ObtenerTodos, but the service filters the list by usuario.
        /// </summary>
        public DataTable ObtenerSucursales(string usuario, int codempresa)
            => DtosToDataTable(ServiceLocator.Sucursal.ObtenerSucursales(usuario, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Uses the same one-or-zero-row wrapping as Top1, so callers should check Rows.Count
        /// before reading row 0.
        /// </summary>
        public DataTable ObtenerSucursal(string codsucursal, int codempresa)
        {
            var d = ServiceLocator.Sucursal.ObtenerSucursal(codsucursal, codempresa).GetAwaiter().GetResult();
            return DtosToDataTable(d != null ? new() { d } : new());
        }

        /// <summary>
        /// Builds the permission table inline with Codigo, Nombre and an int permiso column, unlike
        /// the string permiso column in DtosToDataTable. Null Codigo or Nombre values are stored as
        /// "".
        /// </summary>
        public DataTable ObtenerPermisoPlataforma(string aux, string tipo1, string tipo2, int codempresa)
        {
            var lista = ServiceLocator.Sucursal.ObtenerPermisoPlataforma(aux, tipo1, tipo2, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("permiso", typeof(int));
            if (lista != null)
                foreach (var d in lista)
                    dt.Rows.Add(d.Codigo ?? "", d.Nombre ?? "", d.permiso);
            return dt;
        }

        /// <summary>
        /// Combo queries return only the two columns Codigo and Nombre from CboToDataTable.
        /// </summary>
        public DataTable CboSucursalNuevo(int codempresa)
            => CboToDataTable(ServiceLocator.Sucursal.CboSucursalNuevo(codempresa).GetAwaiter().GetResult());

        public DataTable CboSucursalRRUU(int codempresa)
            => CboToDataTable(ServiceLocator.Sucursal.CboSucursalRRUU(codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Blocking form of CboSucursalEstaticoAsync; both call the same service method with the
        /// same arguments.
        /// </summary>
        public DataTable CboSucursalEstatico(string usuario, int codempresa)
            => CboToDataTable(ServiceLocator.Sucursal.CboSucursalEstatico(usuario, codempresa).GetAwaiter().GetResult());

        public async Task<DataTable> CboSucursalEstaticoAsync(string usuario, int codempresa)
            => CboToDataTable(await ServiceLocator.Sucursal.CboSucursalEstatico(usuario, codempresa).ConfigureAwait(false));

        /// <summary>
        /// Calls the same service method, CboSucursalEstatico, as the method above, so for equal
        /// arguments it returns the same table.
        /// </summary>
        public DataTable CboSucursalSerie(string usuario, int codempresa)
            => CboToDataTable(ServiceLocator.Sucursal.CboSucursalEstatico(usuario, codempresa).GetAwaiter().GetResult());

        public DataTable CboSucursalEstaticoPronosticos(string usuario)
            => CboToDataTable(ServiceLocator.Sucursal.CboSucursalEstaticoPronosticos(usuario).GetAwaiter().GetResult());

        /// <summary>
        /// The values passed to Rows.Add are positional and must stay in the order of the seven
        /// columns declared above. The five amount columns are typed double.
        /// </summary>
        public DataTable PresupuestoDiario(string usuario, int codempresa)
        {
            var lista = ServiceLocator.Sucursal.PresupuestoDiario(usuario, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codsucursal", typeof(string));
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("presupuestoVentaDiario", typeof(double));
            dt.Columns.AddDedup("presupuestoVentaMes", typeof(double));
            dt.Columns.AddDedup("provisioniva", typeof(double));
            dt.Columns.AddDedup("provisionarriendo", typeof(double));
            dt.Columns.AddDedup("provisionprestamo", typeof(double));
            if (lista != null)
                foreach (var d in lista)
                    dt.Rows.Add(d.codsucursal ?? "", d.codempresa, d.presupuestoVentaDiario, d.presupuestoVentaMes,
                        d.provisioniva, d.provisionarriendo, d.provisionprestamo);
            return dt;
        }

        /// <summary>
        /// Blocking yes/no lookup on the key taken from the arguments, not from the properties.
        /// </summary>
        public bool ExisteReg(string codsucursal, int codempresa)
            => ServiceLocator.Sucursal.ExisteReg(codsucursal, codempresa).GetAwaiter().GetResult();

        public bool ExistenMovimientos(string codsucursal, int codempresa)
            => ServiceLocator.Sucursal.ExistenMovimientos(codsucursal, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Returns the service's string unchanged; any formatting or increment of the code happens
        /// outside this class.
        /// </summary>
        public string ObtenerUltimoCod(int codempresa)
            => ServiceLocator.Sucursal.ObtenerUltimoCod(codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Sends the current codsucursal, serie and codempresa properties as they are, without
        /// replacing nulls, so the instance should be loaded or filled before the call.
        /// </summary>
        public void ModificarSerie()
            => ServiceLocator.Sucursal.ModificarSerie(new SucursalModificarSerieDto
            {
                codsucursal = this.codsucursal,
                serie       = this.serie,
                codempresa  = this.codempresa
            }).GetAwaiter().GetResult();

        /// <summary>
        /// Sends all writable properties, with null strings replaced by "", plus the esNuevo flag.
        /// It throws System.Exception when the result is null or Success is false, using r.Error or
        /// the fixed message when Error is null.
        /// </summary>
        public void GuardarAtomico(bool esNuevo)
        {
            var r = ServiceLocator.Sucursal.GuardarAtomico(new SucursalGuardarAtomicoInputDto
            {
                EsNuevo         = esNuevo,
                codsucursal     = codsucursal ?? "",
                sucursal        = sucursal ?? "",
                serie           = serie ?? "",
                codalmacen      = codalmacen ?? "",
                multiturnos     = multiturnos,
                codempresa      = codempresa
            }).GetAwaiter().GetResult();
            if (r == null || !r.Success)
                throw new System.Exception(r?.Error ?? "No se pudo guardar la sucursal.");
        }

        /// <summary>
        /// Deletes by the arguments, not by the instance properties; a null code is sent as "".
        /// </summary>
        public void Eliminar(string codsucursal, int codempresa)
            => ServiceLocator.Sucursal.Eliminar(codsucursal ?? "", codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Passes all five arguments into the DTO as they are; no value is checked or replaced
        /// here.
        /// </summary>
        public void AgregarPermisosAuxiliar(string codigo, string tipo1, string tipo2, string aux, int codempresa)
            => ServiceLocator.Sucursal.AgregarPermisosAuxiliar(new SucursalPermisoAuxiliarDto
            {
                codigo      = codigo,
                tipo1       = tipo1,
                tipo2       = tipo2,
                aux         = aux,
                codempresa  = codempresa
            }).GetAwaiter().GetResult();

        /// <summary>
        /// Uses only the arguments to build the DTO; the instance properties are not read.
        /// </summary>
        public void EliminarPermisoAuxiliar(string codsucursal, int codempresa)
            => ServiceLocator.Sucursal.EliminarPermisoAuxiliar(new SucursalEliminarPermisoAuxiliarDto
            {
                codsucursal = codsucursal,
                codempresa  = codempresa
            }).GetAwaiter().GetResult();

        /// <summary>
        /// A null codigos is sent as a new empty list, so the service always gets a list. Null
        /// strings become "", and failure is reported as in GuardarAtomico.
        /// </summary>
        public void GuardarPermisoPlataformaAtomico(string codsucursal, string tipo1, string tipo2, int codempresa, System.Collections.Generic.List<string> codigos)
        {
            var r = ServiceLocator.Sucursal.GuardarPermisoPlataformaAtomico(new SucursalPermisoPlataformaGuardarAtomicoInputDto
            {
                codsucursal = codsucursal ?? "",
                tipo1       = tipo1 ?? "",
                tipo2       = tipo2 ?? "",
                codempresa  = codempresa,
                codigos     = codigos ?? new System.Collections.Generic.List<string>()
            }).GetAwaiter().GetResult();
            if (r == null || !r.Success)
                throw new System.Exception(r?.Error ?? "No se pudieron guardar los permisos de plataforma.");
        }

        #endregion

        #region CRUD sync y operaciones async

        /// <summary>
        /// Builds the same DTO as Modificar. No result object is checked, so a failure shows up
        /// only if the service call itself throws.
        /// </summary>
        public void Agregar()
            => ServiceLocator.Sucursal.Agregar(new SucursalWriteInputDto
            {
                codsucursal        = this.codsucursal ?? "",
                sucursal           = this.sucursal ?? "",
                serie              = this.serie ?? "",
                codalmacen         = this.codalmacen ?? "",
                multiturnos        = this.multiturnos,
                codempresa         = this.codempresa
            }).GetAwaiter().GetResult();

        /// <summary>
        /// Same payload as Agregar, sent to the update operation instead.
        /// </summary>
        public void Modificar()
            => ServiceLocator.Sucursal.Modificar(new SucursalWriteInputDto
            {
                codsucursal        = this.codsucursal ?? "",
                sucursal           = this.sucursal ?? "",
                serie              = this.serie ?? "",
                codalmacen         = this.codalmacen ?? "",
                multiturnos        = this.multiturnos,
                codempresa         = this.codempresa
            }).GetAwaiter().GetResult();

        /// <summary>
        /// The Async methods below return the same table shapes and apply the same null handling as
        /// their blocking twins above.
        /// </summary>
        public async Task<DataTable> Top1Async(string sucursal, int codempresa)
        {
            var d = await ServiceLocator.Sucursal.Top1(sucursal, codempresa)
                .ConfigureAwait(false);

            return DtosToDataTable(d != null ? new() { d } : new());
        }

        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
            => DtosToDataTable(await ServiceLocator.Sucursal.ObtenerTodos(codempresa)
                .ConfigureAwait(false));

        public async Task<DataTable> ObtenerSucursalesAsync(
            string usuario,
            int codempresa)
            => DtosToDataTable(
                await ServiceLocator.Sucursal
                    .ObtenerSucursales(usuario, codempresa)
                    .ConfigureAwait(false));

        public async Task<DataTable> ObtenerSucursalAsync(
            string codsucursal,
            int codempresa)
        {
            var d = await ServiceLocator.Sucursal
                .ObtenerSucursal(codsucursal, codempresa)
                .ConfigureAwait(false);

            return DtosToDataTable(
                d != null
                    ? new() { d }
                    : new());
        }

        /// <summary>
        /// Same inline three-column layout as ObtenerPermisoPlataforma, with an int permiso column.
        /// </summary>
        public async Task<DataTable> ObtenerPermisoPlataformaAsync(
            string aux,
            string tipo1,
            string tipo2,
            int codempresa)
        {
            var lista = await ServiceLocator.Sucursal
                .ObtenerPermisoPlataforma(aux, tipo1, tipo2, codempresa)
                .ConfigureAwait(false);

            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("permiso", typeof(int));

            if (lista != null)
            {
                foreach (var d in lista)
                {
                    dt.Rows.Add(
                        d.Codigo ?? "",
                        d.Nombre ?? "",
                        d.permiso);
                }
            }

            return dt;
        }

        public async Task<DataTable> CboSucursalNuevoAsync(int codempresa)
            => CboToDataTable(
                await ServiceLocator.Sucursal
                    .CboSucursalNuevo(codempresa)
                    .ConfigureAwait(false));

        public async Task<DataTable> CboSucursalRRUUAsync(int codempresa)
            => CboToDataTable(
                await ServiceLocator.Sucursal
                    .CboSucursalRRUU(codempresa)
                    .ConfigureAwait(false));

        /// <summary>
        /// Same service call and table as CboSucursalEstaticoAsync and CboSucursalSerieAsync.
        /// </summary>
        public async Task<DataTable> CboSucursalEstaticoLegacyAsync(string usuario, int codempresa)
            => CboToDataTable(await ServiceLocator.Sucursal.CboSucursalEstatico(usuario, codempresa).ConfigureAwait(false));

        public async Task<DataTable> CboSucursalSerieAsync(string usuario, int codempresa)
            => CboToDataTable(await ServiceLocator.Sucursal.CboSucursalEstatico(usuario, codempresa).ConfigureAwait(false));

        public async Task<DataTable> CboSucursalEstaticoPronosticosAsync(string usuario)
            => CboToDataTable(await ServiceLocator.Sucursal.CboSucursalEstaticoPronosticos(usuario).ConfigureAwait(false));

        /// <summary>
        /// Same seven-column positional layout as PresupuestoDiario; the Rows.Add order must match
        /// the column order.
        /// </summary>
        public async Task<DataTable> PresupuestoDiarioAsync(string usuario, int codempresa)
        {
            var lista = await ServiceLocator.Sucursal.PresupuestoDiario(usuario, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codsucursal", typeof(string));
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("presupuestoVentaDiario", typeof(double));
            dt.Columns.AddDedup("presupuestoVentaMes", typeof(double));
            dt.Columns.AddDedup("provisioniva", typeof(double));
            dt.Columns.AddDedup("provisionarriendo", typeof(double));
            dt.Columns.AddDedup("provisionprestamo", typeof(double));
            if (lista != null)
                foreach (var d in lista)
                    dt.Rows.Add(d.codsucursal ?? "", d.codempresa, d.presupuestoVentaDiario, d.presupuestoVentaMes,
                        d.provisioniva, d.provisionarriendo, d.provisionprestamo);
            return dt;
        }

        public async Task<bool> ExisteRegAsync(string codsucursal, int codempresa)
            => await ServiceLocator.Sucursal.ExisteReg(codsucursal, codempresa).ConfigureAwait(false);

        public async Task<bool> ExistenMovimientosAsync(string codsucursal, int codempresa)
            => await ServiceLocator.Sucursal.ExistenMovimientos(codsucursal, codempresa).ConfigureAwait(false);

        public async Task<string> ObtenerUltimoCodAsync(int codempresa)
            => await ServiceLocator.Sucursal.ObtenerUltimoCod(codempresa).ConfigureAwait(false);

        /// <summary>
        /// Like ModificarSerie, this sends the properties without replacing nulls.
        /// </summary>
        public async Task ModificarSerieAsync()
            => await ServiceLocator.Sucursal.ModificarSerie(new SucursalModificarSerieDto
            {
                codsucursal = this.codsucursal,
                serie       = this.serie,
                codempresa  = this.codempresa
            }).ConfigureAwait(false);

        /// <summary>
        /// Same payload and the same throw on a null result or Success false as GuardarAtomico, so
        /// callers must catch the exception from the awaited task.
        /// </summary>
        public async Task GuardarAtomicoAsync(bool esNuevo)
        {
            var r = await ServiceLocator.Sucursal.GuardarAtomico(new SucursalGuardarAtomicoInputDto
            {
                EsNuevo     = esNuevo,
                codsucursal = codsucursal ?? "",
                sucursal    = sucursal ?? "",
                serie       = serie ?? "",
                codalmacen  = codalmacen ?? "",
                multiturnos = multiturnos,
                codempresa  = codempresa
            }).ConfigureAwait(false);

            if (r == null || !r.Success)
                throw new System.Exception(r?.Error ?? "No se pudo guardar la sucursal.");
        }

        public async Task EliminarAsync(string codsucursal, int codempresa)
            => await ServiceLocator.Sucursal.Eliminar(codsucursal ?? "", codempresa).ConfigureAwait(false);

        public async Task AgregarPermisosAuxiliarAsync(string codigo, string tipo1, string tipo2, string aux, int codempresa)
            => await ServiceLocator.Sucursal.AgregarPermisosAuxiliar(new SucursalPermisoAuxiliarDto
            {
                codigo     = codigo,
                tipo1      = tipo1,
                tipo2      = tipo2,
                aux        = aux,
                codempresa = codempresa
            }).ConfigureAwait(false);

        public async Task EliminarPermisoAuxiliarAsync(string codsucursal, int codempresa)
            => await ServiceLocator.Sucursal.EliminarPermisoAuxiliar(new SucursalEliminarPermisoAuxiliarDto
            {
                codsucursal = codsucursal,
                codempresa  = codempresa
            }).ConfigureAwait(false);

        /// <summary>
        /// A null codigos becomes an empty list, and failure throws as in the blocking version.
        /// </summary>
        public async Task GuardarPermisoPlataformaAtomicoAsync(string codsucursal, string tipo1, string tipo2, int codempresa, System.Collections.Generic.List<string> codigos)
        {
            var r = await ServiceLocator.Sucursal.GuardarPermisoPlataformaAtomico(new SucursalPermisoPlataformaGuardarAtomicoInputDto
            {
                codsucursal = codsucursal ?? "",
                tipo1       = tipo1 ?? "",
                tipo2       = tipo2 ?? "",
                codempresa  = codempresa,
                codigos     = codigos ?? new System.Collections.Generic.List<string>()
            }).ConfigureAwait(false);
            if (r == null || !r.Success)
                throw new System.Exception(r?.Error ?? "No se pudieron guardar los permisos de plataforma.");
        }

        /// <summary>
        /// As with Agregar, no result is inspected after the await.
        /// </summary>
        public async Task AgregarAsync()
            => await ServiceLocator.Sucursal.Agregar(new SucursalWriteInputDto
            {
                codsucursal        = this.codsucursal ?? "",
                sucursal           = this.sucursal ?? "",
                serie              = this.serie ?? "",
                codalmacen         = this.codalmacen ?? "",
                multiturnos        = this.multiturnos,
                codempresa         = this.codempresa
            }).ConfigureAwait(false);

        public async Task ModificarAsync()
            => await ServiceLocator.Sucursal.Modificar(new SucursalWriteInputDto
            {
                codsucursal        = this.codsucursal ?? "",
                sucursal           = this.sucursal ?? "",
                serie              = this.serie ?? "",
                codalmacen         = this.codalmacen ?? "",
                multiturnos        = this.multiturnos,
                codempresa         = this.codempresa
            }).ConfigureAwait(false);

        #endregion

        #region Helpers

        /// <summary>
        /// Applies the same guards as the loading constructor: a blank code or codempresa &lt;= 0
        /// returns without a call, and a null DTO leaves every property unchanged.
        /// </summary>
        private async Task InitializeFromApiAsync(
            string codsucursal,
            int codempresa)
        {
            if (string.IsNullOrWhiteSpace(codsucursal) || codempresa <= 0)
                return;

            var d = await ServiceLocator.Sucursal
                .CargarPorPK(codsucursal, codempresa)
                .ConfigureAwait(false);

            if (d != null)
                CopyFrom(d);
        }


        /// <summary>
        /// Gives other code in the assembly access to the private CboToDataTable layout, Codigo and
        /// Nombre, for any SucursalCboDto list.
        /// </summary>
        internal static DataTable MovBancoCatalogo_ToDataTable(System.Collections.Generic.List<Entidades.Contracts.Dtos.SucursalCboDto> lista)
            => CboToDataTable(lista);

        /// <summary>
        /// Overwrites all eight properties from the DTO, replacing null strings with "" so that
        /// loaded values keep the same non-null state as the defaults.
        /// </summary>
        private void CopyFrom(SucursalDto d)
        {
            this.codsucursal  = d.codsucursal ?? "";
            this.sucursal     = d.sucursal ?? "";
            this.codempresa   = d.codempresa;
            this.multiturnos  = d.multiturnos;
            this.serie        = d.serie ?? "";
            this.codalmacen   = d.codalmacen ?? "";
            this.codalmacen2  = d.codalmacen2 ?? "";
            this.codcajafija  = d.codcajafija ?? "";
        }

        /// <summary>
        /// Declares ten columns; the last two, Almacen and permiso, have no matching property and
        /// come only from the DTO. Values are added by position, so adding or reordering a column
        /// needs the same change in the Rows.Add call.
        /// </summary>
        private static DataTable DtosToDataTable(System.Collections.Generic.List<SucursalDto>? lista)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codsucursal", typeof(string));
            dt.Columns.AddDedup("sucursal", typeof(string));
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("serie", typeof(string));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("codalmacen2", typeof(string));
            dt.Columns.AddDedup("multiturnos", typeof(int));
            dt.Columns.AddDedup("codcajafija", typeof(string));
            dt.Columns.AddDedup("Almacen", typeof(string));
            dt.Columns.AddDedup("permiso", typeof(string));
            if (lista != null)
                foreach (var d in lista)
                    dt.Rows.Add(d.codsucursal ?? "", d.sucursal ?? "", d.codempresa, d.serie ?? "",
                        d.codalmacen ?? "", d.codalmacen2 ?? "", d.multiturnos,
                        d.codcajafija ?? "", d.Almacen ?? "", d.permiso ?? "");
            return dt;
        }

        /// <summary>
        /// The two-column shape shared by every Cbo query and by MovBancoCatalogo_ToDataTable. A
        /// null list gives an empty table, and null codes or names become "".
        /// </summary>
        private static DataTable CboToDataTable(System.Collections.Generic.List<SucursalCboDto>? lista)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            if (lista != null)
                foreach (var d in lista)
                    dt.Rows.Add(d.Codigo ?? "", d.Nombre ?? "");
            return dt;
        }

        #endregion
    }

}
