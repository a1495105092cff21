// Stand-in for the FirebaseDatabase.net package, which is not served here: a client for the Firebase Realtime
// Database REST protocol (GET, PUT, POST and DELETE on <path>.json) at the URL it is given.
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Firebase.Database
{
    public class FirebaseClient
    {
        internal static readonly HttpClient Http = new HttpClient();
        internal readonly string BaseUrl;

        public FirebaseClient(string baseUrl)
        {
            BaseUrl = baseUrl.TrimEnd('/');
        }

        public Query.ChildQuery Child(string resourceName)
        {
            return new Query.ChildQuery(this, resourceName);
        }
    }

    public class FirebaseObject<T>
    {
        internal FirebaseObject(string key, T obj)
        {
            Key = key;
            Object = obj;
        }

        public string Key { get; }

        public T Object { get; }
    }
}

namespace Firebase.Database.Query
{
    public class ChildQuery
    {
        readonly FirebaseClient client;
        internal readonly string Path;

        internal ChildQuery(FirebaseClient client, string path)
        {
            this.client = client;
            Path = path;
        }

        internal ChildQuery Child(string path)
        {
            return new ChildQuery(client, Path + "/" + path);
        }

        string Url => client.BaseUrl + "/" + Path + ".json";

        async Task<string> SendAsync(HttpMethod method, string data)
        {
            var request = new HttpRequestMessage(method, Url);
            if (data != null)
                request.Content = new StringContent(data, Encoding.UTF8, "application/json");
            var response = await FirebaseClient.Http.SendAsync(request).ConfigureAwait(false);
            var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            // Failures surface as HttpRequestException here; FirebaseDatabase.net throws its own
            // FirebaseException.
            if (!response.IsSuccessStatusCode)
                throw new HttpRequestException(method + " " + Url + ": " + (int)response.StatusCode + " " + body);
            return body;
        }

        public async Task<IReadOnlyCollection<FirebaseObject<T>>> OnceAsync<T>()
        {
            var tree = JToken.Parse(await SendAsync(HttpMethod.Get, null).ConfigureAwait(false)) as JObject;
            if (tree == null)
                return new List<FirebaseObject<T>>();
            return tree.Properties().Select(p => new FirebaseObject<T>(p.Name, p.Value.ToObject<T>())).ToList();
        }

        public async Task<FirebaseObject<string>> PostAsync(string data)
        {
            var answer = JObject.Parse(await SendAsync(HttpMethod.Post, data).ConfigureAwait(false));
            return new FirebaseObject<string>((string)answer["name"], data);
        }

        public Task PutAsync(string data)
        {
            return SendAsync(HttpMethod.Put, data);
        }

        public Task DeleteAsync()
        {
            return SendAsync(HttpMethod.Delete, null);
        }
    }

    public static class QueryExtensions
    {
        public static ChildQuery Child(this ChildQuery node, string path)
        {
            return node.Child(path);
        }

        public static Task PutAsync<T>(this ChildQuery query, T obj)
        {
            return query.PutAsync(JsonConvert.SerializeObject(obj));
        }
    }
}
