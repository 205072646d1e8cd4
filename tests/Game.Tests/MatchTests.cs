using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The match, from the program's own launch: the boot scene launches stage index 2 (Pittsburgh, Easy,
/// a 3-4 defense of seven Grunts), whose replayed wins leave the user a center, a quarterback and a
/// receiver; the test then builds the match scene the editor would have wired. The physics stand-in
/// raises no collisions, so tests move players and send the collision message as the engine would.
/// </summary>
public class MatchTests : GameTest {
  readonly Stage _stage;

  public MatchTests() {
    Assert.Equal("match", Program.Boot("_launchMode=Match", "_startupStageIndex=2"));
    _stage = MatchLaunchParams.Inst.Stage;
    BuildMatchScene();
  }

  public override void Dispose() {
    base.Dispose();
    Assert.Empty(Errors);
  }

  static Team Home { get { return Team.home; } }
  static Team Away { get { return Team.away; } }
  static Player Qb { get { return Home.Player(FormationSingleBack_7.Qb); } }
  static Player Wr { get { return Home.Player(FormationSingleBack_7.WrLeft); } }

  [Fact]
  public void LineupFieldsEachFormationWithItsRoutes() {
    RunUntil(() => Match.Inst.PlayStage == PlayStageEnum.LinedUp);

    Assert.Equal(new[] { "C", "WR", "QB" }, Home.Players.Select(p => p.name));
    Assert.Equal(7, Away.Players.Count());
    Assert.Same(Home.Player(FormationSingleBack_7.C), Football.Inst.player);
    // The receiver's post route ends a step short of its last point, (-1, 6.1) ahead of him.
    Assert.True((Wr.PlayerRoute.GetRoute().positions.Last() - new Vector2(-1f, 6.1f)).magnitude < 0.4f);
  }

  [Fact]
  public void ThreeFourDefenseCoversTheReceiverAndRushesTheQuarterback() {
    RunUntil(() => Match.Inst.PlayStage == PlayStageEnum.LinedUp);
    RunFrames(1);

    // The weak-side corner lines up nearest the receiver; the other cover players and the nose
    // tackle rush the passer, the tackles contain their lanes.
    Assert.Same(Wr, Away.AI(Formation34_7.CbWeakSide).ManTarget);
    foreach (var rusher in new[] { Formation34_7.Nt, Formation34_7.LbStrongSide, Formation34_7.CbStrongSide }) {
      Assert.Same(Qb, Away.AI(rusher).ManTarget);
    }
    Assert.Null(Away.AI(Formation34_7.DtWeakSide).ManTarget);
    Assert.False(Home.Player(FormationSingleBack_7.C).Ai.enabled);
  }

  [Fact]
  public void AnyOtherDefenseFormationBlitzesTheQuarterback() {
    // A stage row naming another defense formation gets the all-out blitz.
    typeof(Stage).GetProperty("DefenseFormation").SetValue(_stage, FormationEnum.SingleBack_Seven);
    RunUntil(() => Match.Inst.PlayStage == PlayStageEnum.LinedUp);
    RunFrames(1);

    Assert.Equal(7, Away.Players.Count());
    Assert.All(Away.Players, d => Assert.Same(Qb, d.Ai.ManTarget));
  }

  [Fact]
  public void CameraFramesThePlayersUpToTheBufferAheadOfTheForemost() {
    RunUntil(() => Match.Inst.PlayStage == PlayStageEnum.LinedUp);
    var cam = UiScreenSplitter.Inst.GameCameras.Single();
    Set(cam, "_fovX", 60f, "_rotationX", 30f);
    RunFrames(1);

    // The offense heads up the field, so the view's top edge lies 5 m past the foremost player.
    var foremost = Home.Players.Concat(Away.Players).Max(p => p.transform.position.y);
    Assert.InRange(cam.InnerCamera.WorldToScreenPoint(new Vector3(0f, foremost + 5f, 0f)).y, Screen.height - 1f, Screen.height + 1f);
  }

  [Fact]
  public void BlockRollsGoToTheSideWithTheBall() {
    RunUntil(() => Match.Inst.PlayStage == PlayStageEnum.LinedUp);
    var defender = Away.Players.First();
    Player evaded = null;
    Wr.OnGotBlockedEvaded.Subscribe(e => evaded = e.Other);

    // The receiver, on the team with the ball, rolls to evade the block.
    SeedRolls(roll => roll < 0.01f);
    Collide(Wr, defender);
    Assert.Same(defender, evaded);
  }

  [Fact]
  public void RecalledRoutesGoBackToTheirOwnSlots() {
    Set(MatchConstants.Inst, "_autoRecallLastPlay", true);
    RunUntil(() => Match.Inst.PlayStage == PlayStageEnum.LinedUp);
    Wr.PlayerRoute.SetTargetPos((Vector2)Wr.transform.position + new Vector2(3f, 9f));
    var ends = Home.Players.Select(p => p.PlayerRoute.GetRoute().positions.LastOrDefault()).ToList();

    Snap();
    Match.Inst.EndPlay(PlayEndReasonEnum.Tackled, new Vector2(0f, 24f));
    RunUntil(() => Match.Inst.PlayStage == PlayStageEnum.LinedUp);
    // Each route ends where it did, to within a step; the center, in the second slot, keeps his
    // own route, not the receiver's.
    var after = Home.Players.Select(p => p.PlayerRoute.GetRoute().positions.LastOrDefault()).ToList();
    Assert.All(ends.Zip(after), e => Assert.True((e.First - e.Second).magnitude < 1f));
  }

  [Fact]
  public void OutOfBoundsSetsTheLineAndCountsDownsToAFirstDown() {
    RunFrames(1);
    Assert.Equal(25f, Match.Inst.LineOfScrimmage);
    Assert.Equal(35f, Match.Inst.FirstDown);

    RunOutOfBounds(29f);
    Assert.Equal(29f, Match.Inst.LineOfScrimmage, 1);
    Assert.Equal(2, Match.Inst.Down);
    Assert.Equal(35f, Match.Inst.FirstDown);

    RunOutOfBounds(37f);
    Assert.Equal(1, Match.Inst.Down);
    Assert.Equal(Match.Inst.LineOfScrimmage + 10f, Match.Inst.FirstDown, 3);
  }

  [Fact]
  public void CatchProbabilityFallsAsADefenderNearsTheReceiversSpot() {
    SnapToQuarterback();
    var spot = Wr.PositionInFuture(Football.LeadTime);

    PlaceDefenders(spot, null);
    Assert.Equal(1f, Wr.CatchProbability);
    Assert.Equal(0f, Qb.CatchProbability);

    // 5 m away, a defender blocks (10 - 5 + 0.3 m per point of catch ability he has over the
    // receiver) / 10 of the chance.
    PlaceDefenders(spot, 5f);
    var edge = 0.3f * (Away.Players.First().PlayerData.CatchAbility - Wr.PlayerData.CatchAbility);
    Assert.Equal(1f - (5f + edge) / 10f, Wr.CatchProbability, 3);
  }

  [Theory]
  [InlineData(false)]
  [InlineData(true)]
  public void PassIsCaughtPastFarDefendersAndANearOneDeflectsItIncomplete(bool near) {
    SnapToQuarterback();
    Hold(Wr, Wr.transform.position);
    PlaceDefenders(Wr.PositionInFuture(Football.LeadTime), near ? 0f : (float?)null);
    var catchProbability = Wr.CatchProbability;
    PlayerPassOutcome outcome = null;
    Football.Inst.OnPassOutcome += o => outcome = o;

    Qb.ThrowBall(Wr);
    RunUntil(() => Football.Inst.TimeLeftUntilArrival <= Time.deltaTime);
    if (near) {
      // A defender on the spot still leaves a better catcher some chance: the rolls of the
      // arrival frame all miss it.
      SeedRolls(Enumerable.Repeat<Func<float, bool>>(roll => roll > catchProbability, 16).ToArray());
    }
    RunFrames(1);

    if (near) {
      Assert.Equal(PassOutcomeEnum.Deflected, outcome.passOutcome);
      Assert.Equal(PlayStageEnum.AfterPlay, Match.Inst.PlayStage);
      Assert.Equal(25f, Match.Inst.LineOfScrimmage);
      Assert.Equal(2, Match.Inst.Down);
    }
    else {
      Assert.Equal(PassOutcomeEnum.Completion, outcome.passOutcome);
      Assert.Same(Wr, Football.Inst.player);
      Assert.Equal(PlayStageEnum.InPlay, Match.Inst.PlayStage);
    }
  }

  [Theory]
  [InlineData(true, false, "miss")]
  [InlineData(false, false, "broken")]
  [InlineData(false, true, "tackled")]
  public void TackleRollMissesBreaksOrBringsDownTheCarrier(bool lowAgilityRoll, bool lowStrengthRoll, string outcome) {
    // The replayed wins' loot is drawn from a clock seed; a rare exp booster could lift the
    // receiver so far above a Grunt that no critical strike is possible, so he stays at level 2.
    TeamManager.Selected.AllPlayers.Single(p => p.Character.Character == Character.RookieWR).OverrideExpLevel(2);
    SnapToQuarterback();
    Hold(Wr, Wr.transform.position);
    PlaceDefenders(Wr.PositionInFuture(Football.LeadTime), null);
    Qb.ThrowBall(Wr);
    RunUntil(() => Wr.HasBall);
    var tackler = Away.Players.First();
    Hold(tackler, Wr.transform.position + Vector3.right);
    var carrierStrength = Wr.MaxStrength;
    var tacklerStrength = tackler.MaxStrength;
    int carrierLeft = -1, tacklerLeft = -1;
    Wr.OnStrengthChanged.Subscribe(s => carrierLeft = s);
    tackler.OnStrengthChanged.Subscribe(s => tacklerLeft = s);

    // A low agility roll misses; a low strength roll is a critical strike, which tackles even a
    // stronger carrier (the receiver is stronger than a Grunt).
    SeedRolls(roll => lowAgilityRoll ? roll < 0.05f : roll > 0.95f, roll => lowStrengthRoll ? roll < 0.05f : roll > 0.95f);
    Collide(Wr, tackler);

    Assert.True(carrierStrength > tacklerStrength);
    if (outcome == "miss") {
      Assert.Equal(new[] { carrierStrength, tacklerStrength }, new[] { carrierLeft, tacklerLeft });
      Assert.Equal(PlayStageEnum.InPlay, Match.Inst.PlayStage);
      // The tackler is still recovering, so staying in contact rolls no new tackle.
      SeedRolls(roll => roll > 0.95f, roll => roll < 0.05f);
      Collide(Wr, tackler);
      Assert.Equal(PlayStageEnum.InPlay, Match.Inst.PlayStage);
    }
    else if (outcome == "broken") {
      Assert.Equal(new[] { carrierStrength - tacklerStrength, 0 }, new[] { carrierLeft, tacklerLeft });
      Assert.Equal(PlayStageEnum.InPlay, Match.Inst.PlayStage);
    }
    else {
      Assert.Equal(new[] { 0, 0 }, new[] { carrierLeft, tacklerLeft });
      Assert.Equal(PlayStageEnum.AfterPlay, Match.Inst.PlayStage);
      Assert.Equal(Wr.transform.position.y, Match.Inst.LineOfScrimmage);
      Assert.Equal(2, Match.Inst.Down);
    }
  }

  [Fact]
  public void TouchdownsScoreDrivesResetTheLineAndWinTheMatch() {
    bool? gameOver = null;
    Match.Inst.OnGameOver.Subscribe(isWin => gameOver = isWin);
    SnapToQuarterback();
    var required = Home.SuccessfulDrivesRequired;
    Match.Inst.ForceLineOfScrimmage(40f);
    Match.Inst.ForceDown(3);

    Qb.transform.position = new Vector3(0f, 55f, 0f);
    RunFrames(1);
    Assert.Equal(new[] { true }, Home.Drives);
    Assert.Equal(25f, Match.Inst.LineOfScrimmage);
    Assert.Equal(1, Match.Inst.Down);

    for (var touchdowns = 1; touchdowns < required; touchdowns++) {
      SnapToQuarterback();
      Qb.transform.position = new Vector3(0f, 55f, 0f);
      RunFrames(1);
    }
    RunUntil(() => SceneManager.GetActiveScene().name == "menu");

    Assert.True(gameOver);
    Assert.Equal(required, Home.SuccessfulDrives);
    Assert.Equal(_stage.Id, TeamManager.Selected.UnprocessedStageRecord.StageId);
    Assert.True(TeamManager.Selected.UnprocessedStageRecord.IsWin);
    // The first-win loot dropped at the first touchdown was picked up on the field.
    Assert.True(Home.AcquiredLootCount > 0);
  }

  [Fact]
  public void FailedDrivesPastTheAllowanceLoseTheMatch() {
    bool? gameOver = null;
    Match.Inst.OnGameOver.Subscribe(isWin => gameOver = isWin);
    for (var down = 1; down <= 4; down++) {
      Snap();
      Match.Inst.EndPlay(PlayEndReasonEnum.Tackled, new Vector2(0f, 24f));
    }
    Assert.Equal(new[] { false }, Home.Drives);
    Assert.Equal(25f, Match.Inst.LineOfScrimmage);
    Assert.Equal(1, Match.Inst.Down);

    for (var down = 1; down <= 4; down++) {
      Snap();
      Match.Inst.EndPlay(PlayEndReasonEnum.Tackled, new Vector2(0f, 24f));
    }
    RunUntil(() => SceneManager.GetActiveScene().name == "menu");

    Assert.False(gameOver);
    Assert.Equal(_stage.Id, TeamManager.Selected.UnprocessedStageRecord.StageId);
    Assert.False(TeamManager.Selected.UnprocessedStageRecord.IsWin);
  }

  [Fact]
  public void PlayerPositionInThePastIsWhereHeWasThen() {
    Snap();
    var trail = new List<KeyValuePair<float, Vector2>>();
    for (var i = 0; i < 90; i++) {
      RunFrames(1);
      trail.Add(new KeyValuePair<float, Vector2>(Time.timeSinceLevelLoad, Wr.transform.position));
    }

    // Samples are kept 3.1 / 10 s apart, so the answer is where he was at most that long before.
    var then = trail[20].Key;
    var past = Wr.PositionInPast(then);
    Assert.Contains(trail.Where(s => s.Key <= then && s.Key > then - 0.31f), s => s.Value == past);
    Assert.NotEqual((Vector2)Wr.transform.position, past);
  }

  [Fact]
  public void TutorialTwoChecksTheQuarterbacksRouteChangedAfterTheHike() {
    // The tutorial stage, launched at its second phase; it pauses the play clock, so the test hikes
    // as a tap on the quarterback does, then changes his route as a drag does.
    EngineLoop.Reset();
    Assert.Equal("match", Program.Boot("_launchMode=Match", "_startupStageIndex=0", "_tutorialPhase=Second"));
    BuildMatchScene(tutorial: true);
    RunUntil(() => Match.Inst.PlayStage == PlayStageEnum.LinedUp);
    RunFrames(60);
    Assert.Equal(PlayStageEnum.LinedUp, Match.Inst.PlayStage);

    Football.Inst.player.HikeBall(Qb);
    Assert.Equal(3, CheckMark.Drawn.Count);
    var target = (Vector2)Qb.transform.position + new Vector2(3f, 5f);
    Qb.PlayerRoute.SetTargetPos(target);
    Assert.Equal(6, CheckMark.Drawn.Count);
    Assert.Equal(target, (Vector2)CheckMark.Drawn.Last().transform.position);
    Qb.PlayerRoute.SetTargetPos(target + Vector2.up);
    Assert.Equal(6, CheckMark.Drawn.Count);

    // A failed play is retried; its hike and end count once, not once more for each earlier try.
    Match.Inst.EndPlay(PlayEndReasonEnum.Tackled, Qb.transform.position);
    RunUntil(() => Match.Inst.PlayStage == PlayStageEnum.LinedUp);
    Football.Inst.player.HikeBall(Qb);
    Assert.Equal(9, CheckMark.Drawn.Count);
    Match.Inst.EndPlay(PlayEndReasonEnum.Tackled, Qb.transform.position);
    RunUntil(() => Match.Inst.PlayStage == PlayStageEnum.LinedUp);
    Assert.Equal(2, Log.Count(m => m == "Tutorial:2:End_Tackled"));
  }

  // --- Playing ---

  static void Snap() {
    RunUntil(() => Match.Inst.PlayStage == PlayStageEnum.InPlay);
  }

  static void SnapToQuarterback() {
    Snap();
    RunUntil(() => Qb.HasBall);
  }

  static void RunOutOfBounds(float y) {
    SnapToQuarterback();
    Qb.transform.position = new Vector3(Field.MaxX + 1f, y, 0f);
    RunFrames(1);
  }

  /// <summary>
  /// Holds the defense 20 m upfield of spot, and one of them distance beside it.
  /// </summary>
  static void PlaceDefenders(Vector2 spot, float? distance) {
    foreach (var d in Away.Players) {
      Hold(d, spot + new Vector2(0f, 20f));
    }
    if (distance != null) {
      Hold(Away.Players.First(), spot + new Vector2(distance.Value, 0f));
    }
  }

  /// <summary>
  /// Freezes the player (as the tutorial does) standing at position.
  /// </summary>
  static void Hold(Player player, Vector2 position) {
    player.IsFrozen = true;
    player.transform.position = position;
    player.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
  }

  /// <summary>
  /// Sends the collision to both players, as the physics engine would.
  /// </summary>
  static void Collide(Player a, Player b) {
    var enter = typeof(Player).GetMethod("OnCollisionEnter2D", BindingFlags.Instance | BindingFlags.NonPublic);
    enter.Invoke(a, new object[] { new Collision2D { rigidbody = b.GetComponent<Rigidbody2D>() } });
    enter.Invoke(b, new object[] { new Collision2D { rigidbody = a.GetComponent<Rigidbody2D>() } });
  }

  /// <summary>
  /// Seeds the engine's random numbers so that each of the next rolls passes its test.
  /// </summary>
  static void SeedRolls(params Func<float, bool>[] rolls) {
    for (var seed = 0; ; seed++) {
      UnityEngine.Random.seed = seed;
      if (rolls.All(roll => roll(UnityEngine.Random.value))) {
        UnityEngine.Random.seed = seed;
        return;
      }
    }
  }

  static void RunUntil(Func<bool> done, int maxFrames = 60 * 60) {
    for (var frame = 0; frame < maxFrames && !done(); frame++) {
      EngineLoop.RunFrame();
    }
    Assert.True(done());
  }

  // --- The match scene ---

  /// <summary>
  /// The match scene and its prefabs as the editor wires them. Fields naming the engine's own
  /// parts (transforms, renderers, texts, cameras...) that are left out get a plain child; art is a
  /// blank placeholder. Prefabs sit under a sleeping root, as assets do, and wake when instantiated.
  /// Outside a tutorial the HUD stays asleep: Match reaches it only to hide the intro and show the
  /// score box.
  /// </summary>
  static void BuildMatchScene(bool tutorial = false) {
    var prefabs = new GameObject("Prefabs").transform;
    prefabs.gameObject.SetActive(false);

    var player = Make<Player>(prefabs);
    Add<Rigidbody2D>(player.gameObject);
    Add<Animator>(player.gameObject);
    Add<PlayerAnimator>(player.gameObject);
    Add<PlayerRoute>(player.gameObject, "dashTemplate", Glowing<Transform>(prefabs), "dashArrowTemplate", Glowing<Transform>(prefabs),
      "_colors", new List<Color> { Color.white }, "_colorDistance", new List<float> { 1f });
    // Off until the play director hands the player a task.
    Add<AiPlayer>(player.gameObject).enabled = false;
    Set(player, "_offensePlayerTarget", Make<PlayerTarget>(player.transform), "_defensePlayerTarget", Make<PlayerTarget>(player.transform));

    var landingZone = Make<LandingZone>(prefabs);
    Set(landingZone, "_decoys", new[] { Make<SpriteRenderer>(landingZone.transform), Make<SpriteRenderer>(landingZone.transform) });
    var football = Make<Football>(prefabs, "_landingZonePrefab", landingZone);

    var lootItem = Make<UiInventoryItem>(prefabs);
    lootItem.gameObject.AddComponent<RectTransform>();
    Set(lootItem, "_button", Make<FtButton>(lootItem.transform));

    var field = Make<Field>(null, "hashTemplate", Glowing<SpriteRenderer>(prefabs));
    Set(field, "yardMarker", Make<YardMarker>(field.transform));
    var effects = Make<FieldEffects>(null, "textPrefab", Make<Text>(prefabs), "_damagePrefab", Make<Text>(prefabs));
    var lootFactory = Make<UiInventoryItemFactory>(null, "_inventoryItemPrefab", lootItem);

    // Away first: each side's first lineup reads the other's formation, which only the defense
    // has before its first lineup. Both are made before the HUD, whose Start reads their names.
    var away = Make<Team>(null, "_teamEnum", TeamEnum.Away, "_playerPrefab", player);
    var home = Make<Team>(null, "_teamEnum", TeamEnum.Home, "_playerPrefab", player);
    foreach (var team in new[] { away, home }) {
      Add<AiPlayDirector>(team.gameObject);
      Set(team, "_opponent", team == home ? away : home);
    }
    // An icon for each touchdown the A/B split may require (up to 6) and each failed drive.
    var scores = Make<StageScores>(null);
    scores.gameObject.AddComponent<RectTransform>();
    Set(scores, "_successIcons", Images(scores, 6), "_failIcons", Images(scores, 2), "_successBackgrounds", new List<Image>(),
      "_failBackgrounds", new List<Image>());
    var hud = Make<InputManager>(null);
    Add<CanvasScaler>(hud.gameObject);
    var hudRoot = Add<HudRoot>(hud.gameObject, "_introVsPanel", Make<IntroVsPanel>(hud.transform), "_stageScores", scores);
    // Made before Match, so its Start lists the cameras Match's Start reads.
    var splitter = Make<UiScreenSplitter>(null, "_player1Camera", Make<GameCamera>(null), "_player1Hud", hud);

    var match = Make<Match>(null, "_footballTemplate", football);
    var constants = Make<MatchConstants>(null, "_timeScale", 1f, "_playClockTotal", 0.5f, "_skipIntros", true);

    foreach (var root in new Component[] { match, constants, field, effects, lootFactory, away, home, splitter }) {
      root.gameObject.SetActive(true);
    }
    if (tutorial) BuildTutorialHud(prefabs, hudRoot);
  }

  /// <summary>
  /// A tutorial wakes the HUD, with its overlays and tutorial screen; the screens it only hides
  /// stay asleep as prefabs. Check marks are counted as they are drawn.
  /// </summary>
  static void BuildTutorialHud(Transform prefabs, HudRoot hudRoot) {
    CheckMark.Drawn.Clear();
    var infoText = Make<RectTransform>(prefabs);
    Make<Text>(infoText);
    var check = Make<SpriteRenderer>(prefabs);
    check.gameObject.AddComponent<CheckMark>();
    var overlays = Make<Overlays>(hudRoot.transform, "_rightDialogTemplate", Make<Dialog>(prefabs), "_leftDialogTemplate", Make<Dialog>(prefabs),
      "_infoTextManager", Make<InfoTextManager>(hudRoot.transform, "_infoTextTemplate", infoText), "_checkTemplate", check);
    Set(hudRoot, "_overlays", overlays, "_tutorialScreen", Make<TutorialScreen>(hudRoot.transform, "_hudRoot", hudRoot, "_overlays", overlays),
      "_pausePanel", Make<HudPauseScreen>(prefabs), "_pauseButton", Make<FtButton>(prefabs), "_messageBox", Make<MessageBox>(prefabs),
      "_nameTeamScreen", Make<UiNameTeamScreen>(prefabs), "_lootIndicator", Make<LootIndicator>(prefabs));
    hudRoot.gameObject.SetActive(true);
  }

  class CheckMark : MonoBehaviour {
    public static readonly List<CheckMark> Drawn = new List<CheckMark>();
    void Awake() { Drawn.Add(this); }
  }

  /// <summary>
  /// A component on a new object under parent, or a sleeping root one when parent is null.
  /// </summary>
  static T Make<T>(Transform parent, params object[] fields) where T : Component {
    var go = new GameObject(typeof(T).Name);
    if (parent == null) go.SetActive(false);
    else go.transform.SetParent(parent, false);
    return Add<T>(go, fields);
  }

  static T Add<T>(GameObject go, params object[] fields) where T : Component {
    var component = Set(go.AddComponent<T>(), fields);
    foreach (var f in SerializedFields(typeof(T)).Where(f => f.GetValue(component) == null)) {
      f.SetValue(component, Placeholder(go.transform, f.FieldType));
    }
    return component;
  }

  static T Set<T>(T component, params object[] fields) {
    for (var i = 0; i < fields.Length; i += 2) {
      SerializedFields(component.GetType()).Single(f => f.Name == (string)fields[i]).SetValue(component, fields[i + 1]);
    }
    return component;
  }

  static IEnumerable<FieldInfo> SerializedFields(Type type) {
    for (var t = type; t.Assembly == typeof(Match).Assembly; t = t.BaseType) {
      foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
        if (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField)))) yield return f;
      }
    }
  }

  static object Placeholder(Transform parent, Type type) {
    if (type == typeof(Sprite) || type == typeof(Material)) return Activator.CreateInstance(type);
    if (type != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(type) || type.Assembly != typeof(GameObject).Assembly)) return null;
    var child = new GameObject(type.Name);
    child.transform.SetParent(parent, false);
    return type == typeof(GameObject) ? child : (object)child.AddComponent(type);
  }

  /// <summary>
  /// A template whose first child is its glow, as the field's hashes and the route's dashes are.
  /// </summary>
  static T Glowing<T>(Transform parent) where T : Component {
    var template = Make<T>(parent);
    Make<SpriteRenderer>(template.transform);
    return template;
  }

  static List<Image> Images(Component parent, int count) {
    return Enumerable.Range(0, count).Select(_ => Make<Image>(parent.transform)).ToList();
  }
}
