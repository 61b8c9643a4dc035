/*
 * Wraps the LiquidacionMP service reached through ServiceLocator as a mutable record with one
 * property per column, loadable by key and saved by copying those properties into an input DTO.
 * Each operation has a blocking form, which waits on the service task with
 * GetAwaiter().GetResult(), and an async form that awaits it with ConfigureAwait(false); both call
 * the same service method. Tabular results come back as GalvefenTablaDto and are turned into
 * DataTable objects by BuildTabla or BuildTablaForm. Both builders share UnwrapCelda to convert
 * JSON cells into plain CLR values or DBNull.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Gen. clase cliente LiquidacionMP: cada método accede al micro-servicio directamente.
    /// </summary>
    public class LiquidacionMP
    {
        /// <summary>
        /// Properties mirror the fields of the service's load and input DTOs; string properties
        /// start as "" and ToInputDto also maps null back to "", so the service receives no null
        /// text from this class.
        /// </summary>
        public int codliquidacion { get; set; }
        public string codproveedor { get; set; } = "";
        public int codempresa { get; set; }
        public DateTime fecemis { get; set; }
        public string descripcion { get; set; } = "";
        public string lote_real { get; set; } = "";
        public string aguaje { get; set; } = "";
        public string tipo { get; set; } = "";
        public string status { get; set; } = "";
        public double descabezar { get; set; }
        public double remitidas { get; set; }
        public double recibidas { get; set; }
        public double basura { get; set; }
        public double diferencia { get; set; }
        public double neto { get; set; }
        public double cola { get; set; }
        public double rendimiento { get; set; }
        public string listaprecio { get; set; } = "";

        public LiquidacionMP() { }

        /// <summary>
        /// Loads the record synchronously, blocking the calling thread until the service answers.
        /// When CargarPorPK returns null nothing is assigned, so a missing record leaves an
        /// instance that looks like a new one, with codliquidacion 0 and empty strings.
        /// </summary>
        public LiquidacionMP(int codliquidacion, int codempresa)
        {
            var data = ServiceLocator.LiquidacionMP.CargarPorPK(codliquidacion, codempresa).GetAwaiter().GetResult();
            if (data != null)
            {
                // Keys are taken from the arguments rather than from the DTO, and only once a
                // record was found.
                this.codliquidacion = codliquidacion;
                this.codempresa = codempresa;
                this.codproveedor = data.codproveedor ?? "";
                this.fecemis = data.fecemis;
                this.descripcion = data.descripcion ?? "";
                this.lote_real = data.lote_real ?? "";
                this.aguaje = data.aguaje ?? "";
                this.tipo = data.tipo ?? "";
                this.status = data.status ?? "";
                this.descabezar = data.descabezar;
                this.remitidas = data.remitidas;
                this.recibidas = data.recibidas;
                this.basura = data.basura;
                this.diferencia = data.diferencia;
                this.neto = data.neto;
                this.cola = data.cola;
                this.rendimiento = data.rendimiento;
                this.listaprecio = data.listaprecio ?? "";
            }
        }

        /// <summary>
        /// Each blocking query passes the service task's result to BuildTabla; the second argument
        /// only names the DataTable.
        /// </summary>
        public System.Data.DataTable ObtenerTodos(string tipo, int codempresa)
            => BuildTabla(ServiceLocator.LiquidacionMP.ObtenerTodos(tipo, codempresa).GetAwaiter().GetResult(), "LiquidacionMP");

        public System.Data.DataTable IniciaLiquidacion(int codempresa)
            => BuildTabla(ServiceLocator.LiquidacionMP.IniciaLiquidacion(codempresa).GetAwaiter().GetResult(), "Liquidacion");

        public System.Data.DataTable ObtenerUltimoNumero(int codempresa)
            => BuildTabla(ServiceLocator.LiquidacionMP.ObtenerUltimoNumero(codempresa).GetAwaiter().GetResult(), "UltimoNumero");

        public System.Data.DataTable Top1(int codliquidacion, int codempresa)
            => BuildTabla(ServiceLocator.LiquidacionMP.Top1(codliquidacion, codempresa).GetAwaiter().GetResult(), "Top1");

        public int ObtenerNumero(int codempresa)
            => ServiceLocator.LiquidacionMP.ObtenerNumero(codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Agregar and Modificar send the instance's current property values, so the properties
        /// must be set first; a faulted service task is rethrown here by GetResult.
        /// </summary>
        public void Agregar() => ServiceLocator.LiquidacionMP.Agregar(ToInputDto()).GetAwaiter().GetResult();

        public void Modificar() => ServiceLocator.LiquidacionMP.Modificar(ToInputDto()).GetAwaiter().GetResult();

        public void Eliminar(int codliquidacion, int codempresa)
            => ServiceLocator.LiquidacionMP.Eliminar(codliquidacion, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Async counterparts of the methods above, with the same service calls and table names but
        /// without blocking a thread.
        /// </summary>
        public async Task<System.Data.DataTable> ObtenerTodosAsync(string tipo, int codempresa)
            => BuildTabla(await ServiceLocator.LiquidacionMP.ObtenerTodos(tipo, codempresa).ConfigureAwait(false), "LiquidacionMP");

        public async Task<System.Data.DataTable> IniciaLiquidacionAsync(int codempresa)
            => BuildTabla(await ServiceLocator.LiquidacionMP.IniciaLiquidacion(codempresa).ConfigureAwait(false), "Liquidacion");

        public async Task<System.Data.DataTable> ObtenerUltimoNumeroAsync(int codempresa)
            => BuildTabla(await ServiceLocator.LiquidacionMP.ObtenerUltimoNumero(codempresa).ConfigureAwait(false), "UltimoNumero");

        public async Task<System.Data.DataTable> Top1Async(int codliquidacion, int codempresa)
            => BuildTabla(await ServiceLocator.LiquidacionMP.Top1(codliquidacion, codempresa).ConfigureAwait(false), "Top1");

        public async Task<int> ObtenerNumeroAsync(int codempresa)
            => await ServiceLocator.LiquidacionMP.ObtenerNumero(codempresa).ConfigureAwait(false);

        public async Task AgregarAsync()
            => await ServiceLocator.LiquidacionMP.Agregar(ToInputDto()).ConfigureAwait(false);

        public async Task ModificarAsync()
            => await ServiceLocator.LiquidacionMP.Modificar(ToInputDto()).ConfigureAwait(false);

        public async Task EliminarAsync(int codliquidacion, int codempresa)
            => await ServiceLocator.LiquidacionMP.Eliminar(codliquidacion, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Copies every property into the input DTO; the ?? "" guards cover properties a caller set
        /// to null after construction.
        /// </summary>
        private LiquidacionMPInputDto ToInputDto() => new LiquidacionMPInputDto
        {
            codliquidacion = this.codliquidacion,
            codproveedor = this.codproveedor ?? "",
            codempresa = this.codempresa,
            fecemis = this.fecemis,
            descripcion = this.descripcion ?? "",
            lote_real = this.lote_real ?? "",
            aguaje = this.aguaje ?? "",
            tipo = this.tipo ?? "",
            status = this.status ?? "",
            descabezar = this.descabezar,
            remitidas = this.remitidas,
            recibidas = this.recibidas,
            basura = this.basura,
            diferencia = this.diferencia,
            neto = this.neto,
            cola = this.cola,
            rendimiento = this.rendimiento,
            listaprecio = this.listaprecio ?? ""
        };

        /// <summary>
        /// Builds an untyped table: every column is typed object, so cells keep whatever CLR type
        /// UnwrapCelda produced (long, decimal, double, bool, string or DBNull). A null source or
        /// null column list yields an empty table that still carries the requested name.
        /// </summary>
        private static System.Data.DataTable BuildTabla(GalvefenTablaDto src, string nombre)
        {
            var table = new System.Data.DataTable(nombre);
            if (src == null || src.Columnas == null)
            {
                table.AcceptChanges();
                return table;
            }

            // Each source column name is added through AddDedup as an object column.
            foreach (var col in src.Columnas)
                table.Columns.AddDedup(col, typeof(object));

            if (src.Filas != null)
            {
                foreach (var fila in src.Filas)
                {
                    // Row width follows the table's column count, and the loop stops at the
                    // shorter of the table and the row, so extra cells are dropped and missing
                    // trailing cells stay null in the array. Example: 3 columns and a 2-cell row
                    // fill indices 0 and 1 only.
                    var row = new object[table.Columns.Count];
                    for (int i = 0; i < table.Columns.Count && i < fila.Count; i++)
                        row[i] = UnwrapCelda(fila[i]);
                    table.Rows.Add(row);
                }
            }
            // AcceptChanges marks the loaded rows Unchanged, so later change tracking on the table
            // only reports edits made after loading.
            table.AcceptChanges();
            return table;
        }

        /// <summary>
        /// Async replacement for the loading constructor, since a constructor cannot await; a
        /// missing record yields the same default instance.
        /// </summary>
        public static async Task<LiquidacionMP> CreateAsync(int codliquidacion, int codempresa)
        {
            var instance = new LiquidacionMP();
            await instance.InitializeFromApiAsync1(codliquidacion, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Same assignments as the synchronous constructor; the two must stay in step when a column
        /// is added.
        /// </summary>
        private async Task InitializeFromApiAsync1(int codliquidacion, int codempresa)
        {
            var data = await ServiceLocator.LiquidacionMP.CargarPorPK(codliquidacion, codempresa).ConfigureAwait(false);
            if (data != null)
            {
                this.codliquidacion = codliquidacion;
                this.codempresa = codempresa;
                this.codproveedor = data.codproveedor ?? "";
                this.fecemis = data.fecemis;
                this.descripcion = data.descripcion ?? "";
                this.lote_real = data.lote_real ?? "";
                this.aguaje = data.aguaje ?? "";
                this.tipo = data.tipo ?? "";
                this.status = data.status ?? "";
                this.descabezar = data.descabezar;
                this.remitidas = data.remitidas;
                this.recibidas = data.recibidas;
                this.basura = data.basura;
                this.diferencia = data.diferencia;
                this.neto = data.neto;
                this.cola = data.cola;
                this.rendimiento = data.rendimiento;
                this.listaprecio = data.listaprecio ?? "";
            }
        }

        /// <summary>
        /// Returns a DataSet with exactly two tables, "Cabecera" then "Detalle"; a null service
        /// reply is replaced by an empty DTO so both tables are still created, empty when their
        /// sources are null. Only "Cabecera" has its fecemis column converted to DateTime.
        /// </summary>
        public static async Task<System.Data.DataSet> CargarParaFormAsync(int codliquidacion, int codempresa)
        {
            var data = await ServiceLocator.LiquidacionMP.CargarParaForm(codliquidacion, codempresa).ConfigureAwait(false)
                       ?? new LiquidacionMPCargaFormDto();
            var ds = new System.Data.DataSet();
            ds.Tables.Add(BuildTablaForm(data.Cabecera, "Cabecera", "fecemis"));
            ds.Tables.Add(BuildTablaForm(data.Detalle, "Detalle"));
            return ds;
        }

        /// <summary>
        /// Blocking twin of CargarParaFormAsync with the same table layout.
        /// </summary>
        public static System.Data.DataSet CargarParaForm(int codliquidacion, int codempresa)
        {
            var data = ServiceLocator.LiquidacionMP
                .CargarParaForm(codliquidacion, codempresa).GetAwaiter().GetResult()
                       ?? new LiquidacionMPCargaFormDto();
            var ds = new System.Data.DataSet();
            ds.Tables.Add(BuildTablaForm(data.Cabecera, "Cabecera", "fecemis"));
            ds.Tables.Add(BuildTablaForm(data.Detalle, "Detalle"));
            return ds;
        }

        /// <summary>
        /// Like BuildTabla, but columns named in columnasFecha (matched ignoring case) are typed
        /// DateTime and their cells converted, while every other column stays object. With no date
        /// names, fechas is null and no column is converted.
        /// </summary>
        private static System.Data.DataTable BuildTablaForm(GalvefenTablaDto src, string nombre, params string[] columnasFecha)
        {
            var table = new System.Data.DataTable(nombre);
            if (src == null || src.Columnas == null)
            {
                table.AcceptChanges();
                return table;
            }

            var fechas = columnasFecha == null || columnasFecha.Length == 0
                ? null
                : new HashSet<string>(columnasFecha, StringComparer.OrdinalIgnoreCase);
            foreach (var col in src.Columnas)
                table.Columns.AddDedup(col,
                    fechas != null && fechas.Contains(col) ? typeof(DateTime) : typeof(object));

            if (src.Filas != null)
            {
                foreach (var fila in src.Filas)
                {
                    var row = new object[table.Columns.Count];
                    for (int i = 0; i < table.Columns.Count && i < fila.Count; i++)
                    {
                        // DBNull passes through unchanged; anything else goes through
                        // Convert.ToDateTime with the invariant culture, which throws when a
                        // string does not parse or the value is, for example, a long produced by
                        // UnwrapCelda.
                        var value = UnwrapCelda(fila[i]);
                        if (table.Columns[i].DataType == typeof(DateTime))
                            value = value is DBNull
                                ? DBNull.Value
                                : Convert.ToDateTime(value,
                                    System.Globalization.CultureInfo.InvariantCulture);
                        row[i] = value;
                    }
                    table.Rows.Add(row);
                }
            }
            table.AcceptChanges();
            return table;
        }

        /// <summary>
        /// Turns one cell of the deserialized payload into a value a DataTable can hold: null and
        /// JSON null become DBNull, JSON strings stay strings, JSON booleans become bool, and
        /// objects that are not JsonElement are returned unchanged.
        /// </summary>
        private static object UnwrapCelda(object v)
        {
            if (v == null)
                return DBNull.Value;
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.Null: return DBNull.Value;
                    case JsonValueKind.String: return je.GetString() ?? "";
                    // Numbers try the narrowest exact type first: 42 becomes long 42, while 3.5
                    // fails the integer test and becomes decimal 3.5; double is tried only if
                    // decimal fails, and raw text is the last resort.
                    case JsonValueKind.Number:
                        if (je.TryGetInt64(out var i64)) return i64;
                        if (je.TryGetDecimal(out var dec)) return dec;
                        if (je.TryGetDouble(out var dbl)) return dbl;
                        return je.GetRawText();
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    // Arrays and objects are kept as their raw JSON text.
                    default: return je.GetRawText();
                }
            }
            return v;
        }
    }
}
