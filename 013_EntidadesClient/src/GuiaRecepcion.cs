/*
 * Converts reception-guide service results into ADO.NET tables for WinForms forms, and sends this
 * object's own properties to the service as a new guide. Each public operation comes in an async
 * form and a blocking form, and both use the same private conversion helpers. Every cell first
 * goes through UnwrapCelda, which turns JSON values into CLR values. The listing path then infers
 * column types from the data, while the form-load path forces named header columns to DateTime and
 * leaves all other columns as object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class GuiaRecepcion
    {
        /// <summary>
        /// Copies every property of this instance into the add-input DTO and posts it through the
        /// service. String properties that were never set go out as null, and unset non-nullable
        /// DateTime properties go out as DateTime.MinValue. The int that the service's Agregar
        /// returns is not used here.
        /// </summary>
        public async Task AgregarAsync()
        {
            var input = new GuiaRecepcionAgregarInputDto
            {
                codguia = codguia,
                codempresa = codempresa,
                fechaemi = fechaemi,
                fechainc = fechainc,
                aguaje = aguaje,
                codnatural = codnatural,
                codcomprador = codcomprador,
                codproveedor = codproveedor,
                centro = centro,
                codalmacen = codalmacen,
                descripcion = descripcion,
                status = status,
                fechapesca = fechapesca,
                codtransporte = codtransporte,
                codproveedortrans = codproveedortrans,
                tipoguia = tipoguia,
                coopacking = coopacking,
                codtransportista = codtransportista,
                placa = placa,
                codproveedorsegurid = codproveedorsegurid,
                piscina = piscina,
                camaronera = camaronera,
                puntopart = puntopart,
                puntolleg = puntolleg,
                CTINP = CTINP,
                acuerdoministerial = acuerdoministerial,
                fecini = fecini,
                fecfin = fecfin,
                subtotal = subtotal,
                neto = neto,
                total = total,
                documento = documento,
                clave = clave,
                codllegada = codllegada,
            };

            // ConfigureAwait(false) lets the rest of the method run without returning to the
            // caller's synchronization context.
            await ServiceLocator.GuiaRecepcion.Agregar(input).ConfigureAwait(false);
        }

        /// <summary>
        /// Lists the guides for one company through ToDtTipado, so columns whose first non-null
        /// value is text come back typed as string.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            var dto = await ServiceLocator.GuiaRecepcion.ObtenerTodos(codempresa).ConfigureAwait(false);
            return ToDtTipado(dto);
        }

        public async Task<DataTable> ObtenerUltimoNumeroAsync(int codempresa)
        {
            var n = await ServiceLocator.GuiaRecepcion.ObtenerUltimoNumero(codempresa).ConfigureAwait(false);
            // Wraps the scalar in a table with one row and one int column, so callers read it as
            // dt.Rows[0][0]. AcceptChanges leaves that row Unchanged instead of Added.
            var dt = new DataTable();
            dt.Columns.AddDedup("", typeof(int));
            dt.Rows.Add(n);
            dt.AcceptChanges();
            return dt;
        }

        // Las fechas que el form lee como Convert.ToDateTime llegan serializadas como string
        // por el API: se tipan a DateTime.
        public static async Task<DataSet> CargarParaFormAsync(int codguia, int codempresa)
        {
            // A null service result is replaced by an empty DTO. BuildTablaForm then sees null
            // payloads and returns empty named tables, so the DataSet still holds both Cabecera
            // and Detalle.
            var dto = await ServiceLocator.GuiaRecepcion.CargarParaForm(codguia, codempresa).ConfigureAwait(false)
                      ?? new GuiaRecepcionCargaFormDto();

            var ds = new DataSet();
            // Only the header gets DateTime columns. The names match case-insensitively, and any
            // listed name missing from Columnas has no effect. Detalle is built with no date
            // names, so every one of its columns is object.
            ds.Tables.Add(BuildTablaForm(dto.Cabecera, "Cabecera",
                "fechaemi", "fechainc", "fechapesca", "fecini", "fecfin"));
            ds.Tables.Add(BuildTablaForm(dto.Detalle, "Detalle"));
            return ds;
        }

        /// <summary>
        /// Untyped conversion in which every column is object. A null DTO or a null column list
        /// yields an empty table, and a null row list yields the columns with no rows. Cells past
        /// the column count are ignored, and missing trailing cells stay null in the array handed
        /// to Rows.Add.
        /// </summary>
        private static DataTable ToDt(GalvefenTablaDto src)
        {
            var dt = new DataTable();
            if (src is null || src.Columnas is null)
            {
                dt.AcceptChanges();
                return dt;
            }

            foreach (var col in src.Columnas) dt.Columns.AddDedup(col, typeof(object));

            if (src.Filas is not null)
            {
                foreach (var row in src.Filas)
                {
                    var obj = new object[dt.Columns.Count];
                    for (var i = 0; i < dt.Columns.Count && i < row.Count; i++)
                        obj[i] = UnwrapCelda(row[i]);
                    dt.Rows.Add(obj);
                }
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Unwraps every row first, then types each column from the data. A column becomes string
        /// if its first non-null value is a string or if it holds no non-null value at all;
        /// otherwise it becomes object. A null DTO gives a table with no columns.
        /// </summary>
        private static DataTable ToDtTipado(GalvefenTablaDto? src)
        {
            var dt = new DataTable();
            if (src is null) return dt;

            var nCols = src.Columnas.Count;
            var rows = new List<object[]>(src.Filas.Count);
            foreach (var row in src.Filas)
            {
                var obj = new object[nCols];
                for (var i = 0; i < nCols && i < row.Count; i++) obj[i] = UnwrapCelda(row[i]);
                rows.Add(obj);
            }

            // Example: cells DBNull, "A", "B" give a string column because the first non-null
            // value is "A". Cells DBNull, 5 give an object column. Cells that are all DBNull give
            // a string column. The break means only the first non-null value is ever inspected.
            for (var i = 0; i < nCols; i++)
            {
                var hasNonNull = false;
                var isString = false;
                foreach (var obj in rows)
                {
                    if (obj[i] is null || obj[i] is DBNull) continue;
                    hasNonNull = true;
                    isString = obj[i] is string;
                    break;
                }
                dt.Columns.AddDedup(src.Columnas[i], isString || !hasNonNull ? typeof(string) : typeof(object));
            }

            foreach (var obj in rows)
            {
                var dr = dt.NewRow();
                // Short rows leave trailing array slots null, and those slots are stored as
                // DBNull.
                for (var i = 0; i < nCols; i++) dr[i] = obj[i] ?? DBNull.Value;
                dt.Rows.Add(dr);
            }

            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Builds a named table whose columns are object, except the ones listed in columnasFecha,
        /// which are typed DateTime. Cells in those date columns are converted with the invariant
        /// culture. When no date names are passed, no HashSet is created and every column is
        /// object.
        /// </summary>
        private static DataTable BuildTablaForm(GalvefenTablaDto? src, string nombre, params string[] columnasFecha)
        {
            var dt = new DataTable(nombre);
            if (src is null || src.Columnas is null)
            {
                dt.AcceptChanges();
                return dt;
            }

            var fechas = columnasFecha is { Length: > 0 }
                ? new HashSet<string>(columnasFecha, StringComparer.OrdinalIgnoreCase)
                : null;

            foreach (var col in src.Columnas)
                dt.Columns.AddDedup(col, fechas is not null && fechas.Contains(col)
                    ? typeof(DateTime) : typeof(object));

            if (src.Filas is not null)
            {
                foreach (var row in src.Filas)
                {
                    var obj = new object[dt.Columns.Count];
                    for (var i = 0; i < dt.Columns.Count && i < row.Count; i++)
                    {
                        var v = UnwrapCelda(row[i]);
                        if (dt.Columns[i].DataType == typeof(DateTime))
                            v = v is DBNull ? DBNull.Value : (object)Convert.ToDateTime(v, CultureInfo.InvariantCulture);
                        obj[i] = v;
                    }
                    dt.Rows.Add(obj);
                }
            }

            dt.AcceptChanges();
            return dt;
        }

        // System.Text.Json entrega object?=JsonElement en ambos campos del GalvefenTablaDto;
        // sin mapeo quedaría una JsonElement como celda.
        private static object? UnwrapCelda(object? v)
        {
            // Null becomes DBNull so it can be stored in a DataRow.
            if (v is null) return DBNull.Value;
            if (v is System.Text.Json.JsonElement el)
            {
                // Example: 42 becomes the long 42. 3.5 fails TryGetInt64 and becomes the decimal
                // 3.5. 1e30 is beyond decimal range and falls through to double. Raw JSON text is
                // the last resort, and objects and arrays are also returned as their raw JSON
                // text.
                return el.ValueKind switch
                {
                    System.Text.Json.JsonValueKind.Null      => DBNull.Value,
                    System.Text.Json.JsonValueKind.String    => el.GetString() ?? "",
                    System.Text.Json.JsonValueKind.Number    => el.TryGetInt64(out var l)   ? (object)l
                                                              : el.TryGetDecimal(out var d) ? (object)d
                                                              : el.TryGetDouble(out var f)  ? (object)f
                                                              : el.GetRawText(),
                    System.Text.Json.JsonValueKind.True      => true,
                    System.Text.Json.JsonValueKind.False     => false,
                    _                                         => el.GetRawText(),
                };
            }
            // Values that are not JsonElement pass through unchanged.
            return v;
        }

        /// <summary>
        /// These properties map one to one onto the add-input DTO fields in both Agregar methods.
        /// Only the strings and the three nullable dates can be sent as null.
        /// </summary>
        public int codguia { get; set; }
        public int codempresa { get; set; }
        public int codllegada { get; set; }
        public DateTime fechaemi { get; set; }
        public DateTime fechainc { get; set; }
        public string aguaje { get; set; }
        public string codnatural { get; set; }
        public string codcomprador { get; set; }
        public string codproveedor { get; set; }
        public string centro { get; set; }
        public string codalmacen { get; set; }
        public string descripcion { get; set; }
        public string status { get; set; }
        public DateTime? fechapesca { get; set; }
        public string codtransporte { get; set; }
        public string codproveedortrans { get; set; }
        public string tipoguia { get; set; }
        public string coopacking { get; set; }
        public string codtransportista { get; set; }
        public string placa { get; set; }
        public string codproveedorsegurid { get; set; }
        public string piscina { get; set; }
        public string camaronera { get; set; }
        public string puntopart { get; set; }
        public string puntolleg { get; set; }
        public string CTINP { get; set; }
        public string acuerdoministerial { get; set; }
        public DateTime? fecini { get; set; }
        public DateTime? fecfin { get; set; }
        public decimal subtotal { get; set; }
        public decimal neto { get; set; }
        public decimal total { get; set; }
        public string documento { get; set; }
        public string clave { get; set; }

        // Wrappers síncronos para los forms legacy de WinForms.
        public void Agregar()
        {
            var input = new GuiaRecepcionAgregarInputDto
            {
                codguia = codguia, codempresa = codempresa, codllegada = codllegada,
                fechaemi = fechaemi, fechainc = fechainc, aguaje = aguaje,
                codnatural = codnatural, codcomprador = codcomprador, codproveedor = codproveedor,
                centro = centro, codalmacen = codalmacen, descripcion = descripcion, status = status,
                fechapesca = fechapesca, codtransporte = codtransporte, codproveedortrans = codproveedortrans,
                tipoguia = tipoguia, coopacking = coopacking, codtransportista = codtransportista,
                placa = placa, codproveedorsegurid = codproveedorsegurid,
                piscina = piscina, camaronera = camaronera, puntopart = puntopart, puntolleg = puntolleg,
                CTINP = CTINP, acuerdoministerial = acuerdoministerial, fecini = fecini, fecfin = fecfin,
                subtotal = subtotal, neto = neto, total = total, documento = documento, clave = clave,
            };
            ServiceLocator.GuiaRecepcion.Agregar(input).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Blocking counterpart of ObtenerTodosAsync, with the same column typing from ToDtTipado.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            return ToDtTipado(ServiceLocator.GuiaRecepcion.ObtenerTodos(codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Blocking counterpart of ObtenerUltimoNumeroAsync that builds the same one-cell int
        /// table.
        /// </summary>
        public DataTable ObtenerUltimoNumero(int codempresa)
        {
            var n = ServiceLocator.GuiaRecepcion.ObtenerUltimoNumero(codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("", typeof(int));
            dt.Rows.Add(n);
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Blocking counterpart of CargarParaFormAsync. Its list of date column names has to match
        /// the async one, or the two paths produce header tables with different column types.
        /// </summary>
        public static DataSet CargarParaForm(int codguia, int codempresa)
        {
            var dto = ServiceLocator.GuiaRecepcion.CargarParaForm(codguia, codempresa).GetAwaiter().GetResult()
                      ?? new GuiaRecepcionCargaFormDto();

            var ds = new DataSet();
            ds.Tables.Add(BuildTablaForm(dto.Cabecera, "Cabecera",
                "fechaemi", "fechainc", "fechapesca", "fecini", "fecfin"));
            ds.Tables.Add(BuildTablaForm(dto.Detalle, "Detalle"));
            return ds;
        }
    }
}
