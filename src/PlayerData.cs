/*
 * Holds one hero's progression: its character data, experience level and exp gained on that level,
 * a promotion level with one obtained flag per required gear slot, and the hero's position in each
 * formation. Stats are worked out on each read from base and growth values, the exp level and
 * promotion boosts, and equipment boosts are added only to the figures not marked Unboosted.
 * AddExp rolls levels over up to the team's cap and publishes the new total, which the slow-flow
 * observables turn into smoothed progress and level-up streams. Promotion goes in steps: each
 * slot's gear is taken from an inventory to set its flag, and once every flag is set
 * IncreasePromotionLevel raises the level by one and clears them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using System.Linq;

public class PlayerData {
  private CharacterData _character;
  private PromotionLevel _promotionLevel;
  private Subject<int> _onTotalExpIncreased = new Subject<int>();
  /// <summary>
  /// Starts at SlotCount entries, but Deserialize replaces the array with however many flags were
  /// stored.
  /// </summary>
  private bool[] _promotionLevelItemsObtained = new bool[PlayerPromotionLevels.SlotCount];
  private Subject<int> _onPromotionLevelRequirementMet = new Subject<int>();
  private Subject<Unit> _onPromotionLeveledUp = new Subject<Unit>();
  /// <summary>
  /// A formation missing from this map means the hero is benched there.
  /// </summary>
  public Dictionary<FormationEnum, int> _formationPositions = new Dictionary<FormationEnum, int>(); // formation => position in formation
  /// <summary>
  /// Private, so instances come only from Create or Deserialize.
  /// </summary>
  PlayerData() {}

  public Dictionary<string, object> Serialize() {
    var d = new Dictionary<string, object>();
    d.Add("Character", (int) _character.Character);
    d.Add("ExpLevel", ExpLevel);
    d.Add("ExpOnLevel", ExpOnLevel);
    d.Add("PromotionLevel", (int) PromotionLevel);
    d.Add("PromotionLevelItemsObtained", _promotionLevelItemsObtained);
    d.Add("FormationPositions", _formationPositions.Select(p => {
      var args = new Dictionary<string, object>();
      args.Add("Formation", (int) p.Key);
      args.Add("Position", p.Value);
      return args;
    }).ToList());
    return d;
  }

  /// <summary>
  /// The initializer sets PromotionLevel before the flags on purpose: the PromotionLevel setter
  /// clears every flag, so the other order would wipe the loaded ones. Numbers are unboxed through
  /// long, as the stored values must be boxed longs.
  /// </summary>
  public static PlayerData Deserialize(Dictionary<string, object> d, TeamData team) {
    var formations = d["FormationPositions"].AsJsonListOfObj();
    return new PlayerData {
      Team = team,
      _character = Characters.Get((Character) (int) (long) d["Character"]),
      ExpLevel = (int) (long) d["ExpLevel"],
      ExpOnLevel = (int) (long) d["ExpOnLevel"],
      PromotionLevel = (PromotionLevel) (int) (long) d["PromotionLevel"],
      _promotionLevelItemsObtained = d["PromotionLevelItemsObtained"].AsJsonListOf<bool>().ToArray(),
      _formationPositions = formations.ToDictionary(e => (FormationEnum) (int) (long) e["Formation"], e => (int) (long) e["Position"])
    };
  }

  /// <summary>
  /// A fresh hero starts at level 1 with 0 exp on that level, at Bronze, and in no formation.
  /// </summary>
  public static PlayerData Create(TeamData team, Character character) {
    return new PlayerData {
      _character = Characters.Get(character),
      ExpLevel = 1,
      PromotionLevel = global::PromotionLevel.Bronze,
      Team = team
    };
  }

  public static PlayerData Create(TeamData team, Character character, PromotionLevel promotionLevel, int expLevel, Vector2 formationPositionOffset = default(Vector2)) {
    return new PlayerData {
      _character = Characters.Get(character),
      ExpLevel = expLevel,
      PromotionLevel = promotionLevel,
      Team = team,
      FormationPositionOffset = formationPositionOffset
    };
  }

  public TeamData Team {
    get; private set;
  }
  public CharacterData Character {
    get {
      return _character;
    }
  }
  public void OverrideExpLevel(int expLevel) {
    ExpLevel = expLevel;
  }

  public Sprite Portrait {
    get { return _character.Portrait; }
  }

  public string Name {
    get { return _character.Name; }
  }

  public Vector2 FormationPositionOffset { get; set; }

  public int ExpLevel {
    get; private set;
  }
  public int ExpRequiredForLevel {
    get {
      return PlayerExpLevels.Get(ExpLevel).ExpRequired;
    }
  }
  public int ExpOnLevel {
    get; private set;
  }
  /// <summary>
  /// Team must be set, since the team level caps how far levels roll.
  /// </summary>
  public void AddExp(int exp) {
    // Example: level 3 needing 100, holding 80, AddExp(150) gives 230, so the hero reaches level 4
    // with 130; if level 4 needs 200 the loop stops there.
    ExpOnLevel += exp;
    // Levels keep rolling over while enough exp remains and the hero is below the team's
    // hero-level cap.
    while (ExpOnLevel >= ExpRequiredForLevel && ExpLevel < TeamLevels.Get(Team.ExpLevel).MaxHeroLevel) {
      ExpOnLevel -= ExpRequiredForLevel;
      ExpLevel++;
    }
    // At the cap the loop exits with exp possibly above the bar; clamping discards the surplus.
    // Example: needing 100 with 250 leaves 100.
    ExpOnLevel = Mathf.Min(ExpRequiredForLevel, ExpOnLevel);

    _onTotalExpIncreased.OnNext(TotalExp);
  }

  public int TotalExp {
    get {
      // Cumulative exp: the table total needed to reach the current level plus the exp gained on
      // it.
      return ExpOnLevel + PlayerExpLevels.Get(ExpLevel).TotalExpRequired;
    }
  }

  public IObservable<int> OnTotalExpIncreased {
    get {
      return _onTotalExpIncreased;
    }
  }
  public IObservable<float> OnTotalExpIncreasedSlowFlow {
    get {
      return OnTotalExpIncreased.SlowFlowFloat(TotalExp, exp => 
        ExpRequiredForLevel / 3f
      );
    }
  }
  /// <summary>
  /// Turns a smoothed total back into a fraction of a level. Example: total 250 on a level whose
  /// TotalExpRequired is 200 and ExpRequired is 100 gives (250 - 200) / 100 = 0.5.
  /// </summary>
  public IObservable<float> OnExpLevelProgressUpdatedSlowFlow {
    get {
      return OnTotalExpIncreasedSlowFlow.Select (total => {
        var level = PlayerExpLevels.LevelForTotalExp (Mathf.FloorToInt(total));
        float exp = total - level.TotalExpRequired;
        return exp / level.ExpRequired;
      });
    }
  }
  public IObservable<int> OnLevelIncreasedSlowFlow {
    get {
      // DistinctUntilChanged drops repeated levels, and Skip(1) drops the first distinct value, so
      // only later level changes are emitted.
      return OnTotalExpIncreasedSlowFlow.Select(exp => 
          PlayerExpLevels.LevelForTotalExp(Mathf.FloorToInt(exp)).Level).DistinctUntilChanged().Skip(1);
    }
  }


  public PromotionLevel PromotionLevel {
    get { return _promotionLevel; }
    // Every assignment, including those in Create and Deserialize, clears all slot flags and emits
    // on the level-up subject.
    private set {
      _promotionLevel = value;
      for (int i = 0; i < _promotionLevelItemsObtained.Length; i++) {
        _promotionLevelItemsObtained[i] = false;
      }
      _onPromotionLeveledUp.OnNext(Unit.Default);
    }
  }
  /// <summary>
  /// True when some slot could be filled now, or when all slots are filled and the character has
  /// another level to reach.
  /// </summary>
  public bool HasPromotionLevelAction(Inventory inventory) {
    for (int i = 0; i < _promotionLevelItemsObtained.Length; i++) {
      if (PromotionLevelRequirementState(i, inventory) == GearSlotState.Equippable)  {
        return true;
      }
    }
    return AllPromotionLevelRequirementsMet() && !IsPromotionLevelMaxed();
  }
  public int PromotionLevelRequirementsCount {
    get {
      return PlayerPromotionLevels.SlotCount;
    }
  }
  public GearItemData PromotionLevelRequirement(int slot) {
    return _character.PromotionLevelRequirement(_promotionLevel, slot);
  }
  public bool PromotionLevelRequirementIsMet(int atIndex) {
    return _promotionLevelItemsObtained[atIndex];
  }
  public bool AllPromotionLevelRequirementsMet() {
    return _promotionLevelItemsObtained.All(isObtained => isObtained);
  }
  public void IncreasePromotionLevel() {
    Debug.Log("increasing promotion level");
    if (!AllPromotionLevelRequirementsMet()) {
      throw new UnityException("promotion level requirements not yet met");
    }
    // Steps to the next enum value by adding 1 to its integer value.
    PromotionLevel = (global::PromotionLevel)((int)PromotionLevel + 1);
  }
  public bool IsPromotionLevelMaxed() {
    return _character.IsMaxPromotionLevel(_promotionLevel);
  }
  /// <summary>
  /// The gear is taken from the inventory first; if Remove throws because none is held, the flag
  /// stays unset and nothing is emitted.
  /// </summary>
  public void FulFillPromotionLevelRequirement(int index, Inventory inventory) {
    inventory.Remove(PromotionLevelRequirement(index).Gear, 1);
    _promotionLevelItemsObtained[index] = true;
    _onPromotionLevelRequirementMet.OnNext(index);
  }
  /// <summary>
  /// An obtained slot wins first; otherwise holding the gear counts as Equippable only if the
  /// hero's level meets the item's MinPlayerLevel, and as LevelUnmet if it does not.
  /// </summary>
  public GearSlotState PromotionLevelRequirementState(int index, Inventory inventory) {
    var needed = PromotionLevelRequirement(index);
    if (_promotionLevelItemsObtained[index]) {
      return GearSlotState.Equipped;
    } else if (inventory.Contains(needed.Gear) && needed.MinPlayerLevel <= ExpLevel) {
      return GearSlotState.Equippable;
    } else if (inventory.Contains(needed.Gear)) {
      return GearSlotState.Unequippable_LevelUnmet;
    } else {
      return GearSlotState.Unequippable;
    }
  }
  /// <summary>
  /// Throws when no slot is Equippable, so callers must know that one is before calling.
  /// </summary>
  public int FirstEquippableSlotIndex(Inventory inventory) {
    for (int i = 0; i < _promotionLevelItemsObtained.Length; i++) {
      if (PromotionLevelRequirementState(i, inventory) == GearSlotState.Equippable) {
        return i;
      }
    }
    throw new ApplicationException("unable to locate equippable");
  }
  public IObservable<int> OnPromotionLevelRequirementMet {
    get {
      return _onPromotionLevelRequirementMet;
    }
  }
  public IObservable<Unit> OnPromitionLeveledUp {
    get {
      return _onPromotionLeveledUp;
    }
  }
  /// <summary>
  /// Null means the hero has no position in that formation.
  /// </summary>
  public int? PositionInFormation(FormationEnum formation) {
    return _formationPositions.ContainsKey(formation) ? (int?) _formationPositions[formation] : null;
  }
  public void Bench(FormationEnum formation) {
    _formationPositions.Remove(formation);
  }
  public void PositionInFormation(FormationEnum formation, int pos) {
    _formationPositions[formation] = pos;
  }

  public PlayerCategory Category {
    get {
      return _character.Category;
    }
  }
  public float SpeedGrowth {
    get {
      return _character.SpeedGrowth;
    }
  }
  public float AgilityGrowth {
    get {
      return _character.AgilityGrowth;
    }
  }
  public float StrengthGrowth {
    get {
      return _character.StrengthGrowth;
    }
  }

  /// <summary>
  /// The promotion boost counts in the Unboosted stats; EquipmentBoost also depends on which slot
  /// flags are set.
  /// </summary>
  int PromotionLevelBonus(PlayerAbility ability) {
    return PlayerPromotionLevels.TotalBoost(_character.Character, _promotionLevel, ability);
  }
  int EquipmentBonus(PlayerAbility ability) {
    return PlayerPromotionLevels.EquipmentBoost(_character.Character, _promotionLevel, _promotionLevelItemsObtained, ability);
  }

  public int Speed {
    get {
      return SpeedUnboosted + EquipmentBonus(PlayerAbility.Speed);
    }
  }
  public int SpeedUnboosted {
    get {
      // Truncates base plus growth before adding the boost. Example: base 10, growth 1.5 at level
      // 3 gives 14.5, which becomes 14.
      return (int)(_character.SpeedBase + _character.SpeedGrowth * ExpLevel) + PromotionLevelBonus(PlayerAbility.Speed);
    }
  }
  public int Agility {
    get {
      return AgilityUnboosted + EquipmentBonus(PlayerAbility.Agility);
    }
  }
  public int AgilityUnboosted {
    get {
      return (int)(_character.AgilityBase + _character.AgilityGrowth * ExpLevel) + PromotionLevelBonus(PlayerAbility.Agility);
    }
  }
  public int Strength {
    get {
      return StrengthUnboosted + EquipmentBonus(PlayerAbility.Strength);
    }
  }
  public int StrengthUnboosted {
    get {
      return (int)(_character.StrengthBase + _character.StrengthGrowth * ExpLevel) + PromotionLevelBonus(PlayerAbility.Strength);
    }
  }
  public int Hp {
    get {
      // Example: Strength 50 gives 900 Hp and 16 Armor, since 50 × 0.33 = 16.5 truncates to 16.
      return (int)(Strength * 18f);
    }
  }
  public int HpUnboosted {
    get {
      return (int)(StrengthUnboosted * 18f);
    }
  }
  public int Armor {
    get {
      return (int)(Strength * .33f);
    }
  }
  public int ArmorUnboosted {
    get {
      return (int)(StrengthUnboosted * .33f);
    }
  }
  public int Attack {
    get {
      // Agility heroes get 1.333 × Agility truncated, Speed heroes their Speed, and every other
      // primary ability falls back to Strength.
      switch (_character.PrimaryAbility) {
        case PlayerAbility.Agility:
          return (int) (Agility * 1.333f);
        case PlayerAbility.Speed:
          return Speed;
        default:
          return Strength;
      }
    }
  }
  public int AttackUnboosted {
    get {
      switch (_character.PrimaryAbility) {
        case PlayerAbility.Agility:
          return (int) (AgilityUnboosted * 1.333f);
        case PlayerAbility.Speed:
          return SpeedUnboosted;
        default:
          return StrengthUnboosted;
      }
    }
  }

  public int CritStrike {
    get {
      // About a third of Agility, truncated toward zero.
      return (int) (.3333f * Agility);
    }
  }
  public int CritStrikeUnboosted {
    get {
      return (int) (.3333f * AgilityUnboosted);
    }
  }
  public int MagicPower {
    get {
      return 2 * Speed;
    }
  }
  public int MagicPowerUnboosted {
    get {
      return 2 * SpeedUnboosted;
    }
  }

  public int TotalPowerRatingUnboosted {
    get {
      // Four times the sum of the three base abilities.
      return 4 * AgilityUnboosted + 4 * StrengthUnboosted + 4 * SpeedUnboosted;
    }
  }
  public int TotalPowerRating {
    get {
      return 4 * Agility + 4 * Strength + 4 * Speed;
    }
  }
  public int CatchAbility {
    get {
      return Agility;
    }
  }
}
