/*
 * Builds DataSets for the purchase forms from ICombosService results. Each call packs its
 * arguments into an input DTO and fetches a list of column-and-row tables. WrapDataSet then
 * converts each table into a DataTable, keeping the list order. The synchronous methods block on
 * the same service calls the async ones await, and Unwrap converts cells left as JsonElement into
 * native values.
 */
using System;
using System.Data;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Combos: el DataSet idéntico al SPA original, pero los datos vienen de la API / ICombosService.
    /// </summary>
    public class Combos
    {
        /// <summary>
        /// Un round-trip por formulario: arma el DataSet igual que el SPA, con las tablas del resultado.
        /// </summary>
        public async Task<DataSet> FrmCompraAsync(
            int codempresa, DateTime? fecha, string tipoDoc, string version, string usuario,
            bool? incluirProveedores = null)
        {
            // A null fecha or incluirProveedores is passed through unchanged in the DTO.
            var input = new FrmCompraCombosInputDto
            {
                Codempresa = codempresa,
                Fecha = fecha,
                TipoDoc = tipoDoc,
                Version = version,
                Usuario = usuario,
                IncluirProveedores = incluirProveedores
            };
            return WrapDataSet(await ServiceLocator.Combos.FrmCompra(input).ConfigureAwait(false));
        }

        public async Task<DataSet> CargaCompraAsync(int codempresa, int codcompra, bool esMP)
        {
            var input = new CargaCompraInputDto { Codempresa = codempresa, Codcompra = codcompra, EsMP = esMP };
            return WrapDataSet(await ServiceLocator.Combos.CargaCompra(input).ConfigureAwait(false));
        }

        public DataSet FrmCompra(int codempresa, DateTime? fecha, string tipoDoc, string version, string usuario,
                                 bool? incluirProveedores = null)
        {
            var input = new FrmCompraCombosInputDto
            {
                Codempresa = codempresa,
                Fecha = fecha,
                TipoDoc = tipoDoc,
                Version = version,
                Usuario = usuario,
                IncluirProveedores = incluirProveedores
            };
            return WrapDataSet(ServiceLocator.Combos.FrmCompra(input).GetAwaiter().GetResult());
        }

        public DataSet CargaCompra(int codempresa, int codcompra, bool esMP)
        {
            var input = new CargaCompraInputDto { Codempresa = codempresa, Codcompra = codcompra, EsMP = esMP };
            return WrapDataSet(ServiceLocator.Combos.CargaCompra(input).GetAwaiter().GetResult());
        }

        private static DataSet WrapDataSet(System.Collections.Generic.List<CombosTablaDto> tablas)
        {
            var ds = new DataSet();
            // A null list yields an empty DataSet instead of an exception.
            if (tablas == null) return ds;
            foreach (var t in tablas)
            {
                // The tables have no names, so the DataSet assigns default ones: three results
                // become Table1, Table2 and Table3. Forms reach them by index or by those names.
                ds.Tables.Add(ToDt(t));
            }
            return ds;
        }

        private static DataTable ToDt(CombosTablaDto src)
        {
            var t = new DataTable();
            // A null entry or null column list still adds an empty table, so table positions in
            // the DataSet stay aligned with the service list.
            if (src == null || src.Columnas == null) return t;
            // Every column is typed object. Unlike Comanda.BuildTabla, no column is converted to
            // DateTime, so dates stay as strings.
            foreach (var n in src.Columnas) t.Columns.AddDedup(n, typeof(object));
            if (src.Filas == null) { t.AcceptChanges(); return t; }
            foreach (var fila in src.Filas)
            {
                var vals = new object[t.Columns.Count];
                // Extra cells are dropped, and missing ones become DBNull through the column
                // default.
                for (int i = 0; i < t.Columns.Count && i < fila.Count; i++)
                    vals[i] = Unwrap(fila[i]);
                t.Rows.Add(vals);
            }
            // Rows are marked Unchanged, so the table starts with no pending edits.
            t.AcceptChanges();
            return t;
        }

        private static object Unwrap(object v)
        {
            if (v == null) return DBNull.Value;
            if (v is System.Text.Json.JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.Null: return DBNull.Value;
                    case System.Text.Json.JsonValueKind.String: return je.GetString() ?? "";
                    case System.Text.Json.JsonValueKind.Number:
                        // Unlike Comanda.UnwrapCelda, there is no decimal step: 3.5 comes back as
                        // a double and 42 as a long.
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDouble(out var db)) return db;
                        return je.GetRawText();
                    case System.Text.Json.JsonValueKind.True: return true;
                    case System.Text.Json.JsonValueKind.False: return false;
                    default: return je.GetRawText();
                }
            }
            return v;
        }
    }
}
