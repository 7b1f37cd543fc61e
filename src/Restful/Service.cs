using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Reactive.Linq;
using System.Text;
using System.Threading.Tasks;

namespace MewCommon.Restful
{
    /// <summary>
    /// The one HTTP client behind every entity service. Each call returns an observable that sends
    /// its request only when subscribed, emits the answer and completes; a status outside 2xx
    /// reaches the subscriber as an error.
    /// </summary>
    public static class Service
    {
        /// <summary>
        /// Every relative URL is appended to this, for example "http://127.0.0.1:5080".
        /// </summary>
        public static string BaseUrl { get; set; } = "http://127.0.0.1:5080";

        private static readonly HttpClient client = new HttpClient();

        public static IObservable<T> GetOne<T>(string url)
        {
            return Send<T>(HttpMethod.Get, url, () => null);
        }

        public static IObservable<QueryCollection<T>> GetAll<T>(string url)
        {
            return GetOne<QueryCollection<T>>(url);
        }

        public static IObservable<T> Create<T>(string url, T data)
        {
            return Send<T>(HttpMethod.Post, url, () => ToJson(data));
        }

        public static IObservable<T> Update<T>(string url, T data)
        {
            return Send<T>(HttpMethod.Put, url, () => ToJson(data));
        }

        public static IObservable<T> Delete<T>(string url)
        {
            return Send<T>(HttpMethod.Delete, url, () => null);
        }

        public static IObservable<QueryCollection<T>> CustomQuery<T, Q>(string url, Q query)
        {
            return Send<QueryCollection<T>>(HttpMethod.Post, url, () => ToJson(query));
        }

        public static IObservable<T> Post<T>(string url, HttpContent content)
        {
            return Send<T>(HttpMethod.Post, url, () => content);
        }

        /// <summary>
        /// Takes a full URL, not one relative to BaseUrl.
        /// </summary>
        public static IObservable<byte[]> GetBytes(string fullUrl)
        {
            return Observable.FromAsync(() => Fetch(HttpMethod.Get, fullUrl, null));
        }

        private static IObservable<T> Send<T>(HttpMethod method, string url, Func<HttpContent> content)
        {
            return Observable.FromAsync(async () =>
            {
                var bytes = await Fetch(method, BaseUrl + url, content());
                return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(bytes));
            });
        }

        private static async Task<byte[]> Fetch(HttpMethod method, string fullUrl, HttpContent content)
        {
            var request = new HttpRequestMessage(method, fullUrl) { Content = content };
            using (var response = await client.SendAsync(request))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsByteArrayAsync();
            }
        }

        private static HttpContent ToJson(object data)
        {
            return new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
        }
    }
}
