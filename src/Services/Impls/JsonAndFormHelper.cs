using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Com.Brimedor.Services.Impls;

/// <summary>
/// Reads JSON answers and turns request objects into form posts.
/// </summary>
public static class JsonAndFormHelper
{
    public static T FromJsonString<T>(string json) => JsonConvert.DeserializeObject<T>(json);

    /// <summary>
    /// One form field per non-null property, named by its JSON name.
    /// </summary>
    public static FormUrlEncodedContent AsFormUrlEncodedContent<T>(this T obj)
    {
        var fields = JObject.FromObject(obj).Properties()
            .Where(p => p.Value.Type != JTokenType.Null)
            .Select(p => new KeyValuePair<string, string>(p.Name,
                p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Formatting.None)));
        return new FormUrlEncodedContent(fields);
    }
}
