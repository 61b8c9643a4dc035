/*
 * Holds one record of article type, company, several account-code fields and an inventario flag,
 * and moves it to and from the service. The properties are filled from Top1Async, through
 * CreateAsync or the two-argument constructor, and sent back through AgregarAsync as a
 * TipoArticuloCuentaDto. CodigosUsados turns a column-and-row payload into a DataTable, using
 * Unwrap to replace boxed JsonElement cells with plain scalars. Each async method has a
 * synchronous twin that blocks on the same service call.
 */
using Entidades.Contracts.Dtos;
using System;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class TipoArticuloCuenta
    {

        #region METODOS ASINCRONOS

        public async Task AgregarAsync()
        {
            await ServiceLocator.TipoArticuloCuenta.AgregarAsync(new TipoArticuloCuentaDto
            {
                codigo = codigo,
                tipoarticulo = tipoarticulo,
                codcuentaingreso1 = codcuentaingreso1,
                codcuentaegreso1 = codcuentaegreso1,
                codempresa = codempresa,
                codcuentainventario = codcuentainventario,
                codcuentacosto = codcuentacosto,
                inventario = inventario
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Columns come from t.Columnas in order, typed object. Each row in t.Filas fills cells by
        /// position, so a shorter row leaves its trailing cells DBNull and values past the column
        /// count are dropped. A null payload gives a table with no columns.
        /// </summary>
        public async Task<DataTable> CodigosUsadosAsync(int codempresa)
        {
            var t = await ServiceLocator.TipoArticuloCuenta.CodigosUsadosAsync(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            if (t == null) return dt;
            foreach (var c in t.Columnas)
                dt.Columns.AddDedup(c, typeof(object));
            foreach (var fila in t.Filas)
            {
                var row = dt.NewRow();
                for (int i = 0; i < fila.Count && i < dt.Columns.Count; i++)
                    row[i] = Unwrap(fila[i]) ?? DBNull.Value;
                dt.Rows.Add(row);
            }
            return dt;
        }

        /// <summary>
        /// Copies all eight fields from Top1Async without null coalescing, so a null string in the
        /// DTO replaces the empty default. When no record is found, the instance keeps its
        /// defaults.
        /// </summary>
        private async Task InitializeFromApiAsync1(string codigo, int codempresa)
        {
            var dto = await ServiceLocator.TipoArticuloCuenta.Top1Async(codigo, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                this.codigo = dto.codigo;
                this.tipoarticulo = dto.tipoarticulo;
                this.codcuentaingreso1 = dto.codcuentaingreso1;
                this.codcuentaegreso1 = dto.codcuentaegreso1;
                this.codempresa = dto.codempresa;
                this.codcuentainventario = dto.codcuentainventario;
                this.codcuentacosto = dto.codcuentacosto;
                this.inventario = dto.inventario;
            }
        }

        public static async Task<TipoArticuloCuenta> CreateAsync(string codigo, int codempresa)
        {
            var instance = new TipoArticuloCuenta();
            await instance.InitializeFromApiAsync1(codigo, codempresa).ConfigureAwait(false);
            return instance;
        }
        #endregion


        #region SYNC (DEPRECADO)

        public string codigo { get; set; }
        public string tipoarticulo { get; set; }
        public string codcuentaingreso1 { get; set; }
        public string codcuentaegreso1 { get; set; }
        public int codempresa { get; set; }
        public string codcuentainventario { get; set; }
        public string codcuentacosto { get; set; }
        public int inventario { get; set; }

        /// <summary>
        /// Strings start empty, so an instance built without a lookup sends empty strings, not
        /// nulls, from Agregar.
        /// </summary>
        public TipoArticuloCuenta()
        {
            codigo = "";
            tipoarticulo = "";
            codcuentaingreso1 = "";
            codcuentaegreso1 = "";
            codcuentainventario = "";
            codcuentacosto = "";
        }
        /// <summary>
        /// Chains to the default constructor so the empty-string defaults still hold when Top1Async
        /// finds nothing.
        /// </summary>
        public TipoArticuloCuenta(string codigo, int codempresa) : this()
        {
            var dto = ServiceLocator.TipoArticuloCuenta.Top1Async(codigo, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                this.codigo = dto.codigo;
                this.tipoarticulo = dto.tipoarticulo;
                this.codcuentaingreso1 = dto.codcuentaingreso1;
                this.codcuentaegreso1 = dto.codcuentaegreso1;
                this.codempresa = dto.codempresa;
                this.codcuentainventario = dto.codcuentainventario;
                this.codcuentacosto = dto.codcuentacosto;
                this.inventario = dto.inventario;
            }
        }
        public void Agregar()
        {
            ServiceLocator.TipoArticuloCuenta.AgregarAsync(new TipoArticuloCuentaDto
            {
                codigo = codigo,
                tipoarticulo = tipoarticulo,
                codcuentaingreso1 = codcuentaingreso1,
                codcuentaegreso1 = codcuentaegreso1,
                codempresa = codempresa,
                codcuentainventario = codcuentainventario,
                codcuentacosto = codcuentacosto,
                inventario = inventario
            }).GetAwaiter().GetResult();
        }
        public DataTable CodigosUsados(int codempresa)
        {
            var t = ServiceLocator.TipoArticuloCuenta.CodigosUsadosAsync(codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            if (t == null) return dt;
            foreach (var c in t.Columnas)
                dt.Columns.AddDedup(c, typeof(object));
            foreach (var fila in t.Filas)
            {
                var row = dt.NewRow();
                for (int i = 0; i < fila.Count && i < dt.Columns.Count; i++)
                    row[i] = Unwrap(fila[i]) ?? DBNull.Value;
                dt.Rows.Add(row);
            }
            return dt;
        }
        #endregion
        #region Tipado seguro
        /// <summary>
        /// For example, a JSON 42 returns long 42, and 1.5 fails TryGetInt64 and returns double
        /// 1.5. Strings return their text, and objects and arrays fall back to their raw JSON text.
        /// Values that are not JsonElement pass through unchanged.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v == null) return null;

            // El JSON devuelve JsonElement (boxeado). Lo aplanamos a un escalar real.
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.String: return je.GetString();
                    case JsonValueKind.Number:
                        if (je.TryGetInt64(out long l)) return l;
                        if (je.TryGetDouble(out double d)) return d;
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
}
