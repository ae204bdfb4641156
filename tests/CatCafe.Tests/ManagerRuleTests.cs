/*
 * Tests rules applied at startup and in the loops: the free deliveries added on relaunch,
 * unlocking cats by level, skipping mail already read, and stopping when a stored account is
 * refused. Each relaunch builds a second TestGame from a saved first one, so every result comes
 * through the save.
 */
using System;
using System.Linq;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Managers;
using UnityEngine;
using Xunit;

namespace CatCafe.Tests
{
    /// <summary>The rules the main scene's startup and loops rest on.</summary>
    public class ManagerRuleTests
    {
        [Fact]
        public void RelaunchAddsDeliveriesUpToTheLimitAndUnlocksCatsByLevel()
        {
            var first = new TestGame().Start();
            var world = first.Get<WorldManager>().WorldInstance;
            HostLoop.RunSeconds(2f);
            // After two seconds the shop holds exactly these two items, and the level 3 cat is not
            // yet owned.
            Assert.Equal(new[] { "SHOP_CAT_TREE", "SHOP_TOY_MOUSE" }, world.ShopItems.OrderBy(i => i));
            Assert.DoesNotContain(world.Cats, c => c.ItemID == "CAT_SIAMESE");
            // The last delivery is set 17 h back. On relaunch the count stops at 3, and the
            // arrival time is moved to the present.
            world.FreeDeliveryTrackerInstance.LastDeliveryArrivedTime = DateTime.UtcNow.AddHours(-17);
            // 250 hearts bring the player to level 3, which unlocks CAT_SIAMESE on relaunch.
            first.Get<InventoryManager>().ModifyCurrency(Currency.Hearts, 250);
            first.GameManager.SaveFromLogout();
            HostLoop.RunFrames(2);

            using (var second = new TestGame(relaunchOf: first).Start())
            {
                var tracker = second.Get<WorldManager>().WorldInstance.FreeDeliveryTrackerInstance;
                Assert.Equal(3, tracker.FreeDeliveries.Count);
                Assert.InRange(tracker.LastDeliveryArrivedTime, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
                Assert.Equal(3, second.Get<InventoryManager>().GetPlayerLevel());
                Assert.Contains(second.Get<WorldManager>().WorldInstance.Cats, c => c.ItemID == "CAT_SIAMESE");
            }
        }

        [Fact]
        public void MailAlreadyReadIsDeletedWithoutBeingAppliedAgain()
        {
            using (var game = new TestGame().Start())
            {
                // With id 1 already in ReadMailIDs, the mail is deleted from the server but its 30
                // SC are not added, so SC stays at 200.
                game.Get<WorldManager>().WorldInstance.ReadMailIDs.Add(1);
                game.Server.AddMail(game.AccountID, "{\"mailType\":2,\"amount\":30,\"data\":\"\",\"message\":\"Gift\"}");
                HostLoop.RunSeconds(game.Settings.CheckMailFrequency + 1f);
                Assert.Equal(200, game.Get<InventoryManager>().GetCurrency(Currency.SC));
                Assert.Empty(game.Server.GetAccount(game.AccountID).mail);
            }
        }

        [Fact]
        public void AStoredAccountTheServerRefusesStopsTheLoad()
        {
            var first = new TestGame().Start();
            // Stores the real user id with a wrong key. The relaunch's login is refused, LoggedIn
            // stays false and no GameManager is created.
            first.Get<LoginManager>().SaveLocalAccountInformation(new AccountInformationInstance { UserID = first.AccountID, AccountKey = "wrong" });
            using (var second = new TestGame(relaunchOf: first))
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene("LoginScene");
                HostLoop.RunSeconds(3f);
                Assert.False(second.Get<LoginManager>().LoggedIn);
                Assert.Null(second.GameManager);
            }
        }
    }
}
