namespace ZalvaDex.Core;

/// <summary>
/// Validador de autenticidad por defecto cuando no hay ningún mecanismo criptográfico configurado
/// (ni llave ni certificado). No inventa criptografía: declara
/// <see cref="ProveeAutenticidad"/>=<c>false</c> y todo resultado es "no configurada". El SHA-256 del
/// manifiesto sólo garantiza la integridad de la descarga, no el origen del paquete.
/// </summary>
public sealed class UnsignedManifestAuthenticityValidator : IManifestAuthenticityValidator
{
    public const string Advertencia =
        "Validacion criptografica no configurada: no hay llave ni certificado. El SHA-256 solo garantiza " +
        "integridad de la descarga (que el ZIP llego completo), NO autenticidad del origen. Un atacante con " +
        "control del hosting podria publicar un paquete propio con su hash correspondiente y este updater " +
        "lo aceptaria.";

    /// <summary>
    /// Since this validator provides no authenticity, callers must not treat its result as proof of
    /// origin.
    /// </summary>
    public string Mecanismo => "ninguno";

    public bool ProveeAutenticidad => false;

    /// <summary>
    /// The feed and package are ignored: every call returns the same "not configured" result.
    /// </summary>
    public AuthenticityResult Validar(LatestManifest feed, string rutaPaquete, CancellationToken ct)
        => AuthenticityResult.NoConfigurada(Advertencia);

    public AuthenticityResult ValidarFeed(LatestManifest feed)
        => AuthenticityResult.NoConfigurada(Advertencia);
}
