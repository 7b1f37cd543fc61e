/*
 * Defines the build record, the build-data tree of depots, a build description, and the REST calls
 * for builds. BuildService reaches CRUD paths under "/build" and search by app id. UploadBuildData
 * serializes a whole BuildData to JSON and posts it. GetBuildData fetches bytes from a
 * caller-given full URL and parses them back into BuildData.
 */
using MewCommon.Restful;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Net.Http;
using System.Reactive.Linq;
using System.Text;

namespace MewCommon.Entity
{
    public class Build
    {
        [JsonProperty("entity_id")]
        public string EntityId { get; set; }

        [JsonProperty("app_id")]
        public string AppId { get; set; }

        [JsonProperty("depot_ids")]
        public string[] DepotIds { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("size")]
        public long Size { get; set; }

        /// <summary>
        /// Always written, even at the default 0; named values go out as their EnumMember strings,
        /// such as "ALL_SOURCE_READY".
        /// </summary>
        [JsonProperty("status", DefaultValueHandling = DefaultValueHandling.Include)]
        [JsonConverter(typeof(StringEnumConverter))]
        public EntityEnum.BuildStatusEnum Status { get; set; }

        [JsonProperty("create_time")]
        public long CreateTime { get; set; }

        [JsonProperty("last_update_time")]
        public long LastUpdateTime { get; set; }
    }

    /// <summary>
    /// Root of the nested payload: a build holds depots, each depot holds files, and each file
    /// holds blocks.
    /// </summary>
    public class BuildData
    {
        [JsonProperty("entity_id")]
        public string EntityId { get; set; }

        [JsonProperty("depots")]
        public DepotData[] DepotDataArray { get; set; }
    }

    /// <summary>
    /// Groups an app id, a description, a build root path and depot ids under the JSON names shown.
    /// </summary>
    public class BuildDescription
    {
        [JsonProperty("app_id")]
        public string AppId { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("build_root")]
        public string BuildRoot { get; set; }

        [JsonProperty("depot_ids")]
        public string[] DepotIds { get; set; }
    }

    public static class BuildService
    {
        private const string entity_url = "/build";
        private const string query_url = "/build/query/search-by-app-id";
        private const string upload_build_data_url = "/build/upload-build-data";

        public static IObservable<Build> GetOne(string entityId)
        {
            return Service.GetOne<Build>($"{entity_url}/{entityId}");
        }

        public static IObservable<Build> Create(Build data)
        {
            return Service.Create(entity_url, data);
        }

        public static IObservable<Build> Update(Build data)
        {
            return Service.Update($"{entity_url}/{data.EntityId}", data);
        }

        public static IObservable<Build> Delete(string entityId)
        {
            return Service.Delete<Build>($"{entity_url}/{entityId}");
        }

        /// <summary>
        /// Hands the query object and the search path to Service.CustomQuery; matches come back as
        /// a QueryCollection of Build.
        /// </summary>
        public static IObservable<QueryCollection<Build>> SearchByAppId(SearchByAppIdQuery query)
        {
            return Service.CustomQuery<Build, SearchByAppIdQuery>(query_url, query);
        }

        /// <summary>
        /// Exceptions raised while serializing or building the request content are caught, logged
        /// with the entity id and turned into a null return, so callers get null instead of an
        /// observable.
        /// </summary>
        public static IObservable<Build> UploadBuildData(string entityId, BuildData buildData)
        {
            try
            {
                var buildDataString = Newtonsoft.Json.JsonConvert.SerializeObject(buildData);
                // Counts encoded bytes, not characters; a character outside ASCII adds two to four
                // bytes. The count is only written to the console.
                int count = Encoding.UTF8.GetByteCount(buildDataString);
                Console.WriteLine("BuildDataString UTF8.GetByteCount: {0}", count);
                StringContent stringContent = new StringContent(buildDataString, Encoding.UTF8, "application/json"); // 设置Header Content-Type
                return Service.Post<Build>($"{upload_build_data_url}/{entityId}", stringContent);
            }
            catch (Exception e)
            {
                Console.WriteLine("UploadBuildData {0} err: {1}.", entityId, e.Message);
                return null;
            }
        }

        /// <summary>
        /// Takes a full URL rather than a path under the service root, decodes each fetched byte
        /// array as UTF-8 and deserializes it as BuildData.
        /// </summary>
        public static IObservable<BuildData> GetBuildData(string fullUrl)
        {
            return Service.GetBytes(fullUrl)
                .Select((bytes) =>
                {
                    var jsonString = Encoding.UTF8.GetString(bytes);
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<BuildData>(jsonString);
                });
        }
    }
}
