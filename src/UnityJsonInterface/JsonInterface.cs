namespace UnityJsonInterface
{
    /// <summary>
    /// The JSON reader and writer handed to the web calls and the activation records.
    /// </summary>
    public interface JsonInterface
    {
        T DeserializeObject<T>(string str);
        string SerializeObject(object obj);
    }
}
