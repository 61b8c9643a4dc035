using System.Text;
using System.Text.Json;

namespace ZalvaDex.Core;

/// <summary>
/// Canonicalización del manifiesto para firmarlo y verificar su firma.
///
/// <para>Dos productores pueden serializar los mismos valores con distinto orden de propiedades; la
/// forma canónica ordena las propiedades por <em>nombre</em> para que ambos den el mismo texto y,
/// por tanto, la misma firma.</para>
/// </summary>
public static class ManifestCanonicalJson
{
    /// <summary>Propiedad que guarda la firma y que, por definición, no se firma a sí misma.</summary>
    public const string PropiedadFirma = "signature";

    private static readonly JsonDocumentOptions Opciones = new()
    {
        CommentHandling = JsonCommentHandling.Disallow,
        AllowTrailingCommas = false
    };

    private static readonly UTF8Encoding Utf8SinBom = new(encoderShouldEmitUTF8Identifier: false);

    /// <summary>Bytes UTF-8 del JSON canónico, listos para verificar la firma.</summary>
    public static byte[] Canonicalizar(string json, string? propiedadOmitidaEnRaiz = PropiedadFirma)
        => Utf8SinBom.GetBytes(CanonicalizarATexto(json, propiedadOmitidaEnRaiz));

    /// <summary>
    /// Forma canónica de <paramref name="json"/>: todas las propiedades en orden ordinal y, en la raíz,
    /// sin la propiedad de la firma. Es <b>estable</b>: parsear y volver a serializar no cambia nada.
    /// </summary>
    public static string CanonicalizarATexto(string json, string? propiedadOmitidaEnRaiz = PropiedadFirma)
    {
        if (string.IsNullOrWhiteSpace(json))
            throw new ArgumentException("El JSON a canonicalizar esta vacio.", nameof(json));

        // Comments and trailing commas are rejected so that only strict JSON gets signed.
        using var doc = JsonDocument.Parse(json, Opciones);

        if (doc.RootElement.ValueKind != JsonValueKind.Object)
            throw new InvalidDataException("La raiz del manifiesto debe ser un objeto JSON para poder firmarse.");

        // Sized to the input length, since the canonical text is normally no longer than the
        // original.
        var sb = new StringBuilder(json.Length);
        EscribirObjeto(doc.RootElement, sb, propiedadOmitidaEnRaiz);
        return sb.ToString();
    }

    /// <summary>
    /// Elemento cualquiera. Los objetos pasan por las mismas reglas que la raíz, los arrays se recorren
    /// elemento a elemento y el resto se copia tal cual viene.
    /// </summary>
    private static void Escribir(JsonElement elemento, StringBuilder sb)
    {
        switch (elemento.ValueKind)
        {
            case JsonValueKind.Object:
                // Only the root omits the signature; nested objects keep every property, including
                // one named "signature".
                EscribirObjeto(elemento, sb, propiedadOmitida: null);
                break;
            case JsonValueKind.Array:
            {
                sb.Append('[');
                bool primero = true;
                foreach (var item in elemento.EnumerateArray())
                {
                    if (!primero) sb.Append(',');
                    primero = false;
                    Escribir(item, sb);
                }
                sb.Append(']');
                break;
            }
            default:
                // Texto, número, true, false y null: se copia el texto original para no alterar su
                // representación.
                sb.Append(elemento.GetRawText());
                break;
        }
    }

    private static void EscribirObjeto(JsonElement elemento, StringBuilder sb, string? propiedadOmitida)
    {
        var propiedades = new List<JsonProperty>();
        var vistas = new HashSet<string>(StringComparer.Ordinal);

        foreach (var p in elemento.EnumerateObject())
        {
            // Un objeto con nombres repetidos no tiene forma única de ubicarlos en el orden canónico.
            if (!vistas.Add(p.Name))
                throw new InvalidDataException(
                    $"El manifiesto repite la propiedad '{p.Name}'. Un objeto con nombres duplicados no tiene forma canonica unica.");

            // The duplicate check runs before the omission, so a repeated signature property is
            // still rejected.
            if (propiedadOmitida != null && string.Equals(p.Name, propiedadOmitida, StringComparison.Ordinal))
                continue;

            propiedades.Add(p);
        }

        // Ordinal order sorts by code unit, so uppercase names come before lowercase, e.g. "Zeta"
        // before "alfa".
        propiedades.Sort((a, b) => string.CompareOrdinal(a.Name, b.Name));

        sb.Append('{');
        for (int i = 0; i < propiedades.Count; i++)
        {
            if (i > 0) sb.Append(',');
            // Names are re-escaped with the default serializer, so escaped and literal forms of a
            // name canonicalize alike.
            sb.Append(JsonSerializer.Serialize(propiedades[i].Name));
            sb.Append(':');
            Escribir(propiedades[i].Value, sb);
        }
        sb.Append('}');
    }
}
