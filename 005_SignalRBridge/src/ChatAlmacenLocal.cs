/*
 * Picks a storage backend for each chat scope and provides shared file helpers for the disk
 * stores. Configurar registers output and index store factories. AlmacenSalida and AlmacenIndice
 * call those factories only for durable scopes, and fall back to a new in-memory store when there
 * is no factory, the factory throws, or it returns null. CarpetaDeAmbito hashes a durable scope
 * into a folder name, and EscribirAtomico writes files through a temporary file.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace SignalRBridge
{
    public static class ChatAlmacenLocal
    {
        /// <summary>
        /// Sync guards only the two factory fields, and each factory is read under the lock but
        /// invoked outside it.
        /// </summary>
        private static readonly object Sync = new object();
        private static readonly Regex NombreSeguro = new Regex("^[A-Za-z0-9._-]{1,128}$", RegexOptions.CultureInvariant);
        private static Func<string, IChatSalidaAlmacen> _fabricaSalida;
        private static Func<string, IChatIndiceAlmacen> _fabricaIndice;

        public static void Configurar(Func<string, IChatSalidaAlmacen> fabricaSalida, Func<string, IChatIndiceAlmacen> fabricaIndice)
        {
            lock (Sync)
            {
                // A null argument keeps the factory already set, so the two factories can be
                // configured separately.
                if (fabricaSalida != null) _fabricaSalida = fabricaSalida;
                if (fabricaIndice != null) _fabricaIndice = fabricaIndice;
            }
        }

        public static bool EsAmbitoDurable(string ambito)
        {
            // Example: "a|b" is durable, "|b" is not because IndexOf returns 0, and
            // "instancia:a|b" is rejected by its prefix.
            return !string.IsNullOrWhiteSpace(ambito) && !ambito.StartsWith("instancia:", StringComparison.Ordinal) && ambito.IndexOf('|') > 0;
        }

        internal static IChatSalidaAlmacen AlmacenSalida(string ambito)
        {
            Func<string, IChatSalidaAlmacen> f;
            lock (Sync) f = _fabricaSalida;
            if (f != null && EsAmbitoDurable(ambito))
            {
                try
                {
                    IChatSalidaAlmacen a = f(ambito);
                    if (a != null) return a;
                }
                catch (Exception)
                {
                }
            }
            // Every fallback is a fresh memory store, so data kept in it is not shared between
            // calls.
            return new ChatSalidaAlmacenMemoria();
        }

        internal static IChatIndiceAlmacen AlmacenIndice(string ambito)
        {
            Func<string, IChatIndiceAlmacen> f;
            lock (Sync) f = _fabricaIndice;
            if (f != null && EsAmbitoDurable(ambito))
            {
                try
                {
                    IChatIndiceAlmacen a = f(ambito);
                    if (a != null) return a;
                }
                catch (Exception)
                {
                }
            }
            return new ChatIndiceAlmacenMemoria();
        }

        public static string CarpetaDeAmbito(string ambito)
        {
            if (!EsAmbitoDurable(ambito)) throw new ArgumentException("Ambito no durable.", "ambito");
            // Trimming, lowercasing and mapping '|' to ':' make " A|B " and "a|b" give the same
            // 64-character hex folder name.
            string canonico = ambito.Trim().ToLowerInvariant().Replace('|', ':');
            using (SHA256 sha = SHA256.Create())
                return ChatE2eeEngine.ToHex(sha.ComputeHash(Encoding.UTF8.GetBytes(canonico)));
        }

        public static string Sha256Hex(string texto)
        {
            using (SHA256 sha = SHA256.Create())
                return ChatE2eeEngine.ToHex(sha.ComputeHash(Encoding.UTF8.GetBytes(texto ?? string.Empty)));
        }

        internal static bool EsNombreSeguro(string nombre)
        {
            return nombre != null && NombreSeguro.IsMatch(nombre);
        }

        internal static void EscribirAtomico(string ruta, byte[] datos)
        {
            string dir = Path.GetDirectoryName(ruta);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            // A random suffix keeps concurrent writers from sharing a temp file.
            string temp = ruta + "." + Guid.NewGuid().ToString("N") + ".tmp";
            File.WriteAllBytes(temp, datos);
            try
            {
                if (File.Exists(ruta)) File.Replace(temp, ruta, null, true);
                else File.Move(temp, ruta);
            }
            catch (IOException) when (File.Exists(ruta) && File.Exists(temp))
            {
                File.Replace(temp, ruta, null, true);
            }
            finally
            {
                // On failure, the leftover temp file is removed and delete errors are ignored.
                try { if (File.Exists(temp)) File.Delete(temp); } catch (Exception) { }
            }
        }

        internal static void BorrarSilencioso(string ruta)
        {
            try { if (File.Exists(ruta)) File.Delete(ruta); } catch (Exception) { }
        }
    }
}
