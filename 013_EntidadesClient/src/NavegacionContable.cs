/*
 * Turns the raw tables from ServiceLocator.Comprobante.VisorDiario and
 * ServiceLocator.Reportes.LibroMayor_async into DataTables whose column types come from a per-view
 * header map. VisorDiarioAsync takes the first three returned tables as headers, lines and
 * activities, and MayorAsync takes the single ledger table. Both pass through Tipar, which creates
 * the columns (string when a header is not mapped), renames duplicate headers, and fills rows by
 * running Convertir on each cell. Parse or ChangeType failures are not caught, so they reach the
 * caller.
 */
using Entidades.Contracts.Dtos;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    // Navegación de códigos contables: arma, a partir de las tablas que devuelven los servicios,
    // DataTable con columnas TIPADAS (string / decimal / int / long / DateTime / bool) según la
    // cabecera de cada columna. La deserialización de System.Text.Json deja cada celda como
    // JsonElement; se convierte aquí.
    public static class NavegacionContable
    {
        // Tipos por cabecera de columna del visor de Diario.
        private static readonly Dictionary<string, Type> TiposCabecera = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "numerocomprobante", typeof(int) },
            { "fecha",             typeof(DateTime) },
            { "nroorigen",         typeof(long) },
            { "mes",               typeof(int) },
            { "anio",              typeof(int) },
            { "ejercicio",         typeof(int) },
            { "estadoFecha",       typeof(DateTime) },
            { "fechaCreacion",     typeof(DateTime) },
            { "reversadoPor",      typeof(int) },
            { "numeroDiario",      typeof(long) },
        };

        /// <summary>
        /// Lookups in these maps ignore case, so a header "Debe" gets decimal just as "debe" does.
        /// </summary>
        private static readonly Dictionary<string, Type> TiposLinea = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "registro",     typeof(int) },
            { "debe",         typeof(decimal) },
            { "haber",        typeof(decimal) },
            { "lineaAnulada", typeof(bool) },
        };

        private static readonly Dictionary<string, Type> TiposActividad = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "fechainc", typeof(DateTime) },
            { "total",    typeof(decimal) },
        };

        /// <summary>
        /// The ledger map repeats keys from the diary maps because each DataTable is typed only by
        /// the map passed along with it.
        /// </summary>
        private static readonly Dictionary<string, Type> TiposMayor = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "fecha",            typeof(DateTime) },
            { "numerocomprobante", typeof(int) },
            { "registro",          typeof(int) },
            { "debe",              typeof(decimal) },
            { "haber",             typeof(decimal) },
            { "saldo",             typeof(decimal) },
            { "saldoAnterior",     typeof(decimal) },
            { "nuevo",             typeof(int) },
            { "nroorigen",         typeof(long) },
        };

        /// <summary>
        /// Plain holder with public fields; after VisorDiarioAsync each field is a non-null table,
        /// possibly with no columns.
        /// </summary>
        public sealed class DiarioVisorDatos
        {
            public DataTable Cabeceras;
            public DataTable Lineas;
            public DataTable Actividades;
        }

        // DIARIO: cabeceras, líneas y actividades del comprobante. fecha viaja como yyyyMMdd o "".
        public static async Task<DiarioVisorDatos> VisorDiarioAsync(int codempresa, int numerocomprobante, DateTime? fecha, string fuente)
        {
            string fec = fecha.HasValue ? fecha.Value.ToString("yyyyMMdd", CultureInfo.InvariantCulture) : "";
            var tablas = await ServiceLocator.Comprobante.VisorDiario(codempresa, numerocomprobante, fec, fuente ?? "").ConfigureAwait(false);
            // A missing position gets an empty, named table; for example, two returned tables
            // leave Actividades with no columns and no rows.
            return new DiarioVisorDatos
            {
                Cabeceras    = Tipar(tablas.Count > 0 ? tablas[0].Columnas : null, tablas.Count > 0 ? (List<List<object>>)tablas[0].Filas : null, TiposCabecera, "Cabeceras"),
                Lineas       = Tipar(tablas.Count > 1 ? tablas[1].Columnas : null, tablas.Count > 1 ? (List<List<object>>)tablas[1].Filas : null, TiposLinea, "Lineas"),
                Actividades  = Tipar(tablas.Count > 2 ? tablas[2].Columnas : null, tablas.Count > 2 ? (List<List<object>>)tablas[2].Filas : null, TiposActividad, "Actividades")
            };
        }

        // MAYOR: libro mayor de la cuenta entre desde y hasta; el ejercicio es el año de hasta.
        public static async Task<DataTable> MayorAsync(int codempresa, DateTime desde, DateTime hasta, string cuenta, bool arrastrar)
        {
            // The exercise sent is hasta.Year, the account is trimmed with null becoming "", and
            // arrastrar travels as 1 or 0.
            var t = await ServiceLocator.Reportes.LibroMayor_async(
                codempresa,
                desde.ToString("yyyyMMdd", CultureInfo.InvariantCulture),
                hasta.ToString("yyyyMMdd", CultureInfo.InvariantCulture),
                hasta.Year,
                (cuenta ?? "").Trim(),
                arrastrar ? 1 : 0).ConfigureAwait(false);

            // A null result gives null columns, so Tipar returns an empty table named
            // sprptLibroMayorDet.
            return Tipar(t?.Columnas, (List<List<object>>)t?.Filas, TiposMayor, "sprptLibroMayorDet");
        }

        private static DataTable Tipar(List<string> columnas, List<List<object>> filas, Dictionary<string, Type> tipos, string nombre)
        {
            var dt = new DataTable(nombre);
            if (columnas == null)
                return dt;
            // tiposCol keeps the type for each position, so cells are converted by index without
            // looking names up again.
            var tiposCol = new Type[columnas.Count];
            for (int i = 0; i < columnas.Count; i++)
            {
                tiposCol[i] = tipos.TryGetValue(columnas[i], out var t) ? t : typeof(string);
                string nombreCol = columnas[i];
                // Duplicate headers get numeric suffixes: three "debe" headers become debe, debe_1
                // and debe_2, each with the type mapped for the original header.
                int n = 1;
                while (dt.Columns.Contains(nombreCol))
                    nombreCol = columnas[i] + "_" + (n++);
                dt.Columns.Add(nombreCol, tiposCol[i]);
            }
            if (filas == null)
                return dt;
            foreach (var fila in filas)
            {
                var row = dt.NewRow();
                // Cells past the column count are ignored, and trailing cells a short row lacks
                // stay DBNull.
                for (int i = 0; i < columnas.Count && i < fila.Count; i++)
                {
                    object v = Convertir(fila[i], tiposCol[i]);
                    // A null from Convertir is stored as DBNull.Value, the DataTable marker for an
                    // empty cell.
                    row[i] = v ?? DBNull.Value;
                }
                dt.Rows.Add(row);
            }
            // AcceptChanges marks every loaded row Unchanged, so change tracking only reports
            // edits made after loading.
            dt.AcceptChanges();
            return dt;
        }

        // Cada celda llega normalmente como JsonElement; se convierte al tipo de la columna.
        private static object Convertir(object v, Type t)
        {
            if (v == null)
                return null;
            if (v is JsonElement je)
            {
                if (je.ValueKind == JsonValueKind.Null || je.ValueKind == JsonValueKind.Undefined)
                    return null;
                // String elements give their unquoted text, while numbers and other kinds give
                // their raw JSON text, so the number 12.50 yields "12.50".
                string raw = je.ValueKind == JsonValueKind.String ? je.GetString() : je.GetRawText();
                if (t == typeof(string))
                    return raw;
                if (t == typeof(decimal))
                    return decimal.Parse(raw, NumberStyles.Float, CultureInfo.InvariantCulture);
                // int and long go through decimal first, so fractional or exponent text still
                // parses; the cast truncates toward zero (7.9 gives 7) and throws
                // OverflowException when the value is out of range.
                if (t == typeof(int))
                    return (int)decimal.Parse(raw, NumberStyles.Float, CultureInfo.InvariantCulture);
                if (t == typeof(long))
                    return (long)decimal.Parse(raw, NumberStyles.Float, CultureInfo.InvariantCulture);
                // Only JSON true, or a number whose raw text is not exactly "0", gives true; 1
                // gives true and 0 gives false.
                if (t == typeof(bool))
                    return je.ValueKind == JsonValueKind.True || (je.ValueKind == JsonValueKind.Number && raw != "0");
                // RoundtripKind keeps the kind implied by a trailing Z or an offset instead of
                // leaving it unspecified.
                if (t == typeof(DateTime))
                    return DateTime.Parse(raw, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                return raw;
            }
            // Values that are not JsonElement, such as already typed objects, are converted with
            // Convert under the invariant culture.
            if (t == typeof(string))
                return Convert.ToString(v, CultureInfo.InvariantCulture);
            return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
        }
    }
}
