/*
 * Brings the main scene to life after login. Start loads the save first when SaveLocally is set
 * and otherwise starts directly. DoStartUp goes back to the login scene if no account is set,
 * picks a graphics mode on first run and launches the DeferStartup coroutine. DeferStartup builds
 * the world in a fixed order, yielding frames and forcing garbage collection between heavy steps.
 * It then starts the startable managers, the goal and shop reset loops, the mail loop for
 * server-backed games and the save loop, and finally hides the loading screen. Lifecycle callbacks
 * forward pause and resume to GamePauseManager, and the back button can send the app to the
 * background or quit.
 */
using System;
using System.Collections;
using System.Linq;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Injection;
using CatCafe.Instances;
using CatCafe.UI;
using CatCafe.UIControllers;
using CatCafe.UI.ModalDialogue;
using Talbefen.Extensions.Managers;
using UnityEngine;
using Zenject;
using UPlatform.API;

namespace CatCafe.Managers
{
    /// <summary>
    /// This manager initialises the game.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the Inject method. DeferStartup, the loops and the lifecycle callbacks all read
        /// these.
        /// </summary>
        private DataManager _dataManager;
        private WorldManager _worldManager;
        private CatManager _catManager;
        private CustomerManager _customerManager;
        private FurnitureManager _furnitureManager;
        private InteractionManager _interactionManager;
        private DeliveryManager _deliveryManager;
        private TimeManager _timeManager;
        private ExpansionManager _expansionManager;
        private MinigameManager _minigameManager;
        private NavigationManager _navigationManager;
        private PushNotificationManager _pushNotificationManager;
        private CollectibleManager _collectibleManager;
        private StartableManager _startableManager;
        private AudioManager _audioManager;        
        private InputBlockerManager _inputBlockerManager;
        private StatisticsManager _statsManager;
        private PlayerAccountManager _playerAccountManager;
        private GoalManager _goalManager;
        private ShopManager _shopManager;
        private UIManager _uiManager;
        private ItemSelectionScrollViewManager _scrollViewManager;
        private BackButtonManager _backButtonManager;
        private SupportManager _supportManager;
        private VideoPlayer _videoPlayer;
        private AnalyticsManager _analyticsManager;
        private ResourceManager _resourceManager;
        private GamePauseManager _gamePauseManager;
        private EnvironmentCustomisationManager _environmentCustomisationManager;
        private MiniInteractionManager _miniInteractionManager;
        private InventoryManager _inventoryManager;
        private ModalDialogueController _modalDialogueController;
        private PersistenceManager _persistenceManager;
        private GlobalSettings _globalSettings;
        private MailboxManager _mailboxManager;
        private LoadingScreenUI _loadingScreenUI;
        private DLCManager _dlcManager;
        private AssetBundleManager _assetBundleManager;
        private UPlatform.PlatformServer<WorldInstance, CatCafePublicData> _platformServer;

        /// <summary>
        /// The container injects this component before Unity calls Start, so every field is set
        /// before startup reads it. It also turns off multi-touch and caps the frame rate at 30 for
        /// the whole app.
        /// </summary>
        [Inject]
        private void Initialize(DataManager dataManager,
                                WorldManager worldManager,
                                CatManager catManager,
                                CustomerManager customerManager,
                                FurnitureManager furnitureManager,
                                InteractionManager interactionManager,
                                DeliveryManager deliveryManager,
                                TimeManager timeManager,
                                ExpansionManager expansionManager,
                                MinigameManager minigameManager,
                                NavigationManager navigationManager,
                                PushNotificationManager pushNotificationManager,
                                CollectibleManager collectibleManager,
                                StartableManager startableManager,
                                AudioManager audioManager,
                                InputBlockerManager inputBlockerManager,
                                PlayerAccountManager playerAccountManager,
                                StatisticsManager statsManager,
                                GoalManager goalManager,
                                GamePauseManager gamePauseManager,
                                EnvironmentCustomisationManager environmentCustomisationManager,
                                MiniInteractionManager miniInteractionManager,
                                InventoryManager inventoryManager,
                                ModalDialogueController modalDialogueController,
                                PersistenceManager persistenceManager,
                                GlobalSettings globalSettings,
                                ShopManager shopManager,
                                UIManager uiManager,
                                ItemSelectionScrollViewManager scrollViewManager,
                                BackButtonManager backButtonManager,
                                SupportManager supportManager,
                                VideoPlayer videoPlayer,
                                AnalyticsManager analyticsManager,
                                MailboxManager mailboxManager,
                                LoadingScreenUI loadingScreenUI,
                                AssetBundleManager assetBundleManager,
                                ResourceManager resourceManager,
                                DLCManager dlcManager,
                                UPlatform.PlatformServer<WorldInstance, CatCafePublicData> platformServer)
        {
            _dataManager = dataManager;
            _worldManager = worldManager;
            _catManager = catManager;
            _customerManager = customerManager;
            _furnitureManager = furnitureManager;
            _interactionManager = interactionManager;
            _deliveryManager = deliveryManager;
            _timeManager = timeManager;
            _expansionManager = expansionManager;
            _minigameManager = minigameManager;
            _navigationManager = navigationManager;
            _pushNotificationManager = pushNotificationManager;
            _collectibleManager = collectibleManager;
            _startableManager = startableManager;
            _audioManager = audioManager;
            _inputBlockerManager = inputBlockerManager;
            _statsManager = statsManager;
            _playerAccountManager = playerAccountManager;
            _goalManager = goalManager;
            _gamePauseManager = gamePauseManager;
            _environmentCustomisationManager = environmentCustomisationManager;
            _miniInteractionManager = miniInteractionManager;
            _inventoryManager = inventoryManager;
            _modalDialogueController = modalDialogueController;
            _persistenceManager = persistenceManager;
            _globalSettings = globalSettings;
            _shopManager = shopManager;
            _uiManager = uiManager;
            _scrollViewManager = scrollViewManager;
            _backButtonManager = backButtonManager;
            _supportManager = supportManager;
            _videoPlayer = videoPlayer;
            _analyticsManager = analyticsManager;
            _mailboxManager = mailboxManager;
            _loadingScreenUI = loadingScreenUI;
            _assetBundleManager = assetBundleManager;
            _resourceManager = resourceManager;
            _platformServer = platformServer;

            Input.multiTouchEnabled = false;
            Application.targetFrameRate = 30;
        }

        /// <summary>
        /// This function does all of the game startup from a saved user (either new or existing).
        /// </summary>
        private void Start()
        {
            // First we load the game.
            if (_globalSettings.SaveLocally)
            {
                // With local saves the world is read from disk first and DoStartUp runs as the
                // load callback. Otherwise DoStartUp uses what is already loaded, such as the save
                // that GameLoadManager loaded after login.
                _persistenceManager.LoadGame(DoStartUp);
            }
            else
            {
                DoStartUp();
            }

            // Escape in Update triggers the back-button manager, which can reach this QUIT action;
            // QuitGame reports it as handled.
            _backButtonManager.AddBackButtonAction("QUIT", QuitGame, BackButtonMethodIndex.High);
        }

        private void OnDestroy()
        {
            // The save loop is stopped before cached assets are unloaded. DeferStartup starts it
            // only at its very end.
            _persistenceManager.StopSaveLoop();

            UnloadResources();
        }

        /// <summary>
        /// Update is called once per frame
        /// </summary>
        private void Update()
        {
            // Unity maps the Android hardware back button to Escape, so both go through the same
            // back-button manager.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                _backButtonManager.TriggerBackButton();
            }
        }

        private void DoStartUp()
        {
            // Without account information the scene cannot start. It loads the login scene
            // synchronously by name and skips both the coroutine and the graphics setup.
            if(_playerAccountManager.AccountInformation == null)
            {
                Debug.LogWarningFormat("UserID not set when loading game, returning to Login Scene");
                UnityEngine.SceneManagement.SceneManager.LoadScene("LoginScene");
                return;
            }

            _analyticsManager.LogAnalytic(TrackedEvent.LoadGameScene);

            StartCoroutine(DeferStartup());

            // The graphics mode is chosen only once; after the key is written, later launches skip
            // this block and keep the stored value.
            if (!PlayerPrefs.HasKey("LowGraphicsMode"))
            {
                //cache the playerPref to check for no playerpref
                //save a graphic mode to declare a playerpref

                bool shouldUseLowGraphics = false;

                Debug.Log(SystemInfo.systemMemorySize);

                // systemMemorySize is in megabytes. A device reporting 3072 gets low graphics
                // (stored as 1), one reporting 4096 gets normal graphics (stored as 0), and
                // exactly 4000 counts as enough.
                if (SystemInfo.systemMemorySize < 4000)
                {
                    Debug.Log("MemoryIsToLow");
                    Debug.Log("FirstTimePlaying, SetHighraphicsMode off");

                    shouldUseLowGraphics = true;
                }
                else
                {
                    Debug.Log("MemoryIsFine");
                    Debug.Log("FirstTimePlaying, SetHighraphicsMode on");

                    shouldUseLowGraphics = false;
                }

                PlayerPrefs.SetInt("LowGraphicsMode", shouldUseLowGraphics ? 1 : 0);
                // Written to disk immediately rather than waiting for Unity to flush prefs.
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// This coroutine initialises the game.
        /// </summary>
        private IEnumerator DeferStartup()
        {
            // Setup the available audio sources in the game
            _audioManager.Setup();

            // Load all data blobs from disk
            _dataManager.LoadDataBlobs();

            // Wait a frame for the startup screen to be presented before doing heavy work.
            yield return null;

            // Register the bundle manifest so requests can be made for asset bundles
            yield return _assetBundleManager.RegisterBundleManifestFromStreamingAssets(false, null, false);

            // Full collections follow the heavy steps, so each step's temporary garbage is freed
            // before the next step allocates.
            System.GC.Collect();

            // Cache sprite atlases now at the start of the game.
            yield return _resourceManager.CacheSpriteAtlases();

            System.GC.Collect();

            // Set up each minigame
            _minigameManager.InitializeMinigameStates();

            // Wait a frame
            yield return null;

            // Go through all Furniture and check for any new additions
            _furnitureManager.CheckForNewFurniture();

            // Wait a frame
            yield return null;

            // Determine bounds of map based on how many areas the user has unlocked
            _expansionManager.UpdateBoundsFromUnlockedAreas();

            // Wait a frame
            yield return null;

            // Create the navigation grid
            _navigationManager.RebuildNavigationGrid();

            System.GC.Collect();

            // Wait a frame.
            yield return null;

            // Create all loaded furniture instances
            _furnitureManager.CreateLoadedFurnitureInstancesInWorld();

            System.GC.Collect();

            // Wait a frame.
            yield return null;

            // Create all loaded cat instances we loaded from disk
            _catManager.CreateLoadedCatInstancesInWorld();

            System.GC.Collect();

            // Wait a frame
            yield return null;

            // Wait for customers to be loaded and moved into the serving area.
            yield return StartCoroutine(_customerManager.CreateLoadedCustomerInstancesInWorld());

            System.GC.Collect();
            
            // Set up the interactions between Cat and their Furniture
            _interactionManager.InitializeLoadedCatInteractionInstances();

            // Wait a frame
            yield return null;

            // Initialise all collectibles with the container management event
            _collectibleManager.InitializeLoadedCollectibleInstances();

            // Wait a frame
            yield return null;

            // A video is requested up front when any delivery path could use one: free deliveries
            // exist, a delivery that can be hurried by video is running, or a free video delivery
            // is ready.
            if (_deliveryManager.FreeDeliveries.Any() || _deliveryManager.IsVideoHurryableDeliveryRunning() || _deliveryManager.IsReadyForFreeVideoDelivery())
            {
                _videoPlayer.RequestVideo();
            }

            // Create and customise if they exist
            _environmentCustomisationManager.LoadCustomisations();
            
            // Set up the statistics for the game.
            _statsManager.SetupEventLists();

            // Configure the goals
            _goalManager.Setup();

            // True only while fewer baskets than First20MinBasketNumber have been started and the
            // save did not exist before baskets were counted. Example: with a threshold of 5 and 3
            // baskets counted on a newer save, it is true; a save flagged as older gives false
            // whatever the count.
            var sendFirstGame = _worldManager.GetEventCount(TrackedEvent.StartBasket) < _dataManager.MiscConfigData.First20MinBasketNumber && !_worldManager.WorldInstance.SaveExistedBeforeBasketsCounted;
            
            // Setup push notifications
            _pushNotificationManager.Setup(sendFirstGame);

            // Player logged in
            _supportManager.LoginPlayer(_playerAccountManager.AccountID);

            // Determine if the player is eligible for any minigames
            _minigameManager.CheckIfPlayerEligibleForMinigames();

            // Check if a custom new game exists for this user
            if (_worldManager.WorldInstance.IsNewSave)
            {
                // Give furniture to player for furniture unlocked at lower levels.
                _furnitureManager.GiveNewGameFurniture();

                // Initialize inventory with upgrades the player gets with their new cat.
                _worldManager.InitializeInventory(_dataManager.CatUpgradeItemDB.Items);

                // New saves start the free-delivery tracker from TimeManager's current time.
                _worldManager.WorldInstance.FreeDeliveryTrackerInstance.LastDeliveryArrivedTime = _timeManager.GetTime();
            }

            if(_worldManager.WorldInstance.ShouldGiveWallCustomisations)
            {
                // Cleared before the grant, so this block runs once for a world that has the flag
                // set.
                _worldManager.WorldInstance.ShouldGiveWallCustomisations = false;
                _furnitureManager.GiveNewGameFurniture(true);
            }

            // Ensure that the start time is configured
            _timeManager.InitialiseGameStartTime();

            // Runs once per inventory because the flag is set before the request is sent. The
            // callback records the server's transaction id as the last HC transaction.
            if (!_worldManager.GetInventory().HCHasBeenBalancedToServer)
            {
                _worldManager.GetInventory().HCHasBeenBalancedToServer = true;

                // We missed adding this call in earlier releases, so we send it now to the server
                _platformServer.InitialiseHCBalance("GameStart", (int) _inventoryManager.GetCurrency(Currency.HC), data =>
                {
                    _worldManager.GetInventory().LastHCTransaction = (int) data.hc_transaction_id;
                });
            }

            // Check if any cats should be moved to ready for deployment.
            _inventoryManager.CheckForUnlockedCats();

            // Wait a frame.
            yield return null;

            // Determine how many free deliveries the player should have
            _deliveryManager.DeliveryInitialization();

            // Wait a frame.
            yield return null;

            // Finally, we start up all of the managers that implement StartableManager.
            _startableManager.GameStarted();

            // Mark all customers ready when first entering game. This should come after the start function calls.
            _customerManager.CheckAllCustomersShouldBeInGame(true);

            // Re-evaluate whether the notification bubble should be active.
            _catManager.OnCatUpgradeStatusChanged(_catManager.CatsAreAvailableForUpgrade());

            // Determine if the player is eligible for daily mini interactions
            _miniInteractionManager.CheckIfPlayerEligibleForMiniInteractions(_inventoryManager.GetPlayerLevel());

            // Determine if the player is a new save and add the first time playing modal dialogue
            if (_worldManager.WorldInstance.IsNewSave)
            {
                _modalDialogueController.AddModalDialogueToQueue(new FirstTimePlayingDialogueBase("FIRST_TIME_TITLE", null, false, ModalDialogueType.FirstTimeNotification, null, "FIRST_TIME_DESCRIPTION1", "FIRST_TIME_DESCRIPTION2"));
            }

            //Trigger standard arrival function upon startup if unique customer arrived timer is zero
            var scheduleInstance = _worldManager.GetScheduleInstance();
            // MinValue is what an unset DateTime holds. A schedule that never recorded a unique
            // customer arrival starts counting from the current game time instead.
            if (scheduleInstance.LastUniqueCustomerArrivalTime == DateTime.MinValue)
            {
                scheduleInstance.LastUniqueCustomerArrivalTime = _timeManager.GetTime();
            }

            yield return null;

            // Start up any remaining coroutines.
            StartCoroutine(GoalLoopCoroutine());
            // These loops, and the mail loop below, run as coroutines of this component, so Unity
            // stops them when the GameManager is destroyed.
            StartCoroutine(ShopLoopCoroutine());

            if (!_globalSettings.SaveLocally)
            {
                // Mail is checked only for server-backed games, never when saves are local.
                StartCoroutine(CheckMailboxCoroutine());
            }

            // Start waiting customers in viewable area if lv > 5.
            if (_inventoryManager.GetPlayerLevel() > 5)
            {
                // Set the players by default (when UI not in stall viewing mode)
                _customerManager.SetWaitingCustomerPosition(true);
                // The waiting area is fully populated before IsNewSave is cleared and customer
                // arrival is switched on.
                yield return StartCoroutine(_customerManager.PopulateWaitingArea(true));
            }
            
            // Cleared only after every IsNewSave branch above has run, so the new-game grants and
            // the first-time dialogue all see it set.
            _worldManager.WorldInstance.IsNewSave = false;
            _customerManager.CheckForCustomerArrival = true;

            _uiManager.SetManagers(_scrollViewManager);
            _uiManager.ResizeCanvases();

            // Periodic saving starts only once the world is fully built; OnDestroy stops it.
            _persistenceManager.StartSaveLoop();

            _analyticsManager.LogAnalytic(TrackedEvent.PostLoadGameScene);

            System.GC.Collect();
            // The loading screen stays up for one more second after setup, then ForceLoadingScreen
            // is cleared before Hide is called.
            yield return new WaitForSeconds(1f);
            _loadingScreenUI.ForceLoadingScreen = false;
            _loadingScreenUI.Hide(true);
            yield return null;
            
        }

        /// <summary>
        /// Coroutine to wait and check for mail
        /// </summary>
        private IEnumerator CheckMailboxCoroutine()
        {
            // Wait 2 seconds to ensure enough time has passed
            yield return new WaitForSeconds(2f);
            // Never end mailboxloopcycle as user should read every delivery
            // No rate limiting as no action taken if no messages
            while (true)
            {
                // Check for mail
                _mailboxManager.CheckForMail();
                // Don't check too often
                yield return new WaitForSeconds(_globalSettings.CheckMailFrequency);
            }
        }

        /// <summary>
        /// A loop to periodically check for resetting goals when they're past their daily limit.
        /// </summary>
        private IEnumerator GoalLoopCoroutine()
        {
            // Checks every two seconds for as long as this component lives. Goals are fetched
            // again only when the daily reset check returns true.
            while (true)
            {
                yield return new WaitForSeconds(2f);

                // If at least one goal is set and completed today, get new goals.
                if (_goalManager.CheckGoalsDailyReset())
                    _goalManager.GetNewGoals(false);
            }
        }

        /// <summary>
        /// A loop to periodically check for resetting shop offers when they're past their daily limit.
        /// </summary>
        private IEnumerator ShopLoopCoroutine()
        {
            // Same two-second cycle as the goal loop, applied to shop offers.
            while (true)
            {
                yield return new WaitForSeconds(2f);

                if (_shopManager.CheckShopDailyReset())
                    _shopManager.GetNewItems();
            }
        }

        /// <summary>
        /// Public save entry point; unlike the pause path, it saves without checking IsGameStarted.
        /// </summary>
        public void SaveFromLogout()
        {
            _persistenceManager.SaveGame();
        }

        #region System Callbacks
        /// <summary>
        /// Called from application lifecycle.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            // On pause, the loading screen is shown, any furniture drag is cancelled and pause
            // listeners are told. Saving and currency analytics follow only when IsGameStarted
            // reports true.
            if (pauseStatus)
            {
                _loadingScreenUI.Show(false, false);
                _furnitureManager.ResetDraggingFurniture();
                _gamePauseManager.TriggerOnGamePaused();

                if (_startableManager.IsGameStarted())
                {
                    _persistenceManager.SaveGame();
                    _analyticsManager.UpdateAllCurrencies();
                }
            }
            else
            {
                // The resume event is raised before the loading screen is hidden, so resume
                // listeners run while it is still shown.
                _gamePauseManager.TriggerOnGameResumed();
                _loadingScreenUI.Hide(true);
            }
        }
        #endregion

        #region Quit
        /// <summary>
        /// Called to quit game.
        /// </summary>
        private bool QuitGame()
        {
            _supportManager.NotifyQuit();
           
            // On Android, Unity's current activity is moved to the background instead of ending
            // the process. Other platforms call Application.Quit, which does nothing in the
            // editor.
            if (Application.platform == RuntimePlatform.Android)
            {
                using (AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                using (AndroidJavaObject activity = activityClass.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    activity.Call<bool>("moveTaskToBack", true);
                }
            }
            else
            {
                Application.Quit();
            }

            // Always reports the back-button action as handled.
            return true;
        }
        #endregion

        #region Unload
        private void UnloadResources()
        {
            _resourceManager.UnloadCachedAssets();
        }
        #endregion
    }
}
