// Stand-in for the FirebaseStorage.net package, which is not served here: a client for the Firebase Storage REST
// protocol (upload, metadata, download URL) at FIREBASE_STORAGE_URL, by default the public storage endpoint.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Firebase.Storage
{
    public class FirebaseStorage
    {
        internal static readonly HttpClient Http = new HttpClient();
        internal readonly string Bucket;

        public FirebaseStorage(string bucket)
        {
            Bucket = bucket;
        }

        /// <summary>
        /// FirebaseStorage.net always talks to the public endpoint; only this stub can be moved
        /// elsewhere.
        /// </summary>
        internal static string Endpoint => (Environment.GetEnvironmentVariable("FIREBASE_STORAGE_URL") ?? "https://firebasestorage.googleapis.com").TrimEnd('/');

        public FirebaseStorageReference Child(string name)
        {
            return new FirebaseStorageReference(this, name);
        }
    }

    public class FirebaseStorageReference
    {
        readonly FirebaseStorage storage;
        readonly string name;

        internal FirebaseStorageReference(FirebaseStorage storage, string name)
        {
            this.storage = storage;
            this.name = name;
        }

        string ObjectsUrl => FirebaseStorage.Endpoint + "/v0/b/" + storage.Bucket + "/o";

        string DownloadUrl(JObject metadata)
        {
            return ObjectsUrl + "/" + Uri.EscapeDataString(name) + "?alt=media&token=" + (string)metadata["downloadTokens"];
        }

        /// <summary>
        /// This gives a plain Task with no progress reports, where FirebaseStorage.net returns a
        /// FirebaseStorageTask that reports upload progress.
        /// </summary>
        public async Task<string> PutAsync(Stream stream)
        {
            var response = await FirebaseStorage.Http.PostAsync(ObjectsUrl + "?name=" + Uri.EscapeDataString(name), new StreamContent(stream)).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return DownloadUrl(JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false)));
        }

        public async Task<string> GetDownloadUrlAsync()
        {
            var response = await FirebaseStorage.Http.GetAsync(ObjectsUrl + "/" + Uri.EscapeDataString(name)).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return DownloadUrl(JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false)));
        }
    }
}
