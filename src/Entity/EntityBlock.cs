/*
 * Defines the block as a server record (Block) and as the payload nested inside a file
 * (BlockData), plus the REST calls for blocks. BlockData converts into a Block, a BlockSignature
 * holding only size and hashes, or a BlockTask that places the block at a megabyte offset in a
 * file. IsSignatureSame decides block equality by size and hashes alone, and
 * FileData.IsSignatureSame uses it block by block. BlockService builds paths from fixed roots plus
 * an entity id and hands them to Service.
 */
using MewCommon.Restful;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace MewCommon.Entity
{
    public class Block
    {
        [JsonProperty("entity_id")]
        public string EntityId { get; set; }

        [JsonProperty("size")]
        public int Size { get; set; }

        [JsonProperty("md5")]
        public string Md5 { get; set; }

        [JsonProperty("sha1")]
        public string Sha1 { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        /// <summary>
        /// Include writes the status even when it holds the default 0, which matches no named
        /// member; the converter writes named members as their EnumMember strings, such as
        /// "UPLOADED".
        /// </summary>
        [JsonProperty("status", DefaultValueHandling = DefaultValueHandling.Include)]
        [JsonConverter(typeof(StringEnumConverter))]
        public EntityEnum.UploadStatusEnum Status { get; set; }

        [JsonProperty("create_time")]
        public long CreateTime { get; set; }

        [JsonProperty("last_update_time")]
        public long LastUpdateTime { get; set; }

        /// <summary>
        /// Copies id, size, hashes and url; Number and ItemSourceDataArray are not in Block, so
        /// they stay 0 and null.
        /// </summary>
        public static BlockData ToBlockData(Block block)
        {
            return new BlockData()
            {
                EntityId = block.EntityId,
                Size = block.Size,
                Md5 = block.Md5,
                Sha1 = block.Sha1,
                Url = block.Url,
            };
        }
    }

    /// <summary>
    /// Adds two things Block lacks: the block's position within its file (Number) and the item
    /// sources it can be fetched from.
    /// </summary>
    public class BlockData
    {
        [JsonProperty("entity_id")]
        public string EntityId { get; set; }

        [JsonProperty("size")]
        public int Size { get; set; }

        [JsonProperty("md5")]
        public string Md5 { get; set; }

        [JsonProperty("sha1")]
        public string Sha1 { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("number")]
        public int Number { get; set; }

        [JsonProperty("item_sources")]
        public ItemSourceData[] ItemSourceDataArray { get; set; }

        /// <summary>
        /// Status stays at the enum default 0, and both times stay at 0, because BlockData carries
        /// none of them.
        /// </summary>
        public static Block ToBlock(BlockData blockData)
        {
            return new Block()
            {
                EntityId = blockData.EntityId,
                Size = blockData.Size,
                Md5 = blockData.Md5,
                Sha1 = blockData.Sha1,
                Url = blockData.Url,
            };
        }

        /// <summary>
        /// Maps the array one to one, keeping the order; a null input array throws at the Length
        /// read.
        /// </summary>
        public static Block[] ToBlocks(BlockData[] localBlocks)
        {
            Block[] blocks = new Block[localBlocks.Length];
            for (int i = 0; i < localBlocks.Length; i++)
            {
                blocks[i] = ToBlock(localBlocks[i]);
            }

            return blocks;
        }

        public static BlockSignature ToBlockSignature(BlockData blockData)
        {
            return new BlockSignature()
            {
                Size = blockData.Size,
                Md5 = blockData.Md5,
                Sha1 = blockData.Sha1,
            };
        }

        /// <summary>
        /// Starts the task with an empty URL array, an empty file list and a try count of 0; the
        /// overload below adds one file placement.
        /// </summary>
        public static BlockTask ToBlockTask(BlockData blockData)
        {
            return new BlockTask(
                blockData.EntityId,
                blockData.Size,
                blockData.Md5,
                blockData.Sha1,
                new string[] { },
                new List<BelongToFile>(),
                0
            );
        }

        /// <summary>
        /// The offset comes from the number argument, not from blockData.Number, so the caller
        /// chooses which value to use.
        /// </summary>
        public static BlockTask ToBlockTask(BlockData blockData, int number, string filePath, long fileSize)
        {
            BlockTask blockTask = ToBlockTask(blockData);
            // Each number stands for one MiB: number 3 gives 3 × 1,048,576 = 3,145,728. The
            // leading 1L makes the product a long, so numbers from 2048 up do not overflow int.
            long start = 1L * 1024 * 1024 * number;
            BelongToFile belongToFile = new BelongToFile(filePath, fileSize, start);
            blockTask.BelongToFiles.Add(belongToFile);
            return blockTask;
        }

        /// <summary>
        /// Ignores EntityId and Url, so blocks stored under different ids still match when size,
        /// MD5 and SHA-1 agree; strings compare ordinally, and two nulls count as equal.
        /// </summary>
        public static bool IsSignatureSame(BlockData blockData1, BlockData blockData2)
        {
            if (blockData1.Size != blockData2.Size || blockData1.Md5 != blockData2.Md5 || blockData1.Sha1 != blockData2.Sha1)
            {
                return false;
            }
            return true;
        }
    }

    public static class BlockService
    {
        private const string entity_url = "/block";
        private const string batch_create_url = "/block/batch-create";
        private const string batch_load_url = "/block/batch-load";
        private const string ready_to_upload_url = "/block/ready-to-upload";
        private const string upload_url = "/block/upload";

        public static IObservable<Block> GetOne(string entityId)
        {
            return Service.GetOne<Block>($"{entity_url}/{entityId}");
        }

        public static IObservable<Block> Create(Block data)
        {
            return Service.Create(entity_url, data);
        }

        public static IObservable<Block> Update(Block data)
        {
            return Service.Update($"{entity_url}/{data.EntityId}", data);
        }

        /// <summary>
        /// Sends a GET to the ready-to-upload path for this id and yields the int the server
        /// returns.
        /// </summary>
        public static IObservable<int> ReadyToUpload(string entityId)
        {
            return Service.GetOne<int>($"{ready_to_upload_url}/{entityId}");
        }

        /// <summary>
        /// Wraps the buffer as the raw request body and posts it to the upload path for this block
        /// id; the reply is read as a Block.
        /// </summary>
        public static IObservable<Block> Upload(string entityId, byte[] buffer)
        {
            ByteArrayContent byteArrayContent = new ByteArrayContent(buffer);
            return Service.Post<Block>($"{upload_url}/{entityId}", byteArrayContent);
        }
    }
}
