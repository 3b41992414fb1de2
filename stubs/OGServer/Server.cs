// Stand-in for the studio's backend (OGServer API: config, cloud data, promotion codes, feedback, cross-sell images) and the MaxMind GeoIP2 web service, on a loopback port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace OGServer
{
    public class Server
    {
        public const int DefaultPort = 8642;
        public const string DefaultApiKey = "og-knife-api-key";
        public const string CrossSellConfigKey = "cross_sell";
        public const string RemoteConfigKey = "cc_knifeshot";
        const string DataNotFound = "Data could not be found.";

        static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            AllowTrailingCommas = true,
        };

        readonly object m_gate = new object();
        HttpListener m_listener;
        Thread m_thread;
        CancellationTokenSource m_stopping;
        Dictionary<string, string> m_cloudData = new Dictionary<string, string>();
        Dictionary<string, int> m_redemptions = new Dictionary<string, int>();
        List<FeedbackEntry> m_feedback = new List<FeedbackEntry>();

        public int Port { get; private set; }
        public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }
        public string DataDir { get; private set; }
        public string StoreDir { get; private set; }
        public string ApiKey { get; set; }
        public Action<string> Log { get; set; }

        public Server(int port, string dataDir = null, string storeDir = null)
        {
            Port = port;
            DataDir = dataDir ?? Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "data");
            StoreDir = storeDir ?? Environment.GetEnvironmentVariable("OG_SERVER_STORE");
            if (string.IsNullOrEmpty(StoreDir))
                StoreDir = Path.Combine(Path.GetTempPath(), "og-server-store");
            string key = Environment.GetEnvironmentVariable("OG_SERVER_API_KEY");
            ApiKey = string.IsNullOrEmpty(key) ? DefaultApiKey : key;
        }

        public void Start()
        {
            if (m_listener != null)
                return;
            LoadStore();
            if (Port == 0)
                Port = FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add(BaseUrl + "/");
            listener.Start();
            m_listener = listener;
            m_stopping = new CancellationTokenSource();
            CancellationToken stopping = m_stopping.Token;
            m_thread = new Thread(() => Serve(listener, stopping)) { IsBackground = true, Name = "OGServer" };
            m_thread.Start();
        }

        public void Stop()
        {
            HttpListener listener = m_listener;
            m_listener = null;
            if (listener == null)
                return;
            m_stopping.Cancel();
            m_thread.Join();
            listener.Close();
        }

        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        void Serve(HttpListener listener, CancellationToken stopping)
        {
            while (!stopping.IsCancellationRequested)
            {
                HttpListenerContext ctx;
                try
                {
                    Task<HttpListenerContext> next = listener.GetContextAsync();
                    next.Wait(stopping);
                    ctx = next.Result;
                }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        // ---------- Request handling ----------

        struct Reply
        {
            public int Status;
            public string ContentType;
            public byte[] Body;
        }

        static Reply Text(int status, string text, string contentType = "text/plain; charset=utf-8")
        {
            return new Reply { Status = status, ContentType = contentType, Body = Encoding.UTF8.GetBytes(text) };
        }

        static Reply Json(int status, JsonNode node)
        {
            return Text(status, node.ToJsonString(JsonOptions), "application/json; charset=utf-8");
        }

        void Handle(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            string path = req.Url.AbsolutePath;
            Reply reply;
            try { reply = Route(req, path); }
            catch (Exception e) { reply = Text(500, "Server error: " + e.Message); }
            try
            {
                ctx.Response.StatusCode = reply.Status;
                ctx.Response.ContentType = reply.ContentType;
                ctx.Response.ContentLength64 = reply.Body.Length;
                ctx.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                ctx.Response.Close();
            }
            catch (Exception) { ctx.Response.Abort(); }
            Log?.Invoke(req.HttpMethod + " " + path + " -> " + reply.Status);
        }

        Reply Route(HttpListenerRequest req, string path)
        {
            if (path.StartsWith("/api/"))
            {
                if (req.Headers["api_key"] != ApiKey)
                    return Text(401, "Invalid api_key");
                if (req.HttpMethod != "POST")
                    return Text(405, "Method not allowed.");
                Dictionary<string, string> form = ReadForm(req);
                switch (path)
                {
                    case "/api/config": return Config(form);
                    case "/api/clound-data/put-user-data": return PutUserData(form);
                    case "/api/clound-data/get-user-data": return GetUserData(form);
                    case "/api/clound-data/put-multiple-user-data": return PutMultipleUserData(form);
                    case "/api/clound-data/get-multiple-user-data": return GetMultipleUserData(form);
                    case "/api/promotion/redeem": return Redeem(form);
                    case "/api/feedback": return Feedback(form);
                }
            }
            else if (req.HttpMethod == "GET" && path.StartsWith("/images/"))
                return Image(Uri.UnescapeDataString(path.Substring("/images/".Length)));
            else if (req.HttpMethod == "GET" && path == "/geoip/v2.1/country/me")
                return Country(req);
            return Text(404, "Not found.");
        }

        static Dictionary<string, string> ReadForm(HttpListenerRequest req)
        {
            var form = new Dictionary<string, string>();
            string body;
            using (var reader = new StreamReader(req.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string name = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? "" : pair.Substring(eq + 1);
                form[Decode(name)] = Decode(value);
            }
            return form;
        }

        static string Decode(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }

        static string Field(Dictionary<string, string> form, string name)
        {
            string value;
            return form.TryGetValue(name, out value) ? value : "";
        }

        // Data files, with {server} replaced by this server's base URL.
        string ReadData(string fileName)
        {
            return File.ReadAllText(Path.Combine(DataDir, fileName)).Replace("{server}", BaseUrl);
        }

        // ---------- /api/config: cross-sell and remote config XML ----------

        Reply Config(Dictionary<string, string> form)
        {
            string key = Field(form, "key");
            string environment = Field(form, "environment");
            if (environment == "")
                environment = "live";
            string kind = key == CrossSellConfigKey ? "crosssell" : key == RemoteConfigKey ? "remoteconfig" : null;
            if (kind == null || (environment != "live" && environment != "staging"))
                return Text(404, "Config not found.");
            string file = kind + "-" + environment + ".xml";
            if (!File.Exists(Path.Combine(DataDir, file)))
                return Text(404, "Config not found.");
            return Text(200, ReadData(file), "text/xml; charset=utf-8");
        }

        // ---------- /api/clound-data/* ----------

        Reply PutUserData(Dictionary<string, string> form)
        {
            string key = Field(form, "key");
            if (key == "")
                return Text(400, "Missing key.");
            lock (m_gate)
            {
                m_cloudData[key] = Field(form, "value");
                Save("cloud-data.json", m_cloudData);
            }
            return Text(200, "OK");
        }

        Reply GetUserData(Dictionary<string, string> form)
        {
            string value;
            lock (m_gate)
            {
                if (!m_cloudData.TryGetValue(Field(form, "key"), out value))
                    return Text(404, DataNotFound);
            }
            return Text(200, value);
        }

        Reply PutMultipleUserData(Dictionary<string, string> form)
        {
            var entries = new List<KeyValuePair<string, string>>();
            try
            {
                foreach (JsonNode item in JsonNode.Parse(Field(form, "json_str"), null, new JsonDocumentOptions { AllowTrailingCommas = true }).AsArray())
                {
                    string key = item["key"].GetValue<string>();
                    JsonNode value = item["value"];
                    if (key == "")
                        return Text(400, "Missing key.");
                    string text = value == null ? "" : value.GetValueKind() == JsonValueKind.String ? value.GetValue<string>() : value.ToJsonString();
                    entries.Add(new KeyValuePair<string, string>(key, text));
                }
            }
            catch (Exception)
            {
                return Text(400, "Invalid json_str.");
            }
            lock (m_gate)
            {
                foreach (var entry in entries)
                    m_cloudData[entry.Key] = entry.Value;
                Save("cloud-data.json", m_cloudData);
            }
            return Text(200, "OK");
        }

        Reply GetMultipleUserData(Dictionary<string, string> form)
        {
            List<string> keys;
            try
            {
                keys = JsonNode.Parse(Field(form, "json_str"), null, new JsonDocumentOptions { AllowTrailingCommas = true })
                    .AsArray().Select(k => k.GetValue<string>()).Distinct().ToList();
            }
            catch (Exception)
            {
                return Text(400, "Invalid json_str.");
            }
            var resultSet = new JsonArray();
            lock (m_gate)
            {
                foreach (string key in keys)
                {
                    string value;
                    if (m_cloudData.TryGetValue(key, out value))
                        resultSet.Add(new JsonObject { ["key"] = key, ["value"] = value });
                }
            }
            return Json(200, new JsonObject { ["result_set"] = resultSet });
        }

        // ---------- /api/promotion/redeem ----------

        Reply Redeem(Dictionary<string, string> form)
        {
            string sku = Field(form, "sku");
            string code = Field(form, "code").Trim().ToUpperInvariant();
            var result = new JsonObject
            {
                ["isSuceess"] = false, ["isDifferentSku"] = false, ["isDisableCode"] = false, ["isExceed"] = false,
                ["code_redemption_quantity"] = 0, ["isExpired"] = false, ["promotion_expiry_date"] = "",
                ["reward_quantity"] = 0, ["reward_currency"] = "coin",
            };
            JsonNode promo = JsonNode.Parse(ReadData("promotion-codes.json"), null, new JsonDocumentOptions { AllowTrailingCommas = true })
                .AsArray().FirstOrDefault(p => string.Equals((string)p["code"], code, StringComparison.OrdinalIgnoreCase));
            if (code == "" || promo == null)
                return Json(200, result);

            int max = (int?)promo["maxRedemptions"] ?? 0;
            string expiry = (string)promo["expiry"] ?? "";
            result["code_redemption_quantity"] = max;
            result["promotion_expiry_date"] = expiry;
            result["reward_quantity"] = (int?)promo["reward_quantity"] ?? 1;
            result["reward_currency"] = (string)promo["reward_currency"] ?? "coin";

            lock (m_gate)
            {
                int used;
                m_redemptions.TryGetValue(code, out used);
                if (!string.Equals((string)promo["sku"], sku, StringComparison.OrdinalIgnoreCase))
                    result["isDifferentSku"] = true;
                else if ((bool?)promo["disabled"] ?? false)
                    result["isDisableCode"] = true;
                else if (max > 0 && used >= max)
                    result["isExceed"] = true;
                else if (expiry != "" && DateTime.UtcNow.Date > DateTime.ParseExact(expiry, "yyyy-MM-dd", null))
                    result["isExpired"] = true;
                else
                {
                    m_redemptions[code] = used + 1;
                    Save("promotion-redemptions.json", m_redemptions);
                    result["isSuceess"] = true;
                }
            }
            return Json(200, result);
        }

        // ---------- /api/feedback ----------

        public class FeedbackEntry
        {
            public string sku { get; set; }
            public string comment { get; set; }
            public string time { get; set; }
        }

        Reply Feedback(Dictionary<string, string> form)
        {
            string comment = Field(form, "comment");
            if (comment.Trim() == "")
                return Text(400, "Missing comment.");
            lock (m_gate)
            {
                m_feedback.Add(new FeedbackEntry { sku = Field(form, "sku"), comment = comment, time = DateTime.UtcNow.ToString("o") });
                Save("feedback.json", m_feedback);
            }
            return Text(200, "OK");
        }

        // ---------- /images/<file> ----------

        Reply Image(string name)
        {
            string file = Path.Combine(DataDir, "images", name);
            if (name == "" || Path.GetFileName(name) != name || !File.Exists(file))
                return Text(404, "Not found.");
            string type = Path.GetExtension(name).ToLowerInvariant() == ".png" ? "image/png" : "image/jpeg";
            return new Reply { Status = 200, ContentType = type, Body = File.ReadAllBytes(file) };
        }

        // ---------- /geoip/v2.1/country/me (MaxMind GeoIP2 Country web service) ----------

        Reply Country(HttpListenerRequest req)
        {
            // Looks the caller up in the ranges of a local geoip.json instead of MaxMind's
            // database. It takes the expected account ID and license key from environment
            // variables or that file. The reply holds only country iso_code, geoname_id, names and
            // traits.ip_address, whereas a MaxMind Country response also carries continent,
            // registered_country and other records.
            JsonNode geoip = JsonNode.Parse(ReadData("geoip.json"));
            string userId = Environment.GetEnvironmentVariable("OG_GEOIP_USER_ID");
            string licenseKey = Environment.GetEnvironmentVariable("OG_GEOIP_LICENSE_KEY");
            if (string.IsNullOrEmpty(userId)) userId = (string)geoip["userId"];
            if (string.IsNullOrEmpty(licenseKey)) licenseKey = (string)geoip["licenseKey"];

            string auth = req.Headers["Authorization"] ?? "";
            string credentials = null;
            if (auth.StartsWith("Basic "))
            {
                try { credentials = Encoding.ASCII.GetString(Convert.FromBase64String(auth.Substring(6).Trim())); }
                catch (FormatException) { }
            }
            if (credentials != userId + ":" + licenseKey)
                return Json(401, new JsonObject { ["code"] = "AUTHORIZATION_INVALID", ["error"] = "You have supplied an invalid MaxMind account ID and/or license key in the Authorization header." });

            IPAddress address = req.RemoteEndPoint.Address;
            if (address.IsIPv4MappedToIPv6)
                address = address.MapToIPv4();
            // A loopback or private caller gets 404 IP_ADDRESS_NOT_FOUND here unless a range
            // covers it; MaxMind answers reserved addresses with IP_ADDRESS_RESERVED.
            JsonNode range = geoip["ranges"].AsArray().FirstOrDefault(r => InRange(address, (string)r["cidr"]));
            JsonNode country = range == null ? null : geoip["countries"][(string)range["iso_code"]];
            if (country == null)
                return Json(404, new JsonObject { ["code"] = "IP_ADDRESS_NOT_FOUND", ["error"] = "The address " + address + " is not in the database." });

            return Json(200, new JsonObject
            {
                ["country"] = new JsonObject
                {
                    ["iso_code"] = (string)range["iso_code"],
                    ["geoname_id"] = country["geoname_id"].DeepClone(),
                    ["names"] = country["names"].DeepClone(),
                },
                ["traits"] = new JsonObject { ["ip_address"] = address.ToString() },
            });
        }

        static bool InRange(IPAddress address, string cidr)
        {
            string[] parts = cidr.Split('/');
            byte[] network = IPAddress.Parse(parts[0]).GetAddressBytes();
            byte[] bytes = address.GetAddressBytes();
            if (network.Length != bytes.Length)
                return false;
            int bits = parts.Length > 1 ? int.Parse(parts[1]) : bytes.Length * 8;
            for (int i = 0; i < bytes.Length && bits > 0; i++, bits -= 8)
            {
                int mask = bits >= 8 ? 0xFF : (0xFF << (8 - bits)) & 0xFF;
                if ((bytes[i] & mask) != (network[i] & mask))
                    return false;
            }
            return true;
        }

        // ---------- Store folder (what the server is sent, kept as JSON files) ----------

        void LoadStore()
        {
            lock (m_gate)
            {
                m_cloudData = Load<Dictionary<string, string>>("cloud-data.json") ?? new Dictionary<string, string>();
                m_redemptions = Load<Dictionary<string, int>>("promotion-redemptions.json") ?? new Dictionary<string, int>();
                m_feedback = Load<List<FeedbackEntry>>("feedback.json") ?? new List<FeedbackEntry>();
            }
        }

        T Load<T>(string fileName) where T : class
        {
            string file = Path.Combine(StoreDir, fileName);
            return File.Exists(file) ? JsonSerializer.Deserialize<T>(File.ReadAllText(file), JsonOptions) : null;
        }

        void Save<T>(string fileName, T data)
        {
            Directory.CreateDirectory(StoreDir);
            string file = Path.Combine(StoreDir, fileName);
            File.WriteAllText(file + ".tmp", JsonSerializer.Serialize(data, JsonOptions));
            File.Move(file + ".tmp", file, true);
        }
    }
}
