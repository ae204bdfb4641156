/*
 * Stand-in for the game's platform server (not rebuilt here): an HttpListener on localhost that
 * keeps accounts, device registrations, saved games, HC balances and mail in memory and answers
 * from them, and serves the downloadable content files it is given (a manifest lists them). Given a state file, it loads it at Start and writes it after each change. It takes no
 * payment: a purchase confirmation is answered with error 41 (receipt not paid).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    public class StandInGameServer
    {
        public class Account
        {
            public string user_id;
            public string account_key;
            public string facebook_token;
            public JToken game;
            public JToken publicData;
            public int hc;
            public int version;
            public int nextMailId = 1;
            public List<JObject> mail = new List<JObject>();
        }

        class State
        {
            public Dictionary<string, Account> accounts = new Dictionary<string, Account>();
            public Dictionary<string, List<string>> devices = new Dictionary<string, List<string>>();
            public uint nextTransaction = 1;
        }

        readonly HttpListener _listener = new HttpListener();
        readonly string _stateFile;
        readonly Dictionary<string, string> _tokens = new Dictionary<string, string>();
        readonly object _lock = new object();
        State _state = new State();

        /// <summary>The settings the server hands out (host hook: set before a load).</summary>
        public bool Maintenance;
        public int MinVersion;
        public int RecommendedVersion;
        /// <summary>Downloadable content by file name (host hook); the manifest lists each file.</summary>
        public readonly Dictionary<string, JToken> DLCFiles = new Dictionary<string, JToken>();
        /// <summary>The one of DLCFiles that holds strings, if any.</summary>
        public string DLCStringsFile;

        public string Url { get; }

        public StandInGameServer(int port, string stateFile = null)
        {
            Url = "http://localhost:" + port + "/";
            _stateFile = stateFile;
            _listener.Prefixes.Add(Url);
        }

        public void Start()
        {
            if (_stateFile != null && File.Exists(_stateFile))
                _state = JsonConvert.DeserializeObject<State>(File.ReadAllText(_stateFile));
            _listener.Start();
            Task.Run(Listen);
        }

        public void Stop()
        {
            _listener.Stop();
        }

        /// <summary>Puts mail in a player's mailbox; mailJson is the item's "data" object.</summary>
        public void AddMail(string userId, string mailJson)
        {
            lock (_lock)
            {
                var account = _state.accounts[userId];
                account.mail.Add(new JObject
                {
                    ["id"] = account.nextMailId++,
                    ["created_on"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                    ["sender"] = "support",
                    ["data"] = JObject.Parse(mailJson)
                });
                Save();
            }
        }

        /// <summary>A copy of an account as the server holds it, or null.</summary>
        public Account GetAccount(string userId)
        {
            lock (_lock)
                return _state.accounts.TryGetValue(userId, out var a) ? JsonConvert.DeserializeObject<Account>(JsonConvert.SerializeObject(a)) : null;
        }

        async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                int status;
                object reply;
                try
                {
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    lock (_lock)
                        (status, reply) = Handle(context.Request.HttpMethod, context.Request.Url.AbsolutePath.Trim('/'),
                            body.Length > 0 ? JObject.Parse(body) : new JObject(), context.Request.Headers["Authorization"]);
                }
                catch (Exception e)
                {
                    (status, reply) = (500, new { errors = new[] { 2 }, message = e.Message });
                }
                var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply));
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        (int, object) Handle(string method, string path, JObject body, string authorization)
        {
            string[] parts = path.Split('/');
            if (method == "GET" && path == "settings")
                return (200, new { maintenance = Maintenance, min_version = MinVersion, recommended_version = RecommendedVersion, errors = new int[0] });
            if (method == "POST" && path == "accounts")
                return LoggedIn(NewAccount((string)body["device_id"], null));
            if (method == "POST" && path == "login")
            {
                if (_state.accounts.TryGetValue((string)body["user_id"] ?? "", out var account) && account.account_key == (string)body["account_key"])
                    return LoggedIn(account);
                return Error(401, 10);
            }
            if (method == "POST" && path == "login/facebook")
            {
                string token = (string)body["facebook_token"];
                if (string.IsNullOrEmpty(token))
                    return Error(401, 11);
                var account = _state.accounts.Values.FirstOrDefault(a => a.facebook_token == token) ?? NewAccount((string)body["device_id"], token);
                return LoggedIn(account);
            }
            if (method == "GET" && path == "dlc/manifest")
                return (200, new { Bundles = DLCFiles.Keys.Where(k => k != DLCStringsFile), StringsFile = DLCStringsFile });
            if (method == "GET" && parts.Length == 3 && parts[0] == "dlc" && parts[1] == "files")
                return DLCFiles.TryGetValue(Uri.UnescapeDataString(parts[2]), out var file) ? (200, (object)file) : Error(404, 20);
            if (method == "GET" && parts.Length == 3 && parts[0] == "devices" && parts[2] == "accounts")
            {
                _state.devices.TryGetValue(Uri.UnescapeDataString(parts[1]), out var ids);
                var users = (ids ?? new List<string>()).Select(id => new { user_id = id, publicData = _state.accounts[id].publicData });
                return (200, new { users });
            }

            if (authorization == null || !_tokens.TryGetValue(authorization.Replace("Bearer ", ""), out var userId))
                return Error(401, 1);
            var user = _state.accounts[userId];

            if (path == "user")
            {
                if (method == "POST")
                {
                    user.game = body["userGameBuckets"];
                    user.publicData = body["publicData"];
                    user.version++;
                    Save();
                }
                return (200, new
                {
                    time = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                    user = new { user_id = userId },
                    userGame = new { user.publicData },
                    userGameBuckets = user.game ?? new JObject(),
                    serverVersion = user.version
                });
            }
            if (method == "POST" && path == "hc/initialise")
            {
                user.hc = (int)body["hc"];
                uint transaction = _state.nextTransaction++;
                Save();
                return (200, new { hc_transaction_id = transaction, current_hc = user.hc });
            }
            if (method == "GET" && path == "mail")
                return (200, new { mailItems = user.mail });
            if (method == "DELETE" && parts.Length == 2 && parts[0] == "mail")
            {
                if (user.mail.RemoveAll(m => (string)m["id"] == parts[1]) == 0)
                    return Error(404, 30);
                Save();
                return (200, new { deleted = int.Parse(parts[1]) });
            }
            if (method == "POST" && path == "iap/confirm")
                return (200, new { errors = new[] { 41 }, transactionId = (string)body["transactionId"], sku = (string)body["sku"] });
            if (method == "POST" && path == "iap/close")
                return (200, new { });
            return Error(404, 3);
        }

        Account NewAccount(string deviceId, string facebookToken)
        {
            var account = new Account { user_id = Guid.NewGuid().ToString("N"), account_key = Guid.NewGuid().ToString("N"), facebook_token = facebookToken };
            _state.accounts[account.user_id] = account;
            if (!string.IsNullOrEmpty(deviceId))
            {
                if (!_state.devices.TryGetValue(deviceId, out var ids))
                    _state.devices[deviceId] = ids = new List<string>();
                ids.Add(account.user_id);
            }
            Save();
            return account;
        }

        (int, object) LoggedIn(Account account)
        {
            string token = Guid.NewGuid().ToString("N");
            _tokens[token] = account.user_id;
            return (200, new { userAccount = new { account.user_id, account.account_key }, access_token = token });
        }

        static (int, object) Error(int status, int code) => (status, new { errors = new[] { code } });

        void Save()
        {
            if (_stateFile != null)
                File.WriteAllText(_stateFile, JsonConvert.SerializeObject(_state));
        }
    }
}
