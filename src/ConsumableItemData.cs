/*
 * Describes one consumable item: its name, worth, tier, an optional experience boost and an icon
 * set after construction. Description picks its text from the boost or from the item kind.
 */
using UnityEngine;

public class ConsumableItemData
{
	/// <summary>
	/// Null means the item grants no experience; ConsumableItems passes null for a zero amount.
	/// </summary>
	private int? _expBoostAmount;
	
	private Sprite _icon;
	
	public ConsumableItemData(Consumable id, string name, int worth, InventoryItemTier tier, int? expBoostAmount)
	{
		Consumable = id;
		Name = name;
		Worth = worth;
		Tier = tier;
		_expBoostAmount = expBoostAmount;
	}
	
	public Consumable Consumable { get; private set; }
	
	public string Name { get; private set; }

	public int Worth { get; private set; }

	public InventoryItemTier Tier { get; private set; }

	/// <summary>
	/// Throws when IsExpBooster is false, so check that first.
	/// </summary>
	public int ExpBoostAmount { get { return _expBoostAmount.Value; } } 
	
	public bool IsExpBooster { get { return _expBoostAmount.HasValue; } }

	public Sprite Icon { get { return _icon; } }
	
	public void SetIcon(Sprite icon)
	{
		_icon = icon;
	}
	
	public string Description
	{
		get
		{
			if(IsExpBooster)
			{
				return string.Format("Increases player EXP by {0}.", ExpBoostAmount);
			}
			if(Consumable == global::Consumable.CashBronze)
			{
				return "Sell to exchange for small amounts of Cash";
			}
			if(Consumable == global::Consumable.Ticket)
			{
				return "Sell to exchange for small amounts of Cash";
			}
			// Any item that is neither a booster nor one of the two listed kinds throws here.
			throw new UnityException("unknown item: " + Consumable);
		}
	}
}
