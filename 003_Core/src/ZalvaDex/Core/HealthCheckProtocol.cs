using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;

namespace ZalvaDex.Core;

/// <summary>
/// Reporte de salud del producto instalado hacia el instalador: lectura de los parámetros
/// con los que el instalador lanza la sonda.
/// </summary>
public static class HealthCheckProtocol
{
    /// <summary>
    /// Null yields false. The value is trimmed and compared case-insensitively against the two
    /// product constants.
    /// </summary>
    public static bool EsProductoConocido(string producto)
    {
        return string.Equals(producto?.Trim(), HealthCheckClient.ProductoComercial, StringComparison.OrdinalIgnoreCase)
            || string.Equals(producto?.Trim(), HealthCheckClient.ProductoLegacy, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>Lee los parámetros que entrega el instalador junto a la bandera sentinel.</summary>
    public static bool TryLeerSolicitud(string[] args, out HealthCheckRequest request)
    {
        request = null;
        // The sentinel must appear as a whole argument, compared case-insensitively. Without it
        // the arguments are not treated as a request at all.
        if (args == null || !args.Any(a => string.Equals(a, HealthCheckClient.BanderaSentinel, StringComparison.OrdinalIgnoreCase)))
            return false;

        var r = new HealthCheckRequest();
        // Unknown arguments are ignored. A repeated key overwrites the earlier value. Values are
        // taken verbatim, without trimming.
        foreach (var a in args)
        {
            if (a.StartsWith("--operacion=", StringComparison.OrdinalIgnoreCase)) r.IdOperacion = a.Substring("--operacion=".Length);
            else if (a.StartsWith("--token=", StringComparison.OrdinalIgnoreCase)) r.Token = a.Substring("--token=".Length);
            else if (a.StartsWith("--pipe=", StringComparison.OrdinalIgnoreCase)) r.NombrePipe = a.Substring("--pipe=".Length);
            else if (a.StartsWith("--version-esperada=", StringComparison.OrdinalIgnoreCase)) r.VersionEsperada = a.Substring("--version-esperada=".Length);
            else if (a.StartsWith("--producto=", StringComparison.OrdinalIgnoreCase)) r.Producto = a.Substring("--producto=".Length);
        }
        // Operation id, token and pipe name are mandatory, since without them there is nowhere to
        // report. VersionEsperada and Producto are optional at this point.
        if (string.IsNullOrWhiteSpace(r.IdOperacion) || string.IsNullOrWhiteSpace(r.Token) || string.IsNullOrWhiteSpace(r.NombrePipe))
            return false;
        request = r;
        return true;
    }
}

public sealed class HealthCheckRequest
{
    public string IdOperacion { get; set; }
    public string Token { get; set; }
    public string NombrePipe { get; set; }
    public string VersionEsperada { get; set; }

    /// <summary>
    /// Aplicación bajo prueba (<c>comercial</c> o <c>legacy</c>).
    /// Nulo si no se ha indicado <c>--producto</c>.
    /// </summary>
    public string Producto { get; set; }
}

/// <summary>
/// Cliente mínimo para abrir el conducto y entregar el informe.
/// </summary>
public static class HealthCheckClient
{
    /// <summary>
    /// Sentinel que activa el modo HealthCheck.
    /// </summary>
    public const string BanderaSentinel = "--bradaren-healthcheck";

    /// <summary>
    /// Identidad de la aplicación bajo prueba que se reporta en <c>producto</c>.
    /// </summary>
    public const string ProductoComercial = "comercial";
    public const string ProductoLegacy = "legacy";
    /// <summary>
    /// Identidad del ejecutable, tomada del fichero que se ha arrancado: resumen SHA-256 y
    /// versión de fichero tal como la lee Windows.
    /// </summary>
    public sealed class DatosEjecutable
    {
        public string Sha256 { get; init; }
        public string FileVersion { get; init; }
    }

    /// <summary>
    /// Lee la identidad del ejecutable sin modificarlo
    /// (<see cref="System.IO.FileShare.ReadWrite"/>). Falla a vacío: la marca es opcional y un fichero
    /// inaccesible no debe impedir el informe.
    /// </summary>
    public static DatosEjecutable DescribirEjecutable(string rutaEjecutable)
    {
        try
        {
            // Returns null for an empty path or a missing file. Callers then send null hash and
            // version fields.
            if (string.IsNullOrWhiteSpace(rutaEjecutable) || !File.Exists(rutaEjecutable)) return null;

            string version = null;
            try { version = System.Diagnostics.FileVersionInfo.GetVersionInfo(rutaEjecutable).FileVersion; }
            catch { /* metadatos ilegibles: basta con el hash */ }

            using var sha = System.Security.Cryptography.SHA256.Create();
            // FileShare.ReadWrite lets the hash be taken even while another process holds the file
            // open for writing. The file is only read.
            using var flujo = new FileStream(rutaEjecutable, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            return new DatosEjecutable
            {
                Sha256 = Convert.ToHexString(sha.ComputeHash(flujo)).ToLowerInvariant(),
                FileVersion = version
            };
        }
        catch { return null; }
    }

    public static bool Reportar(HealthCheckRequest solicitud, string version, string estado,
                                string etapa, string detalle, string dependencia,
                                string producto = null, DatosEjecutable ejecutable = null,
                                int timeoutMs = 15000)
    {
        if (solicitud == null) return false;
        try
        {
            // "." targets the local machine. If nothing connects within timeoutMs, Connect throws
            // and the catch turns that into false.
            using var pipe = new System.IO.Pipes.NamedPipeClientStream(
                ".", solicitud.NombrePipe, System.IO.Pipes.PipeDirection.InOut);
            pipe.Connect(timeoutMs);

            var json = new System.Text.StringBuilder();
            json.Append('{');
            Campo(json, "idOperacion", solicitud.IdOperacion); json.Append(',');
            Campo(json, "token", solicitud.Token); json.Append(',');
            Campo(json, "version", version); json.Append(',');
            Campo(json, "estado", estado); json.Append(',');
            Campo(json, "etapa", etapa); json.Append(',');
            Campo(json, "dependencia", dependencia); json.Append(',');
            Campo(json, "producto", producto); json.Append(',');
            Campo(json, "executableSha256", ejecutable?.Sha256); json.Append(',');
            Campo(json, "executableFileVersion", ejecutable?.FileVersion); json.Append(',');
            Campo(json, "detalle", detalle);
            json.Append('}');

            // UTF-8 without a BOM, so the line's first byte is '{'. AutoFlush sends the line
            // before the reply is awaited.
            var writer = new StreamWriter(pipe, new UTF8Encoding(false)) { AutoFlush = true };
            writer.WriteLine(json.ToString());

            var reader = new StreamReader(pipe, System.Text.Encoding.UTF8);
            // The exchange is one JSON line out and one line back. Only "OK", trimmed and
            // case-insensitive, counts as delivered. A closed pipe yields null and therefore
            // false.
            string respuestaServidor = reader.ReadLine()?.Trim();
            return string.Equals(respuestaServidor, "OK", StringComparison.OrdinalIgnoreCase);
        }
        catch { return false; }
    }

    /// <summary>
    /// Writes "name":value without a trailing comma. A null value becomes the JSON literal null
    /// rather than an empty string.
    /// </summary>
    private static void Campo(System.Text.StringBuilder sb, string nombre, string valor)
    {
        sb.Append('"').Append(nombre).Append("\":");
        if (valor == null) { sb.Append("null"); return; }

        /* Se escapan también los caracteres de control por debajo de U+0020. */
        bool EsControl(char x) => x < 0x20;

        sb.Append('"');
        foreach (var c in valor)
        {
            switch (c)
            {
                case '"': sb.Append("\\\""); break;
                case '\\': sb.Append("\\\\"); break;
                case '\b': sb.Append("\\b"); break;
                case '\f': sb.Append("\\f"); break;
                case '\n': sb.Append("\\n"); break;
                case '\r': sb.Append("\\r"); break;
                case '\t': sb.Append("\\t"); break;
                default:
                    if (EsControl(c)) sb.Append("\\u").Append(((int)c).ToString("x4", System.Globalization.CultureInfo.InvariantCulture));
                    else sb.Append(c);
                    break;
            }
        }
        sb.Append('"');
    }
}
