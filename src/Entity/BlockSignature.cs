/*
 * Holds a block's size and MD5 and SHA-1 strings under the JSON names "size", "md5" and "sha1",
 * and turns them into a BlockData.
 */
using Newtonsoft.Json;

namespace MewCommon.Entity
{
    public class BlockSignature
    {
        [JsonProperty("size")]
        public int Size { get; set; }

        [JsonProperty("md5")]
        public string Md5 { get; set; }

        [JsonProperty("sha1")]
        public string Sha1 { get; set; }

        /// <summary>
        /// Copies only the three signature fields; EntityId, Url, Number and ItemSourceDataArray
        /// stay at their defaults.
        /// </summary>
        public static BlockData ToBlockData(BlockSignature blockSignature)
        {
            return new BlockData()
            {
                Size = blockSignature.Size,
                Md5 = blockSignature.Md5,
                Sha1 = blockSignature.Sha1,
            };
        }
    }
}
