/*
 * Tests the snapshot share incentive and image sharing through ShareProvider. Each test builds a
 * TestGame for its data folder and the incentive test also starts it, while the sharing tests only
 * need DataPath. Facebook and Twitter login state is set directly on FB and Twitter before
 * sharing, and the callback passed by Share records every result in _results for later checks.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CatCafe.Enums;
using CatCafe.Managers;
using Facebook.Unity;
using Talbefen.Extensions.Social;
using Talbefen.Runtime.Settings;
using TwitterKit.Unity;
using UnityEngine;
using Xunit;

namespace CatCafe.Tests
{
    /// <summary>The snapshot share incentive and sharing an image through ShareProvider.</summary>
    public class ShareTests
    {
        /// <summary>
        /// Holds each (result, message) callback in arrival order. xUnit creates a new class
        /// instance per test, so the list starts empty in each test.
        /// </summary>
        private readonly List<(ShareResult result, string message)> _results = new List<(ShareResult, string)>();

        private bool Share(SharePlatform platform, string file) =>
            ShareProvider.ShareLocalImage(platform, file, "snapshot.png", "My cafe", "#cats", (r, m) => _results.Add((r, m)));

        /// <summary>
        /// Writes a four-byte file into folder, creating the folder first if needed, and returns
        /// its full path.
        /// </summary>
        private static string WriteImage(string folder, string name = "snapshot.png")
        {
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, name);
            File.WriteAllBytes(file, new byte[] { 137, 80, 78, 71 });
            return file;
        }

        [Fact]
        public void IncentiveRewardsOnceThenWaitsForTheIntervalAndCanBeForcedOrToggled()
        {
            using (var game = new TestGame().Start())
            {
                var incentive = game.Get<ShareIncentiveManager>();
                var inventory = game.Get<InventoryManager>();
                Assert.True(incentive.IsSharingIncentiveActive());

                // One incentive pays out and ends the incentive at once; the currency check
                // expects the started game's SC balance to reach 205.
                incentive.GiveSnapshotIncentive();
                Assert.Equal(205, inventory.GetCurrency(Currency.SC));
                Assert.False(incentive.IsSharingIncentiveActive());

                // Forcing reactivates the incentive without waiting for the interval, and ending
                // it turns it off again. Each toggle flips the current state, so two toggles
                // return to inactive.
                incentive.ForceIncentivisedShareRewardActive();
                Assert.True(incentive.IsSharingIncentiveActive());
                incentive.EndShapshotShareIncentive();
                Assert.False(incentive.IsSharingIncentiveActive());

                incentive.ToggleIncentivisedShareRewardActive();
                Assert.True(incentive.IsSharingIncentiveActive());
                incentive.ToggleIncentivisedShareRewardActive();
                Assert.False(incentive.IsSharingIncentiveActive());
            }
        }

        [Fact]
        public void LoggedInPlayersShareToFacebookAndTwitter()
        {
            using (var game = new TestGame())
            {
                string file = WriteImage(game.DataPath);
                FB.LogInWithReadPermissions();
                Twitter.LogIn(session => { }, error => { });
                // Post counts are taken as a baseline so the checks below count only the posts
                // this test adds.
                int posts = FB.Posts.Count, tweets = Twitter.Posts.Count;

                Assert.True(Share(SharePlatform.Facebook, file));
                Assert.True(Share(SharePlatform.Twitter, file));

                Assert.Equal(new[] { ShareResult.Success, ShareResult.Success }, _results.Select(r => r.result));
                Assert.Equal(new System.Uri(file), FB.Posts.Last().Picture);
                Assert.Equal(posts + 1, FB.Posts.Count);
                Assert.Equal(tweets + 1, Twitter.Posts.Count);
                // Twitter receives the image as a file URI built from the local path.
                Assert.Contains("file://" + file, Twitter.Posts.Last().imageUri);
            }
        }

        [Fact]
        public void PlayersNotLoggedInAndUnknownPlatformsAreReported()
        {
            using (var game = new TestGame())
            {
                string file = WriteImage(game.DataPath);
                FB.LogOut();
                Twitter.LogOut();

                Assert.False(Share(SharePlatform.Facebook, file));
                Assert.False(Share(SharePlatform.Twitter, file));
                // 9 is cast straight to SharePlatform. ShareProvider reports it as
                // InvalidProvider, and its message starts with the numeric value.
                Assert.False(Share((SharePlatform)9, file));
                // A missing file makes the call return false without invoking the callback, so
                // _results holds only three entries.
                Assert.False(Share(SharePlatform.Facebook, Path.Combine(game.DataPath, "missing.png")));

                Assert.Equal(new[] { ShareResult.LogInError, ShareResult.LogInError, ShareResult.InvalidProvider },
                             _results.Select(r => r.result));
                Assert.Equal("9 share platform not implemented", _results[2].message);
            }
        }

        [Fact]
        public void TestSharesCopyTheStreamingAssetImageAndReportFailuresInTheLog()
        {
            using (var game = new TestGame())
            {
                var log = new List<string>();
                // Application.logMessageReceived is static, so the handler is removed in the
                // finally block so that later tests do not keep writing to this list.
                Application.LogCallback record = (text, stack, type) => log.Add(text);
                Application.logMessageReceived += record;
                try
                {
                    WriteImage(Application.streamingAssetsPath, "testimage.png");
                    string copy = Path.Combine(game.DataPath, "testimage.png");
                    // Putting a directory at the copy's target path makes TestImageShare fail to
                    // copy the streaming-asset image, and it logs the failure.
                    Directory.CreateDirectory(copy);
                    ShareProvider.TestImageShare(SharePlatform.Twitter);
                    Assert.Contains(log, l => l.StartsWith("Failed to copy file"));

                    // Once the blocking directory is gone and Twitter is logged in, the copy
                    // succeeds and the share's result is logged.
                    Directory.Delete(copy);
                    Twitter.LogIn(session => { }, error => { });
                    ShareProvider.TestImageShare(SharePlatform.Twitter);
                    Assert.True(File.Exists(copy));
                    Assert.Contains(log, l => l.StartsWith("Share image result = Success"));

                    ShareProvider.TestFacebookShare();
                    Assert.Contains(log, l => l.Contains("FacebookImageSharer"));
                }
                finally
                {
                    Application.logMessageReceived -= record;
                }
            }
        }
    }
}
