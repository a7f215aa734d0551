namespace Playable.Common.Serialization
{
    public interface IJsonSerializer
    {
        /// <summary>
        /// Throws DeserializationException when the text is not JSON of a T.
        /// </summary>
        T Deserialize<T>(string json);
    }
}
