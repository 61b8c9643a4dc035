/*
 * Checks a packaged folder of SQL scripts against a JSON index of SHA-256 hashes, then brings the
 * configured SQL Server database up to the schema version the index declares. Sincronizar wraps
 * the whole run and turns any exception into a blocking result. SincronizarInterno checks the
 * files, the server version and ALTER permission, then takes an exclusive session app lock. Under
 * that lock it creates the two control tables, compares the stored version, runs the scripts in
 * order and records the new version. Each migration runs in its own transaction and is written to
 * a ledger, so a rerun skips it; base scripts run without a transaction whenever the database is
 * behind.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace AplicacionContable.Utilidades
{
    public static class ActualizadorEsquema
    {
        /// <summary>
        /// The script folder and index file are looked up relative to the application folder given
        /// to Sincronizar; the folder name is also reused for the log directory.
        /// </summary>
        public const string NombreCarpeta = "Db";
        public const string NombreIndice = "esquema.json";

        /// <summary>
        /// Name of the sp_getapplock resource; every instance must use the same name for the
        /// exclusion to work.
        /// </summary>
        public const string RecursoLock = "BradarenEsquema";
        /// <summary>
        /// Seconds to wait for the lock, passed to sp_getapplock in milliseconds; the lock
        /// command's own timeout is 30 seconds longer so the client does not give up before the
        /// server does.
        /// </summary>
        private const int SegundosLock = 120;
        /// <summary>
        /// Per-batch command timeout, applied to every statement sent through Ejecutar.
        /// </summary>
        private const int SegundosComando = 600;

        /// <summary>
        /// A null folder falls back to the AppDomain base directory, and any exception from the
        /// sync, including a failed script, is logged and returned as a blocking result instead of
        /// being thrown.
        /// </summary>
        public static ResultadoEsquema Sincronizar(string carpetaApp = null)
        {
            try
            {
                return SincronizarInterno(carpetaApp ?? AppDomain.CurrentDomain.BaseDirectory);
            }
            catch (Exception ex)
            {
                Diagnostico("ERROR no controlado: " + ex);
                return ResultadoEsquema.Bloquea(
                    "No se pudo preparar la base de datos",
                    "Ocurrio un error al actualizar la estructura de la base de datos:" + Environment.NewLine + Environment.NewLine + ex.Message);
            }
        }

        private static ResultadoEsquema SincronizarInterno(string carpetaApp)
        {
            string carpetaDb = Path.Combine(carpetaApp, NombreCarpeta);
            string indice = Path.Combine(carpetaDb, NombreIndice);

            // A package with no index counts as success, with no version and no migrations.
            if (!File.Exists(indice))
                return ResultadoEsquema.Ok(null, 0, "Este paquete no trae scripts de base de datos.");

            var doc = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(indice, Encoding.UTF8));
            string versionObjetivo = (string)doc["version"];

            if (string.IsNullOrWhiteSpace(versionObjetivo))
                return ResultadoEsquema.Bloquea("Scripts de base de datos invalidos",
                    "El archivo esquema.json no declara la version del esquema.");

            // A missing key defaults to major version 13.
            int minimoSql = (int?)doc["minimoSqlServerMajor"] ?? 13;

            var archivos = new List<ArchivoEsquema>();
            // Every declared file is checked for existence and hash before the database is
            // touched, so one missing or altered file stops the whole run; a missing "archivos"
            // array yields an empty list.
            foreach (var item in doc["archivos"] ?? new Newtonsoft.Json.Linq.JArray())
            {
                // Index paths use forward slashes and are converted to backslashes; the converted
                // relative path is also the ledger key.
                string relativa = ((string)item["ruta"] ?? string.Empty).Replace('/', '\\');
                // A missing hash becomes empty, which never equals a computed 64-character hash,
                // so that file blocks the run.
                string sha = ((string)item["sha256"] ?? string.Empty).ToLowerInvariant();
                string completa = Path.Combine(carpetaDb, relativa);

                if (!File.Exists(completa))
                    return ResultadoEsquema.Bloquea("Scripts de base de datos incompletos",
                        "Falta el archivo " + relativa + " que declara esquema.json.");

                // No se aplica nada si el contenido no es exactamente el declarado.
                if (!string.Equals(Sha256Archivo(completa), sha, StringComparison.OrdinalIgnoreCase))
                    return ResultadoEsquema.Bloquea("Scripts de base de datos alterados",
                        "El archivo " + relativa + " no coincide con el hash declarado." + Environment.NewLine +
                        "Vuelva a instalar Bradaren: no se aplicara nada sobre la base de datos.");

                // Files without "orden" sort last with 999; only tipo "migracion" (any case) marks
                // a migration, and everything else is a base script.
                archivos.Add(new ArchivoEsquema
                {
                    Relativa = relativa,
                    Completa = completa,
                    Orden = (int?)item["orden"] ?? 999,
                    EsMigracion = ((string)item["tipo"] ?? "").Equals("migracion", StringComparison.OrdinalIgnoreCase)
                });
            }

            if (archivos.Count == 0)
                return ResultadoEsquema.Ok(versionObjetivo, 0, "No hay scripts que aplicar.");

            // The connection string is read only after the files pass, so a package without
            // scripts needs no configuration.
            ConnectionStringSettings cfg = ConfigurationManager.ConnectionStrings["ConfigBD"];
            if (cfg == null || string.IsNullOrWhiteSpace(cfg.ConnectionString))
                return ResultadoEsquema.Bloquea("Sin conexion configurada",
                    "No hay una cadena de conexion 'ConfigBD'. Configure la conexion a SQL Server y vuelva a abrir Bradaren.");

            using (var cn = new SqlConnection(cfg.ConnectionString))
            {
                cn.Open();

                // 1) Requisitos del servidor, ANTES de tocar nada.
                int version = ConvertirEntero(Escalar(cn, "SELECT SERVERPROPERTY('ProductMajorVersion')"));
                // If the server property cannot be read as an integer, ConvertirEntero yields 0
                // and this check is skipped; with minimum 13, a reported 12 blocks.
                if (version > 0 && version < minimoSql)
                    return ResultadoEsquema.Bloquea("SQL Server demasiado antiguo",
                        "Esta version de Bradaren necesita SQL Server " + minimoSql + " o superior y este servidor reporta la version " + version + "." +
                        Environment.NewLine + Environment.NewLine +
                        "Actualice el servidor o instale la version anterior de Bradaren.");

                // HAS_PERMS_BY_NAME returns 1 only when the login has ALTER on the current
                // database; NULL or 0 both block, with a message that contains the role grant to
                // run.
                if (ConvertirEntero(Escalar(cn, "SELECT HAS_PERMS_BY_NAME(DB_NAME(), 'DATABASE', 'ALTER')")) != 1)
                {
                    string login = Convert.ToString(Escalar(cn, "SELECT SUSER_SNAME()"));
                    string bd = Convert.ToString(Escalar(cn, "SELECT DB_NAME()"));
                    return ResultadoEsquema.Bloquea("Permisos insuficientes en la base de datos",
                        "El usuario '" + login + "' no puede modificar la estructura de '" + bd + "'." +
                        Environment.NewLine + Environment.NewLine +
                        "Pida al administrador de la base que ejecute:" + Environment.NewLine + Environment.NewLine +
                        "    USE [" + bd + "];" + Environment.NewLine +
                        "    ALTER ROLE db_owner ADD MEMBER [" + login + "];");
                }

                // 2) Exclusion entre instancias. Dos PCs corriendo el programa a la vez
                //    no se pisan: el segundo espera y, al tomar el lock, vuelve a mirar
                //    la version y en general ya encuentra todo aplicado.
                if (TomarLock(cn) < 0)
                    return ResultadoEsquema.Bloquea("Otro equipo esta actualizando la base",
                        "Otro PC esta aplicando cambios sobre la base de datos en este momento." +
                        Environment.NewLine + Environment.NewLine +
                        "Espere a que termine y vuelva a abrir Bradaren.");

                // Everything after a successful lock runs inside this try, so the lock is released
                // even when a script throws.
                try
                {
                    // Runs first because the version read below and YaAplicada both query these
                    // tables.
                    AsegurarTablasDeControl(cn);

                    // Read after the lock, so an instance that waited sees the version the other
                    // one just recorded; an empty table gives an empty string, which forces a full
                    // run.
                    string actual = Convert.ToString(Escalar(cn, "SELECT TOP 1 Version FROM dbo.BradarenEsquemaVersion"));
                    // Only an older stored version triggers work; a database already newer than
                    // the package, for example 2.1 against 2.0, is left untouched and reported as
                    // OK.
                    if (!string.IsNullOrWhiteSpace(actual) && CompararVersiones(actual, versionObjetivo) >= 0)
                    {
                        Diagnostico("Esquema ya en " + actual + "; nada que aplicar.");
                        return ResultadoEsquema.Ok(actual, 0, "La base de datos ya estaba en la version " + actual + ".");
                    }

                    int migraciones = 0;
                    // Order is ascending "orden", then relative path ignoring case; for example,
                    // two files with orden 10 run "a.sql" before "B.sql".
                    foreach (var archivo in archivos.OrderBy(a => a.Orden).ThenBy(a => a.Relativa, StringComparer.OrdinalIgnoreCase))
                    {
                        // The ledger is looked up by relative path only, so a recorded migration
                        // is skipped even if a later package changes its contents; base scripts
                        // have no ledger entry and run again.
                        if (archivo.EsMigracion && YaAplicada(cn, archivo.Relativa))
                            continue;

                        Diagnostico("Aplicando " + archivo.Relativa + " ...");
                        EjecutarScript(cn, archivo);

                        if (archivo.EsMigracion)
                            migraciones++;
                    }

                    // Reached only when every script ran without throwing; on failure the version
                    // stays as it was, so the next start retries and the ledger skips migrations
                    // already committed.
                    RegistrarVersion(cn, versionObjetivo);
                    Diagnostico("Esquema llevado a " + versionObjetivo + " (" + migraciones + " migraciones).");
                    return ResultadoEsquema.Ok(versionObjetivo, migraciones, "La base de datos se actualizo a la version " + versionObjetivo + ".");
                }
                finally
                {
                    LiberarLock(cn);
                }
            }
        }

        /// <summary>
        /// Cada migracion corre dentro de una transaccion: si el script de esta
        /// rompe, se revierte ENTERO, pero las que ya pasaron quedan aplicadas y el
        /// ledger lo sabe. Asi un fallo se reintenta sobre una base donde solo resta
        /// el tramo que fallo, y no sobre una base a medio aplicar.
        /// Los scripts base NO se envuelven en una transaccion.
        /// </summary>
        private static void EjecutarScript(SqlConnection cn, ArchivoEsquema archivo)
        {
            // The whole file is read as UTF-8 and split into GO batches, because each batch is
            // sent to the server as a separate command.
            List<string> lotes = DividirPorGo(File.ReadAllText(archivo.Completa, Encoding.UTF8));

            if (!archivo.EsMigracion)
            {
                // A failing base batch throws and leaves the earlier batches of the same file
                // applied.
                foreach (string lote in lotes)
                    Ejecutar(cn, lote, null);
                return;
            }

            // The ledger row is written in the same transaction as the batches, so both commit or
            // neither does.
            using (SqlTransaction tx = cn.BeginTransaction())
            {
                try
                {
                    foreach (string lote in lotes)
                        Ejecutar(cn, lote, tx);
                    RegistrarEnLedger(cn, archivo, tx);
                    tx.Commit();
                }
                catch
                {
                    // The rollback itself can fail if the server has already ended the
                    // transaction; that error is discarded so the original exception is the one
                    // that propagates.
                    try { tx.Rollback(); } catch { }
                    throw;
                }
            }
        }

        private static void Ejecutar(SqlConnection cn, string sql, SqlTransaction tx)
        {
            // Blank batches are skipped rather than sent to the server.
            if (string.IsNullOrWhiteSpace(sql)) return;
            using (var cmd = new SqlCommand(sql, cn, tx))
            {
                cmd.CommandTimeout = SegundosComando;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Separa un script por las lineas que solo traen GO, que no es T-SQL sino un
        /// separador del editor. Exportado para poder probarlo sin un SQL Server.
        /// </summary>
        internal static List<string> DividirPorGo(string script)
        {
            var lotes = new List<string>();
            var actual = new StringBuilder();

            // Splits on CRLF or LF; a line equal to GO after trimming, in any case, closes the
            // current batch, while "GO 5" or "GO -- note" does not match and stays inside it.
            foreach (string linea in script.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None))
            {
                if (linea.Trim().Equals("GO", StringComparison.OrdinalIgnoreCase))
                {
                    // Consecutive GO lines do not produce empty batches.
                    if (actual.Length > 0) lotes.Add(actual.ToString());
                    actual.Clear();
                    continue;
                }
                // AppendLine rejoins lines with Environment.NewLine; for example "A\nGO\n\nB"
                // yields "A" plus a newline, then a second batch of an empty line followed by "B".
                actual.AppendLine(linea);
            }
            if (actual.Length > 0) lotes.Add(actual.ToString());

            // Batches made only of blank lines, such as the text between two GOs separated by
            // empty lines, are dropped.
            return lotes.Where(l => !string.IsNullOrWhiteSpace(l)).ToList();
        }

        // --- control de instancias --------------------------------------------

        private static int TomarLock(SqlConnection cn)
        {
            // Returns sp_getapplock's return code: 0 when granted at once, 1 when granted after
            // waiting, and negative for timeout, cancel, deadlock or error; the caller blocks on
            // any negative value.
            using (var cmd = new SqlCommand("sp_getapplock", cn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = SegundosLock + 30;
                cmd.Parameters.AddWithValue("@Resource", RecursoLock);
                cmd.Parameters.AddWithValue("@LockMode", "Exclusive");
                // Session ownership keeps the lock across the run's separate commands and
                // transactions, so it has to be released explicitly with the same owner.
                cmd.Parameters.AddWithValue("@LockOwner", "Session");
                cmd.Parameters.AddWithValue("@LockTimeout", SegundosLock * 1000);
                var retorno = new SqlParameter("@Resultado", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
                cmd.Parameters.Add(retorno);
                cmd.ExecuteNonQuery();
                return ConvertirEntero(retorno.Value);
            }
        }

        /// <summary>
        /// Release errors are logged and swallowed so they cannot replace the result or the
        /// exception of the sync.
        /// </summary>
        private static void LiberarLock(SqlConnection cn)
        {
            try
            {
                using (var cmd = new SqlCommand("sp_releaseapplock", cn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@Resource", RecursoLock);
                    cmd.Parameters.AddWithValue("@LockOwner", "Session");
                    cmd.ExecuteNonQuery();
                }
            }
            catch (SqlException ex)
            {
                Diagnostico("Aviso al liberar el lock: " + ex.Message);
            }
        }

        // --- tablas de control -------------------------------------------------

        private static void AsegurarTablasDeControl(SqlConnection cn)
        {
            // Both tables are created only when absent, so repeated runs leave the existing rows
            // intact.
            Ejecutar(cn, @"
IF OBJECT_ID('dbo.BradarenMigracionAplicada') IS NULL
BEGIN
    CREATE TABLE dbo.BradarenMigracionAplicada
    (
        Nombre      NVARCHAR(260)  NOT NULL PRIMARY KEY,
        Sha256      VARCHAR(64)    NULL,
        AplicadaUtc DATETIME2(0)   NOT NULL CONSTRAINT DF_BradarenMigracionAplicada_Utc DEFAULT SYSUTCDATETIME(),
        Equipo      NVARCHAR(128)  NULL,
        Usuario     NVARCHAR(128)  NULL
    );
END", null);

            // The CHECK on Id = 1 plus the primary key limit the table to one row, which is why
            // the version is read with TOP 1 and written with a MERGE on Id 1.
            Ejecutar(cn, @"
IF OBJECT_ID('dbo.BradarenEsquemaVersion') IS NULL
BEGIN
    CREATE TABLE dbo.BradarenEsquemaVersion
    (
        Id            TINYINT       NOT NULL CONSTRAINT PK_BradarenEsquemaVersion PRIMARY KEY,
        Version       NVARCHAR(50)  NOT NULL,
        ActualizadaUtc DATETIME2(0) NOT NULL,
        Equipo        NVARCHAR(128) NULL,
        CONSTRAINT CK_BradarenEsquemaVersion_UnaFila CHECK (Id = 1)
    );
END", null);
        }

        private static bool YaAplicada(SqlConnection cn, string nombre)
        {
            using (var cmd = new SqlCommand("SELECT COUNT(1) FROM dbo.BradarenMigracionAplicada WHERE Nombre = @n", cn))
            {
                cmd.Parameters.AddWithValue("@n", nombre);
                return ConvertirEntero(cmd.ExecuteScalar()) > 0;
            }
        }

        private static void RegistrarEnLedger(SqlConnection cn, ArchivoEsquema archivo, SqlTransaction tx)
        {
            // IF NOT EXISTS keeps the insert from violating the primary key when the name is
            // already recorded.
            using (var cmd = new SqlCommand(@"
IF NOT EXISTS (SELECT 1 FROM dbo.BradarenMigracionAplicada WHERE Nombre = @n)
    INSERT dbo.BradarenMigracionAplicada (Nombre, Sha256, Equipo, Usuario)
    VALUES (@n, @h, @e, @u);", cn, tx))
            {
                cmd.Parameters.AddWithValue("@n", archivo.Relativa);
                // The hash is recomputed from the file here rather than taken from the index; both
                // already matched in the earlier check.
                cmd.Parameters.AddWithValue("@h", Sha256Archivo(archivo.Completa));
                cmd.Parameters.AddWithValue("@e", Environment.MachineName);
                cmd.Parameters.AddWithValue("@u", Environment.UserName);
                cmd.ExecuteNonQuery();
            }
        }

        private static void RegistrarVersion(SqlConnection cn, string version)
        {
            // Runs outside any transaction, after all scripts, and either updates the single row
            // or inserts it.
            using (var cmd = new SqlCommand(@"
MERGE dbo.BradarenEsquemaVersion AS destino
USING (SELECT 1 AS Id) AS origen ON destino.Id = origen.Id
WHEN MATCHED THEN UPDATE SET Version = @v, ActualizadaUtc = SYSUTCDATETIME(), Equipo = @e
WHEN NOT MATCHED THEN INSERT (Id, Version, ActualizadaUtc, Equipo)
     VALUES (1, @v, SYSUTCDATETIME(), @e);", cn))
            {
                cmd.Parameters.AddWithValue("@v", version);
                cmd.Parameters.AddWithValue("@e", Environment.MachineName);
                cmd.ExecuteNonQuery();
            }
        }

        private static object Escalar(SqlConnection cn, string sql)
        {
            using (var cmd = new SqlCommand(sql, cn))
            {
                // Fixed 60-second timeout for the short metadata queries.
                cmd.CommandTimeout = 60;
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Null, DBNull and anything that does not parse as an invariant integer become 0; for
        /// example "13" gives 13 and "13.0" gives 0.
        /// </summary>
        private static int ConvertirEntero(object valor)
        {
            if (valor == null || valor == DBNull.Value) return 0;
            int n;
            return int.TryParse(Convert.ToString(valor, CultureInfo.InvariantCulture),
                NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? n : 0;
        }

        /// <summary>-1 si a es menor que b, 0 si son iguales, 1 si es mayor. Ignora lo que no sea version.</summary>
        internal static int CompararVersiones(string a, string b)
        {
            int[] va = ParsearVersion(a);
            int[] vb = ParsearVersion(b);
            for (int i = 0; i < 4; i++)
            {
                if (va[i] != vb[i]) return va[i].CompareTo(vb[i]);
            }
            return 0;
        }

        private static int[] ParsearVersion(string texto)
        {
            var partes = new int[4];
            if (string.IsNullOrWhiteSpace(texto)) return partes;
            string[] trozos = texto.Trim().Split('.');
            for (int i = 0; i < 4 && i < trozos.Length; i++)
            {
                int n;
                // A part that is not a plain integer, such as "0-beta", counts as 0.
                partes[i] = int.TryParse(trozos[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? n : 0;
            }
            return partes;
        }

        private static string Sha256Archivo(string ruta)
        {
            using (var sha = SHA256.Create())
            using (var stream = File.OpenRead(ruta))
            {
                // Lowercase hex without dashes, 64 characters, the same form the index hashes are
                // lowercased to.
                return BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", string.Empty).ToLowerInvariant();
            }
        }

        private static void Diagnostico(string mensaje)
        {
            // El visor de eventos es de administradores: la estructura tiene que poder
            // dejar rastro sin pedirle elevacion a quien abre el programa.
            try
            {
                // One file per local date; only IO and access errors are swallowed, so other
                // exceptions still propagate from here.
                string carpeta = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Bradaren", NombreCarpeta);
                Directory.CreateDirectory(carpeta);
                string archivo = Path.Combine(carpeta, "esquema-" + DateTime.Now.ToString("yyyyMMdd") + ".log");
                File.AppendAllText(archivo,
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "  " + mensaje + Environment.NewLine,
                    Encoding.UTF8);
            }
            catch (System.IO.IOException) { /* el log nunca debe tumbar la aplicacion */ }
            catch (System.UnauthorizedAccessException) { /* el log nunca debe tumbar la aplicacion */ }
        }

        /// <summary>
        /// One entry per file in the index: Relativa is the backslash path used as ledger key and
        /// in messages, Completa is the full path that is read and hashed, and Orden is the sort
        /// key.
        /// </summary>
        private sealed class ArchivoEsquema
        {
            public string Relativa;
            public string Completa;
            public int Orden;
            public bool EsMigracion;
        }
    }
}
