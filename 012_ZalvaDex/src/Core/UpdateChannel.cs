/*
 * Maps the five known update channel names to their product, comercial or legacy, and derives the
 * stable and pilot channel for a given one. Every lookup trims the input and ignores case.
 * Producto and Normalizar throw InvalidOperationException for a blank or unknown name, and
 * CanalEstable and CanalPiloto inherit that through Producto.
 */
namespace ZalvaDex.Core;

public static class UpdateChannel
{
    public const string ComercialPiloto = "comercial-piloto";
    public const string Comercial = "comercial";
    public const string LegacyPiloto = "legacy-piloto";
    public const string Legacy = "legacy";
    public const string LegacyTransicion = "legacy-transicion";
    public const string ProductoComercial = "comercial";
    public const string ProductoLegacy = "legacy";
    public const string DestinoMigracion = Comercial;

    /// <summary>
    /// ProductoComercial and ProductoLegacy share their text with Comercial and Legacy, so each
    /// product value is also a channel name.
    /// </summary>
    private static readonly Dictionary<string, string> ProductoPorCanal = new(StringComparer.OrdinalIgnoreCase)
    {
        [ComercialPiloto] = ProductoComercial,
        [Comercial] = ProductoComercial,
        [LegacyPiloto] = ProductoLegacy,
        [Legacy] = ProductoLegacy,
        [LegacyTransicion] = ProductoLegacy
    };

    public static IReadOnlyCollection<string> Conocidos { get; } =
        [ComercialPiloto, Comercial, LegacyPiloto, Legacy, LegacyTransicion];

    /// <summary>
    /// True only for legacy-transicion, in any case and with surrounding spaces.
    /// </summary>
    public static bool AdmiteMigracion(string? canal)
        => EsConocido(canal) && string.Equals(canal!.Trim(), LegacyTransicion, StringComparison.OrdinalIgnoreCase);

    public static bool EsConocido(string? canal)
        => !string.IsNullOrWhiteSpace(canal) && ProductoPorCanal.ContainsKey(canal!.Trim());

    public static bool EsPiloto(string? canal)
        => EsConocido(canal) && canal!.Trim().EndsWith("-piloto", StringComparison.OrdinalIgnoreCase);

    public static string Producto(string? canal)
    {
        if (!EsConocido(canal))
        {
            throw new InvalidOperationException(
                $"Canal '{canal}' desconocido. Canales validos: {string.Join(", ", Conocidos)}.");
        }

        return ProductoPorCanal[canal!.Trim()];
    }

    /// <summary>
    /// legacy-transicion maps to itself here and in CanalPiloto; otherwise the product decides,
    /// e.g. " Legacy-Piloto " gives legacy here and legacy-piloto from CanalPiloto.
    /// </summary>
    public static string CanalEstable(string? canal)
        => AdmiteMigracion(canal) ? LegacyTransicion : Producto(canal) == ProductoComercial ? Comercial : Legacy;

    public static string CanalPiloto(string? canal)
        => AdmiteMigracion(canal) ? LegacyTransicion : Producto(canal) == ProductoComercial ? ComercialPiloto : LegacyPiloto;

    public static string Normalizar(string? canal)
    {
        if (!EsConocido(canal))
        {
            throw new InvalidOperationException(
                $"Canal '{canal}' desconocido. Canales validos: {string.Join(", ", Conocidos)}.");
        }

        // Returns the canonical lower-case spelling from Conocidos, e.g. " COMERCIAL " becomes
        // comercial.
        return Conocidos.First(x => string.Equals(x, canal!.Trim(), StringComparison.OrdinalIgnoreCase));
    }
}
