using System.Buffers;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ZalvaDex.Core;

/// <summary>
/// Resultado de la comprobación de autenticidad del origen de un paquete. Distinto de la integridad:
/// la integridad la da el SHA-256 del manifiesto; esto responde a <b>quién lo publicó</b>.
/// </summary>
public sealed class AuthenticityResult
{
    /// <summary>
    /// False both when validation is missing and when it fails; ValidacionNoConfigurada tells the
    /// two apart.
    /// </summary>
    public bool Autenticado { get; init; }

    /// <summary>
    /// <c>true</c> cuando ningún validador configurado pudo dar garantía de origen (sin llave ni
    /// certificado).
    /// </summary>
    public bool ValidacionNoConfigurada { get; init; }

    public string Detalle { get; init; }
    public string? Codigo { get; init; }

    /// <summary>
    /// The fixed code lets callers detect a missing configuration without parsing the detail text.
    /// </summary>
    public static AuthenticityResult NoConfigurada(string detalle) => new()
    {
        Autenticado = false,
        ValidacionNoConfigurada = true,
        Codigo = "AUTENTICIDAD_NO_CONFIGURADA",
        Detalle = detalle
    };

    public static AuthenticityResult Valida(string detalle) => new()
    {
        Autenticado = true,
        ValidacionNoConfigurada = false,
        Codigo = null,
        Detalle = detalle
    };
}
