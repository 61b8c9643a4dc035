/*
 * Adds caja-chica summary data to a grid's DataTable, matching rows by their codcaja column.
 * AsegurarColumnas creates the three extra columns if they are missing and blanks them on every
 * live row. Anexar calls it first, so each call clears the marks left by a previous call before
 * filling in the rows that match a summary entry. NombreResponsable picks the name shown in the
 * responsable column.
 */
namespace Entidades.Client.CajaChicaCircuitos.D
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using Entidades.Contracts.CajaChicaCircuitos.D;

    public static class CajaChicaResumenMaestroGrilla
    {
        public const string ColEsCajaChica = "esCajaChica";
        public const string ColMontoTope = "montoTope";
        public const string ColResponsableNombre = "responsableNombre";
        public const string TextoEsCajaChica = "SI";

        public static void AsegurarColumnas(DataTable tabla)
        {
            if (tabla == null) return;
            if (!tabla.Columns.Contains(ColEsCajaChica)) tabla.Columns.Add(ColEsCajaChica, typeof(string));
            if (!tabla.Columns.Contains(ColMontoTope)) tabla.Columns.Add(ColMontoTope, typeof(decimal));
            if (!tabla.Columns.Contains(ColResponsableNombre)) tabla.Columns.Add(ColResponsableNombre, typeof(string));

            foreach (DataRow fila in tabla.Rows)
            {
                // Deleted rows are skipped because their values cannot be written.
                if (fila.RowState == DataRowState.Deleted) continue;
                fila[ColEsCajaChica] = "";
                fila[ColMontoTope] = DBNull.Value;
                fila[ColResponsableNombre] = "";
            }
        }

        public static int Anexar(DataTable tabla, IEnumerable<CajaChicaResumenMaestroDto> resumen)
        {
            if (tabla == null) return 0;
            AsegurarColumnas(tabla);
            // The columns are already added and reset at this point, so a null summary or a table
            // without codcaja still leaves cleared columns and returns 0.
            if (resumen == null || !tabla.Columns.Contains("codcaja")) return 0;

            var porCodcaja = new Dictionary<string, CajaChicaResumenMaestroDto>(StringComparer.OrdinalIgnoreCase);
            foreach (var r in resumen)
            {
                if (r == null) continue;
                var cod = (r.Codcaja ?? "").Trim();
                // Keys are trimmed and compared case-insensitively. Entries with a blank Codcaja
                // are dropped, and a later duplicate replaces an earlier one.
                if (cod.Length > 0) porCodcaja[cod] = r;
            }

            int marcados = 0;
            foreach (DataRow fila in tabla.Rows)
            {
                if (fila.RowState == DataRowState.Deleted) continue;
                // A DBNull codcaja converts to an empty string, which never matches because blank
                // keys were not stored.
                var codcaja = Convert.ToString(fila["codcaja"]).Trim();
                CajaChicaResumenMaestroDto info;
                if (!porCodcaja.TryGetValue(codcaja, out info)) continue;
                // Rows whose summary entry says it is not a caja chica stay blank and are not
                // counted.
                if (!info.EsCajaChica) continue;

                fila[ColEsCajaChica] = TextoEsCajaChica;
                // A missing MontoFondo is stored as DBNull, since the column is typed decimal.
                fila[ColMontoTope] = info.MontoFondo.HasValue ? (object)info.MontoFondo.Value : DBNull.Value;
                fila[ColResponsableNombre] = NombreResponsable(info);
                marcados++;
            }
            return marcados;
        }

        public static string NombreResponsable(CajaChicaResumenMaestroDto r)
        {
            if (r == null) return "";
            var nombre = (r.ResponsableNombre ?? "").Trim();
            // Prefers the trimmed ResponsableNombre and falls back to the trimmed Responsable. For
            // example, "  " with "U01" gives "U01", and two blank names give an empty string.
            return nombre.Length > 0 ? nombre : (r.Responsable ?? "").Trim();
        }
    }
}
