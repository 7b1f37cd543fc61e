/*
 * Holds the project name from a Gdl item source and builds its URL.
 */
using Newtonsoft.Json;

namespace MewCommon.Entity
{
    public class Gdl
    {
        [JsonProperty("project")]
        public string Project { get; set; }

        private const string gdl_domain = "gdl.zenvalor.com";

        /// <summary>
        /// The project becomes the first host label before gdl_domain, and the item id becomes the
        /// path.
        /// </summary>
        public static string ToUrl(Gdl gdl, string itemId)
        {
            return string.Format("https://{0}.{1}/{2}", gdl.Project, gdl_domain, itemId);
        }
    }
}
