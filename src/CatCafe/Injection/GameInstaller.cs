/*
 * The game's start: binds every manager, the settings, the factories, the game server's client
 * and the stores, and builds the main scene's GameManager through the container. The host hands
 * in its GlobalSettings, or the defaults are used.
 */
namespace CatCafe.Injection
{
    using CatCafe.Data;
    using CatCafe.Instances;
    using CatCafe.Managers;
    using CatCafe.UI;
    using CatCafe.UI.ModalDialogue;
    using CatCafe.UIControllers;
    using Talbefen.Extensions.Managers;
    using Talbefen.Extensions.Social;
    using UnityEngine;
    using UPlatform;
    using Zenject;

    /// <summary>
    /// The host calls InstallBindings once at startup, and it calls BuildMainScene from its
    /// MainScene callback.
    /// </summary>
    public class GameInstaller : MonoInstaller
    {
        /// <summary>
        /// The host can change Settings' fields before InstallBindings. Binding the object itself
        /// means every resolve gets this same instance.
        /// </summary>
        public GlobalSettings Settings = new GlobalSettings();

        public override void InstallBindings()
        {
            Container.Bind<GlobalSettings>().FromInstance(Settings).AsSingle();
            // The URL is read when the client is first resolved, not when it is bound. AsSingle
            // keeps a single client.
            Container.Bind<PlatformServer<WorldInstance, CatCafePublicData>>().FromMethod(c => new PlatformServer<WorldInstance, CatCafePublicData>(Settings.PlatformServerUrl)).AsSingle();
            // IPlatformServer resolves to the same PlatformServer instance, so code using either
            // type shares one client.
            Container.Bind<IPlatformServer>().FromMethod(c => c.Resolve<PlatformServer<WorldInstance, CatCafePublicData>>()).AsSingle();
            // These managers are components, so each is created on its own new GameObject.
            Container.Bind<IAPManager>().FromNewComponentOnNewGameObject().AsSingle();
            Container.Bind<StorefrontManager>().AsSingle();
            // ITalbefenStorefront resolves to the single StorefrontManager, so both types see the
            // same purchase state.
            Container.Bind<ITalbefenStorefront>().FromMethod(c => c.Resolve<StorefrontManager>()).AsSingle();
            Container.Bind<PersistenceManager>().FromNewComponentOnNewGameObject().AsSingle();

            // AsSingle creates each manager on its first resolve and returns that instance every
            // time after, which is why the host can resolve them repeatedly.
            Container.Bind<DataManager>().AsSingle();
            Container.Bind<DLCManager>().AsSingle();
            Container.Bind<WorldManager>().AsSingle();
            Container.Bind<InventoryManager>().AsSingle();
            Container.Bind<TimeManager>().AsSingle();
            Container.Bind<LoginManager>().AsSingle();
            Container.Bind<PlayerAccountManager>().AsSingle();
            Container.Bind<PlatformSettingsManager>().AsSingle();
            Container.Bind<AnalyticsManager>().AsSingle();
            Container.Bind<GameLoadManager>().AsSingle();
            Container.Bind<CatManager>().AsSingle();
            Container.Bind<CustomerManager>().AsSingle();
            Container.Bind<FurnitureManager>().AsSingle();
            Container.Bind<InteractionManager>().AsSingle();
            Container.Bind<DeliveryManager>().AsSingle();
            Container.Bind<ExpansionManager>().AsSingle();
            Container.Bind<MinigameManager>().AsSingle();
            Container.Bind<NavigationManager>().AsSingle();
            Container.Bind<PushNotificationManager>().AsSingle();
            Container.Bind<CollectibleManager>().AsSingle();
            Container.Bind<StartableManager>().AsSingle();
            Container.Bind<AudioManager>().AsSingle();
            Container.Bind<InputBlockerManager>().AsSingle();
            Container.Bind<StatisticsManager>().AsSingle();
            Container.Bind<GoalManager>().AsSingle();
            Container.Bind<ShopManager>().AsSingle();
            Container.Bind<GamePauseManager>().AsSingle();
            Container.Bind<FacebookManager>().AsSingle();
            Container.Bind<EnvironmentCustomisationManager>().AsSingle();
            Container.Bind<MiniInteractionManager>().AsSingle();
            Container.Bind<ModalDialogueController>().AsSingle();
            Container.Bind<UIManager>().AsSingle();
            Container.Bind<ItemSelectionScrollViewManager>().AsSingle();
            Container.Bind<BackButtonManager>().AsSingle();
            Container.Bind<SupportManager>().AsSingle();
            Container.Bind<VideoPlayer>().AsSingle();
            Container.Bind<MailboxManager>().AsSingle();
            Container.Bind<LoadingScreenUI>().AsSingle();
            Container.Bind<AssetBundleManager>().AsSingle();
            Container.Bind<ResourceManager>().AsSingle();
            Container.Bind<ShareIncentiveManager>().AsSingle();
            // Each Create on this factory makes a new ShareProviderFacebook.
            Container.BindFactory<ShareProviderFacebook, ShareProviderFacebook.Factory>();

            // LocalizationManager, the menu bar, DeliveryRewardContainer and CustomerNote.Factory
            // are bound there, in this same container.
            DeliveryUIInstaller.InstallBindings(Container);
        }

        /// <summary>
        /// The main scene's objects: the GameObject holding GameManager, injected before its Start.
        /// </summary>
        public static GameManager BuildMainScene(DiContainer container)
        {
            // Every call makes a new GameObject, so loading the main scene again after recovery
            // builds a second GameManager.
            return container.InstantiateComponent<GameManager>(new GameObject("GameManager"));
        }
    }
}
