/*
 * Shared helpers for the updater tests. NuevaLlave makes a fresh P-256 key pair with BouncyCastle
 * and returns the private half as an ECDsa and the public half as a signing-key record. Paquete
 * uses that private key to sign both the manifest inside a one-file zip and the latest.json feed
 * that points at the zip. Iniciar and Ejecutar start executables through the current host process
 * with MONO_IOMAP set, and Enviar sends one command line over a named pipe and reads one reply
 * line.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.IO.Pipes;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Asn1.Sec;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using ZalvaDex.Core;

namespace ZalvaDex.Tests;

/// <summary>Paquetes firmados con una llave hecha aqui (que ningun publicador tiene) y procesos hijos con Mono.</summary>
internal static class Apoyo
{
    /// <summary>
    /// This goes four levels up from the test assembly's folder, and the bin paths below are taken
    /// relative to it.
    /// </summary>
    public static readonly string Raiz = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(Apoyo).Assembly.Location)!, "../../../.."));
    public static string BinZalvaDex => Path.Combine(Raiz, "012_ZalvaDex/bin/Debug");
    public static string Sonda => Path.Combine(Raiz, "003_Core/bin/Debug/Bradaren.Updater.HealthProbe.exe");

    public static (ECDsa privada, BradarenSigningKey publica) NuevaLlave(string keyId)
    {
        var generador = new ECKeyPairGenerator();
        generador.Init(new ECKeyGenerationParameters(SecObjectIdentifiers.SecP256r1, new SecureRandom()));
        var par = generador.GenerateKeyPair();
        // The public key is exported as DER SubjectPublicKeyInfo and stored as Base64 in the
        // signing-key record.
        var spki = SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(par.Public).GetDerEncoded();
        return (new EcdsaBouncyCastle(par.Private),
            new BradarenSigningKey { KeyId = keyId, SubjectPublicKeyInfoBase64 = Convert.ToBase64String(spki) });
    }

    /// <summary>Crea paquete.zip y latest.json de legacy 2026.9.20.0 en la carpeta, firmados con la llave dada.</summary>
    public static (string zip, string latest) Paquete(string carpeta, ECDsa llave, string keyId)
    {
        Directory.CreateDirectory(carpeta);
        var contenido = Encoding.UTF8.GetBytes("binario de prueba");
        // The size and sha256 listed in the manifest come from the same bytes written to payload/,
        // so they match the packaged file.
        var sha = Hashing.Sha256Stream(new MemoryStream(contenido));
        var manifiesto = "{\"schemaVersion\":2,\"product\":\"legacy\",\"channel\":\"legacy\",\"version\":\"2026.9.20.0\"," +
                         $"\"files\":[{{\"path\":\"Lib/Datos.dll\",\"size\":{contenido.Length},\"sha256\":\"{sha}\"}}]}}";
        var zip = Path.Combine(carpeta, "paquete.zip");
        using (var archivo = ZipFile.Open(zip, ZipArchiveMode.Create))
        {
            Escribir(archivo, "manifest.json", Encoding.UTF8.GetBytes(ManifestSigner.Firmar(manifiesto, llave, keyId)));
            Escribir(archivo, "payload/Lib/Datos.dll", contenido);
        }
        var latest = Path.Combine(carpeta, "latest.json");
        // The feed is written after the zip is closed because its packageSize and packageSha256
        // are read from the finished file.
        File.WriteAllText(latest, ManifestSigner.Firmar(
            "{\"schemaVersion\":2,\"product\":\"legacy\",\"channel\":\"legacy\",\"version\":\"2026.9.20.0\"," +
            $"\"packageFile\":\"paquete.zip\",\"packageSize\":{new FileInfo(zip).Length},\"packageSha256\":\"{Hashing.Sha256Archivo(zip)}\"}}",
            llave, keyId));
        return (zip, latest);
    }

    private static void Escribir(ZipArchive archivo, string nombre, byte[] datos)
    {
        using var s = archivo.CreateEntry(nombre).Open();
        s.Write(datos, 0, datos.Length);
    }

    public static string CarpetaTemporal()
    {
        var ruta = Path.Combine(Path.GetTempPath(), "zalvadex-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(ruta);
        return ruta;
    }

    /// <summary>Copia ZalvaDex.exe y sus dependencias con un appsettings.json propio.</summary>
    public static string InstalarUpdater(string carpeta, string appsettings)
    {
        // Existing files are overwritten, so the same folder can be installed into again. Only
        // top-level files are copied.
        foreach (var f in Directory.GetFiles(BinZalvaDex)) File.Copy(f, Path.Combine(carpeta, Path.GetFileName(f)), true);
        File.WriteAllText(Path.Combine(carpeta, "appsettings.json"), appsettings);
        return Path.Combine(carpeta, "ZalvaDex.exe");
    }

    public static Process Iniciar(string exe, params string[] args)
    {
        // The child runs under the same host executable as the test, with the exe as its first
        // argument. Each argument is wrapped in quotes, so no argument may contain a quote itself.
        var inicio = new ProcessStartInfo(Process.GetCurrentProcess().MainModule!.FileName,
            string.Join(" ", new[] { exe }.Concat(args).Select(a => "\"" + a + "\"")))
        {
            UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true,
            WorkingDirectory = Path.GetDirectoryName(exe)!,
        };
        inicio.EnvironmentVariables["MONO_IOMAP"] = "all";
        return Process.Start(inicio)!;
    }

    public static (int codigo, string salida, string error) Ejecutar(string exe, params string[] args)
    {
        using var p = Iniciar(exe, args);
        // Both streams are read before waiting so neither pipe fills. After 120 seconds the
        // process is killed and a TimeoutException names the exe.
        var salida = p.StandardOutput.ReadToEndAsync();
        var error = p.StandardError.ReadToEndAsync();
        if (!p.WaitForExit(120000)) { p.Kill(); throw new TimeoutException(exe); }
        return (p.ExitCode, salida.Result, error.Result);
    }

    /// <summary>Una orden y su respuesta por el pipe del servicio, como lo hace el cliente de Bradaren.</summary>
    public static string Enviar(string pipe, string orden, int timeoutMs = 20000)
    {
        using var cliente = new NamedPipeClientStream(".", pipe, PipeDirection.InOut, PipeOptions.Asynchronous);
        // The connect timeout is capped at 10 seconds even when timeoutMs is larger.
        cliente.Connect(Math.Min(timeoutMs, 10000));
        // UTF8Encoding(false) writes no byte-order mark before the command. AutoFlush sends the
        // line as soon as it is written, and leaveOpen keeps the pipe for the reader.
        var escritor = new StreamWriter(cliente, new UTF8Encoding(false), 1024, true) { AutoFlush = true };
        escritor.WriteLine(orden);
        var lectura = new StreamReader(cliente, Encoding.UTF8, false, 1024, true).ReadLineAsync();
        // Returns null when no reply line arrives within timeoutMs.
        return lectura.Wait(timeoutMs) ? lectura.Result : null;
    }
}
