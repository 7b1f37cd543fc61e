/*
 * Defines the app record exchanged as JSON and the REST calls for it. AppService builds each path
 * from the "/app" root, adding the entity id for single-record calls or "_all" for the full list,
 * and passes it to Service. The results come back as observables of App, or of a QueryCollection
 * of App for the list.
 */
using Newtonsoft.Json;
using System;
using MewCommon.Restful;

namespace MewCommon.Entity
{
    public class App
    {
        [JsonProperty("entity_id")]
        public string EntityId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("create_time")]
        public long CreateTime { get; set; }

        [JsonProperty("last_update_time")]
        public long LastUpdateTime { get; set; }
    }

    public static class AppService
    {
        private const string entity_url = "/app";

        public static IObservable<App> GetOne(string entityId)
        {
            return Service.GetOne<App>($"{entity_url}/{entityId}");
        }

        public static IObservable<QueryCollection<App>> GetAll()
        {
            return Service.GetAll<App>($"{entity_url}/_all");
        }

        public static IObservable<App> Create(App data)
        {
            return Service.Create(entity_url, data);
        }

        /// <summary>
        /// The path takes its id from the record itself, so data.EntityId has to be set; a null id
        /// interpolates as empty and gives "/app/".
        /// </summary>
        public static IObservable<App> Update(App data)
        {
            return Service.Update($"{entity_url}/{data.EntityId}", data);
        }

        public static IObservable<App> Delete(string entityId)
        {
            return Service.Delete<App>($"{entity_url}/{entityId}");
        }
    }
}
