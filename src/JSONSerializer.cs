using Newtonsoft.Json;

/// <summary>
/// JSON through Newtonsoft, which also reads unquoted keys and single-quoted strings.
/// </summary>
public class JSONSerializer : IDataSerializer
{
    public string Serialize(object obj)
    {
        return Serialize(obj, Formatting.None);
    }

    public string Serialize(object obj, Formatting formatting)
    {
        return JsonConvert.SerializeObject(obj, formatting);
    }

    public T Deserialize<T>(string text)
    {
        return JsonConvert.DeserializeObject<T>(text);
    }
}
