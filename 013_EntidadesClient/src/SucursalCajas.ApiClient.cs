/*
 * Wraps the cash-box operations of ServiceLocator.SucursalCajas for a company and branch, offering
 * each one as an awaitable method and as a blocking twin. Both forms build the same input DTO from
 * their parameters. Table reads pass the returned column-and-row DTO through ToDt, which copies it
 * into an untyped DataTable and unwraps JSON values into plain CLR values. ObtenerCajaPorTipo
 * turns a null reply into an empty string, and ExisteCajaChica and ExisteCajaGeneral test that
 * result for a non-empty code.
 */
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    // Cajas de una sucursal via ServiceLocator.SucursalCajas (/api/sucursal-cajas).
    //  - ObtenerCajasDeSucursalAsync devuelve DataTable derivado de
    //    SucursalCajasTablaDto.Columnas/.Filas.
    //  - ObtenerCajaPorTipoAsync devuelve string ("" si no hay caja del tipo).
    public class SucursalCajas
    {
        public async Task<DataTable> ObtenerCajasDeSucursalAsync(int codempresa, string codsucursal)
        {
            var dto = await ServiceLocator.SucursalCajas.ObtenerCajasDeSucursal(new SucursalCajasInputDto
            {
                Codempresa = codempresa,
                Codsucursal = codsucursal
            }).ConfigureAwait(false);
            return ToDt(dto);
        }

        public async Task<string> ObtenerCajaPorTipoAsync(int codempresa, string codsucursal, int tipoCaja)
        {
            // A null reply becomes "", so callers can use string.IsNullOrEmpty without a separate
            // null check.
            return await ServiceLocator.SucursalCajas.ObtenerCajaPorTipo(new CajaPorTipoInputDto
            {
                Codempresa = codempresa,
                Codsucursal = codsucursal,
                TipoCaja = tipoCaja
            }).ConfigureAwait(false) ?? "";
        }

        public async Task<bool> AgregarAsync(int codempresa, string codsucursal, string codcaja, int tipoCaja)
        {
            return await ServiceLocator.SucursalCajas.Agregar(new SucursalCajaWriteDto
            {
                Codempresa = codempresa,
                Codsucursal = codsucursal,
                Codcaja = codcaja,
                TipoCaja = tipoCaja
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// TipoCaja is left at its default; only company, branch and box code are filled.
        /// </summary>
        public async Task EliminarAsync(int codempresa, string codsucursal, string codcaja)
        {
            await ServiceLocator.SucursalCajas.Eliminar(new SucursalCajaWriteDto
            {
                Codempresa = codempresa,
                Codsucursal = codsucursal,
                Codcaja = codcaja
            }).ConfigureAwait(false);
        }

        public int codempresa { get; set; }
        public string codsucursal { get; set; }
        public int registro { get; set; }
        public string codcaja { get; set; }
        public int tipoCaja { get; set; }

        public SucursalCajas() { }

        /// <summary>
        /// Blocks the calling thread with GetAwaiter().GetResult() until the request ends; a
        /// failure surfaces as the original exception, not as an AggregateException.
        /// </summary>
        public DataTable ObtenerCajasDeSucursal(int codempresa, string codsucursal)
        {
            var dto = ServiceLocator.SucursalCajas.ObtenerCajasDeSucursal(new SucursalCajasInputDto
            {
                Codempresa = codempresa,
                Codsucursal = codsucursal
            }).GetAwaiter().GetResult();
            return ToDt(dto);
        }

        public string ObtenerCajaPorTipo(int codempresa, string codsucursal, int tipoCaja)
        {
            return ServiceLocator.SucursalCajas.ObtenerCajaPorTipo(new CajaPorTipoInputDto
            {
                Codempresa = codempresa,
                Codsucursal = codsucursal,
                TipoCaja = tipoCaja
            }).GetAwaiter().GetResult() ?? "";
        }

        public bool ExisteCajaChica(int codempresa, string codsucursal)
        {
            // True when the type 1 lookup returns any non-empty code; a null or empty reply gives
            // false.
            return !string.IsNullOrEmpty(ObtenerCajaPorTipo(codempresa, codsucursal, 1));
        }

        public bool ExisteCajaGeneral(int codempresa, string codsucursal)
        {
            // Same test as ExisteCajaChica, with type 0.
            return !string.IsNullOrEmpty(ObtenerCajaPorTipo(codempresa, codsucursal, 0));
        }

        public bool Agregar(int codempresa, string codsucursal, string codcaja, int tipoCaja)
        {
            return ServiceLocator.SucursalCajas.Agregar(new SucursalCajaWriteDto
            {
                Codempresa = codempresa,
                Codsucursal = codsucursal,
                Codcaja = codcaja,
                TipoCaja = tipoCaja
            }).GetAwaiter().GetResult();
        }

        public void Eliminar(int codempresa, string codsucursal, string codcaja)
        {
            ServiceLocator.SucursalCajas.Eliminar(new SucursalCajaWriteDto
            {
                Codempresa = codempresa,
                Codsucursal = codsucursal,
                Codcaja = codcaja
            }).GetAwaiter().GetResult();
        }

        // ---- helpers Dto -> DataTable ----
        private static DataTable ToDt(SucursalCajasTablaDto src)
        {
            // A null DTO or a null column list gives an empty table with no columns, never null.
            var dt = new DataTable();
            if (src == null || src.Columnas == null) return dt;
            // Every column is typed object, so any unwrapped value fits; names are added through
            // AddDedup.
            foreach (var c in src.Columnas)
                dt.Columns.AddDedup(c, typeof(object));
            if (src.Filas == null) { dt.AcceptChanges(); return dt; }
            foreach (var r in src.Filas)
            {
                // Each row array is sized to the column count: with 3 columns, a 2-cell row leaves
                // the third slot null and a 4-cell row drops its fourth cell, so rows of uneven
                // length do not throw.
                var vals = new object[dt.Columns.Count];
                for (int i = 0; i < dt.Columns.Count && i < r.Count; i++)
                    vals[i] = Unwrap(r[i]);
                dt.Rows.Add(vals);
            }
            // Marks all rows Unchanged so the table does not report them as newly added.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Cells deserialized into object arrive as JsonElement, so each is converted to a value a
        /// DataTable can hold; both JSON null and C# null become DBNull.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v == null) return System.DBNull.Value;
            if (v is System.Text.Json.JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.Null: return System.DBNull.Value;
                    case System.Text.Json.JsonValueKind.String: return je.GetString() ?? "";
                    case System.Text.Json.JsonValueKind.Number:
                        // Integers are tried first, so 42 becomes long 42 and 1.5 falls through to
                        // double 1.5; a number that neither type accepts is kept as its raw JSON
                        // text.
                        if (je.TryGetInt64(out long l)) return l;
                        if (je.TryGetDouble(out double d)) return d;
                        return je.GetRawText();
                    case System.Text.Json.JsonValueKind.True: return true;
                    case System.Text.Json.JsonValueKind.False: return false;
                    default: return je.GetRawText();
                }
            }
            // Values that are not JsonElement pass through unchanged.
            return v;
        }
    }
}
