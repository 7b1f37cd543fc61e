/*
 * Holds the "url" field read from the content of a Filepicker item source.
 */
using Newtonsoft.Json;

namespace MewCommon.Entity
{
    public class Filepicker
    {
        [JsonProperty("url")]
        public string Url { get; set; }
    }
}
