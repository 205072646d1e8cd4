/*
 * Builds a fixed static table of gear item records and looks them up by each Gear value's offset
 * from Gear.InventoryGearStart. The static constructor fills the table row by row through AddRow,
 * which turns up to three optional boosts into an array. Icons are attached afterwards through
 * RegisterIcon, and AssertAllSpritesRegistered walks every slot to confirm it has both a record
 * and an icon. Get reads a slot by the same offset.
 */
using UnityEngine;

public static class GearItems {
  /// <summary>
  /// Slot index is (int)gear - (int)Gear.InventoryGearStart, so a gear below the start or 18 or
  /// more past it throws IndexOutOfRangeException in every accessor.
  /// </summary>
  static GearItemData[] _data;
  static GearItems() {
    // The size of 18 matches the 18 AddRow calls below; a slot left unfilled stays null until
    // AssertAllSpritesRegistered reports it.
    _data = new GearItemData[18];
    // Arguments after the name are worth, minimum player level, tier, then three boost slots;
    // every row here fills only the first slot.
    AddRow(Gear.ShoesBronze, "Shoes", 300, 1, Bronze, Agility(2), NoBoost, NoBoost);
    AddRow(Gear.BenchTrainingBronze, "Bench Training", 300, 2, Bronze, Strength(2), NoBoost, NoBoost);
    AddRow(Gear.LadderDrillBronze, "Ladder Drill", 300, 1, Bronze, Agility(3), NoBoost, NoBoost);
    AddRow(Gear.ThreeConeDrillBronze, "Three Cone Drill", 300, 2, Bronze, Agility(2), NoBoost, NoBoost);
    AddRow(Gear.CatchRepsBronze, "Catch Reps", 300, 1, Bronze, Speed(2), NoBoost, NoBoost);
    AddRow(Gear.PassingDrillBronze, "Passing Drill", 300, 1, Bronze, Speed(2), NoBoost, NoBoost);
    AddRow(Gear.SledPushBronze, "Sled Push", 300, 2, Bronze, Strength(2), NoBoost, NoBoost);
    AddRow(Gear.TirePullBronze, "Tire Pull", 300, 1, Bronze, Strength(3), NoBoost, NoBoost);
    AddRow(Gear.Dash40YardsDrillBronze, "Dash 40 Yards Drill", 300, 1, Bronze, Agility(2), NoBoost, NoBoost);
    AddRow(Gear.ShoesSilver, "Shoes", 800, 2, Silver, Agility(2), NoBoost, NoBoost);
    AddRow(Gear.BenchTrainingSilver, "Bench Training", 800, 3, Silver, Strength(2), NoBoost, NoBoost);
    AddRow(Gear.LadderDrillSilver, "Ladder Drill", 800, 2, Silver, Agility(3), NoBoost, NoBoost);
    AddRow(Gear.ThreeConeDrillSilver, "Three Cone Drill", 800, 3, Silver, Agility(2), NoBoost, NoBoost);
    AddRow(Gear.CatchRepsSilver, "Catch Reps", 800, 2, Silver, Speed(2), NoBoost, NoBoost);
    AddRow(Gear.PassingDrillSilver, "Passing Drill", 800, 4, Silver, Speed(2), NoBoost, NoBoost);
    AddRow(Gear.SledPushSilver, "Sled Push", 800, 3, Silver, Strength(3), NoBoost, NoBoost);
    AddRow(Gear.TirePullSilver, "Tire Pull", 800, 5, Silver, Strength(2), NoBoost, NoBoost);
    AddRow(Gear.Dash40YardsDrillSilver, "Dash 40 Yards Drill", 800, 2, Silver, Agility(2), NoBoost, NoBoost);
  }
  /// <summary>
  /// Null boosts are skipped, so gaps close up: (Agility(2), null, Strength(1)) yields a
  /// two-element array in that order, and three nulls yield an empty array.
  /// </summary>
  static void AddRow(Gear gear, string name, int worth, int minPlayerLevel, InventoryItemTier tier, PlayerAbilityBoost? boost1, PlayerAbilityBoost? boost2, PlayerAbilityBoost? boost3) {
    var boosts = new System.Collections.Generic.List<PlayerAbilityBoost>();
    if (boost1.HasValue) {
      boosts.Add(boost1.Value);
    }
    if (boost2.HasValue) {
      boosts.Add(boost2.Value);
    }
    if (boost3.HasValue) {
      boosts.Add(boost3.Value);
    }
    // Adding the same gear twice overwrites the earlier row without warning.
    _data[(int)gear - (int)Gear.InventoryGearStart] = new GearItemData(gear, name, worth, minPlayerLevel, tier, boosts.ToArray());
  }
  static PlayerAbilityBoost Agility(int amount) { return new PlayerAbilityBoost(PlayerAbility.Agility, amount); }
  static PlayerAbilityBoost Strength(int amount) { return new PlayerAbilityBoost(PlayerAbility.Strength, amount); }
  static PlayerAbilityBoost Speed(int amount) { return new PlayerAbilityBoost(PlayerAbility.Speed, amount); }
  static InventoryItemTier Bronze { get { return InventoryItemTier.Bronze; } }
  static InventoryItemTier Silver { get { return InventoryItemTier.Silver; } }
  static InventoryItemTier Gold { get { return InventoryItemTier.Gold; } }
  static InventoryItemTier Platinum { get { return InventoryItemTier.Platinum; } }
  /// <summary>
  /// A null boost, which AddRow leaves out of the boosts array.
  /// </summary>
  static PlayerAbilityBoost? NoBoost { get { return null; } }
  /// <summary>
  /// The slot must already hold a record; a null slot throws NullReferenceException here.
  /// </summary>
  public static void RegisterIcon(Gear gear, Sprite sprite) { _data[(int)gear - (int)Gear.InventoryGearStart].SetIcon(sprite); }
  public static void AssertAllSpritesRegistered() {
    for (int i = 0; i < _data.Length; i++) {
      var gear = (Gear)(i + (int)Gear.InventoryGearStart);
      // The null check comes first so a missing record is reported before its Icon is read; the
      // first failing slot throws and the rest are not checked.
      if (_data[i] == null) {
        throw new UnityException("gear missing data " + gear);
      }
      if (_data[i].Icon == null) {
        throw new UnityException("gear icon missing for " + _data[i].Name);
      }
    }
  }
  /// <summary>
  /// Returns null for a gear in range whose row was never added.
  /// </summary>
  public static GearItemData Get(Gear gear) {
    return _data[(int)gear - (int)Gear.InventoryGearStart];
  }
}
