/*
 * Reports an apply outcome: success with an affected-file count, or failure carrying a code,
 * reason and intervention flag.
 */
namespace ZalvaDex.Core;

public sealed class ApplyResult
{
    public bool Ok { get; init; }
    public string? Codigo { get; init; }
    public string? Motivo  { get; init; }
    public bool   RequiereIntervencion { get; init; }
    public int    ArchivosAfectados    { get; init; }

    /// <summary>
    /// Success leaves Codigo and Motivo null.
    /// </summary>
    public static ApplyResult Exito(int afectados)
        => new() { Ok = true, ArchivosAfectados = afectados };

    /// <summary>
    /// Failures always report zero affected files.
    /// </summary>
    public static ApplyResult Fallo(string codigo, string motivo, bool intervencion = false)
        => new() { Ok = false, Codigo = codigo, Motivo = motivo, RequiereIntervencion = intervencion };
}
