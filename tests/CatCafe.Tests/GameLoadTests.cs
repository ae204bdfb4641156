/*
 * Drives the login scene's load sequence through a TestGame whose fake server has its versions,
 * maintenance flag, DLC files and reachability set per test. Record subscribes to the load events
 * and lists their names in firing order, so a test can check both which stages ran and which did
 * not. A test enters the sequence either by loading LoginScene or by calling a load entry point
 * directly. HostLoop then runs time until the expected stage is reached or a GameManager appears.
 * Later tests cover privacy consent, logout with account recovery, restart and new games, and
 * Facebook login.
 */
using System.Collections.Generic;
using System.IO;
using CatCafe.Events;
using CatCafe.Managers;
using Facebook.Unity;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace CatCafe.Tests
{
    /// <summary>The login scene's load sequence and its entry points.</summary>
    public class GameLoadTests
    {
        /// <summary>
        /// Each handler appends a fixed label, so the list shows the order in which the events
        /// fired. OnGDPRAcceptanceRequired is not among them and is subscribed separately where
        /// needed.
        /// </summary>
        private static List<string> Record(TestGame game)
        {
            var events = new List<string>();
            game.Load.OnGameVersionInvalid += (s, e) => events.Add("invalid");
            game.Load.OnGameVersionBehind += (s, e) => events.Add("behind");
            game.Load.OnGetPlatformSettingsError += (s, e) => events.Add("settings error");
            game.Load.OnDownloadingDLC += (s, e) => events.Add("dlc");
            game.Load.OnAccountsFoundForDevice += (s, e) => events.Add("accounts found");
            game.Load.OnLoggingIn += (s, e) => events.Add("logging in");
            game.Load.OnGameSceneLoading += (s, e) => events.Add("scene loading");
            return events;
        }

        [Fact]
        public void BuildBelowTheMinimumVersionStopsAsInvalidOnly()
        {
            using (var game = new TestGame())
            {
                var events = Record(game);
                // Both versions are one above the build, so the build is below the minimum. Only
                // "invalid" fires, and the main scene never starts loading.
                game.Server.MinVersion = game.Server.RecommendedVersion = game.Settings.BuildNumber + 1;
                SceneManager.LoadScene("LoginScene");
                HostLoop.RunSeconds(2f);
                Assert.Equal(new[] { "invalid" }, events);
                Assert.False(game.Load.GameSceneLoading);
            }
        }

        [Fact]
        public void BuildBehindTheRecommendedVersionWaitsForStartDLCDownload()
        {
            using (var game = new TestGame())
            {
                var events = Record(game);
                // The build meets the minimum but is one behind the recommended version. The
                // sequence fires "behind" and waits until StartDLCDownload resumes it with a DLC
                // download.
                game.Server.MinVersion = game.Settings.BuildNumber;
                game.Server.RecommendedVersion = game.Settings.BuildNumber + 1;
                SceneManager.LoadScene("LoginScene");
                HostLoop.RunSeconds(2f);
                Assert.Equal(new[] { "behind" }, events);

                game.Load.StartDLCDownload();
                Assert.True(game.RunUntilStarted());
                Assert.Contains("dlc", events);
            }
        }

        [Fact]
        public void DLCStringsAreDownloadedOnceAndOutlastTheMainScenesDataLoad()
        {
            using (var game = new TestGame())
            {
                // strings.json is named as the strings file, and cats.bundle is expected to be
                // written under DataPath.
                game.Server.DLCFiles["strings.json"] = JObject.Parse("{\"CAT_TABBY_NAME\":\"Tabby Cat\"}");
                game.Server.DLCFiles["cats.bundle"] = "bundle";
                game.Server.DLCStringsFile = "strings.json";
                game.Start();
                // The downloaded string is still in DataManager.Strings after the main scene has
                // loaded its own data.
                Assert.Equal("Tabby Cat", game.Get<DataManager>().Strings["CAT_TABBY_NAME"]);
                Assert.True(File.Exists(Path.Combine(game.DataPath, "cats.bundle")));

                // The server's copy changes, yet after a second manifest retrieval the local file
                // still holds the first value, so a strings file already downloaded is not fetched
                // again.
                game.Server.DLCFiles["strings.json"] = JObject.Parse("{\"CAT_TABBY_NAME\":\"Changed\"}");
                bool done = false;
                game.Get<DLCManager>().RetrieveManifestAndRequiredDLC(false, () => done = true);
                Assert.True(HostLoop.RunUntil(() => done, 5f));
                Assert.Contains("Tabby Cat", File.ReadAllText(Path.Combine(game.DataPath, "strings.json")));
            }
        }

        [Fact]
        public void MaintenanceAndAnUnreachableServerAreSettingsErrors()
        {
            using (var game = new TestGame())
            {
                PlatformSettingsErrorEventArgs error = null;
                game.Load.OnGetPlatformSettingsError += (s, e) => error = e;
                // In maintenance the settings reply succeeds but is still reported as a settings
                // error, with maintenance set in the stored settings data.
                game.Server.Maintenance = true;
                SceneManager.LoadScene("LoginScene");
                HostLoop.RunSeconds(2f);
                Assert.True(error.Response.IsSuccessStatusCode);
                Assert.True(game.Get<PlatformSettingsManager>().Data.maintenance);
                Assert.False(game.Load.GameSceneLoading);
            }
            // With no server running, the reported response is not a success and no settings data
            // is stored.
            using (var game = new TestGame(startServer: false))
            {
                PlatformSettingsErrorEventArgs error = null;
                game.Load.OnGetPlatformSettingsError += (s, e) => error = e;
                game.Load.StartGameLoadSequence();
                HostLoop.RunSeconds(2f);
                Assert.False(error.Response.IsSuccessStatusCode);
                Assert.Null(game.Get<PlatformSettingsManager>().Data);
            }
        }

        [Fact]
        public void WithoutDLCTheNewAccountWaitsForPrivacyConsentBeforeTheMainScene()
        {
            // With DownloadDLC off and privacy terms not yet accepted, the load halts at the
            // consent request without firing "dlc". Calling OnAccepted lets it continue to the
            // main scene and records the acceptance.
            using (var game = new TestGame(settings => settings.DownloadDLC = false) { AcceptPrivacyTerms = false })
            {
                var events = Record(game);
                GDPRAcceptanceRequiredEventArgs consent = null;
                game.Load.OnGDPRAcceptanceRequired += (s, e) => consent = e;
                SceneManager.LoadScene("LoginScene");
                HostLoop.RunSeconds(2f);
                Assert.NotNull(consent);
                Assert.False(game.Load.GameSceneLoading);
                Assert.DoesNotContain("dlc", events);

                consent.OnAccepted();
                Assert.True(game.RunUntilStarted());
                Assert.True(game.Get<PlayerAccountManager>().PrivacyTermsAccepted);
            }
        }

        [Fact]
        public void AfterLogoutTheDeviceAccountIsFoundAndCanBeRecoveredOrReplaced()
        {
            using (var game = new TestGame().Start())
            {
                var events = Record(game);
                var account = game.Get<PlayerAccountManager>().AccountInformation;
                // Logout returns to LoginScene with its load progress at 1 and reports the
                // device's account as found.
                game.Load.Logout();
                HostLoop.RunSeconds(2f);
                Assert.Equal("LoginScene", SceneManager.GetActiveScene().name);
                Assert.Equal(1f, game.Load.LoginSceneLoadProgress);
                Assert.Contains("accounts found", events);

                // Cleared so that RunUntil waits for the next main scene's GameManager rather than
                // seeing the old one.
                game.GameManager = null;
                game.Load.RecoverAccount(account);
                Assert.True(HostLoop.RunUntil(() => game.GameManager != null, 30f));
                Assert.Equal(account.UserID, game.AccountID);

                // Restart keeps the session: the sequence goes straight back to the main scene.
                game.GameManager = null;
                game.Load.Restart();
                Assert.True(HostLoop.RunUntil(() => game.GameManager != null, 30f));
                Assert.Equal(account.UserID, game.AccountID);

                game.Load.Logout();
                HostLoop.RunSeconds(2f);
                game.GameManager = null;
                // After a logout, StartNewGame creates a different account rather than reusing the
                // device's one.
                game.Load.StartNewGame();
                Assert.True(HostLoop.RunUntil(() => game.GameManager != null, 30f));
                Assert.NotEqual(account.UserID, game.AccountID);
            }
        }

        [Fact]
        public void FacebookGameLogsInThroughFacebookAndKeepsItsAccount()
        {
            using (var game = new TestGame())
            {
                var events = Record(game);
                // Logged out first so StartFacebookGame has to log in, which makes "logging in"
                // the first recorded event.
                FB.LogOut();
                game.Load.StartFacebookGame();
                Assert.True(game.RunUntilStarted());
                Assert.True(FB.IsLoggedIn);
                Assert.Equal("logging in", events[0]);
                string first = game.AccountID;

                game.Load.Logout();
                HostLoop.RunSeconds(2f);
                game.GameManager = null;
                // A second Facebook start after logout comes back to the same account.
                game.Load.StartFacebookGame();
                Assert.True(HostLoop.RunUntil(() => game.GameManager != null, 30f));
                Assert.Equal(first, game.AccountID);
            }
        }
    }
}
