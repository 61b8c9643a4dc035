/*
 * Checks how DBDatos builds its SQL connection string. The string comes either from a generic
 * Windows credential, whose target name is read from a text file in the user's Personal folder,
 * or, when that gives nothing usable, from an encrypted legacy file that is then copied into the
 * main credential. Each test saves the files and the main credential it overwrites and puts them
 * back in finally. CadenaNueva builds DBDatos instances before reading the static string, then
 * parses it with SqlConnectionStringBuilder so the asserts compare fields rather than raw text.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using CredentialManagement;
using Xunit;

namespace DBAccess.Tests
{
    // Cadena de conexión de DBDatos: credencial guardada y archivo legacy migrado.
    // Se respaldan y restauran los archivos del usuario que la prueba toca.
    public class DBDatosConexionTests
    {
        /// <summary>
        /// Shared folder under the Personal special folder; each test creates it before writing the
        /// files below.
        /// </summary>
        static readonly string Carpeta = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Bradaren");
        /// <summary>
        /// Holds the credential target name that DBDatos is expected to try first.
        /// </summary>
        static readonly string ArchivoTarget = Path.Combine(Carpeta, "CredentialTargetName.txt");
        /// <summary>
        /// Legacy file with one encrypted value per line, read only by the migration test.
        /// </summary>
        static readonly string ArchivoLegacy = Path.Combine(Carpeta, "lemalheurdel'amour.txt");

        /// <summary>
        /// Returns null when the file is absent, and Restaurar takes null to mean the file did not
        /// exist before the test.
        /// </summary>
        static string Leer(string ruta) => File.Exists(ruta) ? File.ReadAllText(ruta) : null;

        /// <summary>
        /// Puts a file back as it was: deletes it if it did not exist before, otherwise rewrites
        /// the saved text.
        /// </summary>
        static void Restaurar(string ruta, string contenido)
        {
            if (contenido == null) File.Delete(ruta); else File.WriteAllText(ruta, contenido);
        }

        /// <summary>
        /// The connection data travels in the credential's Password as semicolon-separated pairs
        /// (servidor, baseDatos, usuario, clave, winAuth), the same format the migration test
        /// expects in the main credential.
        /// </summary>
        static Credential Guardar(string target, string password)
        {
            var cred = new Credential { Target = target, Type = CredentialType.Generic, PersistanceType = PersistanceType.LocalComputer, Username = "Bradaren", Password = password };
            cred.Save();
            return cred;
        }

        /// <summary>
        /// ModoSilencioso is set before any DBDatos is built, and two instances are constructed
        /// before the static string is read. A null result becomes an empty string, so the builder
        /// parses nothing and the asserts fail on the field values.
        /// </summary>
        static SqlConnectionStringBuilder CadenaNueva()
        {
            UiAmbient.ModoSilencioso = true;
            new DBDatos(1);
            new DBDatos();
            return new SqlConnectionStringBuilder(DBDatos.ObtenerCadenaConexion() ?? "");
        }

        [Fact]
        public void LaCadenaSeArmaDesdeLaCredencialDelTargetPreferido()
        {
            // Created first so the target file can be written on a profile that lacks the folder.
            Directory.CreateDirectory(Carpeta);
            string targetAnterior = Leer(ArchivoTarget);
            try
            {
                Guardar("Bradaren.Sql.PruebaDBAccess", "servidor=srvprueba\\sql;baseDatos=Contable;usuario=ana;clave=x1;winAuth=N");
                File.WriteAllText(ArchivoTarget, "Bradaren.Sql.PruebaDBAccess");

                var b = CadenaNueva();
                Assert.Equal("srvprueba\\sql", b.DataSource);
                Assert.Equal("Contable", b.InitialCatalog);
                Assert.Equal("ana", b.UserID);
                Assert.Equal("x1", b.Password);
                // winAuth=N in the credential must give IntegratedSecurity false.
                Assert.False(b.IntegratedSecurity);
            }
            finally { Restaurar(ArchivoTarget, targetAnterior); }
        }

        [Fact]
        public void ElArchivoLegacySeLeeYSeMigraAlAlmacenDeCredenciales()
        {
            Directory.CreateDirectory(Carpeta);
            string targetAnterior = Leer(ArchivoTarget), legacyAnterior = Leer(ArchivoLegacy);
            var main = new Credential { Target = "Bradaren.Sql.Main", Type = CredentialType.Generic };
            // Records whether a main credential existed, so finally can put its password back.
            bool habiaMain = main.Load();
            try
            {
                // Sin credencial útil: Main vacía y el target preferido no existe.
                Guardar("Bradaren.Sql.Main", "");
                // Points the preferred target at a name that has no saved credential, leaving only
                // the legacy file as a source.
                File.WriteAllText(ArchivoTarget, "Bradaren.Sql.PruebaSinCredencial");
                var db = new DBDatos(1);
                // Lines in order: server, database, user, password, winAuth flag, each encrypted
                // with the Encriptar of a DBDatos(1).
                File.WriteAllLines(ArchivoLegacy, Array.ConvertAll(new[] { "srvlegacy", "Nomina", "luis", "p@ss1", "N" }, db.Encriptar));

                var b = CadenaNueva();
                Assert.Equal("srvlegacy", b.DataSource);
                Assert.Equal("Nomina", b.InitialCatalog);
                Assert.Equal("p@ss1", b.Password);

                var migrada = new Credential { Target = "Bradaren.Sql.Main", Type = CredentialType.Generic };
                Assert.True(migrada.Load());
                // The migration writes the legacy values into the main credential in the same pair
                // format Guardar uses.
                Assert.Equal("servidor=srvlegacy;baseDatos=Nomina;usuario=luis;clave=p@ss1;winAuth=N", migrada.Password);
                // After migrating, the target file is rewritten to name the main credential.
                Assert.Equal("Bradaren.Sql.Main", File.ReadAllText(ArchivoTarget));
            }
            finally
            {
                Restaurar(ArchivoTarget, targetAnterior);
                Restaurar(ArchivoLegacy, legacyAnterior);
                Guardar("Bradaren.Sql.Main", habiaMain ? main.Password : "");
            }
        }

        [Fact]
        public void CambiarAUnAliasSinCredencialFallaAunqueExistaLaPrincipal()
        {
            Directory.CreateDirectory(Carpeta);
            string targetAnterior = Leer(ArchivoTarget);
            var main = new Credential { Target = "Bradaren.Sql.Main", Type = CredentialType.Generic };
            bool habiaMain = main.Load();
            try
            {
                Guardar("Bradaren.Sql.Main", "servidor=srvmain;baseDatos=Principal;usuario=ana;clave=x1;winAuth=N");
                // Passes even though the main credential holds a complete string, so the alias
                // lookup does not fall back to it; the out message has to name the alias.
                Assert.False(DBDatos.CambiarConexionPorAlias("PruebaSinCredencial", out string mensaje));
                Assert.Contains("PruebaSinCredencial", mensaje);
            }
            finally
            {
                Restaurar(ArchivoTarget, targetAnterior);
                Guardar("Bradaren.Sql.Main", habiaMain ? main.Password : "");
            }
        }
    }
}
