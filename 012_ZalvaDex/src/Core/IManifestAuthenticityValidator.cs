namespace ZalvaDex.Core;

/// <summary>
/// Mecanismo de autenticidad del manifiesto del feed y del paquete descargado.
/// </summary>
public interface IManifestAuthenticityValidator
{
    /// <summary>Identificador del mecanismo aplicado.</summary>
    string Mecanismo { get; }

    /// <summary>Indica si este mecanismo verifica de verdad el manifiesto y el paquete.</summary>
    bool ProveeAutenticidad { get; }

    /// <summary>Valida lo que el feed permite validar por si solo.</summary>
    AuthenticityResult ValidarFeed(LatestManifest feed);

    /// <summary>Valida el manifiesto y el paquete descargado.</summary>
    AuthenticityResult Validar(LatestManifest feed, string rutaPaquete, CancellationToken ct);
}
