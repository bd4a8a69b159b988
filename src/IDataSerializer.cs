/// <summary>
/// Turns objects into text and back; Deserialize&lt;T&gt; rebuilds a T from that text.
/// </summary>
public interface IDataSerializer
{
    string Serialize(object obj);

    T Deserialize<T>(string text);
}
