/*
 * Customer part data: a part (its type, tags and the sprite resources for each of its type's
 * mixes, loaded from Path) and, per part type, the skeleton slots and attachment keys it fills.
 */
namespace CatCafe.Data
{
    public class PartItemData
    {
        public string ID;
        public string Type;
        public string[] Tags;
        public string Path;
        public string[] Resources;
        public string Alias;
    }

    public class PartTypeToMixesData
    {
        public string ID;
        public string[] SlotValues;
        public string[] AttachmentValues;
    }
}
