/*
 * Drives startup in the login scene as a chain of callbacks. StartGameLoadSequence fetches server
 * settings, and HandleGetSettings parses and stores them. The build number is then checked against
 * the minimum and recommended versions before extra content is downloaded. Next the player is
 * logged in from the locally stored account, or the device's registered accounts are queried and a
 * new account is made when there are none. Login leads to loading the save and storing the account
 * locally, then either loading the main scene at once or waiting for privacy consent through an
 * action carried in event args. Each stage raises an event so UI can show progress, and a failed
 * stage stops the chain.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Events;
using CatCafe.Instances;
using Talbefen.Extensions.Managers;
using UnityEngine;
using Zenject;
using UPlatform;
using UPlatform.API;

namespace CatCafe.Managers
{
    /// <summary>
    /// Has no base type and receives its services only through the Inject method, so the container
    /// must create it before any public method is called.
    /// </summary>
    public class GameLoadManager
    {
        /// <summary>
        /// Name of the main scene, this is used when loading to the main scene.
        /// </summary>
        private const string MAIN_SCENE_NAME = "MainScene";
        /// <summary>
        /// Name of the login scene, this scene is loaded initially.
        /// </summary>
        private const string LOGIN_SCENE_NAME = "LoginScene";

        /// <summary>
        /// This is the async operation that is being used to load the main scene. If this is null, the main scene is not loading.
        /// </summary>
        private AsyncOperation _gameSceneLoad;
        /// <summary>
        /// This is the async operation that is being used to load the login scene. If this is null, the login scene is not loading.
        /// </summary>
        private AsyncOperation _loginSceneLoad;

        /// <summary>
        /// This event is fired when the game load sequence begins.
        /// </summary>
        public event EventHandler OnGameLoadStarted;
        /// <summary>
        /// This event is fired when the game is downloading platform settings from the server.
        /// </summary>
        public event EventHandler OnDownloadingPlatformSettings;
        /// <summary>
        /// This event is fired when the game is logging the user in.
        /// </summary>
        public event EventHandler OnLoggingIn;
        /// <summary>
        /// This event is fired when the game is downloading any DLC from the server.
        /// </summary>
        public event EventHandler OnDownloadingDLC;
        /// <summary>
        /// This event is fired when the all DLC downloads are completed.
        /// </summary>
        public event EventHandler OnDownloadingDLCComplete;
        /// <summary>
        /// This event is fired when the game is retrieving the accounts registered to this device.
        /// </summary>
        public event EventHandler OnRetrievingAccountsForDevice;
        /// <summary>
        /// This event is fired when the game is downloading the game data from the server.
        /// </summary>
        public event EventHandler OnGameDataDownloading;
        /// <summary>
        /// This event is fired when the game is validating the game data from the server.
        /// </summary>
        public event EventHandler OnValidatingGameData;
        /// <summary>
        /// This event is fired when the game has finished loading all resources and is now loading the main scene.
        /// </summary>
        public event EventHandler OnGameSceneLoading;
        /// <summary>
        /// This event is fired when the build number on the device is lower than the minimum version number.
        /// </summary>
        public event EventHandler OnGameVersionInvalid;
        /// <summary>
        /// This event is fired when the build number on the device is lower than the recommended version number.
        /// </summary>
        public event EventHandler OnGameVersionBehind;
        /// <summary>
        /// This event is fired when the user requires GDPR confirmation.
        /// </summary>
        public event EventHandler<GDPRAcceptanceRequiredEventArgs> OnGDPRAcceptanceRequired;
        /// <summary>
        /// This event is fired when there is an error retrieving the platform settings.
        /// </summary>
        public event EventHandler<PlatformSettingsErrorEventArgs> OnGetPlatformSettingsError;
        /// <summary>
        /// This event is fired when there is a user account already assigned to the device.
        /// </summary>
        public event EventHandler OnAccountsFoundForDevice;
        /// <summary>
        /// How far along the load operation is to loading the main scene.
        /// </summary>
        public float GameSceneLoadProgress => _gameSceneLoad == null ? 0f : _gameSceneLoad.progress;
        /// <summary>
        /// How far along the load operation is to loading the login scene.
        /// </summary>
        public float LoginSceneLoadProgress => _loginSceneLoad == null ? 0f : _loginSceneLoad.progress;
        /// <summary>
        /// Whether the main scene is loading.
        /// </summary>
        public bool GameSceneLoading => _gameSceneLoad != null;

        /// <summary>
        /// Filled once by Initialize. Every step of the load chain reads these, so none of them
        /// works until injection has run.
        /// </summary>
        private PlatformServer<WorldInstance, CatCafePublicData> _platformServer;
        private DLCManager _dlcManager;
        private Injection.GlobalSettings _globalSettings;
        private LoginManager _loginManager;
        private PlayerAccountManager _playerAccountManager;
        private PersistenceManager _persistenceManager;
        private DataManager _dataManager;
        private PlatformSettingsManager _platformSettingsManager;
        private AnalyticsManager _analyticsManager;
        /// <summary>
        /// This function loads and begins the game.
        /// Called by injection.
        /// </summary>
        /// <param name="platformServer">The platform server to get settings from.</param>
        /// <param name="dlcManager">The DLC manager to download any DLC with.</param>
        /// <param name="loginManager">The login manager to login with.</param>
        /// <param name="playerAccountManager">The player account manager to query for accounts linked to the device.</param>
        /// <param name="platformSettingsManager">The platform settings manager is used for the minimum and recommended versions of the game.</param>
        [Inject]
        private void Initialize(DLCManager dlcManager,
                                Injection.GlobalSettings globalSettings,
                                LoginManager loginManager,
                                PlayerAccountManager playerAccountManager,
                                PersistenceManager persistenceManager,
                                PlatformServer<WorldInstance, CatCafePublicData> platformServer,
                                DataManager dataManager,
                                PlatformSettingsManager platformSettingsManager,
                                AnalyticsManager analyticsManager)
        {
            _dlcManager = dlcManager;
            _globalSettings = globalSettings;
            _loginManager = loginManager;
            _playerAccountManager = playerAccountManager;
            _persistenceManager = persistenceManager;
            _platformServer = platformServer;
            _dataManager = dataManager;
            _platformSettingsManager = platformSettingsManager;
            _analyticsManager = analyticsManager;
        }

        /// <summary>
        /// Start the game load sequence.
        /// </summary>
        public void StartGameLoadSequence()
        {
            // We will be downloading stuff from the platform server and possibly other sources, so we set this to encompass all of them.
            System.Net.ServicePointManager.ServerCertificateValidationCallback +=
                (o, certificate, chain, errors) => 
                { 
                    // If there is no error, it's valid.
                    if (errors == System.Net.Security.SslPolicyErrors.None)
                    {
                        return true;
                    }

                    // Any SSL policy error, such as a name mismatch or an untrusted chain, rejects
                    // the connection. The handler is attached to a process-wide static, so it
                    // applies to every request made through ServicePointManager, not only the
                    // platform server.
                    return false; 
                };

            // HandleGetPlatformSettingsSuccess runs only if the response parses and reports
            // neither errors nor maintenance; HandleGetSettings makes that decision.
            GetPlatformSettings(HandleGetPlatformSettingsSuccess);
        }

        /// <summary>
        /// Starts a new game with a new account (not facebook).
        /// </summary>
        public void StartNewGame()
        {
            // Unlike StartFacebookGame, this path raises no OnLoggingIn event before the login
            // request.
            _loginManager.LoginNewUser(HandleLoggedIn);
        }

        /// <summary>
        /// Starts a new game with the currently logged in facebook account.
        /// </summary>
        public void StartFacebookGame()
        {
            OnLoggingIn?.Invoke(this, null);
            _loginManager.LoginFacebook(HandleLoggedIn);
        }

        /// <summary>
        /// This function recovers an account regardless of platform (facebook or non-facebook) given an account ID. Used when the player inputs their account ID.
        /// </summary>
        /// <param name="accountInformation">The account information taken from the input field.</param>
        public void RecoverAccount(AccountInformationInstance accountInformation)
        {
            // Ends in the same HandleLoggedIn path as every other login route, so a recovered
            // account goes through save loading and consent exactly like a new one.
            _loginManager.Login(accountInformation, HandleLoggedIn);
        }

        /// <summary>
        /// Called when the game needs to send the player back to the login scene.
        /// </summary>
        public void Restart()
        {
            // Keeping the operation lets LoginSceneLoadProgress report how far the load has got.
            _loginSceneLoad = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(LOGIN_SCENE_NAME);
        }

        /// <summary>
        /// Logs user out
        /// </summary>
        public void Logout()
        {
            _loginManager.Logout();
            _loginSceneLoad = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(LOGIN_SCENE_NAME);
        }

        /// <summary>
        /// Called when the platform settings are successfully retrieved from the server.
        /// </summary>
        private void HandleGetPlatformSettingsSuccess()
        {
            // The minimum check runs first, so a build below MinVersion raises only
            // OnGameVersionInvalid, even if it is also below RecommendedVersion. Example with min
            // 42 and recommended 45: build 40 is invalid, build 43 is behind, and build 45 passes,
            // because both comparisons use >=.
            if (!IsBuildNumberValid())
            {
                OnGameVersionInvalid?.Invoke(this, new System.EventArgs());
                return;
            }

            if (!IsBuildNumberUpToDate())
            {
                OnGameVersionBehind?.Invoke(this, new System.EventArgs());
                // A build that is behind but valid also stops here. The chain continues only if
                // something later calls the public StartDLCDownload.
                return;
            }

            StartDLCDownload();
        }

        /// <summary>
        /// Starts the DLC download based on global setting.
        /// </summary>
        public void StartDLCDownload()
        {
            // Content is skipped when the setting is off or the platform server reports offline.
            // Both cases go straight to the completion handler, so login and loading still run.
            if (_globalSettings.DownloadDLC && _platformServer.IsOnline())
            {
                Debug.Log("Toggle 'DownloadDLC' set to true - downloading DLC");
                _dlcManager.RetrieveManifestAndRequiredDLC(false, HandleDLCDownloadedSuccess);

                // The progress event is raised after the request is issued. If the manager calls
                // back synchronously, the completion event fires before this one.
                OnDownloadingDLC?.Invoke(this, new System.EventArgs());
            }
            else
            {
                Debug.Log("Toggle 'DownloadDLC' set to false - skipping DLC download");
                HandleDLCDownloadedSuccess();
            }
        }

        /// <summary>
        /// Called when the DLC has successfully downloaded.
        /// </summary>
        private void HandleDLCDownloadedSuccess()
        {
            OnDownloadingDLCComplete?.Invoke(this, EventArgs.Empty);

            // Runs on both the downloaded and the skipped paths; strings are loaded only when the
            // manifest lists them.
            _dataManager.LoadDLCStringsIfExistsInManifest();

            // An existing session skips the account lookup and goes straight to loading the save.
            if (!_loginManager.LoggedIn)
            {
                // Loaded before the existence check, but the result is used only when
                // LocalAccountInformationExists returns true.
                Instances.AccountInformationInstance localAccountInformation = _loginManager.LoadLocalAccountInformation();

                if (_loginManager.LocalAccountInformationExists())
                {
                    OnLoggingIn?.Invoke(this, null);
                    _loginManager.Login(localAccountInformation, HandleLoggedIn);
                }
                else
                {
                    OnRetrievingAccountsForDevice?.Invoke(this, null);
                    Debug.Log("Getting accounts registered to device.");
                    // HandleDeviceAccountsRetrieved chooses between creating a new account and
                    // telling the UI that accounts exist.
                    _playerAccountManager.GetAccountsRegisteredToDevice(HandleDeviceAccountsRetrieved);
                }
            }
            else
            {
                HandleLoggedIn();
            }
        }

        /// <summary>
        /// Shared by the already-accepted path and the consent action passed through
        /// OnGDPRAcceptanceRequired. It records acceptance, saves, then starts the main scene load
        /// that GameSceneLoadProgress and GameSceneLoading report.
        /// </summary>
        private void GDPRAccepted()
        {
            _playerAccountManager.AcceptPrivacyTerms();
            _persistenceManager.SaveUserGame(null);

            OnGameSceneLoading?.Invoke(this, new System.EventArgs());

            _gameSceneLoad = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(MAIN_SCENE_NAME);
        }

        /// <summary>
        /// The account is stored locally before the consent branch, so the next launch can log in
        /// from it in HandleDLCDownloadedSuccess even if consent is still pending.
        /// </summary>
        private void GameDataValidated()
        {
            _loginManager.SaveLocalAccountInformation(_playerAccountManager.AccountInformation);

            if (_playerAccountManager.PrivacyTermsAccepted)
            {
                GDPRAccepted();
            }
            else
            {
                // The main scene is not loaded until a listener invokes the GDPRAccepted action
                // carried in these args.
                OnGDPRAcceptanceRequired(this, new GDPRAcceptanceRequiredEventArgs(GDPRAccepted));
                _analyticsManager.LogAnalytic(TrackedEvent.PreGDPR);
            }
        }

        /// <summary>
        /// Called when the game data is successfully retrieved from the server and strings are populated.
        /// </summary>
        private void HandleGameDataLoaded()
        {
            // Validation is only an event here; GameDataValidated is called straight afterwards.
            OnValidatingGameData?.Invoke(this, new System.EventArgs());
            GameDataValidated();
        }

        /// <summary>
        /// Called when logged in.
        /// </summary>
        private void HandleLoggedIn()
        {
            OnGameDataDownloading?.Invoke(this, new System.EventArgs());
            // LoadGame's callback continues the chain at HandleGameDataLoaded.
            _persistenceManager.LoadGame(HandleGameDataLoaded);
        }
        
        /// <summary>
        /// Called when the retrieval of accounts is finished, we can then use this to decide how to proceed.
        /// </summary>
        /// <param name="accounts">The accounts retrieved successfully.</param>
        private void HandleDeviceAccountsRetrieved(List<UserData<CatCafePublicData>> accounts)
        {
            // An empty list means no account is registered to the device, so a new account is
            // created automatically. Any non-empty list stops the chain and leaves the next step
            // to listeners of OnAccountsFoundForDevice.
            if(accounts.Count == 0)
            {
                StartNewGame();
            }
            else
            {
                OnAccountsFoundForDevice?.Invoke(this, new System.EventArgs());
            }
        }

        /// <summary>
        /// This function checks that the device build number is higher than the minimum build number.
        /// </summary>
        /// <returns>true if the device build number is higher than the minimum build number or false otherwise.</returns>
        private bool IsBuildNumberValid()
        {
            // Equality passes: a build number equal to MinVersion counts as valid.
            return _globalSettings.BuildNumber >= _platformSettingsManager.MinVersion;
        }

        /// <summary>
        /// This function checks that the device build number is higher than the recommmended build number.
        /// </summary>
        /// <returns>true if the device build number is higher than the recommmended build number or false otherwise.</returns>
        private bool IsBuildNumberUpToDate()
        {
            return _globalSettings.BuildNumber >= _platformSettingsManager.RecommendedVersion;
        }

        /// <summary>
        /// This function retrieves the platform settings from the server.
        /// </summary>
        /// <param name="onGetSettingsSuccessful">The action to execute when the retrieval is successful.</param>
        private void GetPlatformSettings(Action onGetSettingsSuccessful)
        {
            Debug.Log("Get platform settings.");

            OnDownloadingPlatformSettings?.Invoke(this, null);
            // The lambda carries the success action through to HandleGetSettings, which decides
            // whether to invoke it.
            _platformServer.GetSettings((jsonData) => HandleGetSettings(jsonData, onGetSettingsSuccessful));
        }

        /// <summary>
        /// Called when the platform settings are attempted to be retrieved, success or failure.
        /// </summary>
        /// <param name="jsonData">The response received from the server.</param>
        /// <param name="onGetSettingsSuccessful">The action to execute when the retrieval is successful.</param>
        private void HandleGetSettings(JsonData jsonData, Action onGetSettingsSuccessful)
        {
            // A missing response, a non-success status or an empty body clears any settings stored
            // earlier. It then passes the response and the pending success action to the error
            // event and ends the chain.
            if (jsonData == null || !jsonData.IsSuccessStatusCode || string.IsNullOrEmpty(jsonData.jsonString))
            {
                _platformSettingsManager.Data = null;
                OnGetPlatformSettingsError?.Invoke(this, new PlatformSettingsErrorEventArgs(jsonData, onGetSettingsSuccessful));
                return;
            }

            PlatformSettingsData data = JsonUtility.FromJson<PlatformSettingsData>(jsonData.jsonString);

            // Stored before the error check, so the parsed settings stay readable by error
            // listeners even when they report errors or maintenance.
            _platformSettingsManager.Data = data;

            // Maintenance mode is handled exactly like a settings error and stops the chain the
            // same way.
            if (data.HasErrors(true) || data.maintenance)
            {
                OnGetPlatformSettingsError?.Invoke(this, new PlatformSettingsErrorEventArgs(jsonData, onGetSettingsSuccessful));
                return;
            }

            onGetSettingsSuccessful();
        }
    }
}
