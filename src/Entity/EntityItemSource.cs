/*
 * Defines the download sources of an item and turns them into URLs. An ItemSource record reduces
 * to ItemSourceData, which holds only a type and a JSON content string. That string is parsed as
 * Filepicker or Gdl depending on the type. ItemSourceService finds the sources for an item id
 * through a custom query.
 */
using MewCommon.Restful;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace MewCommon.Entity
{
    public class ItemSourceData
    {
        [JsonProperty("source_type", DefaultValueHandling = DefaultValueHandling.Include)]
        [JsonConverter(typeof(StringEnumConverter))]
        public EntityEnum.SourceTypeEnum SourceType { get; set; }

        [JsonProperty("source_content")]
        public string SourceContent { get; set; }

        /// <summary>
        /// Both outputs start as "", and a null array returns them that way. When several sources
        /// share a type, the last one that parses wins; types outside the two cases leave both
        /// outputs alone.
        /// </summary>
        public static void ToUrls(ItemSourceData[] itemSourceDatas, string itemId, out string filepickerUrl, out string gdlUrl)
        {
            filepickerUrl = "";
            gdlUrl = "";

            if (itemSourceDatas == null)
            {
                return;
            }

            foreach (var itemSourceData in itemSourceDatas)
            {
                switch (itemSourceData.SourceType)
                {
                    case EntityEnum.SourceTypeEnum.Filepicker:
                        var filepicker = JsonConvert.DeserializeObject<Filepicker>(itemSourceData.SourceContent);
                        if (filepicker == null)
                        {
                            // Skips to the next source, leaving filepickerUrl as an earlier entry
                            // set it; a source whose Url is null still overwrites it with null.
                            continue;
                        }
                        filepickerUrl = filepicker.Url;
                        break;
                    case EntityEnum.SourceTypeEnum.Gdl:
                        var gdl = JsonConvert.DeserializeObject<Gdl>(itemSourceData.SourceContent);
                        if (gdl != null)
                        {
                            // The item id becomes the URL path; the project comes from the parsed
                            // content.
                            gdlUrl = Gdl.ToUrl(gdl, itemId);
                        }
                        break;
                }
            }
        }
    }

    public class SearchByItemIdQuery
    {
        [JsonProperty("item_id")]
        public string ItemId { get; set; }
    }

    public class ItemSource
    {
        [JsonProperty("entity_id")]
        public string EntityId { get; set; }

        [JsonProperty("item_id")]
        public string ItemId { get; set; }

        [JsonProperty("source_type", DefaultValueHandling = DefaultValueHandling.Include)]
        [JsonConverter(typeof(StringEnumConverter))]
        public EntityEnum.SourceTypeEnum SourceType { get; set; }

        [JsonProperty("source_status", DefaultValueHandling = DefaultValueHandling.Include)]
        [JsonConverter(typeof(StringEnumConverter))]
        public EntityEnum.SourceStatusEnum SourceStatus { get; set; }

        [JsonProperty("source_content")]
        public string SourceContent { get; set; }

        [JsonProperty("create_time")]
        public long CreateTime { get; set; }

        [JsonProperty("last_update_time")]
        public long LastUpdateTime { get; set; }

        /// <summary>
        /// Keeps only type and content; the ids, status and times are dropped.
        /// </summary>
        public static ItemSourceData ToItemSourceData(ItemSource itemSource)
        {
            return new ItemSourceData()
            {
                SourceType = itemSource.SourceType,
                SourceContent = itemSource.SourceContent
            };
        }

        /// <summary>
        /// Maps one to one in the same order; a null array throws at the Length read.
        /// </summary>
        public static ItemSourceData[] ToItemSourceDataArray(ItemSource[] itemSources)
        {
            var itemSourceDataArray = new ItemSourceData[itemSources.Length];
            for (int i = 0; i < itemSources.Length; i++)
            {
                itemSourceDataArray[i] = ToItemSourceData(itemSources[i]);
            }
            return itemSourceDataArray;
        }
    }

    public static class ItemSourceService
    {
        private const string query_url = "/item-source/query/search-by-item-id";

        /// <summary>
        /// Hands the query and the search path to Service.CustomQuery; matches come back as a
        /// QueryCollection of ItemSource.
        /// </summary>
        public static IObservable<QueryCollection<ItemSource>> SearchByItemId(SearchByItemIdQuery query)
        {
            return Service.CustomQuery<ItemSource, SearchByItemIdQuery>(query_url, query);
        }
    }
}
