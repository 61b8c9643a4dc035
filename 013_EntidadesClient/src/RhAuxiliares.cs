/*
 * Wraps the RhAuxiliares service from ServiceLocator for callers that work with DataTable objects
 * and mutable records. Each query comes in an async form and a blocking form that waits with
 * GetAwaiter().GetResult(). Both forms build the same column layout, replace null strings with
 * empty ones, convert double values to decimal and then call AcceptChanges. An instance also
 * carries the fields of one record: CreateAsync or the three-argument constructor fill it through
 * Top1, and Agregar or Modificar send it back through ToDto. Each async and sync pair repeats its
 * table shape, so a column change must be made in both.
 */
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class RhAuxiliares
    {
        #region async wrappers (wrapper-async)

        /// <summary>
        /// Builds one row per item with all sixteen fields, and an empty result yields a table with
        /// the columns but no rows. The double-to-decimal casts throw OverflowException for NaN,
        /// infinity or values beyond the decimal range. Its schema must stay in step with
        /// ObtenerTodos(int).
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            var items = await ServiceLocator.RhAuxiliares.ObtenerTodos(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("tipo", typeof(string));
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("valor1", typeof(decimal));
            dt.Columns.AddDedup("valor2", typeof(decimal));
            dt.Columns.AddDedup("valor3", typeof(decimal));
            dt.Columns.AddDedup("valor4", typeof(decimal));
            dt.Columns.AddDedup("parametro1", typeof(string));
            dt.Columns.AddDedup("parametro2", typeof(string));
            dt.Columns.AddDedup("parametro3", typeof(string));
            dt.Columns.AddDedup("parametro4", typeof(string));
            dt.Columns.AddDedup("entero1", typeof(int));
            dt.Columns.AddDedup("entero2", typeof(int));
            dt.Columns.AddDedup("entero3", typeof(int));
            dt.Columns.AddDedup("entero4", typeof(int));
            dt.Columns.AddDedup("codempresa", typeof(int));
            // Row values are positional, so their order must match the AddDedup calls above. Null
            // strings become "" so no cell holds DBNull.
            foreach (var r in items)
                dt.Rows.Add(r.tipo ?? "", r.codigo ?? "", r.nombre ?? "", (decimal)r.valor1, (decimal)r.valor2, (decimal)r.valor3, (decimal)r.valor4,
                    r.parametro1 ?? "", r.parametro2 ?? "", r.parametro3 ?? "", r.parametro4 ?? "", r.entero1, r.entero2, r.entero3, r.entero4, r.codempresa);
            // AcceptChanges marks every added row Unchanged, so GetChanges on the returned table
            // reports only the edits the caller makes afterwards.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Shares its name with the one-argument overload but returns a different shape: rows
        /// filtered by tipo with only the Codigo, Nombre and Cuenta columns. One result cannot
        /// stand in for the other.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(string tipo, int codempresa)
        {
            var items = await ServiceLocator.RhAuxiliares.ObtenerTodosPorTipo(tipo, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("Cuenta", typeof(string));
            foreach (var r in items)
                dt.Rows.Add(r.Codigo ?? "", r.Nombre ?? "", r.Cuenta ?? "");
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Adds an integer Multa column between Nombre and Cuenta. Column order fixes the order of
        /// the values passed to Rows.Add, so both must change together.
        /// </summary>
        public async Task<DataTable> ObtenerTodosDescuentoAsync(string tipo, int codempresa)
        {
            var items = await ServiceLocator.RhAuxiliares.ObtenerTodosDescuento(tipo, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("Multa", typeof(int));
            dt.Columns.AddDedup("Cuenta", typeof(string));
            foreach (var r in items)
                dt.Rows.Add(r.Codigo ?? "", r.Nombre ?? "", r.Multa, r.Cuenta ?? "");
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Returns the service's string as it comes, with no null replacement, unlike the table
        /// builders.
        /// </summary>
        public async Task<string> ObtenerUltnumAsync(string tipo, int codempresa)
        {
            return await ServiceLocator.RhAuxiliares.ObtenerUltnum(tipo, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// The area, cargo and descuento lists all go through CboToDataTable, so all three yield
        /// the same two-column Codigo/Nombre table.
        /// </summary>
        public async Task<DataTable> ObtenerAreaCboAsync(int codempresa)
        {
            var items = await ServiceLocator.RhAuxiliares.ObtenerAreaCbo(codempresa).ConfigureAwait(false);
            return CboToDataTable(items);
        }

        /// <summary>
        /// Wraps a single value in a one-row table with the column valor1, so a value of 460
        /// becomes one row holding 460m, read as Rows[0]["valor1"].
        /// </summary>
        public async Task<DataTable> ObtenerSueldoBasicoAsync(int codempresa)
        {
            var valor = await ServiceLocator.RhAuxiliares.ObtenerSueldoBasico(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("valor1", typeof(decimal));
            dt.Rows.Add((decimal)valor);
            dt.AcceptChanges();
            return dt;
        }

        public async Task<DataTable> ObtenerCargoCboAsync(int codempresa)
        {
            var items = await ServiceLocator.RhAuxiliares.ObtenerCargoCbo(codempresa).ConfigureAwait(false);
            return CboToDataTable(items);
        }

        public async Task<DataTable> ObtenerDescuentoCboAsync(int codempresa)
        {
            var items = await ServiceLocator.RhAuxiliares.ObtenerDescuentoCbo(codempresa).ConfigureAwait(false);
            return CboToDataTable(items);
        }

        /// <summary>
        /// Sends the instance's current fields through ToDto. Set the properties, or load them with
        /// CreateAsync, before calling.
        /// </summary>
        public async Task AgregarAsync()
        {
            await ServiceLocator.RhAuxiliares.Agregar(ToDto()).ConfigureAwait(false);
        }

        public async Task ModificarAsync()
        {
            await ServiceLocator.RhAuxiliares.Modificar(ToDto()).ConfigureAwait(false);
        }

        /// <summary>
        /// Uses only its arguments, not the instance's fields, and wraps them in
        /// RhAuxiliaresModificarSBUInputDto.
        /// </summary>
        public async Task ModificarSBUAsync(double sueldo, int codempresa)
        {
            await ServiceLocator.RhAuxiliares.ModificarSBU(new RhAuxiliaresModificarSBUInputDto
            {
                sueldo = sueldo,
                codempresa = codempresa
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Takes tipo and codempresa as arguments and ignores the instance's properties, including
        /// codigo.
        /// </summary>
        public async Task EliminarAsync(string tipo, int codempresa)
        {
            await ServiceLocator.RhAuxiliares.Eliminar(tipo, codempresa).ConfigureAwait(false);
        }

        public async Task<RhPrepararSistemaNominaResultDto> PrepararSistemaNominaAsync(RhPrepararSistemaNominaInputDto input)
        {
            return await ServiceLocator.RhAuxiliares.PrepararSistemaNomina(input).ConfigureAwait(false);
        }

        /// <summary>
        /// Copies the record found by Top1 into this instance, taking tipo, codigo and codempresa
        /// from the arguments and every other field from the DTO. When Top1 returns null nothing
        /// changes, so the instance keeps the defaults set by the parameterless constructor,
        /// including empty tipo and codigo.
        /// </summary>
        private async Task InitializeFromApiAsync1(string codigo, string tipo, int codempresa)
        {
            var dto = await ServiceLocator.RhAuxiliares.Top1(codigo, tipo, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                this.tipo = tipo;
                this.codigo = codigo;
                nombre = dto.nombre ?? "";
                valor1 = dto.valor1;
                valor2 = dto.valor2;
                valor3 = dto.valor3;
                valor4 = dto.valor4;
                parametro1 = dto.parametro1 ?? "";
                parametro2 = dto.parametro2 ?? "";
                parametro3 = dto.parametro3 ?? "";
                parametro4 = dto.parametro4 ?? "";
                entero1 = dto.entero1;
                entero2 = dto.entero2;
                entero3 = dto.entero3;
                entero4 = dto.entero4;
                this.codempresa = codempresa;
            }
        }

        /// <summary>
        /// Async counterpart of the three-argument constructor: a constructor cannot await, so the
        /// instance is first created with defaults and then loaded. If no record is found, the
        /// returned object still has codigo equal to "", which lets a caller detect the miss
        /// whenever it passed a non-empty code.
        /// </summary>
        public static async Task<RhAuxiliares> CreateAsync(string codigo, string tipo, int codempresa)
        {
            var instance = new RhAuxiliares();
            await instance.InitializeFromApiAsync1(codigo, tipo, codempresa).ConfigureAwait(false);
            return instance;
        }

        #endregion async wrappers

        #region parameterless constructor + properties

        /// <summary>
        /// Plain state of one record. The names match RhAuxiliaresDto, so ToDto and both loaders
        /// copy the fields one to one.
        /// </summary>
        public string tipo { get; set; }
        public string codigo { get; set; }
        public string nombre { get; set; }
        public double valor1 { get; set; }
        public double valor2 { get; set; }
        public double valor3 { get; set; }
        public double valor4 { get; set; }
        public string parametro1 { get; set; }
        public string parametro2 { get; set; }
        public string parametro3 { get; set; }
        public string parametro4 { get; set; }
        public int entero1 { get; set; }
        public int entero2 { get; set; }
        public int entero3 { get; set; }
        public int entero4 { get; set; }
        public int codempresa { get; set; }

        /// <summary>
        /// Starts every string as "" and every number as 0, so an instance holds no null string
        /// unless a caller assigns one, and ToDto still guards against that.
        /// </summary>
        public RhAuxiliares()
        {
            tipo = "";
            codigo = "";
            nombre = "";
            valor1 = 0;
            valor2 = 0;
            valor3 = 0;
            valor4 = 0;
            parametro1 = "";
            parametro2 = "";
            parametro3 = "";
            parametro4 = "";
            entero1 = 0;
            entero2 = 0;
            entero3 = 0;
            entero4 = 0;
            codempresa = 0;
        }

        /// <summary>
        /// Blocking twin of CreateAsync: it runs the defaults constructor first and then waits on
        /// Top1 with GetAwaiter().GetResult(). The copy block repeats InitializeFromApiAsync1 and
        /// must be kept identical to it.
        /// </summary>
        public RhAuxiliares(string codigo, string tipo, int codempresa) : this()
        {
            var dto = ServiceLocator.RhAuxiliares.Top1(codigo, tipo, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                this.tipo = tipo;
                this.codigo = codigo;
                nombre = dto.nombre ?? "";
                valor1 = dto.valor1;
                valor2 = dto.valor2;
                valor3 = dto.valor3;
                valor4 = dto.valor4;
                parametro1 = dto.parametro1 ?? "";
                parametro2 = dto.parametro2 ?? "";
                parametro3 = dto.parametro3 ?? "";
                parametro4 = dto.parametro4 ?? "";
                entero1 = dto.entero1;
                entero2 = dto.entero2;
                entero3 = dto.entero3;
                entero4 = dto.entero4;
                this.codempresa = codempresa;
            }
        }

        #endregion parameterless constructor + properties

        #region sync methods (sync-conversion: .GetAwaiter().GetResult())

        /// <summary>
        /// The blocking versions below mirror the async ones above column for column.
        /// GetAwaiter().GetResult() blocks the calling thread and rethrows the service's own
        /// exception rather than an AggregateException.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            var items = ServiceLocator.RhAuxiliares.ObtenerTodos(codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("tipo", typeof(string));
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("valor1", typeof(decimal));
            dt.Columns.AddDedup("valor2", typeof(decimal));
            dt.Columns.AddDedup("valor3", typeof(decimal));
            dt.Columns.AddDedup("valor4", typeof(decimal));
            dt.Columns.AddDedup("parametro1", typeof(string));
            dt.Columns.AddDedup("parametro2", typeof(string));
            dt.Columns.AddDedup("parametro3", typeof(string));
            dt.Columns.AddDedup("parametro4", typeof(string));
            dt.Columns.AddDedup("entero1", typeof(int));
            dt.Columns.AddDedup("entero2", typeof(int));
            dt.Columns.AddDedup("entero3", typeof(int));
            dt.Columns.AddDedup("entero4", typeof(int));
            dt.Columns.AddDedup("codempresa", typeof(int));
            foreach (var r in items)
                dt.Rows.Add(r.tipo ?? "", r.codigo ?? "", r.nombre ?? "", (decimal)r.valor1, (decimal)r.valor2, (decimal)r.valor3, (decimal)r.valor4,
                    r.parametro1 ?? "", r.parametro2 ?? "", r.parametro3 ?? "", r.parametro4 ?? "", r.entero1, r.entero2, r.entero3, r.entero4, r.codempresa);
            dt.AcceptChanges();
            return dt;
        }

        public DataTable ObtenerTodos(string tipo, int codempresa)
        {
            var items = ServiceLocator.RhAuxiliares.ObtenerTodosPorTipo(tipo, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("Cuenta", typeof(string));
            foreach (var r in items)
                dt.Rows.Add(r.Codigo ?? "", r.Nombre ?? "", r.Cuenta ?? "");
            dt.AcceptChanges();
            return dt;
        }

        public DataTable ObtenerTodosDescuento(string tipo, int codempresa)
        {
            var items = ServiceLocator.RhAuxiliares.ObtenerTodosDescuento(tipo, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("Multa", typeof(int));
            dt.Columns.AddDedup("Cuenta", typeof(string));
            foreach (var r in items)
                dt.Rows.Add(r.Codigo ?? "", r.Nombre ?? "", r.Multa, r.Cuenta ?? "");
            dt.AcceptChanges();
            return dt;
        }

        public string ObtenerUltnum(string tipo, int codempresa)
        {
            return ServiceLocator.RhAuxiliares.ObtenerUltnum(tipo, codempresa).GetAwaiter().GetResult();
        }

        public DataTable ObtenerAreaCbo(int codempresa)
        {
            var items = ServiceLocator.RhAuxiliares.ObtenerAreaCbo(codempresa).GetAwaiter().GetResult();
            return CboToDataTable(items);
        }

        /// <summary>
        /// Same one-row, one-column valor1 table as ObtenerSueldoBasicoAsync, built after a
        /// blocking wait.
        /// </summary>
        public DataTable ObtenerSueldoBasico(int codempresa)
        {
            var valor = ServiceLocator.RhAuxiliares.ObtenerSueldoBasico(codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("valor1", typeof(decimal));
            dt.Rows.Add((decimal)valor);
            dt.AcceptChanges();
            return dt;
        }

        public DataTable ObtenerCargoCbo(int codempresa)
        {
            var items = ServiceLocator.RhAuxiliares.ObtenerCargoCbo(codempresa).GetAwaiter().GetResult();
            return CboToDataTable(items);
        }

        public DataTable ObtenerDescuentoCbo(int codempresa)
        {
            var items = ServiceLocator.RhAuxiliares.ObtenerDescuentoCbo(codempresa).GetAwaiter().GetResult();
            return CboToDataTable(items);
        }

        public void Agregar()
        {
            ServiceLocator.RhAuxiliares.Agregar(ToDto()).GetAwaiter().GetResult();
        }

        public void Modificar()
        {
            ServiceLocator.RhAuxiliares.Modificar(ToDto()).GetAwaiter().GetResult();
        }

        public void ModificarSBU(double sueldo, int codempresa)
        {
            ServiceLocator.RhAuxiliares.ModificarSBU(new RhAuxiliaresModificarSBUInputDto
            {
                sueldo = sueldo,
                codempresa = codempresa
            }).GetAwaiter().GetResult();
        }

        public void Eliminar(string tipo, int codempresa)
        {
            ServiceLocator.RhAuxiliares.Eliminar(tipo, codempresa).GetAwaiter().GetResult();
        }

        public RhPrepararSistemaNominaResultDto PrepararSistemaNomina(RhPrepararSistemaNominaInputDto input)
        {
            return ServiceLocator.RhAuxiliares.PrepararSistemaNomina(input).GetAwaiter().GetResult();
        }

        #endregion sync methods

        /// <summary>
        /// Shared shape for combo lists: two string columns, Codigo and Nombre, with null text
        /// replaced by "". The list is enumerated directly, so it must not be null, and an empty
        /// list gives a table with no rows.
        /// </summary>
        private static DataTable CboToDataTable(List<RhAuxiliaresCboDto> list)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            foreach (var c in list)
                dt.Rows.Add(c.Codigo ?? "", c.Nombre ?? "");
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Copies the current properties into a new RhAuxiliaresDto, turning null strings into ""
        /// so the service never receives null text. Numbers are copied as they are.
        /// </summary>
        private RhAuxiliaresDto ToDto()
        {
            return new RhAuxiliaresDto
            {
                tipo = tipo ?? "",
                codigo = codigo ?? "",
                nombre = nombre ?? "",
                valor1 = valor1,
                valor2 = valor2,
                valor3 = valor3,
                valor4 = valor4,
                parametro1 = parametro1 ?? "",
                parametro2 = parametro2 ?? "",
                parametro3 = parametro3 ?? "",
                parametro4 = parametro4 ?? "",
                entero1 = entero1,
                entero2 = entero2,
                entero3 = entero3,
                entero4 = entero4,
                codempresa = codempresa
            };
        }
    }
}
