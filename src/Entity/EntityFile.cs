/*
 * Defines the file record, the file-to-block link, and the file payload inside depot data, along
 * with REST calls and query objects. FileData holds a file's path parts, attributes and ordered
 * blocks. It turns into a File, a FileSignature or a flat signature string, and IsSignatureSame
 * compares two files by size and block hashes in order. FileService and FileBlockService build
 * paths under "/file" and "/file-block" and pass them to Service, while the Search query classes
 * carry the single field each search sends.
 */
using System;
using MewCommon.Restful;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace MewCommon.Entity
{
    public class File
    {
        [JsonProperty("entity_id")]
        public string EntityId { get; set; }

        [JsonProperty("size")]
        public long Size { get; set; }

        [JsonProperty("md5")]
        public string Md5 { get; set; }

        [JsonProperty("sha1")]
        public string Sha1 { get; set; }

        [JsonProperty("status", DefaultValueHandling = DefaultValueHandling.Include)]
        [JsonConverter(typeof(StringEnumConverter))]
        public EntityEnum.UploadStatusEnum Status { get; set; }

        [JsonProperty("create_time")]
        public long CreateTime { get; set; }

        [JsonProperty("last_update_time")]
        public long LastUpdateTime { get; set; }
    }

    /// <summary>
    /// Ties one block id to one file id; Number is unsigned, so it cannot be negative.
    /// </summary>
    public class FileBlock
    {
        [JsonProperty("entity_id")]
        public string EntityId { get; set; }

        [JsonProperty("file_id")]
        public string FileId { get; set; }

        [JsonProperty("block_id")]
        public string BlockId { get; set; }

        /// <summary>
        /// Position of the block within its file.
        /// </summary>
        [JsonProperty("number")]
        public uint Number { get; set; }

        [JsonProperty("create_time")]
        public long CreateTime { get; set; }

        [JsonProperty("last_update_time")]
        public long LastUpdateTime { get; set; }
    }

    /// <summary>
    /// Path parts, attributes and ordered blocks of one file, as nested in DepotData.
    /// </summary>
    public class FileData
    {
        [JsonProperty("entity_id")]
        public string EntityId { get; set; }

        [JsonProperty("size")]
        public long Size { get; set; }

        [JsonProperty("md5")]
        public string Md5 { get; set; }

        [JsonProperty("sha1")]
        public string Sha1 { get; set; }

        [JsonProperty("dir")]
        public string Dir { get; set; }

        [JsonProperty("base")]
        public string Base { get; set; }

        [JsonProperty("attributes")]
        public FileAttributes Attributes { get; set; }

        [JsonProperty("blocks")]
        public BlockData[] BlockDataArray { get; set; }

        // 该File在App目录里的绝对路径
        public string AppDirAbsolutePath { get; set; }

        /// <summary>
        /// Copies field by field; BlockDataArray and Attributes are references, so after the copy
        /// both objects share the same array and attributes object. A null input leaves this object
        /// unchanged.
        /// </summary>
        public void CopyFileData(FileData input)
        {
            if (input == null)
                return;

            this.EntityId = input.EntityId;
            this.Size = input.Size;
            this.Md5 = input.Md5;
            this.Sha1 = input.Sha1;
            this.Dir = input.Dir;
            this.Base = input.Base;
            this.Attributes = input.Attributes;
            this.BlockDataArray = input.BlockDataArray;
            this.AppDirAbsolutePath = input.AppDirAbsolutePath;
        }

        /// <summary>
        /// Keeps id, size and hashes only; Status stays at 0 and both times stay at 0.
        /// </summary>
        public static File ToFile(FileData fileData)
        {
            return new File()
            {
                EntityId = fileData.EntityId,
                Size = fileData.Size,
                Md5 = fileData.Md5,
                Sha1 = fileData.Sha1
            };
        }

        /// <summary>
        /// Builds one BlockSignature per block in the same order; a null BlockDataArray throws at
        /// the Length read.
        /// </summary>
        public static FileSignature ToFileSignature(FileData fileData)
        {
            BlockSignature[] blockSignatureArray = new BlockSignature[fileData.BlockDataArray.Length];
            for (int i = 0; i < fileData.BlockDataArray.Length; i++)
            {
                blockSignatureArray[i] = BlockData.ToBlockSignature(fileData.BlockDataArray[i]);
            }

            return new FileSignature()
            {
                Size = fileData.Size,
                BlockSignatureArray = blockSignatureArray
            };
        }

        /// <summary>
        /// Writes the size in decimal and then each block's MD5 followed by its SHA-1, with no
        /// separators: size 10 with blocks ("a","b") and ("c","d") gives "10abcd".
        /// </summary>
        public static string ToFileSignatureString(FileData fileData)
        {
            var fileSignatureString = fileData.Size.ToString();
            for (int i = 0; i < fileData.BlockDataArray.Length; i++)
            {
                fileSignatureString += fileData.BlockDataArray[i].Md5 + fileData.BlockDataArray[i].Sha1;
            }
            return fileSignatureString;
        }
         /// <summary>
         /// Size and block count are checked first, so the loop never indexes past the shorter
         /// array. Blocks are compared by position, so the same blocks in a different order give
         /// false.
         /// </summary>
         public static bool IsSignatureSame(FileData fileData1, FileData fileData2)
        {
            if (fileData1.Size != fileData2.Size || fileData1.BlockDataArray.Length != fileData2.BlockDataArray.Length)
            {
                return false;
            }
            for (int i = 0; i < fileData1.BlockDataArray.Length; i++)
            {
                if (!BlockData.IsSignatureSame(fileData1.BlockDataArray[i], fileData2.BlockDataArray[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Three flags under their JSON names, written in a file's "attributes" field.
    /// </summary>
    public class FileAttributes
    {
        [JsonProperty("is_hidden")]
        public bool IsHidden { get; set; }

        [JsonProperty("is_read_only")]
        public bool IsReadOnly { get; set; }

        [JsonProperty("is_user_config")]
        public bool IsUserConfig { get; set; }
    }

    public static class FileService
    {
        private const string entity_url = "/file";
        private const string query_url = "/file/query/search-by-signature";
        private const string check_url = "/file/check-signature";
        private const string batch_create_url = "/file/batch-create";

        public static IObservable<File> GetOne(string entityId)
        {
            return Service.GetOne<File>($"{entity_url}/{entityId}");
        }

        public static IObservable<File> Create(File data)
        {
            return Service.Create(entity_url, data);
        }

        public static IObservable<File> Update(File data)
        {
            return Service.Update($"{entity_url}/{data.EntityId}", data);
        }
    }

    public static class FileBlockService
    {
        private const string entity_url = "/file-block";
        private const string query_url = "/file-block/query/search-by-file-id";
        private const string batch_url = "/file-block/batch";

        public static IObservable<FileBlock> GetOne(string entityId)
        {
            return Service.GetOne<FileBlock>($"{entity_url}/{entityId}");
        }

        public static IObservable<FileBlock> Create(FileBlock data)
        {
            return Service.Create(entity_url, data);
        }

        public static IObservable<FileBlock> Delete(string entityId)
        {
            return Service.Delete<FileBlock>($"{entity_url}/{entityId}");
        }

        /// <summary>
        /// Hands the query and the search path to Service.CustomQuery; matches come back as a
        /// QueryCollection of FileBlock.
        /// </summary>
        public static IObservable<QueryCollection<FileBlock>> SearchByFileId(SearchByFileIdQuery query)
        {
            return Service.CustomQuery<FileBlock, SearchByFileIdQuery>(query_url, query);
        }
    }

    /// <summary>
    /// Query body for BuildService.SearchByAppId.
    /// </summary>
    public class SearchByAppIdQuery
    {
        [JsonProperty("app_id")]
        public string AppId { get; set; }
    }

    /// <summary>
    /// Query body for FileBlockService.SearchByFileId.
    /// </summary>
    public class SearchByFileIdQuery
    {
        [JsonProperty("file_id")]
        public string FileId { get; set; }
    }
}
