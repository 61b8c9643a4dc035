using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace ZalvaDex.Core;

/// <summary>
/// Migration order that moves machines to another channel. Equipos has no initializer, so it can be
/// null after deserialization, and then IncluyeEquipo matches no machine.
/// </summary>
public sealed class OrdenMigracion
{
    /// <summary>Identificador del pedido.</summary>
    [JsonPropertyName("idOrden")]
    public string? IdOrden { get; set; }

    /// <summary>Canal destino: "estable" o "beta".</summary>
    [JsonPropertyName("haciaCanal")]
    public string? HaciaCanal { get; set; }

    /// <summary>Equipos a mover: sus IDs, o "*" para toda la flota registrada.</summary>
    [JsonPropertyName("equipos")]
    [JsonConverter(typeof(ListaOCadenaJsonConverter))]
    public List<string> Equipos { get; set; }

    /// <summary>"obligatoria" u "opcional".</summary>
    [JsonPropertyName("politica")]
    public string? Politica { get; set; }

    /// <summary>Por que se mueve a esos equipos.</summary>
    [JsonPropertyName("motivo")]
    public string? Motivo { get; set; }

    /// <summary>
    /// Only the literal "obligatoria" counts, with case and surrounding spaces ignored. A null,
    /// empty or unknown policy is treated as optional.
    /// </summary>
    [JsonIgnore]
    public bool EsObligatoria =>
        string.Equals(Politica?.Trim(), "obligatoria", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Un equipo acata la orden si esta listado explicitamente, o si la orden es para toda la flota
    /// (comodin "*").
    /// </summary>
    public bool IncluyeEquipo(string idEquipo) =>
        Equipos != null
        && Equipos.Any(e =>
            string.Equals(e?.Trim(), "*", StringComparison.Ordinal)
            || string.Equals(e?.Trim(), idEquipo, StringComparison.OrdinalIgnoreCase));
}
