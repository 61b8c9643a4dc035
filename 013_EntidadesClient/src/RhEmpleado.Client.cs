/*
 * Adapts the employee service reached through ServiceLocator.RhEmpleado for callers that work with
 * DataTable, DataRow and a mutable employee object. Most queries come in two forms: an async one
 * that uses ConfigureAwait(false), and a sync one that blocks on the same service call. Table
 * results pass through ToDtTipado, which turns JsonElement cells into CLR values with Unwrap and
 * picks a type for each column. The employee properties are the shared state: constructors and
 * CreateAsync fill them with Copy from a lookup by code or by ci, and AgregarAsync, ModificarAsync
 * and their sync twins send them back through ToInputDto. Properties must therefore be set before
 * saving. RhRolPropuestaEscritorio carries the rol preview table together with its huella and
 * employee count.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Threading.Tasks;
using System.Text.Json;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// An instance holds one employee's fields, but the query methods work only from their
    /// arguments and never read those fields, so a freshly constructed instance can run any of
    /// them.
    /// </summary>
    public class RhEmpleado
    {
        /// <summary>
        /// The parameters shadow the codempleado and codempresa properties, so the instance's own
        /// values are not consulted here.
        /// </summary>
        public async Task<bool> ExisteRegAsync(string codempleado, int codempresa)
        {
            return await ServiceLocator.RhEmpleado.ExisteRegAsync(codempleado, codempresa).ConfigureAwait(false);
        }

        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            // When the service returns no table, ToDtTipado gives an empty DataTable with no
            // columns rather than null; this holds for every ToDtTipado-based query in the class.
            return ToDtTipado(await ServiceLocator.RhEmpleado.ObtenerTodosAsync(codempresa).ConfigureAwait(false));
        }

        public async Task<DataTable> ObtenerEmpleadosAsync(int codempresa)
        {
            return ToDtTipado(await ServiceLocator.RhEmpleado.ObtenerEmpleadosAsync(codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Arguments go in the order mes, año, codempresa, unlike GeneraRolAsync, which takes
        /// codempresa first. All three are int, so swapping them still compiles.
        /// </summary>
        public async Task<DataTable> ObtenerEmpleadosPagadosAsync(int mes, int año, int codempresa)
        {
            return ToDtTipado(await ServiceLocator.RhEmpleado.ObtenerEmpleadosPagadosAsync(mes, año, codempresa).ConfigureAwait(false));
        }

        public async Task<DataTable> ObtenerEmpleadosMovimientosAsync(int codempresa)
        {
            return ToDtTipado(await ServiceLocator.RhEmpleado.ObtenerEmpleadosMovimientosAsync(codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Arguments go in the order codempresa, mes, año; keep this order distinct from
        /// ObtenerEmpleadosPagadosAsync when calling either one.
        /// </summary>
        public async Task<DataTable> GeneraRolAsync(int codempresa, int mes, int año)
        {
            return ToDtTipado(await ServiceLocator.RhEmpleado.GeneraRolAsync(codempresa, mes, año).ConfigureAwait(false));
        }

        public async Task<DataTable> CboObtenerEmpleadosAsync(int codempresa)
        {
            return ToDtTipado(await ServiceLocator.RhEmpleado.CboObtenerEmpleadosAsync(codempresa).ConfigureAwait(false));
        }

        public async Task<DataTable> CboObtenerEmpleadosActivosAsync(int codempresa)
        {
            return ToDtTipado(await ServiceLocator.RhEmpleado.CboObtenerEmpleadosActivosAsync(codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Both dates are forwarded exactly as given; nothing here checks that fechaDesdeHoras
        /// comes before fechaCorteHoras.
        /// </summary>
        public async Task<DataTable> GeneraRolConCorteAsync(int codempresa, int mes, int año, DateTime fechaDesdeHoras, DateTime fechaCorteHoras)
        {
            return ToDtTipado(await ServiceLocator.RhEmpleado.GeneraRolConCorteAsync(codempresa, mes, año, fechaDesdeHoras, fechaCorteHoras).ConfigureAwait(false));
        }

        // Preview del rol para el cierre: devuelve la tabla calculada y la huella de fidelidad
        // para el Check en acciones posteriores.
        public async Task<RhRolPropuestaEscritorio> GeneraRolPropuestaAsync(int codempresa, int mes, int año, DateTime fechaDesdeHoras, DateTime fechaCorteHoras)
        {
            RhRolPropuestaDto dto = await ServiceLocator.RhEmpleado.GeneraRolPropuestaAsync(codempresa, mes, año, fechaDesdeHoras, fechaCorteHoras).ConfigureAwait(false);
            // Any missing part collapses the whole result to null, so callers get either a table
            // with a non-blank Huella or nothing. A blank huella alone is enough to discard a
            // table that did arrive.
            if (dto == null || dto.tabla == null || string.IsNullOrWhiteSpace(dto.huella)) return null;
            // Only the table is converted. Huella and Empleados are passed on exactly as received,
            // with no trimming or recounting.
            return new RhRolPropuestaEscritorio { Tabla = ToDtTipado(dto.tabla), Huella = dto.huella, Empleados = dto.empleados };
        }

        /// <summary>
        /// Blocks the calling thread until the service task finishes. GetAwaiter().GetResult()
        /// rethrows the original exception rather than an AggregateException, and the other
        /// blocking wrappers below behave the same way.
        /// </summary>
        public DataTable GeneraRol(int codempresa, int mes, int año)
        {
            return ToDtTipado(ServiceLocator.RhEmpleado.GeneraRolAsync(codempresa, mes, año).GetAwaiter().GetResult());
        }

        public DataTable CboObtenerEmpleados(int codempresa)
        {
            return ToDtTipado(ServiceLocator.RhEmpleado.CboObtenerEmpleadosAsync(codempresa).GetAwaiter().GetResult());
        }

        public DataTable CboObtenerEmpleadosActivos(int codempresa)
        {
            return ToDtTipado(ServiceLocator.RhEmpleado.CboObtenerEmpleadosActivosAsync(codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// The value is returned as the service's string; it is not parsed or incremented here.
        /// </summary>
        public async Task<string> ObtenerUltnumAsync(int codempresa)
        {
            return await ServiceLocator.RhEmpleado.ObtenerUltnumAsync(codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends a snapshot of the property values taken when ToInputDto runs; edits made while the
        /// call is in flight are not included.
        /// </summary>
        public async Task AgregarAsync()
        {
            await ServiceLocator.RhEmpleado.AgregarAsync(ToInputDto()).ConfigureAwait(false);
        }

        /// <summary>
        /// Updates use the same RhEmpleadoAgregarInputDto shape as inserts, so every field in
        /// ToInputDto is sent, including any still at constructor defaults.
        /// </summary>
        public async Task ModificarAsync()
        {
            await ServiceLocator.RhEmpleado.ModificarAsync(ToInputDto()).ConfigureAwait(false);
        }

        /// <summary>
        /// The employee code and company come from the arguments, not from the instance, so this
        /// updates the ruta of any employee without loading that employee first.
        /// </summary>
        public async Task ModificarRUtaAsync(string ruta, string codempleado, int vcodempresa)
        {
            await ServiceLocator.RhEmpleado.ModificarRUtaAsync(new RhEmpleadoModificarRutaInputDto
            {
                ruta = ruta,
                codempleado = codempleado,
                codempresa = vcodempresa
            }).ConfigureAwait(false);
        }

        public async Task<DataRow> ObtenerIessAsync(string codempleado, int codempresa)
        {
            var dto = await ServiceLocator.RhEmpleado.ObtenerIessAsync(codempleado, codempresa).ConfigureAwait(false);
            if (dto == null) return null;
            // Builds a one-row table so callers can index the result by column name. The returned
            // DataRow still reaches its table through row.Table.
            var dt = new DataTable();
            dt.Columns.AddDedup("actividad", typeof(string));
            dt.Columns.AddDedup("actividadSectorial", typeof(string));
            dt.Columns.AddDedup("relacionTrabajo", typeof(string));
            dt.Columns.AddDedup("formaPago", typeof(string));
            dt.Columns.AddDedup("porcAportacion", typeof(decimal));
            dt.Columns.AddDedup("porcCesantia", typeof(decimal));
            dt.Columns.AddDedup("sueldoExtra", typeof(decimal));
            dt.Columns.AddDedup("diasMod", typeof(int));
            dt.Columns.AddDedup("valorDiasMod", typeof(decimal));
            dt.Columns.AddDedup("totalAfiliado", typeof(decimal));
            var row = dt.NewRow();
            // Null text becomes an empty string, so readers of these four columns never see
            // DBNull. The numeric fields below are stored as received.
            row["actividad"] = dto.actividad ?? "";
            row["actividadSectorial"] = dto.actividadSectorial ?? "";
            row["relacionTrabajo"] = dto.relacionTrabajo ?? "";
            row["formaPago"] = dto.formaPago ?? "";
            row["porcAportacion"] = dto.porcAportacion;
            row["porcCesantia"] = dto.porcCesantia;
            row["sueldoExtra"] = dto.sueldoExtra;
            row["diasMod"] = dto.diasMod;
            row["valorDiasMod"] = dto.valorDiasMod;
            row["totalAfiliado"] = dto.totalAfiliado;
            dt.Rows.Add(row);
            return dt.Rows[0];
        }

        private async Task InitializeFromApiAsync1(string codempleado, int codempresa)
        {
            // When no employee matches, the instance keeps its constructor defaults, so
            // CreateAsync still returns a non-null object whose codempleado is empty.
            var dto = await ServiceLocator.RhEmpleado.Top1ByCodempleadoAsync(codempleado, codempresa).ConfigureAwait(false);
            if (dto != null) Copy(dto);
        }

        /// <summary>
        /// Async counterpart of the blocking (codempleado, codempresa) constructor. Constructors
        /// cannot await, so the lookup runs after a default instance is built.
        /// </summary>
        public static async Task<RhEmpleado> CreateAsync(string codempleado, int codempresa)
        {
            var instance = new RhEmpleado();
            await instance.InitializeFromApiAsync1(codempleado, codempresa).ConfigureAwait(false);
            return instance;
        }

        private async Task InitializeFromApiAsync2(string vacio, string ci, int codempresa)
        {
            // The lookup is by ci within codempresa, and the single record Top1ByCiAsync returns
            // is copied in full.
            var dto = await ServiceLocator.RhEmpleado.Top1ByCiAsync(ci, codempresa).ConfigureAwait(false);
            if (dto != null) Copy(dto);
        }

        /// <summary>
        /// Async counterpart of the blocking three-argument constructor, built the same way:
        /// defaults first, then the copied lookup result.
        /// </summary>
        public static async Task<RhEmpleado> CreateAsync(string vacio, string ci, int codempresa)
        {
            var instance = new RhEmpleado();
            await instance.InitializeFromApiAsync2(vacio, ci, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Maps the properties one to one onto the input DTO. rutafoto and fechainc are not part of
        /// this payload, so AgregarAsync, ModificarAsync and their sync forms never send them.
        /// </summary>
        private Entidades.Contracts.Dtos.RhEmpleadoAgregarInputDto ToInputDto() => new Entidades.Contracts.Dtos.RhEmpleadoAgregarInputDto
        {
            codempleado = codempleado, nombres = nombres, apellidos = apellidos, ci = ci, direccion = direccion,
            telefono = telefono, telefonoFamiliar = telefonoFamiliar, correoelectronico = correoelectronico, sexo = sexo,
            estadoCivil = estadoCivil, grupoSanguineo = grupoSanguineo, fechaNacimiento = fechaNacimiento, fechaEntrada = fechaEntrada,
            fechaSalida = fechaSalida, cargo = cargo, area = area, educacion = educacion, titulo = titulo, educacionIncompleta = educacionIncompleta,
            licencia = licencia, sueldo = sueldo, pais = pais, provincia = provincia, ciudad = ciudad, discapacidad = discapacidad, porcDiscapacidad = porcDiscapacidad,
            codBanco = codBanco, CtaBco = CtaBco, codempresa = codempresa, status = status, salida = salida, comentario = comentario,
            Fond_Res = Fond_Res, decimoT = decimoT, decimoC = decimoC, contrato = contrato, jornada = jornada, sucursal = sucursal, aux = aux,
            horasExtras = horasExtras, Id_enReloj = Id_enReloj
        };

        /// <summary>
        /// Simpler conversion in which every column is typed object. Cells beyond the column count
        /// are dropped, and a short row leaves its remaining cells as DBNull, the new row's
        /// default.
        /// </summary>
        private static DataTable ToDt(GalvefenTablaDto dto)
        {
            var dt = new DataTable();
            if (dto == null) return dt;
            foreach (var c in dto.Columnas) dt.Columns.AddDedup(c, typeof(object));
            foreach (var fila in dto.Filas)
            {
                var row = dt.NewRow();
                for (int i = 0; i < fila.Count && i < dt.Columns.Count; i++)
                    row[i] = Unwrap(fila[i]) ?? DBNull.Value;
                dt.Rows.Add(row);
            }
            return dt;
        }

        /// <summary>
        /// Works in three passes: unwrap every cell, choose each column's type from the unwrapped
        /// values, then fill the rows. The types must be known before any column is added, because
        /// a DataColumn's type is fixed once rows exist.
        /// </summary>
        private static DataTable ToDtTipado(GalvefenTablaDto src)
        {
            var dt = new DataTable();
            if (src == null) return dt;
            int colCount = src.Columnas.Count;
            var filas = new List<object[]>();
            foreach (var fila in src.Filas)
            {
                var arr = new object[colCount];
                // Rows shorter than the header leave trailing slots null, which later become
                // DBNull; cells beyond colCount are dropped.
                for (int i = 0; i < colCount && i < fila.Count; i++) arr[i] = Unwrap(fila[i]);
                filas.Add(arr);
            }
            for (int i = 0; i < colCount; i++)
            {
                // Only the first non-null value in a column decides its type: a string gives
                // typeof(string), any other value gives typeof(object), and an all-null column
                // falls back to string. Example: null, 12L, "x" is typed object because 12L is met
                // first, while null, "x", 12L is typed string. Since DateTime is not a string,
                // date columns end up as object.
                bool anyNonNull = false;
                bool anyString = false;
                foreach (var arr in filas)
                {
                    if (arr[i] != null) { anyNonNull = true; if (arr[i] is string) anyString = true; break; }
                }
                dt.Columns.AddDedup(src.Columnas[i], (anyString || !anyNonNull) ? typeof(string) : typeof(object));
            }
            foreach (var arr in filas)
            {
                var row = dt.NewRow();
                // Nulls are stored as DBNull.Value, the value DataTable uses for a missing cell.
                for (int i = 0; i < colCount; i++) row[i] = arr[i] ?? DBNull.Value;
                dt.Rows.Add(row);
            }
            // AcceptChanges marks every loaded row Unchanged, so RowState and GetChanges reflect
            // only edits made after the table is returned.
            dt.AcceptChanges();
            return dt;
        }

        private static object Unwrap(object v)
        {
            // Values that are not JsonElement pass through untouched. JsonElement cells, which
            // System.Text.Json produces when deserializing into object, are turned into plain CLR
            // values.
            if (!(v is JsonElement je)) return v;
            switch (je.ValueKind)
            {
                case JsonValueKind.String:
                    var s = je.GetString();
                    // Any string that TryGetDateTime accepts as an ISO 8601 date becomes a
                    // DateTime, even if the column meant it as text; every other string is
                    // returned unchanged.
                    if (je.TryGetDateTime(out var dt)) return dt;
                    return s;
                case JsonValueKind.Number:
                    // Integers that fit in Int64 come back as long, so 42 gives 42L. A number like
                    // 42.5 fails that test and comes back as a double. A number neither call
                    // accepts is returned as its raw JSON text.
                    if (je.TryGetInt64(out var l)) return l;
                    if (je.TryGetDouble(out var dbl)) return dbl;
                    return je.GetRawText();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Null: return null;
                // Objects, arrays and undefined values are returned as their raw JSON text.
                default: return je.GetRawText();
            }
        }
        /// <summary>
        /// These properties are the state that Copy fills and ToInputDto reads; nothing validates
        /// them when they are set.
        /// </summary>
        public string codempleado { get; set; }
        public string nombres { get; set; }
        public string apellidos { get; set; }
        public string ci { get; set; }
        public string direccion { get; set; }
        public string telefono { get; set; }
        public string telefonoFamiliar { get; set; }
        public string correoelectronico { get; set; }
        public string sexo { get; set; }
        public string estadoCivil { get; set; }
        public string grupoSanguineo { get; set; }
        public DateTime fechaNacimiento { get; set; }
        public DateTime fechaEntrada { get; set; }
        public DateTime fechaSalida { get; set; }
        public DateTime fechainc { get; set; }
        public string cargo { get; set; }
        public string area { get; set; }
        public string educacion { get; set; }
        public string titulo { get; set; }
        public int educacionIncompleta { get; set; }
        public string licencia { get; set; }
        public double sueldo { get; set; }
        public string pais { get; set; }
        public string provincia { get; set; }
        public string ciudad { get; set; }
        public int discapacidad { get; set; }
        public int porcDiscapacidad { get; set; }
        public string codBanco { get; set; }
        public string CtaBco { get; set; }
        public int codempresa { get; set; }
        public string status { get; set; }
        public string salida { get; set; }
        public string comentario { get; set; }
        public string rutafoto { get; set; }
        public int Fond_Res { get; set; }
        public int decimoT { get; set; }
        public int decimoC { get; set; }
        public string contrato { get; set; }
        public string jornada { get; set; }
        public string sucursal { get; set; }
        public string aux { get; set; }
        public double horasExtras { get; set; }
        public string Id_enReloj { get; set; }

        /// <summary>
        /// Text fields start as empty strings and dates at one fixed value, so a fresh instance
        /// sends no null text through ToInputDto. Numeric fields such as sueldo and horasExtras
        /// stay at zero.
        /// </summary>
        public RhEmpleado()
        {
            codempleado = ""; nombres = ""; apellidos = ""; ci = ""; direccion = ""; telefono = ""; telefonoFamiliar = ""; correoelectronico = "";
            sexo = ""; estadoCivil = ""; grupoSanguineo = ""; fechaNacimiento = new DateTime(1901, 1, 1); fechaEntrada = new DateTime(1901, 1, 1);
            fechaSalida = new DateTime(1901, 1, 1); fechainc = new DateTime(1901, 1, 1); cargo = ""; area = ""; educacion = ""; titulo = ""; licencia = "";
            pais = ""; provincia = ""; ciudad = ""; codBanco = ""; CtaBco = ""; status = ""; salida = ""; comentario = ""; rutafoto = "";
            contrato = ""; jornada = ""; sucursal = ""; aux = ""; Id_enReloj = "";
        }

        /// <summary>
        /// Blocking form of CreateAsync(codempleado, codempresa). It chains to this() first, so an
        /// unmatched lookup still leaves the defaults in place.
        /// </summary>
        public RhEmpleado(string codempleado, int codempresa) : this()
        {
            var dto = ServiceLocator.RhEmpleado.Top1ByCodempleadoAsync(codempleado, codempresa).GetAwaiter().GetResult();
            if (dto != null) Copy(dto);
        }

        /// <summary>
        /// Blocking form of the ci-based CreateAsync; it also chains to this() so the defaults
        /// stand when nothing matches.
        /// </summary>
        public RhEmpleado(string vacio, string ci, int codempresa) : this()
        {
            var dto = ServiceLocator.RhEmpleado.Top1ByCiAsync(ci, codempresa).GetAwaiter().GetResult();
            if (dto != null) Copy(dto);
        }

        /// <summary>
        /// Overwrites every property from the DTO. If the DTO carries null text, that null replaces
        /// the constructor's empty-string default.
        /// </summary>
        private void Copy(RhEmpleadoDto d)
        {
            codempleado = d.codempleado; nombres = d.nombres; apellidos = d.apellidos; ci = d.ci; direccion = d.direccion;
            telefono = d.telefono; telefonoFamiliar = d.telefonoFamiliar; correoelectronico = d.correoelectronico; sexo = d.sexo;
            estadoCivil = d.estadoCivil; grupoSanguineo = d.grupoSanguineo; fechaNacimiento = d.fechaNacimiento; fechaEntrada = d.fechaEntrada;
            fechaSalida = d.fechaSalida; fechainc = d.fechainc; cargo = d.cargo; area = d.area; educacion = d.educacion; titulo = d.titulo;
            educacionIncompleta = d.educacionIncompleta; licencia = d.licencia; sueldo = d.sueldo; pais = d.pais; provincia = d.provincia; ciudad = d.ciudad;
            discapacidad = d.discapacidad; porcDiscapacidad = d.porcDiscapacidad; codBanco = d.codBanco; CtaBco = d.CtaBco; codempresa = d.codempresa;
            status = d.status; salida = d.salida; comentario = d.comentario; rutafoto = d.rutafoto; Fond_Res = d.Fond_Res; decimoT = d.decimoT; decimoC = d.decimoC;
            contrato = d.contrato; jornada = d.jornada; sucursal = d.sucursal; aux = d.aux; horasExtras = d.horasExtras; Id_enReloj = d.Id_enReloj;
        }

        /// <summary>
        /// The sync twins from here on mirror the async methods above and share the same ToDtTipado
        /// conversion.
        /// </summary>
        public bool ExisteReg(string codempleado, int codempresa)
        {
            return ServiceLocator.RhEmpleado.ExisteRegAsync(codempleado, codempresa).GetAwaiter().GetResult();
        }

        public DataTable ObtenerTodos(int codempresa)
        {
            return ToDtTipado(ServiceLocator.RhEmpleado.ObtenerTodosAsync(codempresa).GetAwaiter().GetResult());
        }

        public DataTable ObtenerEmpleados(int codempresa)
        {
            return ToDtTipado(ServiceLocator.RhEmpleado.ObtenerEmpleadosAsync(codempresa).GetAwaiter().GetResult());
        }

        public DataTable ObtenerEmpleadosPagados(int mes, int año, int codempresa)
        {
            return ToDtTipado(ServiceLocator.RhEmpleado.ObtenerEmpleadosPagadosAsync(mes, año, codempresa).GetAwaiter().GetResult());
        }

        public DataTable ObtenerEmpleadosMovimientos(int codempresa)
        {
            return ToDtTipado(ServiceLocator.RhEmpleado.ObtenerEmpleadosMovimientosAsync(codempresa).GetAwaiter().GetResult());
        }

        public string ObtenerUltnum(int codempresa)
        {
            return ServiceLocator.RhEmpleado.ObtenerUltnumAsync(codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Blocking form of AgregarAsync; it sends the same ToInputDto snapshot of the current
        /// properties.
        /// </summary>
        public void Agregar()
        {
            ServiceLocator.RhEmpleado.AgregarAsync(ToInputDto()).GetAwaiter().GetResult();
        }

        public void Modificar()
        {
            ServiceLocator.RhEmpleado.ModificarAsync(ToInputDto()).GetAwaiter().GetResult();
        }

        public void ModificarRUta(string ruta, string codempleado, int vcodempresa)
        {
            ServiceLocator.RhEmpleado.ModificarRUtaAsync(new RhEmpleadoModificarRutaInputDto
            {
                ruta = ruta,
                codempleado = codempleado,
                codempresa = vcodempresa
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Builds the same one-row table as ObtenerIessAsync after blocking on the service call. If
        /// a column is added, both copies must change together.
        /// </summary>
        public DataRow ObtenerIess(string codempleado, int codempresa)
        {
            var dto = ServiceLocator.RhEmpleado.ObtenerIessAsync(codempleado, codempresa).GetAwaiter().GetResult();
            if (dto == null) return null;
            var dt = new DataTable();
            dt.Columns.AddDedup("actividad", typeof(string));
            dt.Columns.AddDedup("actividadSectorial", typeof(string));
            dt.Columns.AddDedup("relacionTrabajo", typeof(string));
            dt.Columns.AddDedup("formaPago", typeof(string));
            dt.Columns.AddDedup("porcAportacion", typeof(decimal));
            dt.Columns.AddDedup("porcCesantia", typeof(decimal));
            dt.Columns.AddDedup("sueldoExtra", typeof(decimal));
            dt.Columns.AddDedup("diasMod", typeof(int));
            dt.Columns.AddDedup("valorDiasMod", typeof(decimal));
            dt.Columns.AddDedup("totalAfiliado", typeof(decimal));
            var row = dt.NewRow();
            row["actividad"] = dto.actividad ?? "";
            row["actividadSectorial"] = dto.actividadSectorial ?? "";
            row["relacionTrabajo"] = dto.relacionTrabajo ?? "";
            row["formaPago"] = dto.formaPago ?? "";
            row["porcAportacion"] = dto.porcAportacion;
            row["porcCesantia"] = dto.porcCesantia;
            row["sueldoExtra"] = dto.sueldoExtra;
            row["diasMod"] = dto.diasMod;
            row["valorDiasMod"] = dto.valorDiasMod;
            row["totalAfiliado"] = dto.totalAfiliado;
            dt.Rows.Add(row);
            return dt.Rows[0];
        }

        /// <summary>
        /// Returns the service task directly, since the method is not async; the result stays a
        /// list of DTOs rather than a DataTable.
        /// </summary>
        public Task<List<RhEmpleadoParaVincularRelojDto>> ObtenerParaVincularRelojAsync(int codempresa)
        {
            return ServiceLocator.RhEmpleado.ObtenerParaVincularRelojAsync(codempresa);
        }

        public System.Threading.Tasks.Task VincularRelojAsync(int codempresa, string codempleado, string idReloj)
        {
            // Packs the three arguments into the input DTO and returns the task unawaited, so
            // failures surface where the caller awaits it.
            return ServiceLocator.RhEmpleado.VincularRelojAsync(new RhEmpleadoVincularRelojInputDto
            {
                codempresa = codempresa,
                codempleado = codempleado,
                idReloj = idReloj
            });
        }

        public System.Threading.Tasks.Task DesvincularRelojAsync(int codempresa, string codempleado)
        {
            // Only the company and the employee code are sent; no reloj id is needed to unlink.
            return ServiceLocator.RhEmpleado.DesvincularRelojAsync(new RhEmpleadoDesvincularRelojInputDto
            {
                codempresa = codempresa,
                codempleado = codempleado
            });
        }

        /// <summary>
        /// Creates an employee from spreadsheet values in one blocking call. The new code is the
        /// return value, and motivo carries the service's text.
        /// </summary>
        public string AgregarDesdeExcel(int codempresa, string nombres, string apellidos, string ci,
            string actividad, string actividadSectorial, string relacionTrabajo, string formaPago,
            decimal porcAportacion, decimal porcCesantia, decimal sueldo, decimal sueldoExtra,
            int diasMod, decimal valorDiasMod, decimal totalAfiliado, out string motivo)
        {
            var dto = new RhEmpleadoAgregarDesdeExcelInputDto
            {
                codempresa = codempresa,
                nombres = nombres,
                apellidos = apellidos,
                ci = ci,
                actividad = actividad,
                actividadSectorial = actividadSectorial,
                relacionTrabajo = relacionTrabajo,
                formaPago = formaPago,
                porcAportacion = porcAportacion,
                porcCesantia = porcCesantia,
                sueldo = sueldo,
                sueldoExtra = sueldoExtra,
                diasMod = diasMod,
                valorDiasMod = valorDiasMod,
                totalAfiliado = totalAfiliado
            };
            var result = ServiceLocator.RhEmpleado.AgregarDesdeExcelAsync(dto).GetAwaiter().GetResult();
            // A null result yields empty strings for both motivo and the returned code, so callers
            // must handle an empty code.
            motivo = result?.motivo ?? "";
            return result?.codempleado ?? "";
        }
    }

    /// <summary>Resultado del preview del rol. Tabla del breakdown, huella de
    /// fidelidad del agregado cerrado (para el Check endpoint), y el conteo de empleados incluidos.</summary>
    public sealed class RhRolPropuestaEscritorio
    {
        public DataTable Tabla { get; set; }
        /// <summary>
        /// Defaults to an empty string so an instance built without it never exposes null.
        /// GeneraRolPropuestaAsync only builds one with a non-blank huella.
        /// </summary>
        public string Huella { get; set; } = "";
        public int Empleados { get; set; }
    }
}
