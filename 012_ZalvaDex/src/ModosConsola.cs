using System.Runtime.InteropServices;
using System.Text.Json;
using ZalvaDex.Core;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging.Abstractions;

namespace ZalvaDex;

/// <summary>
/// Modos de linea de comandos del updater y rechazo de la ejecucion manual.
/// </summary>
public static class ModosConsola
{
    public const string VerificarPaquete = "--verificar-paquete";
    public const string VerificarInstalacion = "--verificar-instalacion";
    public const string InstalarPaquete = "--instalar-paquete";
    public const string PrevalidarPaquete = "--prevalidar-paquete";
    public const string Consola = "--consola";
    public const int CodigoEjecucionManual = 3;

    // GetConsoleProcessList devuelve cuantos procesos comparten esta consola. Uno
    // solo significa que la ventana es de este proceso, es decir que se abrio con
    // doble click. En PowerShell o cmd devuelve al menos dos (el shell y este proceso).
    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern uint GetConsoleProcessList(uint[] processList, uint processCount);

    /// <summary>
    /// Abrirlo a mano no sirve de nada: corre con los permisos del usuario en vez de
    /// los del servicio y mostraria errores que el servicio real no tiene. Por eso
    /// se rechaza con codigo 3, salvo que se pida expresamente --consola.
    /// </summary>
    public static bool DebeRechazarEjecucionManual(
        bool esServicio, string[] args)
        => !esServicio && !Contiene(args ?? Array.Empty<string>(), Consola);

    /// <summary>
    /// Only the exact flag is dropped, compared case-insensitively; every other argument keeps its
    /// order.
    /// </summary>
    public static string[] SinBanderaConsola(string[] args)
        => (args ?? Array.Empty<string>())
            .Where(a => !string.Equals(a, Consola, StringComparison.OrdinalIgnoreCase))
            .ToArray();

    /// <summary>
    /// Texto que ve quien hizo doble click. Nombra el servicio y dice donde esta
    /// su registro.
    /// </summary>
    public static string TextoEjecucionManual()
    {
        const string servicio = "BradarenUpdater";
        return
            "Este programa es el servicio de Windows \"" + servicio + "\" (Bradaren Updater)." +
                Environment.NewLine +
            "No se abre a mano: Windows lo ejecuta solo y actualiza Bradaren en segundo plano." +
                Environment.NewLine +
                Environment.NewLine +
            "Para ver si esta funcionando, abra PowerShell y ejecute:" + Environment.NewLine +
            "    sc.exe query " + servicio + Environment.NewLine +
                Environment.NewLine +
            "Su registro real esta en:" + Environment.NewLine +
            "    " + Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Bradaren", "Logs", "Updater") + "\\updater-<fecha UTC>.log" +
                Environment.NewLine +
                Environment.NewLine +
            "Abrirlo a mano no sirve para diagnosticar: una copia abierta asi no tiene los permisos" +
                Environment.NewLine +
            "del servicio y mostraria errores que el servicio real no tiene.";
    }

    public static int RechazarEjecucionManual()
    {
        try
        {
            Console.Out.WriteLine(TextoEjecucionManual());
        }
        catch
        {
            // la consola puede no poder escribir; el exit code sigue valiendo
        }

        // Solo cuando este proceso es dueno de SU consola (doble click) podemos
        // dar un margen para leerlo; si la consola es de otro proceso, no se espera.
        try
        {
            // The prompt only appears when this process owns its console and input is not
            // redirected, so scripts and shells never block on it.
            if (ConsolaPropia() && !Console.IsInputRedirected)
            {
                Console.Out.WriteLine();
                Console.Out.WriteLine("Presione Enter para cerrar (se cierra sola en 60 segundos).");
                // ReadLine no admite timeout: se lee en otra tarea y se espera acotado.
                _ = Task.Run(() => Console.ReadLine()).Wait(TimeSpan.FromSeconds(60));
            }
        }
        catch
        {
        }

        return CodigoEjecucionManual;
    }

    private static bool ConsolaPropia()
    {
        try
        {
            var pids = new uint[4];
            // A buffer of four is enough, since only a count of exactly one matters here. A larger
            // count, a zero from failure, or a missing API all count as a shared console.
            return GetConsoleProcessList(pids, (uint)pids.Length) == 1;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Atiende los modos de linea de comandos. Devuelve el codigo de salida del
    /// modo ejecutado, o null si los argumentos no piden ninguno.
    /// </summary>
    public static int? Intentar(string[] args)
    {
        if (args == null || args.Length == 0) return null;

        // Installation check wins over the others. Then install, prevalidate and verify are tried
        // in that order, so the first flag found decides the mode.
        if (Contiene(args, VerificarInstalacion))
            return EjecutarVerificarInstalacion();

        var instalar = Valor(args, InstalarPaquete);
        if (instalar != null)
            return EjecutarInstalarPaquete(instalar, Valor(args, "--latest"), Valor(args, "--destino"));

        var prevalidar = Valor(args, PrevalidarPaquete);
        if (prevalidar != null)
            return EjecutarPrevalidarPaquete(
                prevalidar, Valor(args, "--latest"), Valor(args, "--trabajo"));

        var ruta = Valor(args, VerificarPaquete);
        if (ruta != null)
            return EjecutarVerificarPaquete(ruta, Valor(args, "--latest"));

        return null;
    }

    /// <summary>
    /// Instala un paquete verificado en --destino. Solo escribe las entradas de
    /// payload/ que el manifiesto firmado declara y cuyo hash coincide, y rechaza
    /// el paquete si falta alguno de los archivos declarados.
    /// </summary>
    private static int EjecutarInstalarPaquete(string rutaPaquete, string rutaLatest, string destino)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(destino))
            {
                Console.Error.WriteLine("INSTALACION RECHAZADA: falta --destino.");
                return 2;
            }

            var verificado = EjecutarVerificarPaquete(rutaPaquete, rutaLatest);
            // The signature is checked before anything is written to the destination, so an
            // unsigned or altered package leaves the folder untouched.
            if (verificado != 0) return verificado;

            var destinoFull = Path.GetFullPath(destino);
            Directory.CreateDirectory(destinoFull);
            // The "applying" signal stays active for the whole install and is released in the
            // finally block, on success, rejection or exception.
            IDisposable? senalInstalador = new SenalAplicando(
                destinoFull,
                NullLogger.Instance).Activar(broadcast: null);
            try
            {
            // A trailing separator is added so that a sibling folder sharing the prefix, such as
            // "app2" for "app", fails the containment check below.
            var root = destinoFull.EndsWith(Path.DirectorySeparatorChar.ToString())
                ? destinoFull : destinoFull + Path.DirectorySeparatorChar;

            var declaradosInstalar = InventarioDeclarado(rutaPaquete);
            // An empty inventory is rejected; otherwise a package with no declared files would be
            // installed with nothing checked.
            if (declaradosInstalar == null || declaradosInstalar.Count == 0)
            {
                Console.Error.WriteLine(
                    "INSTALACION RECHAZADA: el manifiesto firmado no declara ningun archivo.");
                return 1;
            }

            var vistosInstalar = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var rulesInstalar = new PathRules(destinoFull, null);
            using var zipInstalar = System.IO.Compression.ZipFile.OpenRead(rutaPaquete);
            var aEscribirInstalar = new List<(System.IO.Compression.ZipArchiveEntry entry, string destinoRel)>();
            foreach (var entry in zipInstalar.Entries)
            {
                // Entries with an empty Name are folders. Entries outside payload/, such as
                // manifest.json, are never installed.
                if (string.IsNullOrEmpty(entry.Name)) continue; // carpeta
                if (!entry.FullName.StartsWith("payload/", StringComparison.OrdinalIgnoreCase))
                    continue;
                var rel = entry.FullName["payload/".Length..];
                var veredicto = rulesInstalar.Validar(rel);
                if (!veredicto.EsValida)
                {
                    Console.Error.WriteLine(
                        $"INSTALACION RECHAZADA: ruta no permitida '{rel}': {veredicto.Motivo}");
                    return 1;
                }
                // The full path is checked again after the rule check, so ".." segments cannot
                // reach outside the destination.
                var dest = Path.GetFullPath(Path.Combine(destinoFull, rel));
                if (!dest.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                {
                    Console.Error.WriteLine(
                        $"INSTALACION RECHAZADA: la ruta '{rel}' sale de la carpeta de destino.");
                    return 1;
                }
                // La ruta se busca en el inventario del manifiesto firmado y el
                // contenido tiene que coincidir con el hash declarado alli.
                var relManifiesto = rel.Replace('\\', '/');
                // Lookup is case-insensitive with '/' separators, matching how InventarioDeclarado
                // builds its keys.
                if (!declaradosInstalar.TryGetValue(relManifiesto, out var hashDeclarado))
                {
                    Console.Error.WriteLine(
                        $"INSTALACION RECHAZADA: el paquete trae '{relManifiesto}', que el manifiesto firmado no declara.");
                    return 1;
                }
                string hashReal;
                using (var s = entry.Open())
                    hashReal = Hashing.Sha256Stream(s);
                if (!Hashing.Coincide(hashReal, hashDeclarado))
                {
                    Console.Error.WriteLine(
                        $"INSTALACION RECHAZADA: '{relManifiesto}' no coincide con el hash del " +
                        $"manifiesto firmado (esperado {hashDeclarado}, obtenido {hashReal}).");
                    return 1;
                }
                vistosInstalar.Add(relManifiesto);
                aEscribirInstalar.Add((entry, dest));
            }

            // Comprobacion bidireccional: tambien cuenta si el
            // manifiesto declara algo que el paquete no trae.
            var omitidos = declaradosInstalar.Keys
                .Where(k => !vistosInstalar.Contains(k))
                .Take(5)
                .ToList();
            if (omitidos.Count > 0)
            {
                Console.Error.WriteLine(
                    "INSTALACION RECHAZADA: el manifiesto declara archivos que el paquete no trae: "
                    + string.Join(", ", omitidos));
                return 1;
            }

            var escritos = 0;
            // Writing starts only after every entry has passed, so a rejected package never leaves
            // a half-written folder.
            foreach (var (entry, dest) in aEscribirInstalar)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(dest)!);
                entry.ExtractToFile(dest, overwrite: true);
                escritos++;
            }

            // version.cfg is written only after all files are in place and only when the manifest
            // declares a version.
            var version = VersionDelPaquete(rutaPaquete);
            if (!string.IsNullOrWhiteSpace(version))
            {
                var cfg = Path.Combine(destinoFull, "version.cfg");
                var versionHelper = new VersionHelper(NullLogger<VersionHelper>.Instance);
                versionHelper.EscribirVersionLocal(cfg, version);
                Console.WriteLine("  version  : " + version);
            }

            Console.WriteLine("PAQUETE INSTALADO");
            Console.WriteLine("  destino  : " + destinoFull);
            Console.WriteLine("  archivos : " + escritos);
            return 0;
            }
            finally
            {
                senalInstalador?.Dispose();
            }
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine("INSTALACION RECHAZADA: " + ex.Message);
            return 1;
        }
    }

    private static int EjecutarVerificarInstalacion()
    {
        try
        {
            var dir = AppContext.BaseDirectory;
            IConfiguration cfg = new ConfigurationBuilder()
                .SetBasePath(dir)
                .AddJsonFile("appsettings.json", optional: false)
                .Build();
            var opc = new UpdaterOptions();
            ConfigurationBinder.Bind(cfg.GetSection("Updater"), opc);
            // Lanza si la configuracion esta incompleta: una instalacion
            // incompleta es exactamente lo que este comando debe reportar.
            opc.Validar();

            Console.WriteLine("BRADAREN-UPDATER OK");
            Console.WriteLine("  version   : " + VersionEnsamblado());
            Console.WriteLine("  canal     : " + opc.Canal);
            Console.WriteLine("  producto  : " + opc.Producto);
            Console.WriteLine("  feed      : " + opc.BaseUrl);
            Console.WriteLine("  app       : " + opc.CarpetaApp);
            Console.WriteLine("  mecanismo : ecdsa-p256");
            foreach (var key in BradarenSigningKeys.Activas)
                Console.WriteLine("  llave     : " + key.KeyId);
            return 0;
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine("BRADAREN-UPDATER FALLO: " + ex.Message);
            return 1;
        }
    }

    /// <summary>
    /// Prevalida un paquete contra el feed firmado del canal con el mismo inspector
    /// que usa el servicio, sobre una carpeta de trabajo temporal, sin instalar nada.
    /// El codigo de salida distingue "rechazado" (1) de "inutilizable para decidir"
    /// (2, falta el feed firmado del canal), para que el llamador no tenga que
    /// parsear el texto.
    /// </summary>
    private static int EjecutarPrevalidarPaquete(
        string rutaPaquete, string rutaLatest, string trabajo)
    {
        try
        {
            // A missing feed returns 2 ("unusable for deciding") instead of 1, so a caller can
            // tell it apart from a rejection.
            if (string.IsNullOrWhiteSpace(rutaLatest))
            {
                Console.Error.WriteLine(
                    "PREVALIDACION RECHAZADA: falta --latest (el feed firmado del canal).");
                return 2;
            }

            var verificado = EjecutarVerificarPaquete(rutaPaquete, rutaLatest);
            if (verificado != 0) return verificado;

            var json = File.ReadAllText(rutaLatest);
            // Deserialization is not checked for null here; EjecutarVerificarPaquete has already
            // rejected a null feed for this same file.
            var feed = JsonSerializer.Deserialize<LatestManifest>(json, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            })!;
            // The raw text is kept alongside the parsed object, presumably so a signature can be
            // checked over the exact bytes.
            feed.JsonOriginal = json;
            // El perfil se deriva del canal del feed: este modo prevalida un
            // paquete contra un canal que puede no ser el local.
            var producto = ProductProfile.ParaCanal(feed.Channel);

            var raiz = string.IsNullOrWhiteSpace(trabajo)
                ? Path.Combine(Path.GetDirectoryName(Path.GetFullPath(rutaPaquete))!, "prevalidacion")
                : trabajo;
            // Each run works under its own GUID folder, so runs that share the root do not
            // collide.
            var unico = Guid.NewGuid().ToString("N");
            var appFicticia = Path.Combine(raiz, unico, "app");
            var destino = Path.Combine(raiz, unico, "extraccion");
            Directory.CreateDirectory(appFicticia);

            // Se preservan el propio ejecutable del updater y los archivos del perfil.
            var rules = new PathRules(appFicticia,
                new[] { "ZalvaDex.exe" }.Concat(producto.ArchivosPreservados).ToArray());
            var inspector = new PackageInspector(new PackageLimits(), rules);
            var validadorManifiesto = new ManifestValidator(new VersionHelper(NullLogger<VersionHelper>.Instance));
            var contexto = new ValidationContext
            {
                CanalLocal = feed.Channel,
                VersionInstalada = "0.0.0.0", // cualquier version publicada actualiza desde ahi
                VersionUpdater = typeof(ModosConsola).Assembly.GetName().Version
            };

            PackageInspection inspeccion;
            try
            {
                inspeccion = inspector.Inspeccionar(
                    rutaPaquete, destino, feed, contexto, validadorManifiesto, CancellationToken.None);
            }
            finally
            {
                // Solo los temporales de esta ejecucion. La raiz se comparte y un
                // delete recursivo sobre ella pisaria prevalidaciones en curso.
                try { Directory.Delete(Path.Combine(raiz, unico), recursive: true); }
                catch { /* limpieza de mejor esfuerzo */ }
            }

            if (!inspeccion.Ok)
            {
                Console.Error.WriteLine("PREVALIDACION RECHAZADA: [" + inspeccion.Codigo + "] " + inspeccion.Motivo);
                Console.Error.WriteLine("Ningun equipo del canal aceptaria este paquete. NO se publica.");
                return 1;
            }

            Console.WriteLine("PREVALIDACION ACEPTADA");
            Console.WriteLine($"  canal    : {feed.Channel} (perfil {producto.Producto})");
            Console.WriteLine("  version  : " + feed.Version);
            Console.WriteLine($"  archivos : {inspeccion.Archivos.Count}   eliminaciones: {inspeccion.Eliminaciones.Count}   patrones: {inspeccion.PatronesObsoletos.Count}");
            return 0;
        }
        catch (Exception ex)
        {
            // Cualquier excepcion aqui es tratada igual que cualquier otro
            // rechazo: no existe una ruta de "paquete no clasificable".
            Console.Error.WriteLine("PREVALIDACION RECHAZADA: " + ex.Message);
            return 1;
        }
    }

    /// <summary>
    /// El paquete lleva su propio manifest.json: con el latest.json correspondiente
    /// se verifica su firma, sin el se construye el feed desde el manifest.json del propio ZIP.
    /// </summary>
    private static int EjecutarVerificarPaquete(string rutaPaquete, string? rutaLatest)
    {
        try
        {
            if (!File.Exists(rutaPaquete))
            {
                Console.Error.WriteLine("PAQUETE RECHAZADO: no existe " + rutaPaquete);
                return 1;
            }

            LatestManifest? origen;
            if (!string.IsNullOrWhiteSpace(rutaLatest))
            {
                if (!File.Exists(rutaLatest))
                {
                    Console.Error.WriteLine("PAQUETE RECHAZADO: no existe " + rutaLatest);
                    return 1;
                }
                var json = File.ReadAllText(rutaLatest);
                origen = JsonSerializer.Deserialize<LatestManifest>(json, new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                });
                if (origen == null)
                {
                    Console.Error.WriteLine("PAQUETE RECHAZADO: latest.json vacio o ilegible.");
                    return 1;
                }
                origen.JsonOriginal = json;
            }
            else
            {
                Console.WriteLine("AVISO: sin --latest no se comprueba que este ZIP sea el que el canal anuncia, solo que lo firmo Bradaren.");
                origen = ConstruirFeedDesdePaquete(rutaPaquete);
                if (origen == null)
                {
                    Console.Error.WriteLine("PAQUETE RECHAZADO: no contiene manifest.json en su raiz.");
                    return 1;
                }
            }

            var validador = new EcdsaManifestAuthenticityValidator();
            var resultado = validador.Validar(origen, rutaPaquete, CancellationToken.None);
            if (!resultado.Autenticado)
            {
                Console.Error.WriteLine("PAQUETE RECHAZADO: " + resultado.Detalle);
                return 1;
            }

            Console.WriteLine("PAQUETE ACEPTADO");
            Console.WriteLine("  archivo  : " + rutaPaquete);
            Console.WriteLine("  producto : " + origen.Product);
            Console.WriteLine("  version  : " + origen.Version);
            Console.WriteLine("  detalle  : " + resultado.Detalle);
            return 0;
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine("PAQUETE RECHAZADO: " + ex.Message);
            return 1;
        }
    }

    /// <summary>
    /// Lee el manifest.json de la raiz del paquete; null si falta o no se puede leer.
    /// </summary>
    private static PackageManifest? ManifiestoDelPaquete(string rutaPaquete)
    {
        try
        {
            using var zip = System.IO.Compression.ZipFile.OpenRead(rutaPaquete);
            var entry = zip.Entries.FirstOrDefault(e =>
                string.Equals(e.FullName, "manifest.json", StringComparison.OrdinalIgnoreCase));
            if (entry == null) return null;
            using var stream = entry.Open();
            using var reader = new StreamReader(stream);
            return JsonSerializer.Deserialize<PackageManifest>(reader.ReadToEnd(),
                new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }
        catch (Exception ex) when (ex is IOException or InvalidDataException or JsonException)
        {
            return null;
        }
    }

    /// <summary>
    /// Inventario declarado por el manifiesto del paquete: ruta normalizada con
    /// '/' hacia el hash SHA-256 declarado de cada archivo.
    /// </summary>
    private static Dictionary<string, string?>? InventarioDeclarado(string rutaPaquete)
    {
        var manifest = ManifiestoDelPaquete(rutaPaquete);
        if (manifest?.Files == null) return null;
        var dic = new Dictionary<string, string?>(StringComparer.OrdinalIgnoreCase);
        foreach (var f in manifest.Files)
        {
            // Entries with no path are skipped. If a path appears twice, the last one wins, since
            // the key is overwritten.
            if (string.IsNullOrWhiteSpace(f?.Path)) continue;
            dic[f.Path.Replace('\\', '/')] = f.Sha256;
        }
        return dic;
    }

    private static string? VersionDelPaquete(string rutaPaquete)
        => ManifiestoDelPaquete(rutaPaquete)?.Version;

    /// <summary>
    /// Sin latest.json el ZIP solo trae su propio manifest.json: eso sirve para
    /// preguntar "esta firmado por Bradaren", no para decir "es el que anuncia el
    /// canal". No es la via normal de actualizacion.
    /// </summary>
    private static LatestManifest? ConstruirFeedDesdePaquete(string rutaPaquete)
    {
        using var zip = System.IO.Compression.ZipFile.OpenRead(rutaPaquete);
        var entry = zip.Entries.FirstOrDefault(e =>
            string.Equals(e.FullName, "manifest.json", StringComparison.OrdinalIgnoreCase));
        if (entry == null) return null;

        PackageManifest paquete;
        using (var stream = entry.Open())
        using (var reader = new StreamReader(stream))
        {
            paquete = JsonSerializer.Deserialize<PackageManifest>(reader.ReadToEnd(),
                new JsonSerializerOptions { PropertyNameCaseInsensitive = true })!;
        }
        if (paquete == null) return null;

        // The manifest entry is read a second time for its raw text, so JsonOriginal holds the
        // bytes exactly as packaged and not a re-serialization.
        using var raw = zip.Entries.First(e =>
            string.Equals(e.FullName, "manifest.json", StringComparison.OrdinalIgnoreCase)).Open();
        using var rawReader = new StreamReader(raw);
        var originalJson = rawReader.ReadToEnd();

        return new LatestManifest
        {
            SchemaVersion = ManifestSchema.Actual,
            Product = paquete.Product,
            Channel = paquete.Channel,
            Version = paquete.Version,
            PackageFile = Path.GetFileName(rutaPaquete),
            PackageSize = new FileInfo(rutaPaquete).Length,
            PackageSha256 = Hashing.Sha256Archivo(rutaPaquete),
            JsonOriginal = originalJson
        };
    }

    private static string VersionEnsamblado()
        => typeof(ModosConsola).Assembly.GetName().Version?.ToString() ?? "desconocida";

    private static bool Contiene(string[] args, string nombre)
        => args.Any(a => string.Equals(a, nombre, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// The last argument is never read as a flag name, so a flag with no following value yields
    /// null, the same as an absent flag.
    /// </summary>
    private static string? Valor(string[] args, string nombre)
    {
        for (int i = 0; i < args.Length - 1; i++)
            if (string.Equals(args[i], nombre, StringComparison.OrdinalIgnoreCase)) return args[i + 1];
        return null;
    }
}
