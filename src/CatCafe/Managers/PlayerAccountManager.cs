/*
 * The signed-in player's account, the privacy terms they accepted (kept in their save) and the
 * accounts the server has registered to this device.
 */
using System;
using System.Collections.Generic;
using CatCafe.Data;
using CatCafe.Instances;
using UnityEngine;
using UPlatform;
using Zenject;

namespace CatCafe.Managers
{
    public class PlayerAccountManager
    {
        public AccountInformationInstance AccountInformation { get; set; }
        public string AccountID => AccountInformation?.UserID;
        public bool PrivacyTermsAccepted => _worldManager.WorldInstance.PrivacyTermsAccepted;

        private PlatformServer<WorldInstance, CatCafePublicData> _platformServer;
        private WorldManager _worldManager;

        [Inject]
        private void Initialize(PlatformServer<WorldInstance, CatCafePublicData> platformServer, WorldManager worldManager)
        {
            _platformServer = platformServer;
            _worldManager = worldManager;
        }

        public void AcceptPrivacyTerms()
        {
            _worldManager.WorldInstance.PrivacyTermsAccepted = true;
        }

        /// <summary>
        /// Calls back with the accounts registered to this device; a failed request logs and ends there.
        /// </summary>
        public void GetAccountsRegisteredToDevice(Action<List<UserData<CatCafePublicData>>> onRetrieved)
        {
            _platformServer.GetAccountsForDevice(SystemInfo.deviceUniqueIdentifier, data =>
            {
                if (data == null || !data.IsSuccessStatusCode)
                {
                    Debug.LogError("Could not get the accounts registered to this device");
                    return;
                }

                onRetrieved(data.users);
            });
        }
    }
}
