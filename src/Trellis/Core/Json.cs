/*
 * Holds shared JSON settings: both option sets leave out null properties, and Pretty also indents.
 * To writes with Compact, while From reads with the serializer defaults and returns a new T when
 * the JSON is a literal null.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Trellis.Core;

public static class Json
{
    public static readonly JsonSerializerOptions Compact = new()
    {
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
    };

    public static readonly JsonSerializerOptions Pretty = new()
    {
        WriteIndented = true,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
    };

    public static string To<T>(T value) => JsonSerializer.Serialize(value, Compact);

    public static T From<T>(string json) where T : new()
        => JsonSerializer.Deserialize<T>(json) ?? new T();
}
