// Stand-in for the game's item database, with only what the mod reads of it.
using System.Collections.Generic;

namespace ItemStatsSystem
{
    public class ItemAssetsCollection
    {
        public static ItemAssetsCollection Instance { get; set; }

        public List<ItemEntry> entries = new List<ItemEntry>();

        public Item GetItem(int typeID)
        {
            foreach (var entry in entries)
                if (entry.typeID == typeID)
                    return entry.item;
            return null;
        }
    }

    public class ItemEntry
    {
        public int typeID;
        public Item item;
    }

    public class Item
    {
        public string DisplayName { get; set; }
        public string Category { get; set; }
        public int MaxStackCount { get; set; }
        public float MaxDurability { get; set; }
    }
}
