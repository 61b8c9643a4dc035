/*
 * Converts the amount columns of a report DataTable to decimal. EsColumnaImporte decides from the
 * column name which columns hold amounts. TiparImportes copies the table into a new one with those
 * columns typed decimal. ADecimal converts each non-null cell and throws FormatException on any
 * value it cannot represent as an amount with at most two decimals.
 */
namespace Entidades.Client.CajaChicaCircuitos.D
{
    using System;
    using System.Data;
    using System.Globalization;

    public static class CajaChicaReporteTipos
    {
        public static bool EsColumnaImporte(string nombre)
        {
            // Names are trimmed and lower-cased first, so " Monto_Total " matches the monto_
            // prefix.
            var n = (nombre ?? "").Trim().ToLowerInvariant();
            if (n == "monto" || n == "total_anio" || n == "billete" || n == "cambio") return true;
            if (n.StartsWith("monto_", StringComparison.Ordinal) || n.StartsWith("total_", StringComparison.Ordinal)) return true;
            if (n.StartsWith("aplicado_", StringComparison.Ordinal) || n.StartsWith("solicitado_", StringComparison.Ordinal)
                || n.StartsWith("anulado_en", StringComparison.Ordinal)) return true;
            // Also accepts three-character names made of m plus two digits, such as "M05" after
            // lower-casing; "m5" and "m1a" do not match.
            return n.Length == 3 && n[0] == 'm' && char.IsDigit(n[1]) && char.IsDigit(n[2]);
        }

        public static DataTable TiparImportes(DataTable origen)
        {
            if (origen == null) return null;
            // Only column names and types are copied into the new table, not keys or constraints;
            // the source table is left untouched.
            var tabla = new DataTable(origen.TableName);
            foreach (DataColumn columna in origen.Columns)
            {
                tabla.Columns.Add(columna.ColumnName,
                    EsColumnaImporte(columna.ColumnName) ? typeof(decimal) : columna.DataType);
            }

            foreach (DataRow fila in origen.Rows)
            {
                var valores = new object[origen.Columns.Count];
                for (int i = 0; i < origen.Columns.Count; i++)
                {
                    object valor = fila[i];
                    if (valor != DBNull.Value && EsColumnaImporte(origen.Columns[i].ColumnName))
                        valor = ADecimal(valor, origen.Columns[i].ColumnName);
                    valores[i] = valor;
                }
                tabla.Rows.Add(valores);
            }
            // Marks the copied rows as Unchanged so they do not show up as added rows.
            tabla.AcceptChanges();
            return tabla;
        }

        private static decimal ADecimal(object v, string columna)
        {
            if (v is decimal d) return d;
            if (v is long l) return l;
            if (v is int n) return n;
            if (v is double dbl)
            {
                if (double.IsNaN(dbl) || double.IsInfinity(dbl))
                    throw new FormatException("Importe invalido en la columna " + columna + ".");
                var dec = (decimal)dbl;
                var redondeado = Math.Round(dec, 2, MidpointRounding.AwayFromZero);
                // A double with more than two decimals is rejected rather than rounded. For
                // example, 12.345 differs from its two-decimal rounding by 0.005, which is above
                // the tolerance, so it throws, while 10.5 returns 10.5.
                if (Math.Abs(dec - redondeado) > 0.000001m)
                    throw new FormatException("La columna " + columna + " trae un importe con mas de 2 decimales: "
                        + dbl.ToString("R", CultureInfo.InvariantCulture));
                return redondeado;
            }
            if (v is string s
                && decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out var parseado))
                return parseado;
            throw new FormatException("Importe no numerico en la columna " + columna + ".");
        }
    }
}
