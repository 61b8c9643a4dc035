/*
 * Client-side classes for three HR record kinds: yearly personal expense projections per employee,
 * day/night rotation groups, and employee assignments to those groups. Each wrapper holds editable
 * fields and forwards reads and writes to a service taken from ServiceLocator, in async and
 * blocking pairs. The blocking versions wait on the same task with GetAwaiter().GetResult(). Two
 * HttpClient classes implement service interfaces against api/rh-gastos-personales and
 * api/rh-grupo-rotacion routes. Table-shaped replies (Columnas plus Filas) become DataTables
 * through each wrapper's ToDt and Unwrap. Saves first recompute the expense total, or check
 * eligibility and overlap for assignments.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Data;
using System.Linq;
using System.Net.Http.Json;
using System.Text.Json;

namespace Entidades.Client
{
    #region RhGastosPersonales (local client wrapper over remote API)

    // ------------------------------------------------------------------
    // Entity-style wrapper delegating to the remote API through ServiceLocator.
    // ------------------------------------------------------------------
    public class RhGastosPersonales
    {
        /// <summary>
        /// Returns the service's answer unchanged; the three arguments are passed through, not
        /// taken from this instance's properties.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> ExisteRegAsync(string codempleado, int anio, int codempresa)
            => await ServiceLocator.RhGastosPersonales.ExisteRegAsync(codempleado, anio, codempresa).ConfigureAwait(false);

        /// <summary>
        /// The service returns a column/row aggregate, which ToDt turns into a DataTable with
        /// object-typed columns; a null reply gives an empty table.
        /// </summary>
        public async System.Threading.Tasks.Task<DataTable> ObtenerPorEmpleadoAsync(string codempleado, int codempresa)
            => ToDt(await ServiceLocator.RhGastosPersonales.ObtenerPorEmpleadoAsync(codempleado, codempresa).ConfigureAwait(false));

        public async System.Threading.Tasks.Task<DataTable> ObtenerPorAnioAsync(int anio, int codempresa)
            => ToDt(await ServiceLocator.RhGastosPersonales.ObtenerPorAnioAsync(anio, codempresa).ConfigureAwait(false));

        /// <summary>
        /// RecalcularTotal runs before ToDto, so the totalProyectado sent always equals the sum of
        /// the seven categories and any value set by hand is overwritten.
        /// </summary>
        public async System.Threading.Tasks.Task AgregarAsync()
        {
            RecalcularTotal();
            await ServiceLocator.RhGastosPersonales.AgregarAsync(ToDto()).ConfigureAwait(false);
        }

        /// <summary>
        /// Same order as AgregarAsync: the total is rebuilt from the categories before the DTO is
        /// built and sent.
        /// </summary>
        public async System.Threading.Tasks.Task ModificarAsync()
        {
            RecalcularTotal();
            await ServiceLocator.RhGastosPersonales.ModificarAsync(ToDto()).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task EliminarAsync(string codempleado, int anio, int codempresa)
            => await ServiceLocator.RhGastosPersonales.EliminarAsync(codempleado, anio, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Copies all 19 fields from the single record the service returns for the given key.
        /// totalProyectado is taken as stored, not recomputed.
        /// </summary>
        private async System.Threading.Tasks.Task InitializeFromApiAsync(string codempleado, int anio, int codempresa)
        {
            var dto = await ServiceLocator.RhGastosPersonales.Top1Async(codempleado, anio, codempresa).ConfigureAwait(false);
            // When no record comes back, the instance keeps the constructor's defaults instead of
            // failing, so callers get an object either way.
            if (dto is null) return;

            this.codempleado = dto.codempleado;
            this.anio = dto.anio;
            this.vivienda = dto.vivienda;
            this.salud = dto.salud;
            this.educacionArteCultura = dto.educacionArteCultura;
            this.alimentacion = dto.alimentacion;
            this.vestimenta = dto.vestimenta;
            this.turismoNacional = dto.turismoNacional;
            this.otros = dto.otros;
            this.totalProyectado = dto.totalProyectado;
            this.fechaProyeccion = dto.fechaProyeccion;
            this.aceptado = dto.aceptado;
            this.fechaAceptacion = dto.fechaAceptacion;
            this.observacion = dto.observacion;
            this.codempresa = dto.codempresa;
            this.usr_agr = dto.usr_agr;
            this.usr_cor = dto.usr_cor;
            this.fec_agr = dto.fec_agr;
            this.fec_cor = dto.fec_cor;
        }

        /// <summary>Async factory: create + populate in one awaited call (no blocking).</summary>
        public static async System.Threading.Tasks.Task<RhGastosPersonales> CreateAsync(string codempleado, int anio, int codempresa)
        {
            // The parameterless constructor runs first, so a missing record leaves empty strings
            // and 1901-01-01 dates in place.
            var instance = new RhGastosPersonales();
            await instance.InitializeFromApiAsync(codempleado, anio, codempresa).ConfigureAwait(false);
            return instance;
        }

        #region Propiedades
        /// <summary>
        /// ToDto copies every property below into the DTO sent on Agregar and Modificar; lookups
        /// and deletes instead take their key as method arguments.
        /// </summary>
        public string codempleado { get; set; }
        public int anio { get; set; }
        public double vivienda { get; set; }
        public double salud { get; set; }
        public double educacionArteCultura { get; set; }
        public double alimentacion { get; set; }
        public double vestimenta { get; set; }
        public double turismoNacional { get; set; }
        public double otros { get; set; }
        /// <summary>
        /// Overwritten by RecalcularTotal on every save, so it only holds a caller's value until
        /// the next Agregar or Modificar.
        /// </summary>
        public double totalProyectado { get; set; }
        public DateTime fechaProyeccion { get; set; }
        public bool aceptado { get; set; }
        public DateTime fechaAceptacion { get; set; }
        public string observacion { get; set; }
        public int codempresa { get; set; }
        public string usr_agr { get; set; }
        public string usr_cor { get; set; }
        public DateTime fec_agr { get; set; }
        public DateTime fec_cor { get; set; }
        #endregion
        #region Constructor
        public RhGastosPersonales()
        {
            // Strings start empty and dates at 1901-01-01, so a freshly built instance sends no
            // null strings or default DateTime values. Numeric and bool fields keep their
            // zero/false defaults.
            var nullv = new DateTime(1901, 1, 1);
            this.codempleado = "";
            this.observacion = "";
            this.usr_agr = "";
            this.usr_cor = "";
            this.fechaProyeccion = nullv;
            this.fechaAceptacion = nullv;
            this.fec_agr = nullv;
            this.fec_cor = nullv;
        }

        /// <summary>Sync construction. Populates from API.</summary>
        public RhGastosPersonales(string codempleado, int anio, int codempresa) : this()
        {
            // Blocks the calling thread until the remote lookup finishes. GetResult rethrows the
            // task's own exception rather than an AggregateException. The field copy below matches
            // InitializeFromApiAsync.
            var dto = ServiceLocator.RhGastosPersonales.Top1Async(codempleado, anio, codempresa).GetAwaiter().GetResult();
            if (dto is null) return;

            this.codempleado = dto.codempleado;
            this.anio = dto.anio;
            this.vivienda = dto.vivienda;
            this.salud = dto.salud;
            this.educacionArteCultura = dto.educacionArteCultura;
            this.alimentacion = dto.alimentacion;
            this.vestimenta = dto.vestimenta;
            this.turismoNacional = dto.turismoNacional;
            this.otros = dto.otros;
            this.totalProyectado = dto.totalProyectado;
            this.fechaProyeccion = dto.fechaProyeccion;
            this.aceptado = dto.aceptado;
            this.fechaAceptacion = dto.fechaAceptacion;
            this.observacion = dto.observacion;
            this.codempresa = dto.codempresa;
            this.usr_agr = dto.usr_agr;
            this.usr_cor = dto.usr_cor;
            this.fec_agr = dto.fec_agr;
            this.fec_cor = dto.fec_cor;
        }

        /// <summary>
        /// Sums the seven category amounts. Example: vivienda 1200, salud 300, educacionArteCultura
        /// 0, alimentacion 500, vestimenta 100, turismoNacional 0, otros 50 gives totalProyectado
        /// 2150. Public so a caller can show the total before saving.
        /// </summary>
        public void RecalcularTotal()
        {
            this.totalProyectado = this.vivienda + this.salud + this.educacionArteCultura
                + this.alimentacion + this.vestimenta + this.turismoNacional + this.otros;
        }
        #endregion #Constructor
        #region Metodos

        /// <summary>
        /// Blocking counterparts of the async methods above; each waits on the same service task.
        /// </summary>
        public bool ExisteReg(string codempleado, int anio, int codempresa)
            => ServiceLocator.RhGastosPersonales.ExisteRegAsync(codempleado, anio, codempresa).GetAwaiter().GetResult();

        public DataTable ObtenerPorEmpleado(string codempleado, int codempresa)
            => ToDt(ServiceLocator.RhGastosPersonales.ObtenerPorEmpleadoAsync(codempleado, codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerPorAnio(int anio, int codempresa)
            => ToDt(ServiceLocator.RhGastosPersonales.ObtenerPorAnioAsync(anio, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Same steps as AgregarAsync: total rebuilt, then the DTO is sent and the call blocks
        /// until the write completes.
        /// </summary>
        public void Agregar()
        {
            RecalcularTotal();
            ServiceLocator.RhGastosPersonales.AgregarAsync(ToDto()).GetAwaiter().GetResult();
        }

        public void Modificar()
        {
            RecalcularTotal();
            ServiceLocator.RhGastosPersonales.ModificarAsync(ToDto()).GetAwaiter().GetResult();
        }

        public void Eliminar(string codempleado, int anio, int codempresa)
            => ServiceLocator.RhGastosPersonales.EliminarAsync(codempleado, anio, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Field-for-field copy of the same 19 values that the constructor and
        /// InitializeFromApiAsync read back.
        /// </summary>
        private RhGastosPersonalesDto ToDto() => new RhGastosPersonalesDto
        {
            codempleado = this.codempleado,
            anio = this.anio,
            vivienda = this.vivienda,
            salud = this.salud,
            educacionArteCultura = this.educacionArteCultura,
            alimentacion = this.alimentacion,
            vestimenta = this.vestimenta,
            turismoNacional = this.turismoNacional,
            otros = this.otros,
            totalProyectado = this.totalProyectado,
            fechaProyeccion = this.fechaProyeccion,
            aceptado = this.aceptado,
            fechaAceptacion = this.fechaAceptacion,
            observacion = this.observacion,
            codempresa = this.codempresa,
            usr_agr = this.usr_agr,
            usr_cor = this.usr_cor,
            fec_agr = this.fec_agr,
            fec_cor = this.fec_cor,
        };

        // ----------------------------
        // Aggregate-DTO -> DataTable helpers.
        // ----------------------------
        private static DataTable ToDt(GalvefenTablaDto dto)
        {
            // Builds an untyped table. A null aggregate gives a table with no columns. Each column
            // is added as typeof(object) through AddDedup, and rows are filled by position.
            var dt = new DataTable();
            if (dto is null) return dt;

            foreach (var col in dto.Columnas)
                dt.Columns.AddDedup(col, typeof(object));

            foreach (var row in dto.Filas)
            {
                var dr = dt.NewRow();
                // Only the first min(row.Count, column count) cells are set. Example: 3 columns
                // and a row of 5 values fills columns 0 to 2 and drops the rest; a row of 2 values
                // leaves column 2 at its default.
                for (int i = 0; i < row.Count && i < dt.Columns.Count; i++)
                    dr[i] = Unwrap(row[i]) ?? (object)DBNull.Value;
                dt.Rows.Add(dr);
            }
            return dt;
        }

        /// <summary>
        /// Cells deserialized as object arrive as JsonElement; this turns them into CLR values.
        /// Strings that parse as DateTime become DateTime, other strings stay strings. Integers
        /// become long, other numbers double. true/false become bool, and null becomes null.
        /// Objects and arrays are returned as their raw JSON text.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v is null) return null;
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.String:
                        {
                            // The string is read first so it can be returned unchanged when the
                            // date parse fails.
                            var s = je.GetString();
                            // Any string that parses as a date, such as an ISO 8601 timestamp,
                            // becomes a DateTime, so a text column can hold mixed types.
                            if (je.TryGetDateTime(out var dt)) return dt;
                            return s;
                        }
                    case JsonValueKind.Number:
                        // The long check comes first so whole numbers stay integral. Example: 42
                        // becomes long 42, while 3.5 fails TryGetInt64 and becomes double 3.5.
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDouble(out var d)) return d;
                        // When neither conversion succeeds, the number's JSON text is kept as a
                        // string.
                        return je.GetRawText();
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    case JsonValueKind.Null: return null;
                    default: return je.GetRawText();
                }
            }
            return v;
        }
        #endregion
    }
    #endregion

    #region RhGastosPersonalesApiClient (real HttpClient implementation)

    /// <summary>HttpClient-based implementation of IRhGastosPersonalesService pointed at the
    /// api/rh-gastos-personales/* routes.</summary>
    public class RhGastosPersonalesApiClient : IRhGastosPersonalesService
    {
        private readonly System.Net.Http.HttpClient _http;

        public RhGastosPersonalesApiClient(System.Net.Http.HttpClient http = null)
        {
            // A null argument falls back to HttpFactory.Instance. Routes below are relative, so
            // the HttpClient used needs a BaseAddress or HttpClient refuses the request.
            _http = http ?? HttpFactory.Instance;
        }

        public async System.Threading.Tasks.Task<RhGastosPersonalesDto> Top1Async(string codempleado, int anio, int codempresa)
        {
            // A null codempleado is sent as an empty value; the code is URI-escaped so spaces or
            // '&' cannot split the query string.
            using var resp = await _http.GetAsync($"api/rh-gastos-personales/top1?codempleado={Uri.EscapeDataString(codempleado ?? "")}&anio={anio}&codempresa={codempresa}").ConfigureAwait(false);
            // 404 and 400 both mean "no record" here and return null, which makes the wrapper keep
            // its defaults.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound
             || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return null;

            // Any other non-success status throws HttpRequestException.
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RhGastosPersonalesDto>().ConfigureAwait(false);
        }

        /// <summary>
        /// GetFromJsonAsync throws on any non-success status, so unlike Top1Async a 404 here
        /// surfaces as an exception.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> ExisteRegAsync(string codempleado, int anio, int codempresa)
            => await _http.GetFromJsonAsync<bool>($"api/rh-gastos-personales/existe?codempleado={Uri.EscapeDataString(codempleado ?? "")}&anio={anio}&codempresa={codempresa}").ConfigureAwait(false);

        public async System.Threading.Tasks.Task<GalvefenTablaDto> ObtenerPorEmpleadoAsync(string codempleado, int codempresa)
            => await _http.GetFromJsonAsync<GalvefenTablaDto>($"api/rh-gastos-personales/obtener-por-empleado?codempleado={Uri.EscapeDataString(codempleado ?? "")}&codempresa={codempresa}").ConfigureAwait(false);

        public async System.Threading.Tasks.Task<GalvefenTablaDto> ObtenerPorAnioAsync(int anio, int codempresa)
            => await _http.GetFromJsonAsync<GalvefenTablaDto>($"api/rh-gastos-personales/obtener-por-anio?anio={anio}&codempresa={codempresa}").ConfigureAwait(false);

        public async System.Threading.Tasks.Task AgregarAsync(RhGastosPersonalesDto input)
        {
            // Sends the DTO as a JSON body; a non-success status throws and the response body is
            // ignored.
            using var resp = await _http.PostAsJsonAsync("api/rh-gastos-personales/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async System.Threading.Tasks.Task ModificarAsync(RhGastosPersonalesDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/rh-gastos-personales/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async System.Threading.Tasks.Task EliminarAsync(string codempleado, int anio, int codempresa)
        {
            // The key travels in the query string and the POST has no body.
            using var resp = await _http.PostAsync($"api/rh-gastos-personales/eliminar?codempleado={Uri.EscapeDataString(codempleado ?? "")}&anio={anio}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
    #endregion

    #region RhGrupoRotacion (local client wrapper over remote API)

    /// <summary>Client wrapper delegating to the remote API through ServiceLocator.</summary>
    public class RhGrupoRotacion
    {
        /// <summary>
        /// The company code is wrapped in an input DTO that the service posts as JSON.
        /// </summary>
        public async System.Threading.Tasks.Task<DataTable> ObtenerTodosAsync(int pCodEmpresa)
            => ToDt(await ServiceLocator.RhGrupoRotacion.ObtenerTodos(new RhGrupoRotacionEmpresaInputDto { Codempresa = pCodEmpresa }).ConfigureAwait(false));

        /// <summary>
        /// The id returned by the service is stored back on the instance, so a later Guardar goes
        /// to Modificar instead of adding again.
        /// </summary>
        public async System.Threading.Tasks.Task<int> AgregarAsync()
        {
            id = await ServiceLocator.RhGrupoRotacion.Agregar(BuildDto()).ConfigureAwait(false);
            return id;
        }

        public async System.Threading.Tasks.Task ModificarAsync()
            => await ServiceLocator.RhGrupoRotacion.Modificar(BuildDto()).ConfigureAwait(false);

        #region Propiedades
        /// <summary>
        /// Guardar reads this: 0 or less means not yet stored.
        /// </summary>
        public int id { get; set; }
        public int codempresa { get; set; }
        public string nombre { get; set; }
        public string tipoCiclo { get; set; }
        public int diasDiurno { get; set; }
        public int diasNocturno { get; set; }
        /// <summary>
        /// fechaAncla, turnoInicial, diasDiurno and diasNocturno together drive TurnoDelDia.
        /// </summary>
        public DateTime fechaAncla { get; set; }
        public string turnoInicial { get; set; }
        public int activo { get; set; }
        public DateTime fechainc { get; set; }
        public string usuario { get; set; }
        public string observacion { get; set; }
        #endregion
        #region Constructor
        public RhGrupoRotacion()
        {
            id = 0;
            codempresa = 0;
            nombre = "";
            // New groups default to tipoCiclo "CUSTOM", turnoInicial "D", a 1900-01-01 anchor,
            // active (1), and fechainc set to local time at construction.
            tipoCiclo = "CUSTOM";
            diasDiurno = 0;
            diasNocturno = 0;
            fechaAncla = new DateTime(1900, 1, 1);
            turnoInicial = "D";
            activo = 1;
            fechainc = DateTime.Now;
            usuario = "";
            observacion = "";
        }
        #endregion #Constructor
        #region Metodos

        /// <summary>Lista los grupos de una empresa.</summary>
        public DataTable ObtenerTodos(int pCodEmpresa)
            => ToDt(ServiceLocator.RhGrupoRotacion.ObtenerTodos(new RhGrupoRotacionEmpresaInputDto { Codempresa = pCodEmpresa }).GetAwaiter().GetResult());

        public int Agregar()
        {
            id = ServiceLocator.RhGrupoRotacion.Agregar(BuildDto()).GetAwaiter().GetResult();
            return id;
        }

        public void Modificar()
            => ServiceLocator.RhGrupoRotacion.Modificar(BuildDto()).GetAwaiter().GetResult();

        /// <summary>
        /// Chooses the write by id: positive goes to Modificar, anything else to Agregar, which
        /// then stores the new id.
        /// </summary>
        public void Guardar()
        {
            if (id > 0) Modificar();
            else Agregar();
        }

        /// <summary>Devuelve "D" o "N" segun el ciclo y la fecha; sin dias de ciclo devuelve turnoInicial.</summary>
        public string TurnoDelDia(DateTime fecha)
        {
            // A cycle of zero or fewer days has no rotation, so the starting shift is returned for
            // every date.
            int cicloTotal = diasDiurno + diasNocturno;
            if (cicloTotal <= 0) return turnoInicial;
            // Only the date parts count, so the time of day never moves a date into another cycle
            // day; dates before the anchor give a negative count.
            int diasDesdeAncla = (int)(fecha.Date - fechaAncla.Date).TotalDays;
            // C# % keeps the sign of the dividend, so adding cicloTotal and taking % again maps
            // any count to 0..cicloTotal-1. Example: 2 day and 3 night days give a cycle of 5; 7
            // days after the anchor gives 2, and 3 days before gives -3, then 2, then 2.
            int posCiclo = ((diasDesdeAncla % cicloTotal) + cicloTotal) % cicloTotal;
            // Night-first cycles put day shifts at the end of the cycle; every other turnoInicial
            // is treated as day-first. Example with 2 day and 3 night days at position 2:
            // day-first gives 2 < 2 false, so "N"; night-first gives 2 >= 3 false, so "N";
            // position 3 night-first gives "D".
            bool esDia = turnoInicial == "N" ? posCiclo >= diasNocturno : posCiclo < diasDiurno;
            return esDia ? "D" : "N";
        }

        /// <summary>
        /// Maps the lower-case properties onto the DTO's PascalCase members one to one.
        /// </summary>
        private RhGrupoRotacionDto BuildDto() => new RhGrupoRotacionDto
        {
            Id = id,
            Codempresa = codempresa,
            Nombre = nombre,
            TipoCiclo = tipoCiclo,
            DiasDiurno = diasDiurno,
            DiasNocturno = diasNocturno,
            FechaAncla = fechaAncla,
            TurnoInicial = turnoInicial,
            Activo = activo,
            Fechainc = fechainc,
            Usuario = usuario,
            Observacion = observacion,
        };

        /// <summary>
        /// Like the expense ToDt, but it also guards null Columnas and null Filas, and fills rows
        /// through an object array sized to the column count.
        /// </summary>
        private static DataTable ToDt(RhGrupoRotacionTablaDto src)
        {
            var dt = new DataTable();
            if (src is null || src.Columnas is null) return dt;

            foreach (string col in src.Columnas)
                dt.Columns.AddDedup(col, typeof(object));

            // With no rows the table still keeps its columns, so bound grids show headers.
            if (src.Filas is null)
            {
                dt.AcceptChanges();
                return dt;
            }

            foreach (var row in src.Filas)
            {
                var values = new object[dt.Columns.Count];
                for (int i = 0; i < dt.Columns.Count && i < row.Count; i++)
                    values[i] = Unwrap(row[i]);
                // Cells past row.Count stay null in the array.
                dt.Rows.Add(values);
            }
            // AcceptChanges marks the loaded rows Unchanged, so RowState does not report them as
            // newly added.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Differs from the expense Unwrap: null becomes DBNull.Value here, strings are never
        /// parsed as dates, and a null string becomes "".
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v is null) return DBNull.Value;
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.Null:   return DBNull.Value;
                    case JsonValueKind.String: return je.GetString() ?? "";
                    case JsonValueKind.Number:
                        if (je.TryGetInt64(out long l)) return l;
                        if (je.TryGetDouble(out double d)) return d;
                        return je.GetRawText();
                    case JsonValueKind.True:  return true;
                    case JsonValueKind.False: return false;
                    default:                  return je.GetRawText();
                }
            }
            return v;
        }
        #endregion
    }
    #endregion

    #region RhGrupoRotacionApiClient (real HttpClient implementation)

    /// <summary>HttpClient-based implementation of IRhGrupoRotacionService pointed at the
    /// api/rh-grupo-rotacion/* routes.</summary>
    public class RhGrupoRotacionApiClient : IRhGrupoRotacionService
    {
        private readonly System.Net.Http.HttpClient _http;

        /// <summary>
        /// The parameterless form uses HttpFactory.Instance; passing null explicitly throws, unlike
        /// RhGastosPersonalesApiClient, which falls back.
        /// </summary>
        public RhGrupoRotacionApiClient()
            : this(HttpFactory.Instance)
        {
        }

        public RhGrupoRotacionApiClient(System.Net.Http.HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async System.Threading.Tasks.Task<RhGrupoRotacionTablaDto> ObtenerTodos(RhGrupoRotacionEmpresaInputDto input)
        {
            // A null input is replaced by an empty DTO, and a null reply body becomes an empty
            // table DTO, which ToDt turns into an empty DataTable.
            using var resp = await _http.PostAsJsonAsync("api/rh-grupo-rotacion/obtener-todos", input ?? new RhGrupoRotacionEmpresaInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RhGrupoRotacionTablaDto>().ConfigureAwait(false) ?? new RhGrupoRotacionTablaDto();
        }

        public async System.Threading.Tasks.Task<int> Agregar(RhGrupoRotacionDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/rh-grupo-rotacion/agregar", input ?? new RhGrupoRotacionDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The body is read as the new group's id, which the wrapper stores in id.
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task Modificar(RhGrupoRotacionDto input)
        {
            // A null input is sent as an empty DTO; non-success statuses throw.
            using var resp = await _http.PostAsJsonAsync("api/rh-grupo-rotacion/modificar", input ?? new RhGrupoRotacionDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
    #endregion

    #region RhGrupoRotacionEmpleado (local client wrapper over remote API)

    /// <summary>Client wrapper delegating to the remote API through ServiceLocator.</summary>
    public class RhGrupoRotacionEmpleado
    {
        public async System.Threading.Tasks.Task<DataTable> ObtenerPorGrupoAsync(int pCodEmpresa, int pCodGrupo)
            => ToDt(await ServiceLocator.RhGrupoRotacionEmpleado.ObtenerPorGrupo(new RhGrupoRotacionEmpleadoPorGrupoInputDto { Codempresa = pCodEmpresa, CodGrupo = pCodGrupo }).ConfigureAwait(false));

        public async System.Threading.Tasks.Task<DataTable> ObtenerEmpleadosElegiblesAsync(int pCodEmpresa)
            => ToDt(await ServiceLocator.RhGrupoRotacionEmpleado.ObtenerEmpleadosElegibles(new RhGrupoRotacionEmpleadoEmpresaInputDto { Codempresa = pCodEmpresa }).ConfigureAwait(false));

        /// <summary>
        /// Asks the service whether the employee can join a D/N rotation group; the rule is applied
        /// remotely.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> EmpleadoEsElegibleAsync(int pCodEmpresa, string pCodEmpleado)
            => await ServiceLocator.RhGrupoRotacionEmpleado.EmpleadoEsElegible(new RhGrupoRotacionEmpleadoEmpleadoInputDto { Codempresa = pCodEmpresa, Codempleado = pCodEmpleado }).ConfigureAwait(false);

        /// <summary>
        /// pCodGrupoExcluir leaves one group out of the overlap test.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> TieneSolapamientoAsync(int pCodEmpresa, string pCodEmpleado, DateTime pDesde, DateTime pHasta, int pCodGrupoExcluir)
            => await ServiceLocator.RhGrupoRotacionEmpleado.TieneSolapamiento(new RhGrupoRotacionEmpleadoSolapamientoInputDto { Codempresa = pCodEmpresa, Codempleado = pCodEmpleado, FechaDesde = pDesde, FechaHasta = pHasta, CodGrupoExcluir = pCodGrupoExcluir }).ConfigureAwait(false);

        /// <summary>
        /// Two remote checks run in order before the write: eligibility first, then date overlap.
        /// Either failure throws a plain Exception with a Spanish message, and nothing is written.
        /// </summary>
        public async System.Threading.Tasks.Task AgregarAsync()
        {
            if (!await EmpleadoEsElegibleAsync(codempresa, codempleado).ConfigureAwait(false))
                throw new Exception("El empleado pertenece a un area que permite ausencia de marcacion. No puede asignarse a un grupo de rotacion D/N.");
            // The group being joined is passed as the one to exclude, so only other groups count
            // as overlapping.
            if (await TieneSolapamientoAsync(codempresa, codempleado, fechaDesde, fechaHasta, codGrupo).ConfigureAwait(false))
                throw new Exception("El empleado ya esta activo en otro grupo de rotacion con fechas solapadas.");

            await ServiceLocator.RhGrupoRotacionEmpleado.Agregar(new RhGrupoRotacionEmpleadoDto
            {
                Codempresa = codempresa,
                CodGrupo = codGrupo,
                Codempleado = codempleado,
                FechaDesde = fechaDesde,
                FechaHasta = fechaHasta,
                Activo = activo,
                Fechainc = fechainc,
                Usuario = usuario,
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// The delete key is company, group, employee and start date, so the start date must match
        /// the stored assignment.
        /// </summary>
        public async System.Threading.Tasks.Task EliminarAsync(int pCodEmpresa, int pCodGrupo, string pCodEmpleado, DateTime pFechaDesde)
            => await ServiceLocator.RhGrupoRotacionEmpleado.Eliminar(new RhGrupoRotacionEmpleadoEliminarInputDto { Codempresa = pCodEmpresa, CodGrupo = pCodGrupo, Codempleado = pCodEmpleado, FechaDesde = pFechaDesde }).ConfigureAwait(false);

        #region Propiedades
        public int codempresa { get; set; }
        public int codGrupo { get; set; }
        public string codempleado { get; set; }
        public DateTime fechaDesde { get; set; }
        public DateTime fechaHasta { get; set; }
        public int activo { get; set; }
        public DateTime fechainc { get; set; }
        public string usuario { get; set; }
        #endregion
        #region Constructor
        public RhGrupoRotacionEmpleado()
        {
            codempresa = 0;
            codGrupo = 0;
            codempleado = "";
            // Unless set, an assignment runs from 1900-01-01 to 2999-12-31, and the overlap check
            // is made with that whole range.
            fechaDesde = new DateTime(1900, 1, 1);
            fechaHasta = new DateTime(2999, 12, 31);
            activo = 1;
            fechainc = DateTime.Now;
            usuario = "";
        }
        #endregion #Constructor
        #region Metodos

        /// <summary>Lista los empleados de un grupo.</summary>
        public DataTable ObtenerPorGrupo(int pCodEmpresa, int pCodGrupo)
            => ToDt(ServiceLocator.RhGrupoRotacionEmpleado.ObtenerPorGrupo(new RhGrupoRotacionEmpleadoPorGrupoInputDto { Codempresa = pCodEmpresa, CodGrupo = pCodGrupo }).GetAwaiter().GetResult());

        public DataTable ObtenerEmpleadosElegibles(int pCodEmpresa)
            => ToDt(ServiceLocator.RhGrupoRotacionEmpleado.ObtenerEmpleadosElegibles(new RhGrupoRotacionEmpleadoEmpresaInputDto { Codempresa = pCodEmpresa }).GetAwaiter().GetResult());

        public bool EmpleadoEsElegible(int pCodEmpresa, string pCodEmpleado)
            => ServiceLocator.RhGrupoRotacionEmpleado.EmpleadoEsElegible(new RhGrupoRotacionEmpleadoEmpleadoInputDto { Codempresa = pCodEmpresa, Codempleado = pCodEmpleado }).GetAwaiter().GetResult();

        public bool TieneSolapamiento(int pCodEmpresa, string pCodEmpleado, DateTime pDesde, DateTime pHasta, int pCodGrupoExcluir)
            => ServiceLocator.RhGrupoRotacionEmpleado.TieneSolapamiento(new RhGrupoRotacionEmpleadoSolapamientoInputDto { Codempresa = pCodEmpresa, Codempleado = pCodEmpleado, FechaDesde = pDesde, FechaHasta = pHasta, CodGrupoExcluir = pCodGrupoExcluir }).GetAwaiter().GetResult();

        /// <summary>
        /// Blocking version of AgregarAsync with the same check order and messages.
        /// </summary>
        public void Agregar()
        {
            if (!EmpleadoEsElegible(codempresa, codempleado))
                throw new Exception("El empleado pertenece a un area que permite ausencia de marcacion. No puede asignarse a un grupo de rotacion D/N.");
            if (TieneSolapamiento(codempresa, codempleado, fechaDesde, fechaHasta, codGrupo))
                throw new Exception("El empleado ya esta activo en otro grupo de rotacion con fechas solapadas.");

            // Only reached when both checks pass; the eight properties are copied into the DTO and
            // the call blocks until the write completes.
            ServiceLocator.RhGrupoRotacionEmpleado.Agregar(new RhGrupoRotacionEmpleadoDto
            {
                Codempresa = codempresa,
                CodGrupo = codGrupo,
                Codempleado = codempleado,
                FechaDesde = fechaDesde,
                FechaHasta = fechaHasta,
                Activo = activo,
                Fechainc = fechainc,
                Usuario = usuario,
            }).GetAwaiter().GetResult();
        }

        public void Eliminar(int pCodEmpresa, int pCodGrupo, string pCodEmpleado, DateTime pFechaDesde)
            => ServiceLocator.RhGrupoRotacionEmpleado.Eliminar(new RhGrupoRotacionEmpleadoEliminarInputDto { Codempresa = pCodEmpresa, CodGrupo = pCodGrupo, Codempleado = pCodEmpleado, FechaDesde = pFechaDesde }).GetAwaiter().GetResult();

        /// <summary>
        /// Same conversion as RhGrupoRotacion.ToDt: a null aggregate or null Columnas gives an
        /// empty table, null Filas gives columns only, and rows are accepted.
        /// </summary>
        private static DataTable ToDt(RhGrupoRotacionEmpleadoTablaDto src)
        {
            var dt = new DataTable();
            if (src is null || src.Columnas is null) return dt;

            foreach (string col in src.Columnas)
                dt.Columns.AddDedup(col, typeof(object));

            if (src.Filas is null)
            {
                dt.AcceptChanges();
                return dt;
            }

            foreach (var row in src.Filas)
            {
                var values = new object[dt.Columns.Count];
                for (int i = 0; i < dt.Columns.Count && i < row.Count; i++)
                    values[i] = Unwrap(row[i]);
                dt.Rows.Add(values);
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Same mapping as RhGrupoRotacion.Unwrap: null and JSON null become DBNull.Value, strings
        /// stay text, and integers come back as long before double.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v is null) return DBNull.Value;
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.Null:   return DBNull.Value;
                    case JsonValueKind.String: return je.GetString() ?? "";
                    case JsonValueKind.Number:
                        if (je.TryGetInt64(out long l)) return l;
                        if (je.TryGetDouble(out double d)) return d;
                        return je.GetRawText();
                    case JsonValueKind.True:  return true;
                    case JsonValueKind.False: return false;
                    default:                  return je.GetRawText();
                }
            }
            return v;
        }
        #endregion
    }
    #endregion
}
