// Stand-in for the ObneDex API server, which can't be had here: a small HTTP server on 127.0.0.1 that answers
// what TokenClient and PremiumClient call (token, premium status, purchase history, location data) from the data it is given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ObneDex.Api
{
    public sealed class ObneDexServer : IDisposable
    {
        private const string ApiPath = "/classification-obnedex-api/1.0.5/";
        private const string LocationsPath = "pass/partners/locations/";

        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, DateTime> _issuedTokens = new Dictionary<string, DateTime>();
        private readonly string[] _tokens;
        private readonly int _expiresIn;
        private readonly JArray _clients;
        private readonly JArray _locations;

        /// <summary>Запросы токена</summary>
        public int TokenRequests { get; private set; }

        /// <summary>Принятые элементы истории покупок: guid клиента и тело запроса</summary>
        public List<(string Guid, JObject Body)> History { get; } = new List<(string, JObject)>();

        public ObneDexServer(string dataJson, int port)
        {
            var data = JObject.Parse(dataJson);
            _tokens = data["tokens"].ToObject<string[]>();
            _expiresIn = (int?)data["expiresIn"] ?? 3600;
            _clients = (JArray)data["clients"];
            _locations = (JArray)data["locations"];
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                try
                {
                    var (status, body) = Handle(context.Request);
                    Reply(context.Response, status, body);
                }
                catch (Exception e)
                {
                    Reply(context.Response, 500, new JObject { ["error"] = e.Message });
                }
            }
        }

        private (int, JObject) Handle(HttpListenerRequest request)
        {
            var path = request.Url.AbsolutePath;
            var authorization = request.Headers["Authorization"] ?? string.Empty;
            if (request.HttpMethod == "POST" && path == "/token")
            {
                lock (_issuedTokens)
                {
                    TokenRequests++;
                    var form = ReadBody(request);
                    if (!_tokens.Any(t => authorization == "Basic " + t) || !form.Contains("grant_type=client_credentials"))
                        return (401, null);
                    var token = Guid.NewGuid().ToString("N");
                    _issuedTokens[token] = DateTime.UtcNow.AddSeconds(_expiresIn);
                    return (200, new JObject { ["access_token"] = token, ["token_type"] = "Bearer", ["expires_in"] = _expiresIn });
                }
            }
            lock (_issuedTokens)
            {
                var token = authorization.StartsWith("Bearer ") ? authorization.Substring(7) : string.Empty;
                if (!_issuedTokens.TryGetValue(token, out var expires) || expires < DateTime.UtcNow)
                    return (401, null);
            }
            if (!path.StartsWith(ApiPath))
                return (404, null);
            var route = Uri.UnescapeDataString(path.Substring(ApiPath.Length));
            if (route.StartsWith(LocationsPath) && request.HttpMethod == "GET")
            {
                var location = _locations.FirstOrDefault(l => (string)l["id"] == route.Substring(LocationsPath.Length));
                return location == null ? (404, null) : (200, new JObject { ["address"] = location["address"] });
            }
            var client = route.StartsWith("code/")
                ? _clients.FirstOrDefault(c => (string)c["code"] == route.Substring(5))
                : _clients.FirstOrDefault(c => string.Equals((string)c["guid"], route, StringComparison.OrdinalIgnoreCase));
            if (client == null)
                return (404, null);
            if (request.HttpMethod == "POST")
            {
                var body = JObject.Parse(ReadBody(request));
                lock (History)
                    History.Add(((string)client["guid"], body));
                Console.WriteLine($"history {client["guid"]}: {body.ToString(Formatting.None)}");
                return (200, new JObject());
            }
            return (200, new JObject
            {
                ["properties"] = new JObject { ["guid"] = client["guid"], ["code"] = client["code"] },
                ["status"] = client["status"]
            });
        }

        private static string ReadBody(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                return reader.ReadToEnd();
        }

        private static void Reply(HttpListenerResponse response, int status, JObject body)
        {
            var bytes = Encoding.UTF8.GetBytes((body ?? new JObject()).ToString(Formatting.None));
            response.StatusCode = status;
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        public void Dispose() => _listener.Close();

        /// <summary>ObneDex.Api.exe PORT DATA.json</summary>
        public static void Main(string[] args)
        {
            using (var server = new ObneDexServer(File.ReadAllText(args[1]), int.Parse(args[0])))
            {
                server.Start();
                Console.WriteLine($"ObneDex API stand-in on http://127.0.0.1:{args[0]}/");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
