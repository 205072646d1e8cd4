/*
 * A Stage holds one match's settings read from data: opponent team, colors, AI preset, defensive
 * formation, players and three loot tables. Its place in a city and circuit is not stored but
 * found by searching City.Stages for its difficulty on each read, so it only answers correctly
 * once added to its City. Exp and Cash are computed from a sequence number fetched from
 * StageManager.Inst on first use and then cached. Loot drops and the opposing TeamData are built
 * fresh from the stored tables and players on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Stage
{
    /// <summary>
    /// Filled on the first read of SequenceNum and then reused for the life of this instance.
    /// </summary>
    private int? _sequenceNum;
    private Inventory _lootFirstWin;
    private Inventory _loot;
    private Inventory _lootRare;
    private StagePlayer[] _characters;

    /// <summary>
    /// The characters list is copied with ToArray, so later changes to the caller's list do not
    /// reach the stage; the first-play loot is kept as the first-win table.
    /// </summary>
    public Stage(int id, MatchType matchType, City city, string teamName, Color color1, Color color2, Color color3, DifficultyEnum difficulty,
        int points, int opponentPoints, StageAiType stageAiType, int baseExpLevel, PromotionLevel basePromotionLevel,
        FormationEnum formation, List<StagePlayer> characters, Inventory lootFirstPlay, Inventory loot, Inventory lootRare, StageIntroEnum? extraInfo, int timeLeft)
    {
        Id = id;
        MatchType = matchType;
        City = city;
        Difficulty = difficulty;
        Points = points;
        OpponentPoints = opponentPoints;
        StageAiType = stageAiType;
        ExpLevel = baseExpLevel;
        PromotionLevel = basePromotionLevel;
        DefenseFormation = formation;
        _characters = characters.ToArray();
        _lootFirstWin = lootFirstPlay;
        _loot = loot;
        _lootRare = lootRare;
        StageIntro = extraInfo;
        TimeLeft = timeLeft;

        Color1 = color1;
        Color2 = color2;
        Color3 = color3;
        TeamName = teamName;
    }

	public static int Zero()
	{
		return 0;
	}

	public string StageString()
    {
        if (this.Difficulty == DifficultyEnum.Elite)
        {
            return "Elite";
        }

        // Elite stages are always labelled Elite; otherwise the city's last stage reads Final
        // Round, and a non-last stage at index 2 reads Round 3.
        return IsLastInCity ? "Final Round" : "Round " + (IndexWithinCity + 1);
    }

    public DifficultyEnum Difficulty { get; private set; }

    public int Id { get; private set; }

    private int SequenceNum
    {
        // An Elite stage gets the same number as its city's last Normal stage, so its Exp and Cash
        // are keyed to that stage.
        get { return _sequenceNum ?? (_sequenceNum = StageManager.Inst.StageSequenceNum(this)).Value; }
    }

    public int IndexWithinCity
    {
        get { return City.Stages(Difficulty).IndexOf(this); }
    }

    public Stage NextStageInCircuit
    {
        // Leaving a city's last stage moves to the first stage of the same difficulty in
        // City.NextCity.
        get { return IsLastInCity ? City.NextCity.FirstStage(Difficulty) : City.Stage(Difficulty, IndexWithinCity + 1); }
    }

    public Stage PrevStageInCircuit
    {
        get { return IsFirstInCity ? City.PrevCity.Stages(Difficulty).Last() : City.Stage(Difficulty, IndexWithinCity - 1); }
    }

    public bool IsFirstInCircuit
    {
        get { return IsFirstInCity && !City.HasPrevCity; }
    }

    public StageIntroEnum? StageIntro { get; private set; }

    public City City { get; private set; }

    public TeamEnum User1HomeAway { get; private set; }

    public MatchType MatchType { get; private set; }

    public int TimeLeft { get; private set; }

    public int Points { get; private set; }
    public int OpponentPoints { get; private set; }

    public int OpponentWins { get; private set; }
    public int OpponentLosses { get; private set; }

    public StageAiType StageAiType { get; private set; }

    public Color Color1 { get; private set; }

    public Color Color2 { get; private set; }

    public Color Color3 { get; private set; }

    public string TeamName { get; private set; }

    public bool IsLastInCity { get { return this == City.Stages(this.Difficulty).Last(); } }

    public bool IsFirstInCity { get { return this == City.FirstStage(Difficulty); } }

    public bool IsLastInCircuit { get { return IsLastInCity && City.IsLast; } }

    public int StaminaRequired
    {
        // Both branches give 12, so every difficulty costs the same.
        get { return Difficulty == DifficultyEnum.Normal ? 12 : 12; }
    }

    public int TeamExp
    {
        get { return Difficulty == DifficultyEnum.Normal ? 5 : 7; }
    }

    public int Exp
    {
        // Example: sequence number 10 gives 60 + 55 = 115 on Normal and 60 + 45 = 105 on Elite,
        // floored to an int.
        get { return Mathf.FloorToInt(60 + SequenceNum * (Difficulty == DifficultyEnum.Elite ? 4.5f : 5.5f)); }
    }

    public int Cash
    {
        // The modulo term adds a varying 0 to 29 on top of the linear part. Example: sequence 1
        // gives 450 + 11 + 7904 % 30 = 450 + 11 + 14 = 475; sequence 2 gives 472 because 2 * 7905
        // is a multiple of 30.
        get { return 450 + 11 * SequenceNum + ((SequenceNum * (7903 + SequenceNum)) % 30); }
    }

    public FormationEnum DefenseFormation { get; private set; }

    public int ExpLevel { get; private set; }

    public PromotionLevel PromotionLevel { get; private set; }

    public IEnumerable<InventoryItem> PossibleLoot (bool hasWon)
    {
        // Once the stage has been won, first-win items are left out of the listing.
        return _loot.IndividualItems.Concat(_lootRare.IndividualItems).Concat(hasWon ? Enumerable.Empty<InventoryItem>() : _lootFirstWin.IndividualItems);
    }

    public bool ContainsGearInLoot(Gear gear)
    {
        return PossibleLoot(false).Any(l => l.Type  == InventoryItemType.Gear && l.Gear == gear);
    }

    public int CharacterCount
    {
        get { return _characters.Length; }
    }

    public StagePlayer Character(int index)
    {
        return _characters[index];
    }

    public StagePlayer[] Characters
    {
        set { _characters = value; }
    }

    public bool HasCharacterAtPosition (int position)
    {
        foreach (var character in _characters)
        {
            if (character.Position == position)
            {
                return true;
            }
        }
        return false;
    }

    public StagePlayer CharacterForPosition (int position)
    {
        foreach (var character in _characters)
        {
            if (character.Position == position)
            {
                return character;
            }
        }
        // Reached when no player has that position; HasCharacterAtPosition can check first without
        // throwing.
        throw new UnityException("unable ot locate character for stage at position: " + position);
    }

    public StageLootDrop CreateLootDrop (bool isFirstPlay)
    {
        // First-win items are drawn only on a first play, else an empty Inventory; the regular and
        // rare tables each produce their own drop, merged into Items.
        return new StageLootDrop()
        {
            FirstWinningTdItems = isFirstPlay ? _lootFirstWin.CreateDrop(1) : new Inventory(),
			Items = _loot.CreateDrop (0.5f).Add (_lootRare.CreateDrop (0.1f))
        };
    }

    public TeamData CreateTeamData()
    {
        var team = TeamData.CreateEmpty();
        foreach (var character in _characters)
        {
            // Each player gets the stage's base promotion and exp level plus its own modifiers,
            // placed in DefenseFormation.
            team.AddPlayer(character.CreatePlayerData(team, DefenseFormation, PromotionLevel, ExpLevel));
        }
        team.Name.Value = TeamName;
        return team;
    }
}
