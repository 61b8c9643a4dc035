/*
 * Turns a JSON list field into a List<string> whether it arrives as a single string, an array,
 * null or any other token, and always writes it back as an array. Read picks a path from the
 * current token, and every path leaves the reader on the last token of that value.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ZalvaDex.Core;

/// <summary>
/// Acepta una lista escrita como cadena suelta (forma legacy) o como array.
/// </summary>
public sealed class ListaOCadenaJsonConverter : JsonConverter<List<string>>
{
    public override List<string> Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        => reader.TokenType switch
        {
            JsonTokenType.String => [reader.GetString() ?? ""],
            JsonTokenType.StartArray => LeerArray(ref reader),
            JsonTokenType.Null => [],
            _ => ConsumirYDevolverVacia(ref reader)
        };

    private static List<string> LeerArray(ref Utf8JsonReader reader)
    {
        var items = new List<string>();
        // The loop stops on EndArray, the position a converter must end on. Null entries are
        // dropped and other values are skipped, so ["a", 3, null] becomes ["a"].
        while (reader.Read() && reader.TokenType != JsonTokenType.EndArray)
        {
            if (reader.TokenType == JsonTokenType.String)
                items.Add(reader.GetString() ?? "");
            else if (reader.TokenType != JsonTokenType.Null)
                reader.Skip(); // ignora entradas que no son texto
        }

        return items;
    }

    private static List<string> ConsumirYDevolverVacia(ref Utf8JsonReader reader)
    {
        // Skip moves past a whole object or nested value, so an unexpected shape yields an empty
        // list instead of a reader left mid-value.
        reader.Skip();
        return [];
    }

    public override void Write(Utf8JsonWriter writer, List<string> value, JsonSerializerOptions options)
    {
        writer.WriteStartArray();
        // A null list is written as an empty array.
        foreach (var item in value ?? [])
            writer.WriteStringValue(item);
        writer.WriteEndArray();
    }
}
