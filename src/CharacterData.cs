/*
 * Holds one character's fixed stats, its per-star card requirements and a portrait that is
 * assigned after construction. Promotion lookups are passed on to PlayerPromotionLevels, and the
 * primary ability is derived by comparing the three growth rates.
 */
using System.Linq;
using UnityEngine;

public class CharacterData
{
	/// <summary>
	/// Holds one entry per star level, read at index stars - 1; a null entry marks a star level
	/// with no card count. Characters fills five entries for each character.
	/// </summary>
	private int?[] _evolutionCardsRequired;

	private Sprite _portrait;
	
	public CharacterData(Character id, string name, PlayerCategory category, int cardWorth, int strengthBase, float strengthGrowth, int agilityBase, float agilityGrowth, int speedBase, float speedGrowth, int?[] evolutionCardsRequired, bool hasGlowOnDefense)
	{
		Character = id;
		Name = name;
		Category = category;
		StrengthBase = strengthBase;
		StrengthGrowth = strengthGrowth;
		AgilityBase = agilityBase;
		AgilityGrowth = agilityGrowth;
		SpeedBase = speedBase;
		SpeedGrowth = speedGrowth;
		CardWorth = cardWorth;
		_evolutionCardsRequired = evolutionCardsRequired;
		HasGlowOnDefense = hasGlowOnDefense;
	}
	
	/// <summary>
	/// Valid only for stars from 1 up to the array length whose entry is non-null. Stars 0 throws
	/// an index exception, and a null entry throws InvalidOperationException from Value.
	/// </summary>
	public int EvolutionCardsRequired(int stars)
	{
		return _evolutionCardsRequired[stars - 1].Value;
	}

	/// <summary>
	/// Skips leading null star levels and returns the first count present. For the row 1, 20, 30,
	/// 40, 50 this is 1. First throws if every entry is null.
	/// </summary>
	public int CardsRequiredForAcquisition { get { return _evolutionCardsRequired.First(c => c.HasValue).Value; } }	
	
	public Character Character { get; private set; }
	
	public string Name { get; private set; }

	public PlayerCategory Category { get; private set; }
	
	public float Height { get; private set; }

	public int Weight { get; private set; }
	
	public int CardWorth { get; private set; } 

	public int StrengthBase { get; private set; }

	public float StrengthGrowth { get; private set; }

	public int SpeedBase { get; private set; }

	public float SpeedGrowth { get; private set; }

	public int AgilityBase { get; private set; }

	public float AgilityGrowth { get; private set; }

	public string CategoryAbbreviation { get { return Characters.PlayerCategoryAbbreviation(Category); } }

	public Sprite Portrait { get { return _portrait;} }
	
	/// <summary>
	/// The portrait stays null until Characters.RegisterPortrait calls this.
	/// </summary>
	public void SetPortrait(Sprite portrait)
	{
		_portrait = portrait;
	}
	
	public string CardDescription { get { return "Collect 10 cards to recruit " + Name + ".  Can also be used to enhance " + Name + ".";} }
				
	public GearItemData PromotionLevelRequirement(PromotionLevel promotionLevel, int slot)
	{
		return PlayerPromotionLevels.GetData(this.Character, promotionLevel, slot);
	}
	
	public bool IsMaxPromotionLevel(PromotionLevel promotionLevel)
	{
		return PlayerPromotionLevels.MaxPromotionLevel == promotionLevel;
	}

    public bool HasGlowOnDefense { get; private set; }

    public PlayerAbility PrimaryAbility
    {
        get
        {
            // Ties fall through. Agility wins only when it is strictly above both others, and
            // speed only when it is strictly above strength. Rocket's growths (strength 0.6,
            // agility 0.6, speed 1) give Speed, and Pip's equal growths of 1 give Strength.
            if (AgilityGrowth > SpeedGrowth && AgilityGrowth > StrengthGrowth) { return PlayerAbility.Agility; }
            if (SpeedGrowth > StrengthGrowth) { return PlayerAbility.Speed; }
            return PlayerAbility.Strength;
        }
    }
}
