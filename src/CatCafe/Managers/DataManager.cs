/*
 * Reads the game data (cats, upgrades, furniture, goals, shop items, misc config, strings) from
 * GameData.json beside the program, and strings from downloaded content when its manifest lists them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CatCafe.Data;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;

namespace CatCafe.Managers
{
    public class DataManager
    {
        private const string DATA_FILE = "GameData.json";

        private GameDataBlob _blob;
        /// <summary>Strings from downloaded content; they stay over the data file's when it is read again.</summary>
        private readonly Dictionary<string, string> _dlcStrings = new Dictionary<string, string>();
        private DLCManager _dlcManager;

        public ItemDB<CatItemData> CatsDB { get; private set; }
        public ItemDB<CatUpgradeItemData> CatUpgradeItemDB { get; private set; }
        public ItemDB<FurnitureItemData> FurnitureDB { get; private set; }
        public ItemDB<GoalData> GoalsDB { get; private set; }
        public ItemDB<ShopItemData> ShopItemsDB { get; private set; }
        public ItemDB<MiscConfigData> MiscConfigDB { get; private set; }
        public MiscConfigData MiscConfigData => MiscConfigDB.Items[0];
        public Dictionary<string, string> Strings => _blob.Strings;

        [Inject]
        private void Initialize(DLCManager dlcManager)
        {
            _dlcManager = dlcManager;
            // Other managers read the data before the main scene loads it again, so it is read here too.
            LoadDataBlobs();
        }

        public void LoadDataBlobs()
        {
            _blob = JsonConvert.DeserializeObject<GameDataBlob>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, DATA_FILE)));
            CatsDB = new ItemDB<CatItemData> { Items = _blob.Cats };
            CatUpgradeItemDB = new ItemDB<CatUpgradeItemData> { Items = _blob.CatUpgradeItems };
            FurnitureDB = new ItemDB<FurnitureItemData> { Items = _blob.Furniture };
            GoalsDB = new ItemDB<GoalData> { Items = _blob.Goals };
            ShopItemsDB = new ItemDB<ShopItemData> { Items = _blob.ShopItems };
            MiscConfigDB = new ItemDB<MiscConfigData> { Items = _blob.MiscConfig };

            foreach (var entry in _dlcStrings)
            {
                Strings[entry.Key] = entry.Value;
            }
        }

        public void LoadDLCStringsIfExistsInManifest()
        {
            string stringsFile = _dlcManager.Manifest?.StringsFile;

            if (string.IsNullOrEmpty(stringsFile))
            {
                return;
            }

            string path = Path.Combine(Application.persistentDataPath, stringsFile);

            if (!File.Exists(path))
            {
                Debug.LogWarningFormat("DLC strings {0} listed but not downloaded", stringsFile);
                return;
            }

            foreach (var entry in JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)))
            {
                _dlcStrings[entry.Key] = entry.Value;
                Strings[entry.Key] = entry.Value;
            }
        }
    }
}
