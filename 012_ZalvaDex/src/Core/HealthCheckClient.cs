using System;
using System.IO;
using System.IO.Pipes;
using System.Security.Cryptography;
using System.Text;

namespace ZalvaDex.Core;

/// <summary>
/// Lado que conoce la app: se lanza como
/// <c>Bradaren.exe --bradaren-healthcheck --operacion=&lt;id&gt; --token=&lt;token&gt;
/// --pipe=&lt;nombre&gt;</c> y reporta al updater, por el pipe indicado, el estado de
/// su arranque.
/// </summary>
public static class HealthCheckClient
{
    /// <summary>
    /// Huella SHA-256 y version de archivo del ejecutable indicado, medidas localmente.
    /// Devuelve <c>null</c> si el archivo no existe o no se puede leer.
    /// </summary>
    public static DatosEjecutable DescribirEjecutable(string ruta)
    {
        // Returns null on any failure, including unreadable or locked files.
        try
        {
            if (string.IsNullOrWhiteSpace(ruta) || !File.Exists(ruta)) return null;

            string version = null;
            // A missing version resource leaves FileVersion null but still yields the hash.
            try { version = System.Diagnostics.FileVersionInfo.GetVersionInfo(ruta).FileVersion; }
            catch { }

            using var sha = SHA256.Create();
            // FileShare.ReadWrite lets this hash a file that another process holds open for
            // writing.
            using var fs = new FileStream(ruta, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            return new DatosEjecutable
            {
                Sha256 = Convert.ToHexString(sha.ComputeHash(fs)).ToLowerInvariant(),
                FileVersion = version,
            };
        }
        catch
        {
            return null;
        }
    }

    /// <summary>Atajo de una etapa terminal: <c>ok</c> o <c>error</c>, sin dependencia.</summary>
    public static bool Reportar(HealthCheckRequest solicitud, string version, bool ok, string etapa, string detalle, int timeoutMs = 15000)
        => Reportar(solicitud, version, ok ? HealthCheckProtocol.EstadoOk : HealthCheckProtocol.EstadoError, etapa, detalle,
            dependencia: null, timeoutMs: timeoutMs);

    /// <param name="estado"><c>ok</c>, <c>degradado</c> o <c>error</c>.</param>
    /// <param name="producto">Producto que responde; el updater lo compara con el que esta
    /// instalando.</param>
    public static bool Reportar(
        HealthCheckRequest solicitud,
        string             version,
        string             estado,
        string             etapa,
        string             detalle,
        string             dependencia,
        string             producto = null,
        DatosEjecutable    ejecutable = null,
        int                timeoutMs  = 15000)
    {
        // Returns false instead of throwing. Every failure, including a connect timeout, ends as
        // false.
        if (solicitud == null) return false;

        try
        {
            using var pipe = new NamedPipeClientStream(
                ".", solicitud.NombrePipe, PipeDirection.InOut);
            // timeoutMs only limits the connection. The ReadLine below has no timeout and
            // waits until the server answers or closes.
            pipe.Connect(timeoutMs);

            // JSON escrito a mano, sin serializador.
            var sb = new StringBuilder();
            sb.Append('{');
            Campo(sb, "idOperacion", solicitud.IdOperacion); sb.Append(',');
            Campo(sb, "token", solicitud.Token); sb.Append(',');
            Campo(sb, "version", version); sb.Append(',');
            Campo(sb, "estado", estado); sb.Append(',');
            Campo(sb, "etapa", etapa); sb.Append(',');
            Campo(sb, "dependencia", dependencia); sb.Append(',');
            Campo(sb, "producto", producto); sb.Append(',');
            Campo(sb, "executableSha256", ejecutable?.Sha256); sb.Append(',');
            Campo(sb, "executableFileVersion", ejecutable?.FileVersion); sb.Append(',');
            Campo(sb, "detalle", detalle);
            sb.Append('}');

            var enc = new UTF8Encoding(encoderShouldEmitUTF8Identifier: false);
            // The writer is not disposed, so disposing the pipe is what closes the stream.
            // AutoFlush sends the line before the read.
            var writer = new StreamWriter(pipe, enc) { AutoFlush = true };
            writer.WriteLine(sb.ToString());

            // El servicio confirma con "OK" que ya guardo el informe.
            var reader = new StreamReader(pipe, Encoding.UTF8);
            var respuesta = reader.ReadLine()?.Trim();
            // Only the reply OK counts as success, in any case and with whitespace trimmed. Any
            // other reply or a closed pipe returns false.
            return string.Equals(respuesta, "OK", StringComparison.OrdinalIgnoreCase);
        }
        catch
        {
            // Sin pipe al que conectar o sin confirmacion: se devuelve fallo.
            return false;
        }
    }

    private static void Campo(StringBuilder sb, string nombre, string valor)
    {
        sb.Append('"').Append(nombre).Append("\":");
        // A null value is written as JSON null, not as an empty string.
        if (valor == null) { sb.Append("null"); return; }
        sb.Append('"');
        foreach (var c in valor)
        {
            switch (c)
            {
                case '"':  sb.Append("\\\""); break;
                case '\\': sb.Append("\\\\"); break;
                case '\n': sb.Append("\\n"); break;
                case '\r': sb.Append("\\r"); break;
                case '\t': sb.Append("\\t"); break;
                case '\b': sb.Append("\\b"); break;
                case '\f': sb.Append("\\f"); break;
                default:
                    if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4", System.Globalization.CultureInfo.InvariantCulture));
                    else sb.Append(c);
                    break;
            }
        }
        sb.Append('"');
    }

    /// <summary>Identidad del ejecutable que reporta, medida localmente.</summary>
    public sealed class DatosEjecutable
    {
        public string Sha256      { get; init; }
        public string FileVersion { get; init; }
    }
}
