/*
 * Orders loot ids by their item's type first. Within PlayerCard, Gear and Consumable it then
 * orders by that category's value. Two ids are equal only when they are the same loot id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class InventoryItemComparer : IComparer<int>
{
    public int Compare(int lootId1, int lootId2)
    {
        var item1 = InventoryItem.FromLootId(lootId1);
        var item2 = InventoryItem.FromLootId(lootId2);

        if (item1.Type < item2.Type) return -1;
        if (item1.Type > item2.Type) return 1;

        if (item1.Type == InventoryItemType.PlayerCard)
        {
            if (item1.PlayerCard < item2.PlayerCard) return -1;
            if (item1.PlayerCard > item2.PlayerCard) return 1;
        }

        if (item1.Type == InventoryItemType.Gear)
        {
            if (item1.Gear < item2.Gear) return -1;
            if (item1.Gear > item2.Gear) return 1;
        }

        if (item1.Type == InventoryItemType.Consumable)
        {
            if (item1.Consumable < item2.Consumable) return -1;
            if (item1.Consumable > item2.Consumable) return 1;
        }

        // Same type and same category value with different loot ids, or any other type, reaches
        // the exception; two Gear items with equal Gear but different ids throw.
        if (item1.LootId == item2.LootId) return 0;

        throw new UnityException("unknown sorting  order for " + item1.Type + " and " + item2.Type + " " + lootId1 + " " + lootId2);
    }   
}
