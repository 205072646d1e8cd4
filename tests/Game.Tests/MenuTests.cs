/*
 * Drives menu components built by reflection, without a scene, through taps and frame runs, and
 * checks what each screen shows or changes on the selected team. Build fills [SerializeField]
 * references with fresh child objects, Field and Get read private fields by name, and Click fires
 * a button; the offense-screen tests share BuildOffenseScreen. Each test starts with a
 * StageManager object and the base team selected, so team values such as its 12 gold and 80
 * stamina are known. Any recorded error fails the test at disposal unless the test clears the
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest {
  /// <summary>
  /// Gives each test the StageManager and the selected base team that the tests below read through
  /// StageManager.Inst and TeamManager.Selected.
  /// </summary>
  public MenuTests() {
    new GameObject("StageManager").AddComponent<StageManager>();
    TeamManager.InitializeWithBaseTeam();
  }

  /// <summary>
  /// Errors are checked after the base teardown, and the failure message joins every recorded error
  /// one per line; a test that expects errors must clear them first.
  /// </summary>
  public override void Dispose() {
    base.Dispose();
    Assert.True(Errors.Count == 0, string.Join("\n", Errors));
  }

  // Builds T on a new inactive object under parent, as the scene wires it: each null [SerializeField]
  // component field gets a new child of its type, built the same way `depth - 1` levels down and
  // active once it has all its own: at depth 0, or for an abstract field type, it stays inactive.
  static T Build<T>(Transform parent = null, int depth = 1) where T : Component {
    return (T)Build(typeof(T), parent, depth, false);
  }

  /// <summary>
  /// Unity runs Awake and OnEnable only once an object is active, so the object stays inactive
  /// while its fields are filled, and its components see their references when they wake. The loop
  /// walks from type up to Component with DeclaredOnly because a private field is only returned
  /// when its declaring class is queried. Example: Build&lt;UiOffenseScreen&gt;(root, 3) builds its
  /// component fields at depth 2 and theirs at 1; an object with no component fields still
  /// activates at any depth.
  /// </summary>
  static Component Build(Type type, Transform parent, int depth, bool activate = true) {
    var go = new GameObject(type.Name, typeof(RectTransform));
    go.SetActive(false);
    go.transform.SetParent(parent, false);
    var c = go.AddComponent(type);
    for (var t = type; t != typeof(Component); t = t.BaseType) {
      foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
        // A field that already holds a value is kept as it is.
        if (!f.IsDefined(typeof(SerializeField)) || f.GetValue(c) != null) continue;
        // Sprite fields are not built as children but get an empty Sprite; this runs before the
        // component check below.
        if (f.FieldType == typeof(Sprite)) f.SetValue(c, new Sprite());
        if (!typeof(Component).IsAssignableFrom(f.FieldType)) continue;
        // Returns at the first component field it cannot fill, so the object stays inactive and
        // any field met later in the walk stays null.
        if (depth == 0 || f.FieldType.IsAbstract) return c;
        // Children activate on completion, unlike the top-level object from the generic Build,
        // which stays inactive until the caller activates it.
        f.SetValue(c, Build(f.FieldType, go.transform, depth - 1));
      }
    }
    go.SetActive(activate);
    return c;
  }

  /// <summary>
  /// Searches the runtime type, including private fields it declares; a private field declared only
  /// on a base class is not found, and the lookup yields null.
  /// </summary>
  static FieldInfo Field(object o, string name) {
    return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
  }

  /// <summary>
  /// A wrong field name gives a null FieldInfo, and calling GetValue on it throws.
  /// </summary>
  static T Get<T>(object o, string field) {
    return (T)Field(o, field).GetValue(o);
  }

  /// <summary>
  /// Calls the button's click handler directly with no pointer event, standing for a tap.
  /// </summary>
  static void Click(Component o, string button) {
    Get<Button>(o, button).OnPointerClick(null);
  }

  [Fact]
  public void StaminaOverlayAnswersDeclinedOnBackAndPurchaseOnceStaminaIsBought() {
    var team = TeamManager.Selected;
    var overlay = Build<UiStaminaRequiredOverlay>();
    var results = new List<StaminaRequiredResultEnum>();

    // Answers from both openings land in one list, so the later assertion also shows that the
    // first stream sent nothing more.
    overlay.ActivateScreen(team, 100).Subscribe(results.Add);
    Click(overlay, "_backButton");
    Assert.Equal(new[] { StaminaRequiredResultEnum.Declined }, results);

    // 12 + 20 = 32 gold; buying costs 20, which leaves 12, and adds 80 stamina to the base 80,
    // giving 160.
    team.AddGold(20);
    overlay.ActivateScreen(team, 100).Subscribe(results.Add);
    Click(overlay, "_purchaseStaminaButton");
    Assert.Equal(new[] { StaminaRequiredResultEnum.Declined, StaminaRequiredResultEnum.Purchase }, results);
    Assert.Equal(12, team.Gold);
    Assert.Equal(160, team.Stamina);
  }

  [Fact]
  public void SellingItemsPaysTheirWorthInCashAndTheLastOneClosesTheDetails() {
    var team = TeamManager.Selected;
    var item = new InventoryItem(Gear.ShoesBronze);
    team.Inventory.Add(item, 3);
    Build<UiInventoryItemFactory>().gameObject.SetActive(true);
    // Depth 3 builds the sell dialog and its buttons inside the details screen.
    var details = Build<UiInventoryItemDetails>(null, 3);
    details.Activate(team, item, team.Inventory);
    var sell = Get<UiInventoryItemSell>(details, "_sellDialog");

    Click(details, "_sellButton");
    // Plus raises the amount from its starting 1 to 2, so the sale pays two items' worth, leaves
    // one and closes the dialog.
    Click(sell, "_plusButton");
    Click(sell, "_sellButton");
    Assert.Equal(2 * item.Worth, team.Cash);
    Assert.Equal(1, team.Inventory.Quantity(item));
    Assert.False(sell.gameObject.activeSelf);

    // Selling the last item brings the total to three items' worth and closes the whole details
    // screen, not only the dialog.
    Click(details, "_sellButton");
    Click(sell, "_sellButton");
    Assert.Equal(3 * item.Worth, team.Cash);
    Assert.False(details.gameObject.activeSelf);
  }

  // The offense screen under a UiRoot, its formation holding the scene's seven slots.
  static UiOffenseScreen BuildOffenseScreen(out UiRoot root, out UiFormation formation) {
    // The root is built and activated before the screen is placed under it.
    root = Build<UiRoot>(null, 2);
    root.gameObject.SetActive(true);
    var screen = Build<UiOffenseScreen>(root.transform, 3);
    // The header's store screen stays hidden, as UiRoot keeps it: its Awake needs the boot scene's Launcher.
    Get<UiPurchaseScreen>(Get<UiHeader>(screen, "_header"), "_purchaseScreen").gameObject.SetActive(false);
    // The formation gets the screen's icon template and one slot child per position name below,
    // each holding an active icon.
    formation = Get<UiFormation>(screen, "_formationSingleback_7");
    Field(formation, "_template").SetValue(formation, Get<UiOffensePlayerIcon>(screen, "_offensePlayerIconTemplate"));
    foreach (var position in new[] { "Lt", "C", "Rt", "WrLeft", "Te", "Qb", "Rb" }) {
      var slot = new GameObject(position, typeof(RectTransform));
      slot.transform.SetParent(formation.transform, false);
      Build<UiOffensePlayerIcon>(slot.transform, 2).gameObject.SetActive(true);
    }
    return screen;
  }

  [Fact]
  public void PlayChecksTheLineupAndGoesToTheMatchupOnceItIsComplete() {
    var team = TeamManager.Selected;
    team.AddPlayer(PlayerData.Create(team, Character.RookieWR));
    var screen = BuildOffenseScreen(out var root, out var formation);
    var stage = StageManager.Inst.StageForIndex(DifficultyEnum.Normal, 1);
    screen.ActivateScreen(team, stage);
    // tapSlot taps the formation icon at a position; tapBench taps the bench's i-th child, which
    // is looked up again on each call.
    Action<FormationSingleBack_7> tapSlot = p => formation.IconForPosition<UiOffensePlayerIcon>((int)p).Button.OnPointerClick(null);
    Action<int> tapBench = i => Get<RectTransform>(screen, "_bench").GetChild(i).GetComponent<UiOffensePlayerIcon>().Button.OnPointerClick(null);
    // Presses Play and returns the text of the newest message box under the root.
    Func<string> play = () => {
      Click(screen, "_playButton");
      return Get<Text>(root.GetComponentsInChildren<MessageBox>().Last(), "_text").text;
    };

    // The added rookie WR starts on the bench, so Play warns about it first.
    Assert.Equal("You have a new player sitting on the bench.", play());
    // Tapping a filled slot and then the bench button empties that position, so Play names the
    // missing QB, then the missing Center.
    tapSlot(FormationSingleBack_7.Qb);
    Click(screen, "_benchButton");
    Assert.Equal("You need a QB to play.", play());
    tapSlot(FormationSingleBack_7.C);
    Click(screen, "_benchButton");
    Assert.Equal("You need a Center to play.", play());

    // Bench players fill C, Qb and WrLeft again, completing the lineup.
    tapBench(0);
    tapSlot(FormationSingleBack_7.C);
    tapBench(1);
    tapSlot(FormationSingleBack_7.Qb);
    tapBench(2);
    tapSlot(FormationSingleBack_7.WrLeft);
    // With the lineup complete, Play adds no message box and the matchup screen shows the stage's
    // opponent.
    var boxes = root.GetComponentsInChildren<MessageBox>().Length;
    Click(screen, "_playButton");
    Assert.Equal(boxes, root.GetComponentsInChildren<MessageBox>().Length);
    Assert.Equal(stage.TeamName, Get<Text>(Get<UiMatchupScreen>(screen, "_matchupScreen"), "_opponentName").text);
  }

  [Fact]
  public void SpendingExpOnARunningBackInTheFormationMarksTheRbExpStepDone() {
    var team = TeamManager.Selected;
    team.AddPlayer(PlayerData.Create(team, Character.RookieRB));
    // The rookie RB is placed in the Rb slot before the screen is built, so the icon in that slot
    // holds this player.
    team.AllPlayers.Last().PositionInFormation(FormationEnum.SingleBack_Seven, (int)FormationSingleBack_7.Rb);
    team.Inventory.Add(new InventoryItem(Consumable.ExpBronze), 1);
    Build<UiInventoryItemFactory>().gameObject.SetActive(true);
    var screen = BuildOffenseScreen(out _, out var formation);
    // A null stage with ExpBronze opens the screen to spend that consumable: tapping the RB spends
    // the only one held and sets HasActivatedRbExp.
    screen.ActivateScreen(team, null, Consumable.ExpBronze);

    formation.IconForPosition<UiOffensePlayerIcon>((int)FormationSingleBack_7.Rb).Button.OnPointerClick(null);
    Assert.Equal(0, team.Inventory.Quantity(Consumable.ExpBronze));
    Assert.True(team.HasActivatedRbExp);
  }

  [Fact]
  public void StoreScreenFadesOutToHiddenAndStaysUpWhenReopenedDuringTheFade() {
    // The store screen's Launcher is present but disabled.
    new GameObject("Launcher").AddComponent<Launcher>().enabled = false;
    var store = Build<UiPurchaseScreen>();
    store.Activate("shop");
    store.Deactivate();
    // The 61 frames let the fade run to its end.
    RunFrames(61);
    Assert.False(store.gameObject.activeSelf);

    store.Activate("shop");
    store.Deactivate();
    // Reopening 30 frames into the fade cancels the pending hide, so the screen is still up after
    // a full fade's worth of frames.
    RunFrames(30);
    store.Activate("shop");
    RunFrames(61);
    Assert.True(store.gameObject.activeSelf);
  }

  [Fact]
  public void DropdownListGoesOnTheUiLayerAndAClosedDropdownIgnoresTaps() {
    var dropdown = new GameObject("Dropdown", typeof(RectTransform)).AddComponent<FixedDropdown>();
    // While the dropdown is not interactable, neither a tap nor a submit creates the list child.
    dropdown.interactable = false;
    dropdown.OnPointerClick(null);
    dropdown.OnSubmit(null);
    Assert.Null(dropdown.transform.Find("Dropdown List"));

    // Once interactable, a tap creates the list, and the list's Canvas is on the "ui" sorting
    // layer.
    dropdown.interactable = true;
    dropdown.OnPointerClick(null);
    Assert.Equal("ui", dropdown.transform.Find("Dropdown List").GetComponent<Canvas>().sortingLayerName);
  }

  [Fact]
  public void VictoryIconHidesAnEmptySlotAndShowsItAgainForAPlayer() {
    var icon = Build<UiStageVictoryPlayerIcon>();
    icon.gameObject.SetActive(true);
    // A null player hides the icon; passing a player activates it again and writes the position
    // label.
    icon.Set(null, "RB");
    Assert.False(icon.gameObject.activeSelf);

    icon.Set(TeamManager.Selected.AllPlayers.First(), "C");
    Assert.True(icon.gameObject.activeSelf);
    Assert.Equal("C", Get<Text>(icon, "_position").text);
  }

  [Fact]
  public void AcquiredPlayerAndLevelUpPopupsShowOneAtATime() {
    new GameObject("AdManager").AddComponent<AdManager>();
    new GameObject("ABVariables").AddComponent<ABVariables>();
    var team = TeamManager.Selected;
    // Depth 3 builds the acquisition and level-up screens together with their buttons.
    var root = Build<UiRoot>(null, 3);
    root.gameObject.SetActive(true);
    var acquisition = Get<UiPlayerAcquisitionScreen>(root, "_playerAcquisitionScreen");
    var levelUp = Get<UiTeamLevelUpScreen>(root, "_teamLevelUpScreen");
    RunFrames(1);
    // Start also opens the circuit map, whose states and city markers come from the scene: not built here.
    Errors.Clear();

    team.AddPlayer(PlayerData.Create(team, Character.RookieWR));
    // Levels 2, 3 and 4 each take 25 exp, as the team exp test in ProgressTests traces, so 49 exp
    // gives exactly one level-up, pending alongside the new player.
    team.AddExp(49);
    // After 900 frames only the acquisition popup is open; the level-up waits behind it.
    RunFrames(900);
    Assert.True(acquisition.gameObject.activeSelf);
    Assert.False(levelUp.gameObject.activeSelf);

    // Claiming closes the acquisition, and within 150 frames the waiting level-up opens.
    Click(acquisition, "_claimViaAdButton");
    RunFrames(150);
    Assert.False(acquisition.gameObject.activeSelf);
    Assert.True(levelUp.gameObject.activeSelf);
  }

  [Fact]
  public void ClaimSlideOutAndAdDelayEndOnTheFrameTheyAreDue() {
    new GameObject("AdManager").AddComponent<AdManager>();
    new GameObject("ABVariables").AddComponent<ABVariables>();
    var levelUp = Build<UiTeamLevelUpScreen>(null, 2);
    var closed = 0;
    // closed counts OnDeactivate events, which the level-up screen sends when its slide-out ends.
    levelUp.OnDeactivate.Subscribe(_ => closed++);
    levelUp.ActivateScreen(TeamLevels.Get(2), 80, 80, 12, 14, true);
    var acquisition = Build<UiPlayerAcquisitionScreen>(null, 2);
    acquisition.ActivateScreen(Character.RookieWR, false);
    var check = Get<UiCheck>(acquisition, "_check");

    Click(levelUp, "_claimViaAdButton");     // ad skipped: the 0.5 s slide-out starts now
    Click(acquisition, "_claimViaAdButton"); // no ad to show: the check comes after a 0.5 s Delay
    // Both waits are 0.5 s, which these frame counts place at 30 frames: nothing has ended after
    // 29, and both have ended after the 30th.
    RunFrames(29);
    Assert.Equal(0, closed);
    Assert.False(check.gameObject.activeSelf);
    RunFrames(1);
    Assert.Equal(1, closed);
    Assert.True(check.gameObject.activeSelf);
  }
}
