using Newtonsoft.Json;

namespace MewCommon.Restful
{
    /// <summary>
    /// What a list or a query answers: {"items": [...]}.
    /// </summary>
    public class QueryCollection<T>
    {
        [JsonProperty("items")]
        public T[] Items { get; set; }
    }
}
