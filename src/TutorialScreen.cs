/*
 * Runs a scripted tutorial as a chain of UniRx observables that Start builds according to the
 * launch phase. Stages one to five each subscribe to play starts, count attempts and reset the
 * play. Each then waits for line-up, any forced route drawing, the hike and the play end, and
 * finishes only on a touchdown. ForceDrawRouteRelative is the shared helper: it limits input to
 * dragging a route, shows a guiding overlay, forces the route and restores input once an outcome
 * is emitted. When the chain or ForceCompletion emits, Start records the stage as complete and
 * launches the menus.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public class TutorialScreen : MonoBehaviour
{
  [SerializeField] HudRoot _hudRoot;
  [SerializeField] Overlays _overlays;

  /// <summary>
  /// Each OnNext is merged into the stream built in Start, so it records stage completion and
  /// launches the menus without waiting for the remaining stages.
  /// </summary>
  Subject<Unit> _onForceCompletion = new Subject<Unit>();

  public void ForceCompletion() { _onForceCompletion.OnNext(Unit.Default); }

  /// <summary>
  /// When the dialog flag is off, this returns an observable that emits one Unit at once, so a
  /// caller's chain carries on as if the box had been dismissed.
  /// </summary>
  IObservable<Unit> conditionallyShowMessage(string content, string button)
  {
    if(ABVariables.Inst.EnableTutorialDialog)
      return _hudRoot.ShowMessageBox(content, button);
    else
      return Observable.ReturnUnit();
  }

  /// <summary>
  /// Runs in Start and before each play lines up. It puts the play back at first down at the
  /// starting field position and pauses the match until a stage calls ResumeForTutorial.
  /// </summary>
  void ResetPlay()
  {
    Match.Inst.ForceDown(1);
    Match.Inst.ForceLineOfScrimmage(Match.Inst.StartingFieldPosition);
    Match.Inst.PauseForTutorial();
    Match.Inst.DelayAfterTouchdown = 2.5f;
    _hudRoot.HideInfoText();
  }

  /// <summary>
  /// Scan turns each pre-line-up event into a 1-based attempt count: the first play emits 1, a
  /// retry emits 2. The count lives in each subscription, so every stage starts again at 1, and
  /// ResetPlay runs after the count for every play.
  /// </summary>
  IObservable<int> ObservePlayStarts()
  {
    return Match.Inst.OnBeforePreLiningUp
      .Scan(0, (attempt, _) => attempt+1)
        .Do(_ => ResetPlay());
  }

  IObservable<Unit> RunTutorial1()
  {
    // Each play start restarts the sequence below. A play that ends in anything but a touchdown is
    // filtered out, so Take(1) completes the stage only after a touchdown, and only then is the
    // cornerback offset set here put back to zero.
    return ObservePlayStarts()
      .Do(_ => Analytics.LogEvent("Tutorial", "1", "Launch"))
      .Do(_ => Team.Defense.TeamData.Player(FormationEnum.ThreeFour_Seven, (int)Formation34_7.CbWeakSide).FormationPositionOffset = new Vector2(-10f, -15f))

      .SelectMany(_ => Match.Inst.OnAfterLinedUp.Take(1))
      .SelectMany(_ =>
      {
        var quarterback = Team.Offense.Player(FormationSingleBack_7.Qb);
        // Each entry is a step from the previous point, not from the quarterback; Vector3 entries
        // convert to Vector2, dropping z. From start p with team Direction 1, the first two points
        // are p+(-2,1) and p+(-4,3).
        var waypoints = new List<Vector2>{
          new Vector2(-2, 1),
          new Vector2(-2, 2),
          new Vector2(-1.5f, 2.5f),
          new Vector3(-1, 2),
          new Vector3(0, 2),
          new Vector3(0, 2),
          new Vector3(1, 2),
          new Vector3(2, 2),
          new Vector3(2, 2),
          new Vector3(2, 1),
          new Vector3(3, 0),
          new Vector3(2, 0),
          new Vector3(2, 1),
          new Vector3(2, 2),
          new Vector3(1, 2),
          new Vector3(0, 2),
          new Vector3(0, 2),
          new Vector3(1, 2),
          new Vector3(0, 2),
          new Vector3(0, 2)
        };
        // Emits a single result, and the chain continues on any result, not only Success.
        return ForceDrawRouteRelative(quarterback, waypoints, "Draw Your Run");
      })

        .Do(_ => Analytics.LogEvent("Tutorial", "1", "DrawRunComplete"))

      .Select(_ => {
        var quarterback = Team.Offense.Player(PlayerCategory.Quarterback);
        // The match stays paused from ResetPlay until the route is drawn. The snap overlay is
        // passed down the chain so it can be removed after the hike.
        Match.Inst.ResumeForTutorial();
        return _overlays.FlyIn("Tap to snap", quarterback.transform.position);
      })

      .SelectMany(hikeOverlay => Match.Inst.OnAfterHike.Select(_ => hikeOverlay).Take(1))

        .Do(_ => Analytics.LogEvent("Tutorial", "1", "HikeComplete"))

      .Do(hikeOverlay => {
        // Marks the snap spot with a check and flies the prompt out once the hike has happened.
        _overlays.DrawCheck(hikeOverlay.transform.position);
        hikeOverlay.FlyOut(true);
      })

      .SelectMany(Match.Inst.OnAfterPlayEnd.Take(1)
        .Do(result => Analytics.LogEvent("Tutorial", "1", "End_" + result))
        .Where(result => result == PlayEndReasonEnum.Touchdown))

        .Do(_ => Team.Defense.TeamData.Player(FormationEnum.ThreeFour_Seven, (int)Formation34_7.CbWeakSide).FormationPositionOffset = Vector2.zero)
      .Take(1)
      .AsUnitObservable();
  }

  IObservable<Unit> RunTutorial2()
  {
    return ObservePlayStarts()
      .Do(attempt => Analytics.LogEvent("Tutorial", "2", "Launch"))
      .SelectMany(_ => Match.Inst.OnAfterLinedUp.Take(1))
        .Do(_ => {
          // The quarterback's route is selected so the prompt and the player's tap refer to the
          // same player.
          _hudRoot.ShowInfoText("Tap your <color=em>QB</color> to hike.", 500);
          Team.Offense.Player(PlayerCategory.Quarterback).GetComponent<PlayerRoute>().IsSelected = true;
        })

      .SelectMany(_ => Match.Inst.OnAfterHike.Take(1))
        .Do(_ => Analytics.LogEvent("Tutorial", "2", "HikeComplete"))

      .Do(_ => {
        var quarterback = Team.Offense.Player(PlayerCategory.Quarterback);
        _overlays.DrawCheck(quarterback.transform.position);
        _hudRoot.HideInfoText();

        _hudRoot.ShowInfoText("Get moving! Draw your <color=em>QB</color>'s run.");
        // Whichever comes first wins: a route target change or the play ending. A play end maps to
        // null and is filtered out, so the check appears only if a route was drawn during this
        // play. AddTo ties the subscription to the quarterback object.
        quarterback.GetComponent<PlayerRoute>()
          .OnAfterTargetChange
          .Select(pos => (Vector3?)pos)
          .Merge(Match.Inst.OnBeforePlayEnd.Select(_2 => default(Vector3?)))
          .Take(1)
          .Where(pos => pos.HasValue)
          .Subscribe(pos => {
            _overlays.DrawCheck(pos.Value);
            _hudRoot.HideInfoText();
          }).AddTo(quarterback);
      })

      .SelectMany(
        Match.Inst.OnAfterPlayEnd.Take(1)
          .Do(result => Analytics.LogEvent("Tutorial", "2", "End_" + result))
          .Where(result => result == PlayEndReasonEnum.Touchdown)).Take(1)
      .AsUnitObservable();
  }

  /// <summary>
  /// Turns an absolute point into one offset from player.Position. ForceDrawRouteRelative then adds
  /// it to the transform position with y multiplied by the team's Direction.
  /// </summary>
  IObservable<TutorialDrawRouteResult> ForceDrawRouteAbsolute(Player player, Vector2 offset, string text)
  {
    return ForceDrawRouteRelative(player, new List<Vector2>{offset - player.Position}, text);
  }

  /// <summary>
  /// Waypoints start at the player's position, and each offset is added to the previous waypoint
  /// with its y scaled by team Direction. Example: a player at (0,20) with Direction -1 and offset
  /// (10,4) gives waypoints (0,20) and (10,16).
  /// </summary>
  IObservable<TutorialDrawRouteResult> ForceDrawRouteRelative(Player player, List<Vector2> offsets, string text, float initialDelay = 0.7f, IObservable<Unit> canceller = null, int? maxRepeats = null, float maxDistance = 4f)
  {
    var waypoints = new List<Vector2>();
    waypoints.Add(player.transform.position.ToVector2());
    foreach(var offset in offsets)
      waypoints.Add(waypoints[waypoints.Count-1] + Vector2.Scale(offset, new Vector2(1f, player.Team.Direction)));

    var routeOverlay = _overlays.FlyInThroughWaypoints(text, waypoints, false, initialDelay, maxLoops: maxRepeats);

    // The overlay, the input restriction and the forced route take effect when this method is
    // called, while the cleanup below runs only once a result is emitted to a subscriber.
    InputManager.Inst.EnableOnlyAction(InputAction.DragPlayerRoute);

    player.GetComponent<PlayerRoute>().SetForcedRoute(waypoints);

    // The first of three outcomes wins through Take(1): the forced route completes, the canceller
    // fires, or the overlay's loops run out. A null canceller becomes Empty, which never emits a
    // value.
    return
        player.GetComponent<PlayerRoute>().OnAfterForcedRouteComplete.Select(_ => TutorialDrawRouteResult.Success).Merge(
        (canceller ?? Observable.Empty<Unit>()).Select(_ => TutorialDrawRouteResult.Cancelled),
        routeOverlay.OnLoopsComplete.Select(_ => TutorialDrawRouteResult.MaxLoopsReached))
        .Take(1)
      .Do(result => {
        // The cleanup runs for every outcome: the overlay leaves, active touches end and all input
        // actions come back.
        routeOverlay.FlyOut(true);
        InputManager.Inst.EndAllTouches();
        InputManager.Inst.EnableAllActions();
        // The check mark at the route's end is drawn only on Success.
        if(result == TutorialDrawRouteResult.Success) {
          var finalDestination = waypoints[waypoints.Count-1];
          _overlays.DrawCheck(finalDestination);
        }
      });
  }

  IObservable<Unit> RunTutorial3()
  {
    // The absolute target is 11 units left of centre and 6 past the starting field position; a
    // start of 20 gives (-11, 26).
    var initialRouteDestination = new Vector2(0f, Match.Inst.StartingFieldPosition) + new Vector2(-11f, 6f);
    var starterPosition = Formation34_7.SWeakSide;
    return ObservePlayStarts()
      .Do(_ => Analytics.LogEvent("Tutorial", "3", "Launch"))
      .Do(attempt => {
        // Normal speed is restored at each play start, since an earlier attempt may have ended
        // with the slow-motion values set below.
        Time.timeScale = 1f;
        // The extra defender is created and added only on the first attempt, so retries reuse it.
        // It is placed at the weak-side safety spot, and the nose tackle is moved to the bench.
        if(attempt == 1) {
          var player = PlayerData.Create(Team.Defense.TeamData, Character.Grunt, PromotionLevel.Bronze, 2, new Vector2(4f, -13f));
          player.PositionInFormation(FormationEnum.ThreeFour_Seven, (int)starterPosition);
          Team.Defense.TeamData.Player(FormationEnum.ThreeFour_Seven, (int)Formation34_7.Nt).PositionInFormation(FormationEnum.ThreeFour_Seven, (int)Formation34_7.Bench);
          Team.Defense.TeamData.AddPlayer(player);
        }
      })

      .SelectMany(_ => Match.Inst.OnAfterLinedUp.Take(1))

      .Do(_ => Team.Defense.Player(starterPosition).Ai.SetTask(PlayerAiTask.ManPursue, Team.Offense.Player(FormationSingleBack_7.Qb)))

      .SelectMany(_ =>ForceDrawRouteAbsolute(Team.Offense.Player(FormationSingleBack_7.Qb), initialRouteDestination, "Draw Your Run"))

        .Do(_ => Analytics.LogEvent("Tutorial", "3", "DrawRunComplete"))

      .Select(_ => {
        var quarterback = Team.Offense.Player(PlayerCategory.Quarterback);
        Match.Inst.ResumeForTutorial();
        return _overlays.FlyIn("Tap to snap", quarterback.transform.position);
      })

      .SelectMany(hikeOverlay => Match.Inst.OnAfterHike.Select(_ => hikeOverlay).Take(1))

        .Do(_ => Analytics.LogEvent("Tutorial", "3", "HikeComplete"))

      .Do(hikeOverlay => {
        _overlays.DrawCheck(hikeOverlay.transform.position);
        hikeOverlay.FlyOut(true);
      })

      .Do(_ => {
        // All input is blocked while the race below waits to see whether the quarterback reaches
        // the first route's end.
        InputManager.Inst.EnableOnlyAction(InputAction.None);
      })
      .SelectMany(_ =>
        Observable.Amb(
          Match.Inst.OnBeforePlayEnd.Select(__ => false),
          Team.Offense.Player(PlayerCategory.Quarterback).OnPositionUpdated.First(p => Vector2.Distance(p, initialRouteDestination) < 2f).Select(_____ => true)
        )
      )
      .Do(_ => {
        // Input returns whichever side of the Amb won. The play ending emits false, and the
        // quarterback coming within 2 units of the destination emits true; only true goes on to
        // the cut.
        InputManager.Inst.EnableAllActions();
      })
      .Where(hasReachedPoint => hasReachedPoint)
      .Do(_ => Time.timeScale = 0.1f)
      .SelectMany(_ => {
        var quarterback = Team.Offense.Player(FormationSingleBack_7.Qb);
        // The cut runs at 0.1 time scale. A play end cancels it and restores time to 1. After two
        // overlay loops the result is MaxLoopsReached, which, unlike Cancelled, still passes on.
        return ForceDrawRouteRelative(quarterback, new List<Vector2>{new Vector2(10, 4)}, "Make a Cut", 0f, canceller: Match.Inst.OnBeforePlayEnd.AsUnitObservable(), maxRepeats: 2, maxDistance: 6f);
      })
      .Do(result => {
        if(result == TutorialDrawRouteResult.Cancelled)
          Time.timeScale = 1f;
      })
      .Where(result => result != TutorialDrawRouteResult.Cancelled)
      .Do(_ => Time.timeScale = 0.4f)
      .Do(_ => {
        // The 0.4 time scale lasts until OnBeforePlayEnd sets it back to 1. This stage checks for
        // a touchdown on OnBeforePlayEnd rather than OnAfterPlayEnd.
        _hudRoot.ShowInfoText("Run to the <color=em>end zone</color>", 5f);
      })
      .SelectMany(Match.Inst.OnBeforePlayEnd.Take(1).Do(_ => Time.timeScale = 1f)
        .Do(result => Analytics.LogEvent("Tutorial", "3", "End_" + result))
        .Where(result => result == PlayEndReasonEnum.Touchdown))
      .Take(1)
      .AsUnitObservable()
      ;
  }

  IObservable<Unit> RunTutorial4()
  {
    var starterPosition = Formation34_7.SWeakSide;
    return ObservePlayStarts()
      .Do(_ => Analytics.LogEvent("Tutorial", "4", "Launch"))
      .Do(attempt => {
        if(attempt == 1) {
          // The new defender is added only on the first attempt. The lookup that benches the
          // current starter runs before AddPlayer.
          var player = PlayerData.Create(Team.Defense.TeamData, Character.RookieRB, PromotionLevel.Bronze, 2, new Vector2());
          player.PositionInFormation(FormationEnum.ThreeFour_Seven, (int)starterPosition);
          Team.Defense.TeamData.Player(FormationEnum.ThreeFour_Seven, (int)starterPosition).PositionInFormation(FormationEnum.ThreeFour_Seven, (int)Formation34_7.Bench);
          Team.Defense.TeamData.AddPlayer(player);
        }
      })
      .SelectMany(_ => Match.Inst.OnAfterLinedUp.Take(1))
      .Do(_ => {
        var defender = Team.Defense.Player(starterPosition);
        // The defender chases the quarterback, and an offensive lineman's route is selected before
        // the block is drawn.
        defender.GetComponent<AiPlayer>().SetTask(PlayerAiTask.ManPursue, Team.Offense.Player(PlayerCategory.Quarterback));
        Team.Offense.Player(PlayerCategory.OffensiveLine).GetComponent<PlayerRoute>().IsSelected = true;
      })

      .SelectMany(_ => {
        var center = Team.Offense.Player(FormationSingleBack_7.C);
        // Once the center's block route has an outcome, the hike prompt appears and the lineman
        // and quarterback route selections are cleared.
        return ForceDrawRouteRelative(center, new List<Vector2>{new Vector2(-8f, 10f)}, "Draw Your Block")
            .Do(_ => {
                _hudRoot.ShowInfoText("<color=em>Hike</color> the ball and <color=em>run</color>.", 500);
                Team.Offense.Player(PlayerCategory.OffensiveLine).GetComponent<PlayerRoute>().IsSelected = false;
                Team.Offense.Player(PlayerCategory.Quarterback).GetComponent<PlayerRoute>().IsSelected = false;
              })
            ;
      })
      .SelectMany(
        Match.Inst.OnAfterPlayEnd.Take(1)
          .Do(result => Analytics.LogEvent("Tutorial", "4", "End_" + result))
          .Where(result => result == PlayEndReasonEnum.Touchdown)).Take(1)
      .Do(_ => _hudRoot.HideInfoText())
      .AsUnitObservable()
      ;
  }

  IObservable<Unit> RunTutorial5()
  {
    var starterPosition = Formation34_7.SWeakSide;
    return ObservePlayStarts()
      .Do(_ => Analytics.LogEvent("Tutorial", "5", "Launch"))
      .SelectMany(attempt =>
        Match.Inst.OnAfterLinedUp.Take(1)
          .Select(_ => attempt)
      )
      .Do(_ => {
        var defender = Team.Defense.Player(starterPosition);
        defender.GetComponent<AiPlayer>().SetTask(PlayerAiTask.ManPursue, Team.Offense.Player(PlayerCategory.Quarterback));
        Team.Offense.Player(PlayerCategory.OffensiveLine).GetComponent<PlayerRoute>().IsSelected = true;
      })

      .SelectMany(attempt => {
        // Attempts 1 and 2 only show a hint and leave the block to the player, while from attempt
        // 3 the route is forced. Return lets both branches flow into the same play-end wait.
        if(attempt <= 2) {
          _hudRoot.ShowInfoText("Drag your <color=em>center</color> to block, then <color=em>hike</color>", 500);
          return Observable.Return(Unit.Default);
        }
        else {
          var center = Team.Offense.Player(FormationSingleBack_7.C);

          return ForceDrawRouteRelative(center, new List<Vector2>{new Vector2(-8f, 10f)}, "Draw Your Block")
              .Do(_ => {
                  _hudRoot.ShowInfoText("<color=em>Hike</color> the ball and <color=em>run</color>.", 500);
                  Team.Offense.Player(PlayerCategory.OffensiveLine).GetComponent<PlayerRoute>().IsSelected = false;
                  Team.Offense.Player(PlayerCategory.Quarterback).GetComponent<PlayerRoute>().IsSelected = false;
                })
            .AsUnitObservable()
            ;
        }
      })
      .SelectMany(
        Match.Inst.OnAfterPlayEnd.Take(1)
          .Do(result => Analytics.LogEvent("Tutorial", "5", "End_" + result))
          .Where(result => result == PlayEndReasonEnum.Touchdown)).Take(1)
      .Do(_ => _hudRoot.HideInfoText())
      .AsUnitObservable()
      ;
  }

  IObservable<Unit> RunTutorialCompletion()
  {
    Analytics.LogEvent("Tutorial", "5", "Launch");
    // The input manager component is disabled during the closing dialogs.
    InputManager.Inst.enabled = false;
    // The message box comes first and the team-name box follows; the entered name is trimmed and
    // stored on the selected team.
    return
      _hudRoot.ShowMessageBox("Nice moves.  We're building a squad.  You might be just the player we're looking for.", "Count me in!")

        .Do(_ => Analytics.LogEvent("Tutorial", "5", "Dialog2Complete"))

      .SelectMany(_ => _hudRoot.ShowNameTeamInputBox())

        .Do(_ => Analytics.LogEvent("Tutorial", "5", "Complete"))

        .Do(teamName => TeamManager.Selected.Name.Value = teamName.Trim())
      .AsUnitObservable()
      ;
  }

  void Start()
  {
    InputManager.Inst.SetHighlightedPlayer(null);

    // The play is reset and paused before any stage subscribes, so the first stage starts from a
    // stopped first down.
    ResetPlay();

    Match.Inst.PauseForTutorial();

    // The stages are chained with SelectMany from a single Unit, so each stage starts only after
    // the previous one emits. A phase that compares at or below Third but above Second chains
    // stages 3, 4, 5 and completion.
    var stack = Observable.Return(Unit.Default);
    if(MatchLaunchParams.Inst.TutorialPhase <= TutorialDirectLaunchPhase.First)
      stack = stack.SelectMany(_ => RunTutorial1());

    if(MatchLaunchParams.Inst.TutorialPhase <= TutorialDirectLaunchPhase.Second)
      stack = stack.SelectMany(_ => RunTutorial2());

    if(MatchLaunchParams.Inst.TutorialPhase <= TutorialDirectLaunchPhase.Third)
      stack = stack.SelectMany(_ => RunTutorial3());

    if(MatchLaunchParams.Inst.TutorialPhase <= TutorialDirectLaunchPhase.Fourth)
      stack = stack.SelectMany(_ => RunTutorial4());

    if(MatchLaunchParams.Inst.TutorialPhase <= TutorialDirectLaunchPhase.Fifth)
      stack = stack.SelectMany(_ => RunTutorial5());

    if(MatchLaunchParams.Inst.TutorialPhase <= TutorialDirectLaunchPhase.Completion)
      stack = stack.SelectMany(_ => RunTutorialCompletion());

    // Every emission of the chain or of ForceCompletion records the stage completion and launches
    // the menus. AddTo disposes the subscription along with this component.
    stack.Merge(_onForceCompletion)
      .Do(_ => {
        var team = Team.Get(MatchLaunchParams.Inst.Stage.User1HomeAway);
        team.TeamData.RecordStageCompletion(MatchLaunchParams.Inst.Stage, team.Formation, true, team.LootAcquired);
      })
      .Subscribe(_ => {
        Launcher.Inst.LaunchMenus();
      }).AddTo(this);
  }
}
