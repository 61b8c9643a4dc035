using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using ZalvaDex.Core;

internal class Program
{
    /// <summary>
    /// Punto de entrada. Acepta los mismos parámetros que la sonda interna
    /// <c>--bradaren-healthcheck</c>. Comprueba la instalación de <c>Bradaren.exe</c>
    /// del producto indicado en <c>--producto</c> y reporta el resultado por el conducto.</summary>
    /// <remarks>
    /// <para>Se comprueba, por este orden, la versión declarada en <c>version.cfg</c>,
    /// que el ejecutable y su configuración existen y son válidos, que los ensamblados tienen
    /// cabecera PE y, según el producto, la cadena de conexión SQL o la <c>ApiBaseUrl</c>.</para>
    /// <para><c>ShellReady</c> describe lo que se acaba de probar y nada más: no se arranca la
    /// interfaz, ni se contacta el backend, ni se abre conexión con la base de datos.</para>
    /// <para>Códigos de salida: 0 sano y reportado, 2 parámetros inválidos, 3 degradado y
    /// reportado, 1 en cualquier otro caso.</para>
    /// </remarks>
    private static int Main(string[] args)
    {
        // Returns the text after the first '=' on the first line starting with VersionActual,
        // trimmed. Returns null when the file is missing or no such line has an '=' after its
        // first character.
        string LeerVersion(string ruta)
        {
            if (!File.Exists(ruta)) return null;
            foreach (string linea in File.ReadAllLines(ruta))
            {
                string recortada = linea.Trim();
                if (recortada.StartsWith("VersionActual", StringComparison.OrdinalIgnoreCase))
                {
                    int igual = recortada.IndexOf('=');
                    if (igual > 0) return recortada.Substring(igual + 1).Trim();
                }
            }
            return null;
        }

        string PrimeraCadenaDeConexion(XDocument doc)
        {
            if (doc == null) return null;
            foreach (XElement add in doc.Descendants(XName.Get("connectionStrings")).Elements(XName.Get("add")))
            {
                string cadena = (string)add.Attribute(XName.Get("connectionString"));
                if (!string.IsNullOrWhiteSpace(cadena)) return cadena;
            }
            return null;
        }

        string ValorAppSetting(XDocument doc, string clave)
        {
            if (doc == null) return null;
            foreach (XElement add in doc.Descendants(XName.Get("appSettings")).Elements(XName.Get("add")))
            {
                if (string.Equals((string)add.Attribute(XName.Get("key")), clave, StringComparison.OrdinalIgnoreCase))
                    return (string)add.Attribute(XName.Get("value"));
            }
            return null;
        }

        // Checks only the PE framing: the file starts with "MZ", the 4-byte little-endian pointer
        // at offset 0x3C is read, and "PE\0\0" must sit at that offset. Any I/O error counts as
        // invalid, not as an exception.
        bool EsPeValido(string ruta)
        {
            try
            {
                using var fs = File.OpenRead(ruta);
                var cab = new byte[2];
                if (fs.Read(cab, 0, 2) != 2 || cab[0] != (byte)'M' || cab[1] != (byte)'Z') return false;
                fs.Position = 0x3C; /* e_lfanew */
                var puntero = new byte[4];
                if (fs.Read(puntero, 0, 4) != 4) return false;
                int off = BitConverter.ToInt32(puntero, 0);
                // The pointer must leave room for the 4-byte signature. For example, in a 100-byte
                // file an offset of 96 passes and 97 is rejected. Zero or negative offsets are
                // rejected too.
                if (off <= 0 || off > fs.Length - 4) return false;
                fs.Position = off;
                var pe = new byte[4];
                return fs.Read(pe, 0, 4) == 4 && pe[0] == (byte)'P' && pe[1] == (byte)'E' && pe[2] == 0 && pe[3] == 0;
            }
            catch { return false; }
        }

        /* 1) Solicitud válida y nombre de conducto sano. Sin ellos no hay a quién reportar. */
        HealthCheckRequest solicitud;
        if (!HealthCheckProtocol.TryLeerSolicitud(args, out solicitud))
        {
            Console.Error.WriteLine("Uso: Bradaren.Updater.HealthProbe.exe --bradaren-healthcheck " +
                "--operacion=<id> --token=<tok> --pipe=<nombre> --version-esperada=<x.y.z.w> " +
                "[--producto=comercial|legacy]");
            return 2;
        }
        // The trailing separator is removed so that baseDir has a consistent form. Path.Combine
        // works with or without it.
        string baseDir = AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
        if (!HealthCheckProtocol.EsProductoConocido(solicitud.Producto))
        {
            Console.Error.WriteLine("Falta o es invalido --producto=<comercial|legacy>.");
            return 2;
        }
        // EsProductoConocido has already passed here, so anything that is not legacy is treated as
        // comercial.
        bool esLegacy = string.Equals(solicitud.Producto, HealthCheckClient.ProductoLegacy, StringComparison.OrdinalIgnoreCase);
        string productoReportado = esLegacy ? HealthCheckClient.ProductoLegacy : HealthCheckClient.ProductoComercial;

        /* Identidad del ejecutable al que apunta esta ruta, tomada ANTES de la sonda y enviada con
           cada informe. Sólo se lee; nunca se escribe sobre él. */
        var ejecutable = HealthCheckClient.DescribirEjecutable(Path.Combine(baseDir, "Bradaren.exe"));

        /* 2) La sonda en sí. Cada fase prepara o amplía el informe que se mandará al final. */
        string etapa = "ProcessStarted";
        // Each phase below runs only while estado is still "ok". The first failure keeps its
        // detalle, and etapa stays at the last stage reached.
        string estado = "ok";
        string dependencia = null;
        string detalle = "";
        string versionLeida = null;
        try
        {
            versionLeida = LeerVersion(Path.Combine(baseDir, "version.cfg"));
            if (string.IsNullOrWhiteSpace(versionLeida))
            {
                estado = "error";
                detalle = "No se pudo leer VersionActual de version.cfg.";
            }
            else if (!string.IsNullOrWhiteSpace(solicitud.VersionEsperada)
                     && !string.Equals(versionLeida, solicitud.VersionEsperada.Trim(), StringComparison.OrdinalIgnoreCase))
            {
                estado = "error";
                detalle = $"version.cfg dice {versionLeida} y se esperaba {solicitud.VersionEsperada}.";
            }

            // Stays null unless the load succeeds. The product checks run only when estado is
            // "ok", which here implies cfg was loaded.
            XDocument cfg = null;
            if (estado == "ok")
            {
                etapa = "ConfigurationLoaded";
                var exe = Path.Combine(baseDir, "Bradaren.exe");
                if (!File.Exists(exe))
                {
                    estado = "error";
                    detalle = "Falta Bradaren.exe.";
                }
                else if (!EsPeValido(exe))
                {
                    estado = "error";
                    detalle = "Bradaren.exe no tiene una cabecera PE valida.";
                }
                else
                {
                    var cfgPath = exe + ".config";
                    if (!File.Exists(cfgPath))
                    {
                        estado = "error";
                        detalle = "Falta Bradaren.exe.config: la aplicacion no puede arrancar sin su configuracion.";
                    }
                    else
                    {
                        try { cfg = XDocument.Load(cfgPath); }
                        catch (Exception ex)
                        {
                            estado = "error";
                            detalle = "Bradaren.exe.config no es XML valido: " + ex.Message;
                        }
                    }
                }
            }

            if (estado == "ok")
            {
                etapa = "DependenciesLoaded";
                /* Barrido superficial: que todos los ensamblados son PE completos. Un ensamblado
                   truncado o ausente es la corrupción típica de una copia interrumpida. */
                var dañados = new List<string>();
                // Only the top directory is scanned. The scan stops after five damaged files so
                // detalle stays short, so the list may be incomplete.
                foreach (var dll in Directory.EnumerateFiles(baseDir, "*.dll", SearchOption.TopDirectoryOnly))
                    if (!EsPeValido(dll)) { dañados.Add(Path.GetFileName(dll)); if (dañados.Count >= 5) break; }
                if (dañados.Count > 0)
                {
                    estado = "error";
                    detalle = "Ensamblados con cabecera invalida: " + string.Join(", ", dañados);
                }
            }

            if (estado == "ok")
            {
                /* Comprobaciones por producto. En ambos casos no se abre nada que arrastre datos:
                   ni se contacta el backend ni se conecta a la base. */
                etapa = "ShellReady";
                if (esLegacy)
                {
                    dependencia = "sqlserver";
                    var cadena = PrimeraCadenaDeConexion(cfg);
                    // A missing connection string is reported as degradado rather than error,
                    // because the application can still start.
                    if (string.IsNullOrWhiteSpace(cadena))
                    {
                        estado = "degradado";
                        detalle = "Legacy sin cadena de conexion configurada; se definira en el primer arranque.";
                    }
                    else if (!cadena.Contains("data source", StringComparison.OrdinalIgnoreCase)
                          && !cadena.Contains("server", StringComparison.OrdinalIgnoreCase))
                    {
                        estado = "degradado";
                        detalle = "La cadena de conexion de Legacy no declara servidor.";
                    }
                    else
                    {
                        detalle = "Binarios, configuracion y cadena de conexion SQL verificados sin abrir conexion ni ejecutar sentencias.";
                    }
                }
                else
                {
                    dependencia = "backend";
                    var apiBaseUrl = ValorAppSetting(cfg, "ApiBaseUrl");
                    if (string.IsNullOrWhiteSpace(apiBaseUrl))
                    {
                        estado = "error";
                        // The stage is moved back because the fault lies in the configuration, not
                        // in the shell.
                        etapa = "ConfigurationLoaded";
                        detalle = "Comercial sin ApiBaseUrl en Bradaren.exe.config.";
                    }
                    else
                    {
                        /* Sólo se comprueba que el cliente HTTP se inicializa: no se hace ninguna llamada. */
                        if (!Uri.TryCreate(apiBaseUrl.Trim(), UriKind.Absolute, out var uriApi)
                            || (uriApi.Scheme != Uri.UriSchemeHttp && uriApi.Scheme != Uri.UriSchemeHttps))
                        {
                            estado = "error";
                            etapa = "ConfigurationLoaded";
                            detalle = "ApiBaseUrl no es una URL http(s) absoluta: " + apiBaseUrl;
                        }
                        else
                        {
                            using var probeHttp = new System.Net.Http.HttpClient { BaseAddress = uriApi };
                            detalle = "Binarios, configuracion y cliente HTTP inicializados sin contactar el backend.";
                        }
                    }
                }
            }

            if (estado == "ok")
            {
                etapa = "Healthy";
            }
        }
        catch (Exception ex)
        {
            estado = "error";
            detalle = "Excepcion en la sonda (" + etapa + "): " + ex.Message;
        }

        // When version.cfg gave nothing, the report carries the expected version instead. It may
        // be null if neither is available.
        var versionParaInforme = versionLeida ?? solicitud.VersionEsperada;

        /* 3) Si no hubo error, primero se reporta la etapa DependenciesLoaded y después el
              resultado final de la sonda. */
        if (estado != "error")
        {
            // For ok and degradado, two reports are sent over the pipe. The result of this first
            // one is discarded, and the exit code depends only on the final report.
            HealthCheckClient.Reportar(solicitud, versionParaInforme, "ok", "DependenciesLoaded",
                "Binarios y configuracion local verificados por la sonda.", null,
                productoReportado, ejecutable);
        }
        var reportado = HealthCheckClient.Reportar(solicitud, versionParaInforme, estado, etapa, detalle,
            dependencia, productoReportado, ejecutable);

        Console.Out.WriteLine($"salud={estado} etapa={etapa} producto={productoReportado} " +
                              $"reportado={reportado} detalle={detalle}");

        /* `degradado` NO es un éxito: si el informe se entrega sale con un código propio (3),
           distinto de 0 y de 1. Un fallo o un informe no entregado sale con 1. */
        if (estado == "degradado")
            return reportado ? 3 : 1;
        // Exit code 0 requires both a healthy probe and a delivered report. An undelivered ok
        // report exits with 1.
        return (estado == "ok" && reportado) ? 0 : 1;
    }
}
