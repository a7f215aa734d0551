using Newtonsoft.Json;

namespace Playable.Common.Serialization
{
    /// <summary>
    /// Json.NET with its default settings, the same as the JsonConvert calls that write the files.
    /// </summary>
    public class NewtonsoftJsonSerializer : IJsonSerializer
    {
        public T Deserialize<T>(string json)
        {
            T value;
            try
            {
                value = JsonConvert.DeserializeObject<T>(json);
            }
            catch (JsonException e)
            {
                throw new DeserializationException(e.Message, e);
            }

            // Empty text and the literal null give no object.
            if (value == null)
                throw new DeserializationException($"The text holds no {typeof(T).Name}.");

            return value;
        }
    }
}
