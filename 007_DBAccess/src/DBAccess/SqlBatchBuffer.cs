/*
 * Accumulates SQL statements as text for the calling thread, then either hands the text back or
 * runs it as one command that returns every result set in a DataSet. A caller starts with
 * IniciarBatch, which empties the buffer and turns on EstaAcumulando, appends each statement, and
 * ends with EjecutarBatch or FlushToString; ClearBuffer discards the text.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace DBAccess
{
    /// <summary>
    /// The batch text, the accumulating flag and the count are per thread; only the lock is
    /// shared by every thread. One thread's IniciarBatch or flush therefore leaves the count that
    /// another thread is still accumulating against untouched.
    /// </summary>
    public static class SqlBatchBuffer
    {
        // ====== ESTADO POR HILO ======
        [ThreadStatic] private static bool _acumulando;
        /// <summary>
        /// Has no initializer because a new thread sees it as null, so every method creates it
        /// before use.
        /// </summary>
        [ThreadStatic] private static StringBuilder _sb;

        // contador por hilo
        [ThreadStatic] private static int _count;

        // lock global
        private static readonly object _lock = new object();

        // ===============================
        // INICIAR BUFFER
        // ===============================
        public static void IniciarBatch()
        {
            lock (_lock)
            {
                if (_sb == null)
                    _sb = new StringBuilder(64 * 1024);

                _sb.Clear();
                _count = 0;
                _acumulando = true;
            }
        }

        // ===============================
        // SABER SI ESTÁ ACUMULANDO
        // ===============================
        public static bool EstaAcumulando =>_acumulando;

        // ===============================
        // AGREGAR SQL
        // ===============================
        public static void Append(string sql)
        {
            if (string.IsNullOrWhiteSpace(sql))
                return;

            lock (_lock)
            {
                if (_sb == null)
                    _sb = new StringBuilder(64 * 1024);

                // Trailing whitespace is trimmed and a space plus line break added, keeping
                // consecutive statements apart.
                _sb.AppendLine(sql.TrimEnd() + " ");
                _count++;

                // seguridad: evitar string gigante
                if (_count > 5000)
                {
                    // Text is still accepted past the limit; the counter just restarts, so the
                    // 5001st Append leaves Count at 0 and the 5002nd at 1.
                    _sb.AppendLine("-- [SqlBatchBuffer] LIMITE ALCANZADO, se recomienda FLUSH.");
                    _count = 0;
                }
            }
        }

        // ===============================
        // LIMPIAR SIN EJECUTAR
        // ===============================
        public static void ClearBuffer()
        {
            lock (_lock)
            {
                if (_sb == null)
                    _sb = new StringBuilder(64 * 1024);

                // Only text and count are reset; EstaAcumulando keeps its value.
                _sb.Clear();
                _count = 0;
            }
        }

        // ===============================
        // OBTENER SQL SIN EJECUTAR
        // ===============================
        public static string FlushToString()
        {
            lock (_lock)
            {
                if (_sb == null)
                    _sb = new StringBuilder(64 * 1024);

                if (_sb.Length == 0)
                    return string.Empty;

                // Taking the text empties the buffer but, unlike EjecutarBatch, leaves
                // EstaAcumulando as it was.
                string sql = _sb.ToString();
                _sb.Clear();
                _count = 0;

                return sql;
            }
        }

        // ===============================
        // EJECUTAR BATCH
        // ===============================
        public static DataSet EjecutarBatch(string connectionString)
        {
            lock (_lock)
            {
                // Accumulation ends and the buffer is emptied before the command runs, so after a
                // failure the text remains only in the log entry.
                _acumulando = false;
                if (_sb == null)
                    _sb = new StringBuilder(64 * 1024);

                string sql = _sb.ToString();
                _sb.Clear();
                _count = 0;

                var ds = new DataSet();

                // Whitespace-only text returns an empty DataSet without opening a connection.
                if (string.IsNullOrWhiteSpace(sql))
                    return ds;

                try
                {
                    // Fill opens and closes the connection itself and adds one DataTable per
                    // result set.
                    using (var cn = new SqlConnection(connectionString))
                    using (var da = new SqlDataAdapter(sql, cn))
                    {
                        // AQUÍ ESTÁ LA CLAVE
                        da.Fill(ds);
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogSql("SqlBatchBuffer.EjecutarBatch", ex, sql);
                    throw;
                }

                return ds;
            }
        }
         
        public static  Int32 Count
        {
            get
            {
                // Reports only the calling thread's count since its last reset.
                lock (_lock) { return _count; }
            }
        }

      
    }
}
