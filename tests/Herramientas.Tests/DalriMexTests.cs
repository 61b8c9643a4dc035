/*
 * Builds an update zip that replaces version.cfg, adds lib/nuevo.txt and carries one entry whose
 * path climbs out of the target folder. It then runs dalriMex.exe under mono with three arguments:
 * a sleeping process's id, the zip and the application exe path. The test expects exit code 0 and
 * the sleeping process ended. It also expects the two good entries applied, the escaping entry
 * named in the output and not written, the zip deleted and nothing else in the application folder.
 */
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.IO.Compression;
using Xunit;

namespace Herramientas.Tests
{
    public class DalriMexTests
    {
        [Fact]
        public void AplicaZip_OmiteEntradaQueEscapaYCierraElLanzador()
        {
            var raiz = Procesos.CarpetaTemporal();
            var app = Directory.CreateDirectory(Path.Combine(raiz, "app")).FullName;
            File.WriteAllText(Path.Combine(app, "version.cfg"), "VersionActual=1.0");
            var zip = Path.Combine(raiz, "upd.zip");
            using (var z = ZipFile.Open(zip, ZipArchiveMode.Create))
            {
                Escribir(z, "version.cfg", "VersionActual=2.0");
                Escribir(z, "lib/nuevo.txt", "nuevo");
                Escribir(z, "../../fuera.txt", "mal");
            }
            // The sleep process plays the running launcher. Its id is the first argument, and
            // HasExited afterwards shows that the tool ended it.
            using var lanzador = Process.Start("sleep", "60");

            var (codigo, salida) = Procesos.Mono(Procesos.Salida("dalriMex.exe"),
                lanzador.Id + " \"" + zip + "\" \"" + Path.Combine(app, "Bradaren.exe") + "\"");

            Assert.Equal(0, codigo);
            Assert.True(lanzador.HasExited, salida);
            Assert.Equal("VersionActual=2.0", File.ReadAllText(Path.Combine(app, "version.cfg")));
            Assert.Equal("nuevo", File.ReadAllText(Path.Combine(app, "lib", "nuevo.txt")));
            Assert.Contains("Entrada omitida", salida);
            Assert.Contains("../../fuera.txt", salida);
            Assert.False(File.Exists(Path.Combine(raiz, "fuera.txt")));
            Assert.False(File.Exists(zip));
            Assert.Equal(new[] { "lib", "version.cfg" }, Directory.GetFileSystemEntries(app).Select(Path.GetFileName).OrderBy(n => n));
        }

        static void Escribir(ZipArchive z, string nombre, string texto)
        {
            using var w = new StreamWriter(z.CreateEntry(nombre).Open());
            w.Write(texto);
        }
    }
}
