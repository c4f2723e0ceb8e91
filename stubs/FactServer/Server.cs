// Stand-in for the vendor's web API (excel/*.php) that the add-in talks to. It serves
// http://127.0.0.1:<port>/ and answers from its data file: users and their sessions, batch
// settings, the latest add-in version (and its download), an optional server message, and the
// facts, looked up per fact id by the request's fields, as of the request's date.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FactServer
{
    /// <summary>The web API: new Server(port, dataFile), Start(), Stop().</summary>
    public sealed class Server
    {
        private static readonly string[] FactTypes =
            { "Double", "Date", "String", "Dollarvalue", "Price", "Percent", "HyperlinkImage", "Score", "Shares", "Array", "Hyperlink" };

        private readonly string _rootUrl;
        private readonly List<User> _users = new List<User>();
        private readonly JObject _settings;
        private readonly JObject _version;
        private readonly JObject _message;
        private readonly Dictionary<long, FactData> _facts = new Dictionary<long, FactData>();
        private readonly Dictionary<string, Session> _sessions = new Dictionary<string, Session>();
        private readonly object _lock = new object();
        private volatile HttpListener _listener;

        public Server(int port, string dataFilePath)
        {
            _rootUrl = $"http://127.0.0.1:{port}/";
            JObject data;
            using (var reader = new JsonTextReader(File.OpenText(dataFilePath)) { DateParseHandling = DateParseHandling.None })
            {
                data = JObject.Load(reader);
            }
            foreach (var u in Items(data, "users"))
            {
                _users.Add(new User { Name = Text(u["user"]), Password = Text(u["password"]), RotateAfter = (int?)u["rotateAfter"] ?? 0 });
            }
            var s = (JObject)data["settings"] ?? throw Bad("no settings");
            _settings = new JObject
            {
                ["size"] = (int)s["size"], ["delay"] = (int)s["delay"], ["timeout"] = (int)s["timeout"], ["limit"] = (int)s["limit"],
                ["rootUrl"] = _rootUrl.TrimEnd('/'),
            };
            _version = (JObject)data["latestVersion"] ?? throw Bad("no latestVersion");
            _message = data["message"] as JObject;
            foreach (var f in Items(data, "facts"))
            {
                var fact = new FactData { Id = (long)f["factId"], Name = Text(f["name"]) ?? "fact " + f["factId"] };
                foreach (var e in Items((JObject)f, "entries"))
                {
                    fact.Entries.Add(ReadEntry(fact, (JObject)e));
                }
                _facts.Add(fact.Id, fact);
            }
        }

        public void Start()
        {
            if (_listener != null)
            {
                throw new InvalidOperationException("The server is already started.");
            }
            var listener = new HttpListener();
            listener.Prefixes.Add(_rootUrl);
            listener.Start();
            _listener = listener;
            Task.Run(() => Listen(listener));
        }

        public void Stop()
        {
            var listener = _listener;
            _listener = null;
            if (listener != null)
            {
                listener.Stop();
                listener.Close();
            }
        }

        private async Task Listen(HttpListener listener)
        {
            while (_listener == listener)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception) when (_listener != listener)
                {
                    return; // Stop() closed the listener under the pending GetContextAsync
                }
                catch (HttpListenerException)
                {
                    continue;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        // ------------------------------------------------------------------ requests

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath.Trim('/');
            Reply reply;
            try
            {
                if (request.HttpMethod == "GET" && path.StartsWith("update/", StringComparison.OrdinalIgnoreCase))
                {
                    reply = Download(path.Substring("update/".Length));
                }
                else if (!path.StartsWith("excel/", StringComparison.OrdinalIgnoreCase) || !path.EndsWith(".php", StringComparison.OrdinalIgnoreCase))
                {
                    reply = Error(404, "Exception", "No such endpoint: " + path);
                }
                else if (request.HttpMethod != "POST")
                {
                    reply = Error(405, "Exception", "POST JSON to " + path);
                }
                else
                {
                    JObject body = null;
                    string parseError = null;
                    try
                    {
                        using (var reader = new JsonTextReader(new StreamReader(request.InputStream, Encoding.UTF8)) { DateParseHandling = DateParseHandling.None })
                        {
                            body = JObject.Load(reader);
                        }
                    }
                    catch (JsonException ex)
                    {
                        parseError = ex.Message;
                    }
                    reply = body == null ? Error(400, "Exception", "The body is not a JSON object: " + parseError)
                        : Route(path.Substring("excel/".Length).ToLowerInvariant(), body, request.Headers["Token"]);
                }
            }
            catch (Exception ex)
            {
                reply = Error(500, "Exception", ex.Message);
            }
            Console.WriteLine($"{request.HttpMethod} {path} -> {reply.Status} {reply.Outcome}");
            try
            {
                var response = context.Response;
                response.StatusCode = reply.Status;
                response.ContentType = reply.ContentType;
                response.ContentLength64 = reply.Body.Length;
                response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                response.Close();
            }
            catch (Exception ex) when (ex is HttpListenerException || ex is IOException || ex is ObjectDisposedException)
            {
                // the client went away
            }
        }

        private Reply Route(string endpoint, JObject body, string headerToken)
        {
            switch (endpoint)
            {
                case "login.php": return Login(Text(body["user"]), Text(body["password"]));
                case "logout.php": return Logout(Text(body["token"]));
                case "settings.php": return Settings(Text(body["token"]) ?? headerToken);
                case "versioncheck.php": return VersionCheck(Text(body["ver"]));
                case "fact.php": return Facts(body, headerToken);
                default: return Error(404, "Exception", "No such endpoint: excel/" + endpoint);
            }
        }

        private Reply Login(string user, string password)
        {
            var match = _users.FirstOrDefault(u => string.Equals(u.Name, user, StringComparison.OrdinalIgnoreCase));
            if (match == null || password != match.Password)
            {
                return Json(403, new JObject { ["status"] = "Failed", ["error"] = "Wrong user name or password." },
                    $"Failed: wrong user or password for '{user}'");
            }
            var session = NewSession(match);
            return Json(200, new JObject { ["status"] = "Ok", ["token"] = session.Token, ["settings"] = _settings.DeepClone() },
                $"Ok: {match.Name} signed in");
        }

        private Reply Logout(string token)
        {
            bool ended;
            lock (_lock)
            {
                ended = token != null && _sessions.Remove(token);
            }
            return Json(200, new JObject { ["status"] = "Ok" }, ended ? "Ok: session ended" : "Ok: no such session");
        }

        private Reply Settings(string token)
        {
            var session = Live(token);
            return session == null
                ? Json(403, new JObject { ["status"] = "Failed", ["error"] = "Your session has expired; please sign in again." }, "Failed: no live session")
                : Json(200, new JObject { ["status"] = "Ok", ["settings"] = _settings.DeepClone() }, $"Ok: session of {session.User.Name}");
        }

        private Reply VersionCheck(string ver)
        {
            var id = Text(_version["id"]);
            var update = !string.Equals(ver, id, StringComparison.OrdinalIgnoreCase);
            var released = DateTimeOffset.Parse(Text(_version["release_date"]), CultureInfo.InvariantCulture);
            var latest = new JObject
            {
                ["id"] = id,
                ["version_number"] = Text(_version["version_number"]),
                ["install_32_uri"] = _rootUrl + "update/" + Uri.EscapeDataString(Text(_version["install_32_file"])),
                ["install_64_uri"] = _rootUrl + "update/" + Uri.EscapeDataString(Text(_version["install_64_file"])),
                ["release_date"] = released.ToString("yyyyMMdd'T'HH:mm:sszzz", CultureInfo.InvariantCulture),
            };
            return Json(200, new JObject { ["latest_version"] = latest, ["update_available"] = update },
                $"latest {latest["version_number"]}, update available: {update}");
        }

        private Reply Download(string file)
        {
            file = Uri.UnescapeDataString(file);
            var bits = file == Text(_version["install_32_file"]) ? "32-bit" : file == Text(_version["install_64_file"]) ? "64-bit" : null;
            if (bits == null)
            {
                return Error(404, "Exception", "No such file: " + file);
            }
            // A small zip standing for the packed add-in of the latest version.
            var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            using (var writer = new StreamWriter(archive.CreateEntry("README.txt").Open()))
            {
                writer.Write($"RalvoNor add-in {Text(_version["version_number"])} ({bits}), version id {Text(_version["id"])}.\n");
            }
            return new Reply { Status = 200, ContentType = "application/zip", Body = zip.ToArray(), Outcome = $"{file}: {zip.Length} bytes" };
        }

        private Reply Facts(JObject body, string token)
        {
            Session session;
            string renewed = null;
            lock (_lock)
            {
                session = token != null && _sessions.TryGetValue(token, out var s) ? s : null;
                if (session != null && session.User.RotateAfter > 0 && session.FactRequests >= session.User.RotateAfter)
                {
                    _sessions.Remove(session.Token);
                    renewed = NewSession(session.User).Token;
                }
                else if (session != null)
                {
                    session.FactRequests++;
                }
            }
            if (session == null)
            {
                return Error(401, "InvalidToken", "Your session has expired; please sign in again.");
            }
            if (renewed != null)
            {
                return Json(403, new JObject { ["status"] = "NewToken", ["token"] = renewed, ["settings"] = _settings.DeepClone() },
                    $"NewToken: token of {session.User.Name} rotated");
            }

            var results = new JArray();
            var missing = 0;
            foreach (var fact in body["facts"] as JArray ?? new JArray())
            {
                var result = fact is JObject request ? Answer(request) : new JObject { ["error"] = "A fact request must be a JSON object." };
                missing += result["error"] != null ? 1 : 0;
                results.Add(result);
            }
            var answer = new JObject { ["batchId"] = body["batchId"], ["results"] = results };
            if (_message != null)
            {
                answer["message"] = _message.DeepClone();
            }
            return Json(200, answer, $"batch {Text(body["batchId"])} of {session.User.Name}: {results.Count} facts, {results.Count - missing} answered, {missing} without data");
        }

        // ------------------------------------------------------------------ fact lookup

        /// <summary>
        /// The entry of the requested fact whose match fields all equal the request's (case-insensitive),
        /// as of the request's date when it has one (latest asOf on or before it), else the latest.
        /// </summary>
        private JObject Answer(JObject request)
        {
            var result = new JObject { ["requestId"] = request["requestId"] };
            if (!long.TryParse(Text(request["factId"]), NumberStyles.Integer, CultureInfo.InvariantCulture, out var factId))
            {
                result["error"] = "The request has no factId.";
                return result;
            }
            if (!_facts.TryGetValue(factId, out var fact))
            {
                result["error"] = $"Unknown fact id {factId}.";
                return result;
            }
            var dateText = Text(request["date"]);
            DateTime? asOf = null;
            if (dateText != null)
            {
                if (!DateTime.TryParseExact(dateText, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                {
                    result["error"] = $"The date '{dateText}' is not yyyy-MM-dd.";
                    return result;
                }
                asOf = date;
            }

            Entry best = null;
            foreach (var entry in fact.Entries)
            {
                if (!entry.Match.All(m => string.Equals(Text(request[m.Key]), m.Value, StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }
                if (asOf != null && entry.AsOf > asOf)
                {
                    continue;
                }
                if (best == null || (entry.AsOf ?? DateTime.MinValue) > (best.AsOf ?? DateTime.MinValue))
                {
                    best = entry;
                }
            }
            if (best == null)
            {
                var asked = string.Join(", ", request.Properties()
                    .Where(p => p.Name != "factId" && p.Name != "requestId")
                    .Select(p => $"{p.Name}={Text(p.Value)}"));
                result["error"] = $"No data for {fact.Name} ({asked}).";
                return result;
            }
            result["value"] = best.Value.DeepClone();
            result["type"] = best.Type;
            return result;
        }

        private static Entry ReadEntry(FactData fact, JObject e)
        {
            var entry = new Entry { Type = Text(e["type"]), Value = e["value"] };
            if (!FactTypes.Contains(entry.Type) || entry.Value == null)
            {
                throw Bad($"{fact.Name}: an entry needs a value and one of the types {string.Join(", ", FactTypes)}");
            }
            foreach (var m in (JObject)e["match"] ?? throw Bad(fact.Name + ": an entry has no match"))
            {
                entry.Match[m.Key] = Text(m.Value);
            }
            if (e["asOf"] != null)
            {
                entry.AsOf = DateTime.ParseExact(Text(e["asOf"]), "yyyy-MM-dd", CultureInfo.InvariantCulture);
            }
            if (entry.Type == "Array")
            {
                entry.Value = ArrayValue(fact, entry.Value);
            }
            return entry;
        }

        /// <summary>
        /// The data file's {columns:[{name,type}], rows:[[v,...]]} as the add-in reads an array:
        /// columns {col_name, col_type, col_seq} listed in col_seq order, rows {name: v, ..., sequence: n}.
        /// </summary>
        private static JObject ArrayValue(FactData fact, JToken value)
        {
            var columns = value["columns"] as JArray ?? throw Bad(fact.Name + ": an array needs columns");
            var rows = new JArray();
            var sequence = 0;
            foreach (var row in value["rows"] as JArray ?? throw Bad(fact.Name + ": an array needs rows"))
            {
                if (!(row is JArray cells) || cells.Count != columns.Count)
                {
                    throw Bad(fact.Name + ": each array row needs one value per column");
                }
                var shaped = new JObject();
                for (var i = 0; i < columns.Count; i++)
                {
                    shaped[Text(columns[i]["name"])] = cells[i];
                }
                shaped["sequence"] = ++sequence;
                rows.Add(shaped);
            }
            return new JObject
            {
                ["columns"] = new JArray(columns.Select((c, i) => new JObject
                {
                    ["col_name"] = Text(c["name"]), ["col_type"] = Text(c["type"]), ["col_seq"] = i,
                })),
                ["rows"] = rows,
            };
        }

        // ------------------------------------------------------------------ helpers

        private Session NewSession(User user)
        {
            var bytes = new byte[16];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }
            var session = new Session { Token = string.Concat(bytes.Select(b => b.ToString("x2"))), User = user };
            lock (_lock)
            {
                _sessions[session.Token] = session;
            }
            return session;
        }

        private Session Live(string token)
        {
            lock (_lock)
            {
                return token != null && _sessions.TryGetValue(token, out var session) ? session : null;
            }
        }

        private static string Text(JToken token) =>
            token == null || token.Type == JTokenType.Null ? null
            : token is JValue value ? Convert.ToString(value.Value, CultureInfo.InvariantCulture)
            : token.ToString(Formatting.None);

        private static IEnumerable<JToken> Items(JObject o, string name) =>
            o[name] as JArray ?? throw Bad("no " + name + " list");

        private static InvalidDataException Bad(string what) => new InvalidDataException("Bad data file: " + what);

        private static Reply Json(int status, JObject body, string outcome) => new Reply
        {
            Status = status, ContentType = "application/json; charset=utf-8", Outcome = outcome,
            Body = new UTF8Encoding(false).GetBytes(body.ToString(Formatting.None)),
        };

        private static Reply Error(int status, string errorCode, string message) =>
            Json(status, new JObject { ["errorCode"] = errorCode, ["statusCode"] = status, ["message"] = message }, $"{errorCode}: {message}");

        private sealed class User
        {
            public string Name, Password;
            public int RotateAfter;
        }

        private sealed class Session
        {
            public string Token;
            public User User;
            public int FactRequests;
        }

        private sealed class FactData
        {
            public long Id;
            public string Name;
            public readonly List<Entry> Entries = new List<Entry>();
        }

        private sealed class Entry
        {
            public readonly Dictionary<string, string> Match = new Dictionary<string, string>();
            public DateTime? AsOf;
            public string Type;
            public JToken Value;
        }

        private sealed class Reply
        {
            public int Status;
            public string ContentType, Outcome;
            public byte[] Body;
        }
    }
}
