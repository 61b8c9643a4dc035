namespace ZalvaDex;

/// <summary>
/// Marca en disco que una instalacion se esta aplicando en una carpeta: el archivo
/// <c>.aplicando</c> existe mientras la senal activa no se libera.
/// </summary>
public sealed class SenalAplicando
{
    public const string Archivo = ".aplicando";
    private readonly string _ruta;
    private readonly ILogger _log;

    public SenalAplicando(string carpeta, ILogger log)
    {
        _ruta = Path.Combine(carpeta, Archivo);
        _log = log;
    }

    /// <summary><paramref name="broadcast"/> se escribe en la marca como descripcion de la operacion.</summary>
    public IDisposable Activar(object broadcast)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(_ruta)!);
        File.WriteAllText(_ruta,
            $"pid={Environment.ProcessId};desdeUtc={DateTime.UtcNow:O};operacion={broadcast}");
        return new Liberacion(this);
    }

    private sealed class Liberacion(SenalAplicando senal) : IDisposable
    {
        private int _liberada;

        public void Dispose()
        {
            if (Interlocked.Exchange(ref _liberada, 1) != 0) return;
            try { File.Delete(senal._ruta); }
            catch (Exception ex) { senal._log.LogWarning(ex, "No se pudo retirar la senal {Ruta}.", senal._ruta); }
        }
    }
}
