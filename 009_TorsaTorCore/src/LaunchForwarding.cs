namespace TorsaTor.Core;

using System.Text;
using System.Text.Json;

/// <summary>
/// Un segundo arranque de <c>TorsaTor.Agent.exe</c> no abre otra instancia:
/// manda su línea de comandos por pipe a la que ya corre en la sesión.
/// </summary>
public static class LaunchForwarding
{
    /// <summary>Un JSON de parámetros es pequeño.</summary>
    public const int MaxBytes = 4096;

    /// <summary>Según la sesión, porque el servicio corre en la 0 y la ventana en la del operador.</summary>
    public static string PipeName(int windowsSessionId) => @"TorsaTor.Agent.S" + windowsSessionId;

    public static byte[] Encode(IReadOnlyList<string> args)
    {
        var bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(args) + "\n");
        return bytes.Length <= MaxBytes ? bytes : throw new ArgumentException("Parámetros demasiado largos.");
    }

    public static AgentLaunch Decode(byte[] message)
    {
        if (message.Length > MaxBytes) throw new ArgumentException("Mensaje demasiado largo.");
        string[]? args;
        try { args = JsonSerializer.Deserialize<string[]>(Encoding.UTF8.GetString(message).TrimEnd('\n')); }
        catch (JsonException) { throw new ArgumentException("Mensaje inválido."); }
        if (args is null || args.Length > 16) throw new ArgumentException("Mensaje inválido.");
        var l = AgentLaunch.Parse(args);
        return l.Tray
            ? throw new ArgumentException("--tray no se puede reenviar.")
            : l;
    }
}
