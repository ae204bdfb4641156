/*
 * The saved game: everything the player owns and has done, saved and loaded as JSON by
 * PersistenceManager. A new instance is a new save.
 */
using System;
using System.Collections.Generic;
using CatCafe.Enums;

namespace CatCafe.Instances
{
    /// <summary>
    /// The field defaults below are what a brand-new save starts with.
    /// </summary>
    public class WorldInstance
    {
        /// <summary>
        /// A new instance starts as new; a loaded save that stores false keeps false.
        /// </summary>
        public bool IsNewSave = true;
        public bool SaveExistedBeforeBasketsCounted;
        public bool ShouldGiveWallCustomisations;
        /// <summary>
        /// DateTime fields start at DateTime.MinValue in a new save until something sets them.
        /// </summary>
        public DateTime GameStartTime;
        public DateTime LastSnapshotIncentivisedShareTime;
        public Dictionary<TrackedEvent, int> EventCounts = new Dictionary<TrackedEvent, int>();
        /// <summary>
        /// The nested instances are created up front, so none of them is null in a new save.
        /// </summary>
        public InventoryInstance Inventory = new InventoryInstance();
        public FreeDeliveryTrackerInstance FreeDeliveryTrackerInstance = new FreeDeliveryTrackerInstance();
        public ScheduleInstance Schedule = new ScheduleInstance();
        public List<CatInstance> Cats = new List<CatInstance>();
        public List<CollectibleInstance> Collectibles = new List<CollectibleInstance>();
        public List<string> Furniture = new List<string>();
        public List<string> Goals = new List<string>();
        public DateTime GoalsDate;
        public List<string> ShopItems = new List<string>();
        public DateTime ShopDate;
        public List<int> ReadMailIDs = new List<int>();
        /// <summary>
        /// The privacy terms start unaccepted in a new save.
        /// </summary>
        public bool PrivacyTermsAccepted;
    }

    public class InventoryInstance
    {
        /// <summary>
        /// A new save has no currency entries, so each currency has to be added before it has a
        /// balance here.
        /// </summary>
        public Dictionary<Currency, long> Currencies = new Dictionary<Currency, long>();
        public List<string> Upgrades = new List<string>();
        public bool HCHasBeenBalancedToServer;
        public int LastHCTransaction;
    }

    public class FreeDeliveryTrackerInstance
    {
        public DateTime LastDeliveryArrivedTime;
        /// <summary>
        /// Arrival times of the free deliveries waiting to be opened.
        /// </summary>
        public List<DateTime> FreeDeliveries = new List<DateTime>();
        public DateTime LastVideoDeliveryTime;
        public DateTime RunningDeliveryEndTime;
    }

    public class ScheduleInstance
    {
        public DateTime LastUniqueCustomerArrivalTime;
    }
}
