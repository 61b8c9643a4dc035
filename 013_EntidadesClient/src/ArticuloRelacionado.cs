/*
 * Client-side entity for related articles that passes reads, inserts and deletes to the
 * ArticuloRelacionado service from ServiceLocator, in both async and blocking forms. Reads come
 * back as a GalvefenTablaDto (column names plus rows of cells). ToDtTipado turns that into a
 * DataTable, unwrapping each JSON cell with Unwrap and choosing each column's type from the data.
 * Writes send the current property values through ToDto, so set the properties before calling
 * Agregar or AgregarAsync.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class ArticuloRelacionado
    {
        public async Task<DataTable> ObtenerTodosAsync(string codarticulo, int codempresa)
            => ToDtTipado(await ServiceLocator.ArticuloRelacionado.ObtenerTodosAsync(codarticulo, codempresa).ConfigureAwait(false));

        public async Task<DataTable> ObtenerTodos2Async(string codarticulo, int codempresa)
            => ToDtTipado(await ServiceLocator.ArticuloRelacionado.ObtenerTodos2Async(codarticulo, codempresa).ConfigureAwait(false));

        /// <summary>
        /// Sends a snapshot of the properties taken by ToDto at call time. Nothing comes back to
        /// update this instance.
        /// </summary>
        public async Task AgregarAsync()
        {
            await ServiceLocator.ArticuloRelacionado.AgregarAsync(ToDto()).ConfigureAwait(false);
        }

        public async Task EliminarAsync(string codarticulo, int codempresa)
        {
            await ServiceLocator.ArticuloRelacionado.EliminarAsync(codarticulo, codempresa).ConfigureAwait(false);
        }

        public string codarticulo {get; set;}
        public string codarticuloR {get;set;}
        public int codempresa {get;set;}
        public double cantidad {get;set;}
        public int primario {get;set;} = 0;

        public string aux { get; set; }
        public double valor {get;set;}
        /// <summary>
        /// The three strings start empty, so ToDto never sends null for them. The numeric fields
        /// start at 0.
        /// </summary>
        public ArticuloRelacionado()
        {
            codarticulo = "";
            codarticuloR = "";
            aux = "";
        }

        // ------------------------------------------------------------
        // FACHADA SYNC → sobre la interfaz de servicio.
        // Bloquea sobre la llamada async del cliente remoto.
        // ------------------------------------------------------------
        public DataTable ObtenerTodos(string codarticulo, int codempresa)
            => ToDtTipado(ServiceLocator.ArticuloRelacionado.ObtenerTodosAsync(codarticulo, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// GetAwaiter().GetResult() blocks the calling thread until the request ends. It rethrows
        /// the service's exception directly rather than wrapping it in an AggregateException.
        /// </summary>
        public DataTable ObtenerTodos2(string codarticulo, int codempresa)
            => ToDtTipado(ServiceLocator.ArticuloRelacionado.ObtenerTodos2Async(codarticulo, codempresa).GetAwaiter().GetResult());

        public void Agregar()
            => ServiceLocator.ArticuloRelacionado.AgregarAsync(ToDto()).GetAwaiter().GetResult();

        public void Eliminar(string codarticulo, int codempresa)
            => ServiceLocator.ArticuloRelacionado.EliminarAsync(codarticulo, codempresa).GetAwaiter().GetResult();

        // ---------------- Helpers ----------------
        // Convierte esta entidad a su DTO (anticorruption layer hacia el puerto).
        private ArticuloRelacionadoDto ToDto()
            => new ArticuloRelacionadoDto
            {
                codarticulo = codarticulo,
                codarticuloR = codarticuloR,
                codempresa = codempresa,
                cantidad = cantidad,
                primario = primario,
                aux = aux,
                valor = valor
            };

        // Conversor genérico de celdas JSON → tipos C#.
        private static DataTable ToDt(GalvefenTablaDto? dto)
        {
            var dt = new DataTable();
            if (dto == null) return dt;
            // Every column is typed object, so each cell keeps whatever type Unwrap gave it.
            foreach (var c in dto.Columnas) dt.Columns.AddDedup(c, typeof(object));
            foreach (var row in dto.Filas)
            {
                var dr = dt.NewRow();
                // Cells past the column count are dropped, and columns a short row does not reach
                // stay DBNull.
                for (int c = 0; c < row.Count && c < dt.Columns.Count; c++)
                    dr[c] = Unwrap(row[c]) ?? DBNull.Value;
                dt.Rows.Add(dr);
            }
            return dt;
        }

        // Conversor TIPADO: cada columna es string si su primer valor no nulo
        // es string (o si no hay ninguno); en otro caso queda como object.
        private static DataTable ToDtTipado(GalvefenTablaDto? dto)
        {
            var dt = new DataTable();
            if (dto == null) return dt;
            int ncols = dto.Columnas.Count;
            var filasU = new List<object?[]>(dto.Filas.Count);
            foreach (var row in dto.Filas)
            {
                var arr = new object?[ncols];
                // The first pass unwraps each cell into an array of exactly ncols entries. A short
                // row leaves trailing nulls, and extra cells are ignored.
                for (int c = 0; c < ncols && c < row.Count; c++) arr[c] = Unwrap(row[c]);
                filasU.Add(arr);
            }
            // Tipar cada columna según el primer valor no nulo
            for (int c = 0; c < ncols; c++)
            {
                bool found = false, anyString = false;
                foreach (var arr in filasU)
                    if (arr[c] != null) { found = true; anyString = arr[c] is string; break; }
                Type t = (anyString || !found) ? typeof(string) : typeof(object);
                dt.Columns.AddDedup(dto.Columnas[c], t);
            }
            foreach (var arr in filasU)
            {
                var dr = dt.NewRow();
                for (int c = 0; c < ncols; c++) dr[c] = arr[c] ?? DBNull.Value;
                dt.Rows.Add(dr);
            }
            // Marcar las filas del server como originales (no modificadas).
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Turns a JsonElement cell into a plain CLR value. Values that are not JsonElement pass
        /// through as they are.
        /// </summary>
        private static object? Unwrap(object? v)
        {
            if (v is JsonElement el)
            {
                switch (el.ValueKind)
                {
                    case JsonValueKind.String:
                        string sVal = el.GetString()!;
                        // Strings that System.Text.Json accepts as ISO 8601 dates come back as
                        // DateTime; all other strings stay strings.
                        if (el.TryGetDateTime(out var dtVal)) return dtVal;
                        return sVal;
                    case JsonValueKind.Number:
                        // Integers that fit in 64 bits become long (42 gives 42L), other numbers
                        // such as 1.5 become double, and numbers that fit neither come back as
                        // their raw JSON text.
                        if (el.TryGetInt64(out long l)) return l;
                        if (el.TryGetDouble(out double d)) return d;
                        return el.GetRawText();
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    case JsonValueKind.Null: return null;
                    // Arrays and objects come back as their raw JSON text.
                    default: return el.GetRawText();
                }
            }
            return v;
        }
    }
}
