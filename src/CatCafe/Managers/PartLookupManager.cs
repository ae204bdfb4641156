/*
 * Looks up customer parts by ID and the mixes (slot and attachment pairs) of each part type, from
 * the table below.
 */
namespace CatCafe.Managers
{
    using System.Collections.Generic;
    using CatCafe.Data;

    /// <summary>
    /// Both lookups are linear searches with List.Find, which returns null when nothing matches, so
    /// an unknown ID or type gives null rather than an exception and callers must check for it.
    /// </summary>
    public class PartLookupManager
    {
        /// <summary>
        /// A part's Type is matched against the ID of an entry in _partTypes. For example,
        /// SHIRT_TEE has Type "Shirts", which resolves to the three-slot mix. Each part lists as
        /// many Resources as its type has SlotValues: three for shirts and one for heads and hair.
        /// </summary>
        private readonly List<PartItemData> _parts = new List<PartItemData>
        {
            new PartItemData { ID = "HEAD_ROUND", Alias = "Round Head", Type = "Heads", Tags = new string[0], Path = "Customers/Heads", Resources = new[] { "head_round" } },
            new PartItemData { ID = "HAIR_SHORT", Alias = "Short Hair", Type = "Hair", Tags = new string[0], Path = "Customers/Hair", Resources = new[] { "hair_short" } },
            new PartItemData { ID = "SHIRT_TEE", Alias = "T-Shirt", Type = "Shirts", Tags = new string[0], Path = "Customers/Shirts", Resources = new[] { "tee_body", "tee_neck", "" } },
            new PartItemData { ID = "SHIRT_DRESS", Alias = "Dress Shirt", Type = "Shirts", Tags = new[] { "DRESSSHIRT" }, Path = "Customers/Shirts", Resources = new[] { "dress_body", "", "dress_collar" } }
        };

        private readonly List<PartTypeToMixesData> _partTypes = new List<PartTypeToMixesData>
        {
            new PartTypeToMixesData { ID = "Heads", SlotValues = new[] { "Head" }, AttachmentValues = new[] { "Head" } },
            new PartTypeToMixesData { ID = "Hair", SlotValues = new[] { "Hair" }, AttachmentValues = new[] { "Hair" } },
            new PartTypeToMixesData { ID = "Shirts", SlotValues = new[] { "Body", "Neck_A", "Neck_B" }, AttachmentValues = new[] { "Body", "Neck_A", "Neck_B" } }
        };

        /// <summary>
        /// Matches on exact, case-sensitive string equality and returns the first hit.
        /// </summary>
        public PartItemData GetPartDataForID(string id)
        {
            return this._parts.Find(part => part.ID == id);
        }

        /// <summary>
        /// Takes a type ID such as a part's Type, for example "Shirts", and returns the first entry
        /// with that ID.
        /// </summary>
        public PartTypeToMixesData GetResourcesForPartType(string type)
        {
            return this._partTypes.Find(partType => partType.ID == type);
        }
    }
}
