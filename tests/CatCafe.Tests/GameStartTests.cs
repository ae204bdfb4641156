/*
 * Checks the main scene once the load sequence has run. A new account gets its starting currency,
 * goals, cat, first-time dialogue and server HC balance. Other tests cover a relaunch that reads
 * the save back, the redirect to the login scene without an account, local saves, pause and
 * resume, the back button and the timed loops. A relaunch builds a second TestGame from the first
 * after SaveFromLogout, so state carries over through the save. The loops are driven by running
 * HostLoop seconds past Settings.CheckMailFrequency.
 */
using System;
using System.IO;
using System.Linq;
using CatCafe.Enums;
using CatCafe.Managers;
using CatCafe.UI;
using CatCafe.UI.ModalDialogue;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace CatCafe.Tests
{
    /// <summary>The main scene: start, pause and resume, the back button, logout's save and the loops.</summary>
    public class GameStartTests
    {
        [Fact]
        public void NewGameStartsWithGrantsTheFirstTimeDialogueAndAServerHCBalance()
        {
            using (var game = new TestGame().Start())
            {
                var world = game.Get<WorldManager>().WorldInstance;
                Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
                Assert.Equal(200, game.Get<InventoryManager>().GetCurrency(Currency.SC));
                // The 10 HC start grant is mirrored on the server account, and the inventory
                // records a positive HC transaction id.
                Assert.Equal(10, game.Get<InventoryManager>().GetCurrency(Currency.HC));
                Assert.False(world.IsNewSave);
                Assert.NotEmpty(world.Goals);
                Assert.Contains(world.Cats, c => c.ItemID == "CAT_TABBY");
                // Exactly one dialogue is queued, and it is the first-time one.
                Assert.Equal("FIRST_TIME_TITLE", game.Get<ModalDialogueController>().DialogueQueue.Single().TitleKey);
                Assert.Equal(10, game.Server.GetAccount(game.AccountID).hc);
                Assert.True(world.Inventory.LastHCTransaction > 0);
                Assert.True(game.Get<StartableManager>().IsGameStarted());
            }
        }

        [Fact]
        public void RelaunchLogsInFromTheDeviceAndLoadsTheSaveWithoutNewGrants()
        {
            var first = new TestGame().Start();
            first.Get<InventoryManager>().ModifyCurrency(Currency.SC, 55);
            first.GameManager.SaveFromLogout();
            HostLoop.RunFrames(2);
            using (var second = new TestGame(relaunchOf: first).Start())
            {
                Assert.Equal(first.AccountID, second.AccountID);
                // The 200 starting SC plus the 55 added before the save gives 255. The empty
                // dialogue queue shows the first-time grants are not repeated.
                Assert.Equal(255, second.Get<InventoryManager>().GetCurrency(Currency.SC));
                Assert.Empty(second.Get<ModalDialogueController>().DialogueQueue);
            }
        }

        [Fact]
        public void MainSceneWithoutAnAccountGoesBackToTheLoginScene()
        {
            using (var game = new TestGame())
            {
                // Registers an empty LoginScene so the redirect has a scene to load; the game is
                // never marked started.
                SceneManager.RegisterScene("LoginScene", () => { });
                SceneManager.LoadScene("MainScene");
                HostLoop.RunFrames(2);
                Assert.Equal("LoginScene", SceneManager.GetActiveScene().name);
                Assert.False(game.Get<StartableManager>().IsGameStarted());
            }
        }

        [Fact]
        public void LocalSavesAreLoadedFromTheFileAndSkipTheMailLoop()
        {
            var first = new TestGame(settings => settings.SaveLocally = true).Start();
            // A 30 SC gift. With local saves it is never applied, so SC stays at 200 after the
            // mail interval has passed.
            first.Server.AddMail(first.AccountID, "{\"mailType\":2,\"amount\":30,\"data\":\"\",\"message\":\"Gift\"}");
            HostLoop.RunSeconds(first.Settings.CheckMailFrequency + 3f);
            Assert.Equal(200, first.Get<InventoryManager>().GetCurrency(Currency.SC));
            first.Get<InventoryManager>().ModifyCurrency(Currency.SC, 55);
            first.GameManager.SaveFromLogout();
            // The second argument makes this a relaunch of the first game, and the 255 comes from
            // the local save file.
            using (var second = new TestGame(settings => settings.SaveLocally = true, first).Start())
            {
                Assert.Equal(255, second.Get<InventoryManager>().GetCurrency(Currency.SC));
            }
        }

        [Fact]
        public void PauseShowsTheLoadingScreenAndSavesAndResumeReportsTheDuration()
        {
            using (var game = new TestGame().Start())
            {
                var save = game.Get<PersistenceManager>().SaveFilePath;
                // The save file is deleted so that its reappearance proves the pause saved.
                File.Delete(save);
                bool paused = false, resumed = false;
                game.Get<GamePauseManager>().OnGamePaused += () => paused = true;
                game.Get<GamePauseManager>().OnGameResumed += () => resumed = true;

                HostLoop.SendApplicationPause(true);
                Assert.True(paused);
                Assert.True(game.Get<LoadingScreenUI>().IsShowing);
                Assert.True(File.Exists(save));
                // The 50 ms sleep puts the measured pause at 40 ms or more; the asserted range
                // runs up to 10 s.
                System.Threading.Thread.Sleep(50);
                HostLoop.SendApplicationPause(false);

                Assert.True(resumed);
                Assert.False(game.Get<LoadingScreenUI>().IsShowing);
                Assert.InRange(game.Get<GamePauseManager>().PauseDuration, TimeSpan.FromMilliseconds(40), TimeSpan.FromSeconds(10));
            }
        }

        [Fact]
        public void BackButtonQuits()
        {
            using (var game = new TestGame().Start())
            {
                // Escape, the key Unity maps the Android back button to, quits after one frame.
                Input.PressKey(KeyCode.Escape);
                HostLoop.RunFrames(1);
                Assert.True(Application.HasQuit);
            }
        }

        [Fact]
        public void LoopsApplyMailOnceAndRenewYesterdaysGoalsAndShopItems()
        {
            using (var game = new TestGame().Start())
            {
                var world = game.Get<WorldManager>().WorldInstance;
                // With both dates set to yesterday, one mail interval renews goals and shop items
                // to today.
                world.GoalsDate = world.ShopDate = DateTime.UtcNow.AddDays(-1);
                game.Server.AddMail(game.AccountID, "{\"mailType\":2,\"amount\":30,\"data\":\"\",\"message\":\"Gift\"}");

                HostLoop.RunSeconds(game.Settings.CheckMailFrequency + 1f);

                Assert.Equal(DateTime.UtcNow.Date, world.GoalsDate.Date);
                Assert.Equal(DateTime.UtcNow.Date, world.ShopDate.Date);
                Assert.NotEmpty(world.ShopItems);
                // 200 + 30 = 230. The mail is also deleted from the server, and its id is recorded
                // exactly once in ReadMailIDs.
                Assert.Equal(230, game.Get<InventoryManager>().GetCurrency(Currency.SC));
                Assert.Empty(game.Server.GetAccount(game.AccountID).mail);
                Assert.Single(world.ReadMailIDs);
            }
        }
    }
}
