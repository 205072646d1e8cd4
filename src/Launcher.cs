/*
 * Persistent singleton that sets up team progress at startup and then loads the tutorial match,
 * the next match or the menu scene. LaunchWithTeamProgress chooses the save source from the launch
 * mode, can simulate wins up to the target stages, then picks the scene. CompleteStage and
 * ProcessUnprocessedStage apply stage results, gear, promotions and experience boosters to
 * TeamManager.Selected. LaunchLevel sets the screen orientation and starts the scene load as a
 * coroutine.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.Purchasing;

public class Launcher : MonoBehaviour {
  [SerializeField]
  [HideInInspector]
  int _startupStageIndex;
  [HideInInspector]
  [SerializeField]
  int _eliteStartupStageIndex;
  [SerializeField]
  DifficultyEnum _startupDifficulty;
  [SerializeField]
  LaunchMode _launchMode;
  [SerializeField]
  TutorialDirectLaunchPhase _tutorialPhase;
  [SerializeField]
  FakeStoreUIMode _fakeStoreUiMode;
  [SerializeField]
  string _overrideLoadPath;
  [SerializeField]
  bool _forceFullyEqupped;
  [SerializeField]
  bool _doExtraLastMatch;
  [SerializeField]
  CityEnum _lastMatchCity;

  /// <summary>
  /// Checks every currently loaded scene by name.
  /// </summary>
  bool IsSceneLoaded(string sceneName) {
    for (int i = 0; i < SceneManager.sceneCount; i++) {
      if (SceneManager.GetSceneAt(i).name == sceneName) {
        return true;
      }
    }
    return false;
  }
  IEnumerator LoadScene(string sceneName) {
    // Single mode unloads every other scene once the new one loads; this object survives because
    // Awake marks it DontDestroyOnLoad.
    yield return new WaitForSeconds(0.1f);
    yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);
  }
  /// <summary>
  /// Adds one item for each promotion slot's gear to the inventory without equipping it. Because
  /// the loop stops only once level - 1 is the max, the max level's own requirements are included
  /// too.
  /// </summary>
  void FullyEquipPlayers(TeamData team) {
    foreach (var p in team.AllPlayers) {
      for (var level = PromotionLevel.Bronze; !p.Character.IsMaxPromotionLevel(level - 1); level++) {
        for (int s = 0; s < PlayerPromotionLevels.SlotCount; s ++) {
          team.Inventory.Add(new InventoryItem(p.Character.PromotionLevelRequirement(level, s).Gear), 1);
        }
      }
    }
  }
  public void LaunchWithTeamProgress(
    Stage normalTargetStage,
    Stage eliteTargetStage,
    DifficultyEnum difficulty,
    LaunchMode launchMode,
    TutorialDirectLaunchPhase tutorialPhase,
    bool doExtraLastMatch = false,
    CityEnum lastMatchCity = CityEnum.C1_Pittsburgh
  ) {
    // Saves are wiped and the mode becomes Persisted, so the load below reads fresh data.
    if (launchMode == LaunchMode.PersistedFirstrun) {
      TeamManager.DeleteSaves();
      launchMode = LaunchMode.Persisted;
    }
    if (launchMode == LaunchMode.Persisted) {
      TeamManager.LoadFromDisk();
    }
    else {
      TeamManager.InitializeWithBaseTeam();
    }
    // Non-persisted modes start from the base team and record a win on every stage before the
    // target in each difficulty; TakeWhile stops at the target, so the target itself is not
    // completed, and if it is never matched every stage is completed.
    if (launchMode != LaunchMode.Persisted) {
      foreach (var stage in StageManager.Inst.AllStages(DifficultyEnum.Normal).TakeWhile(s => s != normalTargetStage)) {
        CompleteStage(stage, true);
      }
      foreach (var stage in StageManager.Inst.AllStages(DifficultyEnum.Elite).TakeWhile(s => s != eliteTargetStage)) {
        CompleteStage(stage, true);
      }
    }
    var firstStage = StageManager.Inst.AllStages(DifficultyEnum.Normal).First();
    var targetStage = difficulty == DifficultyEnum.Normal ? normalTargetStage : eliteTargetStage;
    // These two modes also record the target stage as a win or a loss before opening the menu.
    if (launchMode == LaunchMode.Menus_Victory) {
      CompleteStage(targetStage, true);
      LaunchMenus();
    }
    else if (launchMode == LaunchMode.Menus_Loss) {
      CompleteStage(targetStage, false);
      LaunchMenus();
    }
    else {
      ProcessUnprocessedStage();
      // The tutorial match is forced whenever the first normal stage has not been won, whatever
      // the launch mode.
      if (!TeamManager.Selected.HasWon(firstStage)) {
        MatchLaunchParams.Inst.TutorialPhase = tutorialPhase;
        LaunchScenario(firstStage, FormationEnum.SingleBack_Seven);
      }
      else if (launchMode == LaunchMode.Match) {
        LaunchNextStage(difficulty);
      }
      else if (launchMode == LaunchMode.Menus_Home) {
        LaunchMenus();
      }
      else {
        // The extra match records a win on the last stage of the chosen city using non-first-win
        // loot, and it spends no stamina.
        if (doExtraLastMatch) {
          var st = StageManager.Inst.GetCity(lastMatchCity).Stages(difficulty).Last();
          TeamManager.Selected.RecordStageCompletion(st, FormationEnum.SingleBack_Seven, true, st.CreateLootDrop(false).Items);
        }
        LaunchMenus();
      }
    }
    // This runs straight after the launch call, while the scene load is still waiting out its 0.1
    // second delay.
    if (_forceFullyEqupped) {
      FullyEquipPlayers(TeamManager.Selected);
    }
  }
  /// <summary>
  /// Makes at most one top-up attempt when stamina is short: it buys stamina with gold if the team
  /// can afford it, and otherwise forces a daily reset. It then spends the amount either way.
  /// </summary>
  void ForceSpendStamina(int amount) {
    if (TeamManager.Selected.Stamina < amount) {
      if (TeamManager.Selected.Gold >= Products.Inst.Details(TeamManager.Selected.NextStaminaPurchaseProduct).VirtualCost) {
        Products.Inst.Purchase(TeamManager.Selected.NextStaminaPurchaseProduct, "preInit");
        Debug.LogWarning("purchased pre init");
      }
      else {
        TeamManager.Selected.ProcessNextDayReset();
        Debug.LogWarning("Forced nightly reset " + TeamManager.Selected.ResetsProcessed);
      }
    }
    TeamManager.Selected.SpendStamina(amount);
  }

  void CompleteStage(Stage stage, bool isWin) {
    // Pending results are applied first so that HasWon below reflects them.
    ProcessUnprocessedStage();
    var team = TeamManager.Selected;
    team.SelectedCircuit = stage.City.Circuit;
    team.SelectedDifficulty = stage.Difficulty;
    var wasFirstWin = !team.HasWon(stage);
    var loot = stage.CreateLootDrop(wasFirstWin);
    // A win yields the first-win items plus the normal drop; a loss yields an empty inventory.
    var inventory = isWin ? loot.FirstWinningTdItems.Add(loot.Items) : new Inventory();
    ForceSpendStamina(stage.StaminaRequired);
    team.RecordStageCompletion(stage, FormationEnum.SingleBack_Seven, isWin, inventory);
  }

  public static Launcher Inst { get; private set; }

  public void Awake() {
    // A later copy destroys itself, so the first instance stays the only one across scene loads.
    if (Inst != null) {
      Destroy(gameObject);
      return;
    }
    Inst = this;
    DontDestroyOnLoad(gameObject);
  }
  public void Start() {
    LaunchWithTeamProgress(
      StageManager.Inst.StageForIndex(DifficultyEnum.Normal, StartupStageIndex),
      StageManager.Inst.StageForIndex(DifficultyEnum.Elite, EliteStartupStageIndex),
      _startupDifficulty,
      _launchMode,
      _tutorialPhase,
      _doExtraLastMatch,
      _lastMatchCity
    );
    // The store is initialized only after the launch logic above has run.
    Products.Inst.InitializeStore();
  }

  void ProcessUnprocessedStage() {
    // Processing a pending record reloads from disk, which can replace TeamManager.Selected; that
    // is why team is read afterwards.
    if (TeamManager.Selected.UnprocessedStageRecord != null) {
      TeamManager.Selected.ProcessRecordedStage();
      TeamManager.LoadFromDisk();
    }
    var team = TeamManager.Selected;
    team.AutoFillFormations();
    foreach (var p in team.AllPlayers) {
      for (int i = 0; i < p.PromotionLevelRequirementsCount; ++i) {
        // Every equippable slot is filled, then the player is promoted at most one level per call.
        if (p.PromotionLevelRequirementState(i, team.Inventory) == GearSlotState.Equippable) {
          p.FulFillPromotionLevelRequirement(i, team.Inventory);
          team.HasActivatedGear = true;
        }
      }
      if (p.AllPromotionLevelRequirementsMet() && !p.IsPromotionLevelMaxed()) {
        p.IncreasePromotionLevel();
      }
    }
    // ToList takes a snapshot because the loop removes items from the inventory. Each booster goes
    // to the player with the lowest TotalExp at that moment, the first one on ties: with totals
    // 100, 50 and 50, the second player gets it.
    foreach (var xpItem in team.Inventory.IndividualItems.Where(i => i.Type == InventoryItemType.Consumable && i.ConsumableData.IsExpBooster).ToList()) {
      if (team.ShouldShowExpActivationTutorial) {
        team.HasActivatedExp = true;
      }
      if (team.ShouldShowRbExpActivationTutorial) {
        team.HasActivatedRbExp = true;
      }
      var minExp = team.AllPlayers.Min(p => p.TotalExp);
      var leastExpPlayer = team.AllPlayers.First(p => p.TotalExp == minExp);
      var exp = xpItem.ConsumableData.ExpBoostAmount;
      leastExpPlayer.AddExp(exp);
      team.Inventory.Remove(xpItem, 1);
    }
  }
  MatchLaunchParams MatchLaunchParams {
    get {
      return MatchLaunchParams.Inst;
    }
  }
  public void LaunchMenus() {
    if (!IsSceneLoaded("menu")) {
      // The menu scene still needs a stage set, so the first normal stage of the first city is
      // used.
      MatchLaunchParams.Stage = StageManager.Inst
        .Circuits.First().Cities.First()
        .FirstStage(DifficultyEnum.Normal);
      MatchLaunchParams.OffenseFormation = FormationEnum.SingleBack_Seven;
      LaunchLevel(ScreenOrientation.LandscapeLeft, "menu");
    }
    // Time scale is restored even when the menu scene is already loaded.
    Time.timeScale = 1f;
  }
  
  void LaunchLevel(ScreenOrientation orientation, string sceneName) {
    if (Screen.orientation != ScreenOrientation.Portrait && orientation == ScreenOrientation.Portrait) {
      Screen.orientation = ScreenOrientation.Portrait;
    }
    if (Screen.orientation != ScreenOrientation.LandscapeLeft &&
        Screen.orientation != ScreenOrientation.LandscapeRight &&
        Screen.orientation != ScreenOrientation.LandscapeLeft &&
        orientation == ScreenOrientation.LandscapeLeft) {
      Screen.orientation = ScreenOrientation.LandscapeLeft;
    }
    // After any forced switch, AutoRotation is allowed only in the orientations that match the
    // target: both landscape sides for a landscape target, upright portrait for a portrait one.
    Screen.orientation = ScreenOrientation.AutoRotation;
    Screen.autorotateToLandscapeLeft = orientation == ScreenOrientation.LandscapeLeft;
    Screen.autorotateToLandscapeRight = orientation == ScreenOrientation.LandscapeLeft;
    Screen.autorotateToPortrait = orientation == ScreenOrientation.Portrait;
    Screen.autorotateToPortraitUpsideDown = false;
    // The coroutine is started by name, so the string must match the LoadScene method.
    StartCoroutine("LoadScene", sceneName);
  }

  public void LaunchScenario(Stage stage, FormationEnum offenseFormation) {
    // Launch parameters are set before the scene loads; if the match scene is already loaded it is
    // not reloaded, but the parameters still change.
    MatchLaunchParams.Stage = stage;
    MatchLaunchParams.OffenseFormation = offenseFormation;
    Analytics.LogStart(stage);
    if (!IsSceneLoaded("match")) {
      LaunchLevel(ScreenOrientation.LandscapeLeft, "match");
    }
  }
  /// <summary>
  /// Launches the first unwon stage in circuit, city and stage order; nothing is launched if every
  /// stage has been won.
  /// </summary>
  void LaunchNextStage(DifficultyEnum difficulty) {
    foreach (var circuit in StageManager.Inst.Circuits) {
      foreach (var city in circuit.Cities) {
        foreach (var stage in city.Stages(difficulty)) {
          if (!TeamManager.Selected.HasWon(stage)) {
            ForceSpendStamina(stage.StaminaRequired);
            LaunchScenario(stage, FormationEnum.SingleBack_Seven);
            return;
          }
        }
      }
    }
  }
  public int StartupStageIndex {
    get {
      return _startupStageIndex;
    }
    set {
      _startupStageIndex = value;
    }
  }
  public int EliteStartupStageIndex {
    get {
      return _eliteStartupStageIndex;
    }
    set {
      _eliteStartupStageIndex = value;
    }
  }
  public bool ForceClearABSegmentation {
    get {
      // True for every launch mode except Persisted.
      return _launchMode != LaunchMode.Persisted;
    }
  }
  public string OverrideLoadPath {
    get {
      return _overrideLoadPath;
    }
  }
  public FakeStoreUIMode FakeStoreUiMode {
    get {
      return _fakeStoreUiMode;
    }
  }
}
