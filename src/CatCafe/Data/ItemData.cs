/*
 * The game data read by DataManager from GameData.json: the item types and their databases.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CatCafe.Data
{
    public class ItemData
    {
        public string ID;
        public int UnlockLevel;
    }

    public class CatItemData : ItemData
    {
        public string Name;
        public string ResourceTag;
    }

    public class CatUpgradeItemData : ItemData
    {
        public string CatID;
        public long Cost;
    }

    public class FurnitureItemData : ItemData
    {
        public bool IsWall;
    }

    public class GoalData : ItemData
    {
    }

    public class ShopItemData : ItemData
    {
    }

    public class MiscConfigData : ItemData
    {
        public TimeSpan IncentivisedShareInterval;
        public int IncentivisedShareReward;
        public int First20MinBasketNumber;
        public long StartingSC;
        public long StartingHC;
        /// <summary>
        /// Hearts needed for each level; level 1 needs the first.
        /// </summary>
        public List<long> LevelHearts = new List<long>();
        public int DailyGoalCount;
        public int DailyShopItemCount;
        public TimeSpan FreeDeliveryInterval;
        public int MaxFreeDeliveries;
        public TimeSpan VideoDeliveryInterval;
    }

    public class ItemDB<T> where T : ItemData
    {
        public List<T> Items = new List<T>();

        public T GetByID(string id)
        {
            return Items.FirstOrDefault(i => i.ID == id);
        }
    }

    /// <summary>
    /// The layout of GameData.json.
    /// </summary>
    public class GameDataBlob
    {
        public List<CatItemData> Cats = new List<CatItemData>();
        public List<CatUpgradeItemData> CatUpgradeItems = new List<CatUpgradeItemData>();
        public List<FurnitureItemData> Furniture = new List<FurnitureItemData>();
        public List<GoalData> Goals = new List<GoalData>();
        public List<ShopItemData> ShopItems = new List<ShopItemData>();
        public List<MiscConfigData> MiscConfig = new List<MiscConfigData>();
        public Dictionary<string, string> Strings = new Dictionary<string, string>();
    }

    /// <summary>
    /// The player's public profile kept on the server beside the save.
    /// </summary>
    public class CatCafePublicData
    {
        public int Level;
    }
}
