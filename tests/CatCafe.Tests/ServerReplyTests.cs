/*
 * Calls PlatformServer directly against the fake server and checks how each reply type is parsed
 * and what ReturnedDataSerialiser caches under DataPath. Call turns the server's callback methods
 * into blocking calls by running frames until the reply arrives. NewAccount creates and logs in an
 * account, and every call that needs a login depends on it. The game is created but never started,
 * and the last test stops the real server to serve malformed bodies from its own listener.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Instances;
using UnityEngine;
using UPlatform;
using UPlatform.API;
using Xunit;

namespace CatCafe.Tests
{
    /// <summary>Server replies parsed into the ReturnedData classes and cached by ReturnedDataSerialiser.</summary>
    public class ServerReplyTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test has its own game, which Dispose
        /// tears down afterwards.
        /// </summary>
        private readonly TestGame _game = new TestGame();
        private PlatformServer<WorldInstance, CatCafePublicData> Server => _game.Get<PlatformServer<WorldInstance, CatCafePublicData>>();

        public void Dispose() => _game.Dispose();

        /// <summary>Makes a call and runs frames until its reply is handed back.</summary>
        private static T Call<T>(Action<Action<T>> call) where T : class
        {
            T reply = null;
            call(r => reply = r);
            // A null reply means none has arrived yet, so reply types must be reference types.
            // RunUntil fails the test if no reply comes within 5 s.
            Assert.True(HostLoop.RunUntil(() => reply != null, 5f));
            return reply;
        }

        /// <summary>
        /// Reads a cache file by its key in Constants.CacheFileNames, decrypting by default as the
        /// server's caches are stored encrypted.
        /// </summary>
        private static string Cached(string name, bool encrypted = true) =>
            new ReturnedDataSerialiser(encrypted).Deserialise(Constants.CacheFileNames[name]);

        /// <summary>
        /// After this call, requests that need a login succeed, which the login-free test shows
        /// they do not do otherwise.
        /// </summary>
        private LoginData NewAccount() => Call<LoginData>(done => Server.CreateAccount("device-1", d => done(d)));

        [Fact]
        public void SettingsAreParsedAndCachedEncryptedAndAnUnreachableServerIsOffline()
        {
            _game.Server.RecommendedVersion = 3;
            var settings = Call<JsonData>(done => Server.GetSettings(d => done(d)));
            Assert.True(settings.IsSuccessStatusCode);
            // The cache decrypts back to the reply JSON while the raw file differs from it, so
            // settings are cached encrypted.
            Assert.Equal(settings.jsonString, Cached("SETTINGS"));
            Assert.NotEqual(settings.jsonString, File.ReadAllText(_game.DataPath + Constants.CacheFileNames["SETTINGS"]));
            Assert.Equal(3, JsonUtility.FromJson<PlatformSettingsData>(settings.jsonString).recommended_version);
            Assert.True(Server.IsOnline());

            // With the server stopped, the reply is not a success, carries no JSON, and IsOnline
            // turns false.
            _game.Server.Stop();
            var failed = Call<JsonData>(done => Server.GetSettings(d => done(d)));
            Assert.False(failed.IsSuccessStatusCode);
            Assert.Null(failed.jsonString);
            Assert.False(Server.IsOnline());
        }

        [Fact]
        public void LoginRepliesCarryTheAccountAndAWrongKeyIsRefused()
        {
            var created = NewAccount();
            Assert.True(created.IsSuccessStatusCode);
            Assert.False(string.IsNullOrEmpty(created.access_token));
            Assert.Contains(created.userAccount.user_id, Cached("LOGIN_DATA"));

            var login = Call<LoginData>(done => Server.Login(created.userAccount.user_id, created.userAccount.account_key, d => done(d)));
            Assert.Equal(created.userAccount.user_id, login.userAccount.user_id);

            // A wrong account key gets 401, and the reply reports errors.
            var refused = Call<LoginData>(done => Server.Login(created.userAccount.user_id, "wrong", d => done(d)));
            Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
            Assert.True(refused.HasErrors());
        }

        [Fact]
        public void SavedUserDataComesBackAndDeviceAccountsShowItsPublicData()
        {
            var account = NewAccount().userAccount;
            var world = new WorldInstance { IsNewSave = false };
            world.Inventory.Currencies[Currency.SC] = 321;
            // Saves 321 SC with public level 4. Reading the data back gives both values, and the
            // raw JSON and the USER_DATA cache contain 321.
            Call<UserData<WorldInstance, CatCafePublicData>>(done => Server.SaveUserData(world, new CatCafePublicData { Level = 4 }, d => done(d)));

            var loaded = Call<UserData<WorldInstance, CatCafePublicData>>(done => Server.GetUserData(d => done(d)));
            Assert.Equal(321, loaded.userGameBuckets.Inventory.Currencies[Currency.SC]);
            Assert.Equal(account.user_id, loaded.user.user_id);
            Assert.Equal(4, loaded.userGame.publicData.Level);
            Assert.Contains("321", loaded.userGameBucketsJson);
            Assert.Contains("321", Cached("USER_DATA"));

            // The device's accounts carry their public data; a device with none gets an empty
            // list.
            var recovered = Call<RecoveredUserData<CatCafePublicData>>(done => Server.GetAccountsForDevice("device-1", d => done(d)));
            Assert.Equal(4, recovered.users.Single(u => u.user_id == account.user_id).publicData.Level);
            var none = Call<RecoveredUserData<CatCafePublicData>>(done => Server.GetAccountsForDevice("device-2", d => done(d)));
            Assert.Empty(none.users);

            // A success whose body is not the reply (a proxy's page, an empty body) is an error and
            // leaves the cached reply alone.
            _game.Server.Stop();
            foreach (string body in new[] { "<html>Sign in to the network</html>", "" })
            {
                // A listener on the fake server's URL answers one request with the given body. The
                // reply must count as an error, and the cached user data must still hold the
                // earlier 321.
                var listener = new HttpListener();
                listener.Prefixes.Add(_game.Server.Url);
                listener.Start();
                listener.GetContextAsync().ContinueWith(t =>
                {
                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(body);
                    t.Result.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    t.Result.Response.Close();
                });
                var broken = Call<UserData<WorldInstance, CatCafePublicData>>(done => Server.GetUserData(d => done(d)));
                // Closed after each call so the next body gets a fresh listener on the same URL.
                listener.Close();
                Assert.True(broken.HasErrors());
                Assert.Contains("321", Cached("USER_DATA"));
            }
        }

        [Fact]
        public void CallsThatNeedALoginAreRefusedWithoutOne()
        {
            // Without a login, GetUserData is refused with 401, and InitialiseHCBalance reports
            // errors with a transaction id of 0.
            var user = Call<UserData<WorldInstance, CatCafePublicData>>(done => Server.GetUserData(d => done(d)));
            Assert.Equal(HttpStatusCode.Unauthorized, user.StatusCode);
            var hc = Call<HCTransactionData>(done => Server.InitialiseHCBalance("GameStart", 10, d => done(d)));
            Assert.True(hc.HasErrors());
            Assert.Equal(0u, hc.hc_transaction_id);
        }

        [Fact]
        public void HCBalanceAndIAPConfirmationRepliesAreParsed()
        {
            NewAccount();
            // A 15 HC start gives a positive transaction id and a current balance of 15.
            var hc = Call<HCTransactionData>(done => Server.InitialiseHCBalance("GameStart", 15, d => done(d)));
            Assert.True(hc.hc_transaction_id > 0);
            Assert.Equal(15, hc.current_hc);

            // The confirmation echoes the transaction id and sku with a success status, yet
            // HasErrors is still true, so success status and errors are checked separately.
            var iap = Call<IAPData>(done => Server.ConfirmIAP(new IAPConfirmationData { transactionId = "t9", sku = "hc_pack_small", receipt = "r" }, d => done(d)));
            Assert.True(iap.IsSuccessStatusCode);
            Assert.Equal("t9", iap.transactionId);
            Assert.Equal("hc_pack_small", iap.sku);
            Assert.True(iap.HasErrors());
        }

        [Fact]
        public void MailboxParsesEachMailTypeAndDeletingUnknownMailFails()
        {
            string userId = NewAccount().userAccount.user_id;
            _game.Server.AddMail(userId, "{\"mailType\":1,\"friendPicUrl\":\"p\",\"fromName\":\"Bo\",\"giftId\":\"g1\"}");
            _game.Server.AddMail(userId, "{\"mailType\":2,\"amount\":30,\"data\":\"d\",\"message\":\"Sorry\"}");
            _game.Server.AddMail(userId, "{\"mailType\":3,\"c1\":{\"friendPicUrl\":\"p\",\"fromName\":\"Cy\",\"giftID\":\"g2\",\"messageText\":\"Hi\"}}");
            // Mail type 9 is dropped, leaving three items in the order added, each parsed into the
            // body class for its type.
            _game.Server.AddMail(userId, "{\"mailType\":9}");

            var mailbox = Call<MailboxData>(done => Server.GetMail(d => done(d)));
            Assert.Equal(3, mailbox.mailItems.Count);
            Assert.Equal("Bo", ((SocialMailBody)mailbox.mailItems[0].data).fromName);
            Assert.Equal(30, ((SupportMailBody)mailbox.mailItems[1].data).amount);
            var coupons = ((CouponMailBody)mailbox.mailItems[2].data).coupons;
            Assert.Equal("g2", coupons["c1"].giftId);
            // Coupon keys come from the JSON object's own keys.
            Assert.Equal(new[] { "c1" }, coupons.Keys);

            var deleted = Call<JsonData>(done => Server.DeleteMail(mailbox.mailItems[0].id, d => done(d)));
            Assert.True(deleted.IsSuccessStatusCode);
            // Deleting mail leaves no SETTINGS cache file behind.
            Assert.False(File.Exists(_game.DataPath + Constants.CacheFileNames["SETTINGS"]));
            // Deleting an id the server does not have returns 404.
            var missing = Call<JsonData>(done => Server.DeleteMail(999, d => done(d)));
            Assert.Equal(HttpStatusCode.NotFound, missing.StatusCode);
        }

        [Fact]
        public void SerialiserRoundTripsEncryptedAndPlainAndReadsMissingFilesAsEmpty()
        {
            // The default constructor encrypts, and paths are taken relative to DataPath.
            var encrypted = new ReturnedDataSerialiser();
            encrypted.Serialise("{\"a\":1}", "/round.cache");
            Assert.NotEqual("{\"a\":1}", File.ReadAllText(_game.DataPath + "/round.cache"));
            Assert.Equal("{\"a\":1}", encrypted.Deserialise("/round.cache"));

            var plain = new ReturnedDataSerialiser(false);
            plain.Serialise("{\"b\":2}", "/plain.cache");
            Assert.Equal("{\"b\":2}", File.ReadAllText(_game.DataPath + "/plain.cache"));
            Assert.Equal("{\"b\":2}", plain.Deserialise("/plain.cache"));

            // A file that does not exist reads back as an empty string rather than throwing.
            Assert.Equal("", plain.Deserialise("/missing.cache"));
        }
    }
}
