/*
 * Resolves a SQL Server connection for a Windows Forms application and runs SQL against it. The
 * parameterless constructor looks up settings once per process, first in Windows Credential
 * Manager and then in an encoded file under the user's Documents folder. It caches the resulting
 * connection strings in static fields that every query method reads. Many query methods either run
 * their SQL at once or pass it to SqlBatchBuffer, depending on batch mode, the values read from
 * solonumeral and the static counter Auxx. A thread-static connection and transaction set by
 * EstablecerAmbiente let ActualizarTablaTransaccion join an outer transaction until
 * LimpiarAmbiente clears them.
 */
using CredentialManagement;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace DBAccess
{
    /// <summary>
    /// Connection settings live in two tiers. The connection strings are static and shared by every
    /// instance in the process. The server, database, user, password and authentication fields are
    /// per instance, and only the instance whose constructor actually performed the lookup fills
    /// them.
    /// </summary>
    public class DBDatos
    {
        /// <summary>
        /// Name of the subfolder under the user's Documents folder that holds the legacy connection
        /// file and CredentialTargetName.txt. CambiarConexionPorAlias and GuardarFeedbackXmlDB
        /// write the same folder name as a literal, so a change here must be mirrored there.
        /// </summary>
        string Carpeta = "Bradaren";
        /// <summary>
        /// Static backing field for vnombrebasededatos. Every successful connection build copies
        /// the database name here, so it holds the last configuration loaded in the process rather
        /// than a per-instance value.
        /// </summary>
        static string pvnombrebasededatos;
        /// <summary>
        /// Per-instance settings read from Credential Manager or the legacy file. When the
        /// constructor finds pCnStr already cached it returns before loading anything, so on later
        /// instances these fields stay null and the public properties report nothing.
        /// </summary>
        string pservidor;
        string pnombrebasededatos;
        string pusuario;
        string pclave;
        /// <summary>
        /// Holds the authentication flag. "N", in any case, makes ConstruirCadenas use the SQL
        /// login in pusuario and pclave; any other value, including an empty one, selects
        /// integrated Windows security.
        /// </summary>
        string pautenticacionwindows;
        /// <summary>
        /// Parameters named descripciondetalle in the RegistroTabla_* methods shadow this field, so
        /// those methods never read it.
        /// </summary>
        public string descripciondetalle;
        //Diagnóstico: targets intentados en última ubicación para pop-ups descriptivos
        private string _diagTargetsIntentados = "";
        /// <summary>
        /// Process-wide counter that gates execution. While it is 0, ActualizarTabla seeds it from
        /// the code solonumeral reports. Any value above 9000 makes DatosTablaDS, DatosTablaAsync
        /// and ActualizarTabla accumulate SQL instead of executing it.
        /// RegistroTabla_PruebaConexion, RegistroTabla_Async and RegistroTabla_2Async reset it to 0
        /// when they run their primary statement.
        /// </summary>
        static int Auxx = 0;
        static int AcumulaBuffer = 0;
        /// <summary>
        /// Active connection string, shared by every instance and read directly by the query
        /// methods. A null or empty value means no configuration has loaded, and it makes the next
        /// parameterless constructor retry the lookup.
        /// </summary>
        static string pCnStr;
        /// <summary>
        /// Same connection as pCnStr but with a 5-second connect timeout.
        /// RegistroTabla_PruebaConexion runs its secondary statement through it.
        /// ObtenerCadenaConexionConTimeout prefers it over pCnStr when no base string is given.
        /// </summary>
        static string pCnStr_pr;
        /// <summary>
        /// Default name of the legacy encoded connection file inside the Carpeta folder. It applies
        /// unless the app setting named by ClaveArchivoConexionLegacy overrides it.
        /// </summary>
        private const string ArchivoConexionLegacyPredeterminado = "lemalheurdel'amour.txt";
        /// <summary>
        /// Key in appSettings. When it holds a value, UbicacionDeServidor skips Credential Manager
        /// and reads only the named legacy file, which must be a bare .txt file name.
        /// </summary>
        private const string ClaveArchivoConexionLegacy = "DBAccessLegacyConnectionFile";

        // ---------- Transacción Ambiente ----------
        // Permite participar en una transacción externa.
        // Cuando se establece el ambiente (cn + tx), ActualizarTablaTransaccion
        // usa esta conexión/transacción.
        [ThreadStatic]
        private static SqlConnection _ambientCn;
        /// <summary>
        /// Both ambient fields are per thread. A connection and transaction set on one thread are
        /// invisible on another, and a pooled thread keeps its values until LimpiarAmbiente runs on
        /// that same thread.
        /// </summary>
        [ThreadStatic]
        private static SqlTransaction _ambientTx;
        /// <summary>
        /// Static database-name property. ConstruirCadenas and AplicarCadenaRemota assign it, and
        /// UbicacionDeServidorOLD compares it with the instance name to decide whether to rebuild
        /// pCnStr.
        /// </summary>
        public static string vnombrebasededatos
        {
            get { return pvnombrebasededatos; }
            set { pvnombrebasededatos = value; }
        }
        public string servidor
        {
            get { return pservidor; }
            set { pservidor = value; }
        }
        public string nombrebasededatos
        {
            get { return pnombrebasededatos; }
            set { pnombrebasededatos = value; }
        }
        public string usuario
        {
            get { return pusuario; }
            set { pusuario = value; }
        }
        public string clave
        {
            get { return pclave; }
            set { pclave = value; }
        }
        public string autenticacionwindows
        {
            get { return pautenticacionwindows; }
            set { pautenticacionwindows = value; }
        }

        /// <summary>
        /// Private static wrappers over pCnStr and pCnStr_pr. ConstruirCadenas writes through them
        /// while other methods touch the fields directly, so both paths change the same shared
        /// state.
        /// </summary>
        private static string CnStr
        {
            get { return pCnStr; }
            set { pCnStr = value; }
        }

        private static string CnStr_pr
        {
            get { return pCnStr_pr; }
            set { pCnStr_pr = value; }
        }

        /// <summary>
        /// Every parameterless construction runs the connection lookup, which returns at once when
        /// pCnStr is already cached. A failed lookup shows a dialog instead of throwing, so a new
        /// instance can exist without a usable connection.
        /// </summary>
        public DBDatos()
        {
            UbicacionDeServidor();
        }

        /// <summary>
        /// Clears the cached pCnStr without loading anything, and the argument is ignored.
        /// pCnStr_pr and the database name keep their values. The next parameterless construction
        /// then performs a full lookup again.
        /// </summary>
        public DBDatos(int Uno)
        {
            LimpiarDeServidor();
        }

        /// <summary>
        /// Produces a connection string for log entries. It takes pCnStr, or pCnStr_pr when pCnStr
        /// is empty, and replaces any password with three asterisks. If neither string is set the
        /// result is empty, and a string the builder cannot parse yields a fixed placeholder.
        /// </summary>
        internal static string CadenaActivaSanitizada()
        {
            string cs = !string.IsNullOrEmpty(pCnStr) ? pCnStr : pCnStr_pr;
            if (string.IsNullOrEmpty(cs)) return "";

            try
            {
                // Passing through the builder rewrites the keywords in the builder's own spelling,
                // so the logged text can differ in casing and naming from the stored string.
                var csb = new SqlConnectionStringBuilder(cs);
                if (!string.IsNullOrEmpty(csb.Password))
                {
                    // No exponemos la password en logs.
                    csb.Password = "***";
                }
                return csb.ConnectionString;
            }
            catch
            {
                // Any parse failure returns the placeholder, so building a log line does not throw
                // from here.
                return "(no parseable)";
            }
        }

        /// <summary>
        /// Returns a connection string with the given connect timeout. An empty base falls back to
        /// pCnStr_pr, then to pCnStr, and the result is empty if both are empty. A timeout of zero
        /// or below becomes 2 seconds. Example: base "Data Source=s;Initial Catalog=d" with 0
        /// becomes the same string plus Connect Timeout=2.
        /// </summary>
        private string ObtenerCadenaConexionConTimeout(string cadenaConexionBase, int segundosTimeout)
        {
            string baseCS = cadenaConexionBase;
            if (string.IsNullOrWhiteSpace(baseCS))
            {
                baseCS = !string.IsNullOrWhiteSpace(pCnStr_pr) ? pCnStr_pr : pCnStr;
            }

            if (string.IsNullOrWhiteSpace(baseCS))
            {
                return "";
            }

            int timeout = segundosTimeout > 0 ? segundosTimeout : 2;

            try
            {
                var builder = new SqlConnectionStringBuilder(baseCS);
                builder.ConnectTimeout = timeout;
                return builder.ConnectionString;
            }
            catch
            {
                // When the builder rejects the base string, the timeout is appended as text
                // instead. For example, "abc;" with 3 seconds becomes "abc;Connect Timeout=3",
                // which can still fail later when a connection is created from it.
                return baseCS.TrimEnd(';') + ";Connect Timeout=" + timeout;
            }
        }

        /// <summary>
        /// Maps a connection failure to a Spanish message for end users. A missing configuration is
        /// reported before anything else. For a SqlException the checks run in order: timeout,
        /// unreachable server, failed login, unavailable database. Each is matched by error number
        /// or by English or Spanish message text, so an error matching two groups gets the first.
        /// Any other exception gets the generic message.
        /// </summary>
        private string ObtenerMensajeAmigableConexion(Exception ex)
        {
            if (string.IsNullOrWhiteSpace(pCnStr) && string.IsNullOrWhiteSpace(pCnStr_pr))
            {
                return "No hay una configuracion de conexion valida. Revise los datos del servidor.";
            }

            string mensaje = ex != null ? (ex.Message ?? "") : "";
            // Lower-casing once lets every Contains check below compare against lowercase
            // fragments.
            string mensajeNormalizado = mensaje.ToLowerInvariant();

            if (ex is SqlException sqlEx)
            {
                // Number -2 is how SqlClient reports a client-side timeout. Testing it first means
                // a timeout whose text also mentions the network still gets the timeout message.
                if (sqlEx.Number == -2 || mensajeNormalizado.Contains("timeout") || mensajeNormalizado.Contains("tiempo de espera"))
                {
                    return "La conexion con el servidor tardo demasiado en responder. Revise la red o la disponibilidad del servidor.";
                }

                // Numbers 53 and 11001, together with the listed message fragments, cover a server
                // that cannot be found or reached.
                if (sqlEx.Number == 53 || sqlEx.Number == 11001 || mensajeNormalizado.Contains("host desconocido") ||
                    mensajeNormalizado.Contains("no se encontro el servidor") || mensajeNormalizado.Contains("server was not found") ||
                    mensajeNormalizado.Contains("network-related") || mensajeNormalizado.Contains("instance-specific"))
                {
                    return "No fue posible conectarse al servidor de base de datos. Revise la red, el nombre del servidor o la instancia configurada.";
                }

                // 18456 is the SQL Server login-failure error, and it is also matched through
                // English and Spanish message text.
                if (sqlEx.Number == 18456 || mensajeNormalizado.Contains("login failed") || mensajeNormalizado.Contains("inicio de sesion") ||
                    mensajeNormalizado.Contains("iniciar sesion"))
                {
                    return "No fue posible iniciar sesion en el servidor de base de datos. Revise el usuario y la clave configurados.";
                }

                // 4060 is raised when the requested database cannot be opened for this login.
                if (sqlEx.Number == 4060 || mensajeNormalizado.Contains("cannot open database") || mensajeNormalizado.Contains("no se puede abrir la base de datos"))
                {
                    return "No fue posible abrir la base de datos configurada. Revise el nombre de la base o los permisos de acceso.";
                }
            }

            return "No fue posible conectarse al servidor de base de datos. Revise la configuracion de conexion o la disponibilidad de la red.";
        }

        /// <summary>
        /// Opens a connection from the active configuration with a short timeout and runs one
        /// scalar query, returning true on success. On failure it logs the error with the sanitized
        /// connection string and fills both outputs: a friendly message for the user and raw text
        /// for diagnostics. The query's value is discarded; only whether it ran matters.
        /// </summary>
        public bool ProbarConexionInicialRapida(string consulta, int segundosTimeout, out string mensajeUsuario, out string detalleTecnico)
        {
            mensajeUsuario = "";
            detalleTecnico = "";

            try
            {
                // Passing an empty base makes the helper pick pCnStr_pr first, so the probe tests
                // the cached configuration rather than one supplied by the caller.
                string cadenaConTimeout = ObtenerCadenaConexionConTimeout("", segundosTimeout);

                if (string.IsNullOrWhiteSpace(cadenaConTimeout))
                {
                    mensajeUsuario = "No hay una configuracion de conexion valida. Revise los datos del servidor.";
                    detalleTecnico = "Cadena de conexion vacia.";
                    return false;
                }

                // With no query given, a trivial SELECT that returns one row proves both the login
                // and database access without touching any table.
                string sql = string.IsNullOrWhiteSpace(consulta) ? "SELECT TOP 1 1" : consulta;
                using (SqlConnection cn = new SqlConnection(cadenaConTimeout))
                using (SqlCommand cmd = new SqlCommand(sql, cn))
                {
                    // The same value bounds both connecting and running the query, and zero or
                    // less becomes 2 here just as in the connection helper. A 3-second argument
                    // therefore allows up to about 3 seconds for each step.
                    cmd.CommandTimeout = segundosTimeout > 0 ? segundosTimeout : 2;
                    cn.Open();
                    cmd.ExecuteScalar();
                }

                return true;
            }
            catch (SqlException sqlEx)
            {
                Logger.LogSql("ProbarConexionInicialRapida", sqlEx, consulta, CadenaActivaSanitizada());
                detalleTecnico = sqlEx.Message;
                mensajeUsuario = ObtenerMensajeAmigableConexion(sqlEx);
                return false;
            }
            catch (Exception ex)
            {
                Logger.LogSql("ProbarConexionInicialRapida (general)", ex, consulta, CadenaActivaSanitizada());
                // For non-SQL failures, such as a connection string SqlConnection rejects, the
                // detail is the full ToString with stack trace. A SqlException keeps only its
                // message.
                detalleTecnico = ex.ToString();
                mensajeUsuario = ObtenerMensajeAmigableConexion(ex);
                return false;
            }
        }

        /// <summary>
        /// Undoes Encriptar by mapping each substitute sequence back to its Base64 character,
        /// Base64-decoding, and reading the bytes as UTF-16. Input that is not valid Base64 after
        /// the replacements throws FormatException to the caller. An empty string decodes to an
        /// empty result.
        /// </summary>
        private static string DesEncriptar(string _cadenaAdesencriptar)
        {
            string result = string.Empty;
            byte[] decryted = Convert.FromBase64String(
                _cadenaAdesencriptar
                    .Replace("&", "B")
                    .Replace("!$", "N")
                    .Replace("~?", "w")
                    .Replace("·", "A")
                    .Replace("(", "n")
                    .Replace("#", "Q")
                    .Replace(")", "4")
                    .Replace("º", "N")
                    .Replace("¿", "M"));
            result = Encoding.Unicode.GetString(decryted);
            return result;
        }

        /// <summary>
        /// Encodes a string as UTF-16, converts it to Base64 and swaps several Base64 characters
        /// for substitute sequences, producing the line format the legacy connection file holds.
        /// The substitutes lie outside the Base64 alphabet, so they never collide with the
        /// characters that remain, and DesEncriptar can map them back.
        /// </summary>
        public string Encriptar(string _cadenaAencriptar)
        {
            string result = string.Empty;
            string enc = Convert.ToBase64String(Encoding.Unicode.GetBytes(_cadenaAencriptar));
            result = enc
                .Replace("B", "&")
                .Replace("N", "!$")
                .Replace("w", "~?")
                .Replace("A", "·")
                .Replace("n", "(")
                .Replace("Q", "#")
                .Replace("4", ")")
                .Replace("N", "º")
                .Replace("M", "¿");
            return result;
        }

        /// <summary>
        /// Only pCnStr is cleared, which is enough to make the next lookup in UbicacionDeServidor
        /// run in full.
        /// </summary>
        private void LimpiarDeServidor()
        {
            pCnStr = "";
        }

        /// <summary>
        /// Installs a connection string received from ConfigRemoto. It records the database name
        /// from Initial Catalog, forces Encrypt and TrustServerCertificate, and sets a 5-second
        /// connect timeout. pCnStr_pr is left as it was. If the builder cannot parse the string,
        /// the same options are appended as text.
        /// </summary>
        private void AplicarCadenaRemota(string cnStr)
        {
            pCnStr = cnStr;
            try
            {
                var b = new SqlConnectionStringBuilder(cnStr);
                pnombrebasededatos = b.InitialCatalog;
                vnombrebasededatos = pnombrebasededatos;
                b.Encrypt = true;
                b.TrustServerCertificate = true;
                pCnStr = b.ConnectionString;
                // After both builder passes the string carries Encrypt, TrustServerCertificate and
                // Connect Timeout=5 on top of the remote keys.
                pCnStr = new SqlConnectionStringBuilder(pCnStr) { ConnectTimeout = 5 }.ConnectionString;
            }
            catch
            {
                pCnStr = cnStr.TrimEnd(';') + ";Connect Timeout=5;Encrypt=True;TrustServerCertificate=True";
            }
        }

        /// <summary>
        /// Reads the preferred Credential Manager target name from CredentialTargetName.txt in the
        /// Carpeta folder, trimmed. A missing file or any read error yields an empty string, which
        /// ObtenerTargetsCandidatos then drops.
        /// </summary>
        private string ObtenerTargetNamePreferido()
        {
            try
            {
                string carpeta = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                    Carpeta);

                string archivoTarget = Path.Combine(carpeta, "CredentialTargetName.txt");
                if (!File.Exists(archivoTarget))
                    return "";

                return (File.ReadAllText(archivoTarget) ?? "").Trim();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Cambia en caliente la conexión activa a la credencial del alias indicado.
        /// </summary>
        public static bool CambiarConexionPorAlias(string alias, out string mensaje)
        {
            // The switch writes the new target name to CredentialTargetName.txt, clears the static
            // cache and loads again through a fresh instance. Success requires the credential for
            // this exact alias to load; falling through to the default target counts as failure.
            mensaje = "";
            try
            {
                if (string.IsNullOrWhiteSpace(alias))
                {
                    mensaje = "Alias vacío.";
                    return false;
                }

                string aliasLimpio = alias.Trim();
                // An alias such as "Ventas" becomes the fixed prefix plus "Ventas", the same form
                // the default target uses with "Main".
                string targetNameNuevo = "Bradaren.Sql." + aliasLimpio;

                string carpeta = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                    "Bradaren");

                if (!Directory.Exists(carpeta))
                    Directory.CreateDirectory(carpeta);

                // Writing the file first makes the new target the first candidate in
                // ObtenerTargetsCandidatos, for every later lookup in this process and on later
                // runs.
                File.WriteAllText(Path.Combine(carpeta, "CredentialTargetName.txt"), targetNameNuevo);

                // All three statics are cleared so that the probe's constructor does not hit the
                // cache and keep the old connection.
                pCnStr = null;
                pCnStr_pr = null;
                pvnombrebasededatos = null;

                // Constructing the probe already runs the full lookup and can show a warning
                // dialog if nothing is found. The explicit Credential Manager call below repeats
                // the read, even when a legacy file is configured, so its target list can be
                // checked and its fields used.
                var probe = new DBAccess.DBDatos();
                // The target-list comparison rejects a fallback. If the alias target fails and the
                // default target loads, _diagTargetsIntentados holds the alias target, a comma,
                // then the default target. That differs from targetNameNuevo, so false is returned
                // although a credential was found.
                if (!probe.IntentarConexionDesdeCredentialManager()
                    || !string.Equals(probe._diagTargetsIntentados, targetNameNuevo, StringComparison.OrdinalIgnoreCase))
                {
                    mensaje = "No se encontró credencial para el alias: " + aliasLimpio;
                    return false;
                }

                // Rebuilds pCnStr and pCnStr_pr from the probe's fields, replacing whatever its
                // constructor cached.
                probe.ConstruirCadenas();
                mensaje = "Conexión cambiada al alias: " + aliasLimpio;
                return true;
            }
            catch (Exception ex)
            {
                mensaje = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Builds the ordered list of targets to try: the preferred name from the file, then the
        /// fixed default target. Blank names are dropped and duplicates are removed ignoring case,
        /// so a file naming the default target in different casing yields a single entry.
        /// </summary>
        private IEnumerable<string> ObtenerTargetsCandidatos()
        {
            var candidatos = new List<string>();

            string targetPreferido = ObtenerTargetNamePreferido();
            if (!string.IsNullOrWhiteSpace(targetPreferido))
                candidatos.Add(targetPreferido);

            candidatos.Add("Bradaren.Sql.Main");

            return candidatos
                .Where(t => !string.IsNullOrWhiteSpace(t))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        /// <summary>
        /// Tries each candidate target in order and stops at the first generic credential whose
        /// secret parses into a non-empty server and database. It records the targets tried up to
        /// that point in _diagTargetsIntentados for the warning and the alias check. Even on
        /// failure, the per-instance fields keep the last credential it parsed.
        /// </summary>
        private bool IntentarConexionDesdeCredentialManager()
        {
            var targetsIntentados = new List<string>();
            foreach (string targetName in ObtenerTargetsCandidatos())
            {
                targetsIntentados.Add(targetName);
                using (var cred = new Credential())
                {
                    cred.Target = targetName;
                    cred.Type = CredentialType.Generic;

                    if (!cred.Load())
                        continue;

                    if (string.IsNullOrWhiteSpace(cred.Password))
                        continue;

                    // The secret is a semicolon-separated key=value list, for example
                    // servidor=host;baseDatos=db;usuario=u;clave=p;winAuth=N. Splitting on '=' at
                    // most once keeps any '=' inside a value, and entries without '=' are skipped.
                    // Keys are trimmed and matched ignoring case. A key that appears twice makes
                    // ToDictionary throw, and that exception escapes to the caller's catch.
                    var dic = cred.Password
                        .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(x => x.Split(new[] { '=' }, 2))
                        .Where(x => x.Length == 2)
                        .ToDictionary(x => x[0].Trim(), x => x[1].Trim(), StringComparer.OrdinalIgnoreCase);

                    pservidor = dic.TryGetValue("servidor", out var servidorTmp) ? servidorTmp : "";
                    pnombrebasededatos = dic.TryGetValue("baseDatos", out var baseTmp) ? baseTmp : "";
                    pusuario = dic.TryGetValue("usuario", out var userTmp) ? userTmp : "";
                    pclave = dic.TryGetValue("clave", out var claveTmp) ? claveTmp : "";
                    // A missing winAuth defaults to "N", so credentials without that key use SQL
                    // login.
                    pautenticacionwindows = dic.TryGetValue("winAuth", out var winTmp) ? winTmp : "N";

                    // Server and database are the minimum; user and password may be empty. A
                    // credential missing either one is skipped and the next target is tried.
                    if (string.IsNullOrWhiteSpace(pservidor) || string.IsNullOrWhiteSpace(pnombrebasededatos))
                        continue;

                    _diagTargetsIntentados = string.Join(", ", targetsIntentados);
                    return true;
                }
            }

            _diagTargetsIntentados = string.Join(", ", targetsIntentados);
            return false;
        }

        /// <summary>
        /// Chooses the legacy file name and reports whether appSettings set it. An explicit value
        /// must be a bare file name ending in .txt, ignoring case, so "conexion.TXT" passes.
        /// "sub\conexion.txt" fails because Path.GetFileName strips the folder, and "conexion.ini"
        /// fails on its extension; both throw ConfigurationErrorsException.
        /// </summary>
        private static string ObtenerArchivoConexionLegacy(out bool configuradoExplicitamente)
        {
            string configuradoValor = ConfigurationManager.AppSettings[ClaveArchivoConexionLegacy];
            configuradoExplicitamente = !string.IsNullOrWhiteSpace(configuradoValor);
            if (!configuradoExplicitamente)
            {
                return ArchivoConexionLegacyPredeterminado;
            }

            string nombreArchivo = configuradoValor.Trim();
            if (!string.Equals(nombreArchivo, Path.GetFileName(nombreArchivo), StringComparison.Ordinal)
                || !string.Equals(Path.GetExtension(nombreArchivo), ".txt", StringComparison.OrdinalIgnoreCase))
            {
                throw new ConfigurationErrorsException(
                    ClaveArchivoConexionLegacy + " debe contener solamente el nombre de un archivo .txt.");
            }

            return nombreArchivo;
        }

        /// <summary>
        /// Loads five settings from the legacy file, one encoded line each: server, database, user,
        /// password, authentication flag. Missing lines decode as empty strings. It reports success
        /// only when server and database are non-empty, and it creates the Carpeta folder even when
        /// no file exists.
        /// </summary>
        private bool CargarDesdeArchivoLegacy()
        {
            string carpeta = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            carpeta = Path.Combine(carpeta, Carpeta);

            if (!Directory.Exists(carpeta))
                Directory.CreateDirectory(carpeta);

            bool archivoExplicitamenteConfigurado;
            string nombreArchivo = ObtenerArchivoConexionLegacy(out archivoExplicitamenteConfigurado);
            // The file is always looked up inside the Carpeta folder, and the bare-name rule in
            // ObtenerArchivoConexionLegacy stops a configured name from pointing to any other
            // folder.
            string ruta = Path.Combine(carpeta, nombreArchivo);

            if (!File.Exists(ruta))
                return false;

            using (var sr = new StreamReader(ruta))
            {
                // A line that is not valid encoded text makes DesEncriptar throw FormatException,
                // which UbicacionDeServidor turns into an error dialog.
                pservidor = DesEncriptar(sr.ReadLine() ?? "");
                pnombrebasededatos = DesEncriptar(sr.ReadLine() ?? "");
                pusuario = DesEncriptar(sr.ReadLine() ?? "");
                pclave = DesEncriptar(sr.ReadLine() ?? "");
                pautenticacionwindows = DesEncriptar(sr.ReadLine() ?? "");
            }

            return !string.IsNullOrWhiteSpace(pservidor) && !string.IsNullOrWhiteSpace(pnombrebasededatos);
        }

        /// <summary>
        /// Turns the per-instance settings into the two shared connection strings. pCnStr carries
        /// no explicit connect timeout, so SqlClient's 15-second default applies. pCnStr_pr is the
        /// same string with a 5-second timeout. Both request encryption while trusting the server
        /// certificate.
        /// </summary>
        private void ConstruirCadenas()
        {
            var b = new SqlConnectionStringBuilder
            {
                DataSource = pservidor,
                InitialCatalog = pnombrebasededatos,
                Encrypt = true,
                TrustServerCertificate = true
            };

            // Example: winAuth "n" adds User ID and Password, while "Y" sets Integrated
            // Security=True and leaves both out.
            if (string.Equals(pautenticacionwindows, "N", StringComparison.OrdinalIgnoreCase))
            {
                b.UserID = pusuario;
                b.Password = pclave;
            }
            else
            {
                b.IntegratedSecurity = true;
            }

            CnStr = b.ConnectionString;
            CnStr_pr = new SqlConnectionStringBuilder(CnStr) { ConnectTimeout = 5 }.ConnectionString;
            vnombrebasededatos = pnombrebasededatos;
        }

        /// <summary>
        /// Gives the same result as ConstruirCadenas, except that it sets MultipleActiveResultSets
        /// to false explicitly, which is also the builder's default.
        /// </summary>
        private void ConstruirCadenasOLD()
        {
            var b = new SqlConnectionStringBuilder
            {
                DataSource = pservidor,
                InitialCatalog = pnombrebasededatos,
                MultipleActiveResultSets = false,
                Encrypt = true,
                TrustServerCertificate = true
            };
            
            if (string.Equals(pautenticacionwindows, "N", StringComparison.OrdinalIgnoreCase))
            {
                b.UserID = pusuario;
                b.Password = pclave;
            }
            else
            {
                b.IntegratedSecurity = true;
            }

            CnStr = b.ConnectionString;
            CnStr_pr = new SqlConnectionStringBuilder(CnStr) { ConnectTimeout = 5 }.ConnectionString;
            vnombrebasededatos = pnombrebasededatos;
        }

        /// <summary>
        /// Copies the settings just loaded from the legacy file into a generic Credential Manager
        /// entry under the default target. It uses the key=value format that
        /// IntentarConexionDesdeCredentialManager parses and records that target in
        /// CredentialTargetName.txt. It does nothing on two fixed machine names, and it swallows
        /// any failure so loading continues.
        /// </summary>
        private void MigrarLegacyACredentialManager()
        {
            string nombreMaquina = Environment.MachineName;

            var noMigrar = new List<string> { "EQUIPO-DEV-01", "EQUIPO-DEV-02" };
            if (noMigrar.Contains(nombreMaquina))
                return;

            try
            {
                string targetName = "Bradaren.Sql.Main";
                // Values must not contain ';', because the reader splits the secret on ';' before
                // splitting on '='.
                string payload = $"servidor={pservidor};baseDatos={pnombrebasededatos};usuario={pusuario};clave={pclave};winAuth={pautenticacionwindows}";

                using (var cred = new Credential())
                {
                    cred.Target = targetName;
                    cred.Type = CredentialType.Generic;
                    // LocalComputer persistence keeps the entry for this Windows user on this
                    // machine, across logon sessions, without roaming.
                    cred.PersistanceType = PersistanceType.LocalComputer;
                    cred.Username = "Bradaren";
                    cred.Password = payload;
                    cred.Save();
                }

                string carpeta = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                    Carpeta);

                if (!Directory.Exists(carpeta))
                    Directory.CreateDirectory(carpeta);

                // Pointing the preferred target at the default entry means the next lookup finds
                // the migrated credential first.
                File.WriteAllText(Path.Combine(carpeta, "CredentialTargetName.txt"), targetName);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Resolves the process-wide connection. A cached pCnStr ends the work immediately.
        /// Otherwise Credential Manager is tried unless a legacy file is configured explicitly, and
        /// then the legacy file, which on success is migrated and built. If neither yields
        /// settings, a warning lists the targets tried. Any exception becomes an error dialog
        /// rather than escaping the constructor.
        /// </summary>
        private void UbicacionDeServidor()
        {
            try
            {
                // ---- Cache: si ya hay cadena en memoria, no se recarga nada ----
                if (!string.IsNullOrWhiteSpace(pCnStr))
                    return;

                bool archivoLegacyExplicitamenteConfigurado;
                // Called here only for its flag; an invalid configured name throws at this point
                // and ends the lookup with an error dialog.
                ObtenerArchivoConexionLegacy(out archivoLegacyExplicitamenteConfigurado);

                // Prioridad: Credential Manager (target preferido + Main) ->
                //             archivo legacy (lemalheurdel'amour.txt) -> aviso
                if (!archivoLegacyExplicitamenteConfigurado && IntentarConexionDesdeCredentialManager())
                {
                    // Reached only when no legacy file is configured explicitly. With one
                    // configured, Credential Manager is bypassed and the file is read and migrated
                    // on every lookup.
                    ConstruirCadenas();
                    return;
                }

                // Fallback: archivo legacy encriptado; si se carga, se migra al Credential Manager.
                if (CargarDesdeArchivoLegacy())
                {
                    // Migration runs before the strings are built and swallows its own failures,
                    // so a failed write to Credential Manager still leaves a working connection
                    // from the file.
                    MigrarLegacyACredentialManager();
                    ConstruirCadenas();
                    return;
                }

                // No pCnStr is built on this path, so later queries use a null or empty connection
                // string until a lookup succeeds. _diagTargetsIntentados is empty only when no
                // candidate was tried, as when an explicit legacy file bypassed Credential
                // Manager.
                UiAmbient.MostrarAdvertencia(
                    "No se encontró configuración de conexión (Credential Manager ni archivo legacy)." + Environment.NewLine +
                    "Targets intentados: " + (_diagTargetsIntentados == "" ? "(ninguno)" : _diagTargetsIntentados),
                    "Sistemas Administrativos");
            }
            catch (Exception ex)
            {
                UiAmbient.MostrarError("Precaución. " + ex.Message, "Sistemas Administrativos");
            }
        }

        /// <summary>
        /// Older lookup that also consults ConfigRemoto. It first fills only the database name from
        /// the legacy file's second line, then prefers a remote connection string, and finally
        /// builds both strings by concatenation from the legacy file. Failures in the first step
        /// are ignored; any later exception shows a message box.
        /// </summary>
        private void UbicacionDeServidorOLD()
        {
            try
            {
                try
                {
                    if (!string.IsNullOrEmpty(pCnStr))
                        return;

                    // The file is read here only when no database name is known yet; the first
                    // line is skipped and the second decoded.
                    if (string.IsNullOrEmpty(pvnombrebasededatos))
                    {
                        string carpetaTmp = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        carpetaTmp = carpetaTmp + "\\" + Carpeta;
                        if (!Directory.Exists(carpetaTmp))
                        {
                            Directory.CreateDirectory(carpetaTmp);
                        }
                        string saveFilePathTmp = carpetaTmp + "\\" + ArchivoConexionLegacyPredeterminado;
                        if (File.Exists(saveFilePathTmp))
                        {
                            StreamReader srTmp = new StreamReader(saveFilePathTmp);
                            srTmp.ReadLine();
                            pnombrebasededatos = DesEncriptar(srTmp.ReadLine());
                            vnombrebasededatos = pnombrebasededatos;
                            srTmp.Close();
                        }
                    }
                }
                catch
                {
                }

                // A remote configuration wins over the local file. AplicarCadenaRemota installs it
                // and sets the database name.
                if (ConfigRemoto.EstaConfigurado(Carpeta))
                {
                    string cnRemota = ConfigRemoto.ObtenerConexion(Carpeta, new Func<string, string>(DesEncriptar));
                    if (!string.IsNullOrEmpty(cnRemota))
                    {
                        AplicarCadenaRemota(cnRemota);
                        return;
                    }
                }

                // At this point pCnStr is null or empty. Null, as on a first load, enters this
                // block, while an empty value left by DBDatos(int) skips it and falls to the
                // rebuild below.
                if (pCnStr == null)
                {
                    string carpetaIni = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    carpetaIni = carpetaIni + "\\" + Carpeta;
                    if (!Directory.Exists(carpetaIni))
                    {
                        Directory.CreateDirectory(carpetaIni);
                    }
                    string saveFilePathIni = carpetaIni + "\\" + ArchivoConexionLegacyPredeterminado;
                    if (File.Exists(saveFilePathIni))
                    {
                        StreamReader srIni = new StreamReader(saveFilePathIni);
                        pservidor = DesEncriptar(srIni.ReadLine());
                        pnombrebasededatos = DesEncriptar(srIni.ReadLine());
                        pusuario = DesEncriptar(srIni.ReadLine());
                        pclave = DesEncriptar(srIni.ReadLine());
                        pautenticacionwindows = DesEncriptar(srIni.ReadLine());
                        srIni.Close();
                    }
                    // Authentication here is chosen by an exact, case-sensitive comparison with
                    // "N", unlike the case-insensitive test in ConstruirCadenas.
                    if (pautenticacionwindows == "N")
                    {
                        pCnStr = "Data Source=" + pservidor + ";Initial Catalog=" + pnombrebasededatos + ";User Id=" + pusuario + " ;Password=" + pclave + ";Encrypt=True;TrustServerCertificate=True";
                    }
                    else
                    {
                        pCnStr = "Data Source=" + pservidor + ";Initial Catalog=" + pnombrebasededatos + ";Integrated Security=True;Encrypt=True;TrustServerCertificate=True";
                    }
                    if (pautenticacionwindows == "N")
                    {
                        pCnStr_pr = "Data Source=" + pservidor + ";Initial Catalog=" + pnombrebasededatos + ";User Id=" + pusuario + " ;Password=" + pclave + ";Connect Timeout=5;Encrypt=True;TrustServerCertificate=True";
                    }
                    else
                    {
                        pCnStr_pr = "Data Source=" + pservidor + ";Initial Catalog=" + pnombrebasededatos + ";Integrated Security=True;Encrypt=True;TrustServerCertificate=True";
                    }
                    vnombrebasededatos = pnombrebasededatos;
                    return;
                }

                string carpeta = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                carpeta = carpeta + "\\" + Carpeta;
                if (!Directory.Exists(carpeta))
                {
                    Directory.CreateDirectory(carpeta);
                }
                string saveFilePath2 = carpeta + "\\" + ArchivoConexionLegacyPredeterminado;
                if (File.Exists(saveFilePath2))
                {
                    StreamReader sr = new StreamReader(saveFilePath2);
                    pservidor = DesEncriptar(sr.ReadLine());
                    pnombrebasededatos = DesEncriptar(sr.ReadLine());
                    pusuario = DesEncriptar(sr.ReadLine());
                    pclave = DesEncriptar(sr.ReadLine());
                    pautenticacionwindows = DesEncriptar(sr.ReadLine());
                    sr.Close();
                }
                // The rebuild runs only when the static database name differs from this
                // instance's. The string built here carries no Encrypt or TrustServerCertificate
                // options, and pCnStr_pr is not rebuilt.
                if (vnombrebasededatos != nombrebasededatos)
                {
                    if (pautenticacionwindows == "N")
                    {
                        pCnStr = "Data Source=" + pservidor + ";Initial Catalog=" + pnombrebasededatos + ";User Id=" + pusuario + " ;Password=" + pclave;
                    }
                    else
                    {
                        pCnStr = "Data Source=" + pservidor + ";Initial Catalog=" + pnombrebasededatos + ";Integrated Security=True";
                    }
                    vnombrebasededatos = pnombrebasededatos;
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Precaución. " + ex.Message, "Sistemas Administrativos", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        #region Legacy de Actualizacion/LIneas/Batch/ModoSP.sql File
        /// <summary>
        /// Runs a SQL script file against the active connection, batch by batch. The
        /// connectionString argument is overwritten with pCnStr, so the value passed in has no
        /// effect. Batches run in order on one open connection with no wrapping transaction, so
        /// when one fails the earlier ones stay applied. The method then shows a warning with the
        /// error line and the first 100 characters of the batch and returns false.
        /// </summary>
        public bool runSqlScriptFile(string pathStoreProceduresFile, string connectionString)
        {
            try
            {
                // Only one source of truth for the sqlserver connection
                connectionString = pCnStr;

                // Each batch needs to be sent to the server one by one because ad-hoc sql will 
                // yield problems with GO keyword not being valid in sqlserver
                // "GO is not a valid t-sql command, it is a client command like ISQL"
                IEnumerable<string> sqlbatchs = Regex.Split(
                   File.ReadAllText(pathStoreProceduresFile),
                   @"^\s*GO\s*$",
                    RegexOptions.IgnoreCase | RegexOptions.Multiline);

                using (SqlConnection cn = new SqlConnection(connectionString))
                {
                    cn.Open();

                    foreach (string batch in sqlbatchs)
                    {
                        // Empty pieces, such as the text after a trailing GO, are skipped instead
                        // of being sent.
                        if (batch.Trim() != "")
                            using (SqlCommand cmd = new SqlCommand(batch, cn))
                            {
                                try
                                {
                                    cmd.ExecuteNonQuery();
                                }
                                catch (SqlException ex)
                                {
                                    string spError = batch.Length > 100 ? batch.Substring(0, 100) + " ...\n..." : batch;
                                    MessageBox.Show($"Please check the SqlServer script.\nFile: {pathStoreProceduresFile} \nLine: {ex.LineNumber} \nError: {ex.Message} \nSQL Command: \n{spError}", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    return false;
                                }
                            }
                    }
                    cn.Close();
                }
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show($"{ex.Message}", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

        }


        /// <summary>
        /// Executes a command inside a transaction on an already open connection and then rolls it
        /// back, so the command's errors surface without any change being kept. The caller must
        /// have opened cn and bound cmdReal to it. If ExecuteNonQuery throws, disposing the
        /// uncommitted transaction rolls it back and the exception propagates.
        /// </summary>
        public static void ProbarSinGuardar(SqlConnection cn, SqlCommand cmdReal)
        {
            using (var tran = cn.BeginTransaction())
            {
                cmdReal.Transaction = tran;

                cmdReal.ExecuteNonQuery();   // se ejecuta SP dentro de la tx

                tran.Rollback();             // NO GUARDA NADA
            }
        }

        // ---------- Batch SQL: delegado a SqlBatchBuffer ----------
        public static DataSet EjecutarBatchCompleto()
        {
            // Runs every statement accumulated in SqlBatchBuffer against the active connection
            // string and returns the buffer's results.
            return SqlBatchBuffer.EjecutarBatch(pCnStr);
        }

        public static void IniciarBatch()
        {
            // Starts batch mode. Afterwards DatosTabla and RegistroTabla append their SQL to the
            // buffer and return null instead of querying.
            SqlBatchBuffer.IniciarBatch();
        }

        /// <summary>
        /// Reports SqlBatchBuffer's batch-mode state without changing it.
        /// </summary>
        public static bool EstaAcumulando => SqlBatchBuffer.EstaAcumulando;

        #endregion
        /// <summary>
        /// Runs a stored procedure and returns all its result sets, with a 60-second command
        /// timeout; the adapter opens and closes the connection itself. Errors are logged and shown
        /// in a dialog, and the DataSet, possibly empty, is still returned. Callers therefore
        /// cannot tell a failure from an empty result by the return value.
        /// </summary>
        public DataSet EjecutarSP(string spName, params SqlParameter[] parametros)
        {
            DataSet DS = new DataSet();

            try
            {
                using (SqlConnection cn = new SqlConnection(pCnStr))
                using (SqlCommand cmd = new SqlCommand(spName, cn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandTimeout = 60;

                    // Calling without parameters yields an empty array, and an explicit null adds
                    // none; either way the procedure runs with no parameters.
                    if (parametros != null)
                    {
                        foreach (SqlParameter p in parametros)
                            cmd.Parameters.Add(p);
                    }

                    using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                    {
                        da.Fill(DS);
                    }
                }
            }
            catch (SqlException ex)
            {
                Logger.Log("SQL Error", ex,
                    $"SP: {spName}\r\nErrorCode: {ex.ErrorCode}\r\nNumber: {ex.Number}");

                UiAmbient.MostrarError($"Error: {ex.ErrorCode}, {ex.Message}", "SQL Error");
            }
            catch (Exception ex)
            {
                Logger.Log("General Error", ex);
                UiAmbient.MostrarError(ex.ToString(), "General Error");
            }

            return DS;
        }

        /// <summary>
        /// Execute a parameterized SQL query (INSERT/UPDATE/DELETE/SELECT) using SqlParameter.
        /// Returns rows affected. Use instead of DatosTabla(string) when SQL contains string user-data.
        /// </summary>
        public int EjecutarSqlParametrizado(string sql, params SqlParameter[] parametros)
        {
            // Rows affected follow ExecuteNonQuery rules, so a SELECT or a batch under SET NOCOUNT
            // ON returns -1. Errors are logged, with the SQL text for a SqlException, and rethrown
            // unchanged to the caller.
            try
            {
                using (SqlConnection cn = new SqlConnection(pCnStr))
                using (SqlCommand cmd = new SqlCommand(sql, cn))
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandTimeout = 30;
                    if (parametros != null)
                    {
                        foreach (SqlParameter p in parametros)
                            cmd.Parameters.Add(p);
                    }
                    cn.Open();
                    return cmd.ExecuteNonQuery();
                }
            }
            catch (SqlException ex)
            {
                Logger.Log("SQL Error", ex,
                    $"SQL: {sql}\r\nErrorCode: {ex.ErrorCode}\r\nNumber: {ex.Number}");
                throw;
            }
            catch (Exception ex)
            {
                Logger.Log("General Error", ex);
                throw;
            }
        }

        /// <summary>
        /// Like EjecutarSP, but returns only the first result set as a DataTable. After an error,
        /// which is logged and shown, it returns null, so a null check tells failure apart from an
        /// empty table.
        /// </summary>
        public DataTable EjecutarSPTabla(string spName, params SqlParameter[] parametros)
        {
            try
            {
                using (SqlConnection cn = new SqlConnection(pCnStr))
                using (SqlCommand cmd = new SqlCommand(spName, cn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandTimeout = 60;

                    if (parametros != null)
                    {
                        foreach (SqlParameter p in parametros)
                            cmd.Parameters.Add(p);
                    }

                    // The adapter leaves an already open connection open during Fill, and the
                    // using block closes it afterwards.
                    cn.Open();

                    using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                    {
                        DataTable dt = new DataTable();
                        da.Fill(dt);
                        return dt;
                    }
                }
            }
            catch (SqlException ex)
            {
                Logger.Log("SQL Error", ex,
                    $"SP: {spName}\r\nErrorCode: {ex.ErrorCode}\r\nNumber: {ex.Number}");

                UiAmbient.MostrarError($"Error: {ex.ErrorCode}, {ex.Message}", "SQL Error");
            }
            catch (Exception ex)
            {
                Logger.Log("General Error", ex);
                UiAmbient.MostrarError(ex.ToString(), "General Error");
            }

            return null;
        }

        /// <summary>
        /// Ejecuta un SP y propaga cualquier SqlException al caller sin mostrar MessageBox.
        /// Usar cuando el caller necesita catchar el error y mostrar uno ya traducido.
        /// </summary>
        public DataTable EjecutarSPTablaPropagaError(string spName, SqlParameter[] parametros = null, int timeoutSegundos = 60)
        {
            // There is no catch here: connection and SQL errors reach the caller without being
            // logged, while the using blocks still dispose the connection and command.
            using (SqlConnection cn = new SqlConnection(pCnStr))
            using (SqlCommand cmd = new SqlCommand(spName, cn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = timeoutSegundos;

                if (parametros != null)
                {
                    foreach (SqlParameter p in parametros)
                        cmd.Parameters.Add(p);
                }

                cn.Open();

                using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                {
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    return dt;
                }
            }
        }

        /// <summary>
        /// DataSet counterpart of EjecutarSPTablaPropagaError: every result set is loaded, and any
        /// exception goes to the caller without logging.
        /// </summary>
        public DataSet EjecutarSPDataSetPropagaError(string spName, SqlParameter[] parametros = null, int timeoutSegundos = 60)
        {
            DataSet DS = new DataSet();

            using (SqlConnection cn = new SqlConnection(pCnStr))
            using (SqlCommand cmd = new SqlCommand(spName, cn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = timeoutSegundos;

                if (parametros != null)
                {
                    foreach (SqlParameter p in parametros)
                        cmd.Parameters.Add(p);
                }

                cn.Open();

                using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                    da.Fill(DS);
            }

            return DS;
        }

        /// <summary>
        /// Runs an ad-hoc SQL string and returns its first result set. In batch mode it only
        /// appends the SQL and returns null, the same value it returns after an error, so a caller
        /// in batch mode gets null for every query. Errors are logged with the SQL and a sanitized
        /// connection string, then shown.
        /// </summary>
        public DataTable DatosTabla(string Cm)
        {
            DataTable DTabla = null;
            try
            {
                // Modo batch: acumular SQL sin ejecutar
                if (SqlBatchBuffer.EstaAcumulando)
                {
                    SqlBatchBuffer.Append(Cm);
                    return null;
                }

                using (SqlConnection cnSQL = new SqlConnection(pCnStr))
                using (SqlDataAdapter SQLDA = new SqlDataAdapter(Cm, cnSQL))
                {
                    DataSet DS = new DataSet();
                    SQLDA.Fill(DS);
                    // A statement that returns no result set, such as a plain UPDATE, leaves the
                    // DataSet without tables. This index then throws and the general catch reports
                    // it.
                    DTabla = DS.Tables[0];
                }
            }
            catch (SqlException Ex)
            {
                Logger.LogSql("DatosTabla", Ex, Cm, CadenaActivaSanitizada());
                UiAmbient.MostrarError("Error:" + Ex.ErrorCode.ToString() + ",  " + Ex.Message, "SQL Error");
            }
            catch (Exception Ex)
            {
                Logger.LogSql("DatosTabla (general)", Ex, Cm, CadenaActivaSanitizada());
                UiAmbient.MostrarError(Ex.ToString(), " General Error");
            }
            return DTabla;
        }

        /// <summary>
        /// Execute a parameterized SQL query and return results.
        /// Use instead of DatosTabla(string) when the SQL contains string user-data.
        /// </summary>
        public DataTable DatosTablaParametrizada(string sql, params SqlParameter[] parametros)
        {
            // Parameterized query with a 60-second timeout; the adapter opens and closes the
            // connection. Unlike DatosTabla, failures are logged with the SQL and the sanitized
            // connection string and then rethrown, not shown in a dialog.
            try
            {
                using (SqlConnection cn = new SqlConnection(pCnStr))
                using (SqlCommand cmd = new SqlCommand(sql, cn))
                using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                {
                    // Setting the command properties inside the using blocks works because the
                    // adapter reads them only when Fill runs.
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandTimeout = 60;
                    if (parametros != null)
                    {
                        foreach (SqlParameter p in parametros)
                            cmd.Parameters.Add(p);
                    }
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    return dt;
                }
            }
            catch (SqlException ex)
            {
                Logger.LogSql("DatosTablaParametrizada", ex, sql, CadenaActivaSanitizada());
                throw;
            }
            catch (Exception ex)
            {
                Logger.LogSql("DatosTablaParametrizada (general)", ex, sql, CadenaActivaSanitizada());
                throw;
            }
        }

        /// <summary>
        /// Runs a query and returns all result sets, or defers it to SqlBatchBuffer. Codes 119, 120
        /// and 122, or Auxx above 9000, always defer. Otherwise a code of 0, or a first SQL longer
        /// than six characters, runs the query now, and anything else defers. Deferred and failed
        /// calls both return null.
        /// </summary>
        public DataSet DatosTablaDS(string Cm)
        {
            try
            {
                solonumeral laConsulta = new solonumeral();
                string soloNumerales;
                string primeraSQL;
                string segundaSQL;
                // L_soloNumeral fills the code and the two SQL strings from solonumeral's own
                // state. Cm takes no part in deciding whether it runs.
                laConsulta.L_soloNumeral(out soloNumerales, out primeraSQL, out segundaSQL);
                try
                {
                    // A missing code becomes "0", which sends the query straight to the server
                    // unless Auxx is above 9000.
                    if (soloNumerales == null) soloNumerales = "0";
                }
                catch
                {
                    soloNumerales = "0";
                }
                if (soloNumerales == "119" || soloNumerales == "120" || soloNumerales == "122")
                { Acumula("", Cm); return null; }
                if (Auxx > 9000)
                {
                    Acumula("", Cm); return null;
                }

                // Convert.ToInt32 throws FormatException for a non-numeric code, and the general
                // catch reports it. Example: code "5" with first SQL "x" (one character) defers,
                // while code "5" with first SQL "select 1" (eight characters) runs.
                if (Convert.ToInt32(soloNumerales) == 0 || primeraSQL.Length > 6)
                {
                    using (SqlConnection cnSQL = new SqlConnection(pCnStr))
                    using (SqlDataAdapter SQLDA = new SqlDataAdapter(Cm, cnSQL))
                    {
                        DataSet DS = new DataSet();
                        SQLDA.Fill(DS);
                        return DS;
                    }
                }
                // Acumula appends its second argument before its first and skips empty ones, so
                // passing Cm in either position gives the same single append of Cm.
                Acumula(Cm, "");
                return null;

            }
            catch (SqlException ex)
            {
                Logger.Log("SQL Error", ex,
                    $"ErrorCode: {ex.ErrorCode}\r\nNumber: {ex.Number}\r\nState: {ex.State}\r\nClass: {ex.Class}\r\nProcedure: {ex.Procedure}\r\nLineNumber: {ex.LineNumber}");

                UiAmbient.MostrarError("Error:" + ex.ErrorCode.ToString() + ",  " + ex.Message, "SQL Error");
            }
            catch (Exception Ex)
            {
                Logger.Log("General Error", Ex);
                UiAmbient.MostrarError(Ex.ToString(), " General Error");
            }
            return null;
        }

        /// <summary>
        /// Runs the query regardless of batch mode, the solonumeral values and Auxx. It returns the
        /// first result set, or null after an error shown in a message box. The adapter opens and
        /// closes the connection during Fill, so no connection stays open afterwards.
        /// </summary>
        public DataTable DatosTabla_NoAcum(string Cm)
        {
            try
            {
                SqlConnection cnSQL;
                DataSet DS = new DataSet();
                cnSQL = new SqlConnection(pCnStr);
                SqlDataAdapter SQLDA = new SqlDataAdapter(Cm, cnSQL);
                SQLDA.Fill(DS);
                return DS.Tables[0];

            }
            catch (SqlException Ex)
            {
                Logger.Log("SQL Error", Ex,
                    $"ErrorCode: {Ex.ErrorCode}\r\nNumber: {Ex.Number}\r\nState: {Ex.State}\r\nClass: {Ex.Class}\r\nProcedure: {Ex.Procedure}\r\nLineNumber: {Ex.LineNumber}");

                MessageBox.Show("Error:" + Ex.ErrorCode.ToString() + ",  " + Ex.Message, "SQL Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception Ex)
            {
                Logger.Log("General Error", Ex);
                MessageBox.Show(Ex.ToString(), " General Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return null;
        }


        /// <summary>
        /// Drives a three-step batch by the proceso argument. 1 calls solonumeral.IniciaBuff and
        /// returns null; 2 appends Cm to SqlBatchBuffer; 3 appends Cm, flushes the buffer to one
        /// string and runs it as a single command, storing all result sets in dtset and returning
        /// the first. Any other value returns null. Example: calls with 1, 2, 2, 3 send the Cm of
        /// the last three calls together, after anything already buffered.
        /// </summary>
        public DataTable DatosTabla_Secundario(string Cm, int proceso, ref DataSet dtset)
        {
            try
            {
                solonumeral laConsulta = new solonumeral();
                if (proceso == 1)
                {
                    laConsulta.IniciaBuff();
                }
                if (proceso == 2)
                {
                    SqlBatchBuffer.Append(Cm);
                    return null;
                }
                if (proceso == 3)
                {
                    SqlBatchBuffer.Append(Cm);
                    SqlConnection cnSQL;
                    DataSet DS = new DataSet();
                    string parte = SqlBatchBuffer.FlushToString();
                    cnSQL = new SqlConnection(pCnStr);
                    SqlDataAdapter SQLDA = new SqlDataAdapter(parte, cnSQL);
                    SQLDA.Fill(DS);
                    // dtset is assigned only on success; after an error it keeps the value the
                    // caller passed in.
                    dtset = DS;
                    return DS.Tables[0];
                }

                return null;
            }
            catch (SqlException ex)
            {
                Logger.Log("SQL Error", ex,
                    $"ErrorCode: {ex.ErrorCode}\r\nNumber: {ex.Number}\r\nState: {ex.State}\r\nClass: {ex.Class}\r\nProcedure: {ex.Procedure}\r\nLineNumber: {ex.LineNumber}");

                MessageBox.Show("Error:" + ex.ErrorCode.ToString() + ",  " + ex.Message, "SQL Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception Ex)
            {
                Logger.Log("General Error", Ex);
                MessageBox.Show(Ex.ToString(), " General Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return null;
        }

        /// <summary>
        /// Async counterpart of DatosTablaDS that returns the first result set. The same codes and
        /// the Auxx limit defer to the buffer, but a non-numeric code counts as 0 instead of
        /// throwing, and a null first SQL counts as length 0. The fill runs on a pool thread with a
        /// 180-second command timeout.
        /// </summary>
        public async Task<DataTable> DatosTablaAsync(string Cm)
        {
            try
            {

                solonumeral laConsulta = new solonumeral();
                string soloNumerales;
                string primeraSQL;
                string segundaSQL;
                laConsulta.L_soloNumeral(out soloNumerales, out primeraSQL, out segundaSQL);
                if (soloNumerales == null) soloNumerales = "0";

                if (soloNumerales == "119" || soloNumerales == "120" || soloNumerales == "122" || Auxx > 9000)
                {
                    Acumula("", Cm);
                    return null;
                }

                int baseNumerica = 0;
                if (!int.TryParse(soloNumerales, out baseNumerica))
                    baseNumerica = 0;

                // Example: code "abc" parses to 0 and runs immediately, while code "7" with a null
                // first SQL defers.
                if (baseNumerica == 0 || (primeraSQL?.Length ?? 0) > 6)
                {
                    using (SqlConnection cnSql = new SqlConnection(pCnStr))
                    {
                        using (SqlCommand cmd = new SqlCommand(Cm, cnSql))
                        using (SqlDataAdapter daSQL = new SqlDataAdapter(cmd))
                        {
                            DataTable DTabla = new DataTable();
                            daSQL.SelectCommand.CommandTimeout = 180;   // segundos
                            // Fill is synchronous, so Task.Run moves it off the caller's thread.
                            // Without ConfigureAwait, the rest of the method, including any
                            // message box, resumes on the caller's context.
                            await Task.Run(() => daSQL.Fill(DTabla)); // otro hilo
                            return DTabla;
                        }
                    }
                }
                Acumula(Cm, "");
                return null;
            }
            catch (SqlException ex)
            {
                Logger.Log("SQL Error", ex,
                    $"ErrorCode: {ex.ErrorCode}\r\nNumber: {ex.Number}\r\nState: {ex.State}\r\nClass: {ex.Class}\r\nProcedure: {ex.Procedure}\r\nLineNumber: {ex.LineNumber}");

                MessageBox.Show("Error SQL: " + ex.ErrorCode.ToString() + ", " + ex.Message, "SQL Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception Ex)
            {
                Logger.Log("General Error", Ex);
                MessageBox.Show(Ex.ToString(), "General Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return null;
        }

        /// <summary>
        /// Consulta los comprobantes pendientes mediante dbo.spFeObtenerPendientes.
        /// </summary>
        public System.Data.DataTable ObtenerPendientesSP(
            System.DateTime fechaini, System.DateTime fechafin, int codempresa,
            int? tipoOp, byte filtroEnvio, byte filtroAutorizacion,
            bool incluirConsumidorFinal)
        {
            // Runs the pending-documents stored procedure with typed parameters and returns its
            // first result set. Only the date parts of fechaini and fechafin are sent, and a null
            // tipoOp is sent as SQL NULL. Exceptions reach the caller without logging.
            using (var cn = new System.Data.SqlClient.SqlConnection(pCnStr))
            using (var cmd = new System.Data.SqlClient.SqlCommand("dbo.spFeObtenerPendientes", cn))
            {
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.Parameters.Add("@codempresa", System.Data.SqlDbType.Int).Value = codempresa;
                cmd.Parameters.Add("@fechaini", System.Data.SqlDbType.Date).Value = fechaini.Date;
                cmd.Parameters.Add("@fechafin", System.Data.SqlDbType.Date).Value = fechafin.Date;
                cmd.Parameters.Add("@tipoOp", System.Data.SqlDbType.Int).Value =
                    (object)tipoOp ?? System.DBNull.Value;
                cmd.Parameters.Add("@filtroEnvio", System.Data.SqlDbType.TinyInt).Value = filtroEnvio;
                cmd.Parameters.Add("@filtroAutorizacion", System.Data.SqlDbType.TinyInt).Value = filtroAutorizacion;
                cmd.Parameters.Add("@incluirConsumidorFinal", System.Data.SqlDbType.Bit).Value = incluirConsumidorFinal;

                var dt = new System.Data.DataTable();
                using (var da = new System.Data.SqlClient.SqlDataAdapter(cmd))
                    da.Fill(dt);
                return dt;
            }
        }

        /// <summary>
        /// Async single-row read. SQL naming either procedure that CadenaExiste looks for is
        /// deferred when the code is positive. Otherwise a code of 0, or a first SQL longer than
        /// six characters, runs the statement and returns its first row, and anything else defers.
        /// Errors show a message box without logging and return null, as do deferral and an empty
        /// result.
        /// </summary>
        public async Task<DataRow> RegistroTablaAsync(string Cm)
        {
            try
            {
                // --- Llamado a la base ---
                solonumeral laConsulta = new solonumeral();
                laConsulta.L_soloNumeral(out string soloNumerales, out string primeraSQL, out _);

                if (string.IsNullOrEmpty(soloNumerales))
                    soloNumerales = "0";

                // An empty or null code becomes 0, while a non-numeric one makes Convert.ToInt32
                // throw FormatException, which the general catch reports.
                int baseNumerica = Convert.ToInt32(soloNumerales);

                // --- Condición: acumular o ejecutar ---
                if (CadenaExiste(Cm) && baseNumerica > 0)
                {
                    // Example: "EXEC spActualizarStock 5" with code "3" is deferred here, while
                    // the same text with code "0" skips this branch and runs.
                    Acumula("", Cm);
                    return null;
                }

                if (baseNumerica == 0 || (primeraSQL?.Length ?? 0) > 6)
                {
                    using (SqlConnection cnSQL = new SqlConnection(pCnStr))
                    {
                        await cnSQL.OpenAsync();

                        using (SqlCommand cmd = new SqlCommand(Cm, cnSQL))
                        using (SqlDataReader reader = await cmd.ExecuteReaderAsync())
                        {
                            // HasRows avoids building a table for an empty result. Only the first
                            // row of the first result set is returned.
                            if (reader.HasRows)
                            {
                                DataTable dt = new DataTable();
                                dt.Load(reader);
                                if (dt.Rows.Count > 0)
                                    return dt.Rows[0];
                            }
                        }
                    }
                    return null;
                }

                // --- Caso contrario: acumular ---
                Acumula(Cm, "");
                return null;
            }
            catch (SqlException ex)
            {
                MessageBox.Show(
                    $"Error: {ex.ErrorCode}, {ex.Message}",
                    "SQL Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                );
                return null;
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    ex.ToString(),
                    "General Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                );
                return null;
            }
        }


        /// <summary>
        /// True when the SQL contains either procedure name as an ordinal, case-sensitive
        /// substring. "EXEC spActualizarStock" matches and "exec SPACTUALIZAR" does not; any longer
        /// name beginning with either string also matches.
        /// </summary>
        private bool CadenaExiste(string cadena)
        {
            bool volver = false;

            string spActualizar = "spActualizar";

            string spcontabilizardocumentos = "spcontabilizardocumentos";

            if (cadena.Contains(spActualizar) == true)
                volver = true;

            if (cadena.Contains(spcontabilizardocumentos) == true)
                volver = true;

            return volver;
        }


        /// <summary>
        /// Returns the first row of an ad-hoc query, or null. In batch mode it appends the SQL and
        /// returns null. Otherwise, as in RegistroTablaAsync, SQL matched by CadenaExiste with a
        /// positive code is deferred. A code of 0 or a first SQL longer than six characters runs
        /// the query wrapped by Trampa, so even a read runs inside a transaction that commits or
        /// rolls back on the server.
        /// </summary>
        public DataRow RegistroTabla(string Cm)
        {
            try
            {
                // Modo batch: acumular SQL sin ejecutar
                if (SqlBatchBuffer.EstaAcumulando)
                {
                    SqlBatchBuffer.Append(Cm);
                    return null;
                }

                DataSet DS = new DataSet();
                solonumeral laConsulta = new solonumeral();
                string soloNumerales;
                string primeraSQL;
                string segundaSQL;
                laConsulta.L_soloNumeral(out soloNumerales, out primeraSQL, out segundaSQL);
                try
                {
                    if (soloNumerales == null) soloNumerales = "0";
                }
                catch
                {
                    soloNumerales = "0";
                }

                int baseNumerica = Convert.ToInt32(soloNumerales);

                if (CadenaExiste(Cm) && baseNumerica > 0)
                {
                    Acumula("", Cm); return null;
                }

                if (Convert.ToInt32(soloNumerales) == 0 || primeraSQL.Length > 6)
                {
                    SqlConnection cnSQL;

                    cnSQL = new SqlConnection(pCnStr);
                    // Because Trampa wraps Cm in TRY/CATCH with its own transaction, Cm must
                    // consist of statements allowed inside a TRY block. A statement that T-SQL
                    // requires to start its own batch, such as CREATE PROCEDURE, fails here.
                    SqlDataAdapter SQLDA = new SqlDataAdapter(Trampa(Cm), cnSQL);
                    SQLDA.Fill(DS);
                    if (DS.Tables[0].Rows.Count > 0)
                        return DS.Tables[0].Rows[0];
                    return null;
                }
                Acumula(Cm, "");
                return null;
            }
            catch (SqlException ex)
            {
                Logger.LogSql("RegistroTabla", ex, Cm, CadenaActivaSanitizada());
                UiAmbient.MostrarError("Error:" + ex.ErrorCode.ToString() + ",  " + ex.Message, "SQL Error");
            }
            catch (Exception Ex)
            {
                Logger.LogSql("RegistroTabla (general)", Ex, Cm, CadenaActivaSanitizada());
                UiAmbient.MostrarError(Ex.ToString(), " General Error");
            }
            return null;
        }

        /// <summary>
        /// Versión silenciosa de RegistroTabla: NO muestra MessageBox en catch.
        /// Útil cuando el caller permite fallar y no quiere interrumpir el flujo
        /// con un popup.
        /// </summary>
        public DataRow RegistroTablaSilencioso(string Cm)
        {
            // Uses the same decision logic and Trampa wrapping as RegistroTabla, but skips the
            // batch-mode check and only logs errors. Null can therefore mean deferred, no rows or
            // failed.
            try
            {
                DataSet DS = new DataSet();
                solonumeral laConsulta = new solonumeral();
                string soloNumerales;
                string primeraSQL;
                string segundaSQL;
                laConsulta.L_soloNumeral(out soloNumerales, out primeraSQL, out segundaSQL);
                try
                {
                    if (soloNumerales == null) soloNumerales = "0";
                }
                catch
                {
                    soloNumerales = "0";
                }

                int baseNumerica = Convert.ToInt32(soloNumerales);

                if (CadenaExiste(Cm) && baseNumerica > 0)
                {
                    Acumula("", Cm); return null;
                }

                if (Convert.ToInt32(soloNumerales) == 0 || primeraSQL.Length > 6)
                {
                    SqlConnection cnSQL;

                    cnSQL = new SqlConnection(pCnStr);
                    SqlDataAdapter SQLDA = new SqlDataAdapter(Trampa(Cm), cnSQL);
                    SQLDA.Fill(DS);
                    if (DS.Tables[0].Rows.Count > 0)
                        return DS.Tables[0].Rows[0];
                    return null;
                }
                Acumula(Cm, "");
                return null;
            }
            catch (SqlException ex)
            {
                Logger.Log("SQL Error", ex,
                    $"ErrorCode: {ex.ErrorCode}\r\nNumber: {ex.Number}\r\nState: {ex.State}\r\nClass: {ex.Class}\r\nProcedure: {ex.Procedure}\r\nLineNumber: {ex.LineNumber}");

                // silencioso (no muestra MessageBox)
            }
            catch (Exception Ex)
            {
                Logger.Log("General Error", Ex);
                // silencioso (no muestra MessageBox)
            }
            return null;
        }

        /// <summary>
        /// Appends reg, then ssss, to SqlBatchBuffer, each only when it has non-whitespace text;
        /// callers pass the SQL in one argument and an empty string in the other. Exceptions from
        /// the buffer are discarded, so a failed append goes unnoticed by the caller.
        /// </summary>
        private void Acumula(string ssss, string reg)
        {
            // Acumula en SqlBatchBuffer — fuente única de verdad
            try
            {
                if (!string.IsNullOrWhiteSpace(reg))
                    SqlBatchBuffer.Append(reg);
                if (!string.IsNullOrWhiteSpace(ssss))
                    SqlBatchBuffer.Append(ssss);
            }
            catch { }
        }
        /// <summary>
        /// Both parameters are ignored. It runs the buffered statements like EjecutarBatchCompleto,
        /// but catches errors, logs them, shows a message box and returns null.
        /// </summary>
        [Obsolete("Usar DBDatos.EjecutarBatchCompleto(). RegistroTabla_2 usa flujo legacy.")]
        public DataSet RegistroTabla_2(string descripciondetalle, int dd)
        {
            try
            {
                // Ejecuta las sentencias acumuladas en SqlBatchBuffer.
                return SqlBatchBuffer.EjecutarBatch(pCnStr);
            }
            catch (SqlException ex)
            {
                // Logging is wrapped on its own, so a failure while logging cannot prevent the
                // message box below.
                try
                {
                    Logger.Log("SQL Error", ex,
                        $"ErrorCode: {ex.ErrorCode}\r\nNumber: {ex.Number}\r\nState: {ex.State}\r\nClass: {ex.Class}\r\nProcedure: {ex.Procedure}\r\nLineNumber: {ex.LineNumber}");
                }
                catch { /* no-op */ }

                MessageBox.Show("Error:" + ex.ErrorCode.ToString() + ",  " + ex.Message, "SQL Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception Ex)
            {
                Logger.Log("General Error", Ex);
                MessageBox.Show(Ex.ToString(), " General Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return null;
        }

        /// <summary>
        /// Prueba conexión con timeout corto.
        /// </summary>
        public string ProbarConexion(string cadenaConexion, int segundosTimeout, ref string mensaje)
        {
            // Opens and closes a connection with a short timeout. It returns "" on success or a
            // friendly message on failure, and writes the same value into mensaje. An empty
            // cadenaConexion tests the cached configuration. If none exists, opening an empty
            // string throws InvalidOperationException and the result is the message about missing
            // configuration.
            try
            {
                string cadenaConTimeout = ObtenerCadenaConexionConTimeout(cadenaConexion, segundosTimeout);
                using (SqlConnection conn = new SqlConnection(cadenaConTimeout))
                {
                    conn.Open();
                    mensaje = "";
                    return mensaje;
                }
            }
            catch (SqlException ex)
            {
                Logger.Log("SQL Error", ex,
                    $"ErrorCode: {ex.ErrorCode}\r\nNumber: {ex.Number}\r\nState: {ex.State}\r\nClass: {ex.Class}\r\nProcedure: {ex.Procedure}\r\nLineNumber: {ex.LineNumber}");

                mensaje = ObtenerMensajeAmigableConexion(ex);
                return mensaje;
            }
            catch (Exception ex)
            {
                Logger.Log("General Error", ex);
                mensaje = ObtenerMensajeAmigableConexion(ex);
                return mensaje;
            }
        }

        /// <summary>
        /// Runs the statements stored in solonumeral and then clears them; both parameters are
        /// ignored. Codes 119 and 120 load the first SQL into the returned DataSet and drop both
        /// statements. Otherwise a second SQL longer than seven characters is loaded through the
        /// 5-second connection, ignoring its errors. A first SQL longer than seven characters then
        /// runs through Trampa and resets Auxx. E_soloNumeral resets the stored values only when
        /// nothing threw.
        /// </summary>
        public DataSet RegistroTabla_PruebaConexion(string descripciondetalle, int dd)
        {
            try
            {
                solonumeral laConsulta = new solonumeral();
                laConsulta.L_soloNumeral(out string soloNumerales, out string primeraSQL, out string segundaSQL);

                SqlConnection cnSQL;
                DataSet DS = new DataSet();

                // Example: code "120" with first SQL "select 1" fills one table, then skips the
                // remaining steps because both strings were emptied.
                if (soloNumerales == "119" || soloNumerales == "120")
                {
                    cnSQL = new SqlConnection(pCnStr);
                    new SqlDataAdapter(primeraSQL, cnSQL).Fill(DS);
                    primeraSQL = "";
                    segundaSQL = "";
                }

                string segundaSinEspacios = segundaSQL.Replace(" ", "");

                try
                {
                    // The second condition only checks that the text is not all spaces: eight
                    // spaces fail it, while "select 1" passes.
                    if (segundaSQL.Length > 7 && segundaSinEspacios.Length > 0)
                    {
                        cnSQL = new SqlConnection(pCnStr_pr);
                        new SqlDataAdapter(segundaSQL, cnSQL).Fill(DS);
                    }
                }
                catch { }

                if (primeraSQL.Length > 7)
                {
                    // Auxx is reset before the statement runs, so it stays 0 even if the statement
                    // then fails.
                    Auxx = 0;
                    using (cnSQL = new SqlConnection(pCnStr))
                    {
                        cnSQL.Open();
                        new SqlCommand(Trampa(primeraSQL), cnSQL).ExecuteNonQuery();
                    }
                }

                laConsulta.E_soloNumeral("0", "0", "select 0");
                return DS;
            }
            catch (SqlException ex)
            {
                Logger.Log("SQL Error", ex,
                    $"ErrorCode: {ex.ErrorCode}\r\nNumber: {ex.Number}\r\nState: {ex.State}\r\nClass: {ex.Class}\r\nProcedure: {ex.Procedure}\r\nLineNumber: {ex.LineNumber}");

                MessageBox.Show("Error:" + ex.ErrorCode.ToString() + ",  " + ex.Message, "SQL Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception Ex)
            {
                Logger.Log("General Error", Ex);
                MessageBox.Show(Ex.ToString(), " General Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return null;
        }

        /// <summary>
        /// Async version of RegistroTabla_PruebaConexion. The local EjecutarConsulta loads the
        /// 119/120 statement and the secondary statement as tables named T0, T1 and so on. The
        /// secondary runs through pCnStr instead of the 5-second string, and the first SQL runs
        /// without Trampa. ConfigureAwait(false) lets the continuations run on pool threads.
        /// </summary>
        public async Task<DataSet> RegistroTabla_Async(string descripciondetalle, int dd)
        {
            try
            {
                solonumeral laConsulta = new solonumeral();
                laConsulta.L_soloNumeral(out string soloNumerales, out string primeraSQL, out string segundaSQL);

                DataSet DS = new DataSet();

                // Caso especial: número del lote
                if (soloNumerales == "119" || soloNumerales == "120")
                {
                    await EjecutarConsulta(primeraSQL).ConfigureAwait(false);
                    primeraSQL = "";
                    segundaSQL = "";
                }

                string segundaSinEspacios = (segundaSQL ?? string.Empty).Replace(" ", "");

                // Secundaria
                try
                {
                    // Errors from the secondary statement are swallowed here, so the primary
                    // statement still runs.
                    if (!string.IsNullOrEmpty(segundaSQL) && segundaSQL.Length > 7 && segundaSinEspacios.Length > 0)
                    {
                        await EjecutarConsulta(segundaSQL).ConfigureAwait(false);
                    }
                }
                catch { }

                // Principal
                if (!string.IsNullOrEmpty(primeraSQL) && primeraSQL.Length > 7)
                {
                    Auxx = 0;
                    using (SqlConnection cn = new SqlConnection(pCnStr))
                    using (SqlCommand cmd = new SqlCommand(primeraSQL, cn))
                    {
                        await cn.OpenAsync().ConfigureAwait(false);
                        await cmd.ExecuteNonQueryAsync().ConfigureAwait(false);
                    }
                }

                laConsulta.E_soloNumeral("0", "0", "select 0");
                return DS;

                // ---------- Método auxiliar ----------
                async Task EjecutarConsulta(string sql)
                {
                    // Whitespace-only SQL adds no table, so the table names stay consecutive.
                    if (string.IsNullOrWhiteSpace(sql))
                        return;

                    using (SqlConnection cn = new SqlConnection(pCnStr))
                    using (SqlCommand cmd = new SqlCommand(sql, cn))
                    {
                        await cn.OpenAsync().ConfigureAwait(false);
                        // CloseConnection closes the connection when the reader is disposed, and
                        // the outer using block then disposes the connection as well.
                        using (var rdr = await cmd.ExecuteReaderAsync(CommandBehavior.CloseConnection).ConfigureAwait(false))
                        {
                            var dt = new DataTable();
                            dt.Load(rdr);
                            dt.TableName = "T" + DS.Tables.Count;
                            DS.Tables.Add(dt);
                        }
                    }
                }
            }
            catch (SqlException ex)
            {
                Logger.Log("SQL Error", ex,
                    $"ErrorCode: {ex.ErrorCode}\r\nNumber: {ex.Number}\r\nState: {ex.State}\r\nClass: {ex.Class}\r\nProcedure: {ex.Procedure}\r\nLineNumber: {ex.LineNumber}");

                MessageBox.Show("Error:" + ex.ErrorCode.ToString() + ",  " + ex.Message, "SQL Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception Ex)
            {
                Logger.Log("General Error", Ex);
                MessageBox.Show(Ex.ToString(), "General Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return null;
        }

        /// <summary>
        /// Variant that loads the 119/120 statement and the secondary statement through pCnStr
        /// without setting table names. A secondary failure is not swallowed: it reaches the catch,
        /// which shows a message box and returns null, so the primary statement does not run.
        /// </summary>
        public async Task<DataSet> RegistroTabla_2Async(string descripciondetalle, int dd)
        {
            try
            {
                solonumeral laConsulta = new solonumeral();
                laConsulta.L_soloNumeral(out string soloNumerales, out string primeraSQL, out string segundaSQL);

                DataSet ds = new DataSet();

                if (soloNumerales == "119" || soloNumerales == "120")
                {
                    using (SqlConnection cnSQL = new SqlConnection(pCnStr))
                    using (SqlCommand cmd = new SqlCommand(primeraSQL, cnSQL))
                    {
                        await cnSQL.OpenAsync();
                        using (SqlDataReader reader = await cmd.ExecuteReaderAsync())
                        {
                            var dt = new DataTable();
                            dt.Load(reader);
                            ds.Tables.Add(dt);
                        }
                    }
                    primeraSQL = "";
                    segundaSQL = "";
                }

                // segundaSinEspacios is read only after the null check below, so a null second SQL
                // never reaches its Length.
                var segundaSinEspacios = segundaSQL?.Replace(" ", "");

                // --- Secundaria ---
                if (!string.IsNullOrEmpty(segundaSQL) && segundaSQL.Length > 7 && segundaSinEspacios.Length > 0)
                {
                    using (SqlConnection cnSQL = new SqlConnection(pCnStr))
                    using (SqlCommand cmd = new SqlCommand(segundaSQL, cnSQL))
                    {
                        await cnSQL.OpenAsync();
                        using (SqlDataReader reader = await cmd.ExecuteReaderAsync())
                        {
                            var dt = new DataTable();
                            dt.Load(reader);          // llena con la consulta
                            ds.Tables.Add(dt);
                        }
                    }
                }

                if (!string.IsNullOrEmpty(primeraSQL) && primeraSQL.Length > 7)
                {
                    Auxx = 0;
                    using (SqlConnection cnSQL = new SqlConnection(pCnStr))
                    using (SqlCommand cmd = new SqlCommand(primeraSQL, cnSQL))
                    {
                        await cnSQL.OpenAsync();
                        await cmd.ExecuteNonQueryAsync();
                    }
                }

                laConsulta.E_soloNumeral("0", "0", "select 0");
                return ds;
            }
            catch (SqlException ex)
            {
                Logger.Log("SQL Error", ex,
                    $"ErrorCode: {ex.ErrorCode}\r\nNumber: {ex.Number}\r\nState: {ex.State}\r\nClass: {ex.Class}\r\nProcedure: {ex.Procedure}\r\nLineNumber: {ex.LineNumber}");

                MessageBox.Show("Error SQL: " + ex.ErrorCode.ToString() + ", " + ex.Message,
                                "SQL Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception Ex)
            {
                Logger.Log("General Error", Ex);
                MessageBox.Show(Ex.ToString(), "General Error",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return null;
        }



        /// <summary>
        /// Runs a write statement or defers it. While Auxx is 0 it takes the code solonumeral
        /// reports. Codes 120 and 121, or Auxx above 9000, defer. A code of 0 runs the statement
        /// through Trampa at once, and anything else defers. The deferring codes differ from those
        /// of the read methods, which use 119, 120 and 122.
        /// </summary>
        public void ActualizarTabla(string strSQL)
        {
            try
            {
                solonumeral laConsulta = new solonumeral();
                string soloNumerales;
                string primeraSQL;
                string segundaSQL;
                laConsulta.L_soloNumeral(out soloNumerales, out primeraSQL, out segundaSQL);
                if (Auxx == 0)
                {
                    // Convert.ToInt32 turns a null code into 0, so Auxx stays 0 until a real code
                    // arrives, while a non-numeric code throws FormatException into the general
                    // catch. Example: code "150" sets Auxx to 150 and the statement is deferred.
                    Auxx = Convert.ToInt32(soloNumerales);
                }
                try
                {
                    if (soloNumerales == null) soloNumerales = "0";
                }
                catch
                {
                    soloNumerales = "0";
                }
                if (soloNumerales == "121" || soloNumerales == "120")
                {
                    Acumula("", strSQL);
                    return;
                }
                if (Auxx > 9000)
                {
                    Acumula("", strSQL); return;
                }
                // Execution errors are caught here so the connection is closed before the dialog
                // appears. An error while opening goes to the outer catch, which logs the SQL with
                // the sanitized connection string.
                if (Convert.ToInt32(soloNumerales) == 0)
                {
                    SqlConnection cnSQL;
                    cnSQL = new SqlConnection(pCnStr);
                    cnSQL.Open();
                    SqlCommand cmd = new SqlCommand(Trampa(strSQL), cnSQL);
                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch (Exception Ex)
                    {
                        Logger.Log("General Error", Ex);
                        cnSQL.Close();
                        cnSQL.Dispose();
                        UiAmbient.MostrarError(Ex.ToString(), " General Error");
                        return;
                    }
                    cnSQL.Close();
                    cnSQL.Dispose();
                    return;
                }
                Acumula("", strSQL);
            }
            catch (SqlException ex)
            {
                Logger.LogSql("ActualizarTabla", ex, strSQL, CadenaActivaSanitizada());
                UiAmbient.MostrarError("Error:" + ex.ErrorCode.ToString() + ",  " + ex.Message, "SQL Error");
            }
            catch (Exception Ex)
            {
                Logger.LogSql("ActualizarTabla (general)", Ex, strSQL, CadenaActivaSanitizada());
                UiAmbient.MostrarError(Ex.ToString(), " General Error");
            }
        }


        /// <summary>
        /// Envuelve el SQL en una transacción con TRY/CATCH y ROLLBACK explícito,
        /// para que un error no deje transacciones abiertas en la conexión.
        /// </summary>
        private string Trampa(string eseQele)
        {
            // Example: "UPDATE t SET a=1" is placed between BEGIN TRY BEGIN TRAN; and ; COMMIT;
            // END TRY. XACT_ABORT makes a run-time error abort the transaction, the CATCH rolls
            // back whatever is still open, and THROW re-raises the original error, so the client
            // still receives a SqlException. NOCOUNT suppresses the row-count messages.
            return "SET NOCOUNT ON; SET XACT_ABORT ON; " +
                   "BEGIN TRY BEGIN TRAN; " + eseQele + "; COMMIT; END TRY " +
                   "BEGIN CATCH IF XACT_STATE() <> 0 ROLLBACK; THROW; END CATCH;";
        }

        /// <summary>
        /// Devuelve la cadena de conexión activa. Usado por código ADO.NET directo.
        /// </summary>
        public static string ObtenerCadenaConexion()
        {
            // May return null or an empty string when no configuration has loaded or DBDatos(int)
            // cleared it. It never starts a lookup itself.
            return pCnStr;
        }

        // ---------- Transacción Ambiente: establecer / limpiar ----------

        /// <summary>
        /// Establece una conexión y transacción como "ambiente" para que
        /// ActualizarTablaTransaccion() del mismo thread use esa misma conexión/transacción.
        /// </summary>
        public static void EstablecerAmbiente(SqlConnection cn, SqlTransaction tx)
        {
            // The caller owns both objects: this class never opens, commits, rolls back or
            // disposes them. The values stay set on this thread until LimpiarAmbiente.
            _ambientCn = cn;
            _ambientTx = tx;
        }

        /// <summary>
        /// Limpia la transacción ambiente del thread actual.
        /// </summary>
        public static void LimpiarAmbiente()
        {
            // Call this after the commit or rollback, on error paths too, so that a later
            // ActualizarTablaTransaccion on the same thread throws instead of using a finished
            // transaction.
            _ambientCn = null;
            _ambientTx = null;
        }

        /// <summary>
        /// Ejecuta SQL usando la conexión y transacción ambiente.
        /// No hace rollback individual — el caller es responsable del Commit/Rollback global.
        /// Lanza excepción si no hay transacción ambiente activa o si el SQL falla.
        /// </summary>
        public void ActualizarTablaTransaccion(string strSQL)
        {
            // Both ambient values must be set on the current thread. The check runs before any
            // SQL, so nothing executes outside a transaction.
            if (_ambientCn == null || _ambientTx == null)
                throw new InvalidOperationException(
                    "ActualizarTablaTransaccion requiere una transacción activa. " +
                    "Llame TransaccionAmbiente.IniciarTransaccion() primero.");
            try
            {
                // The SQL runs as given, without Trampa and without batch or solonumeral checks,
                // so each statement joins the caller's transaction. Errors are logged with the SQL
                // and rethrown so the caller can roll back.
                using (var cmd = new SqlCommand(strSQL, _ambientCn, _ambientTx))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                Logger.Log("ActualizarTablaTransaccion | SQL: " + strSQL, ex, null);
                throw;
            }
        }

        /// <summary>
        /// Actualiza el codcliente de un registro GuiaAgencias usando sp_GuiaAgencias_ActualizarCliente.
        /// Retorna Ok=true si la actualización fue exitosa.
        /// </summary>
        public (bool Ok, string Mensaje) ActualizarClienteSP(int id, int codempresa, string codCliente)
        {
            // Runs the update procedure and reads its reply from the first row: Ok must be 1 for
            // success, and Mensaje carries the text. No rows gives a fixed failure message, a
            // reply without those columns throws, and all exceptions go to the caller. A value
            // longer than the size-9 parameter is cut to nine characters when sent.
            using (var cn = new SqlConnection(pCnStr))
            {
                cn.Open();
                using (var cmd = new SqlCommand("dbo.sp_GuiaAgencias_ActualizarCliente", cn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("@Id", SqlDbType.Int).Value = id;
                    cmd.Parameters.Add("@codempresa", SqlDbType.Int).Value = codempresa;
                    cmd.Parameters.Add("@codcliente", SqlDbType.VarChar, 9).Value = (codCliente ?? "").Trim();

                    using (var da = new SqlDataAdapter(cmd))
                    {
                        DataTable dt = new DataTable();
                        da.Fill(dt);
                        if (dt.Rows.Count == 0) return (false, "Sin respuesta del SP.");
                        bool ok = Convert.ToInt32(dt.Rows[0]["Ok"]) == 1;
                        string msg = Convert.ToString(dt.Rows[0]["Mensaje"]);
                        return (ok, msg);
                    }
                }
            }
        }

        /// <summary>
        /// Actualiza el codproveedor, tipodoc y descripcion de un registro GuiaAgencias
        /// usando sp_ActualizarProveedor_ADEL.
        /// </summary>
        public (bool Ok, string Mensaje) ActualizarProveedor_ADEL_SP(int id, int codempresa, string codproveedor, string tipodoc, string descripcion)
        {
            // Same request and reply pattern as ActualizarClienteSP. The provider code, document
            // type and description are trimmed, and null becomes an empty string before sending.
            using (var cn = new SqlConnection(pCnStr))
            {
                cn.Open();
                using (var cmd = new SqlCommand("dbo.sp_ActualizarProveedor_ADEL", cn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("@Id", SqlDbType.Int).Value = id;
                    cmd.Parameters.Add("@codempresa", SqlDbType.Int).Value = codempresa;
                    cmd.Parameters.Add("@codproveedor", SqlDbType.VarChar, 9).Value = (codproveedor ?? "").Trim();
                    cmd.Parameters.Add("@tipodoc", SqlDbType.VarChar, 9).Value = (tipodoc ?? "").Trim();
                    cmd.Parameters.Add("@descripcion", SqlDbType.VarChar, 250).Value = (descripcion ?? "").Trim();

                    using (var da = new SqlDataAdapter(cmd))
                    {
                        DataTable dt = new DataTable();
                        da.Fill(dt);
                        if (dt.Rows.Count == 0) return (false, "Sin respuesta del SP.");
                        bool ok = Convert.ToInt32(dt.Rows[0]["Ok"]) == 1;
                        string msg = Convert.ToString(dt.Rows[0]["Mensaje"]);
                        return (ok, msg);
                    }
                }
            }
        }

        /// <summary>
        /// Update SQL with a binary field parameter (jpeg image, byte[]).
        /// </summary>
        public void ActualizarTabla(string strSQL, byte[] Foto, string NombreCampoFoto)
        {
            // Executes strSQL with one binary parameter named by NombreCampoFoto, which must match
            // the parameter name used in strSQL, for example "@foto" in "UPDATE t SET foto=@foto
            // WHERE id=1". It runs immediately, bypassing batch mode and solonumeral, and reports
            // errors in a dialog.
            try
            {
                using (SqlConnection cnSQL = new SqlConnection(pCnStr))
                {
                    cnSQL.Open();
                    SqlCommand cmd = new SqlCommand(strSQL, cnSQL);
                    cmd.Parameters.Add(NombreCampoFoto, SqlDbType.Image).Value = Foto;
                    cmd.ExecuteNonQuery();
                }
            }
            catch (SqlException ex)
            {
                Logger.Log("SQL Error", ex,
                    $"ErrorCode: {ex.ErrorCode}\r\nNumber: {ex.Number}\r\nState: {ex.State}\r\nClass: {ex.Class}\r\nProcedure: {ex.Procedure}\r\nLineNumber: {ex.LineNumber}");

                UiAmbient.MostrarError("Error:" + ex.ErrorCode.ToString() + ",  " + ex.Message, "SQL Error");
            }
            catch (Exception Ex)
            {
                Logger.Log("General Error", Ex);
                UiAmbient.MostrarError(Ex.ToString(), " General Error");
            }
        }

        /// <summary>
        /// Runs a query once and returns its first row, reporting failure through the out values
        /// instead of a dialog. Success leaves hayerror 0 and deserror "", while failure sets
        /// hayerror to 1 with the error text. Null is returned both for no rows and for failure, so
        /// hayerror is what tells them apart.
        /// </summary>
        public DataRow RegistroTablaProbarConexion(string Cm, out int hayerror, out string deserror)
        {
            try
            {
                deserror = "";
                hayerror = 0;
                SqlConnection cnSQL;
                DataSet DS = new DataSet();
                cnSQL = new SqlConnection(pCnStr);
                SqlDataAdapter SQLDA = new SqlDataAdapter(Cm, cnSQL);
                SQLDA.Fill(DS);
                if (DS.Tables[0].Rows.Count > 0)
                    return DS.Tables[0].Rows[0];
                return null;
            }
            catch (SqlException ex)
            {
                Logger.Log("SQL Error", ex,
                    $"ErrorCode: {ex.ErrorCode}\r\nNumber: {ex.Number}\r\nState: {ex.State}\r\nClass: {ex.Class}\r\nProcedure: {ex.Procedure}\r\nLineNumber: {ex.LineNumber}");

                deserror = "Error:" + ex.ErrorCode.ToString() + ",  " + ex.Message + " SQL Error";
                hayerror = 1;
                return null;
            }
            catch (Exception Ex)
            {
                Logger.Log("General Error", Ex);
                deserror = Ex.ToString() + " General Error";
                hayerror = 1;
                return null;
            }
        }


        public DataTable CrearRetencion(DateTime fecha, int codempresa, string serie, out int codRet, out string retencion, int codmovimiento = 0)
        {
            codRet = 0;
            retencion = "";

            DataTable dt = new DataTable();

            using (SqlConnection cn = new SqlConnection(pCnStr))
            using (SqlCommand cmd = new SqlCommand("spCrearRetencionesPronosticoPendientesUnico", cn))
            {
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@codempresa", SqlDbType.Int).Value = codempresa;
                cmd.Parameters.Add("@codsucursal", SqlDbType.VarChar, 4).Value = ""; // Opcional
                cmd.Parameters.Add("@fechaMovimiento", SqlDbType.Date).Value = fecha.Date;
                cmd.Parameters.Add("@fechaEmision", SqlDbType.DateTime).Value = fecha;
                cmd.Parameters.Add("@serie", SqlDbType.VarChar, 6).Value = serie;
                cmd.Parameters.Add("@codmovimiento", SqlDbType.Int).Value = codmovimiento;

                // Parámetros OUT
                var pCodRet = cmd.Parameters.Add("@codretencionOUT", SqlDbType.Int);
                pCodRet.Direction = ParameterDirection.Output;

                var pRet = cmd.Parameters.Add("@retencionOUT", SqlDbType.VarChar, 20);
                pRet.Direction = ParameterDirection.Output;

                using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                {
                    cn.Open();
                    da.Fill(dt);
                }

                // Recuperar OUT
                codRet = pCodRet.Value == DBNull.Value ? 0 : Convert.ToInt32(pCodRet.Value);
                // The output parameters hold values at this point because Fill has already read
                // and closed the results.
                retencion = pRet.Value == DBNull.Value ? "" : Convert.ToString(pRet.Value);
            }

            return dt;
        }

        /// <summary>
        /// Registra SIEMPRE el resultado del SP de inserción en un CSV diario
        /// (Documents\Bradaren\logsF) para diagnóstico posterior.
        /// </summary>
        private static void GuardarFeedbackXmlDB(string comprobante, string clave, string documento,
            string ruc, string total, int resultado, string mensaje)
        {
            // Appends one line per call to a daily CSV under the Documents folder, and writes the
            // header when that day's file does not exist yet. Any error is swallowed so that
            // logging cannot interrupt the insert flow.
            try
            {
                string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                    "Bradaren", "logsF");
                if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);

                // One file per local calendar day, named from the yyyyMMdd pattern.
                string path = Path.Combine(dir, "FeedbackInsertXML_" + DateTime.Now.ToString("yyyyMMdd") + ".csv");
                if (!File.Exists(path))
                {
                    File.AppendAllText(path,
                        "FechaHora;Comprobante;ClaveAcceso;Documento;Ruc;Total;Resultado;Mensaje\r\n",
                        Encoding.UTF8);
                }

                // Escaping keeps each record on one line with eight columns: ';' becomes ',' and
                // line breaks become spaces. A mensaje "a;b\nc" is therefore written as "a,b c",
                // and null becomes empty.
                Func<string, string> esc = (v) => (v ?? "").Replace(";", ",").Replace("\r", " ").Replace("\n", " ");
                string linea = string.Join(";", new[]
                {
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    esc(comprobante),
                    esc(clave),
                    esc(documento),
                    esc(ruc),
                    esc(total),
                    resultado.ToString(),
                    esc(mensaje)
                }) + "\r\n";

                File.AppendAllText(path, linea, Encoding.UTF8);
            }
            catch { /* nunca romper flujo por log */ }
        }

        // Inserta la retención mediante dbo.spArticuloProv4_InsertRetencion
        // y registra siempre el resultado en el CSV de auditoría.
        public (int resultado, string mensaje) AgregarRetencionProv4(
            string comprobante, string Documento, string Ruc, string Emisor,
            string FechaEmi, string FechaAut, string ClaveAac, string Receptor,
            double Total, int codempresa, string Factura, string xml,
            double IVA, int bloquear)
        {
            // -1 stands in when the procedure returns NULL for @Resultado, so -1 means no result
            // code was given.
            int resultado = -1;
            string mensaje = "";

            using (var cn = new SqlConnection(pCnStr))
            using (var cmd = new SqlCommand("dbo.spArticuloProv4_InsertRetencion", cn))
            {
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@Comprobante", SqlDbType.VarChar, 90).Value = comprobante;
                cmd.Parameters.Add("@Documento", SqlDbType.VarChar, 20).Value = Documento;
                cmd.Parameters.Add("@Ruc", SqlDbType.VarChar, 13).Value = Ruc;
                cmd.Parameters.Add("@Emisor", SqlDbType.VarChar, 150).Value = Emisor;
                cmd.Parameters.Add("@FechaEmi", SqlDbType.VarChar, 22).Value = FechaEmi;
                cmd.Parameters.Add("@FechaAut", SqlDbType.VarChar, 22).Value = FechaAut;
                cmd.Parameters.Add("@ClaveAac", SqlDbType.VarChar, 49).Value = ClaveAac;
                cmd.Parameters.Add("@Receptor", SqlDbType.VarChar, 13).Value = Receptor;
                cmd.Parameters.Add("@Total", SqlDbType.Decimal).Value = Total;
                cmd.Parameters.Add("@IVA", SqlDbType.Decimal).Value = IVA;
                cmd.Parameters.Add("@codempresa", SqlDbType.Int).Value = codempresa;
                cmd.Parameters.Add("@Factura", SqlDbType.VarChar, 20).Value = Factura;
                cmd.Parameters.Add("@xml", SqlDbType.Xml).Value = xml;
                cmd.Parameters.Add("@bloquear", SqlDbType.Int).Value = bloquear;

                var pRes = cmd.Parameters.Add("@Resultado", SqlDbType.Int);
                pRes.Direction = ParameterDirection.Output;
                var pMsg = cmd.Parameters.Add("@Mensaje", SqlDbType.VarChar, 500);
                pMsg.Direction = ParameterDirection.Output;

                // An exception from Open or ExecuteNonQuery leaves the method before the audit
                // call, so only calls that completed are written to the CSV.
                cn.Open();
                cmd.ExecuteNonQuery();

                resultado = (pRes.Value == null || pRes.Value == DBNull.Value) ? -1 : Convert.ToInt32(pRes.Value);
                mensaje = (pMsg.Value == null || pMsg.Value == DBNull.Value) ? "" : Convert.ToString(pMsg.Value);
            }

            // Auditoría SIEMPRE (éxito o fallo).
            GuardarFeedbackXmlDB(comprobante, ClaveAac, Documento, Ruc, Total.ToString(), resultado, mensaje);

            return (resultado, mensaje);
        }

        // Inserta el XML mediante dbo.spArticuloProv4_InsertXML
        // y registra siempre el resultado en el CSV de auditoría.
        public void AgregarXML(
            string comprobante, string Documento, string Ruc, string Emisor,
            string FechaEmi, string FechaAut, string ClaveAac, string Receptor,
            double Total, int codempresa, string Factura, string xml,
            double IVA, int bloquear)
        {
            // Same inputs and call pattern as AgregarRetencionProv4, but against the XML insert
            // procedure. It returns nothing: the result code and message reach only the CSV audit,
            // and only when the call completes.
            using (var cn = new SqlConnection(pCnStr))
            using (var cmd = new SqlCommand("dbo.spArticuloProv4_InsertXML", cn))
            {
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@Comprobante", SqlDbType.VarChar, 90).Value = comprobante;
                cmd.Parameters.Add("@Documento", SqlDbType.VarChar, 20).Value = Documento;
                cmd.Parameters.Add("@Ruc", SqlDbType.VarChar, 13).Value = Ruc;
                cmd.Parameters.Add("@Emisor", SqlDbType.VarChar, 150).Value = Emisor;
                cmd.Parameters.Add("@FechaEmi", SqlDbType.VarChar, 22).Value = FechaEmi;
                cmd.Parameters.Add("@FechaAut", SqlDbType.VarChar, 22).Value = FechaAut;
                cmd.Parameters.Add("@ClaveAac", SqlDbType.VarChar, 49).Value = ClaveAac;
                cmd.Parameters.Add("@Receptor", SqlDbType.VarChar, 13).Value = Receptor;
                cmd.Parameters.Add("@Total", SqlDbType.Decimal).Value = Total;
                cmd.Parameters.Add("@IVA", SqlDbType.Decimal).Value = IVA;
                cmd.Parameters.Add("@codempresa", SqlDbType.Int).Value = codempresa;
                cmd.Parameters.Add("@Factura", SqlDbType.VarChar, 20).Value = Factura;
                cmd.Parameters.Add("@xml", SqlDbType.Xml).Value = xml;
                cmd.Parameters.Add("@bloquear", SqlDbType.Int).Value = bloquear;

                var pRes = cmd.Parameters.Add("@Resultado", SqlDbType.Int);
                pRes.Direction = ParameterDirection.Output;
                var pMsg = cmd.Parameters.Add("@Mensaje", SqlDbType.VarChar, 500);
                pMsg.Direction = ParameterDirection.Output;

                cn.Open();
                cmd.ExecuteNonQuery();

                int resultado = (pRes.Value == null || pRes.Value == DBNull.Value) ? -1 : Convert.ToInt32(pRes.Value);
                string mensaje = (pMsg.Value == null || pMsg.Value == DBNull.Value) ? "" : Convert.ToString(pMsg.Value);
                GuardarFeedbackXmlDB(comprobante, ClaveAac, Documento, Ruc, Total.ToString(), resultado, mensaje);
            }
        }

        // Igual que AgregarXML, pero devuelve el resultado y el mensaje del SP.
        public (int resultado, string mensaje) AgregarXMLMotivo(
            string comprobante, string Documento, string Ruc, string Emisor,
            string FechaEmi, string FechaAut, string ClaveAac, string Receptor,
            double Total, int codempresa, string Factura, string xml,
            double IVA, int bloquear)
        {
            // Same procedure call as AgregarXML, but it returns the result code and message
            // instead of auditing them; -1 means the procedure returned no code.
            using (var cn = new SqlConnection(pCnStr))
            using (var cmd = new SqlCommand("dbo.spArticuloProv4_InsertXML", cn))
            {
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@Comprobante", SqlDbType.VarChar, 90).Value = comprobante;
                cmd.Parameters.Add("@Documento", SqlDbType.VarChar, 20).Value = Documento;
                cmd.Parameters.Add("@Ruc", SqlDbType.VarChar, 13).Value = Ruc;
                cmd.Parameters.Add("@Emisor", SqlDbType.VarChar, 150).Value = Emisor;
                cmd.Parameters.Add("@FechaEmi", SqlDbType.VarChar, 22).Value = FechaEmi;
                cmd.Parameters.Add("@FechaAut", SqlDbType.VarChar, 22).Value = FechaAut;
                cmd.Parameters.Add("@ClaveAac", SqlDbType.VarChar, 49).Value = ClaveAac;
                cmd.Parameters.Add("@Receptor", SqlDbType.VarChar, 13).Value = Receptor;
                cmd.Parameters.Add("@Total", SqlDbType.Decimal).Value = Total;
                cmd.Parameters.Add("@IVA", SqlDbType.Decimal).Value = IVA;
                cmd.Parameters.Add("@codempresa", SqlDbType.Int).Value = codempresa;
                cmd.Parameters.Add("@Factura", SqlDbType.VarChar, 20).Value = Factura;
                cmd.Parameters.Add("@xml", SqlDbType.Xml).Value = xml;
                cmd.Parameters.Add("@bloquear", SqlDbType.Int).Value = bloquear;

                var pRes = cmd.Parameters.Add("@Resultado", SqlDbType.Int);
                pRes.Direction = ParameterDirection.Output;
                var pMsg = cmd.Parameters.Add("@Mensaje", SqlDbType.VarChar, 500);
                pMsg.Direction = ParameterDirection.Output;

                cn.Open();
                cmd.ExecuteNonQuery();

                int resultado = (pRes.Value == null || pRes.Value == DBNull.Value) ? -1 : Convert.ToInt32(pRes.Value);
                string mensaje = (pMsg.Value == null || pMsg.Value == DBNull.Value) ? "" : Convert.ToString(pMsg.Value);
                return (resultado, mensaje);
            }
        }

        // Inserta el comprobante mediante dbo.spArticuloProv4_InsertIfNotExists_Emi
        // con cuentas vacías y devuelve el resultado del SP.
        public (int resultado, string mensaje) AgregarXMlEmi(
            string comprobante, string Documento, string Ruc, string Emisor, string FechaEmi,
            string FechaAut, string ClaveAac, string Receptor, double Total, int codempresa, string Factura,
            string xml, double IVA, double IVA5, double baseIVA15, double baseIVA5,
            double baseIVACero, double baseIVA14, double baseIVA13, double baseIVA8,
            double ICE, double baseICE)
        {
            // Inserts through the Emi variant of the insert-if-not-exists procedure. Null strings
            // become empty, a null xml is sent as SQL NULL, bloquear is fixed at 0, and the four
            // account fields are sent empty.
            int resultado = -1;
            string mensaje = "";

            using (var cn = new SqlConnection(pCnStr))
            using (var cmd = new SqlCommand("dbo.spArticuloProv4_InsertIfNotExists_Emi", cn))
            {
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@Comprobante", SqlDbType.VarChar, 90).Value = comprobante ?? "";
                cmd.Parameters.Add("@Documento", SqlDbType.VarChar, 20).Value = Documento ?? "";
                cmd.Parameters.Add("@Ruc", SqlDbType.VarChar, 13).Value = Ruc ?? "";
                cmd.Parameters.Add("@Emisor", SqlDbType.VarChar, 150).Value = Emisor ?? "";
                cmd.Parameters.Add("@FechaEmi", SqlDbType.VarChar, 22).Value = FechaEmi ?? "";
                cmd.Parameters.Add("@FechaAut", SqlDbType.VarChar, 22).Value = FechaAut ?? "";
                cmd.Parameters.Add("@ClaveAac", SqlDbType.VarChar, 49).Value = ClaveAac ?? "";
                cmd.Parameters.Add("@Receptor", SqlDbType.VarChar, 13).Value = Receptor ?? "";
                cmd.Parameters.Add("@Total", SqlDbType.Decimal).Value = Total;
                cmd.Parameters.Add("@IVA", SqlDbType.Decimal).Value = IVA;
                cmd.Parameters.Add("@IVA5", SqlDbType.Decimal).Value = IVA5;
                // The bases are bound by name, not by argument order: baseIVACero goes to @base0
                // and baseIVA15 to @base15, although the method lists baseIVA15 first.
                cmd.Parameters.Add("@base0", SqlDbType.Decimal).Value = baseIVACero;
                cmd.Parameters.Add("@base15", SqlDbType.Decimal).Value = baseIVA15;
                cmd.Parameters.Add("@base5", SqlDbType.Decimal).Value = baseIVA5;
                cmd.Parameters.Add("@base14", SqlDbType.Decimal).Value = baseIVA14;
                cmd.Parameters.Add("@base8", SqlDbType.Decimal).Value = baseIVA8;
                cmd.Parameters.Add("@base13", SqlDbType.Decimal).Value = baseIVA13;
                cmd.Parameters.Add("@ICE", SqlDbType.Decimal).Value = ICE;
                cmd.Parameters.Add("@baseICE", SqlDbType.Decimal).Value = baseICE;
                cmd.Parameters.Add("@codempresa", SqlDbType.Int).Value = codempresa;
                cmd.Parameters.Add("@Factura", SqlDbType.VarChar, 20).Value = Factura ?? "";
                cmd.Parameters.Add("@xml", SqlDbType.Xml).Value = (object)xml ?? DBNull.Value;
                cmd.Parameters.Add("@bloquear", SqlDbType.Int).Value = 0;
                cmd.Parameters.Add("@cuenta1", SqlDbType.VarChar, 50).Value = "";
                cmd.Parameters.Add("@cuenta2", SqlDbType.VarChar, 50).Value = "";
                cmd.Parameters.Add("@cuenta3", SqlDbType.VarChar, 50).Value = "";
                cmd.Parameters.Add("@centros", SqlDbType.VarChar, 50).Value = "";

                var pRes = cmd.Parameters.Add("@Resultado", SqlDbType.Int);
                pRes.Direction = ParameterDirection.Output;
                var pMsg = cmd.Parameters.Add("@Mensaje", SqlDbType.VarChar, 300);
                pMsg.Direction = ParameterDirection.Output;

                cn.Open();
                cmd.ExecuteNonQuery();

                resultado = (pRes.Value == DBNull.Value) ? -1 : Convert.ToInt32(pRes.Value);
                // A NULL message arrives as DBNull, whose ToString is empty, so mensaje is ""
                // rather than null.
                mensaje = pMsg.Value?.ToString() ?? "";
            }

            return (resultado, mensaje);
        }

        // Inserta el comprobante mediante dbo.spArticuloProv4_InsertIfNotExists
        // con cuentas vacías y devuelve el resultado del SP.
        public (int resultado, string mensaje) AgregarXMl5(
            string comprobante, string Documento, string Ruc, string Emisor,
            string FechaEmi, string FechaAut, string ClaveAac,
            string Receptor, double Total, int codempresa, string Factura, string xml,
            double IVA, double IVA5, double baseIVA15, double baseIVA5, double baseIVACero, double baseIVA14, double baseIVA13, double baseIVA8, double ICE, double baseICE)
        {
            // Same parameters and defaults as AgregarXMlEmi, but against the non-Emi procedure; it
            // returns the result code (-1 when NULL) and the message.
            using (var cn = new SqlConnection(pCnStr))
            using (var cmd = new SqlCommand("dbo.spArticuloProv4_InsertIfNotExists", cn))
            {
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@Comprobante", SqlDbType.VarChar, 90).Value = comprobante ?? "";
                cmd.Parameters.Add("@Documento", SqlDbType.VarChar, 20).Value = Documento ?? "";
                cmd.Parameters.Add("@Ruc", SqlDbType.VarChar, 13).Value = Ruc ?? "";
                cmd.Parameters.Add("@Emisor", SqlDbType.VarChar, 150).Value = Emisor ?? "";
                cmd.Parameters.Add("@FechaEmi", SqlDbType.VarChar, 22).Value = FechaEmi ?? "";
                cmd.Parameters.Add("@FechaAut", SqlDbType.VarChar, 22).Value = FechaAut ?? "";
                cmd.Parameters.Add("@ClaveAac", SqlDbType.VarChar, 49).Value = ClaveAac ?? "";
                cmd.Parameters.Add("@Receptor", SqlDbType.VarChar, 13).Value = Receptor ?? "";
                cmd.Parameters.Add("@Total", SqlDbType.Decimal).Value = Total;
                cmd.Parameters.Add("@IVA", SqlDbType.Decimal).Value = IVA;
                cmd.Parameters.Add("@IVA5", SqlDbType.Decimal).Value = IVA5;
                cmd.Parameters.Add("@base0", SqlDbType.Decimal).Value = baseIVACero;
                cmd.Parameters.Add("@base15", SqlDbType.Decimal).Value = baseIVA15;
                cmd.Parameters.Add("@base5", SqlDbType.Decimal).Value = baseIVA5;
                cmd.Parameters.Add("@base14", SqlDbType.Decimal).Value = baseIVA14;
                cmd.Parameters.Add("@base8", SqlDbType.Decimal).Value = baseIVA8;
                cmd.Parameters.Add("@base13", SqlDbType.Decimal).Value = baseIVA13;
                cmd.Parameters.Add("@ICE", SqlDbType.Decimal).Value = ICE;
                cmd.Parameters.Add("@baseICE", SqlDbType.Decimal).Value = baseICE;
                cmd.Parameters.Add("@codempresa", SqlDbType.Int).Value = codempresa;
                cmd.Parameters.Add("@Factura", SqlDbType.VarChar, 20).Value = Factura ?? "";
                cmd.Parameters.Add("@xml", SqlDbType.Xml).Value = (object)xml ?? DBNull.Value;
                cmd.Parameters.Add("@bloquear", SqlDbType.Int).Value = 0;
                cmd.Parameters.Add("@cuenta1", SqlDbType.VarChar, 50).Value = "";
                cmd.Parameters.Add("@cuenta2", SqlDbType.VarChar, 50).Value = "";
                cmd.Parameters.Add("@cuenta3", SqlDbType.VarChar, 50).Value = "";
                cmd.Parameters.Add("@centros", SqlDbType.VarChar, 50).Value = "";

                var pRes = cmd.Parameters.Add("@Resultado", SqlDbType.Int);
                pRes.Direction = ParameterDirection.Output;
                var pMsg = cmd.Parameters.Add("@Mensaje", SqlDbType.VarChar, 300);
                pMsg.Direction = ParameterDirection.Output;

                cn.Open();
                cmd.ExecuteNonQuery();

                int resultado = (pRes.Value == DBNull.Value) ? -1 : Convert.ToInt32(pRes.Value);
                string mensaje = pMsg.Value?.ToString() ?? "";
                return (resultado, mensaje);
            }
        }
        /// <summary>
        /// Calls the same procedure as AgregarXMl5 but passes the strings and xml without null
        /// substitution and returns nothing. The output values are read only into locals.
        /// </summary>
        public void AgregarXMl5OLD(
            string comprobante, string Documento, string Ruc, string Emisor,
            string FechaEmi, string FechaAut, string ClaveAac,
            string Receptor, double Total, int codempresa, string Factura, string xml,
            double IVA, double IVA5, double baseIVA15, double baseIVA5, double baseIVACero, double baseIVA14,
            double baseIVA13, double baseIVA8, double ICE, double baseICE)
        {
            using (var cnSQL = new System.Data.SqlClient.SqlConnection(pCnStr))
            using (var cmdS = new System.Data.SqlClient.SqlCommand("dbo.spArticuloProv4_InsertIfNotExists", cnSQL))
            {
                cmdS.CommandType = System.Data.CommandType.StoredProcedure;

                cmdS.Parameters.Add("@Comprobante", System.Data.SqlDbType.VarChar, 90).Value = comprobante;
                cmdS.Parameters.Add("@Documento", System.Data.SqlDbType.VarChar, 20).Value = Documento;
                cmdS.Parameters.Add("@Ruc", System.Data.SqlDbType.VarChar, 13).Value = Ruc;
                cmdS.Parameters.Add("@Emisor", System.Data.SqlDbType.VarChar, 150).Value = Emisor;
                cmdS.Parameters.Add("@FechaEmi", System.Data.SqlDbType.VarChar, 22).Value = FechaEmi;
                cmdS.Parameters.Add("@FechaAut", System.Data.SqlDbType.VarChar, 22).Value = FechaAut;
                cmdS.Parameters.Add("@ClaveAac", System.Data.SqlDbType.VarChar, 49).Value = ClaveAac;
                cmdS.Parameters.Add("@Receptor", System.Data.SqlDbType.VarChar, 13).Value = Receptor;
                cmdS.Parameters.Add("@Total", System.Data.SqlDbType.Decimal).Value = Total;
                cmdS.Parameters.Add("@IVA", System.Data.SqlDbType.Decimal).Value = IVA;
                cmdS.Parameters.Add("@IVA5", System.Data.SqlDbType.Decimal).Value = IVA5;
                cmdS.Parameters.Add("@base0", System.Data.SqlDbType.Decimal).Value = baseIVACero;
                cmdS.Parameters.Add("@base15", System.Data.SqlDbType.Decimal).Value = baseIVA15;
                cmdS.Parameters.Add("@base5", System.Data.SqlDbType.Decimal).Value = baseIVA5;
                cmdS.Parameters.Add("@base14", System.Data.SqlDbType.Decimal).Value = baseIVA14;
                cmdS.Parameters.Add("@base8", System.Data.SqlDbType.Decimal).Value = baseIVA8;
                cmdS.Parameters.Add("@base13", System.Data.SqlDbType.Decimal).Value = baseIVA13;
                cmdS.Parameters.Add("@ICE", System.Data.SqlDbType.Decimal).Value = ICE;
                cmdS.Parameters.Add("@baseICE", System.Data.SqlDbType.Decimal).Value = baseICE;
                cmdS.Parameters.Add("@codempresa", System.Data.SqlDbType.Int).Value = codempresa;
                cmdS.Parameters.Add("@Factura", System.Data.SqlDbType.VarChar, 20).Value = Factura;
                cmdS.Parameters.Add("@xml", System.Data.SqlDbType.Xml).Value = xml;
                cmdS.Parameters.Add("@bloquear", System.Data.SqlDbType.Int).Value = 0;

                // Cuentas vacías
                cmdS.Parameters.Add("@cuenta1", System.Data.SqlDbType.VarChar, 50).Value = "";
                cmdS.Parameters.Add("@cuenta2", System.Data.SqlDbType.VarChar, 50).Value = "";
                cmdS.Parameters.Add("@cuenta3", System.Data.SqlDbType.VarChar, 50).Value = "";
                cmdS.Parameters.Add("@centros", System.Data.SqlDbType.VarChar, 50).Value = "";

                cnSQL.Open();

                var pRes = cmdS.Parameters.Add("@Resultado", System.Data.SqlDbType.Int);
                pRes.Direction = System.Data.ParameterDirection.Output;
                var pMsg = cmdS.Parameters.Add("@Mensaje", System.Data.SqlDbType.VarChar, 300);
                pMsg.Direction = System.Data.ParameterDirection.Output;

                cmdS.ExecuteNonQuery();
                int oResultado = Convert.ToInt32(pRes.Value);
                string oMensaje = pMsg.Value?.ToString();
            }
        }

        /// <summary>
        /// Obtiene el contenido del XML de una factura mediante dbo.spXMLFactura.
        /// </summary>
        public DataSet XmlFactura(string serie, int codfactura, int codempresa)
        {
            // Loads all result sets of the invoice XML procedure for one document; exceptions go
            // to the caller. AddWithValue infers SQL types from the .NET values, so serie is sent
            // as nvarchar, and @tipoop is fixed at 1.
            using (var cn = new System.Data.SqlClient.SqlConnection(pCnStr))
            using (var cmd = new System.Data.SqlClient.SqlCommand("dbo.spXMLFactura", cn))
            {
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@codempresa", codempresa);
                cmd.Parameters.AddWithValue("@codserie", serie);
                cmd.Parameters.AddWithValue("@iddoc", codfactura);
                cmd.Parameters.AddWithValue("@tipoop", 1);

                var ds = new System.Data.DataSet();
                new System.Data.SqlClient.SqlDataAdapter(cmd).Fill(ds);
                return ds;
            }
        }
    }
}
