using ZalvaDex.Core;

namespace ZalvaDex;

/// <summary>
/// Resultado de la validación de un objetivo de downgrade.
/// </summary>
public sealed class ValidacionRegresion : IDisposable
{
    public ResultadoValidacionRegresion Resultado { get; init; }
    public string VersionActual { get; init; }
    public string VersionDestino { get; init; }
    public string Motivo { get; init; }
    public bool Aceptada => Resultado == ResultadoValidacionRegresion.Aceptada;
    internal UpdateJournal Journal { get; init; }
    internal OperationLock Bloqueo { get; init; }
    internal IDisposable Senal { get; init; }
    /// <summary>
    /// Releases the lock and the signal but not the Journal, which this object does not dispose.
    /// </summary>
    public void Dispose()
    {
        Bloqueo?.Dispose();
        Senal?.Dispose();
    }
}

/// <summary>Resultado de la validación independiente de aplicación inmediata.</summary>
public sealed class ValidacionAplicacion : IDisposable
{
    public ResultadoValidacionAplicacion Resultado { get; init; }
    public string Version { get; init; }
    public bool Aceptada => Resultado == ResultadoValidacionAplicacion.Aceptada;
    internal UpdateJournal Journal { get; init; }
    internal OperationLock Bloqueo { get; init; }
    internal IDisposable Senal { get; init; }

    /// <summary>
    /// Same release order as ValidacionRegresion: lock first, then signal; the Journal is left
    /// open.
    /// </summary>
    public void Dispose()
    {
        Bloqueo?.Dispose();
        Senal?.Dispose();
    }
}

/// <summary>Instancia en ejecución de un ejecutable gestionado y su sesión.</summary>
public sealed class InstanciaActiva
{
    public string Ruta { get; init; }
    public uint? Sesion { get; init; }
}
