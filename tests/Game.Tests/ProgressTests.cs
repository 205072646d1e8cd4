/*
 * Boots the whole program with launch arguments and checks team progress through the files it
 * saves, the team it loads and the rules that change team values. Menus_Home with
 * _startupStageIndex replays the Normal stages before that index and saves. Restart stands for a
 * new process by resetting the engine loop and clearing TeamManager.Selected, so whatever a
 * Persisted launch then shows can only come from disk. Boot returns the mode it ends in, such as
 * "menu" or "match", or null when loading fails. Tests that skip booting build only a StageManager
 * and the base team, and rely on its 12 gold and 80 stamina.
 */
using System.Buffers.Text;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UniRx;
using UnityEngine;
using Xunit;

/// <summary>
/// Team progress: saves, stage results, stamina and the launch modes that replay progress.
/// </summary>
public class ProgressTests : GameTest {
  static Stage Normal(int index) {
    return StageManager.Inst.StageForIndex(DifficultyEnum.Normal, index);
  }

  /// <summary>
  /// Serializes the whole team to one string, so two teams can be compared field for field.
  /// </summary>
  static string Json(TeamData team) {
    return MiniJSON.Json.Serialize(team.Serialize());
  }

  // A new world holding only what the team rules read (StageManager), with the base team selected.
  static TeamData BaseTeam() {
    new GameObject("StageManager").AddComponent<StageManager>();
    TeamManager.InitializeWithBaseTeam();
    return TeamManager.Selected;
  }

  // A later start of the program: a fresh world and no team in memory, as in a new process.
  static string Restart(params string[] args) {
    // Resetting the engine loop and clearing Selected leave Boot nothing from the earlier run
    // except what was persisted.
    EngineLoop.Reset();
    typeof(TeamManager).GetProperty("Selected").SetValue(null, null);
    return Program.Boot(args);
  }

  [Fact]
  public void MenusHomeSavesTheReplayedWinsAndPersistedLoadsThem() {
    Assert.Equal("menu", Program.Boot("_launchMode=Menus_Home", "_startupStageIndex=4"));
    // The save is a JSON Web Token; it is decoded here without checking its signature, only to
    // read the payload.
    var saved = JWT.JsonWebToken.DecodeToObject<Dictionary<string, object>>(File.ReadAllText(SavePath("save1.dat")), "", shouldVerify: false);
    var records = saved["StageRecords"].AsJsonListOfObj();
    // Index 4 gives four won records, for Normal stages 0 to 3 in that order.
    Assert.Equal(Enumerable.Range(0, 4).Select(i => (long)Normal(i).Id), records.Select(r => (long)r["Id"]));
    Assert.All(records, r => Assert.Equal(1L, r["S"]));
    Assert.False((bool)saved["HasUnlockedElite"]);
    TeamManager.LoadFromDisk();
    // Loading the file back gives a team that serializes to exactly the saved payload.
    Assert.Equal(MiniJSON.Json.Serialize(saved), Json(TeamManager.Selected));

    // A Persisted launch in a fresh world finds the same four wins.
    Assert.Equal("menu", Restart("_launchMode=Persisted"));
    Assert.All(Enumerable.Range(0, 4), i => Assert.True(TeamManager.Selected.HasWon(Normal(i))));
    Assert.Empty(Errors);
  }

  [Fact]
  public void AnEditedSave1IsSkippedForSave2AndNoValidSaveGivesTheBaseTeam() {
    Program.Boot("_launchMode=Menus_Home", "_startupStageIndex=2");
    var before = Json(TeamManager.Selected);
    var parts = File.ReadAllText(SavePath("save1.dat")).Split('.');
    var payload = Encoding.UTF8.GetString(Base64Url.DecodeFromChars(parts[1]));
    // Rewriting the payload's gold from the base 12 to 9999 leaves the signature stale, so
    // save1.dat no longer loads; the replaced text must be present in the payload for the edit to
    // take effect.
    parts[1] = Base64Url.EncodeToString(Encoding.UTF8.GetBytes(payload.Replace("\"Gold\":12", "\"Gold\":9999")));
    File.WriteAllText(SavePath("save1.dat"), string.Join(".", parts));

    // Loading falls back to save2.dat, which holds the same team, and logs the save1 failure.
    Assert.Equal("menu", Restart("_launchMode=Persisted"));
    Assert.Contains(Errors, e => e.StartsWith("Failed to load from " + SavePath("save1.dat")));
    Assert.Equal(before, Json(TeamManager.Selected));

    // With both saves unreadable, the base team is loaded with no wins, and Boot ends in "match"
    // instead of "menu".
    File.WriteAllText(SavePath("save2.dat"), "broken");
    Assert.Equal("match", Restart("_launchMode=Persisted"));
    Assert.Contains("All saves are invalid.  Reverting to base team", Errors);
    Assert.Equal(0, TeamManager.Selected.TotalWins);
  }

  [Fact]
  public void OverrideLoadPathLoadsPlainJsonAndFailsLoudly() {
    Program.Boot("_launchMode=Menus_Home", "_startupStageIndex=2");
    var before = Json(TeamManager.Selected);
    var path = SavePath("override.json");
    // The override holds the team as plain JSON rather than a token, and the saves are deleted, so
    // the loaded team can only come from the override.
    File.WriteAllText(path, before);
    TeamManager.DeleteSaves();
    Assert.Equal("menu", Restart("_launchMode=Persisted", "_overrideLoadPath=" + path));
    Assert.Equal(before, Json(TeamManager.Selected));

    File.WriteAllText(path, "not json");
    // Unparsable override content stops the launch: Boot returns null and the exception is logged.
    Assert.Null(Restart("_launchMode=Persisted", "_overrideLoadPath=" + path));
    Assert.Contains("UnityException: unable to load from " + path, Errors);
  }

  [Fact]
  public void AStageResultGivesExpLootCashAndARecordAndIsSaved() {
    Program.Boot("_launchMode=Menus_Home", "_startupStageIndex=1");
    var team = TeamManager.Selected;
    var stage = Normal(1);
    var formation = FormationEnum.SingleBack_Seven;
    // The fielded players and their exp are captured before the result is processed.
    var fielded = team.Players(formation).ToList();
    var exp = fielded.Select(p => p.TotalExp).ToList();
    var (teamExp, cash, players, sleds) = (team.TotalExp, team.Cash, team.AllPlayers.Count(), team.Inventory.Quantity(Gear.SledPushBronze));
    var loot = new Inventory();
    loot.Add(new InventoryItem(Gear.SledPushBronze), 2);
    loot.Add(new InventoryItem(Character.RookieTE));

    // Recording only stores the result; the win, exp and loot take effect in ProcessRecordedStage.
    team.RecordStageCompletion(stage, formation, true, loot);
    Assert.False(team.HasWon(stage));
    team.ProcessRecordedStage();

    // Each fielded player gets the stage exp divided by their count, rounded up: for example, 10
    // exp over 7 players gives ceil(1.43) = 2 each.
    var share = Mathf.CeilToInt(stage.Exp / (float)fielded.Count);
    Assert.Equal(exp.Select(e => e + share), fielded.Select(p => p.TotalExp));
    Assert.Equal(teamExp + stage.TeamExp, team.TotalExp);
    Assert.Equal(cash + stage.Cash, team.Cash);
    Assert.Equal(sleds + 2, team.Inventory.Quantity(Gear.SledPushBronze));
    // A character card in the loot unlocks that player instead of staying in the inventory.
    Assert.True(team.HasUnlockedPlayer(Character.RookieTE));
    Assert.Equal(players + 1, team.AllPlayers.Count());
    Assert.False(team.Inventory.Contains(Character.RookieTE));
    Assert.True(team.HasWon(stage));
    Assert.Null(team.UnprocessedStageRecord);
    Assert.Empty(team.UnprocessedLoot);
    // Processing again with no pending record throws.
    Assert.Throws<UnityException>(() => team.ProcessRecordedStage());

    // Processing saved the team by itself: the reloaded team has the win without a SaveToDisk call
    // here.
    TeamManager.LoadFromDisk();
    Assert.True(TeamManager.Selected.HasWon(stage));
  }

  [Fact]
  public void ReplayedStagesSpendStaminaThatLevelUpsRefillThenBuyItWithGoldOrForceAReset() {
    // 80 stamina, 12 a stage: the level-ups to 2 and 3 refill it to 60, so fourteen stages need
    // no purchase and no reset, and leave 12.
    Assert.Equal("menu", Program.Boot("_launchMode=Menus_Home", "_startupStageIndex=14"));
    var team = TeamManager.Selected;
    Assert.Equal(3, team.ExpLevel);
    // The base 12 gold plus 12 for each level-up, to 2 and to 3.
    Assert.Equal(12 + 12 + 12, team.Gold);
    Assert.Equal(0, team.ResetsProcessed);
    Assert.Equal(60 - 4 * 12, team.Stamina);
    // The first circuit's final Normal round (id 14) was won on the way.
    Assert.True(team.HasUnlockedElite);

    // Short of stamina, the launcher buys Stamina_1 (80) for 20 of the 36 gold; short again with
    // 16 gold, it forces a reset to 60.
    var forceSpend = typeof(Launcher).GetMethod("ForceSpendStamina", BindingFlags.NonPublic | BindingFlags.Instance);
    // ForceSpendStamina is private, so it is invoked by reflection on Launcher.Inst. Traced: 12 +
    // 80 - 24 = 68 stamina and 36 - 20 = 16 gold.
    forceSpend.Invoke(Launcher.Inst, new object[] { 24 });
    Assert.Equal(12 + 80 - 24, team.Stamina);
    Assert.Equal(36 - Products.Inst.Details(Product.Stamina_1).VirtualCost, team.Gold);
    // Spending 60 of 68 leaves 8, below the 12 asked next, and 16 gold cannot buy Stamina_1, so
    // the next call resets instead.
    team.SpendStamina(60);
    forceSpend.Invoke(Launcher.Inst, new object[] { 12 });
    Assert.Equal(1, team.ResetsProcessed);
    // The reset refills to 60 before the 12 is spent, which leaves 48, and counts once in
    // ResetsProcessed.
    Assert.Equal(60 - 12, team.Stamina);
    Assert.Equal(Product.Stamina_1, team.NextStaminaPurchaseProduct);
  }

  [Fact]
  public void APendingResultIsProcessedAtLaunchThenGearIsEquippedAndBoostersSpent() {
    Program.Boot("_launchMode=Menus_Home", "_startupStageIndex=1");
    var team = TeamManager.Selected;
    var lineman = team.AllPlayers.Single(p => p.Character.Character == Character.RookieOL);
    var loot = new Inventory();
    // The loot holds the gear for every promotion slot of the lineman, so processing at launch can
    // fill all slots and promote him.
    for (int slot = 0; slot < lineman.PromotionLevelRequirementsCount; slot++) {
      loot.Add(new InventoryItem(lineman.PromotionLevelRequirement(slot).Gear));
    }
    loot.Add(new InventoryItem(Consumable.ExpBronze));
    // A new card: the player it unlocks gets no share of the stage's exp, so it has the least.
    loot.Add(new InventoryItem(Character.RookieTE));
    team.RecordStageCompletion(Normal(1), FormationEnum.SingleBack_Seven, true, loot);
    // Saved with the result still pending; the restart is what processes it.
    TeamManager.SaveToDisk();

    Assert.Equal("menu", Restart("_launchMode=Persisted"));
    // Restart replaces TeamManager.Selected, so the team and the lineman are read again from the
    // loaded team.
    team = TeamManager.Selected;
    Assert.Null(team.UnprocessedStageRecord);
    Assert.True(team.HasWon(Normal(1)));
    lineman = team.AllPlayers.Single(p => p.Character.Character == Character.RookieOL);
    Assert.Equal(PromotionLevel.Bronze2, lineman.PromotionLevel);
    Assert.False(team.Inventory.Contains(Consumable.ExpBronze));
    var rookie = team.AllPlayers.Single(p => p.Character.Character == Character.RookieTE);
    Assert.Equal(ConsumableItems.Get(Consumable.ExpBronze).ExpBoostAmount, rookie.TotalExp);
  }

  [Fact]
  public void RemovingMoreThanHeldThrowsAndChangesNothing() {
    var inventory = new Inventory();
    inventory.Add(new InventoryItem(Gear.TirePullBronze), 2);
    var changes = 0;
    inventory.OnItemQuantityChanged.Subscribe(_ => changes++);

    // Removing 3 of 2, or an item not held, throws before any change: the quantity and the event
    // count stay the same.
    Assert.Throws<UnityException>(() => inventory.Remove(Gear.TirePullBronze, 3));
    Assert.Throws<UnityException>(() => inventory.Remove(Gear.SledPushBronze, 1));
    Assert.Equal(2, inventory.Quantity(Gear.TirePullBronze));
    Assert.Equal(0, changes);

    // Removing the whole quantity drops the item's entry, which leaves Items empty.
    inventory.Remove(Gear.TirePullBronze, 2);
    Assert.False(inventory.Contains(Gear.TirePullBronze));
    Assert.Empty(inventory.Items);
  }

  [Fact]
  public void SpendingMoreGoldOrStaminaThanHeldThrowsAndKeepsTheBalance() {
    var team = BaseTeam();
    // One more than the balance throws and leaves the 12 gold and 80 stamina untouched; spending
    // exactly the balance is allowed and reaches 0.
    Assert.Throws<UnityException>(() => team.SpendGold(team.Gold + 1));
    Assert.Throws<UnityException>(() => team.SpendStamina(team.Stamina + 1));
    Assert.Equal(12, team.Gold);
    Assert.Equal(80, team.Stamina);
    team.SpendStamina(80);
    Assert.Equal(0, team.Stamina);
  }

  [Fact]
  public void TeamExpPassesSeveralLevelsCarryingTheRestAndPayingEachLevelsGoldAndStamina() {
    var team = BaseTeam();
    var levelUps = new List<TeamLevelUpEvent>();
    team.OnExpLevelChanged.Subscribe(levelUps.Add);
    // Traced: 25 exp reaches level 2 with the 80 stamina kept, spending 70 leaves 10, and 57 more
    // passes levels 3 and 4 at 25 each and leaves 7 on level 4.
    team.AddExp(25);
    team.SpendStamina(70);
    team.AddExp(25 + 25 + 7);
    Assert.Equal(4, team.ExpLevel);
    Assert.Equal(7, team.ExpOnLevel);
    Assert.Equal(new[] { 2, 3, 4 }, levelUps.Select(e => e.Level.Level));
    // Levels 2 and 3 pay 12 gold each, and level 4 pays none.
    Assert.Equal(12 + 12 + 12 + 0, team.Gold);
    // Each level-up refills stamina to its MaxStamina (60, 60, 63); the base team's 80 is kept.
    Assert.Equal(new[] { 80, 10, 60 }, levelUps.Select(e => e.PrevStamina));
    Assert.Equal(new[] { 80, 60, 63 }, levelUps.Select(e => e.NewStamina));
    Assert.Equal(63, team.Stamina);
  }

  [Fact]
  public void TheDebugViewReachesAndLoadsTheTopTeamLevel() {
    var team = BaseTeam();
    // reaching is created at level 1 and sees the team reach level 90 after its first frame;
    // loading is created with the team already at that level.
    var reaching = new GameObject("DebugView").AddComponent<TeamDataDebugView>();
    RunFrames(1);
    team.AddExp(TeamLevels.TotalExpRequiredForLevel(90));
    var loading = new GameObject("DebugView").AddComponent<TeamDataDebugView>();
    RunFrames(1);
    Assert.Empty(Errors);
    Assert.All(new[] { reaching, loading }, view => {
      Assert.Equal(90, view._level);
      Assert.Equal(TeamLevels.Get(90).MaxHeroLevel, view._nextMaxHeroLevel);
    });
  }

  [Fact]
  public void SaveDatesReadBackAfterTheLocaleChanges() {
    var culture = CultureInfo.CurrentCulture;
    var time = new System.DateTime(2024, 1, 5, 15, 4, 5);
    try {
      // en-US and en-GB order day and month differently, so a date stored with culture-dependent
      // formatting would read back wrong or fail to parse.
      CultureInfo.CurrentCulture = new CultureInfo("en-US");
      Program.Boot("_launchMode=Menus_Home", "_startupStageIndex=1");
      TeamManager.Selected.RecordStageCompletion(Normal(1), FormationEnum.SingleBack_Seven, true, new Inventory());
      // A stage record's time and the team's private last reset date are both set, so both stored
      // dates are checked.
      TeamManager.Selected.UnprocessedStageRecord.Time = time;
      var lastReset = typeof(TeamData).GetField("_lastResetDate", BindingFlags.NonPublic | BindingFlags.Instance);
      lastReset.SetValue(TeamManager.Selected, time);
      TeamManager.SaveToDisk();
      CultureInfo.CurrentCulture = new CultureInfo("en-GB");
      Assert.Equal("menu", Restart("_launchMode=Persisted"));
      Assert.Equal(time, TeamManager.Selected.Records(Normal(1)).Single().Time);
      Assert.Equal(time, lastReset.GetValue(TeamManager.Selected));
    } finally {
      CultureInfo.CurrentCulture = culture;
    }
  }

  [Fact]
  public void PlayerLevelsStopAtTheTeamsMaxHeroLevelUntilTheTeamLevelsUp() {
    var team = BaseTeam();
    var player = team.AllPlayers.First();
    // Far more exp than needed stops at team level 1's MaxHeroLevel, with that level's bar full.
    player.AddExp(100000);
    Assert.Equal(TeamLevels.Get(1).MaxHeroLevel, player.ExpLevel);
    Assert.Equal(player.ExpRequiredForLevel, player.ExpOnLevel);

    // 25 team exp reaches team level 2; one more player exp then completes the full bar and leaves
    // 1 on the next level, which reaches level 2's MaxHeroLevel.
    team.AddExp(25);
    player.AddExp(1);
    Assert.Equal(TeamLevels.Get(2).MaxHeroLevel, player.ExpLevel);
    Assert.Equal(1, player.ExpOnLevel);
  }

  [Fact]
  public void GearSlotsNeedTheGearAndLevelAndAllSlotsMetPromote() {
    var team = BaseTeam();
    var lineman = team.AllPlayers.Single(p => p.Character.Character == Character.RookieOL);
    var gear = team.Inventory;
    // Slot 0 wants BenchTrainingBronze (player level 2), slot 4 the Shoes (level 1).
    Assert.Equal(GearSlotState.Unequippable, lineman.PromotionLevelRequirementState(0, gear));
    gear.Add(new InventoryItem(lineman.PromotionLevelRequirement(0).Gear));
    Assert.Equal(GearSlotState.Unequippable_LevelUnmet, lineman.PromotionLevelRequirementState(0, gear));
    gear.Add(new InventoryItem(lineman.PromotionLevelRequirement(4).Gear));
    Assert.Equal(GearSlotState.Equippable, lineman.PromotionLevelRequirementState(4, gear));
    // Equipping takes the gear out of the inventory and marks the slot Equipped; promotion still
    // throws while other slots are unmet.
    lineman.FulFillPromotionLevelRequirement(4, gear);
    Assert.Equal(GearSlotState.Equipped, lineman.PromotionLevelRequirementState(4, gear));
    Assert.Throws<UnityException>(() => lineman.IncreasePromotionLevel());

    for (int slot = 1; slot < lineman.PromotionLevelRequirementsCount; slot++) {
      if (slot != 4) gear.Add(new InventoryItem(lineman.PromotionLevelRequirement(slot).Gear));
    }
    // Player level 2 meets slot 0's level requirement.
    lineman.OverrideExpLevel(2);
    for (int slot = 0; slot < lineman.PromotionLevelRequirementsCount; slot++) {
      if (slot != 4) lineman.FulFillPromotionLevelRequirement(slot, gear);
    }
    // Every gear item added was used up by equipping.
    Assert.Equal(0, gear.TotalQuantity);
    lineman.IncreasePromotionLevel();
    // After promotion the slots belong to the new level, so slot 4 reads as unmet again.
    Assert.Equal(PromotionLevel.Bronze2, lineman.PromotionLevel);
    Assert.False(lineman.PromotionLevelRequirementIsMet(4));
    Assert.True(lineman.IsPromotionLevelMaxed());
  }
}
