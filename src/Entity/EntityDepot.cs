/*
 * Defines the depot record, the depot payload nested in build data, and the local description of
 * how files map into a depot, together with the REST calls for depots. DepotData holds a depot's
 * files, total size and exclusion strings, and it reduces to a Depot carrying only id and name.
 * DepotDescription combines a root path, local-to-depot directory mappings, exclusions and
 * per-path attributes drawn from AttributeEnum. DepotService builds paths under "/depot" and
 * passes them to Service.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using MewCommon.Restful;
using System;

namespace MewCommon.Entity
{
    public class Depot
    {
        [JsonProperty("entity_id")]
        public string EntityId { get; set; }

        [JsonProperty("app_id")]
        public string AppId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("create_time")]
        public long CreateTime { get; set; }

        [JsonProperty("last_update_time")]
        public long LastUpdateTime { get; set; }
    }

    public class DepotData
    {
        [JsonProperty("entity_id")]
        public string EntityId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("files")]
        public FileData[] FileDataArray { get; set; }

        [JsonProperty("size")]
        public long Size { get; set; }

        [JsonProperty("file_exclusions")]
        public string[] FileExclusions { get; set; }

        /// <summary>
        /// Copies only id and name; AppId and both times stay unset in the new Depot.
        /// </summary>
        public static Depot ToDepot(DepotData depotData)
        {
            return new Depot()
            {
                EntityId = depotData.EntityId,
                Name = depotData.Name
            };
        }
    }

    /// <summary>
    /// Groups a depot root, the mappings from local paths to depot directories, exclusion strings
    /// and attribute settings for single local paths.
    /// </summary>
    public class DepotDescription
    {
        [JsonProperty("depot_root")]
        public string DepotRoot { get; set; }

        [JsonProperty("file_mappings")]
        public FileMapping[] FileMappings { get; set; }

        [JsonProperty("file_exclusions")]
        public string[] FileExclusions { get; set; }

        [JsonProperty("file_properties")]
        public FileProperty[] FileProperties { get; set; }
    }

    public class FileMapping
    {
        [JsonProperty("local_path")]
        public string LocalPath { get; set; }

        [JsonProperty("depot_dir")]
        public string DepotDir { get; set; }
    }

    public class FileProperty
    {
        [JsonProperty("local_path")]
        public string LocalPath { get; set; }

        /// <summary>
        /// Always serialized, even when it holds 0, which is not a named member; named values go
        /// out as "HIDDEN", "READ_ONLY" or "USER_CONFIG".
        /// </summary>
        [JsonProperty("attribute", DefaultValueHandling = DefaultValueHandling.Include)]
        [JsonConverter(typeof(StringEnumConverter))]
        public AttributeEnum Attribute { get; set; }
    }

    #region
    /// <summary>
    /// Numbering starts at 1, so a property that is never set holds 0 and equals none of these
    /// members.
    /// </summary>
    public enum AttributeEnum
    {
        [System.Runtime.Serialization.EnumMember(Value = "HIDDEN")]
        Hidden = 1,
        [System.Runtime.Serialization.EnumMember(Value = "READ_ONLY")]
        ReadOnly = 2,
        [System.Runtime.Serialization.EnumMember(Value = "USER_CONFIG")]
        UserConfig = 3,
    }
    #endregion

    public static class DepotService
    {
        private const string entity_url = "/depot";

        public static IObservable<Depot> GetOne(string entityId)
        {
            return Service.GetOne<Depot>($"{entity_url}/{entityId}");
        }

        public static IObservable<Depot> Create(Depot data)
        {
            return Service.Create(entity_url, data);
        }

        /// <summary>
        /// The id in the path comes from data.EntityId, so that field has to be set first.
        /// </summary>
        public static IObservable<Depot> Update(Depot data)
        {
            return Service.Update($"{entity_url}/{data.EntityId}", data);
        }
    } 
}
