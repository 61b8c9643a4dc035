using System;
using System.Data;
using System.Data.SqlClient;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// Métodos para verificar stock desde el SP.
    /// 
    /// Uso:
    ///     var sv = new StockVerificacion();
    ///     var resultado = sv.Verificar(codempresa, itemsTable);
    /// 
    /// Donde itemsTable es un DataTable con columnas:
    ///     codarticulo, codalmacen
    /// </summary>
    public class StockVerificacion
    {
        /// <summary>
        /// Checks stock per article and warehouse through dbo.spStockVerificacion.
        /// </summary>
        public StockVerificacion()
        {
        }

        /// <summary>
        /// Verifica stock usando un DataTable en memoria (TVP).
        /// El DataTable debe tener columnas: codarticulo, codalmacen
        /// </summary>
        public DataTable Verificar(int codempresa, DataTable items)
        {
            // Empty input returns a table with no columns, not the procedure's shape.
            if (items == null || items.Rows.Count == 0)
                return new DataTable();

            DataTable tab = ConstruirTVP(items);

            // TypeName must match the database table type dbo.ArticuloAlmacenList, and its column
            // order must be codarticulo then codalmacen.
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@items", SqlDbType.Structured)
                {
                    TypeName = "dbo.ArticuloAlmacenList",
                    Value = tab
                }
            };

            DBDatos db = new DBDatos();
            return db.EjecutarSPTabla("dbo.spStockVerificacion", parameters);
        }

        private static DataTable ConstruirTVP(DataTable origen)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("codarticulo", typeof(string));
            dt.Columns.Add("codalmacen", typeof(string));

            foreach (DataRow row in origen.Rows)
            {
                // Without the named columns, the first and second columns are used. A
                // single-column table then throws on row[1].
                string codArt = (origen.Columns.Contains("codarticulo")
                                    ? row["codarticulo"]
                                    : row[0])?.ToString() ?? "";
                string codAlm = (origen.Columns.Contains("codalmacen")
                                    ? row["codalmacen"]
                                    : row[1])?.ToString() ?? "";

                // Rows with a blank code are dropped and values are trimmed. Duplicate pairs are
                // passed through as they are.
                if (string.IsNullOrWhiteSpace(codArt) || string.IsNullOrWhiteSpace(codAlm))
                    continue;

                dt.Rows.Add(codArt.Trim(), codAlm.Trim());
            }

            return dt;
        }
    }
}
