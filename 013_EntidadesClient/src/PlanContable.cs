/*
 * Wraps the remote plan-of-accounts service reached through ServiceLocator.PlanContable. Each
 * operation is offered as a blocking method, an awaited async method, or a method that returns the
 * service task unchanged. Tabular responses arrive as GalvefenTablaDto and go through ToDtTipado,
 * which unwraps JSON values with Unwrap and picks each column's type from its first non-null
 * value. Single-account loads (the constructor, CreateAsync, ObtenerAsync) call Top1 and copy the
 * DTO onto the instance properties, and every form of Agregar and Modificar sends those same
 * properties back through BuildDto. Apart from those properties nothing is stored, so query
 * methods work on any instance, including one that was never loaded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    // PlanContable: cuentas del plan contable a través de la API (ServiceLocator.PlanContable).
    // - Instancia y estática llaman a la API sin estado compartido.
    // - Los resultados tabulares se devuelven como DataTable construido desde el DTO tabular.
    // - Las propiedades tipadas (codcuenta, descripcion, ...) alimentan BuildDto() en Agregar/Modificar.
    public class PlanContable
    {
        /// <summary>
        /// Gives other classes in the assembly the same typed conversion, so a catalog table
        /// fetched elsewhere gets the same column rules; a null table yields an empty DataTable
        /// with no columns.
        /// </summary>
        internal static DataTable MovBancoCatalogo_ToDataTable(GalvefenTablaDto tabla)
        {
            return ToDtTipado(tabla);
        }

        // --- Operaciones de instancia ------------------------------------------------
        public async Task<int> CantRegAsync(int codempresaArg) { return await ServiceLocator.PlanContable.CantReg(codempresaArg).ConfigureAwait(false); }
        /// <summary>
        /// Same service call and conversion as ObtenerTodosAsync further down, so both return
        /// identical tables.
        /// </summary>
        public async Task<DataTable> ObtenerTodosLegacyAsync(int codempresaArg) { return ToDtTipado(await ServiceLocator.PlanContable.ObtenerTodos(codempresaArg).ConfigureAwait(false)); }
        public async Task<DataTable> ObtenerCuentasAperturaAsync(int codempresaArg) { return ToDtTipado(await ServiceLocator.PlanContable.ObtenerCuentasApertura(codempresaArg).ConfigureAwait(false)); }
        public async Task<DataTable> CboObtenerAsync(int codempresaArg) { return ToDtTipado(await ServiceLocator.PlanContable.CboObtener(codempresaArg).ConfigureAwait(false)); }

        /// <summary>
        /// Null and empty codigo or nombre are both sent as null, so the service cannot tell an
        /// omitted filter from an empty one; for example nombre "" and nombre null produce the same
        /// request.
        /// </summary>
        public async Task<DataTable> BuscarLegacyAsync(int codempresaArg, string codigo = null, string nombre = null, bool descripcionContiene = false)
        {
            return ToDtTipado(await ServiceLocator.PlanContable.Buscar(new PlanContableBuscarInputDto
                { codempresa = codempresaArg, codigo = string.IsNullOrEmpty(codigo) ? null : codigo, nombre = string.IsNullOrEmpty(nombre) ? null : nombre, descripcionContiene = descripcionContiene }).ConfigureAwait(false));
        }

        public async Task<DataTable> ObtenerCuentaTipoAsync(string tipo, int codempresaArg) { return ToDtTipado(await ServiceLocator.PlanContable.ObtenerCuentaTipo(tipo, codempresaArg).ConfigureAwait(false)); }
        public async Task<DataTable> ObtenerTodosBusquedaArbolTitulo1Async(int codempresaArg) { return ToDtTipado(await ServiceLocator.PlanContable.ObtenerTodosBusquedaArbolTitulo1(codempresaArg).ConfigureAwait(false)); }
        public async Task<DataTable> ObtenerTodosBusquedaArbolTitulo2Async(int codempresaArg) { return ToDtTipado(await ServiceLocator.PlanContable.ObtenerTodosBusquedaArbolTitulo2(codempresaArg).ConfigureAwait(false)); }
        public async Task<DataTable> ObtenerTodosBusquedaArbolTitulo3Async(int codempresaArg) { return ToDtTipado(await ServiceLocator.PlanContable.ObtenerTodosBusquedaArbolTitulo3(codempresaArg).ConfigureAwait(false)); }
        public async Task<DataTable> ObtenerTodosBusquedaArbolTitulo4Async(int codempresaArg) { return ToDtTipado(await ServiceLocator.PlanContable.ObtenerTodosBusquedaArbolTitulo4(codempresaArg).ConfigureAwait(false)); }
        public async Task<DataTable> ObtenerTodosBusquedaArbolMovAsync(int codempresaArg) { return ToDtTipado(await ServiceLocator.PlanContable.ObtenerTodosBusquedaArbolMov(codempresaArg).ConfigureAwait(false)); }
        public async Task<DataTable> ObtenerTodosPlanCompletoAsync(int codempresaArg) { return ToDtTipado(await ServiceLocator.PlanContable.ObtenerTodosPlanCompleto(codempresaArg).ConfigureAwait(false)); }
        public async Task<DataTable> ObtenerTodosMovimientosLegacyAsync(int codempresaArg) { return ToDtTipado(await ServiceLocator.PlanContable.ObtenerTodosMovimientos(codempresaArg).ConfigureAwait(false)); }
        /// <summary>
        /// Calls the service's Cbo, the same endpoint used by Cbo2Async, CboAsync, Cbo and Cbo2, so
        /// all five return the same data.
        /// </summary>
        public async Task<DataTable> CboLegacyAsync(int codempresaArg) { return ToDtTipado(await ServiceLocator.PlanContable.Cbo(codempresaArg).ConfigureAwait(false)); }
        public async Task<DataTable> CboObtenerCuentasMovAsync(int codempresaArg) { return ToDtTipado(await ServiceLocator.PlanContable.CboObtenerCuentasMov(codempresaArg).ConfigureAwait(false)); }
        /// <summary>
        /// Despite its name this calls Cbo, not a separate endpoint, so its result matches
        /// CboLegacyAsync.
        /// </summary>
        public async Task<DataTable> Cbo2Async(int codempresaArg) { return ToDtTipado(await ServiceLocator.PlanContable.Cbo(codempresaArg).ConfigureAwait(false)); }
        public async Task<DataTable> ObtenerTodosMovimientos2Async(int codempresaArg) { return ToDtTipado(await ServiceLocator.PlanContable.ObtenerTodosMovimientos2(codempresaArg).ConfigureAwait(false)); }
        public async Task<bool> ExisteRegLegacyAsync(string codcuentaArg, int codempresaArg) { return await ServiceLocator.PlanContable.ExisteReg(codcuentaArg, codempresaArg).ConfigureAwait(false); }
        public async Task<bool> ExisteReg2Async(string codcuentaArg, int codempresaArg) { return await ServiceLocator.PlanContable.ExisteReg2(codcuentaArg, codempresaArg).ConfigureAwait(false); }

        /// <summary>
        /// The four codes and the company go into one input DTO exactly as given, without the
        /// empty-to-null normalization that Buscar applies, and the answer comes back as a table
        /// rather than a bool.
        /// </summary>
        public async Task<DataTable> ExisteCuenta4LegacyAsync(string codcuenta1, string codcuenta2, string codcuenta3, string codcuenta4, int codempresaArg)
        {
            return ToDtTipado(await ServiceLocator.PlanContable.ExisteCuenta4(new PlanContableExisteCuenta4InputDto
                { codcuenta1 = codcuenta1, codcuenta2 = codcuenta2, codcuenta3 = codcuenta3, codcuenta4 = codcuenta4, codempresa = codempresaArg }).ConfigureAwait(false));
        }

        public async Task<bool> ExisteRegCuentaLegacyAsync(string codcuentaArg, int codempresaArg) { return await ServiceLocator.PlanContable.ExisteRegCuenta(codcuentaArg, codempresaArg).ConfigureAwait(false); }
        public async Task<bool> EsdeMovimientoAsync(string codcuentaArg, int codempresaArg) { return await ServiceLocator.PlanContable.EsdeMovimiento(codcuentaArg, codempresaArg).ConfigureAwait(false); }

        /// <summary>
        /// BuildDto copies codcuenta through manejaauxiliar plus naturaleza and
        /// naturalezaExcepcion; naturalezaGrupo and the tipoCentro properties are not sent. After
        /// CreateAsync or the constructor, naturaleza is "" and naturalezaExcepcion is null, and
        /// those defaults are what the service receives.
        /// </summary>
        public async Task AgregarLegacyAsync()
        {
            await ServiceLocator.PlanContable.Agregar(BuildDto()).ConfigureAwait(false);
        }

        /// <summary>
        /// A null list becomes an empty one, so the service is always called and always receives a
        /// list.
        /// </summary>
        public async Task<ImportarCatalogoResultDto> ImportarAtomicoAsync(List<PlanContableDto> items)
        {
            return await ServiceLocator.PlanContable.ImportarAtomico(items ?? new List<PlanContableDto>()).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the same field set as AgregarLegacyAsync; a load through ObtenerAsync beforehand
        /// is the only way the stored naturaleza values are sent back instead of the defaults.
        /// </summary>
        public async Task ModificarLegacyAsync()
        {
            await ServiceLocator.PlanContable.Modificar(BuildDto()).ConfigureAwait(false);
        }
        public async Task EliminarLegacyAsync(string codcuentaArg, int codempresaArg) { await ServiceLocator.PlanContable.Eliminar(codcuentaArg, codempresaArg).ConfigureAwait(false); }
        public async Task EliminarTodoLegacyAsync(int codempresaArg) { await ServiceLocator.PlanContable.EliminarTodo(codempresaArg).ConfigureAwait(false); }
        /// <summary>
        /// The input is passed through unchanged, null included, and the service's result DTO is
        /// returned as is.
        /// </summary>
        public async Task<CargaPlanContableAtomicoResultDto> CargarPlanAtomicoAsync(CargaPlanContableAtomicoInputDto input) { return await ServiceLocator.PlanContable.CargarPlanAtomicoAsync(input).ConfigureAwait(false); }
        public async Task<string> CopiarPlanContableLegacyAsync(int codempresaorigen, int codempresadestino) { return await ServiceLocator.PlanContable.CopiarPlanContable(codempresaorigen, codempresadestino).ConfigureAwait(false); }
        public async Task<DataTable> BuscaCuentaContableAdelantoClienteAsync(string codcliente, int codempresaArg) { return ToDtTipado(await ServiceLocator.PlanContable.BuscaCuentaContableAdelantoCliente(codcliente, codempresaArg).ConfigureAwait(false)); }
        public async Task<string> OrganizaCuentaMadreAsync(int codempresaArg) { return await ServiceLocator.PlanContable.OrganizaCuentaMadre(codempresaArg).ConfigureAwait(false); }
        public async Task<DataTable> ObtenerTodosNombreAsync(string nombre, int codempresaArg) { return ToDtTipado(await ServiceLocator.PlanContable.ObtenerTodosNombre(nombre, codempresaArg).ConfigureAwait(false)); }
        public async Task<DataTable> ObtenerCuentasGeneralesAsync(int codempresaArg) { return ToDtTipado(await ServiceLocator.PlanContable.ObtenerCuentasGenerales(codempresaArg).ConfigureAwait(false)); }
        public async Task<DataTable> ObtenerTodosNombreDetalle_porCentroAsync(string centroArg, int codempresaArg) { return ToDtTipado(await ServiceLocator.PlanContable.ObtenerTodosNombreDetalle_porCentro(centroArg, codempresaArg).ConfigureAwait(false)); }
        public async Task<DataTable> ObtenerTodosNombreDetalleAsync(string nombre, int codempresaArg) { return ToDtTipado(await ServiceLocator.PlanContable.ObtenerTodosNombreDetalle(nombre, codempresaArg).ConfigureAwait(false)); }
        public async Task<DataTable> ObtenerPorGrupoAsync(string nombre, int codempresaArg) { return ToDtTipado(await ServiceLocator.PlanContable.ObtenerPorGrupo(nombre, codempresaArg).ConfigureAwait(false)); }
        public async Task<bool> CuentaGastoCostoAsync(string codcuentaArg, int codempresaArg) { return await ServiceLocator.PlanContable.CuentaGastoCosto(codcuentaArg, codempresaArg).ConfigureAwait(false); }

        // --- Estado de instancia -----------------------------------------------------
        public string codcuenta { get; set; } = "";
        /// <summary>
        /// String properties start as "" and the loaders replace null DTO strings with "", so they
        /// are non-null after any load; int properties stay 0 when Top1 finds nothing.
        /// </summary>
        public string descripcion { get; set; } = "";
        public int inutilizado { get; set; }
        public int exc_pat { get; set; }
        public string monetario { get; set; } = "";
        public string tipo_pat { get; set; } = "";
        public string centro { get; set; } = "";
        public int codempresa { get; set; }
        public int manejaauxiliar { get; set; }

        // Campos de clasificación de la cuenta, cargados por ObtenerAsync().
        public string naturaleza { get; set; } = "";
        /// <summary>
        /// Nullable. Only ObtenerAsync fills it and BuildDto forwards it, so null here means either
        /// that the server sent none or that the instance was not loaded through ObtenerAsync.
        /// </summary>
        public bool? naturalezaExcepcion { get; set; }
        public string naturalezaGrupo { get; set; } = "";
        /// <summary>
        /// Filled by ObtenerAsync from the DTO's tipoCentro field.
        /// </summary>
        public string tipoCentroActual { get; set; } = "";
        public string tipoCentroNombre { get; set; } = "";
        /// <summary>
        /// Unlike the other string properties it has no "" initializer, so it starts as null.
        /// </summary>
        public string tipoCentro { get; set; }

        /// <summary>
        /// Copies the nine base fields from Top1 and leaves the classification fields at their
        /// defaults. When Top1 returns null nothing is copied, so a missing account shows up as
        /// codcuenta "" rather than the requested code.
        /// </summary>
        private async Task InitializeFromApiAsync1(string codcuenta, int codempresaArg)
        {
            PlanContableDto d = await ServiceLocator.PlanContable.Top1(codcuenta, codempresaArg).ConfigureAwait(false);
            if (d != null)
            {
                // The this. prefix is needed because the parameter codcuenta hides the property of
                // the same name.
                this.codcuenta = d.codcuenta ?? "";
                this.descripcion = d.descripcion ?? "";
                this.inutilizado = d.inutilizado;
                this.exc_pat = d.exc_pat;
                this.monetario = d.monetario ?? "";
                this.tipo_pat = d.tipo_pat ?? "";
                this.centro = d.centro ?? "";
                this.codempresa = d.codempresa;
                this.manejaauxiliar = d.manejaauxiliar;
            }
        }

        /// <summary>
        /// Async factory. The instance is returned only after Top1 completes, so a half-loaded
        /// object never reaches the caller, and a service failure surfaces as the task's exception.
        /// </summary>
        public static async Task<PlanContable> CreateAsync(string codcuenta, int codempresaArg)
        {
            var inst = new PlanContable();
            await inst.InitializeFromApiAsync1(codcuenta, codempresaArg).ConfigureAwait(false);
            return inst;
        }

        /// <summary>
        /// An empty instance, used to fill properties before Agregar or to call the query methods,
        /// which ignore instance state.
        /// </summary>
        public PlanContable() { }

        public PlanContable(string codcuenta, int codempresaArg)
        {
            // Blocks the calling thread until Top1 finishes. GetAwaiter().GetResult() rethrows the
            // service's exception directly instead of wrapping it in an AggregateException.
            PlanContableDto d = ServiceLocator.PlanContable.Top1(codcuenta, codempresaArg).GetAwaiter().GetResult();
            if (d != null)
            {
                this.codcuenta = d.codcuenta ?? "";
                this.descripcion = d.descripcion ?? "";
                this.inutilizado = d.inutilizado;
                this.exc_pat = d.exc_pat;
                this.monetario = d.monetario ?? "";
                this.tipo_pat = d.tipo_pat ?? "";
                this.centro = d.centro ?? "";
                this.codempresa = d.codempresa;
                this.manejaauxiliar = d.manejaauxiliar;
            }
        }

        // Variante async del constructor; además carga la clasificación de la cuenta.
        public static async Task<PlanContable> ObtenerAsync(string codcuenta, int codempresaArg)
        {
            // Unlike CreateAsync and the constructor, this path also copies the five
            // classification fields, so a Modificar after this load sends the stored naturaleza
            // and naturalezaExcepcion instead of the defaults.
            var inst = new PlanContable();
            PlanContableDto d = await ServiceLocator.PlanContable.Top1(codcuenta, codempresaArg).ConfigureAwait(false);
            if (d != null)
            {
                inst.codcuenta = d.codcuenta ?? "";
                inst.descripcion = d.descripcion ?? "";
                inst.inutilizado = d.inutilizado;
                inst.exc_pat = d.exc_pat;
                inst.monetario = d.monetario ?? "";
                inst.tipo_pat = d.tipo_pat ?? "";
                inst.centro = d.centro ?? "";
                inst.codempresa = d.codempresa;
                inst.manejaauxiliar = d.manejaauxiliar;
                inst.naturaleza = d.naturaleza ?? "";
                inst.naturalezaExcepcion = d.naturalezaExcepcion;
                inst.naturalezaGrupo = d.naturalezaGrupo ?? "";
                // The DTO's tipoCentro goes into tipoCentroActual, not into the tipoCentro
                // property, which stays null.
                inst.tipoCentroActual = d.tipoCentro ?? "";
                inst.tipoCentroNombre = d.tipoCentroNombre ?? "";
            }
            // Returned even when Top1 found nothing, with every property at its default, so the
            // caller gets an instance rather than null.
            return inst;
        }

        // --- Operaciones de instancia ------------------------------------------------
        public int CantReg(int codempresaArg) { return ServiceLocator.PlanContable.CantReg(codempresaArg).GetAwaiter().GetResult(); }

        public DataTable ObtenerTodos(int codempresaArg)
        {
            return ToDtTipado(ServiceLocator.PlanContable.ObtenerTodos(codempresaArg).GetAwaiter().GetResult());
        }
        public async Task<DataTable> ObtenerTodosAsync(int codempresaArg)
        {
            return ToDtTipado(await ServiceLocator.PlanContable.ObtenerTodos(codempresaArg).ConfigureAwait(false));
        }

        public DataTable ObtenerCuentasApertura(int codempresaArg)
        {
            return ToDtTipado(ServiceLocator.PlanContable.ObtenerCuentasApertura(codempresaArg).GetAwaiter().GetResult());
        }

        public DataTable CboObtener(int codempresaArg)
        {
            return ToDtTipado(ServiceLocator.PlanContable.CboObtener(codempresaArg).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Applies the same empty-to-null normalization of codigo and nombre as the async versions,
        /// so the sync and async search send identical requests.
        /// </summary>
        public DataTable Buscar(int codempresaArg, string codigo = null, string nombre = null, bool descripcionContiene = false)
        {
            return ToDtTipado(ServiceLocator.PlanContable.Buscar(new PlanContableBuscarInputDto
                { codempresa = codempresaArg, codigo = string.IsNullOrEmpty(codigo) ? null : codigo, nombre = string.IsNullOrEmpty(nombre) ? null : nombre, descripcionContiene = descripcionContiene }).GetAwaiter().GetResult());
        }
        /// <summary>
        /// Identical request and conversion to BuscarLegacyAsync.
        /// </summary>
        public async Task<DataTable> BuscarAsync(int codempresaArg, string codigo = null, string nombre = null, bool descripcionContiene = false)
        {
            return ToDtTipado(await ServiceLocator.PlanContable.Buscar(new PlanContableBuscarInputDto
                { codempresa = codempresaArg, codigo = string.IsNullOrEmpty(codigo) ? null : codigo, nombre = string.IsNullOrEmpty(nombre) ? null : nombre, descripcionContiene = descripcionContiene }).ConfigureAwait(false));
        }

        public DataTable ObtenerCuentaTipo(string tipo, int codempresaArg)
        {
            return ToDtTipado(ServiceLocator.PlanContable.ObtenerCuentaTipo(tipo, codempresaArg).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Titulo1 to Titulo4 and Mov each call their own service method; the rows for each tree
        /// level are chosen by the server, and each goes through the same typed conversion.
        /// </summary>
        public DataTable ObtenerTodosBusquedaArbolTitulo1(int codempresaArg) { return ToDtTipado(ServiceLocator.PlanContable.ObtenerTodosBusquedaArbolTitulo1(codempresaArg).GetAwaiter().GetResult()); }
        public DataTable ObtenerTodosBusquedaArbolTitulo2(int codempresaArg) { return ToDtTipado(ServiceLocator.PlanContable.ObtenerTodosBusquedaArbolTitulo2(codempresaArg).GetAwaiter().GetResult()); }
        public DataTable ObtenerTodosBusquedaArbolTitulo3(int codempresaArg) { return ToDtTipado(ServiceLocator.PlanContable.ObtenerTodosBusquedaArbolTitulo3(codempresaArg).GetAwaiter().GetResult()); }
        public DataTable ObtenerTodosBusquedaArbolTitulo4(int codempresaArg) { return ToDtTipado(ServiceLocator.PlanContable.ObtenerTodosBusquedaArbolTitulo4(codempresaArg).GetAwaiter().GetResult()); }
        public DataTable ObtenerTodosBusquedaArbolMov(int codempresaArg) { return ToDtTipado(ServiceLocator.PlanContable.ObtenerTodosBusquedaArbolMov(codempresaArg).GetAwaiter().GetResult()); }
        public DataTable ObtenerTodosPlanCompleto(int codempresaArg) { return ToDtTipado(ServiceLocator.PlanContable.ObtenerTodosPlanCompleto(codempresaArg).GetAwaiter().GetResult()); }

        public DataTable ObtenerTodosMovimientos(int codempresaArg)
        {
            return ToDtTipado(ServiceLocator.PlanContable.ObtenerTodosMovimientos(codempresaArg).GetAwaiter().GetResult());
        }
        public async Task<DataTable> ObtenerTodosMovimientosAsync(int codempresaArg)
        {
            return ToDtTipado(await ServiceLocator.PlanContable.ObtenerTodosMovimientos(codempresaArg).ConfigureAwait(false));
        }
        public DataTable Cbo(int codempresaArg) { return ToDtTipado(ServiceLocator.PlanContable.Cbo(codempresaArg).GetAwaiter().GetResult()); }
        public async Task<DataTable> CboAsync(int codempresaArg)
        {
            return ToDtTipado(await ServiceLocator.PlanContable.Cbo(codempresaArg).ConfigureAwait(false));
        }
        public DataTable CboObtenerCuentasMov(int codempresaArg) { return ToDtTipado(ServiceLocator.PlanContable.CboObtenerCuentasMov(codempresaArg).GetAwaiter().GetResult()); }
        /// <summary>
        /// Same Cbo endpoint as Cbo, so both return the same table.
        /// </summary>
        public DataTable Cbo2(int codempresaArg) { return ToDtTipado(ServiceLocator.PlanContable.Cbo(codempresaArg).GetAwaiter().GetResult()); }
        public DataTable ObtenerTodosMovimientos2(int codempresaArg) { return ToDtTipado(ServiceLocator.PlanContable.ObtenerTodosMovimientos2(codempresaArg).GetAwaiter().GetResult()); }
        public bool ExisteReg(string codcuentaArg, int codempresaArg) { return ServiceLocator.PlanContable.ExisteReg(codcuentaArg, codempresaArg).GetAwaiter().GetResult(); }
        /// <summary>
        /// Returns the service task without awaiting it, so no state machine or ConfigureAwait is
        /// added here. Any exception the service call throws before it returns its task reaches the
        /// caller immediately rather than through the task.
        /// </summary>
        public Task<bool> ExisteRegAsync(string codcuentaArg, int codempresaArg) { return ServiceLocator.PlanContable.ExisteReg(codcuentaArg, codempresaArg); }
        public bool ExisteReg2(string codcuentaArg, int codempresaArg) { return ServiceLocator.PlanContable.ExisteReg2(codcuentaArg, codempresaArg).GetAwaiter().GetResult(); }

        public DataTable ExisteCuenta4(string codcuenta1, string codcuenta2, string codcuenta3, string codcuenta4, int codempresaArg)
        {
            return ToDtTipado(ServiceLocator.PlanContable.ExisteCuenta4(new PlanContableExisteCuenta4InputDto
                { codcuenta1 = codcuenta1, codcuenta2 = codcuenta2, codcuenta3 = codcuenta3, codcuenta4 = codcuenta4, codempresa = codempresaArg }).GetAwaiter().GetResult());
        }
        public async Task<DataTable> ExisteCuenta4Async(string codcuenta1, string codcuenta2, string codcuenta3, string codcuenta4, int codempresaArg)
        {
            return ToDtTipado(await ServiceLocator.PlanContable.ExisteCuenta4(new PlanContableExisteCuenta4InputDto
                { codcuenta1 = codcuenta1, codcuenta2 = codcuenta2, codcuenta3 = codcuenta3, codcuenta4 = codcuenta4, codempresa = codempresaArg }).ConfigureAwait(false));
        }

        /// <summary>
        /// Sync and async variants of ExisteRegCuenta hit the same endpoint; only the waiting
        /// differs.
        /// </summary>
        public bool ExisteRegCuenta(string codcuentaArg, int codempresaArg) { return ServiceLocator.PlanContable.ExisteRegCuenta(codcuentaArg, codempresaArg).GetAwaiter().GetResult(); }
        public Task<bool> ExisteRegCuentaAsync(string codcuentaArg, int codempresaArg) { return ServiceLocator.PlanContable.ExisteRegCuenta(codcuentaArg, codempresaArg); }
        public bool EsdeMovimiento(string codcuentaArg, int codempresaArg) { return ServiceLocator.PlanContable.EsdeMovimiento(codcuentaArg, codempresaArg).GetAwaiter().GetResult(); }

        // Propuesta del backend para el código de la cuenta hija. Async puro.
        public Task<PlanContablePropuestaCuentaHijaDto> ProponerCuentaHijaAsync(int codempresaArg, string tipo, string padre)
        {
            // Arguments pass straight through; the service decides which code it proposes for a
            // given tipo and padre, and the DTO is returned unchanged.
            return ServiceLocator.PlanContable.ProponerCuentaHija(codempresaArg, tipo, padre);
        }

        // Siguiente código hijo de una cuenta madre.
        public static Task<PlanContableSiguienteCuentaDto> SiguienteCuentaAsync(int codempresaArg, string madre)
        {
            // Static because it uses no instance state; madre is passed unchanged and the service
            // computes the next child code.
            return ServiceLocator.PlanContable.SiguienteCuenta(codempresaArg, madre);
        }

        public void Agregar()
        {
            // BuildDto is evaluated before the call, then the thread blocks until the insert
            // finishes; a service failure is rethrown here unwrapped.
            ServiceLocator.PlanContable.Agregar(BuildDto()).GetAwaiter().GetResult();
        }
        // Async puro.
        public Task AgregarAsync()
        {
            // BuildDto runs when AgregarAsync is called, so property changes made after the call
            // but before the task completes are not sent.
            return ServiceLocator.PlanContable.Agregar(BuildDto());
        }
        // Async puro para 'Actualizar'.
        public Task ModificarAsync()
        {
            // The DTO is also captured at call time here, with the same field set as Agregar.
            return ServiceLocator.PlanContable.Modificar(BuildDto());
        }
        // Carga completa del plan en una sola llamada.
        public ImportarCatalogoResultDto ImportarAtomico(List<PlanContableDto> items)
        {
            // The null list is replaced by an empty one, as in ImportarAtomicoAsync, before
            // blocking for the service result.
            return ServiceLocator.PlanContable.ImportarAtomico(items ?? new List<PlanContableDto>()).GetAwaiter().GetResult();
        }

        public void Modificar()
        {
            ServiceLocator.PlanContable.Modificar(BuildDto()).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Deletes by the given arguments, not by the instance's codcuenta or codempresa, so the
        /// instance does not need to be loaded first.
        /// </summary>
        public void Eliminar(string codcuentaArg, int codempresaArg) { ServiceLocator.PlanContable.Eliminar(codcuentaArg, codempresaArg).GetAwaiter().GetResult(); }
        public Task EliminarAsync(string codcuentaArg, int codempresaArg) { return ServiceLocator.PlanContable.Eliminar(codcuentaArg, codempresaArg); }
        /// <summary>
        /// Removes by company only; the call passes codempresaArg alone, with no account filter.
        /// </summary>
        public void EliminarTodo(int codempresaArg) { ServiceLocator.PlanContable.EliminarTodo(codempresaArg).GetAwaiter().GetResult(); }
        public Task EliminarTodoAsync(int codempresaArg) { return ServiceLocator.PlanContable.EliminarTodo(codempresaArg); }

        public CargaPlanContableAtomicoResultDto CargarPlanAtomico(CargaPlanContableAtomicoInputDto input)
        {
            return ServiceLocator.PlanContable.CargarPlanAtomicoAsync(input).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The first argument maps to the origin company and the second to the destination, and the
        /// service's string is returned unchanged.
        /// </summary>
        public string CopiarPlanContable(int codempresaorigen, int codempresadestino)
        {
            return ServiceLocator.PlanContable.CopiarPlanContable(codempresaorigen, codempresadestino).GetAwaiter().GetResult();
        }
        public Task<string> CopiarPlanContableAsync(int codempresaorigen, int codempresadestino)
        {
            return ServiceLocator.PlanContable.CopiarPlanContable(codempresaorigen, codempresadestino);
        }

        public DataTable BuscaCuentaContableAdelantoCliente(string codcliente, int codempresaArg) { return ToDtTipado(ServiceLocator.PlanContable.BuscaCuentaContableAdelantoCliente(codcliente, codempresaArg).GetAwaiter().GetResult()); }
        public string OrganizaCuentaMadre(int codempresaArg) { return ServiceLocator.PlanContable.OrganizaCuentaMadre(codempresaArg).GetAwaiter().GetResult(); }
        public DataTable ObtenerTodosNombre(string nombre, int codempresaArg) { return ToDtTipado(ServiceLocator.PlanContable.ObtenerTodosNombre(nombre, codempresaArg).GetAwaiter().GetResult()); }
        public DataTable ObtenerCuentasGenerales(int codempresaArg) { return ToDtTipado(ServiceLocator.PlanContable.ObtenerCuentasGenerales(codempresaArg).GetAwaiter().GetResult()); }
        public DataTable ObtenerTodosNombreDetalle_porCentro(string centroArg, int codempresaArg) { return ToDtTipado(ServiceLocator.PlanContable.ObtenerTodosNombreDetalle_porCentro(centroArg, codempresaArg).GetAwaiter().GetResult()); }
        public DataTable ObtenerTodosNombreDetalle(string nombre, int codempresaArg) { return ToDtTipado(ServiceLocator.PlanContable.ObtenerTodosNombreDetalle(nombre, codempresaArg).GetAwaiter().GetResult()); }
        public DataTable ObtenerPorGrupo(string nombre, int codempresaArg) { return ToDtTipado(ServiceLocator.PlanContable.ObtenerPorGrupo(nombre, codempresaArg).GetAwaiter().GetResult()); }
        public bool CuentaGastoCosto(string codcuentaArg, int codempresaArg) { return ServiceLocator.PlanContable.CuentaGastoCosto(codcuentaArg, codempresaArg).GetAwaiter().GetResult(); }

        // --- Helpers ---------------------------------------------------------------
        // DTO desde las propiedades del objeto; usado tanto por Agregar como por Modificar.
        private PlanContableDto BuildDto() => new PlanContableDto
        {
            codcuenta = codcuenta, descripcion = descripcion, inutilizado = inutilizado,
            exc_pat = exc_pat, monetario = monetario, tipo_pat = tipo_pat,
            centro = centro, codempresa = codempresa, manejaauxiliar = manejaauxiliar,
            naturaleza = naturaleza, naturalezaExcepcion = naturalezaExcepcion
        };

        /// <summary>
        /// Untyped conversion. Every column is typeof(object), cells are unwrapped, and null cells
        /// become DBNull. Unlike ToDtTipado, AcceptChanges is never called, so the rows stay in the
        /// Added state.
        /// </summary>
        private static DataTable ToDt(GalvefenTablaDto dto)
        {
            var dt = new DataTable();
            if (dto == null) return dt;
            foreach (string col in dto.Columnas) dt.Columns.AddDedup(col, typeof(object));
            foreach (List<object> fila in dto.Filas)
            {
                DataRow row = dt.NewRow();
                // The loop stops at the shorter of the row and the column list. For example, a row
                // with 5 cells against 3 columns keeps only the first 3, and a row with 2 cells
                // leaves the third at the new row's default, DBNull.
                for (int i = 0; i < fila.Count && i < dt.Columns.Count; i++) row[i] = Unwrap(fila[i]) ?? DBNull.Value;
                dt.Rows.Add(row);
            }
            return dt;
        }

        // Construye el DataTable según el primer valor no nulo de cada columna: si es texto
        // la columna es de string, si no de object; una columna sin ningún valor queda de
        // string. Los null se guardan como DBNull.
        private static DataTable ToDtTipado(GalvefenTablaDto src)
        {
            var dt = new DataTable();
            // A null source gives an empty table with no columns rather than null, so callers can
            // always read Rows.
            if (src == null) return dt;
            int nCols = src.Columnas.Count;
            // Values are unwrapped into fixed-width arrays first because each column's type must
            // be chosen before any row is added.
            var filas = new List<object[]>();
            foreach (List<object> fila in src.Filas)
            {
                var valores = new object[nCols];
                // Cells past nCols are ignored and missing cells stay null. For example, with 3
                // columns a 2-cell row has null in its third slot, which is later stored as
                // DBNull.
                for (int i = 0; i < nCols && i < fila.Count; i++) valores[i] = Unwrap(fila[i]);
                filas.Add(valores);
            }
            for (int i = 0; i < nCols; i++)
            {
                // Scans the rows top-down and stops at the first non-null value of column i; later
                // values play no part in choosing the type.
                bool tieneValor = false;
                bool esTexto = false;
                foreach (var valores in filas)
                {
                    if (valores[i] == null) continue;
                    tieneValor = true;
                    if (valores[i] is string) esTexto = true;
                    // Examples: null, "A", 7 gives a string column, because "A" is the first
                    // non-null value; 7, "A" gives an object column; an all-null column gives
                    // string. A date string already turned into DateTime by Unwrap counts as
                    // non-text, so its column becomes object.
                    break;
                }
                // Columns are added in source order, so column i of the table lines up with slot i
                // of every value array filled above.
                dt.Columns.AddDedup(src.Columnas[i], (esTexto || !tieneValor) ? typeof(string) : typeof(object));
            }
            foreach (var valores in filas)
            {
                DataRow row = dt.NewRow();
                // Null slots are written as DBNull.Value, the value DataRow uses for an empty
                // cell.
                for (int i = 0; i < nCols; i++) row[i] = valores[i] ?? DBNull.Value;
                dt.Rows.Add(row);
            }
            // AcceptChanges marks every row Unchanged, so GetChanges on the returned table reports
            // nothing until the caller edits it.
            dt.AcceptChanges();
            return dt;
        }

        // Los valores pueden llegar como JsonElement; los escalares se desenvuelven a tipos CLR.
        // Los strings con fecha en formato ISO 8601 se devuelven como DateTime; objetos y arreglos
        // se devuelven sin cambios.
        private static object Unwrap(object v)
        {
            if (v == null) return null;
            // Only JsonElement is transformed; values that were already deserialized to CLR types
            // fall through to the final return unchanged.
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.String:
                        string s = je.GetString();
                        // TryGetDateTime succeeds only for strings in the ISO 8601 form that
                        // System.Text.Json accepts, so a plain text such as "Caja" is returned as
                        // the string itself.
                        if (je.TryGetDateTime(out DateTime fecha)) return fecha;
                        return s;
                    case JsonValueKind.Number:
                        // Integers are tried first and become long. For example, 42 returns long
                        // 42, while 3.5 fails TryGetInt64 and returns double 3.5, so integer cells
                        // are long, never int.
                        if (je.TryGetInt64(out long l)) return l;
                        if (je.TryGetDouble(out double d)) return d;
                        // When neither conversion succeeds, the raw JSON number text is returned
                        // as a string.
                        return je.GetRawText();
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    // JSON null returns null, which both table builders then store as DBNull.
                    case JsonValueKind.Null: return null;
                }
            }
            // Object, array and undefined kinds leave the switch and come back as the original
            // JsonElement, as does any input that is not a JsonElement.
            return v;
        }
    }
}
