/*
 * Runs the health probe under mono against a throwaway installation and a named-pipe server that
 * mimics the updater's, then checks the exit code and the JSON lines the probe reported.
 * Instalacion builds the folder, and Escuchar serves a given number of connections and collects
 * one line from each. Sondear ties them together with a fresh pipe name and starts the server
 * before the probe runs. A healthy folder gives two reports and exit 0, a broken assembly gives
 * one error report and exit 1, and bad arguments give exit 2.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;
using Xunit;

namespace Herramientas.Tests
{
    public class HealthProbeTests
    {
        const string Sonda = "Bradaren.Updater.HealthProbe.exe";

        // Carpeta de instalación con la sonda dentro: la sonda revisa su propia carpeta.
        static string Instalacion()
        {
            var dir = Procesos.CarpetaTemporal();
            File.Copy(Procesos.Salida(Sonda), Path.Combine(dir, Sonda));
            // The same binary is also placed as Bradaren.exe, so the folder holds the main exe
            // next to its version.cfg and config file.
            File.Copy(Procesos.Salida(Sonda), Path.Combine(dir, "Bradaren.exe"));
            File.WriteAllText(Path.Combine(dir, "version.cfg"), "VersionActual=1.2.3.4\r\n");
            File.WriteAllText(Path.Combine(dir, "Bradaren.exe.config"),
                "<configuration><appSettings><add key=\"ApiBaseUrl\" value=\"http://127.0.0.1:5080/\"/></appSettings></configuration>");
            return dir;
        }

        // Servidor del conducto como el del actualizador: una línea JSON por conexión, contesta "OK".
        static Task<List<string>> Escuchar(string pipe, int informes) => Task.Run(() =>
        {
            var recibidos = new List<string>();
            // Allows one server instance. Disconnect after each reply frees that instance for the
            // next connection.
            using var servidor = new NamedPipeServerStream(pipe, PipeDirection.InOut, 1);
            for (int i = 0; i < informes; i++)
            {
                servidor.WaitForConnection();
                // The reader and writer are not disposed, because disposing them would close the
                // pipe stream that the loop reuses.
                recibidos.Add(new StreamReader(servidor).ReadLine());
                new StreamWriter(servidor) { AutoFlush = true }.WriteLine("OK");
                servidor.Disconnect();
            }
            return recibidos;
        });

        static (int, string, List<string>) Sondear(string dir, int informes)
        {
            // A GUID suffix keeps pipe names unique between tests and between runs.
            var pipe = "BradarenHealth." + Guid.NewGuid().ToString("N");
            var servidor = Escuchar(pipe, informes);
            var (codigo, salida) = Procesos.Mono(Path.Combine(dir, Sonda),
                "--bradaren-healthcheck --operacion=op1 --token=tk1 --pipe=" + pipe + " --version-esperada=1.2.3.4 --producto=comercial");
            // Waits at most ten seconds for the expected number of reports. The probe's output
            // becomes the failure message.
            Assert.True(servidor.Wait(TimeSpan.FromSeconds(10)), salida);
            return (codigo, salida, servidor.Result);
        }

        [Fact]
        public void InstalacionSana_ReportaDosVecesYSaleConCero()
        {
            var (codigo, salida, informes) = Sondear(Instalacion(), 2);

            Assert.Equal(0, codigo);
            Assert.Contains("\"etapa\":\"DependenciesLoaded\"", informes[0]);
            Assert.Contains("\"token\":\"tk1\"", informes[1]);
            Assert.Contains("\"estado\":\"ok\",\"etapa\":\"Healthy\",\"dependencia\":\"backend\",\"producto\":\"comercial\"", informes[1]);
        }

        [Fact]
        public void EnsambladoTruncado_ReportaErrorYSaleConUno()
        {
            var dir = Instalacion();
            // The file starts like a Windows executable but is cut short, so it cannot load as an
            // assembly.
            File.WriteAllText(Path.Combine(dir, "Roto.dll"), "MZ truncado");

            var (codigo, salida, informes) = Sondear(dir, 1);

            Assert.Equal(1, codigo);
            Assert.Contains("\"estado\":\"error\",\"etapa\":\"DependenciesLoaded\"", informes[0]);
            Assert.Contains("Roto.dll", informes[0]);
        }

        /// <summary>
        /// The first row lacks --pipe and the second names an unexpected product. Both run the
        /// probe from the build output with no pipe server listening.
        /// </summary>
        [Theory]
        [InlineData("--bradaren-healthcheck --operacion=op1 --token=tk1 --producto=comercial")]
        [InlineData("--bradaren-healthcheck --operacion=op1 --token=tk1 --pipe=p --producto=otro")]
        public void ParametrosInvalidos_SaleConDos(string argumentos)
        {
            var (codigo, salida) = Procesos.Mono(Procesos.Salida(Sonda), argumentos);

            Assert.Equal(2, codigo);
            Assert.Contains("--producto=", salida);
        }
    }
}
