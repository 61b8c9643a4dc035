namespace ZalvaDex;

public sealed class CheckResult
{
    public bool HayNovedad { get; init; }
    public string Version { get; init; }
    /// <summary>Código estable cuando no hay cambio para aplicar.</summary>
    public string Codigo { get; init; }
    /// <summary>Motivo técnico de un "sin novedad".</summary>
    public string Motivo { get; init; }
    /// <summary>Indica un "sin novedad" legítimo.</summary>
    public bool SinNovedadLegitima { get; init; }
    public string VersionLocal { get; init; }
    public string VersionServidor { get; init; }

    /// <summary>
    /// Leaves SinNovedadLegitima false; callers reporting a legitimate "no change" must set it
    /// themselves.
    /// </summary>
    public static CheckResult SinNovedad(string codigo, string motivo) =>
        new() { HayNovedad = false, Codigo = codigo, Motivo = motivo };

    public static CheckResult Novedad(string version) =>
        new() { HayNovedad = true, Version = version };
}
