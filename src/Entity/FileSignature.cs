/*
 * Holds a file's size and ordered block signatures as JSON and converts them back into a FileData.
 */
using Newtonsoft.Json;

namespace MewCommon.Entity
{
    public class FileSignature
    {
        [JsonProperty("size")]
        public long Size { get; set; }

        [JsonProperty("block_signature_array")]
        public BlockSignature[] BlockSignatureArray { get; set; }

        /// <summary>
        /// The result has only Size and block hashes set, which is all FileData.IsSignatureSame
        /// reads; a null BlockSignatureArray throws at the Length read.
        /// </summary>
        public static FileData ToFileData(FileSignature fileSignature)
        {
            BlockData[] blockDataArray = new BlockData[fileSignature.BlockSignatureArray.Length];
            for (int i = 0; i < blockDataArray.Length; i++)
            {
                blockDataArray[i] = BlockSignature.ToBlockData(fileSignature.BlockSignatureArray[i]);
            }

            return new FileData()
            {
                Size = fileSignature.Size,
                BlockDataArray = blockDataArray
            };
        }
    }
}
