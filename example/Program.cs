/*
 * The example host: plays Unity's part and no more. It starts the stand-in game server, registers
 * the login and main scenes, ticks frames, sends pause/resume and the back button, presses the
 * buttons a player would and prints what happens. Its data stays in PersistentData beside the
 * program, so a second run loads the save that the first wrote.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using CatCafe.Enums;
using CatCafe.Injection;
using CatCafe.Instances;
using CatCafe.Managers;
using CatCafe.UI.Delivery;
using GameServerStandIn;
using Talbefen.Extensions.Social;
using Talbefen.Runtime.Settings;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Zenject;

public static class Program
{
    public static int Main()
    {
        // The folder sits beside the program, so every run uses the same one. Setting it as the
        // persistent path before any manager is resolved means anything reading that path sees
        // this folder. Creating it up front lets the first run write into it.
        string dataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");
        Application.SetPersistentDataPath(dataPath);
        Directory.CreateDirectory(dataPath);

        // Listening on port 0 makes the system pick a free loopback port. The port number is read,
        // then the listener stops so the server can bind that port itself.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        // The server keeps its accounts in server.json in the same data folder, so a second run
        // finds the account the first one created.
        var server = new StandInGameServer(port, Path.Combine(dataPath, "server.json"));
        // The content the server offers for download: a strings file.
        server.DLCFiles["strings_en.json"] = Newtonsoft.Json.Linq.JObject.Parse("{\"FIRST_TIME_TITLE\":\"Welcome to your cat cafe!\"}");
        // This names which offered file holds strings; the later step that prints FIRST_TIME_TITLE
        // reads the value back after the download.
        server.DLCStringsFile = "strings_en.json";
        // The server is started before the login scene loads and the load sequence begins calling
        // it.
        server.Start();

        var container = new DiContainer();
        var installer = new GameObject("GameInstaller").AddComponent<GameInstaller>();
        // The URL only has to be set before the first resolve, because the PlatformServer binding
        // reads Settings.PlatformServerUrl inside its factory lambda.
        installer.Settings.PlatformServerUrl = server.Url;
        // InstallBindings binds into Container, so the container must be assigned before the call.
        installer.Container = container;
        installer.InstallBindings();

        var gameLoad = container.Resolve<GameLoadManager>();
        // Handlers are attached before the login scene loads, so they are in place whenever the
        // sequence raises them. Calling OnAccepted lets the sequence go on to the main scene.
        gameLoad.OnGDPRAcceptanceRequired += (sender, e) => { Step("Privacy terms shown: accepting"); e.OnAccepted(); };
        // This handler and the next two only print. If the sequence stops at one of them, the wait
        // below runs out and Main returns 1.
        gameLoad.OnAccountsFoundForDevice += (sender, e) => Step("Accounts found for this device: the player picks one");
        gameLoad.OnGameVersionInvalid += (sender, e) => Step("This build is below the server's minimum version");
        gameLoad.OnGetPlatformSettingsError += (sender, e) => Step("Platform settings error");
        GameManager gameManager = null;
        // Scenes are callbacks. Loading LoginScene starts the load sequence. Loading MainScene
        // builds a GameManager and stores it in gameManager, which the waits below test.
        SceneManager.RegisterScene("LoginScene", () => gameLoad.StartGameLoadSequence());
        SceneManager.RegisterScene("MainScene", () => gameManager = GameInstaller.BuildMainScene(container));

        Step("Login scene: load sequence");
        SceneManager.LoadScene("LoginScene");
        var world = container.Resolve<WorldManager>();
        var inventory = container.Resolve<InventoryManager>();
        // The main scene counts as running only once GameManager exists and the loading screen is
        // hidden. RunUntil returns false if that does not happen within 60.
        if (!HostLoop.RunUntil(() => gameManager != null && !container.Resolve<CatCafe.UI.LoadingScreenUI>().IsShowing, 60f))
        {
            Step("The main scene did not finish starting");
            server.Stop();
            return 1;
        }
        // This prints the client's HC next to the server's stored hc for the same account, so any
        // mismatch shows.
        Step($"Main scene running: account {container.Resolve<PlayerAccountManager>().AccountID}, " +
             $"SC {inventory.GetCurrency(Currency.SC)}, HC {inventory.GetCurrency(Currency.HC)} " +
             $"(the server's HC balance: {server.GetAccount(container.Resolve<PlayerAccountManager>().AccountID).hc})");
        var cache = new UPlatform.ReturnedDataSerialiser(true);
        // This reads the cached login reply back and checks that it contains the account ID. It
        // also prints the length of the cached user data.
        Step("Cached replies read back: login names this account: " +
             cache.Deserialise(UPlatform.Constants.CacheFileNames["LOGIN_DATA"]).Contains(container.Resolve<PlayerAccountManager>().AccountID) +
             ", user data holds " + cache.Deserialise(UPlatform.Constants.CacheFileNames["USER_DATA"]).Length + " characters");
        HostLoop.RunSeconds(5f);

        Step("Downloaded string FIRST_TIME_TITLE: " + container.Resolve<CatCafe.Managers.LocalizationManager>().GetString("FIRST_TIME_TITLE"));
        Step("Pause and resume");
        // Pause and resume each get a second of ticks, so pause handlers run and time passes in
        // between.
        HostLoop.SendApplicationPause(true);
        HostLoop.RunSeconds(1f);
        HostLoop.SendApplicationPause(false);
        HostLoop.RunSeconds(1f);

        Step("Share incentive");
        var shareIncentive = container.Resolve<ShareIncentiveManager>();
        // The incentive is forced on so that GiveSnapshotIncentive has a reward to pay. The step
        // after it prints SC and whether the incentive is still active.
        shareIncentive.ForceIncentivisedShareRewardActive();
        Step($"Active: {shareIncentive.IsSharingIncentiveActive()}, reward {shareIncentive.GetIncentivisedShareReward()} SC");
        shareIncentive.GiveSnapshotIncentive();
        Step($"SC now {inventory.GetCurrency(Currency.SC)}, incentive active: {shareIncentive.IsSharingIncentiveActive()}");

        Step("Share an image");
        string image = Path.Combine(dataPath, "snapshot.png");
        File.WriteAllBytes(image, new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        // The player logs in to both networks; Instagram's calls are the device's own and not made here.
        Facebook.Unity.FB.LogInWithPublishPermissions();
        TwitterKit.Unity.Twitter.LogIn(session => { }, error => { });
        // Each platform gets the same image, and its callback prints that platform's result and
        // message.
        foreach (SharePlatform platform in new[] { SharePlatform.Facebook, SharePlatform.Twitter, (SharePlatform)7 })
            ShareProvider.ShareLocalImage(platform, image, "snapshot.png", "My cat cafe", "#catcafe",
                (result, message) => Step($"{platform}: {result} {message}"));
        // Two frames give the share callbacks a chance to run before the next step.
        HostLoop.RunFrames(2);

        Step("Customer note");
        // A served customer leaves a note in the cafe: a collectible whose note the player opens.
        var left = container.Resolve<CollectibleManager>().CreateCollectible(Currency.Hearts, 25, Vector3.zero, false, false).CollectibleInstance;
        // CatID is the first owned cat's item ID, or null when the world has no cats.
        left.CatID = world.WorldInstance.Cats.Count > 0 ? world.WorldInstance.Cats[0].ItemID : null;
        left.CustomerName = "Ada";
        // The factory runs DeliveryUIInstaller.BuildNote, which builds a fresh note tree for this
        // collectible.
        var note = container.Resolve<CustomerNote.Factory>().Create(left);
        // Two frames let the new note's Unity lifecycle run before SetupNote.
        HostLoop.RunFrames(2);
        note.SetupNote(true);
        // The hearts balance is taken before collecting, so the step below shows the change.
        long heartsBefore = inventory.GetCurrency(Currency.Hearts);
        note.DoCollectionAnimation(left);
        HostLoop.RunSeconds(6f);
        // Unity's overloaded equality makes note == null true once the note's object has been
        // destroyed.
        Step($"Note collected: hearts {heartsBefore} -> {inventory.GetCurrency(Currency.Hearts)}, note gone: {note == null}");

        Step("Delivery buttons");
        var deliveries = container.Resolve<DeliveryManager>();
        var slot = container.InstantiateComponent<DeliverySlot>(new GameObject("DeliverySlot"));
        var collect = new GameObject("CollectButton").AddComponent<DeliveryCollectButton>();
        collect.transform.SetParent(new GameObject("Frame").transform);
        // The button ends up two levels below the slot: slot, then Frame, then CollectButton.
        collect.transform.parent.SetParent(slot.transform);
        HostLoop.RunFrames(1);
        int waiting = deliveries.FreeDeliveries.Count;
        // The button is tapped only when a free delivery is waiting, and the count is printed
        // before and after.
        if (waiting > 0) collect.TapDeliveryCollectButton();
        Step($"Free deliveries waiting (one arrives every few hours): {waiting} -> {deliveries.FreeDeliveries.Count}");
        var fastForward = container.InstantiateComponent<DeliveryRewardFastForwardButtron>(new GameObject("FastForward"));
        var rewards = container.Resolve<DeliveryRewardContainer>();
        // The pointer goes down at y 300 and is dragged to y 250, 50 units down. The card angle is
        // printed after the drag.
        fastForward.OnPointerDown(new PointerEventData(null) { position = new Vector2(0f, 300f) });
        fastForward.OnDrag(new PointerEventData(null) { position = new Vector2(0f, 250f) });
        Step($"Dragged: card angle {rewards.CardAngle}");
        fastForward.OnPointerUp(new PointerEventData(null) { position = new Vector2(0f, 250f) });
        // A pointer down at the default position followed by FastForwardRewardCard acts as a tap
        // on the button.
        fastForward.OnPointerDown(new PointerEventData(null));
        fastForward.FastForwardRewardCard();
        Step($"Tapped: fast forward {rewards.FastForwardCard}");

        Step("Buy an HC pack (the store stand-in answers unpaid)");
        var store = container.Resolve<StorefrontManager>();
        Step($"Price: {container.Resolve<UPlatform.IAPManager>().getLocalisedPriceString("hc_pack_small")}");
        store.Purchase("hc_pack_small");
        HostLoop.RunSeconds(1f);
        // LastPurchaseError and the HC balance together show how the purchase ended.
        Step($"Purchase error: {store.LastPurchaseError}, HC {inventory.GetCurrency(Currency.HC)}");

        Step("Log out");
        // The account information is captured before logout, because recovery needs it afterwards.
        var account = container.Resolve<PlayerAccountManager>().AccountInformation;
        // The game is saved before the logout begins.
        gameManager.SaveFromLogout();
        gameLoad.Logout();
        // Clearing gameManager makes the wait after recovery wait for a newly built main scene,
        // not the old one.
        gameManager = null;
        HostLoop.RunSeconds(3f);
        Step($"Active scene: {SceneManager.GetActiveScene().name}");

        Step("Recover the account by its ID");
        gameLoad.RecoverAccount(account);
        // This wait's result is not checked; the step below prints the active scene either way.
        HostLoop.RunUntil(() => gameManager != null, 60f);
        HostLoop.RunSeconds(3f);
        Step($"Active scene: {SceneManager.GetActiveScene().name}, SC {inventory.GetCurrency(Currency.SC)}");

        Step("Back button");
        // Escape acts as the back button. After one frame the step reads whether Application
        // recorded a quit.
        Input.PressKey(KeyCode.Escape);
        HostLoop.RunFrames(1);
        Step($"Quit: {Application.HasQuit}");
        // A final pause is sent before the server stops.
        HostLoop.SendApplicationPause(true);
        server.Stop();
        return 0;
    }

    /// <summary>
    /// Every step line starts with "== " so it stands out from the Debug.Log output.
    /// </summary>
    static void Step(string text) => Console.WriteLine("== " + text);
}
