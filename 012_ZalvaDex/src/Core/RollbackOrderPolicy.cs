using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace ZalvaDex.Core;

/// <summary>
/// Rollback order that lets the listed machines go back from Desde to Hacia. PaqueteHacia names the
/// exact target package.
/// </summary>
public sealed class OrdenRegresion
{
    /// <summary>
    /// Wildcard entry in Equipos. It is compared ordinally after Trim, so " * " also matches the
    /// whole fleet.
    /// </summary>
    public const string TodosLosEquipos = "*";

    /// <summary>Identificador del pedido.</summary>
    [JsonPropertyName("idOrden")]
    public string? IdOrden { get; set; }

    /// <summary>Version instalada que esta orden permite dejar atras.</summary>
    [JsonPropertyName("desde")]
    public string? Desde { get; set; }

    /// <summary>Version a la que debe volver el equipo.</summary>
    [JsonPropertyName("hacia")]
    public string? Hacia { get; set; }

    /// <summary>"obligatoria" (o "mandatory") u "opcional".</summary>
    [JsonPropertyName("politica")]
    public string? Politica { get; set; }

    /// <summary>Paquete exacto del destino.</summary>
    [JsonPropertyName("paqueteHacia")]
    public ReferenciaPaquete? PaqueteHacia { get; set; }

    /// <summary>
    /// Free text only. No decision reads it.
    /// </summary>
    [JsonPropertyName("motivo")]
    public string? Motivo { get; set; }

    /// <summary>
    /// Unlike the migration order, the English "mandatory" is also accepted. Anything else, null
    /// included, counts as optional.
    /// </summary>
    public bool EsObligatoria =>
        string.Equals(Politica?.Trim(), "obligatoria", StringComparison.OrdinalIgnoreCase)
        || string.Equals(Politica?.Trim(), "mandatory", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Un equipo acata la orden si esta listado explicitamente o si la orden va a toda la flota
    /// (comodin <c>*</c>).
    /// </summary>
    public bool IncluyeEquipo(string? idEquipo) =>
        Equipos != null
        && Equipos.Any(e =>
            string.Equals(e?.Trim(), TodosLosEquipos, StringComparison.Ordinal)
            || (!string.IsNullOrWhiteSpace(idEquipo)
                && string.Equals(e?.Trim(), idEquipo.Trim(), StringComparison.OrdinalIgnoreCase)));

    /// <summary>Equipos a los que va la orden: sus IDs, o "*" para toda la flota.</summary>
    [JsonPropertyName("equipos")]
    [JsonConverter(typeof(ListaOCadenaJsonConverter))]
    public List<string> Equipos { get; set; } = new();
}

/// <summary>
/// Identity of a concrete package file: name, SHA-256 and size in bytes.
/// </summary>
public sealed class ReferenciaPaquete
{
    /// <summary>
    /// This class uses English JSON names, unlike the Spanish names on the orders that embed it.
    /// </summary>
    [JsonPropertyName("packageFile")]
    public string? PackageFile { get; set; }

    [JsonPropertyName("packageSha256")]
    public string? PackageSha256 { get; set; }

    /// <summary>
    /// If the field is absent from the JSON, this stays 0.
    /// </summary>
    [JsonPropertyName("packageSize")]
    public long PackageSize { get; set; }
}
