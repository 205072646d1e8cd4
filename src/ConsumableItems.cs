/*
 * Static table of consumable item data, filled in the static constructor, with icons attached
 * later through RegisterIcon. A check logs every enum value that lacks a row or an icon.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public static class ConsumableItems
{
	private static Dictionary<Consumable, ConsumableItemData> _data;
	
	static ConsumableItems()
	{
		_data = new Dictionary<Consumable, ConsumableItemData>();
		// The last column is the experience boost. AddRow stores 0 as null, so only the three Game
		// Film rows are boosters.
		AddRow(Consumable.Ticket, "Ticket", 100, InventoryItemTier.Silver, 0);
		AddRow(Consumable.CashBronze, "Ticket", 2000, InventoryItemTier.Bronze, 0);	
		AddRow(Consumable.ExpBronze, "Game Film", 2000, InventoryItemTier.Bronze, 50);
		AddRow(Consumable.ExpSilver, "Game Film", 2000, InventoryItemTier.Silver, 250);
		AddRow(Consumable.ExpGold, "Game Film", 2000, InventoryItemTier.Gold, 1000);
	}
	
	private static void AddRow(Consumable Consumable, string name, int worth, InventoryItemTier tier, int expBoostAmount)
	{
		_data[Consumable] = new ConsumableItemData(Consumable, name, worth, tier, expBoostAmount == 0 ? (int?)null : expBoostAmount);
	}
	
	public static void RegisterIcon(Consumable Consumable, Sprite sprite)
	{
		// Throws KeyNotFoundException for a consumable with no row.
		_data[Consumable].SetIcon(sprite);
	}


	public static void AssertAllSpritesRegistered()
	{
		// Enumerates all Consumable values, not just the table's keys, so an enum value with no
		// row is logged. The continue skips the icon check for that value.
		foreach(Consumable i in Enum.GetValues(typeof(Consumable)).Cast<Consumable>())
		{
			if(!_data.ContainsKey(i))
			{
				Debug.LogError("consumable missing data " + i);
				continue;
			}
			if(_data[i].Icon == null)
			{
				Debug.LogError("consumable icon missing for " + i);
			}
		}
	}

	public static ConsumableItemData Get(Consumable Consumable)
	{
		return _data[Consumable];
	}
}
