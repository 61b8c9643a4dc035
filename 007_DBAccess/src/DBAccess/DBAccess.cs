/*
 * Resolves the database connection string and holds small process-wide state for the data layer.
 * ConfigRemoto reads an encrypted URL from remoto.cfg in the user's Documents subfolder. It
 * downloads a Base64 AES-encrypted connection string from that URL, decrypts it with the embedded
 * key, and keeps a DPAPI-protected copy in conn.cache, which is returned when the download or
 * decryption fails. solonumeral keeps three strings in static fields behind one lock, so every
 * instance reads and writes the same values. VariablesGlobales holds one static string, and
 * SimpleFileCopy copies a file into a target folder under a new name, creating the folder first.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Windows.Forms;
using CredentialManagement;

namespace DBAccess
{
    class VariablesGlobales
    {

        /// <summary>
        /// Static backing field, so a value set anywhere is seen by all code in the process, with
        /// no locking.
        /// </summary>
        private static string Glo_V1;
        public static string V1
        {
            set { Glo_V1 = value; }
            get { return Glo_V1; }
        }
    }
    [Obsolete("Legacy xnumero.txt. Usar SqlBatchBuffer/DBDatos.IniciarBatch().")]
    public class solonumeral
    {
        private string pn1;
        private string pn2;
        private string pn3;
        public string n1 { get { return pn1; } set { pn1 = value; } }
        public string n2 { get { return pn2; } set { pn2 = value; } }
        public string n3 { get { return pn3; } set { pn3 = value; } }
        public solonumeral()
        {
        }

        /// <summary>
        /// Clears the shared SqlBatchBuffer first, then resets the three values. n3 returns to
        /// "select 0", while E_soloNumeral maps a null n3 to "0". Exceptions are swallowed, so if
        /// ClearBuffer throws, the old values stay in place.
        /// </summary>
        public void IniciaBuff()
        {
            try
            {
                SqlBatchBuffer.ClearBuffer();
                lock (_stateLock)
                {
                    _memN1 = "0";
                    _memN2 = "0";
                    _memN3 = "select 0";
                }
            }
            catch (Exception){}
        }

        /// <summary>
        /// Null arguments are stored as "0". The fields are static, so writing through one instance
        /// changes what every other instance reads.
        /// </summary>
        public void E_soloNumeral(string n1, string n2, string n3)
        {
            try
            {
                lock (_stateLock)
                {
                    _memN1 = n1 ?? "0";
                    _memN2 = n2 ?? "0";
                    _memN3 = n3 ?? "0";
                }
            }
            catch (Exception){}
        }

        /// <summary>
        /// Outputs start at "0" so callers get defined values even if the read fails. The lock
        /// makes the three values come from one consistent write.
        /// </summary>
        public void L_soloNumeral(out string n1, out string n2, out string n3)
        {
            n1 = "0";
            n2 = "0";
            n3 = "0";
            
            try
            {
                lock (_stateLock)
                {
                    n1 = _memN1;
                    n2 = _memN2;
                    n3 = _memN3;
                }
            }
            catch (Exception){}
        }

        /// <summary>
        /// One lock shared by all instances, guarding the three static fields together.
        /// </summary>
        private static readonly object _stateLock = new object();
        private static string _memN1 = "0";
        private static string _memN2 = "0";
        private static string _memN3 = "select 0";
    }

    // ?? Resolución de Connection String ?????????????????????????????????????
    internal static class ConfigRemoto
    {
        /// <summary>
        /// Both files live in Documents\&lt;carpeta&gt;, as built by RutaCarpeta.
        /// </summary>
        private const string ArchivoCfg = "remoto.cfg";
        private const string ArchivoCache = "conn.cache";

        // AES-256 interno (valores de ejemplo, reemplazar por la clave real)
        private static readonly byte[] _aesKey = new byte[]
        {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };
        /// <summary>
        /// DescifrarAES and CifrarAES share this key and IV, which a value produced by
        /// CifrarParaServidor needs in order to round-trip.
        /// </summary>
        private static readonly byte[] _aesIV = new byte[]
        {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };

        // Obtiene la ruta de la carpeta documentos\<carpeta>
        private static string RutaCarpeta(string carpeta)
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                carpeta);
        }

        // ¿Está configurada la conexión remota?
        public static bool EstaConfigurado(string carpeta)
        {
            // Only checks that remoto.cfg exists, not that it decrypts or that the host answers.
            return File.Exists(Path.Combine(RutaCarpeta(carpeta), ArchivoCfg));
        }

        // Resolución principal:
        //   1) Lee remoto.cfg
        //   2) Descifra con la función recibida para obtener la URL del hosting
        //   3) Descarga la CN cifrada del hosting (siempre, no solo si la URL cambió)
        //   4) Descifra con la clave AES interna
        //   5) Guarda localmente cifrada con DPAPI para offline
        //   6) Si el hosting no responde: usa conn.cache (DPAPI)
        //   7) Si nada disponible: devuelve null
        public static string ObtenerConexion(string carpeta, Func<string, string> desEncriptar)
        {
            // A null from LeerUrl (missing cfg or a read error) returns here without touching
            // conn.cache, so the offline copy is used only while remoto.cfg is present.
            string url = LeerUrl(carpeta, desEncriptar);
            if (string.IsNullOrEmpty(url)) return null;

            // A failure in the download, Base64 decoding or decryption falls through to the cache.
            // GuardarCache swallows its own errors, so a freshly downloaded value is still
            // returned.
            try
            {
                using (System.Net.WebClient wc = new System.Net.WebClient())
                {
                    wc.Headers[System.Net.HttpRequestHeader.UserAgent] = "Bradaren/1.0";
                    // El servidor almacena la CN cifrada con la misma clave AES interna
                    string b64 = wc.DownloadString(url).Trim();
                    // Throws on invalid Base64 or bad padding, which sends control to the cached
                    // copy.
                    string cnStr = DescifrarAES(b64);
                    GuardarCache(carpeta, cnStr);
                    return cnStr;
                }
            }
            catch { }

            // Offline: intentar la última versión guardada
            return CargarCache(carpeta);
        }

        // Cifra un connection string para subir al servidor
        public static string CifrarParaServidor(string connectionString)
        {
            // Inverse of DescifrarAES: UTF-8 bytes, AES-CBC with the same key and IV, then Base64.
            // The result is the text the host must serve at the URL.
            byte[] encrypted = CifrarAES(Encoding.UTF8.GetBytes(connectionString));
            return Convert.ToBase64String(encrypted);
        }

        // Escribe remoto.cfg con la URL cifrada usando la función que reciba el caller
        public static void GuardarUrl(string carpeta, string url, Func<string, string> encriptar)
        {
            // Creates the folder if needed so a first configuration can be saved. The caller's
            // encriptar must be reversible by the function later passed to ObtenerConexion.
            string dir = RutaCarpeta(carpeta);
            if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, ArchivoCfg), encriptar(url), Encoding.UTF8);
        }

        // Elimina remoto.cfg y conn.cache
        public static void DesactivarRemoto(string carpeta)
        {
            // Each delete runs on its own with errors ignored, so a failure on one file does not
            // stop the other.
            try { File.Delete(Path.Combine(RutaCarpeta(carpeta), ArchivoCfg)); } catch { }
            try { File.Delete(Path.Combine(RutaCarpeta(carpeta), ArchivoCache)); } catch { }
        }

        private static string LeerUrl(string carpeta, Func<string, string> desEncriptar)
        {
            try
            {
                string path = Path.Combine(RutaCarpeta(carpeta), ArchivoCfg);
                if (!File.Exists(path)) return null;
                string raw = File.ReadAllText(path, Encoding.UTF8).Trim();
                // If the caller's decrypt function throws, the raw file text is used as the URL,
                // so a plain-text URL still works.
                try { return desEncriptar(raw); }
                catch { return raw; } // compatibilidad formato antiguo sin cifrado
            }
            catch { return null; }
        }

        private static string DescifrarAES(string base64)
        {
            // Throws FormatException on non-Base64 input, which ObtenerConexion catches.
            byte[] datos = Convert.FromBase64String(base64);
            using (System.Security.Cryptography.Aes aes = System.Security.Cryptography.Aes.Create())
            {
                aes.Key = _aesKey;
                aes.IV = _aesIV;
                // CBC with the default PKCS7 padding of Aes.Create, the same settings CifrarAES
                // uses.
                aes.Mode = System.Security.Cryptography.CipherMode.CBC;
                using (System.Security.Cryptography.ICryptoTransform dec = aes.CreateDecryptor())
                using (MemoryStream ms = new MemoryStream(datos))
                using (System.Security.Cryptography.CryptoStream cs = new System.Security.Cryptography.CryptoStream(ms, dec, System.Security.Cryptography.CryptoStreamMode.Read))
                using (StreamReader sr = new StreamReader(cs, Encoding.UTF8))
                    return sr.ReadToEnd();
            }
        }

        private static byte[] CifrarAES(byte[] datos)
        {
            using (System.Security.Cryptography.Aes aes = System.Security.Cryptography.Aes.Create())
            {
                aes.Key = _aesKey;
                aes.IV = _aesIV;
                aes.Mode = System.Security.Cryptography.CipherMode.CBC;
                using (System.Security.Cryptography.ICryptoTransform enc = aes.CreateEncryptor())
                using (MemoryStream ms = new MemoryStream())
                {
                    // FlushFinalBlock writes the padded last block before the buffer is read.
                    // MemoryStream.ToArray still works after the CryptoStream closes it.
                    using (System.Security.Cryptography.CryptoStream cs = new System.Security.Cryptography.CryptoStream(ms, enc, System.Security.Cryptography.CryptoStreamMode.Write))
                    { cs.Write(datos, 0, datos.Length); cs.FlushFinalBlock(); }
                    return ms.ToArray();
                }
            }
        }

        private static void GuardarCache(string carpeta, string cnStr)
        {
            try
            {
                // DPAPI with CurrentUser scope means another user account cannot unprotect
                // conn.cache, and CargarCache then returns null.
                byte[] data = System.Security.Cryptography.ProtectedData.Protect(
                    Encoding.UTF8.GetBytes(cnStr), null,
                    System.Security.Cryptography.DataProtectionScope.CurrentUser);
                // The folder exists here, because ObtenerConexion only gets this far after reading
                // remoto.cfg from it. Write errors are ignored.
                File.WriteAllBytes(Path.Combine(RutaCarpeta(carpeta), ArchivoCache), data);
            }
            catch { }
        }

        private static string CargarCache(string carpeta)
        {
            try
            {
                string path = Path.Combine(RutaCarpeta(carpeta), ArchivoCache);
                // A missing file, a read error or a failed unprotect all return null, which
                // ObtenerConexion passes on as "nothing available".
                if (!File.Exists(path)) return null;
                byte[] dec = System.Security.Cryptography.ProtectedData.Unprotect(
                    File.ReadAllBytes(path), null,
                    System.Security.Cryptography.DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(dec);
            }
            catch { return null; }
        }
    }

    public class SimpleFileCopy
    {
        /// <summary>
        /// Copies sourcePath\fileName to targetPath\nuevoNombre, overwriting any existing file.
        /// File.Copy throws if the source file is missing, before the folder scan runs.
        /// </summary>
        public void Copiar(string sourcePath, string targetPath, string fileName, string nuevoNombre)
        {
            // Construye la ruta completa del archivo
            string fullFileName = Path.Combine(sourcePath, fileName);
            string targetFilePath = Path.Combine(targetPath, nuevoNombre);

            // Crea el destino si no existe
            Directory.CreateDirectory(targetPath);

            // Copia el archivo
            File.Copy(fullFileName, targetFilePath, overwrite: true);

            // Si sourcePath corresponde a una carpeta, busca coincidencias
            if (Directory.Exists(sourcePath))
            {
                foreach (string sourceFile in Directory.GetFiles(sourcePath))
                {
                    if (sourceFile == sourcePath + @"\\" + fileName)
                    {
                        fileName = Path.GetFileName(sourceFile);
                        targetFilePath = Path.Combine(targetPath, fileName);
                        File.Copy(sourceFile, targetFilePath, overwrite: true);
                    }
                }
            }
        }
    }
}
