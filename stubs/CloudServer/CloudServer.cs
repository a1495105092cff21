// Stand-in for the app's cloud services, which can't be reached here: the Firebase Realtime Database REST protocol
// (GET, PUT, POST, DELETE on <path>.json over one JSON tree kept in a file), Firebase Storage (upload, metadata,
// download per bucket) and the SMS gateway's /send/ (each message recorded). It binds to 127.0.0.1.
// Start: dotnet run --project stubs/CloudServer -- <port> <data.json>
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class CloudServer
{
    readonly string prefix;
    HttpListener listener;
    readonly string dataFile;
    readonly string filesFolder;
    readonly object sync = new object();
    JObject tree;
    long lastKeyTime;
    int keyCounter;

    public CloudServer(int port, string dataFile)
    {
        this.dataFile = Path.GetFullPath(dataFile);
        filesFolder = this.dataFile + ".files";
        SmsFile = this.dataFile + ".sms.txt";
        tree = File.Exists(this.dataFile) ? JObject.Parse(File.ReadAllText(this.dataFile)) : new JObject();
        prefix = "http://127.0.0.1:" + port + "/";
    }

    public string SmsFile { get; }

    public static void Main(string[] args)
    {
        var server = new CloudServer(int.Parse(args[0]), args[1]);
        server.Start();
        Console.WriteLine("cloud server on http://127.0.0.1:" + args[0] + "/, data in " + server.dataFile);
        Thread.Sleep(Timeout.Infinite);
    }

    public void Start()
    {
        var listener = this.listener = new HttpListener();
        listener.Prefixes.Add(prefix);
        listener.Start();
        Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { break; }
                _ = Task.Run(() => Serve(context));
            }
        });
    }

    /// <summary>Goes down as a server does: it stops listening and ends the connections it has open.</summary>
    public void Stop()
    {
        listener.Close();
    }

    /// <summary>The stored JSON at a database path, or null.</summary>
    public JToken Read(string path)
    {
        lock (sync)
            return Find(Segments(path), false)?.DeepClone();
    }

    void Serve(HttpListenerContext context)
    {
        var request = context.Request;
        string answer;
        try
        {
            // Only the path is read, so query parameters such as orderBy, shallow or auth are
            // ignored here, while the Realtime Database filters, shortens or authorises by them.
            var path = Uri.UnescapeDataString(request.Url.AbsolutePath);
            if (path.StartsWith("/v0/b/"))
            {
                ServeFile(context, path.Substring(6), request);
                return;
            }
            var body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            if (path.TrimEnd('/') == "/send")
                answer = Sms(HttpUtility.ParseQueryString(body));
            else if (path.EndsWith(".json"))
                answer = Database(request.HttpMethod, path.Substring(0, path.Length - 5), body);
            else
            {
                Reply(context, 404, "{\"error\":\"not found\"}");
                return;
            }
        }
        catch (Exception e)
        {
            Reply(context, 400, JsonConvert.SerializeObject(new { error = e.Message }));
            return;
        }
        Reply(context, 200, answer);
    }

    static void Reply(HttpListenerContext context, int status, string text)
    {
        var bytes = Encoding.UTF8.GetBytes(text);
        context.Response.StatusCode = status;
        context.Response.ContentType = "application/json";
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }

    static string[] Segments(string path)
    {
        return path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
    }

    JToken Find(string[] segments, bool create)
    {
        JToken node = tree;
        foreach (var segment in segments)
        {
            var parent = node as JObject;
            if (parent == null)
                return null;
            node = parent[segment];
            if (node == null || node.Type == JTokenType.Null)
            {
                if (!create)
                    return null;
                node = parent[segment] = new JObject();
            }
        }
        return node;
    }

    string Database(string method, string path, string body)
    {
        var segments = Segments(path);
        lock (sync)
        {
            switch (method)
            {
                case "GET":
                    return (Find(segments, false) ?? JValue.CreateNull()).ToString(Formatting.None);
                case "PUT":
                    Set(segments, JToken.Parse(body));
                    Save();
                    return body;
                case "POST":
                    var key = NewKey();
                    Set(segments.Concat(new[] { key }).ToArray(), JToken.Parse(body));
                    Save();
                    return JsonConvert.SerializeObject(new { name = key });
                case "DELETE":
                    Set(segments, null);
                    Save();
                    return "null";
            }
        }
        // PATCH, which the Realtime Database accepts for a partial update, ends here, so the
        // client gets 400.
        throw new InvalidOperationException("method " + method);
    }

    void Set(string[] segments, JToken value)
    {
        if (segments.Length == 0)
        {
            tree = value as JObject ?? new JObject();
            return;
        }
        var parent = (JObject)Find(segments.Take(segments.Length - 1).ToArray(), value != null);
        if (parent == null)
            return;
        if (value == null || value.Type == JTokenType.Null)
            parent.Remove(segments.Last());
        else
            parent[segments.Last()] = value;
    }

    void Save()
    {
        File.WriteAllText(dataFile, tree.ToString());
    }

    /// <summary>A unique key that sorts after every earlier one: the time, then a counter within the same millisecond.</summary>
    string NewKey()
    {
        var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        if (now <= lastKeyTime)
            keyCounter++;
        else
        {
            lastKeyTime = now;
            keyCounter = 0;
        }
        // Keys here are 22 characters (a dash, 13 time digits, a 4-digit counter, 4 hex digits),
        // unlike the 20-character Firebase push IDs; both sort in creation order.
        return "-" + lastKeyTime.ToString("D13") + keyCounter.ToString("D4") + Guid.NewGuid().ToString("N").Substring(0, 4);
    }

    string Sms(System.Collections.Specialized.NameValueCollection form)
    {
        var line = "SMS to " + form["numbers"] + ": " + HttpUtility.UrlDecode(form["message"]);
        lock (sync)
            File.AppendAllText(SmsFile, line + Environment.NewLine);
        Console.WriteLine(line);
        return JsonConvert.SerializeObject(new { status = "success" });
    }

    void ServeFile(HttpListenerContext context, string path, HttpListenerRequest request)
    {
        // path: <bucket>/o or <bucket>/o/<name>
        var parts = path.Split(new[] { '/' }, 3);
        var bucket = parts[0];
        var name = parts.Length > 2 ? parts[2] : request.QueryString["name"];
        var file = Path.Combine(filesFolder, bucket, Uri.EscapeDataString(name));
        if (request.HttpMethod == "POST")
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (var output = File.Create(file))
                request.InputStream.CopyTo(output);
        }
        if (!File.Exists(file))
        {
            Reply(context, 404, "{\"error\":\"no such object\"}");
            return;
        }
        // The token in the URL is not checked here; Firebase Storage refuses a media download
        // without a valid token or permission.
        if (request.QueryString["alt"] == "media")
        {
            context.Response.StatusCode = 200;
            using (var input = File.OpenRead(file))
                input.CopyTo(context.Response.OutputStream);
            context.Response.Close();
            return;
        }
        // Derived from bucket and name, the token never changes for an object, whereas Firebase
        // Storage issues a random one.
        var token = Convert.ToBase64String(System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes(bucket + "/" + name))).Substring(0, 16).Replace('/', '_').Replace('+', '-');
        // Only four metadata fields are sent; Firebase Storage also returns content type, times
        // and more.
        Reply(context, 200, JsonConvert.SerializeObject(new { name, bucket, size = new FileInfo(file).Length.ToString(), downloadTokens = token }));
    }
}
