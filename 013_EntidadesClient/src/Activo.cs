/*
 * Wraps the remote asset service behind a mutable object whose public properties mirror one asset
 * record. It offers blocking and awaitable versions of each operation, all routed through
 * ServiceLocator.Activo. The blocking versions wait with GetAwaiter().GetResult(), so a failure
 * surfaces as the original exception rather than an AggregateException. Writes go from the
 * properties through ToDto to the service. Reads come back as DTO lists that the private mapping
 * helpers turn into DataTables with fixed column sets. An instance can be loaded through the
 * two-argument constructor or CreateAsync; both keep the constructor defaults when no record is
 * returned.
 */
namespace Entidades.Client
{
    using Entidades.Contracts.Dtos;
    using System.Collections.Generic;
    using System.Data;
    using System.Threading.Tasks;

    /// <summary>
    /// Cliente para operaciones de dominio Activo.
    /// </summary>
    public class Activo
    {
        // -------------------------------------------------------------------------
        // Métodos auxiliares de mapeo Dto <-> DataTable
        // -------------------------------------------------------------------------

        private ActivoDto ToDto()
        {
            // Snapshots the current property values into the DTO sent by Agregar, Modificar and
            // their async forms. Null strings become empty and a null tipoalta becomes NUEVO.
            // costo and residuo are widened from double to decimal with Convert.ToDecimal, so a
            // costo of 1234.5 is sent as 1234.5m. The property spelled codcuentaacumlada feeds the
            // DTO member codcuentaacumulada.
            return new ActivoDto
            {
                codactivo          = codactivo ?? "",
                descripcion        = descripcion ?? "",
                codtipo            = codtipo ?? "",
                serial             = serial ?? "",
                fechacompra        = fechacompra,
                fechainicio        = fechainicio,
                costo              = System.Convert.ToDecimal(costo),
                residuo            = System.Convert.ToDecimal(residuo),
                metodo             = metodo ?? "",
                vidautil           = vidautil,
                desincorporado     = desincorporado,
                fecharetiro        = fecharetiro,
                motivoretiro       = motivoretiro ?? "",
                codcuenta          = codcuenta ?? "",
                codcuentagasto     = codcuentagasto ?? "",
                codcuentaacumulada = codcuentaacumlada ?? "",
                clase              = clase ?? "",
                codempresa         = codempresa,
                ubicacion          = ubicacion ?? "",
                estado             = estado ?? "",
                tipoalta           = tipoalta ?? "NUEVO",
                codactivopadre     = codactivopadre ?? ""
            };
        }

        /// <summary>
        /// Builds the table returned by ObtenerTodos, ObtenerTodosPaginado, Buscar and their async
        /// forms, so all of them expose the same column names and types. A null list yields a table
        /// with the full schema and zero rows.
        /// </summary>
        private static DataTable ToDataTable(List<ActivoDto> list)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codactivo",          typeof(string));
            dt.Columns.AddDedup("descripcion",        typeof(string));
            dt.Columns.AddDedup("codtipo",            typeof(string));
            // A second column named codTipo, differing from codtipo only in case, is declared
            // right after it and receives the same codtipo value in each row.
            dt.Columns.AddDedup("codTipo",            typeof(string));
            dt.Columns.AddDedup("serial",             typeof(string));
            dt.Columns.AddDedup("fechacompra",        typeof(System.DateTime));
            dt.Columns.AddDedup("fechainicio",        typeof(System.DateTime));
            // Money columns in this table are double, while the report tables further down store
            // costo and residuo as decimal.
            dt.Columns.AddDedup("costo",              typeof(double));
            dt.Columns.AddDedup("residuo",            typeof(double));
            dt.Columns.AddDedup("metodo",             typeof(string));
            dt.Columns.AddDedup("vidautil",           typeof(int));
            dt.Columns.AddDedup("desincorporado",     typeof(int));
            dt.Columns.AddDedup("fecharetiro",        typeof(System.DateTime));
            dt.Columns.AddDedup("motivoretiro",       typeof(string));
            dt.Columns.AddDedup("codcuenta",          typeof(string));
            dt.Columns.AddDedup("codcuentagasto",     typeof(string));
            dt.Columns.AddDedup("codcuentaacumulada", typeof(string));
            dt.Columns.AddDedup("clase",              typeof(string));
            dt.Columns.AddDedup("codempresa",         typeof(int));
            dt.Columns.AddDedup("ubicacion",          typeof(string));
            dt.Columns.AddDedup("estado",             typeof(string));
            dt.Columns.AddDedup("tipoalta",           typeof(string));
            dt.Columns.AddDedup("codactivopadre",     typeof(string));
            dt.Columns.AddDedup("costoconsolidado",   typeof(double));

            if (list != null)
            {
                foreach (var f in list)
                {
                    dt.Rows.Add(new object[]
                    {
                        f.codactivo          ?? "",
                        f.descripcion        ?? "",
                        f.codtipo            ?? "",
                        f.codtipo            ?? "",
                        f.serial             ?? "",
                        f.fechacompra,
                        f.fechainicio,
                        f.costo,
                        f.residuo,
                        f.metodo             ?? "",
                        f.vidautil,
                        f.desincorporado,
                        f.fecharetiro,
                        f.motivoretiro       ?? "",
                        f.codcuenta          ?? "",
                        f.codcuentagasto     ?? "",
                        f.codcuentaacumulada ?? "",
                        f.clase              ?? "",
                        f.codempresa,
                        f.ubicacion          ?? "",
                        f.estado             ?? "",
                        f.tipoalta           ?? "NUEVO",
                        f.codactivopadre     ?? "",
                        System.Convert.ToDouble(f.costoconsolidado)
                    });
                }
            }

            // AcceptChanges moves every loaded row to the Unchanged state, so callers that later
            // inspect RowState or GetChanges see only their own edits, not the initial load.
            dt.AcceptChanges();
            return dt;
        }

        // -------------------------------------------------------------------------
        // Propiedades públicas
        // -------------------------------------------------------------------------
        public string   codactivo          { get; set; }
        public string   descripcion        { get; set; }
        public string   codtipo            { get; set; }
        public string   serial             { get; set; }
        public System.DateTime fechacompra { get; set; }
        public System.DateTime fechainicio { get; set; }
        public double   costo              { get; set; }
        public double   residuo            { get; set; }
        public string   metodo             { get; set; }
        public int      vidautil           { get; set; }
        public int      desincorporado     { get; set; }
        public System.DateTime fecharetiro { get; set; }
        public string   motivoretiro       { get; set; }
        public string   codcuenta          { get; set; }
        public string   codcuentagasto     { get; set; }
        /// <summary>
        /// Spelled codcuentaacumlada here. ToDto and both loaders map it to and from the DTO member
        /// codcuentaacumulada, so renaming either side means updating all three places.
        /// </summary>
        public string   codcuentaacumlada  { get; set; }
        public int      codempresa         { get; set; }
        public string   clase              { get; set; }
        public string   ubicacion          { get; set; }
        public string   estado             { get; set; }
        public string   tipoalta           { get; set; }
        public string   codactivopadre     { get; set; }
        public double   costoconsolidado   { get; set; }

        // -------------------------------------------------------------------------
        // Constructores
        // -------------------------------------------------------------------------
        public Activo()
        {
            // Gives every field a value so that ToDto and callers reading the properties start
            // from empty strings, zeros and fixed dates instead of nulls. The loaders below
            // overwrite these only when the service returns a record.
            codactivo          = "";
            descripcion        = "";
            codtipo            = "";
            serial             = "";
            // Dates start at 1 January 1901 instead of DateTime's default, and keep that value if
            // no record is loaded.
            fechacompra        = new System.DateTime(1901, 1, 1);
            fechainicio        = new System.DateTime(1901, 1, 1);
            costo              = 0;
            residuo            = 0;
            metodo             = "";
            vidautil           = 0;
            desincorporado     = 0;
            fecharetiro        = new System.DateTime(1901, 1, 1);
            motivoretiro       = "";
            codcuenta          = "";
            codcuentagasto     = "";
            codcuentaacumlada  = "";
            codempresa         = 0;
            clase              = "";
            ubicacion          = "";
            estado             = "";
            // tipoalta defaults to NUEVO here and in every null fallback in the mappers, so the
            // read and write paths share the same default.
            tipoalta           = "NUEVO";
            codactivopadre     = "";
            costoconsolidado   = 0;
        }

        /// <summary>
        /// Runs the parameterless constructor first so every field already holds its default, then
        /// blocks on Top1 until the record arrives. If Top1 returns null, as ActivoApiClient does
        /// on a 404 or 400 response, the defaults stay in place and no exception is raised. Other
        /// failures propagate out of the constructor.
        /// </summary>
        public Activo(string codactivo, int codempresa) : this()
        {
            var dto = ServiceLocator.Activo.Top1(codactivo, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                this.codactivo          = dto.codactivo   ?? "";
                this.descripcion        = dto.descripcion ?? "";
                this.codtipo            = dto.codtipo     ?? "";
                this.serial             = dto.serial      ?? "";
                this.fechacompra        = dto.fechacompra;
                this.fechainicio        = dto.fechainicio;
                this.costo              = System.Convert.ToDouble(dto.costo);
                this.residuo            = System.Convert.ToDouble(dto.residuo);
                this.metodo             = dto.metodo      ?? "";
                this.vidautil           = dto.vidautil;
                this.desincorporado     = dto.desincorporado;
                this.fecharetiro        = dto.fecharetiro;
                this.motivoretiro       = dto.motivoretiro ?? "";
                this.codcuenta          = dto.codcuenta   ?? "";
                this.codcuentagasto     = dto.codcuentagasto ?? "";
                this.codcuentaacumlada  = dto.codcuentaacumulada ?? "";
                this.codempresa         = dto.codempresa;
                this.clase              = dto.clase       ?? "";
                this.ubicacion          = dto.ubicacion   ?? "";
                this.estado             = dto.estado      ?? "";
                this.tipoalta           = dto.tipoalta    ?? "NUEVO";
                this.codactivopadre     = dto.codactivopadre ?? "";
                this.costoconsolidado   = System.Convert.ToDouble(dto.costoconsolidado);
            }
        }

        /// <summary>
        /// Performs the same field-by-field copy as the two-argument constructor, in awaitable
        /// form. The two copies must be kept in step when a field is added.
        /// </summary>
        private async Task InitializeFromApiAsync1(string codactivo, int codempresa)
        {
            var dto = await ServiceLocator.Activo.Top1(codactivo, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                this.codactivo          = dto.codactivo   ?? "";
                this.descripcion        = dto.descripcion ?? "";
                this.codtipo            = dto.codtipo     ?? "";
                this.serial             = dto.serial      ?? "";
                this.fechacompra        = dto.fechacompra;
                this.fechainicio        = dto.fechainicio;
                this.costo              = System.Convert.ToDouble(dto.costo);
                this.residuo            = System.Convert.ToDouble(dto.residuo);
                this.metodo             = dto.metodo      ?? "";
                this.vidautil           = dto.vidautil;
                this.desincorporado     = dto.desincorporado;
                this.fecharetiro        = dto.fecharetiro;
                this.motivoretiro       = dto.motivoretiro ?? "";
                this.codcuenta          = dto.codcuenta   ?? "";
                this.codcuentagasto     = dto.codcuentagasto ?? "";
                this.codcuentaacumlada  = dto.codcuentaacumulada ?? "";
                this.codempresa         = dto.codempresa;
                this.clase              = dto.clase       ?? "";
                this.ubicacion          = dto.ubicacion   ?? "";
                this.estado             = dto.estado      ?? "";
                this.tipoalta           = dto.tipoalta    ?? "NUEVO";
                this.codactivopadre     = dto.codactivopadre ?? "";
                this.costoconsolidado   = System.Convert.ToDouble(dto.costoconsolidado);
            }
        }

        /// <summary>
        /// Factory for the awaitable load, needed because a constructor cannot await. It builds a
        /// default instance, then fills it from Top1, so it returns the defaults when no record
        /// comes back.
        /// </summary>
        public static async Task<Activo> CreateAsync(string codactivo, int codempresa)
        {
            var instance = new Activo();
            await instance.InitializeFromApiAsync1(codactivo, codempresa).ConfigureAwait(false);
            return instance;
        }

        // -------------------------------------------------------------------------
        // Métodos públicos delegan a ServiceLocator.
        // -------------------------------------------------------------------------
        public int CantReg(int codempresa)
        {
            // Blocks the calling thread until the count arrives.
            return ServiceLocator.Activo.CantReg(codempresa).GetAwaiter().GetResult();
        }

        public DataTable ObtenerTodos(int codempresa)
        {
            return ToDataTable(ServiceLocator.Activo.ObtenerTodos(codempresa).GetAwaiter().GetResult());
        }

        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            // Sends the page request as a single input object; the page count comes back in the
            // same response as the rows.
            var result = ServiceLocator.Activo.ObtenerTodosPaginado(new ActivoPaginadoInputDto
            {
                codempresa       = codempresa,
                paginaSolicitada = paginasolicitada,
                registrosPagina  = registrospagina
            }).GetAwaiter().GetResult();

            // ActivoApiClient substitutes zero pages and an empty row list when the body
            // deserializes to null, so in that case totalpaginas is 0 and the table has no rows.
            totalpaginas = result.totalPaginas;
            return ToDataTable(result.filas);
        }

        /// <summary>
        /// Obtiene la posición (página y fila) de un activo en el paginado.
        /// </summary>
        public void ObtenerPosicion(string codactivo, int codempresa, int registrospagina,
                                    out int pagina, out int fila)
        {
            // The page and row position for a page size of registrospagina is computed by the
            // service; both out values are copied from one response.
            var result = ServiceLocator.Activo.ObtenerPosicion(codactivo, codempresa, registrospagina)
                                       .GetAwaiter().GetResult();
            pagina = result.pagina;
            fila   = result.fila;
        }

        public bool ExisteReg(string codactivo, int codempresa)
        {
            return ServiceLocator.Activo.ExisteReg(codactivo, codempresa).GetAwaiter().GetResult();
        }

        public bool TieneDepreciaciones(string codactivo, int codempresa)
        {
            return ServiceLocator.Activo.TieneDepreciaciones(codactivo, codempresa).GetAwaiter().GetResult();
        }

        public void Agregar()
        {
            // Sends a snapshot of the current properties, so all fields, including codactivo and
            // codempresa, must be set before calling. Modificar sends the same snapshot.
            ServiceLocator.Activo.Agregar(ToDto()).GetAwaiter().GetResult();
        }

        public void Modificar()
        {
            ServiceLocator.Activo.Modificar(ToDto()).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Deletes by the keys passed in, not by this instance's codactivo and codempresa
        /// properties.
        /// </summary>
        public void Eliminar(string codactivo, int codempresa)
        {
            ServiceLocator.Activo.Eliminar(codactivo, codempresa).GetAwaiter().GetResult();
        }

        public DataTable Buscar(int codempresa, string codigo, string nombre, bool descripcionContiene)
        {
            // The search criteria travel as one input object. The matching DTOs are laid out with
            // ToDataTable, the same columns ObtenerTodos returns.
            return ToDataTable(ServiceLocator.Activo.Buscar(new ActivoBuscarInputDto
            {
                codempresa          = codempresa,
                codigo              = codigo,
                nombre              = nombre,
                descripcionContiene = descripcionContiene
            }).GetAwaiter().GetResult());
        }

        // -------------------------------------------------------------------------
        // Métodos públicos asíncronos
        // -------------------------------------------------------------------------
        public async Task<int> CantRegAsync(int codempresa)
        {
            // The async methods mirror the blocking ones above but await the service task.
            // ConfigureAwait(false) means continuations need not resume on the caller's context.
            return await ServiceLocator.Activo.CantReg(codempresa).ConfigureAwait(false);
        }

        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            var lista = await ServiceLocator.Activo.ObtenerTodos(codempresa).ConfigureAwait(false);
            return ToDataTable(lista);
        }

        public async Task<bool> ExisteRegAsync(string codactivo, int codempresa)
        {
            return await ServiceLocator.Activo.ExisteReg(codactivo, codempresa).ConfigureAwait(false);
        }

        public async Task<bool> TieneDepreciacionesAsync(string codactivo, int codempresa)
        {
            return await ServiceLocator.Activo.TieneDepreciaciones(codactivo, codempresa).ConfigureAwait(false);
        }

        public async Task AgregarAsync()
        {
            await ServiceLocator.Activo.Agregar(ToDto()).ConfigureAwait(false);
        }

        public async Task ModificarAsync()
        {
            await ServiceLocator.Activo.Modificar(ToDto()).ConfigureAwait(false);
        }

        public async Task EliminarAsync(string codactivo, int codempresa)
        {
            await ServiceLocator.Activo.Eliminar(codactivo, codempresa).ConfigureAwait(false);
        }

        public async Task<DataTable> BuscarAsync(int codempresa, string codigo, string nombre, bool descripcionContiene)
        {
            var lista = await ServiceLocator.Activo.Buscar(new ActivoBuscarInputDto
            {
                codempresa          = codempresa,
                codigo              = codigo,
                nombre              = nombre,
                descripcionContiene = descripcionContiene
            }).ConfigureAwait(false);
            return ToDataTable(lista);
        }

        /// <summary>
        /// Async: ObtenerReporteActivos.
        /// </summary>
        public async Task<DataTable> ObtenerReporteActivosAsync(int codempresa)
        {
            // Report rows have their own DTO type and column layout, built by
            // ReporteActivosToDataTable rather than ToDataTable.
            var lista = await ServiceLocator.Activo.ObtenerReporteActivos(codempresa).ConfigureAwait(false);
            return ReporteActivosToDataTable(lista);
        }

        /// <summary>
        /// Async: ObtenerReporteDepreciacion.
        /// </summary>
        public async Task<DataTable> ObtenerReporteDepreciacionAsync(int mes, int anio, int codempresa)
        {
            // mes and anio are passed to the service unchanged; each returned row carries its own
            // mes and ano values.
            var lista = await ServiceLocator.Activo.ObtenerReporteDepreciacion(mes, anio, codempresa)
                                            .ConfigureAwait(false);
            return ReporteDepreciacionToDataTable(lista);
        }

        // -------------------------------------------------------------------------
        // Métodos auxiliares de mapeo para reportes
        // -------------------------------------------------------------------------

        private static DataTable ReporteActivosToDataTable(List<ActivoReporteDto> lista)
        {
            // Builds the asset-report table. Unlike ToDataTable, it adds descripciontipo and
            // stores costo and residuo as decimal. It has no codTipo, fecharetiro, motivoretiro,
            // estado, tipoalta, codactivopadre or costoconsolidado columns.
            var dt = new DataTable();
            dt.Columns.Add("codactivo",           typeof(string));
            dt.Columns.Add("descripcion",         typeof(string));
            dt.Columns.Add("codtipo",             typeof(string));
            dt.Columns.Add("descripciontipo",     typeof(string));
            dt.Columns.Add("serial",              typeof(string));
            dt.Columns.Add("fechacompra",         typeof(System.DateTime));
            dt.Columns.Add("fechainicio",         typeof(System.DateTime));
            dt.Columns.Add("costo",               typeof(decimal));
            dt.Columns.Add("residuo",             typeof(decimal));
            dt.Columns.Add("metodo",              typeof(string));
            dt.Columns.Add("vidautil",            typeof(int));
            dt.Columns.Add("clase",               typeof(string));
            dt.Columns.Add("desincorporado",      typeof(int));
            dt.Columns.Add("ubicacion",           typeof(string));
            dt.Columns.Add("codcuenta",           typeof(string));
            dt.Columns.Add("codcuentagasto",      typeof(string));
            dt.Columns.Add("codcuentaacumulada",  typeof(string));
            dt.Columns.Add("codempresa",          typeof(int));

            // A null list is replaced by an empty one, which gives the schema with zero rows.
            foreach (var r in lista ?? new List<ActivoReporteDto>())
            {
                // Rows.Add takes its values positionally, so the argument order must match the
                // column order above, where clase comes before desincorporado.
                dt.Rows.Add(
                    r.codactivo          ?? "",
                    r.descripcion        ?? "",
                    r.codtipo            ?? "",
                    r.descripciontipo    ?? "",
                    r.serial             ?? "",
                    r.fechacompra,
                    r.fechainicio,
                    r.costo,
                    r.residuo,
                    r.metodo             ?? "",
                    r.vidautil,
                    r.clase              ?? "",
                    r.desincorporado,
                    r.ubicacion          ?? "",
                    r.codcuenta          ?? "",
                    r.codcuentagasto     ?? "",
                    r.codcuentaacumulada ?? "",
                    r.codempresa
                );
            }
            // Rows are accepted so the table comes back with no pending changes.
            dt.AcceptChanges();
            return dt;
        }

        private static DataTable ReporteDepreciacionToDataTable(List<ActivoDepreciacionReporteDto> lista)
        {
            // Depreciation-report table with decimal amount columns. The period goes into the
            // columns mes and ano; the latter matches the DTO member, not the anio parameter.
            var dt = new DataTable();
            dt.Columns.Add("codactivo",       typeof(string));
            dt.Columns.Add("descripcion",     typeof(string));
            dt.Columns.Add("codtipo",         typeof(string));
            dt.Columns.Add("descripciontipo", typeof(string));
            dt.Columns.Add("fechainicio",     typeof(System.DateTime));
            dt.Columns.Add("vidautil",        typeof(int));
            dt.Columns.Add("costo",           typeof(decimal));
            dt.Columns.Add("residuo",         typeof(decimal));
            dt.Columns.Add("periododep",      typeof(int));
            dt.Columns.Add("montodep",        typeof(decimal));
            dt.Columns.Add("depacumulada",    typeof(decimal));
            dt.Columns.Add("pordepreciar",    typeof(decimal));
            dt.Columns.Add("libros",          typeof(decimal));
            dt.Columns.Add("mes",             typeof(int));
            dt.Columns.Add("ano",             typeof(int));
            dt.Columns.Add("metodo",          typeof(string));
            dt.Columns.Add("status",          typeof(int));
            dt.Columns.Add("clase",           typeof(string));
            dt.Columns.Add("codempresa",      typeof(int));

            foreach (var r in lista ?? new List<ActivoDepreciacionReporteDto>())
            {
                // Values are positional again, so periododep through libros must stay in the same
                // order as their columns.
                dt.Rows.Add(
                    r.codactivo       ?? "",
                    r.descripcion     ?? "",
                    r.codtipo         ?? "",
                    r.descripciontipo ?? "",
                    r.fechainicio,
                    r.vidautil,
                    r.costo,
                    r.residuo,
                    r.periododep,
                    r.montodep,
                    r.depacumulada,
                    r.pordepreciar,
                    r.libros,
                    r.mes,
                    r.ano,
                    r.metodo          ?? "",
                    r.status,
                    r.clase           ?? "",
                    r.codempresa
                );
            }
            dt.AcceptChanges();
            return dt;
        }
    }
}
