/*
 * Exercises customer notes, the delivery collect button and the reward fast-forward button,
 * advancing time with HostLoop frames and seconds. Each note test builds its collectible and note
 * through MakeNote and then checks one way the note can end. With the animation, the note awards
 * the hearts and is destroyed after a delay. Without it, the hearts are awarded at once and the
 * note stays. In low graphics mode the note hides for snapshots and is removed by Kill. The slot
 * test places a collect button two levels under a DeliverySlot, and the fast-forward test drives
 * pointer events by hand on a game that is never started.
 */
using System;
using System.Linq;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Managers;
using CatCafe.UI;
using CatCafe.UI.Delivery;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace CatCafe.Tests
{
    /// <summary>Customer notes, the delivery collect button and the reward fast-forward button.</summary>
    public class DeliveryUITests
    {
        /// <summary>
        /// Builds a 25-heart collectible with a cat, a customer name and a five-minute visit, wraps
        /// it in a note registered with CollectibleManager, and sets the note up. The frame runs
        /// before and after SetupNote(true) give the new note, and then its setup, time to finish
        /// before callers read its texts.
        /// </summary>
        private static CustomerNote MakeNote(TestGame game, out CollectibleInstance left)
        {
            left = game.Get<CollectibleManager>().CreateCollectible(Currency.Hearts, 25, Vector3.zero, false, false).CollectibleInstance;
            left.CatID = "CAT_TABBY";
            left.CustomerName = "Ada";
            left._timeTaken = TimeSpan.FromMinutes(5);
            var note = game.Get<CustomerNote.Factory>().Create(left);
            game.Get<CollectibleManager>().CustomerNotes.Add(note);
            HostLoop.RunFrames(2);
            note.SetupNote(true);
            HostLoop.RunFrames(2);
            return note;
        }

        /// <summary>
        /// Searches inactive children too, and First throws if no Text has the given object name.
        /// </summary>
        private static string TextOf(CustomerNote note, string name) =>
            note.GetComponentsInChildren<Text>(true).First(t => t.name == name).text;

        [Fact]
        public void NoteShowsTheVisitAndItsAnimationAwardsTheHeartsThenRemovesIt()
        {
            using (var game = new TestGame().Start())
            {
                var note = MakeNote(game, out var left);
                Assert.Equal("25", TextOf(note, "AmountText"));
                Assert.EndsWith(" & Ada", TextOf(note, "Text"));
                // The five-minute visit is formatted as whole minutes followed by seconds padded
                // to two digits.
                Assert.Equal("5m 00s", TextOf(note, "TimerText"));
                Assert.True(note.FinishedLoading);

                // Two seconds in, the hearts are already in the inventory but the note still
                // exists. By five seconds in total it is destroyed, and Unity's overloaded ==
                // makes it compare equal to null. Its collectible's behaviour and its
                // CustomerNotes entry are gone too.
                note.DoCollectionAnimation(left);
                HostLoop.RunSeconds(2f);
                Assert.Equal(25, game.Get<InventoryManager>().GetCurrency(Currency.Hearts));
                Assert.True(note != null);
                HostLoop.RunSeconds(3f);
                Assert.True(note == null);
                Assert.True(left.Behaviour == null);
                Assert.Empty(game.Get<CollectibleManager>().CustomerNotes);
            }
        }

        [Fact]
        public void NoteWithoutAnimationAwardsTheHeartsAndTakesItsCollectibleOutOfTheWorld()
        {
            using (var game = new TestGame().Start())
            {
                var note = MakeNote(game, out var left);
                // Unlike the animated path, the note itself survives here; only the hearts and the
                // world collectible are dealt with.
                note.CreateCollectibleWithoutAnimationPlaying();
                HostLoop.RunFrames(1);
                Assert.Equal(25, game.Get<InventoryManager>().GetCurrency(Currency.Hearts));
                Assert.DoesNotContain(left, game.Get<WorldManager>().WorldInstance.Collectibles);
                Assert.True(left.Behaviour == null);
                Assert.True(note != null);
            }
        }

        [Fact]
        public void LowGraphicsNoteUsesTheStaticPortraitHidesForSnapshotsAndIsKilled()
        {
            using (var game = new TestGame().Start())
            {
                // Set before MakeNote, so the note is built and set up while low graphics mode is
                // already on.
                PlayerPrefs.SetInt("LowGraphicsMode", 1);
                var note = MakeNote(game, out var left);
                Assert.True(note.GetComponentsInChildren<Image>(true).First(i => i.name == "StaticImage").gameObject.activeSelf);

                // SnapshotReady deactivates the note and SnapshotComplete(true) reactivates it.
                game.Get<SnapshotModeUIController>().SnapshotReady();
                Assert.False(note.gameObject.activeSelf);
                game.Get<SnapshotModeUIController>().SnapshotComplete(true);
                Assert.True(note.gameObject.activeSelf);

                // Kill clears the note, its collectible's behaviour and its list entry within one
                // frame, with no animation delay.
                note.Kill();
                HostLoop.RunFrames(1);
                Assert.True(note == null);
                Assert.True(left.Behaviour == null);
                Assert.Empty(game.Get<CollectibleManager>().CustomerNotes);
            }
        }

        [Fact]
        public void CollectButtonCollectsItsSlotsDelivery()
        {
            using (var game = new TestGame().Start())
            {
                // FreeDeliveries holds arrival times, here 8 h and 4 h ago. With SlotIndex 1 the
                // tap collects the second entry, leaving only the first.
                var deliveries = game.Get<DeliveryManager>().FreeDeliveries;
                var first = DateTime.UtcNow.AddHours(-8);
                deliveries.AddRange(new[] { first, first.AddHours(4) });
                // The button sits under Frame, which sits under the slot; the frame run lets all
                // three finish creation before the tap.
                var slot = game.Container.InstantiateComponent<DeliverySlot>(new GameObject("Slot"));
                slot.SlotIndex = 1;
                var frame = new GameObject("Frame");
                frame.transform.SetParent(slot.transform);
                var button = new GameObject("Collect").AddComponent<DeliveryCollectButton>();
                button.transform.SetParent(frame.transform);
                HostLoop.RunFrames(1);

                button.TapDeliveryCollectButton();
                Assert.Equal(new[] { first }, deliveries);
            }
        }

        [Fact]
        public void FastForwardButtonTiltsTheCardWhileDraggedAndSkipsOnlyOnAPlainTap()
        {
            // The game is not started: this button and DeliveryRewardContainer are only resolved
            // from the container.
            using (var game = new TestGame())
            {
                var button = game.Container.InstantiateComponent<DeliveryRewardFastForwardButtron>(new GameObject("FastForward"));
                var rewards = game.Get<DeliveryRewardContainer>();
                // Pressing at y 300 and dragging to y 250 sets CardAngle to 50, the distance
                // moved. Releasing puts it back to 0, and after that drag FastForwardRewardCard
                // does not skip.
                button.OnPointerDown(new PointerEventData(null) { position = new Vector2(0f, 300f) });
                button.OnDrag(new PointerEventData(null) { position = new Vector2(0f, 250f) });
                Assert.Equal(50f, rewards.CardAngle);
                button.OnPointerUp(new PointerEventData(null));
                Assert.Equal(0f, rewards.CardAngle);
                button.FastForwardRewardCard();
                Assert.False(rewards.FastForwardCard);

                // A press with no drag is a plain tap, so FastForwardRewardCard now sets
                // FastForwardCard.
                button.OnPointerDown(new PointerEventData(null));
                button.FastForwardRewardCard();
                Assert.True(rewards.FastForwardCard);
            }
        }
    }
}
