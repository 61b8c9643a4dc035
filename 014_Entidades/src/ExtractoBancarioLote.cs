/*
 * Records bank-statement import batches and their parsed rows in two tables, using SQL text built
 * by concatenation and run through DBDatos. CrearLote inserts the batch header with estado 'A' and
 * reads the generated key back in the same command. That key must be passed to
 * AgregarDetalleBatch, which does nothing for a key of zero or less. ExisteArchivoHash lets a
 * caller reject a file whose hash already belongs to an active batch of the same company and
 * account. ObtenerLotes and ObtenerDetalleLote read batches back, and AnularLote marks a batch
 * inactive without deleting anything. Every text value has its single quotes doubled before it is
 * placed between quotes.
 */
using DBAccess;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;

namespace Entidades
{
    public class ExtractoBancarioLote
    {
        /// <summary>
        /// Same values as the 'A' and 'I' literals written directly into the SQL of this class.
        /// </summary>
        public const char ESTADO_ACTIVO = 'A';
        public const char ESTADO_ANULADO = 'I';

        /// <summary>
        /// Crea un lote de importación de extracto y retorna su codlote.
        /// </summary>
        public int CrearLote(int codempresa, string codctabco, char tipobanco, int codplantilla, string nombrearchivo, string hasharchivo, int totalfilas, int filasok, int filaserror, string usuario)
        {
            DBDatos db = new DBDatos();
            // A null argument becomes an empty string, and doubling each quote keeps a value such
            // as O'Brien inside one SQL literal as 'O''Brien'.
            string ctabcoEsc = (codctabco ?? "").Replace("'", "''");
            string nombreEsc = (nombrearchivo ?? "").Replace("'", "''");
            string hashEsc = (hasharchivo ?? "").Replace("'", "''");
            string usuarioEsc = (usuario ?? "").Replace("'", "''");

            // The INSERT and the SELECT are sent as one batch, so SCOPE_IDENTITY returns the
            // identity created by this INSERT and not one created elsewhere.
            string mysql = "INSERT INTO ExtractoBancarioImportLote (codempresa, codctabco, tipobanco, codplantilla, nombrearchivo, hasharchivo, " +
                "totalfilas, filasok, filaserror, usuario, estado) VALUES (" + codempresa.ToString() + ", '" + ctabcoEsc + "', '" + tipobanco.ToString().Replace("'", "''") + "', " +
                codplantilla.ToString() + ", '" + nombreEsc + "', '" + hashEsc + "', " +
                totalfilas.ToString() + ", " + filasok.ToString() + ", " + filaserror.ToString() + ", '" + usuarioEsc + "', 'A');" +
                "SELECT CAST(SCOPE_IDENTITY() AS INT) AS id";

            DataRow dr = db.RegistroTabla(mysql);
            // No row or a NULL identity yields 0, which callers must treat as failure;
            // AgregarDetalleBatch ignores a codlote of 0.
            if (dr != null && dr[0] != DBNull.Value)
            {
                return Convert.ToInt32(dr[0]);
            }
            return 0;
        }

        /// <summary>
        /// Inserta detalle del lote en batch (100 filas por INSERT con VALUES múltiples).
        /// </summary>
        public void AgregarDetalleBatch(int codlote, List<DetalleItem> filas)
        {
            // An invalid key, a null list or an empty list returns without touching the database.
            if (codlote <= 0 || filas == null || filas.Count == 0)
            {
                return;
            }

            DBDatos db = new DBDatos();
            CultureInfo invariant = CultureInfo.InvariantCulture;

            // Rows are sent in chunks of 100, one INSERT with several VALUES tuples per chunk. For
            // example, 250 rows give i = 0, 100 and 200, so there are three statements holding
            // 100, 100 and 50 tuples.
            for (int i = 0; i < filas.Count; i += 100)
            {
                StringBuilder sql = new StringBuilder();
                sql.Append("INSERT INTO ExtractoBancarioImport ");
                sql.Append("(codlote, nrofila, fechamov, documento, descripcion, operacion, monto, saldo, hashfila, errorparseo) VALUES ");

                int fin = Math.Min(i + 100, filas.Count);
                for (int j = i; j < fin; j++)
                {
                    DetalleItem it = filas[j];
                    string documento = it.documento ?? "";
                    string descripcion = it.descripcion ?? "";
                    string hashfila = it.hashfila ?? "";
                    string errorparseo = it.errorparseo ?? "";

                    // Truncation happens before quote doubling, so the limits apply to the stored
                    // value, even if the escaped SQL text comes out longer.
                    if (documento.Length > 100) { documento = documento.Substring(0, 100); }
                    if (descripcion.Length > 500) { descripcion = descripcion.Substring(0, 500); }
                    if (errorparseo.Length > 500) { errorparseo = errorparseo.Substring(0, 500); }
                    if (hashfila.Length > 64) { hashfila = hashfila.Substring(0, 64); }

                    string documentoEsc = documento.Replace("'", "''");
                    string descripcionEsc = descripcion.Replace("'", "''");
                    string hashfilaEsc = hashfila.Replace("'", "''");
                    string errorparseoEsc = errorparseo.Replace("'", "''");

                    // A comma goes only between tuples of the same chunk, never before the first
                    // one.
                    if (j > i)
                    {
                        sql.Append(", ");
                    }

                    sql.Append("(");
                    sql.Append(codlote);
                    sql.Append(", ");
                    sql.Append(it.nrofila);
                    sql.Append(", '");
                    // The invariant culture and fixed pattern give an ISO-style literal that does
                    // not depend on the server's regional settings.
                    sql.Append(it.fechamov.ToString("yyyy-MM-ddTHH:mm:ss", invariant));
                    sql.Append("', '");
                    sql.Append(documentoEsc);
                    sql.Append("', '");
                    sql.Append(descripcionEsc);
                    sql.Append("', '");
                    sql.Append(it.operacion.ToString().Replace("'", "''"));
                    sql.Append("', ");
                    // Invariant formatting keeps '.' as the decimal point. A culture using ','
                    // would turn 1234.5 into 1234,5, which SQL would read as two separate values.
                    sql.Append(it.monto.ToString(invariant));
                    sql.Append(", ");
                    sql.Append(it.saldo.ToString(invariant));
                    sql.Append(", '");
                    sql.Append(hashfilaEsc);
                    sql.Append("', '");
                    sql.Append(errorparseoEsc);
                    sql.Append("')");
                }

                // Each chunk is executed as its own statement, so a list of n rows produces ceil(n
                // / 100) calls.
                db.ActualizarTabla(sql.ToString());
            }
        }

        /// <summary>
        /// Verifica si ya existe un lote con el mismo hashfile en esta empresa+cuenta (anti re-importación).
        /// </summary>
        public bool ExisteArchivoHash(int codempresa, string codctabco, string hasharchivo)
        {
            DBDatos db = new DBDatos();
            string ctabcoEsc = (codctabco ?? "").Replace("'", "''");
            string hashEsc = (hasharchivo ?? "").Replace("'", "''");

            // Only active batches are matched, so after AnularLote the same file can be imported
            // again for that company and account.
            string sql = "SELECT TOP 1 codlote FROM ExtractoBancarioImportLote WHERE codempresa = " + codempresa.ToString() +
                " AND codctabco = '" + ctabcoEsc + "' AND hasharchivo = '" + hashEsc + "' AND estado = 'A'";

            DataRow dr = db.RegistroTabla(sql);
            // The result depends only on whether a row came back; the codlote value is not read.
            return dr != null;
        }

        /// <summary>
        /// Lista lotes de importación con filtros; ordena por fechaimport DESC.
        /// </summary>
        public DataTable ObtenerLotes(int codempresa, string codctabco, char tipobanco, DateTime desde, DateTime hasta, bool incluirAnulados)
        {
            DBDatos db = new DBDatos();
            string ctabcoEsc = (codctabco ?? "").Replace("'", "''");
            CultureInfo invariant = CultureInfo.InvariantCulture;
            string sql = "SELECT codlote, codctabco, tipobanco, codplantilla, nombrearchivo, totalfilas, filasok, filaserror, " +
                "fechaimport, usuario, estado FROM ExtractoBancarioImportLote WHERE codempresa = " + codempresa.ToString() + " ";

            // A null or empty account drops the account filter, so batches of every account of the
            // company are listed.
            if (!string.IsNullOrEmpty(codctabco))
            {
                sql = sql + "AND codctabco = '" + ctabcoEsc + "' ";
            }

            // 'A' acts as an "all banks" value here and adds no bank filter.
            if (tipobanco != 'A')
            {
                sql = sql + "AND tipobanco = '" + tipobanco.ToString().Replace("'", "''") + "' ";
            }

            // Fixed time parts make the range cover whole days: from the start of desde's day to
            // 23:59:59 of hasta's day. Any time portion of the arguments is ignored.
            sql = sql + "AND fechaimport >= '" + desde.ToString("yyyy-MM-ddT00:00:00", invariant) + "' ";
            sql = sql + "AND fechaimport <= '" + hasta.ToString("yyyy-MM-ddT23:59:59", invariant) + "' ";

            if (!incluirAnulados)
            {
                sql = sql + "AND estado = 'A' ";
            }

            // codlote breaks ties between batches with the same fechaimport.
            sql = sql + "ORDER BY fechaimport DESC, codlote DESC";
            return db.DatosTabla(sql);
        }

        /// <summary>
        /// Lee detalle de un lote.
        /// </summary>
        public DataTable ObtenerDetalleLote(int codlote)
        {
            DBDatos db = new DBDatos();
            // conciliado and codmovbanco are read here but not written by AgregarDetalleBatch.
            // Rows come back ordered by nrofila, the order they had in the file.
            string sql = "SELECT coditem, nrofila, fechamov, documento, descripcion, operacion, monto, saldo, conciliado, codmovbanco, errorparseo " +
                "FROM ExtractoBancarioImport WHERE codlote = " + codlote.ToString() + " ORDER BY nrofila";
            return db.DatosTabla(sql);
        }

        /// <summary>
        /// Marca el lote como anulado.
        /// </summary>
        public void AnularLote(int codlote)
        {
            // A key of zero or less does nothing. The update touches only the header row, and
            // detail rows stay as they are.
            if (codlote <= 0)
            {
                return;
            }

            DBDatos db = new DBDatos();
            string sql = "UPDATE ExtractoBancarioImportLote SET estado = 'I' WHERE codlote = " + codlote.ToString();
            db.ActualizarTabla(sql);
        }

        /// <summary>
        /// One parsed row of a statement, consumed by AgregarDetalleBatch. There, null strings
        /// become empty, strings are cut to their column limits, fechamov is written without a time
        /// zone, and amounts are written with the invariant culture.
        /// </summary>
        public class DetalleItem
        {
            public int nrofila { get; set; }
            public DateTime fechamov { get; set; }
            public string documento { get; set; }
            public string descripcion { get; set; }
            public char operacion { get; set; }
            public decimal monto { get; set; }
            public decimal saldo { get; set; }
            public string hashfila { get; set; }
            public string errorparseo { get; set; }

            public DetalleItem()
            {
            }
        }
    }
}
