/*
 * Holds one team's saved progress (currencies, players, stage records, level, tutorial flags and
 * UI selections) and converts it to and from a dictionary of primitive values for saving. A
 * finished match is first parked by RecordStageCompletion in the unprocessed fields. Only
 * ProcessRecordedStage applies its exp, loot, cash and record, then clears those fields, publishes
 * a progress event and saves through TeamManager. Both CreateEmpty and Deserialize go through the
 * private constructor, which subscribes to the inventory so that holding enough cards of a
 * character turns them into a new player. Reactive properties and subjects let the UI observe
 * gold, stamina, cash, exp, level, circuit and difficulty, including slowed streams used for
 * animation.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Globalization;
using UniRx;

public class TeamData
{
	// units refill every hour at the specific number and you don't get those points on top
	// of the reset (so you have to play and lose to the point where you need a catchup).
	private const int _resetStaminaAmount = 60;

	/// <summary>
	/// Emptied by ProcessNextDayReset; the stamina and cash product properties below count entries
	/// in it by integer range to pick the next product in each series.
	/// </summary>
	private List<Product> _purchasesSinceReset = new List<Product>();
	public int ResetsProcessed {get; private set;}

	// if the game is quit in the middle of processing a game result, this lets us
	// make it so the game has to be processed when the player returns (instead of
	// being able to farm rewards):
	private FormationEnum _unprocessedOffenseFormation;
	/// <summary>
	/// Set by RecordStageCompletion and emptied by ProcessRecordedStage after being added to
	/// Inventory, so loot is granted once per recorded match.
	/// </summary>
	private Inventory _unprocessedLoot = new Inventory();
	/// <summary>
	/// Non-null means a match was recorded but not yet applied; ProcessRecordedStage throws while
	/// this is null.
	/// </summary>
	private StageRecord _unprocessedStageRecord;

	/// <summary>
	/// The constructor leaves this null; only CreateEmpty and Deserialize assign it, so a team must
	/// come from one of those before records are read.
	/// </summary>
	private List<StageRecord> _stageRecords;

	private Subject<StageProgressEvent> _onStageProgressUpdated = new Subject<StageProgressEvent>();

	// for serialization
	private TeamData()
	{
		Inventory = new Inventory();
		// Default selection; Deserialize overwrites it with the saved circuit. StageManager.Inst
		// must already have its circuits loaded.
		SelectedCircuit = StageManager.Inst.Circuits.First();

		// Fires when a player card's quantity reaches CardsRequiredForAcquisition for a character
		// not yet owned. For example, with 10 required, going from 9 to 10 cards creates the
		// player and removes one card, leaving 9. Because AddPlayer runs before Remove, any change
		// notification raised by the Remove is filtered out by HasUnlockedPlayer.
		Inventory
			.OnItemQuantityChanged
			.Where(inventoryItem => 
				inventoryItem.Type == InventoryItemType.PlayerCard 
					&& !HasUnlockedPlayer(inventoryItem.PlayerCard)
					&& !(Inventory.Quantity(inventoryItem) < inventoryItem.PlayerCardData.CardsRequiredForAcquisition))
			.Subscribe(inventoryItem => {
				AddPlayer(PlayerData.Create(this, inventoryItem.PlayerCard));
				Inventory.Remove(inventoryItem, quantity: 1);
			});
	}

	/// <summary>
	/// Keys must match those read by Deserialize exactly, including the "Explevel" spelling. Enums
	/// and products are stored as numbers, the reset date as an invariant-culture string, and a
	/// missing unprocessed record as null.
	/// </summary>
	public Dictionary<string, object> Serialize()
	{
		var serialized = new Dictionary<string, object> {
			{ "ResetsProcessed", ResetsProcessed },
			{ "PurchasesSinceReset", _purchasesSinceReset.Select(p => (int)p).ToList()},
			{ "UnprocessedOffenseFormation", (long)_unprocessedOffenseFormation},
			{ "UnprocessedLoot", _unprocessedLoot.Serialize()},
			{ "UnprocessedStageRecord", _unprocessedStageRecord?.Serialize()},
			{ "StageRecords", _stageRecords.Select(r => r.Serialize()).ToList()},
			{ "Name", Name.Value },
			{ "Id", Id },
			{ "Explevel", ExpLevel},
			{ "ExpOnLevel", ExpOnLevel},
			{ "SelectedCircuit", SelectedCircuit.Id},
			{ "SelectedDifficulty", (long)SelectedDifficulty},
			{ "Players", _players.Select(p => p.Serialize()).ToList()},
			{ "LastResetDate", _lastResetDate.ToString(CultureInfo.InvariantCulture)},
			{ "HasActivatedABenchPlayer", HasActivatedABenchPlayer},
			{ "HasActivatedATePlayer", HasActivatedATePlayer},
			{ "HasActivatedAnRbPlayer", HasActivatedAnRbPlayer},
			{ "HasActivatedGear", HasActivatedGear},
			{ "HasActivatedExp", HasActivatedExp},
			{ "HasActivatedRbExp", HasActivatedRbExp},
			{ "HasUnlockedElite", HasUnlockedElite},
			{ "Gold", _gold.Value},
			{ "Stamina", _stamina.Value},
			{ "Cash", _cash.Value},
			{ "Inventory", Inventory.Serialize() },
			{ "RateChoice", (long?)_rateChoice},
		};
		return serialized;
	}

	/// <summary>
	/// Every key except "RateChoice" must be present. Numbers are expected to arrive boxed as long,
	/// hence the (int)(long) casts. A missing or null "RateChoice" gives null, which means the
	/// tutorial is still running.
	/// </summary>
	public static TeamData Deserialize(Dictionary<string, object> d)
	{
		var team = new TeamData {
			ResetsProcessed = (int)(long)d["ResetsProcessed"],
			_purchasesSinceReset = d["PurchasesSinceReset"].AsJsonListOf<long>().Select(v => (Product)(int)v).ToList(),
			_unprocessedOffenseFormation = (FormationEnum)(int)(long)d["UnprocessedOffenseFormation"],
			_unprocessedLoot = Inventory.Deserialize(d["UnprocessedLoot"].AsJsonListOfObj()),
			_unprocessedStageRecord = d["UnprocessedStageRecord"] == null ? null : StageRecord.Deserialize(d["UnprocessedStageRecord"].AsJsonObj()),
			_stageRecords = d["StageRecords"].AsJsonListOfObj().Select(p => StageRecord.Deserialize(p)).ToList(),

			Id = (string)d["Id"],
			ExpLevel = (int)(long)d["Explevel"],
			ExpOnLevel = (int)(long)d["ExpOnLevel"],
			SelectedCircuit = StageManager.Inst.GetCircuit((int)(long)d["SelectedCircuit"]),
			SelectedDifficulty = (DifficultyEnum)(int)(long)d["SelectedDifficulty"],
			_lastResetDate = DateTime.Parse((string)d["LastResetDate"], CultureInfo.InvariantCulture),

			HasActivatedABenchPlayer = (bool)d["HasActivatedABenchPlayer"],
			HasActivatedATePlayer = (bool)d["HasActivatedATePlayer"],
			HasActivatedAnRbPlayer = (bool)d["HasActivatedAnRbPlayer"],
			HasActivatedGear = (bool)d["HasActivatedGear"],
			HasActivatedExp = (bool)d["HasActivatedExp"],
			HasActivatedRbExp = (bool)d["HasActivatedRbExp"],
			HasUnlockedElite = (bool)d["HasUnlockedElite"],

			_rateChoice = d.ContainsKey("RateChoice") && d["RateChoice"] != null ? (RateChoice?)(int)(long)d["RateChoice"] : null,
		};

		team.Name.Value = (string)d["Name"];
		// PlayerData.Deserialize receives the team, so players are built after the object
		// initializer has produced it.
		team._players = d["Players"].AsJsonListOfObj().Select(p => PlayerData.Deserialize(p, team)).ToList();

		team._gold.Value = (int)(long)d["Gold"];
		team._stamina.Value = (int)(long)d["Stamina"];
		team._cash.Value = (int)(long)d["Cash"];
		// Runs after _players is restored, so the card subscription sees already unlocked
		// characters and does not create them a second time.
		team.Inventory.Add(Inventory.Deserialize(d["Inventory"].AsJsonListOfObj()));
		return team;
	}

	/// <summary>
	/// A new team has a fresh GUID id, level 1 with 0 exp, no records or players, 80 stamina, 12
	/// gold and 0 cash.
	/// </summary>
	public static TeamData CreateEmpty()
	{
		var team = new TeamData() {
			Id = Guid.NewGuid().ToString(),
			ExpOnLevel = 0,
			_stageRecords = new List<StageRecord>(),
			ExpLevel = 1, // starting team level
		};
		team.Name.Value = "Hurlers";
		team._stamina.Value = 80;
		team._gold.Value = 12;
		return team;
	}

	#region Nightly Reset
	/// <summary>
	/// Defaults to creation time, so a new team's first reset falls one hour after it is created.
	/// </summary>
	private DateTime _lastResetDate = DateTime.Now;

	/// <summary>
	/// Becomes negative once the reset time has passed and ProcessNextDayReset has not yet run.
	/// </summary>
	public TimeSpan TimeUntilReset => NextResetDate - DateTime.Now;
	public bool IsReadyForNextReset => DateTime.Now > NextResetDate;

	// this is probably a bad idea because the reset will still have to occur at midnight...
	DateTime NextResetDate => _lastResetDate.AddHours(1);
	/// <summary>
	/// Raises stamina to 60 only if it is lower: 25 becomes 60, and 75 stays 75. The next reset is
	/// measured from the moment this runs, so several missed intervals collapse into one reset.
	/// </summary>
	public void ProcessNextDayReset()
	{
		if (Stamina < _resetStaminaAmount)
		{
			AddStamina(_resetStaminaAmount - Stamina);
		}
		_purchasesSinceReset.Clear();
		ResetsProcessed++;
		_lastResetDate = DateTime.Now;
	}
	#endregion

	#region Purchases
	/// <summary>
	/// Counted by the purchase-series properties until the next reset clears the list.
	/// </summary>
	public void RecordPurchase(Product product)
	{
		_purchasesSinceReset.Add(product);
	}

	/// <summary>
	/// True once the circuit after the first one is unlocked on Normal difficulty.
	/// </summary>
	public bool IsMultipleCircuitsUnlocked
	{
		get { return IsCircuitUnlocked(StageManager.Inst.Circuits.First().NextCircuit, DifficultyEnum.Normal); }
	}

	/// <summary>
	/// Counts purchases whose product value lies in 200 to 206 inclusive.
	/// </summary>
	public int StaminaPurchasesSinceReset => _purchasesSinceReset.Count(p => (int)p >= 200 && (int)p <= 206); // magic numbers!

	/// <summary>
	/// Next product in the 200 series, capped at 206: after 2 purchases it is 202, and after 9 it
	/// stays 206.
	/// </summary>
	public Product NextStaminaPurchaseProduct => (Product)Mathf.Min(200 + StaminaPurchasesSinceReset, 206);  // magic numbers!

	/// <summary>
	/// Same scheme over 300 to 309 inclusive: after 4 purchases the next product is 304, and the
	/// cap is 309.
	/// </summary>
	public int CashPurchasesSinceReset => _purchasesSinceReset.Count(p => (int)p >= 300 && (int)p <= 309); // magic numbers!!
	public Product NextCashPurchaseProduct => (Product)Mathf.Min(300 + CashPurchasesSinceReset, 309); // magic numbers!!
	#endregion

	#region Team Selection
	/// <summary>
	/// Matches on the character enum only, so any owned player of that character counts as
	/// unlocked.
	/// </summary>
	public bool HasUnlockedPlayer(Character c)
	{
		return _players.Any(p => p.Character.Character == c);
	}

	/// <summary>
	/// Linear scan; a player holds at most one position per formation, because PositionInFormation
	/// returns a single nullable value.
	/// </summary>
	public bool HasPlayer(FormationEnum formation, int pos)
	{
		foreach(var p in _players)
		{
			if (p.PositionInFormation(formation) != null && p.PositionInFormation(formation).Value == pos)
			{
				return true;
			}
		}
		return false;
	}

	public bool HasCenter(FormationEnum formation)
	{
		return HasPlayer(formation, FormationManager.CenterPositionIndex(formation));
	}

	public bool HasQb(FormationEnum formation)
	{
		return HasPlayer(formation, FormationManager.QbPositionIndex(formation));
	}

	/// <summary>
	/// Publishes after adding, so subscribers already see the new player in AllPlayers.
	/// </summary>
	public void AddPlayer(PlayerData p)
	{
		_players.Add(p);
		_onPlayerAdded.OnNext(p);
	}

	/// <summary>
	/// Throws when the position is empty, so callers such as Players check HasPlayer first.
	/// </summary>
	public PlayerData Player(FormationEnum formation, int pos)
	{
		foreach(var p in _players)
		{
			if (p.PositionInFormation(formation) != null && p.PositionInFormation(formation).Value == pos)
			{
				return p;
			}
		}
		throw new UnityException("no player at position: " + pos);
	}

	/// <summary>
	/// Yields in position order from 0 and skips empty positions; each step rescans _players twice.
	/// </summary>
	public IEnumerable<PlayerData> Players(FormationEnum formation)
	{
		for(var i = 0; i < formation.NumPlayers(); i++)
		{
			if (HasPlayer(formation, i))
			{
				yield return Player(formation, i);
			}
		}
	}
	#endregion

	#region World and Records
	/// <summary>
	/// Counts every record, so repeated wins on the same stage each count.
	/// </summary>
	public int TotalWins => _stageRecords.Count(a => a.IsWin);

	public int TotalLosses => _stageRecords.Count(a => !a.IsWin);

	/// <summary>
	/// Number of distinct stages in the city at that difficulty with at least one win; repeated
	/// wins add nothing.
	/// </summary>
	public int CityStars(City city, DifficultyEnum difficulty) => city.Stages(difficulty).Count(HasWon);

	/// <summary>
	/// Records(city) does not filter by difficulty, so these totals span all difficulties.
	/// </summary>
	public int Wins(City city) => Records(city).Count(a => a.IsWin);
	public int Wins(Stage stage) => Records(stage).Count(s => s.IsWin);

	public int Losses(City city) => Records(city).Count(c => !c.IsWin);
	public int Losses(Stage stage) => Records(stage).Count(c => !c.IsWin);

	public bool HasWon(Stage stage) => Wins(stage) > 0;
	/// <summary>
	/// First stage not yet won, or the last stage once every stage is won.
	/// </summary>
	public Stage ActiveCityStage(City city, DifficultyEnum difficulty) => city
		.Stages(difficulty)
		.FirstOrDefault((a) => !HasWon(a))
		?? city.LastStage(difficulty);
	/// <summary>
	/// Uses LINQ All, so a city with no stages at that difficulty counts as complete.
	/// </summary>
	public bool IsComplete(City city, DifficultyEnum difficulty) => city.Stages(difficulty).All(stage => HasWon(stage));
	/// <summary>
	/// The first city is next until it is complete; any other city is next only once its previous
	/// city is complete.
	/// </summary>
	public bool IsNextCity(City city, DifficultyEnum difficulty) => !IsComplete(city, difficulty) && (city.IsFirstCity || IsComplete(city.PrevCity, difficulty));
	public bool IsPlayable(City city, DifficultyEnum difficulty) => IsComplete(city, difficulty) || IsNextCity(city, difficulty);
	public int NumStagesComplete(City city, DifficultyEnum difficulty) => city.Stages(difficulty).Count(s => HasWon(s));

	public IEnumerable<InventoryItemAndQuantity> UnprocessedLoot => _unprocessedLoot.Items;
	public StageRecord UnprocessedStageRecord => _unprocessedStageRecord;

	/// <summary>
	/// Overwrites any earlier unprocessed result without applying it. The analytics call runs
	/// before this result joins _stageRecords, so HasWon and Losses reflect the earlier history
	/// only.
	/// </summary>
	public void RecordStageCompletion(Stage stage, FormationEnum offenseFormation, bool isWin, Inventory loot)
	{
		// cache this result so we can fake it until we render UI (to make sure nobody's trying to farm)

		_unprocessedStageRecord = new StageRecord {
			StageId = stage.Id,
			Time = DateTime.Now,
			IsWin = isWin,
		};
		_unprocessedLoot = loot;
		_unprocessedOffenseFormation = offenseFormation;
		Analytics.LogCompletion(stage, isWin, HasWon(stage), Losses(stage));
	}

	/// <summary>
	/// QB and center slots of offense formations are filled before the general pass, so they claim
	/// matching players before other positions of the same category.
	/// </summary>
	public void AutoFillFormations()
	{
		// Walks every formation value from SingleBack_Seven up to NumFormations, so this
		// relies on the enum values in that range being contiguous.
		for(var f = FormationEnum.SingleBack_Seven; f < FormationEnum.NumFormations; f = f + 1)
		{
			if (f.IsOffenseFormation())
			{
				TryAutoFillPosition(f, FormationManager.QbPositionIndex(f));
				TryAutoFillPosition(f, FormationManager.CenterPositionIndex(f));
			}
			for(var i = 0; i < f.NumPlayers(); i++)
			{
				TryAutoFillPosition(f, i);
			}
		}
	}

	/// <summary>
	/// Takes the first player in _players order whose category matches the slot and who is not yet
	/// placed in this formation. If no such player exists the slot stays empty. The TE and RB flags
	/// only ever turn on, never off.
	/// </summary>
	void TryAutoFillPosition(FormationEnum formation, int position)
	{
		if (HasPlayer(formation, position))
		{
			return;
		}
		var formationDetails = FormationManager.Position(formation, position);
		foreach(var p in _players)
		{
			if (p.Category == formationDetails.type && p.PositionInFormation(formation) == null)
			{
				HasActivatedABenchPlayer = true;
				HasActivatedATePlayer = HasActivatedATePlayer || p.Character.Character == Character.RookieTE;
				HasActivatedAnRbPlayer = HasActivatedAnRbPlayer || p.Character.Character == Character.RookieRB;
				p.PositionInFormation(formation, position);
				return;
			}
		}
	}

	/// <summary>
	/// Prev fields are captured before any change is applied and the new completion values after,
	/// so the UI can compare the two.
	/// </summary>
	public StageProgressEvent ProcessRecordedStage()
	{
		if (_unprocessedStageRecord == null)
		{
			throw new UnityException("match already processed");
		}

		Products.Inst.InitializeStore();

		var stage = StageManager.Inst.GetStage(_unprocessedStageRecord.StageId);

		// lock in changes to the game data
		var progressEvent = new StageProgressEvent {
			Stage = stage,
			IsWin = _unprocessedStageRecord.IsWin,
			PrevHasWon = HasWon(stage),
			PrevIsCityComplete = IsComplete(stage.City, stage.Difficulty),
			PrevCityStars = CityStars(stage.City, stage.Difficulty),
			PrevIsCircuitComplete = IsCircuitComplete(stage.City.Circuit, stage.Difficulty),
			NewInventory = new Inventory(_unprocessedLoot),
			EliteFirstCircuitNewlyUnlocked = !HasUnlockedElite && stage.StageIntro == StageIntroEnum.UnlocksElite && _unprocessedStageRecord.IsWin,
		};

		HasUnlockedElite |= progressEvent.EliteFirstCircuitNewlyUnlocked;

		// Stage exp is split across the offense players present and rounded up: 100 exp among 3
		// players gives 34 each. The formation used is the one saved when the match was recorded.
		var eachPlayerExp = Mathf.CeilToInt(stage.Exp / (float)Players(_unprocessedOffenseFormation).Count());
		for(var i = 0; i < _unprocessedOffenseFormation.NumPlayers(); i++)
		{
			if (HasPlayer(_unprocessedOffenseFormation, i))
			{
				Player(_unprocessedOffenseFormation, i).AddExp(eachPlayerExp);
			}
		}
		// May level the team several times, each raising a level-up event and granting gold and
		// stamina.
		AddExp(stage.TeamExp);
		
		Inventory.Add(_unprocessedLoot);
		AddCash(stage.Cash);
		// Added before the completion checks below, so they include this result.
		_stageRecords.Add(_unprocessedStageRecord);

		_unprocessedLoot.Clear();
		_unprocessedStageRecord = null;

		progressEvent.IsCityComplete = IsComplete(stage.City, stage.Difficulty);
		progressEvent.IsCircuitComplete = IsCircuitComplete(stage.City.Circuit, stage.Difficulty);

		// Subscribers are notified before the save; the saved state has the unprocessed fields
		// already cleared.
		_onStageProgressUpdated.OnNext(progressEvent);
		TeamManager.SaveToDisk();

		return progressEvent;
	}

	public IObservable<StageProgressEvent> OnStageProgressUpdated => _onStageProgressUpdated;

	public IEnumerable<StageRecord> Records(Stage stage)
	{
		foreach(var stageRecord in _stageRecords)
		{
			if (stageRecord.StageId == stage.Id)
			{
				yield return stageRecord;
			}
		}
	}

	/// <summary>
	/// Looks up each record's stage through StageManager to get its city, matching every
	/// difficulty.
	/// </summary>
	public IEnumerable<StageRecord> Records(City city)
	{
		foreach(var stageRecord in _stageRecords)
		{
			if (StageManager.Inst.GetStage(stageRecord.StageId).City == city)
			{
				yield return stageRecord;
			}
		}
	}

	public IEnumerable<StageRecord> Records(City city, DifficultyEnum difficulty)
	{
		foreach(var stageRecord in _stageRecords)
		{
			var stage = StageManager.Inst.GetStage(stageRecord.StageId);
			if (stage.City == city && stage.Difficulty == difficulty)
			{
				yield return stageRecord;
			}
		}
	}

	/// <summary>
	/// A circuit without a prerequisite is always unlocked; otherwise its prerequisite must be
	/// complete at the same difficulty.
	/// </summary>
	public bool IsCircuitUnlocked(Circuit circuit, DifficultyEnum difficulty)
	{
		return circuit.Prereq == null || IsCircuitComplete(circuit.Prereq, difficulty);
	}

	/// <summary>
	/// Only a win on the circuit's last stage at that difficulty counts as completion.
	/// </summary>
	public bool IsCircuitComplete(Circuit circuit, DifficultyEnum difficulty)
	{
		return HasWon(circuit.LastStage(difficulty));
	}
	#endregion

	#region Reset
	/// <summary>
	/// Local midnight of today, independent of _lastResetDate.
	/// </summary>
	public DateTime LastNightlyReset => DateTime.Now.Date;
	#endregion

	public string Id { get; private set; }
	public ReactiveProperty<string> Name = new ReactiveProperty<string>();

	#region Team Level
	public int ExpLevel { get; private set; }
	private Subject<TeamLevelUpEvent> _onExpLevelUp = new Subject<TeamLevelUpEvent>();
	public IObservable<TeamLevelUpEvent> OnExpLevelChanged => _onExpLevelUp;
	public int ExpRequiredForLevel => TeamLevels.Get(ExpLevel).ExpRequired;
	public int ExpOnLevel  { get; private set; }

	/// <summary>
	/// The loop handles several levels from one grant. With 80 of 100 on level 1, adding 150 gives
	/// 230, then 130 on level 2; if level 2 needs 200 the loop stops there. Total exp is published
	/// once, after all level-ups.
	/// </summary>
	public void AddExp(int exp)
	{
		ExpOnLevel += exp;
		while(ExpOnLevel >= ExpRequiredForLevel) 
		{
			ExpOnLevel -= ExpRequiredForLevel;
			var prevStamina = Stamina;
			var prevGold = Gold;
			ExpLevel++;

			var newLevelData = TeamLevels.Get(ExpLevel);
			AddGold(newLevelData.GoldReward);
			// A level-up refills stamina up to the new level's MaxStamina; more than that is kept.
			if (Stamina < newLevelData.MaxStamina)
			{
				AddStamina(newLevelData.MaxStamina - Stamina);
			}
			// Kept by level so OnLevelIncreasedSlowFlow can replay this event when the animated
			// exp reaches that level.
			_levelUpEventsSent[newLevelData.Level] = new TeamLevelUpEvent {
				Level = newLevelData,
				PrevStamina = prevStamina,
				NewStamina = Stamina,
				PrevGold = prevGold,
				NewGold = Gold,
			};
			_onExpLevelUp.OnNext(_levelUpEventsSent[newLevelData.Level]); // this is used for tutorialization.
		}

		_onTotalExpIncreased.OnNext(TotalExp);
	}
	#endregion

	#region Dynamic UI State
	/// <summary>
	/// UniRx ReactiveProperty gives new subscribers the current value first, then each change.
	/// </summary>
	private ReactiveProperty<Circuit> _selectedCircuit = new ReactiveProperty<Circuit>();
	public IObservable<Circuit> OnSelectedCircuitChanged => _selectedCircuit;
	public Circuit SelectedCircuit
	{
		get { return _selectedCircuit.Value; }
		set { _selectedCircuit.Value = value; }
	}

	/// <summary>
	/// Walks forward from the first circuit and stops before the first locked circuit: if circuit 2
	/// is unlocked and circuit 3 is locked, it returns circuit 2.
	/// </summary>
	public Circuit MaxUnlockedCircuit(DifficultyEnum difficulty) 
	{
		var circuit = StageManager.Inst.Circuits.First();
		while (circuit.NextCircuit != null && IsCircuitUnlocked(circuit.NextCircuit, difficulty))
		{
			circuit = circuit.NextCircuit;
		}
		return circuit;
	}

	private ReactiveProperty<DifficultyEnum> _selectedDifficulty = new ReactiveProperty<DifficultyEnum>();
	public IObservable<DifficultyEnum> OnSelectedDifficultyChanged => _selectedDifficulty;
	public DifficultyEnum SelectedDifficulty
	{
		get { return _selectedDifficulty.Value; }
		set { _selectedDifficulty.Value = value; }
	}
	#endregion

	private Subject<int> _onTotalExpIncreased = new Subject<int>();
	/// <summary>
	/// Exp already on the current level plus the total needed to reach that level.
	/// </summary>
	public int TotalExp => ExpOnLevel + TeamLevels.TotalExpRequiredForLevel(ExpLevel);
	public IObservable<int> OnTotalExpIncreased => _onTotalExpIncreased;
	public IObservable<float> OnTotalExpIncreasedSlowFlow
	{
		get
		{
			// The rate argument is read fresh each time: 400 exp on level 4 gives 400 / 2 * 0.15 =
			// 30, and a low ExpOnLevel is floored at 10 * 0.15 = 1.5.
			return OnTotalExpIncreased.SlowFlowFloat(TotalExp, _ => 
			{
				return Mathf.Max(10, ExpOnLevel / Mathf.Sqrt(ExpLevel)) * .15f;
			});
		}
	}
	private Dictionary<int, TeamLevelUpEvent> _levelUpEventsSent = new Dictionary<int, TeamLevelUpEvent>();
	/// <summary>
	/// Turns the animated exp into levels. Skip(1) drops the starting level, so only crossings are
	/// emitted. Each crossed level must already have an entry from AddExp in _levelUpEventsSent.
	/// </summary>
	public IObservable<TeamLevelUpEvent> OnLevelIncreasedSlowFlow
	{
		get
		{
			return OnTotalExpIncreasedSlowFlow
				.Select(exp => TeamLevels.LevelForTotalExp(Mathf.FloorToInt(exp)))
				.DistinctUntilChanged()
				.Skip(1)
				.Select(level => _levelUpEventsSent[level]);
		}
	}

	#region Players
	private List<PlayerData> _players = new List<PlayerData>();
	public IEnumerable<PlayerData> AllPlayers => _players;
	/// <summary>
	/// Players with a slot in the formation; players without one count as bench.
	/// </summary>
	public IEnumerable<PlayerData> ActivePlayers(FormationEnum formation) => _players.Where(p => p.PositionInFormation(formation) != null);

	/// <summary>
	/// These averages need at least one active player, because LINQ Average throws on an empty
	/// sequence.
	/// </summary>
	public float AveragePlayerSpeed(FormationEnum formation) => (float)ActivePlayers(formation).Average(p => p.Speed);
	public float AveragePlayerAgility(FormationEnum formation) => (float)ActivePlayers(formation).Average(p => p.Agility);
	public float AveragePlayerStrength(FormationEnum formation) => (float)ActivePlayers(formation).Average(p => p.Strength);
	#endregion

	/// <summary>
	/// Same count as CityStars.
	/// </summary>
	public int StagesPassed(City city, DifficultyEnum difficulty)
	{
		return city.Stages(difficulty).Count(HasWon);
	}

	/// <summary>
	/// First unwon stage across all cities in StageManager order, or the very last stage once all
	/// are won.
	/// </summary>
	public Stage NextStage(DifficultyEnum difficulty) 
	{
		return StageManager.Inst.AllStages(difficulty).FirstOrDefault(s => !HasWon(s))
			?? StageManager.Inst.AllStages(difficulty).Last();
	}

	/// <summary>
	/// Real-money products always report affordable here; any other currency type throws.
	/// </summary>
	public bool CanAffordProduct(Product p)
	{
		var details = Products.Inst.Details(p);
		if (details.CurrencyType == CurrencyType.Cash)
		{
			return _cash.Value >= details.VirtualCost;
		}
		else if (details.CurrencyType == CurrencyType.Gold)
		{
			return _gold.Value >= details.VirtualCost;
		}
		else if (details.CurrencyType == CurrencyType.Real)
		{
			return true;
		}
		throw new UnityException("unknown currency type: " + details.CurrencyType);
	}

	public bool HasBenchPlayers(FormationEnum formation)
	{
		foreach(var player in AllPlayers)
		{
			if (player.PositionInFormation(formation) == null)
			{
				return true;
			}
		}
		return false;
	}

	#region tutorial state
	public bool HasActivatedABenchPlayer {get; set;}
	public bool HasActivatedATePlayer {get; set;}
	public bool HasActivatedAnRbPlayer {get; set;}
	public bool HasActivatedGear {get; set;}
	public bool HasActivatedExp {get; set;}
	public bool HasActivatedRbExp {get; set;}
	public bool HasUnlockedElite {get; set;}
	private RateChoice? _rateChoice; // null means we're still in the tutorial
	/// <summary>
	/// love is true for the three LoveYes variants. Setting any choice makes _rateChoice non-null,
	/// which ends the tutorial state.
	/// </summary>
	public void SetRateChoice(RateChoice rateChoice)
	{
		var love = rateChoice == RateChoice.LoveYes_RateLater ||
			rateChoice == RateChoice.LoveYes_RateNo ||
			rateChoice == RateChoice.LoveYes_RateYes;
		_rateChoice = rateChoice;
		Analytics.LogEvent("rate", new Dictionary<string,string> {
			{"love", love.ToString()},
			{"choice", _rateChoice.ToString()},
		});
	}

	/// <summary>
	/// Shown while the next Normal stage introduces exp and the exp feature has not been used yet.
	/// </summary>
	public bool ShouldShowExpActivationTutorial => NextStage(DifficultyEnum.Normal).StageIntro == StageIntroEnum.ExpIntro && !HasActivatedExp;
	/// <summary>
	/// LINQ First throws if the team has no tight end.
	/// </summary>
	public PlayerData ExpActivationTutorialTargetPlayer => AllPlayers.First(p => p.Category == PlayerCategory.TightEnd);

	public bool ShouldShowRbExpActivationTutorial => NextStage(DifficultyEnum.Normal).StageIntro == StageIntroEnum.RbExpIntro && !HasActivatedRbExp;
	public PlayerData RbExpActivationTutorialTargetPlayer => AllPlayers.First(p => p.Category == PlayerCategory.RunningBack);
	#endregion

	#region currency
	private ReactiveProperty<int> _gold = new ReactiveProperty<int>();
	public int Gold => _gold.Value;
	public void AddGold(int amount) => _gold.Value += amount;
	/// <summary>
	/// Throws without changing the balance when the amount exceeds it: with 12 gold, spending 15
	/// keeps 12. Adding does not check the sign of the amount.
	/// </summary>
	public void SpendGold(int amount)
	{
		if (amount > _gold.Value)
		{
			throw new UnityException("not enough gold to purchase");
		}
		_gold.Value -= amount;
	}
	public IObservable<int> OnGoldChanged => _gold;
	/// <summary>
	/// The slowed stream starts from the current gold and passes a constant 70 as its rate
	/// argument; stamina and cash below use 40 and 500.
	/// </summary>
	public IObservable<int> OnGoldChangedSlowFlow => OnGoldChanged.SlowFlowInt(Gold, _ => 70);

	private ReactiveProperty<int> _stamina = new ReactiveProperty<int>();
	public int Stamina => _stamina.Value;
	public void AddStamina(int amount) => _stamina.Value += amount;
	public void SpendStamina(int amount)
	{
		if (amount > _stamina.Value)
		{
			throw new UnityException("not enough stamina to purchase");
		}
		_stamina.Value -= amount;
	}
	public IObservable<int> OnStaminaChanged => _stamina;
	public IObservable<int> OnStaminaChangedSlowFlow => OnStaminaChanged.SlowFlowInt(Stamina, _ => 40);

	private ReactiveProperty<int> _cash = new ReactiveProperty<int>();
	public int Cash => _cash.Value;
	public void AddCash(int amount) => _cash.Value += amount;
	public void SpendCash(int amount)
	{
		if (amount > _cash.Value)
		{
			throw new UnityException("not enough cash to purchase");
		}
		_cash.Value -= amount;
	}
	public IObservable<int> OnCashChanged => _cash;
	public IObservable<int> OnCashChangedSlowFlow => OnCashChanged.SlowFlowInt(Cash, _ => 500);

	/// <summary>
	/// Assigned once in the constructor, whose subscription turns enough player cards into new
	/// players.
	/// </summary>
	public Inventory Inventory { get; private set; }
	#endregion

	private Subject<PlayerData> _onPlayerAdded = new Subject<PlayerData>();
	public IObservable<PlayerData> OnPlayerAdded => _onPlayerAdded;

	public Color Color1 => 0x4BFF34.Col();
	public Color Color2 => 0xD233A4.Col();
	public Color Color3 => 0x232125.Col();

	/// <summary>
	/// Reports only the number of resets processed.
	/// </summary>
	public string GetDebugInfoString()
	{
		return "resets: " + ResetsProcessed;
	}
}
