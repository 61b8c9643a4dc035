namespace ZalvaDex.Core;

/// <summary>
/// Resultado de validar un manifiesto.
/// </summary>
public sealed class ManifestVerdict
{
    /// <summary>
    /// When false, Codigo and Motivo explain why. When true, both are null.
    /// </summary>
    public bool Aceptado { get; init; }

    /// <summary>
    /// Rechazo que no es un error: no habia nada que aplicar (al dia, bloqueada, revertida o ya fallida).
    /// </summary>
    public bool EsSinNovedad { get; init; }
    /// <summary>
    /// Codes are reused across checks. For example, VERSION_INVALIDA covers a malformed version, a
    /// malformed minimum updater version and a version that differs from the feed.
    /// </summary>
    public string? Codigo { get; init; }
    public string? Motivo { get; init; }

    /// <summary>Politica efectiva; en un rechazo queda en su valor por defecto.</summary>
    public UpdatePolicy Politica { get; init; }

    /// <summary>Modo efectivo; en un rechazo queda en su valor por defecto.</summary>
    public HealthCheckMode ModoSalud { get; init; }

    /// <summary>
    /// An accepted verdict carries no code and no reason.
    /// </summary>
    public static ManifestVerdict Ok(UpdatePolicy politica, HealthCheckMode modo) => new()
    {
        Aceptado = true,
        Politica = politica,
        ModoSalud = modo,
    };

    /// <summary>
    /// With sinNovedad true, the rejection is an expected "nothing to do" and not an error.
    /// </summary>
    public static ManifestVerdict Rechazo(string codigo, string motivo, bool sinNovedad = false) => new()
    {
        Aceptado = false,
        Codigo = codigo,
        Motivo = motivo,
        EsSinNovedad = sinNovedad,
    };
}
