/*
 * Describes gear types. PlayerAbilityBoost pairs an ability with a bonus, and GearItemData holds a
 * gear id, name, worth, level requirement, tier and an array of such boosts. Boost(ability) sums
 * every matching entry, so repeated abilities add up, and Description joins each entry as ability
 * plus bonus.
 */
using System.Linq;
using System.Text;
using UnityEngine;

public struct PlayerAbilityBoost
{

    private PlayerAbility _ability;
    private int _boost;

    public PlayerAbilityBoost(PlayerAbility ability, int boost)
    {
        _ability = ability;
        _boost = boost;
    }

    public PlayerAbility Ability
    {
        get { return _ability; }
    }
	
    public int Boost
    {
        get { return _boost; }
    }
}

// Represents a type of Gear item.
public class GearItemData
{
    private PlayerAbilityBoost[] _boosts;
    private Sprite _icon;


    /// <summary>
    /// The boosts array reference is kept as passed; the icon is supplied later through SetIcon.
    /// </summary>
    public GearItemData(Gear id, string name, int worth, int minPlayerLevel, InventoryItemTier tier, PlayerAbilityBoost[] boosts)
    {
        Gear = id;
        Name = name;
        Worth = worth;
        _boosts = boosts;
        Tier = tier;
        MinPlayerLevel = minPlayerLevel;
    }

    // Properties
    public Gear Gear { get; private set; }

    public string Name { get; private set; }

    public int Worth { get; private set; }

    public int MinPlayerLevel { get; private set; }

    public InventoryItemTier Tier { get; private set; }

    public InventoryItem InventoryItem
    {
        get
        {
            // Builds a new InventoryItem on every access.
            return new InventoryItem(Gear);
        }
    }
	
    public PlayerAbilityBoost Boost (int index)
    {
        return _boosts[index];
    }

    public int BoostCount
    {
        get { return _boosts.Length; }
    }
    /// <summary>
    /// Two entries for one ability, +2 and +3, return 5; an ability with no entry returns 0.
    /// </summary>
    public int Boost (PlayerAbility ability)
    {
        var sum = 0;
        foreach (var boost in _boosts)
        {
            if (boost.Ability == ability)
            {
                sum += boost.Boost;
            }
        }
        return sum;
    }
	
    public Sprite Icon
    {
        get { return _icon; }
    }
	
    public void SetIcon(Sprite icon)
    {
        _icon = icon;
    }
	
    public string Description
    {
        get
        {
            var sb = new StringBuilder();
            foreach (var boost in _boosts)
            {
                // Entries are appended with no separator, each ability printed by its ToString.
                sb.Append(boost.Ability + " +" + boost.Boost);
            }
            return sb.ToString();
        }
    }
}
