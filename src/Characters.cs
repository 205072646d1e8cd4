/*
 * Builds a static table of every character's data and promotion gear in the static constructor, so
 * the first use of any member fills it. Lookups go through Get, and portraits are attached later
 * with RegisterPortrait. One check throws on a missing row or portrait in a range of the Character
 * enum. Another logs promotion slots that hold Gear.None or whose gear no last-in-city stage
 * awards. The class also provides the category abbreviation extension that CharacterData uses.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Characters
{
	/// <summary>
	/// Keyed by Character. AddRow assigns through the indexer, so a repeated row replaces the
	/// earlier one instead of throwing.
	/// </summary>
	private static Dictionary<Character, CharacterData> _data;	
	
	static Characters()
	{
		_data = new Dictionary<Character, CharacterData>();
		// After the category the columns are: card worth; base and growth for strength, agility
		// and speed in that order; five per-star card counts; and the defense glow flag.
		AddRow(Character.RookieQB,	"Rocket", 	    PlayerCategory.Quarterback, 		4000,		1,		0.6f,			1,			0.6f,		2,		1f,		1, 20, 30, 40, 50, true);
		AddRow(Character.RookieRB, "Jukebox", 	    PlayerCategory.RunningBack, 		4000,		1,		1.3f,			1,			2f,		2,		1.7f,		1, 20, 30, 40, 50, true);
		AddRow(Character.RookieWR, "Lazer",    	    PlayerCategory.WideReceiver, 		4000,		1,		2f,				1,			1.2f,		1,		2f,			1, 20, 30, 40, 50, true);
		AddRow(Character.RookieOL, "Crusher",       PlayerCategory.OffensiveLine,       4000, 		12,       2,        12,         1.7f,         3,         1f,        1, 20, 30, 40, 50, true);
		AddRow(Character.RookieOL2, "Meat",       PlayerCategory.OffensiveLine,       4000, 		12,       2,        12,         1.7f,         3,         1f,        1, 20, 30, 40, 50, true);
		AddRow(Character.RookieOL3, "Chunk",       PlayerCategory.OffensiveLine,       4000, 		12,       2,        12,         1.7f,         3,         1f,        1, 20, 30, 40, 50, true);
		AddRow(Character.RookieTE,	"Hands", 		PlayerCategory.TightEnd,            4000,        1,        1.6f,         1,            1.2f,        7,         1.2f,          1, 20, 30, 40, 50, true);
		AddRow(Character.Grunt,	"Pip", 		PlayerCategory.RunningBack,            4000,        1,        1,         1,            1,        1,         1,          1, 20, 30, 40, 50, false);

		// Each Register call lists six gear items for one character at one promotion level, in
		// slot order. Only Bronze and Bronze2 are registered here.
		PlayerPromotionLevels.Register(Character.RookieQB, PromotionLevel.Bronze, Gear.PassingDrillBronze, Gear.ThreeConeDrillBronze, Gear.PassingDrillBronze, Gear.PassingDrillBronze, Gear.ShoesBronze, Gear.ShoesBronze);
		PlayerPromotionLevels.Register(Character.RookieQB, PromotionLevel.Bronze2, Gear.PassingDrillBronze, Gear.ThreeConeDrillSilver, Gear.PassingDrillBronze, Gear.PassingDrillSilver, Gear.ShoesBronze, Gear.ShoesSilver);

		PlayerPromotionLevels.Register(Character.RookieOL, PromotionLevel.Bronze, Gear.BenchTrainingBronze, Gear.BenchTrainingBronze, Gear.SledPushBronze, Gear.ThreeConeDrillBronze, Gear.ShoesBronze, Gear.TirePullBronze);
		PlayerPromotionLevels.Register(Character.RookieOL, PromotionLevel.Bronze2, Gear.BenchTrainingBronze, Gear.BenchTrainingSilver, Gear.SledPushSilver, Gear.ThreeConeDrillBronze, Gear.ShoesSilver, Gear.TirePullSilver);

		PlayerPromotionLevels.Register(Character.RookieOL2, PromotionLevel.Bronze, Gear.BenchTrainingBronze, Gear.BenchTrainingBronze, Gear.SledPushBronze, Gear.ThreeConeDrillBronze, Gear.ShoesBronze, Gear.TirePullBronze);
		PlayerPromotionLevels.Register(Character.RookieOL2, PromotionLevel.Bronze2, Gear.BenchTrainingBronze, Gear.BenchTrainingBronze, Gear.SledPushSilver, Gear.ThreeConeDrillBronze, Gear.ShoesSilver, Gear.TirePullSilver);
		PlayerPromotionLevels.Register(Character.RookieOL3, PromotionLevel.Bronze, Gear.BenchTrainingBronze, Gear.BenchTrainingBronze, Gear.SledPushBronze, Gear.ThreeConeDrillBronze, Gear.ShoesBronze, Gear.TirePullBronze);
		PlayerPromotionLevels.Register(Character.RookieOL3, PromotionLevel.Bronze2, Gear.BenchTrainingSilver, Gear.BenchTrainingSilver, Gear.SledPushSilver, Gear.ThreeConeDrillSilver, Gear.ShoesSilver, Gear.TirePullSilver);

		PlayerPromotionLevels.Register(Character.RookieWR, PromotionLevel.Bronze, Gear.CatchRepsBronze, Gear.CatchRepsBronze, Gear.BenchTrainingBronze, Gear.BenchTrainingBronze, Gear.ThreeConeDrillBronze, Gear.LadderDrillBronze);
		PlayerPromotionLevels.Register(Character.RookieWR, PromotionLevel.Bronze2, Gear.CatchRepsSilver, Gear.CatchRepsSilver, Gear.BenchTrainingSilver, Gear.BenchTrainingSilver, Gear.ThreeConeDrillSilver, Gear.LadderDrillSilver);

		PlayerPromotionLevels.Register(Character.RookieTE, PromotionLevel.Bronze, Gear.CatchRepsBronze, Gear.CatchRepsBronze, Gear.BenchTrainingBronze, Gear.BenchTrainingBronze, Gear.ThreeConeDrillBronze, Gear.SledPushBronze);
		PlayerPromotionLevels.Register(Character.RookieTE, PromotionLevel.Bronze2, Gear.CatchRepsBronze, Gear.CatchRepsSilver, Gear.BenchTrainingSilver, Gear.BenchTrainingBronze, Gear.ThreeConeDrillSilver, Gear.SledPushSilver);

		PlayerPromotionLevels.Register(Character.RookieRB, PromotionLevel.Bronze, Gear.CatchRepsBronze, Gear.BenchTrainingBronze, Gear.ThreeConeDrillBronze, Gear.LadderDrillBronze, Gear.ShoesBronze, Gear.ShoesBronze);
		PlayerPromotionLevels.Register(Character.RookieRB, PromotionLevel.Bronze2, Gear.CatchRepsSilver, Gear.BenchTrainingBronze, Gear.ThreeConeDrillSilver, Gear.LadderDrillSilver, Gear.ShoesBronze, Gear.ShoesSilver);

		PlayerPromotionLevels.Register(Character.Grunt, PromotionLevel.Bronze, Gear.CatchRepsBronze, Gear.BenchTrainingBronze, Gear.ThreeConeDrillBronze, Gear.LadderDrillBronze, Gear.ShoesBronze, Gear.ShoesBronze);
		PlayerPromotionLevels.Register(Character.Grunt, PromotionLevel.Bronze2, Gear.CatchRepsSilver, Gear.BenchTrainingSilver, Gear.ThreeConeDrillSilver, Gear.LadderDrillBronze, Gear.ShoesSilver, Gear.ShoesBronze);
	}

	private static void AddRow(Character id, string name, PlayerCategory category, int cardWorth, int strengthBase, float strengthGrowth, int agilityBase, float agilityGrowth, int speedBase, float speedGrowth, int ev1, int ev2, int ev3, int ev4, int ev5, bool hasGlowOnDefense)
	{
		// Counts of zero or less become null, meaning no requirement at that star. A row of 0, 20,
		// 30, 40, 50 would make CardsRequiredForAcquisition return 20 and
		// EvolutionCardsRequired(1) throw.
		var ev = new List<int?>()
		{
			ev1 > 0 ? ev1 : (int?)null,
			ev2 > 0 ? ev2 : (int?)null,
			ev3 > 0 ? ev3 : (int?)null,
			ev4 > 0 ? ev4 : (int?)null,
			ev5 > 0 ? ev5 : (int?)null
		};
		_data[id] = new CharacterData(id, name, category, cardWorth, strengthBase, strengthGrowth, agilityBase, agilityGrowth, speedBase, speedGrowth, ev.ToArray(), hasGlowOnDefense);
	}

	/// <summary>
	/// Throws KeyNotFoundException for a character with no row. The sprite is stored on the shared
	/// CharacterData instance, so every later Get returns it.
	/// </summary>
	public static void RegisterPortrait(Character Character, Sprite sprite)
	{
		_data[Character].SetPortrait(sprite);
	}

	public static void AssertAllSpritesRegistered()
	{
		
		// Walks the enum's integer range from InventoryCharacterStart through Grunt, so every
		// value in that span needs a row and a portrait. The first gap throws and ends the check.
		for (int i = (int)Character.InventoryCharacterStart; i <= (int)Character.Grunt; i++)
		{
			var Character = (Character) i;
			if(!_data.ContainsKey(Character))
			{
				throw new UnityException("character missing data " + Character);
			}
			if(_data[Character].Portrait == null)
			{
				throw new UnityException("character missing portrait for " + _data[Character].Name);
			}
		}
	}

	public static void AssertAllPromotionLevelItemsPlaced()
	{
		// Checks every level from 0 through MaxPromotionLevel, for every registered character and
		// every slot. Problems are logged rather than thrown, so one pass reports all of them.
		for(int promotionLevel = 0; promotionLevel <= (int)PlayerPromotionLevels.MaxPromotionLevel; promotionLevel++)
		{
			var lvl = (PromotionLevel)promotionLevel;
			foreach(var character in _data.Values)
			{
				for(int i = 0; i < PlayerPromotionLevels.SlotCount; i++)
				{
					var gear = PlayerPromotionLevels.Get(character.Character, lvl, i);
					// A Gear.None slot is logged but is still passed to the stage query below.
					if(gear == Gear.None)
					{
						Debug.LogError("Missing gear item for " + character.Character + " " + lvl);
					}
					// Needs StageManager.Inst to exist. A gear item passes only if at least one
					// stage that awards it is the last in its city.
					var repeatableCount =
						StageManager.Inst.AllStagesWithGear(gear).Count(stage => stage.IsLastInCity);
					if(repeatableCount == 0)
					{
						Debug.LogError("Gear is not on repeatable level: " + gear);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Throws KeyNotFoundException for a character with no row.
	/// </summary>
	public static CharacterData Get(Character character)
	{
		return _data[character];
	}

	/// <summary>
	/// Any category other than the five listed throws, and that also makes
	/// CharacterData.CategoryAbbreviation throw.
	/// </summary>
	public static string PlayerCategoryAbbreviation(this PlayerCategory playerCategory)
	{
		switch(playerCategory)
		{
			case PlayerCategory.OffensiveLine: return "OL";
			case PlayerCategory.Quarterback: return "QB";
			case PlayerCategory.RunningBack: return "RB";
			case PlayerCategory.WideReceiver: return "WR";
			case PlayerCategory.TightEnd: return "TE";
			default: throw new UnityException("unknown player type: " + playerCategory);
		}
	}
}
