/*
 * Gives one kind of record held by a remote service, reached through
 * ServiceLocator.RhMovimientosDescuento, in two forms: awaitable methods and blocking twins that
 * wait with GetAwaiter().GetResult(). The instance properties hold one record. Agregar and
 * Modificar send them through ToDto, and the queries turn the service's tabular DTO into a
 * DataTable through ToDtTipado, whose cells pass through Unwrap. A record is loaded by origin
 * movement and company either with CreateAsync or with the two-argument constructor. Both leave
 * the three string properties as empty strings when nothing is found.
 */
namespace Entidades.Client;

using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

public class RhMovimientos_Descuento
{
    /// <summary>
    /// Sends a snapshot of the current property values through ToDto. The instance is not updated
    /// from the server afterwards.
    /// </summary>
    public async Task AgregarAsync() =>
        await ServiceLocator.RhMovimientosDescuento.AgregarAsync(ToDto()).ConfigureAwait(false);

    public async Task ModificarAsync() =>
        await ServiceLocator.RhMovimientosDescuento.ModificarAsync(ToDto()).ConfigureAwait(false);

    /// <summary>
    /// Uses only its arguments, never the instance properties, so any instance can remove any
    /// record by code and company.
    /// </summary>
    public async Task EliminarAsync(int codigo, int codempresa) =>
        await ServiceLocator.RhMovimientosDescuento.EliminarAsync(codigo, codempresa).ConfigureAwait(false);

    public async Task<bool> ExisteRegAsync(int codigo, int codempresa) =>
        await ServiceLocator.RhMovimientosDescuento.ExisteRegAsync(codigo, codempresa).ConfigureAwait(false);

    public async Task<int> CantRegAsync(int codempresa) =>
        await ServiceLocator.RhMovimientosDescuento.CantRegAsync(codempresa).ConfigureAwait(false);

    /// <summary>
    /// Every table-returning query goes through ToDtTipado, so a null response gives an empty
    /// DataTable with no columns rather than null.
    /// </summary>
    public async Task<DataTable> ObtenerTodosAsync(int codempresa) =>
        ToDtTipado(await ServiceLocator.RhMovimientosDescuento.ObtenerTodosAsync(codempresa).ConfigureAwait(false));

    public async Task<DataTable> ObtenerPorEmpleadoAsync(int codempresa, string codempleado) =>
        ToDtTipado(await ServiceLocator.RhMovimientosDescuento.ObtenerPorEmpleadoAsync(codempresa, codempleado).ConfigureAwait(false));

    public async Task<DataTable> ObtenerPorMovimientoOrigenAsync(int codempresa, int codmovOrigen) =>
        ToDtTipado(await ServiceLocator.RhMovimientosDescuento.ObtenerPorMovimientoOrigenAsync(codempresa, codmovOrigen).ConfigureAwait(false));

    /// <summary>
    /// Sends the new balance straight to the service. The saldo property of this instance keeps its
    /// old value.
    /// </summary>
    public async Task ActualizarSaldoAsync(int codigo, int codempresa, double nuevoSaldo) =>
        await ServiceLocator.RhMovimientosDescuento.ActualizarSaldoAsync(codigo, codempresa, nuevoSaldo).ConfigureAwait(false);

    public async Task<DataTable> ObtenerPendientesEmpleadoAsync(int codempresa, string codempleado) =>
        ToDtTipado(await ServiceLocator.RhMovimientosDescuento.ObtenerPendientesEmpleadoAsync(codempresa, codempleado).ConfigureAwait(false));

    public async Task<DataTable> ConsultarCuotasAsync(int codigoPrestamo, int codempresa) =>
        ToDtTipado(await ServiceLocator.RhMovimientosDescuento.ConsultarCuotasAsync(codigoPrestamo, codempresa).ConfigureAwait(false));

    /// <summary>
    /// The reply is mapped like any query, so callers read the outcome as a DataTable.
    /// </summary>
    public async Task<DataTable> RevertirCuotaIndividualAsync(int idCuota, int codempresa) =>
        ToDtTipado(await ServiceLocator.RhMovimientosDescuento.RevertirCuotaIndividualAsync(idCuota, codempresa).ConfigureAwait(false));

    /// <summary>
    /// Loads the first record that Top1Async returns and copies it field by field. When the service
    /// returns null, only codempleado, tipo and formaDesc are set (to ""), and the numeric and date
    /// properties keep their defaults (0 and DateTime.MinValue).
    /// </summary>
    private async Task InitializeFromApiAsync1(int codmovimientoOrigen, int codempresa)
    {
        var dto = await ServiceLocator.RhMovimientosDescuento.Top1Async(codmovimientoOrigen, codempresa).ConfigureAwait(false);
        if (dto is null)
        {
            codempleado = "";
            tipo = "";
            formaDesc = "";
            return;
        }
        this.codigo = dto.codigo;
        this.codmovimientoOrigen = dto.codmovimientoOrigen;
        this.codempleado = dto.codempleado;
        this.valorDesc = dto.valorDesc;
        this.saldo = dto.saldo;
        this.tipo = dto.tipo;
        this.formaDesc = dto.formaDesc;
        this.codempresa = dto.codempresa;
        this.cuotas = dto.cuotas;
        this.fecha = dto.fecha;
        this.anulado = dto.anulado;
    }

    /// <summary>
    /// Asynchronous counterpart of the two-argument constructor, which exists because a constructor
    /// cannot await the lookup.
    /// </summary>
    public static async Task<RhMovimientos_Descuento> CreateAsync(int codmovimientoOrigen, int codempresa)
    {
        var instance = new RhMovimientos_Descuento();
        await instance.InitializeFromApiAsync1(codmovimientoOrigen, codempresa).ConfigureAwait(false);
        return instance;
    }

    public int codigo { get; set; }
    public int codmovimientoOrigen { get; set; }
    public string codempleado { get; set; }
    public double valorDesc { get; set; }
    public double saldo { get; set; }
    public string tipo { get; set; }
    public string formaDesc { get; set; }
    public int codempresa { get; set; }
    public int cuotas { get; set; }
    public DateTime fecha { get; set; }
    public int anulado { get; set; }

    /// <summary>
    /// Leaves the string properties null, unlike the not-found path of the loaders, which sets them
    /// to "".
    /// </summary>
    public RhMovimientos_Descuento()
    {
    }

    /// <summary>
    /// Same loading rules as InitializeFromApiAsync1, but it blocks the calling thread until
    /// Top1Async completes.
    /// </summary>
    public RhMovimientos_Descuento(int codmovimientoOrigen, int codempresa)
    {
        var dto = ServiceLocator.RhMovimientosDescuento.Top1Async(codmovimientoOrigen, codempresa).GetAwaiter().GetResult();
        if (dto is null)
        {
            codempleado = "";
            tipo = "";
            formaDesc = "";
            return;
        }
        codigo = dto.codigo;
        this.codmovimientoOrigen = dto.codmovimientoOrigen;
        this.codempleado = dto.codempleado;
        valorDesc = dto.valorDesc;
        saldo = dto.saldo;
        this.tipo = dto.tipo;
        this.formaDesc = dto.formaDesc;
        this.codempresa = dto.codempresa;
        cuotas = dto.cuotas;
        fecha = dto.fecha;
        anulado = dto.anulado;
    }

    /// <summary>
    /// Blocking twins of the async methods above. Each waits on the same service call and maps
    /// results the same way.
    /// </summary>
    public void Agregar() =>
        ServiceLocator.RhMovimientosDescuento.AgregarAsync(ToDto()).GetAwaiter().GetResult();

    public void Modificar() =>
        ServiceLocator.RhMovimientosDescuento.ModificarAsync(ToDto()).GetAwaiter().GetResult();

    public void Eliminar(int codigo, int codempresa) =>
        ServiceLocator.RhMovimientosDescuento.EliminarAsync(codigo, codempresa).GetAwaiter().GetResult();

    public bool ExisteReg(int codigo, int codempresa) =>
        ServiceLocator.RhMovimientosDescuento.ExisteRegAsync(codigo, codempresa).GetAwaiter().GetResult();

    public int CantReg(int codempresa) =>
        ServiceLocator.RhMovimientosDescuento.CantRegAsync(codempresa).GetAwaiter().GetResult();

    public DataTable ObtenerTodos(int codempresa) =>
        ToDtTipado(ServiceLocator.RhMovimientosDescuento.ObtenerTodosAsync(codempresa).GetAwaiter().GetResult());

    public DataTable ObtenerPorEmpleado(int codempresa, string codempleado) =>
        ToDtTipado(ServiceLocator.RhMovimientosDescuento.ObtenerPorEmpleadoAsync(codempresa, codempleado).GetAwaiter().GetResult());

    public DataTable ObtenerPorMovimientoOrigen(int codempresa, int codmovOrigen) =>
        ToDtTipado(ServiceLocator.RhMovimientosDescuento.ObtenerPorMovimientoOrigenAsync(codempresa, codmovOrigen).GetAwaiter().GetResult());

    public void ActualizarSaldo(int codigo, int codempresa, double nuevoSaldo) =>
        ServiceLocator.RhMovimientosDescuento.ActualizarSaldoAsync(codigo, codempresa, nuevoSaldo).GetAwaiter().GetResult();

    public DataTable ObtenerPendientesEmpleado(int codempresa, string codempleado) =>
        ToDtTipado(ServiceLocator.RhMovimientosDescuento.ObtenerPendientesEmpleadoAsync(codempresa, codempleado).GetAwaiter().GetResult());

    public DataTable ConsultarCuotas(int codigoPrestamo, int codempresa) =>
        ToDtTipado(ServiceLocator.RhMovimientosDescuento.ConsultarCuotasAsync(codigoPrestamo, codempresa).GetAwaiter().GetResult());

    public DataTable RevertirCuotaIndividual(int idCuota, int codempresa) =>
        ToDtTipado(ServiceLocator.RhMovimientosDescuento.RevertirCuotaIndividualAsync(idCuota, codempresa).GetAwaiter().GetResult());

    // Mapeo interno de la entidad al DTO del servicio.
    private Entidades.Contracts.Dtos.RhMovimientosDescuentoDto ToDto() => new()
    {
        codigo = this.codigo,
        codmovimientoOrigen = this.codmovimientoOrigen,
        codempleado = this.codempleado,
        valorDesc = this.valorDesc,
        saldo = this.saldo,
        tipo = this.tipo,
        formaDesc = this.formaDesc,
        codempresa = this.codempresa,
        cuotas = this.cuotas,
        fecha = this.fecha,
        anulado = this.anulado
    };

    // DataTable genérico desde un GalvefenTablaDto (columnas, tipos JSON unwrapeados).
    private static DataTable ToDt(Entidades.Contracts.Dtos.GalvefenTablaDto dto)
    {
        // Builds a table whose columns are all typed object. A null DTO yields an empty table.
        var dt = new DataTable();
        if (dto is null)
        {
            return dt;
        }

        foreach (var c in dto.Columnas)
        {
            dt.Columns.AddDedup(c, typeof(object));
        }
        foreach (var fila in dto.Filas)
        {
            var row = dt.NewRow();
            // Copies only as many cells as both the row and the column list allow. For example, a
            // 5-cell row against 3 columns copies 3 cells, and a 2-cell row leaves the third
            // column at the new row's default.
            for (int i = 0; i < fila.Count && i < dt.Columns.Count; i++)
            {
                row[i] = Unwrap(fila[i]) ?? DBNull.Value;
            }
            dt.Rows.Add(row);
        }
        return dt;
    }

    // DataTable con tipo por columna: la columna se tipa según su primer valor no
    // nulo; string si ese valor es texto o si la columna no tiene valores, object
    // en otro caso.
    private static DataTable ToDtTipado(Entidades.Contracts.Dtos.GalvefenTablaDto src)
    {
        var dt = new DataTable();
        if (src is null)
        {
            return dt;
        }

        // All cells are unwrapped into arrays sized to the column count before any column is
        // created, so each column's type can be chosen from real values. Cells missing from short
        // rows stay null and later become DBNull.
        int cols = src.Columnas.Count;
        var filas = new List<object[]>();
        foreach (var fila in src.Filas)
        {
            var vals = new object[cols];
            for (int i = 0; i < cols && i < fila.Count; i++)
            {
                vals[i] = Unwrap(fila[i]);
            }
            filas.Add(vals);
        }

        // Only the first non-null value of a column decides its type. For example, null, "A", 7
        // gives string; null, 12L, "x" gives object; a column that is all null gives string.
        for (int i = 0; i < cols; i++)
        {
            bool primero = false, todosStrings = false;
            foreach (var vals in filas)
            {
                if (vals[i] is null) continue;
                primero = true;
                todosStrings = vals[i] is string;
                break;
            }
            dt.Columns.AddDedup(src.Columnas[i],
                todosStrings || !primero ? typeof(string) : typeof(object));
        }

        foreach (var vals in filas)
        {
            var row = dt.NewRow();
            for (int i = 0; i < cols; i++)
            {
                row[i] = vals[i] ?? DBNull.Value;
            }
            dt.Rows.Add(row);
        }
        // Marks the filled rows as Unchanged, so the returned table starts with no pending Added
        // rows.
        dt.AcceptChanges();
        return dt;
    }

    // JsonElement -> valor .NET básico (DataTable no acepta JsonElement como celda).
    private static object Unwrap(object v)
    {
        // Turns a JsonElement into a plain value that a DataTable cell can hold. Any other value
        // is passed through unchanged.
        if (v is null) return null;
        if (v is System.Text.Json.JsonElement el)
        {
            switch (el.ValueKind)
            {
                case System.Text.Json.JsonValueKind.String:
                    var s = el.GetString();
                    // Text that parses as a date comes back as DateTime. A column whose first
                    // value is such a date is therefore typed object, not string, by ToDtTipado.
                    return el.TryGetDateTime(out var dt) ? dt : s;
                case System.Text.Json.JsonValueKind.Number:
                    // A whole number becomes long, other numbers become double, and the raw JSON
                    // text is the fallback. For example, 3 gives 3L and 2.5 gives 2.5.
                    return el.TryGetInt64(out var l) ? l : (el.TryGetDouble(out var d) ? d : el.GetRawText());
                case System.Text.Json.JsonValueKind.True: return true;
                case System.Text.Json.JsonValueKind.False: return false;
                case System.Text.Json.JsonValueKind.Null: return null;
                // Arrays and objects are kept as their raw JSON text.
                default: return el.GetRawText();
            }
        }
        return v;
    }
}
