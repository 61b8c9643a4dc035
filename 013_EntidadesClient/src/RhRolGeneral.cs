/*
 * Holds one RhRolGeneral record as mutable properties and moves it to and from the service exposed
 * by ServiceLocator.RhRolGeneral. An instance is filled in one of two ways. A lookup by id throws
 * when nothing comes back. A lookup by the key codigo, codempleado and codempresa instead falls
 * back to an unsaved record with ID 0 and that key. Each way exists as a blocking constructor and
 * as an async CreateAsync factory. Writes send a DTO snapshot of all properties built by ToDto,
 * and Guardar chooses between update and insert. Table queries return a GalvefenTablaDto whose
 * cells are unwrapped from JsonElement into CLR values and loaded into a DataTable with inferred
 * column types.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Properties mirror RhRolGeneralDto one to one, and Copy and ToDto must list the same set, or
    /// a property is silently lost on load or on save.
    /// </summary>
    public class RhRolGeneral
    {
        /// <summary>
        /// Async members forward to the service with ConfigureAwait(false), so their continuations
        /// do not need the caller's synchronization context. Table results pass through ToDtTipado.
        /// </summary>
        public async Task<int> CantRegAsync(int codempresa) { return await ServiceLocator.RhRolGeneral.CantRegAsync(codempresa).ConfigureAwait(false); }
        public async Task<DataTable> ObtenerTodosAsync(int codempresa) { return ToDtTipado(await ServiceLocator.RhRolGeneral.ObtenerTodosAsync(codempresa).ConfigureAwait(false)); }
        public async Task<bool> ExisteRegAsync(int id) { return await ServiceLocator.RhRolGeneral.ExisteRegAsync(id).ConfigureAwait(false); }
        /// <summary>
        /// AgregarAsync and ModificarAsync send the property values as they are when the call is
        /// made, captured by ToDto.
        /// </summary>
        public async Task AgregarAsync() { await ServiceLocator.RhRolGeneral.AgregarAsync(ToDto()).ConfigureAwait(false); }
        public async Task ModificarAsync() { await ServiceLocator.RhRolGeneral.ModificarAsync(ToDto()).ConfigureAwait(false); }
        public async Task EliminarAsync(int id, int codempres) { await ServiceLocator.RhRolGeneral.EliminarAsync(id, codempres).ConfigureAwait(false); }
        public async Task<DataTable> ObtenerRolAsync(int rol, int codempresa) { return ToDtTipado(await ServiceLocator.RhRolGeneral.ObtenerRolAsync(rol, codempresa).ConfigureAwait(false)); }

        // ===== Constructores async (API) =====
        public static async Task<RhRolGeneral> CreateAsync(int id)
        {
            // The parameterless constructor runs first, so the string properties start empty
            // before any API data is copied in.
            var o = new RhRolGeneral();
            await o.InitializeFromApiAsync1(id).ConfigureAwait(false);
            return o;
        }

        public static async Task<RhRolGeneral> CreateAsync(string codigo, string codempleado, int codempresa)
        {
            var o = new RhRolGeneral();
            await o.InitializeFromApiAsync2(codigo, codempleado, codempresa).ConfigureAwait(false);
            return o;
        }

        private async Task InitializeFromApiAsync1(int id)
        {
            // A null result means not found. Unlike the key lookup, this path throws instead of
            // producing a new record.
            var d = await ServiceLocator.RhRolGeneral.Top1ByIdAsync(id).ConfigureAwait(false);
            if (d != null) Copy(d);
            else throw new Exception("Registro no encontrado en RhRolGeneral.");
        }

        private async Task InitializeFromApiAsync2(string codigo, string codempleado, int codempresa)
        {
            var d = await ServiceLocator.RhRolGeneral.Top1ByClaveAsync(codigo, codempleado, codempresa).ConfigureAwait(false);
            // When the key lookup returns null the instance becomes an unsaved record. ID 0 sends
            // Guardar down the Agregar path, and every amount keeps its default of zero.
            if (d != null) Copy(d);
            else
            {
                // Registro no existe: se crea como nuevo con la clave asignada.
                ID = 0;
                this.codigo = codigo;
                this.codempleado = codempleado;
                this.codempresa = codempresa;
            }
        }

        /// <summary>
        /// ID 0 marks a record not yet stored. Guardar calls Modificar only when ID is positive and
        /// the service confirms the record exists.
        /// </summary>
        public int ID { get; set; }
        public string codigo { get; set; }
        public string codempleado { get; set; }
        public int codempresa { get; set; }
        public decimal diasTrabajados { get; set; }
        public string jornada { get; set; }
        public decimal Sueldo { get; set; }
        public decimal DTercero { get; set; }
        public decimal DCuarto { get; set; }
        public decimal FReserva { get; set; }
        public decimal Comisiones { get; set; }
        public decimal Bonificaciones { get; set; }
        public decimal Transporte { get; set; }
        public decimal Alimentacion { get; set; }
        public decimal AporteEmpleador { get; set; }
        public decimal HorasExtras { get; set; }
        public decimal HorasSuplementarias { get; set; }
        public decimal Anticipos { get; set; }
        public decimal Quincena { get; set; }
        public decimal PQuirografario { get; set; }
        public decimal PHipotecanio { get; set; }
        public decimal PPersonales { get; set; }
        public decimal RetencionJudicial { get; set; }
        public decimal ImpAlaRenta { get; set; }
        public decimal Comisariato { get; set; }
        public decimal Farmacia { get; set; }
        public decimal AporteTrabajador { get; set; }
        public decimal totalPagado { get; set; }
        public decimal Hipotecarios { get; set; }
        public decimal Quirografarios { get; set; }
        public decimal OtrosDesc { get; set; }
        public decimal IECE { get; set; }
        public decimal SECAP { get; set; }
        public decimal HorasExtrasfijas { get; set; }
        public decimal otrosIngresos { get; set; }
        public decimal Prestamos { get; set; }
        public decimal faltas { get; set; }
        public decimal atrasos { get; set; }
        public decimal ingreso25Porc { get; set; }

        // Constructor por defecto para inicializar propiedades sin consultar API
        public RhRolGeneral()
        {
            // Gives the string properties non-null starting values. Copy may later replace them
            // with whatever the DTO holds, including null.
            codigo = "";
            codempleado = "";
            jornada = "";
        }

        // Constructor existente que consulta API
        public RhRolGeneral(int id) : this()
        {
            // Blocks the calling thread until the request finishes. GetResult rethrows the
            // original exception rather than an AggregateException. CreateAsync(int) does the same
            // work without blocking.
            var d = ServiceLocator.RhRolGeneral.Top1ByIdAsync(id).GetAwaiter().GetResult();
            if (d != null) Copy(d);
            else throw new Exception("Registro no encontrado en RhRolGeneral.");
        }

        // Constructor existente que consulta API por clave
        public RhRolGeneral(string codigo, string codempleado, int codempresa) : this()
        {
            // Blocking counterpart of CreateAsync(string, string, int), with the same fallback to
            // a new record when no match is returned.
            var d = ServiceLocator.RhRolGeneral.Top1ByClaveAsync(codigo, codempleado, codempresa).GetAwaiter().GetResult();
            if (d != null) Copy(d);
            else
            {
                // Registro no existe: se crea como nuevo con la clave asignada.
                ID = 0;
                this.codigo = codigo;
                this.codempleado = codempleado;
                this.codempresa = codempresa;
            }
        }

        /// <summary>
        /// Overwrites every property from the DTO, including ID and the key fields, so a loaded
        /// instance fully reflects the returned record.
        /// </summary>
        private void Copy(RhRolGeneralDto d)
        {
            ID = d.ID;
            codigo = d.codigo;
        codempleado = d.codempleado;
        codempresa = d.codempresa;
        diasTrabajados = d.diasTrabajados;
        jornada = d.jornada;
        Sueldo = d.Sueldo;
        DTercero = d.DTercero;
        DCuarto = d.DCuarto;
        FReserva = d.FReserva;
        Comisiones = d.Comisiones;
        Bonificaciones = d.Bonificaciones;
        Transporte = d.Transporte;
        Alimentacion = d.Alimentacion;
        AporteEmpleador = d.AporteEmpleador;
        HorasExtras = d.HorasExtras;
        HorasSuplementarias = d.HorasSuplementarias;
        Anticipos = d.Anticipos;
        Quincena = d.Quincena;
        PQuirografario = d.PQuirografario;
        PHipotecanio = d.PHipotecanio;
        PPersonales = d.PPersonales;
        RetencionJudicial = d.RetencionJudicial;
        ImpAlaRenta = d.ImpAlaRenta;
        Comisariato = d.Comisariato;
        Farmacia = d.Farmacia;
        AporteTrabajador = d.AporteTrabajador;
        totalPagado = d.totalPagado;
        Hipotecarios = d.Hipotecarios;
        Quirografarios = d.Quirografarios;
        OtrosDesc = d.OtrosDesc;
        IECE = d.IECE;
        SECAP = d.SECAP;
        HorasExtrasfijas = d.HorasExtrasfijas;
        otrosIngresos = d.otrosIngresos;
        Prestamos = d.Prestamos;
        faltas = d.faltas;
        atrasos = d.atrasos;
        ingreso25Porc = d.ingreso25Porc;
        }

        /// <summary>
        /// Synchronous wrappers block on the same service calls the async members await.
        /// </summary>
        public int CantReg(int codempresa) => ServiceLocator.RhRolGeneral.CantRegAsync(codempresa).GetAwaiter().GetResult();
        public DataTable ObtenerTodos(int codempresa) => ToDtTipado(ServiceLocator.RhRolGeneral.ObtenerTodosAsync(codempresa).GetAwaiter().GetResult());
        public bool ExisteReg(int id) => ServiceLocator.RhRolGeneral.ExisteRegAsync(id).GetAwaiter().GetResult();
        public void Agregar() => ServiceLocator.RhRolGeneral.AgregarAsync(ToDto()).GetAwaiter().GetResult();
        public void Modificar() => ServiceLocator.RhRolGeneral.ModificarAsync(ToDto()).GetAwaiter().GetResult();
        /// <summary>
        /// Example: an instance built from the key with no match has ID 0, so the &amp;&amp;
        /// short-circuits without calling ExisteReg and Agregar runs. An instance loaded with ID 15
        /// is checked remotely and updated if present; otherwise Agregar is called with ID 15 still
        /// in the DTO.
        /// </summary>
        public void Guardar() { if (ID > 0 && ExisteReg(ID)) Modificar(); else Agregar(); }
        public void Eliminar(int id, int codempres) => ServiceLocator.RhRolGeneral.EliminarAsync(id, codempres).GetAwaiter().GetResult();
        /// <summary>
        /// Exposes the same snapshot that Agregar and Modificar send.
        /// </summary>
        public RhRolGeneralDto BuildDto() => ToDto();

        public DataTable ObtenerRol(int rol, int codempresa) => ToDtTipado(ServiceLocator.RhRolGeneral.ObtenerRolAsync(rol, codempresa).GetAwaiter().GetResult());

        private RhRolGeneralDto ToDto() => new RhRolGeneralDto
        {
            ID = ID,
            codigo = codigo,
            codempleado = codempleado,
            codempresa = codempresa,
            diasTrabajados = diasTrabajados,
            jornada = jornada,
            Sueldo = Sueldo,
            DTercero = DTercero,
            DCuarto = DCuarto,
            FReserva = FReserva,
            Comisiones = Comisiones,
            Bonificaciones = Bonificaciones,
            Transporte = Transporte,
            Alimentacion = Alimentacion,
            AporteEmpleador = AporteEmpleador,
            HorasExtras = HorasExtras,
            HorasSuplementarias = HorasSuplementarias,
            Anticipos = Anticipos,
            Quincena = Quincena,
            PQuirografario = PQuirografario,
            PHipotecanio = PHipotecanio,
            PPersonales = PPersonales,
            RetencionJudicial = RetencionJudicial,
            ImpAlaRenta = ImpAlaRenta,
            Comisariato = Comisariato,
            Farmacia = Farmacia,
            AporteTrabajador = AporteTrabajador,
            totalPagado = totalPagado,
            Hipotecarios = Hipotecarios,
            Quirografarios = Quirografarios,
            OtrosDesc = OtrosDesc,
            IECE = IECE,
            SECAP = SECAP,
            HorasExtrasfijas = HorasExtrasfijas,
            otrosIngresos = otrosIngresos,
            Prestamos = Prestamos,
            faltas = faltas,
            atrasos = atrasos,
            ingreso25Porc = ingreso25Porc
        };

        /// <summary>
        /// Simpler conversion: every column is typed object, cells are unwrapped, and null cells
        /// become DBNull.
        /// </summary>
        private static DataTable ToDt(GalvefenTablaDto dto)
        {
            var dt = new DataTable();
            if (dto == null) return dt;
            foreach (var c in dto.Columnas) dt.Columns.AddDedup(c, typeof(object));
            foreach (var row in dto.Filas)
            {
                var r = dt.NewRow();
                // Bounding by both row.Count and the column count tolerates rows shorter or longer
                // than the header. Cells past the last column are dropped.
                for (int i = 0; i < row.Count && i < dt.Columns.Count; i++) r[i] = Unwrap(row[i]) ?? (object)DBNull.Value;
                dt.Rows.Add(r);
            }
            return dt;
        }

        // Reconstruye el DataTable a partir del DTO, desenvolviendo los valores JSON
        // (fechas, números, booleanos) y aceptando los cambios al final.
        private static DataTable ToDtTipado(GalvefenTablaDto src)
        {
            var dt = new DataTable();
            // A null source yields an empty table with no columns.
            if (src == null) return dt;
            int ncol = src.Columnas.Count;
            // All rows are unwrapped first because a column's type can only be chosen after its
            // values are seen.
            var rows = new List<object[]>();
            foreach (var fila in src.Filas)
            {
                var vals = new object[ncol];
                // Rows shorter than the header leave trailing slots null, which later become
                // DBNull. Extra cells are ignored.
                for (int i = 0; i < ncol && i < fila.Count; i++) vals[i] = Unwrap(fila[i]);
                rows.Add(vals);
            }
            // Tipo de cada columna: string si el primer valor no nulo es texto o si no hay valores; si no, object.
            for (int i = 0; i < ncol; i++)
            {
                Type t = null; bool allNil = true;
                foreach (var vals in rows)
                {
                    if (vals[i] == null) continue;
                    allNil = false;
                    // Only the first non-null value decides the type. A column whose first value
                    // unwraps to long or DateTime is typed object, and an ISO date string has
                    // already become DateTime here, so it does not make the column string.
                    t = vals[i] is string ? typeof(string) : typeof(object);
                    break;
                }
                if (allNil) t = typeof(string);
                dt.Columns.AddDedup(src.Columnas[i], t);
            }
            foreach (var vals in rows)
            {
                var row = dt.NewRow();
                for (int i = 0; i < ncol; i++) row[i] = vals[i] ?? (object)DBNull.Value;
                dt.Rows.Add(row);
            }
            // Leaves every row Unchanged rather than Added, so callers that check RowState or
            // GetChanges see no pending edits on a freshly loaded table.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Converts a JsonElement into a plain CLR value. Any other object is returned as is.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.String:
                        var s = je.GetString();
                        // Strings that TryGetDateTime accepts become DateTime; all others stay as
                        // text.
                        if (je.TryGetDateTime(out var dt)) return dt;
                        return s;
                    case JsonValueKind.Number:
                        // Only integer-looking text takes the Int64 path. "42" gives long 42 and
                        // "42.0" gives decimal 42.0. "99999999999999999999" overflows Int64 and
                        // becomes decimal. "1e400" fails both checks and is returned as raw text.
                        if (je.GetRawText().IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDecimal(out var d)) return d;
                        return je.GetRawText();
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    case JsonValueKind.Null: return null;
                    // Objects and arrays are kept as their raw JSON text.
                    default: return je.GetRawText();
                }
            }
            return v;
        }
    }
}
