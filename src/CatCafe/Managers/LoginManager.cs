/*
 * Logs the player in to the game's server (new account for this device, Facebook, or a known
 * account) and keeps the account on the device as JSON under persistentDataPath.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CatCafe.Data;
using CatCafe.Instances;
using Facebook.Unity;
using Newtonsoft.Json;
using UnityEngine;
using UPlatform;
using Zenject;

namespace CatCafe.Managers
{
    public class LoginManager
    {
        public bool LoggedIn { get; private set; }

        private PlatformServer<WorldInstance, CatCafePublicData> _platformServer;
        private PlayerAccountManager _playerAccountManager;

        private static string AccountFilePath => Path.Combine(Application.persistentDataPath, "account.json");

        [Inject]
        private void Initialize(PlatformServer<WorldInstance, CatCafePublicData> platformServer, PlayerAccountManager playerAccountManager)
        {
            _platformServer = platformServer;
            _playerAccountManager = playerAccountManager;
        }

        /// <summary>
        /// Creates a new account registered to this device and logs in to it.
        /// </summary>
        public void LoginNewUser(Action onLoggedIn)
        {
            _platformServer.CreateAccount(SystemInfo.deviceUniqueIdentifier, data => HandleLogin(data, onLoggedIn));
        }

        /// <summary>
        /// Logs in to Facebook first when needed, then to the server with its access token.
        /// </summary>
        public void LoginFacebook(Action onLoggedIn)
        {
            if (!FB.IsInitialized)
            {
                FB.Init(() => LoginFacebook(onLoggedIn));
                return;
            }

            if (!FB.IsLoggedIn)
            {
                FB.LogInWithReadPermissions(new List<string> { "public_profile" }, result =>
                {
                    if (FB.IsLoggedIn)
                    {
                        LoginFacebook(onLoggedIn);
                    }
                    else
                    {
                        Debug.LogError("Facebook login failed");
                    }
                });
                return;
            }

            _platformServer.LoginFacebook(SystemInfo.deviceUniqueIdentifier, AccessToken.CurrentAccessToken.TokenString, data => HandleLogin(data, onLoggedIn));
        }

        public void Login(AccountInformationInstance accountInformation, Action onLoggedIn)
        {
            _platformServer.Login(accountInformation.UserID, accountInformation.AccountKey, data => HandleLogin(data, onLoggedIn));
        }

        /// <summary>
        /// Forgets the account, here and on the device.
        /// </summary>
        public void Logout()
        {
            LoggedIn = false;
            _playerAccountManager.AccountInformation = null;
            File.Delete(AccountFilePath);
        }

        public AccountInformationInstance LoadLocalAccountInformation()
        {
            return LocalAccountInformationExists() ? JsonConvert.DeserializeObject<AccountInformationInstance>(File.ReadAllText(AccountFilePath)) : null;
        }

        public bool LocalAccountInformationExists()
        {
            return File.Exists(AccountFilePath);
        }

        public void SaveLocalAccountInformation(AccountInformationInstance accountInformation)
        {
            File.WriteAllText(AccountFilePath, JsonConvert.SerializeObject(accountInformation));
        }

        /// <summary>
        /// A failed login logs and ends there.
        /// </summary>
        private void HandleLogin(LoginData data, Action onLoggedIn)
        {
            if (data == null || !data.IsSuccessStatusCode)
            {
                Debug.LogError("Login failed");
                return;
            }

            _playerAccountManager.AccountInformation = new AccountInformationInstance { UserID = data.userAccount.user_id, AccountKey = data.userAccount.account_key };
            LoggedIn = true;
            Debug.Log("Logged in as " + data.userAccount.user_id);
            onLoggedIn?.Invoke();
        }
    }
}
