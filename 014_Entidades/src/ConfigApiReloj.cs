/*
 * Reads the reloj API settings (client id, secret, base URL and company codes) from the active
 * rows of the ConfigApiReloj table. Every query starts with a SQL IF that checks the table or a
 * column exists, and the code treats a null row as "not configured". Any exception is caught and
 * turned into false or null. Callers therefore see the same result for missing configuration and
 * for a database failure.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class ConfigApiReloj
    {
        public string clientId { get; set; }
        public string secret { get; set; }
        public string baseUrl { get; set; }
        public int codempresaLocal { get; set; }
        public int codempresaCentral { get; set; }
        public bool permiteRelojCompartido { get; set; }

        /// <summary>
        /// Starts strings as empty and numbers as zero, so an instance built directly never holds
        /// null strings.
        /// </summary>
        public ConfigApiReloj()
        {
            clientId = "";
            secret = "";
            baseUrl = "";
            codempresaLocal = 0;
            codempresaCentral = 0;
            permiteRelojCompartido = false;
        }

        /// <summary>
        /// Only a stored value of 1 gives true. A NULL is turned into 0 by ISNULL, and a missing
        /// column or active row falls through to false.
        /// </summary>
        public static bool PermiteRelojCompartido(int codempresaLocal)
        {
            try
            {
                DBDatos db = new DBDatos();
                DataRow row = db.RegistroTablaSilencioso(
                    "IF COL_LENGTH('dbo.ConfigApiReloj','permiteRelojCompartido') IS NOT NULL " +
                    "SELECT TOP 1 CAST(ISNULL(permiteRelojCompartido,0) AS int) AS pc " +
                    "FROM dbo.ConfigApiReloj WHERE activo = 1 AND codempresaLocal = " + codempresaLocal.ToString());
                if (row == null) return false;
                return Convert.ToInt32(row["pc"]) == 1;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Does not read permiteRelojCompartido, so the returned object always has that flag false;
        /// use PermiteRelojCompartido for it.
        /// </summary>
        public static ConfigApiReloj Obtener(int codempresaLocal)
        {
            try
            {
                DBDatos db = new DBDatos();
                DataRow row = db.RegistroTablaSilencioso(
                    "IF COL_LENGTH('dbo.ConfigApiReloj','codempresaLocal') IS NOT NULL " +
                    "SELECT TOP 1 clientId, secret, " +
                    "       ISNULL(baseUrl,'') AS baseUrl, " +
                    "       codempresaLocal, " +
                    "       ISNULL(codempresaCentral,0) AS codempresaCentral " +
                    "FROM dbo.ConfigApiReloj " +
                    "WHERE activo = 1 AND codempresaLocal = " + codempresaLocal.ToString());
                // baseUrl and codempresaCentral are wrapped in ISNULL so the conversions below
                // never see DBNull.
                if (row == null) return null;
                return new ConfigApiReloj
                {
                    clientId        = row["clientId"].ToString(),
                    secret          = row["secret"].ToString(),
                    baseUrl         = row["baseUrl"].ToString(),
                    codempresaLocal = Convert.ToInt32(row["codempresaLocal"]),
                    codempresaCentral = Convert.ToInt32(row["codempresaCentral"])
                };
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Takes TOP 1 across all active rows with no company filter and no ORDER BY, so with
        /// several active rows the one returned is not fixed. The codempresa fields stay 0.
        /// </summary>
        public static ConfigApiReloj Obtener()
        {
            // Compatibilidad con codigo existente.
            try
            {
                DBDatos db = new DBDatos();
                DataRow row = db.RegistroTabla(
                    "IF OBJECT_ID('dbo.ConfigApiReloj','U') IS NOT NULL " +
                    "SELECT TOP 1 clientId, secret, ISNULL(baseUrl,'') AS baseUrl " +
                    "FROM dbo.ConfigApiReloj WHERE activo = 1");
                if (row == null) return null;
                return new ConfigApiReloj
                {
                    clientId = row["clientId"].ToString(),
                    secret   = row["secret"].ToString(),
                    baseUrl  = row["baseUrl"].ToString()
                };
            }
            catch
            {
                return null;
            }
        }
    }
}
