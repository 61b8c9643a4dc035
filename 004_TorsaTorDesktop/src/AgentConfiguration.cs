/*
 * Loads and checks the agent's JSON settings file, reporting each failure it checks for as an
 * InvalidDataException with a message for the user. Load rejects a missing file or one over 4096
 * bytes, deserializes with strict options, checks the key, then has Protocol.ServerUri vet the
 * URL.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using TorsaTor.Core;

namespace TorsaTor.Desktop;

public sealed record AgentConfiguration(string ServerUrl, string EnrollmentKey)
{
    public static AgentConfiguration Load(string path)
    {
        if (!File.Exists(path))
            throw new InvalidDataException("Falta agent.json junto al ejecutable. Solicite la configuración al administrador.");
        if (new FileInfo(path).Length > 4096)
            throw new InvalidDataException("agent.json supera el tamaño permitido.");
        try
        {
            var json = File.ReadAllText(path);
            // Copies the shared Protocol.Json options; any unknown property then throws
            // JsonException and gets the "unknown fields" message.
            var options = new JsonSerializerOptions(Protocol.Json) { UnmappedMemberHandling = JsonUnmappedMemberHandling.Disallow };
            var configuration = JsonSerializer.Deserialize<AgentConfiguration>(json, options);
            // A 31-character key, or any key containing a space, is rejected.
            if (configuration is null || string.IsNullOrWhiteSpace(configuration.ServerUrl) ||
                configuration.EnrollmentKey is not { Length: >= 32 and <= 256 } ||
                configuration.EnrollmentKey.Any(char.IsWhiteSpace))
                throw new InvalidDataException("agent.json debe contener serverUrl HTTPS y enrollmentKey de 32 a 256 caracteres.");
            // Called only for its exceptions; its result is discarded.
            Protocol.ServerUri(configuration.ServerUrl);
            return configuration;
        }
        catch (JsonException)
        {
            throw new InvalidDataException("agent.json contiene JSON inválido o campos desconocidos.");
        }
        catch (UriFormatException) { throw new InvalidDataException("serverUrl en agent.json contiene una URL inválida."); }
        catch (ArgumentException)
        {
            throw new InvalidDataException("serverUrl en agent.json debe ser una URL HTTPS sin credenciales ni ruta.");
        }
    }
}
