/*
 * Saves and loads the player's world as JSON: always to a file under persistentDataPath, and to
 * the game's server unless saves are local. Runs the periodic save loop while the game is up.
 */
using System;
using System.Collections;
using System.IO;
using CatCafe.Data;
using CatCafe.Injection;
using CatCafe.Instances;
using Newtonsoft.Json;
using UnityEngine;
using UPlatform;
using Zenject;

namespace CatCafe.Managers
{
    public class PersistenceManager : MonoBehaviour
    {
        /// <summary>
        /// Seconds between saves of the save loop.
        /// </summary>
        private const float SAVE_INTERVAL = 30f;

        private WorldManager _worldManager;
        private GlobalSettings _globalSettings;
        private PlatformServer<WorldInstance, CatCafePublicData> _platformServer;
        private PlayerAccountManager _playerAccountManager;
        private InventoryManager _inventoryManager;
        private Coroutine _saveLoop;

        /// <summary>
        /// One save file for each account.
        /// </summary>
        public string SaveFilePath => Path.Combine(Application.persistentDataPath, (_playerAccountManager.AccountID ?? "local") + "_save.json");

        [Inject]
        private void Initialize(WorldManager worldManager, GlobalSettings globalSettings, PlatformServer<WorldInstance, CatCafePublicData> platformServer, PlayerAccountManager playerAccountManager, InventoryManager inventoryManager)
        {
            _worldManager = worldManager;
            _globalSettings = globalSettings;
            _platformServer = platformServer;
            _playerAccountManager = playerAccountManager;
            _inventoryManager = inventoryManager;
        }

        /// <summary>
        /// Loads the world (from the file when saves are local, else from the server), then calls
        /// onLoaded. No save gives a new world. A failed server load logs and stops there.
        /// </summary>
        public void LoadGame(Action onLoaded)
        {
            if (_globalSettings.SaveLocally)
            {
                _worldManager.WorldInstance = File.Exists(SaveFilePath) ? JsonConvert.DeserializeObject<WorldInstance>(File.ReadAllText(SaveFilePath)) : new WorldInstance();
                Debug.Log("Game loaded from " + SaveFilePath);
                onLoaded?.Invoke();
                return;
            }

            _platformServer.GetUserData(data =>
            {
                if (data == null || !data.IsSuccessStatusCode)
                {
                    Debug.LogError("Could not load the game from the server");
                    return;
                }

                _worldManager.WorldInstance = data.userGameBuckets ?? new WorldInstance();
                Debug.Log("Game loaded from the server");
                onLoaded?.Invoke();
            });
        }

        public void SaveGame()
        {
            File.WriteAllText(SaveFilePath, JsonConvert.SerializeObject(_worldManager.WorldInstance));
            Debug.Log("Game saved to " + SaveFilePath);

            if (!_globalSettings.SaveLocally)
            {
                SaveUserGame(null);
            }
        }

        /// <summary>
        /// Sends the world to the server, then calls onSaved.
        /// </summary>
        public void SaveUserGame(Action onSaved)
        {
            var publicData = new CatCafePublicData { Level = _inventoryManager.GetPlayerLevel() };

            _platformServer.SaveUserData(_worldManager.WorldInstance, publicData, data =>
            {
                if (data == null || !data.IsSuccessStatusCode)
                {
                    Debug.LogError("Could not save the game to the server");
                }

                onSaved?.Invoke();
            });
        }

        public void StartSaveLoop()
        {
            StopSaveLoop();
            _saveLoop = StartCoroutine(SaveLoop());
        }

        public void StopSaveLoop()
        {
            if (_saveLoop != null)
            {
                StopCoroutine(_saveLoop);
                _saveLoop = null;
            }
        }

        private IEnumerator SaveLoop()
        {
            while (true)
            {
                yield return new WaitForSeconds(SAVE_INTERVAL);
                SaveGame();
            }
        }
    }
}
