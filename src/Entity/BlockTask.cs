using MewCommon.Restful;
using System.Collections.Generic;

namespace MewCommon.Entity
{
    /// <summary>
    /// Callbacks for block verification results and block task errors.
    /// </summary>
    public delegate void BlockVerifyDataHandler(BlockVerifyData blockVerifyData);

    public delegate void BlockTaskErrorHandler(BlockTaskError blockTaskError);

    /// <summary>
    /// The download of one block: its hashes, the URLs it can come from and the files it is
    /// written into.
    /// </summary>
    public class BlockTask
    {
        public BlockTask(string entityId, int size, string md5, string sha1, string[] urls, List<BelongToFile> belongToFiles, int tryCount)
        {
            EntityId = entityId;
            Size = size;
            Md5 = md5;
            Sha1 = sha1;
            Urls = urls;
            BelongToFiles = belongToFiles;
            TryCount = tryCount;
        }

        public string EntityId { get; set; }

        public int Size { get; set; }

        public string Md5 { get; set; }

        public string Sha1 { get; set; }

        public string[] Urls { get; set; }

        public List<BelongToFile> BelongToFiles { get; set; }

        /// <summary>
        /// How often the block has been tried; a new task starts at zero.
        /// </summary>
        public int TryCount { get; set; }
    }

    /// <summary>
    /// Where a block's bytes lie in one file: from byte Start of the file at FilePath.
    /// </summary>
    public class BelongToFile
    {
        public BelongToFile(string filePath, long fileSize, long start)
        {
            FilePath = filePath;
            FileSize = fileSize;
            Start = start;
        }

        public string FilePath { get; set; }

        public long FileSize { get; set; }

        public long Start { get; set; }
    }
}
