/*
 * The game's client of the platform server. Each call sends one HTTP request with CI.HttpClient
 * and hands the reply to its ReturnedData class, which parses it, caches it where it does, and
 * calls back on the main thread. Calls after a login carry its access token.
 */
using System;
using CI.HttpClient;
using Newtonsoft.Json;
using UnityEngine;

namespace UPlatform
{
    /// <summary>
    /// TGame is posted as userGameBuckets and TPublic as publicData when a save is sent, while the
    /// device account list is parsed with TPublic alone. All calls share one HttpClient, so the
    /// Authorization header set by a login goes on every later request from this instance.
    /// </summary>
    public class PlatformServer<TGame, TPublic> : IPlatformServer where TGame : new()
    {
        private readonly string _url;
        private readonly HttpClient _client = new HttpClient();
        /// <summary>
        /// Written by every reply that passes through Reply, including the close of an IAP
        /// transaction, which has no callback of its own.
        /// </summary>
        private bool _online;

        /// <summary>Set by a build for the Amazon store; IsAmazon also needs Android.</summary>
        public bool AmazonBuild;

        /// <summary>
        /// Null until a login succeeds. Requests sent before then carry no Authorization header.
        /// </summary>
        public string AccessToken { get; private set; }

        public PlatformServer(string serverUrl)
        {
            _url = serverUrl.TrimEnd('/') + "/";
        }

        /// <summary>Whether the last reply came from the server (false before the first one).</summary>
        public bool IsOnline()
        {
            return _online;
        }

        public bool IsAndroid()
        {
            return Application.platform == RuntimePlatform.Android;
        }

        public bool IsAmazon()
        {
            return AmazonBuild && IsAndroid();
        }

        public void GetSettings(ProcessJsonDelegate callback)
        {
            _client.Get<string>(Uri("settings"), Reply<string>(new JsonData(callback).ProcessResponse));
        }

        public void CreateAccount(string deviceId, ProcessLoginDelegate callback)
        {
            PostLogin("accounts", new { device_id = deviceId }, callback);
        }

        public void Login(string userId, string accountKey, ProcessLoginDelegate callback)
        {
            PostLogin("login", new { user_id = userId, account_key = accountKey }, callback);
        }

        public void LoginFacebook(string deviceId, string facebookAccessToken, ProcessLoginDelegate callback)
        {
            PostLogin("login/facebook", new { device_id = deviceId, facebook_token = facebookAccessToken }, callback);
        }

        public void GetAccountsForDevice(string deviceId, ProcessRecoveredUsersDelegte<TPublic> callback)
        {
            // Escaping keeps a device id that holds "/" or "?" inside its own path segment, so it
            // cannot change the route.
            _client.Get<string>(Uri("devices/" + System.Uri.EscapeDataString(deviceId) + "/accounts"),
                Reply<string>(new RecoveredUserData<TPublic>(callback).ProcessResponse));
        }

        public void GetUserData(ProcessUserDelegate<UserData<TGame, TPublic>> callback)
        {
            _client.Get<string>(Uri("user"), Reply<string>(new UserData<TGame, TPublic>(callback).ProcessStringResponse));
        }

        public void SaveUserData(TGame game, TPublic publicData, ProcessUserDelegate<UserData<TGame, TPublic>> callback)
        {
            // Newtonsoft uses the anonymous type's property names as JSON keys, so the body is
            // {"userGameBuckets": ..., "publicData": ...}.
            _client.Post<string>(Uri("user"), Json(new { userGameBuckets = game, publicData }),
                Reply<string>(new UserData<TGame, TPublic>(callback).ProcessStringResponse));
        }

        public void InitialiseHCBalance(string reason, int hc, HCTransactionDelegate callback)
        {
            // The type argument has to match the parse method. Login, HC and IAP replies are read
            // as byte arrays, and the others are read as strings.
            _client.Post<byte[]>(Uri("hc/initialise"), Json(new { reason, hc }),
                Reply<byte[]>(new HCTransactionData(callback).ProcessResponse));
        }

        public void GetMail(ProcessMailboxDelegate callback)
        {
            _client.Get<string>(Uri("mail"), Reply<string>(new MailboxData(callback).ProcessResponse));
        }

        public void DeleteMail(int mailId, ProcessJsonDelegate callback)
        {
            // JsonData caches as the settings by default; a delete reply must not replace them.
            var reply = new JsonData(callback) { cacheFileName = Constants.CacheFileNames["DELETE_MAIL"] };
            _client.Delete<string>(Uri("mail/" + mailId), Reply<string>(reply.ProcessResponse));
        }

        public void ConfirmIAP(IAPConfirmationData data, ConfirmIAPDelegate callback)
        {
            _client.Post<byte[]>(Uri("iap/confirm"), Json(data), Reply<byte[]>(new IAPData(callback).ProcessResponse));
        }

        public void CloseIAPTransaction(string transactionId)
        {
            // With a null process, the reply only updates IsOnline, and the caller learns nothing
            // about the result.
            _client.Post<string>(Uri("iap/close"), Json(new { transactionId }), Reply<string>(null));
        }

        private void PostLogin(string path, object body, ProcessLoginDelegate callback)
        {
            var reply = new LoginData(data =>
            {
                // Only the HTTP status is checked here, so a 2xx reply that also lists error codes
                // still replaces the token. A failed login keeps the previous token and header.
                if (data.IsSuccessStatusCode)
                {
                    AccessToken = data.access_token;
                    _client.Headers["Authorization"] = "Bearer " + AccessToken;
                }
                // The callback runs after the header is set, so any request it makes is already
                // authenticated.
                callback(data);
            });
            _client.Post<byte[]>(Uri(path), Json(body), Reply<byte[]>(reply.ProcessResponse));
        }

        /// <summary>Notes whether the server answered, then hands the reply on.</summary>
        private Action<HttpResponseMessage<T>> Reply<T>(Action<HttpResponseMessage<T>> process)
        {
            return response =>
            {
                // A status of 0 counts as offline. Any other status, including 4xx and 5xx, counts
                // as the server having answered.
                _online = response.StatusCode != 0;
                // process is null for calls that want no reply, such as CloseIAPTransaction.
                process?.Invoke(response);
            };
        }

        /// <summary>
        /// Because this method is named Uri, simple-name lookup inside the class finds it before
        /// the type. That is why GetAccountsForDevice writes System.Uri in full to reach
        /// EscapeDataString.
        /// </summary>
        private Uri Uri(string path) => new Uri(_url + path);

        /// <summary>
        /// Newtonsoft defaults apply, so public fields such as those of IAPConfirmationData go out
        /// under their declared names.
        /// </summary>
        private static StringContent Json(object body) => new StringContent(JsonConvert.SerializeObject(body));
    }
}
