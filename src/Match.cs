/*
 * Runs one football match as a state machine over play stages that advances once per frame. Start
 * gives the user's side the ball, sets the down, line of scrimmage and first-down marker, and
 * plays the camera intros before entering AfterPlay. Update counts down the play clock and the
 * delay after each play, then steps AfterPlay → PreLiningUp → LiningUp → LinedUp, and hikes
 * automatically if the clock runs out while lined up. StartPlay moves to InPlay, and EndPlay
 * scores the result, checks the user team's drive totals for game over and returns to AfterPlay.
 * Listeners follow all of this through the UniRx subjects exposed as observables.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using DG.Tweening;

public class Match : MonoBehaviour
{
    /// <summary>
    /// Assigned only in Awake; a second Match throws there instead of replacing it.
    /// </summary>
    public static Match Inst { get; private set; }

    [SerializeField]
    private Football _footballTemplate;

    [SerializeField]
    private RectTransform _tutorialOverlays;

    [SerializeField]
    private AudioClip _firstDownSound;

    [SerializeField]
    private AudioClip _touchdownSound;

    [SerializeField]
    private AudioClip _turnoverOnDownsSound;

    [SerializeField]
    private List<AudioClip> _refWhistlesShort;

    private Stage _stage;
    private Team _teamStartingWithPosession;

    private bool _isGameOver;

    /// <summary>
    /// Reset to PlayClockTotal each time the stage becomes PreLiningUp and reduced in Update by
    /// frame time unless paused; at or below zero while LinedUp it forces a hike.
    /// </summary>
    private ReactiveProperty<float> _playClock = new ReactiveProperty<float>();
    public bool PlayClockPaused { get; set; }
    public IObservable<float> PlayClock { get { return _playClock; } }

    /// <summary>
    /// Only toggles the clock flag; the delay between plays keeps counting down while paused.
    /// </summary>
    public void PauseForTutorial()
    {
        PlayClockPaused = true;
    }

    public void ResumeForTutorial()
    {
        PlayClockPaused = false;
    }

    public bool HasStarted { get; private set; }

    public float BasePlayerSpeed { get; private set; }

    public void Awake()
    {
        if (Inst != null)
        {
            throw new UnityException("already a match instance");
        }
        Inst = this;
    }

    public void Start()
    {
        Time.timeScale = MatchConstants.Inst.TimeScale; 

        _stage = MatchLaunchParams.Inst.Stage;

        // The user's side starts on offense while home always gets the positive direction, so
        // Offense.Direction is -1 or +1 depending on whether the user is home or away.
        _teamStartingWithPosession = Team.Get(_stage.User1HomeAway);
        Team.setOffense(_teamStartingWithPosession);
        Team.SetTeamWithPositiveDirection(Team.home);

        Down = 1;

        // StartingFieldPosition and UpdateFirstDown both read Team.Offense, so setOffense has to
        // run before these lines.
        LineOfScrimmage = StartingFieldPosition;
        UpdateFirstDown();
        // Timeout matches none of Update's branches, which keeps the match idle until the intro
        // sets AfterPlay.
        PlayStage = PlayStageEnum.Timeout;

        // Counter shared by every intro callback; only the last camera to finish switches all
        // cameras to the score box and sets AfterPlay.
        var camerasFinishedIntro = 0;

        foreach (var camera in UiScreenSplitter.Inst.GameCameras)
        {
            // Without intros, AfterPlay is set at once; because _timeUntilNextPlay has only
            // counted down from zero, the first Update moves straight to PreLiningUp.
            if (MatchConstants.Inst.SkipIntros)
            {
                camera.enabled = true;
                PlayStage = PlayStageEnum.AfterPlay;
                camera.HudRoot.HideIntroVs();
                camera.HudRoot.ShowScoreBox();
                camera.UpdatePosition();
            }
            else
            {
                camera.HudRoot.ShowIntroVs();

                camera.PlayIntroAnimation(delegate(GameCamera gameCamera)
                    {
                        camerasFinishedIntro++;

                        gameCamera.enabled = true;
                        
                        if (camerasFinishedIntro == UiScreenSplitter.Inst.GameCameras.Count)
                        {
                            foreach (var camera2 in UiScreenSplitter.Inst.GameCameras)
                            {
                                PlayStage = PlayStageEnum.AfterPlay;
                                camera2.HudRoot.HideIntroVs();
                                camera2.HudRoot.ShowScoreBox();
                                if (_stage.MatchType.ShowIntroAnimation)
                                {
                                    camera2.HudRoot.ShowIntroStart();
                                }
                            }
                        }
                    }
                );
            }
        }

        Field.Inst.PlayIntroEffect(0.4f);
    }

    public void Update()
    {
        if (_isGameOver)
        {
            return;
        }

        // A paused clock keeps its value, but _timeUntilNextPlay always decreases, e.g. EndPlay's
        // 1.5 s runs out after about 90 frames at 60 fps.
        _playClock.Value -= PlayClockPaused ? 0f : Time.deltaTime;
        _timeUntilNextPlay -= Time.deltaTime;

        // At most one stage step per frame: after the delay, PreLiningUp spawns the ball on the
        // next frame and LinedUp follows on the frame after that.
        if (PlayStage == PlayStageEnum.AfterPlay && _timeUntilNextPlay <= 0f)
        {
            _onAfterPlayEnd.OnNext(_lastPlayEndReason);

            PlayStage = PlayStageEnum.PreLiningUp;
            FieldEffects.Inst.ClearEffects();
            // The old ball is destroyed here and a fresh one is instantiated in PreLiningUp, so
            // every play starts with a new ball placed on the line.
            if (Football.Inst != null)
            {
                Destroy(Football.Inst.gameObject);
            }
        }
        else if (PlayStage == PlayStageEnum.PreLiningUp && !_isGameOver)
        {
            var football = this.InstantiateT(_footballTemplate);
            // The line of scrimmage is a y coordinate along the field (EndPlay takes it from
            // position.y); x = 0 puts the ball across the centre.
            football.transform.position = new Vector3(0f, Inst.LineOfScrimmage, 0f);

            PlayStage = PlayStageEnum.LiningUp;
        }
        else if (PlayStage == PlayStageEnum.LiningUp)
        {
            PlayStage = PlayStageEnum.LinedUp;
        }

        // A separate if, so it can fire on the frame LinedUp is reached; it repeats every frame
        // until the stage leaves LinedUp. Without a quarterback, the offense's first player takes
        // the snap.
        if (PlayStage == PlayStageEnum.LinedUp && _playClock.Value <= 0f)
        {
            if (Team.Offense.Player(PlayerCategory.Quarterback) != null)
            {
                Football.Inst.player.HikeBall(Team.Offense.Player(PlayerCategory.Quarterback));
            }
            else
            {
                Football.Inst.player.HikeBall(Team.Offense.PlayerFirst);
            }
        }
    }

    public float AveragePlayerSpeedForPlay { get; private set; }

    public float LineOfScrimmage { get; private set; }

    /// <summary>
    /// Does not recompute FirstDown, which keeps its old value until UpdateFirstDown runs again.
    /// </summary>
    public void ForceLineOfScrimmage(float value)
    {
        LineOfScrimmage = value;
    }

    public void ForceDown(int value)
    {
        Down = value;
    }

    public int Down { get; private set; }

    public float FirstDown { get; private set; }

    void UpdateFirstDown()
    {
        // Ten yards ahead in the offense's direction, clamped between the two end-zone starts;
        // e.g. direction +1 and a line at 20 gives 30, while near a goal the marker stops at the
        // end zone.
        FirstDown = Mathf.Clamp(LineOfScrimmage + Team.Offense.Direction * 10, Mathf.Min(Field.EndZoneStart(Team.Offense), Field.EndZoneStart(Team.Defense)), Mathf.Max(Field.EndZoneStart(Team.Offense), Field.EndZoneStart(Team.Defense)));
    }

    /// <summary>
    /// Positive while short of the marker in either direction, e.g. direction -1, FirstDown -30 and
    /// line -22 give -1 × -8 = 8.
    /// </summary>
    public float YardsToFirst { get { return Team.Offense.Direction * (FirstDown - LineOfScrimmage); } }

    private Subject<PlayStageEnum> _onPlayStageChange = new Subject<PlayStageEnum>();
    public IObservable<PlayStageEnum> OnPlayStageChange { get { return _onPlayStageChange; } }

    private Subject<Unit> _onTurnoverOnDowns = new Subject<Unit>();
    public IObservable<Unit> OnTurnoverOnDowns { get { return _onTurnoverOnDowns; } }

    private Subject<Unit> _onFirstDown = new Subject<Unit>();
    public IObservable<Unit> OnFirstDown { get { return _onFirstDown; } }

    private Subject<Unit> _onTouchdown = new Subject<Unit>();
    public IObservable<Unit> OnTouchdown { get { return _onTouchdown; } }


    private Subject<RunningYardageEvent> _onRunningYardage = new Subject<RunningYardageEvent>();
    public IObservable<RunningYardageEvent> OnRunningYardage { get { return _onRunningYardage; } }

    private Subject<PassingCompletionEvent> _onPassingYardage = new Subject<PassingCompletionEvent>();
    public IObservable<PassingCompletionEvent> OnPassingYardage { get { return _onPassingYardage; } }

    private Subject<bool> _onGameOver = new Subject<bool>();
    public IObservable<bool> OnGameOver { get { return _onGameOver; } }


    public void RecordRunningYardage(Player runner, int yards)
    {
        _onRunningYardage.OnNext(new RunningYardageEvent{Runner = runner, Yards = yards});
    }

    public void RecordPassingYardage(Player thrower, Player catcher, int yards)
    {
        _onPassingYardage.OnNext(new PassingCompletionEvent{From = thrower, To = catcher, Yards = yards});
    }

    /// <summary>
    /// Resets the drive and jumps straight to AfterPlay without going through EndPlay, so
    /// OnBeforePlayEnd does not fire and whatever is left of the earlier delay applies.
    /// </summary>
    public void RecordInterception()
    {
        Team.Offense.RecordDriveFailed();
        Down = 1;

        LineOfScrimmage = StartingFieldPosition;
        UpdateFirstDown();
        PlayStage = PlayStageEnum.AfterPlay;
    }

    private PlayStageEnum _playStage;
    /// <summary>
    /// Set during a stage change so that a subscriber who changes the stage from inside a signal
    /// gets an exception.
    /// </summary>
    private bool _isSettingPlayStage;
    public PlayStageEnum PlayStage
    {
        get { return _playStage; }
        private set
        {
            if (_isSettingPlayStage)
            {
                throw new ApplicationException("connot set play stage before the previous play stage signal has finished sending");
            }
            _isSettingPlayStage = true;

            _playStage = value;

            // OnBeforePreLiningUp listeners run before the clock reset and the possession change
            // below; the general OnPlayStageChange signal then fires for every stage, and
            // OnAfterLinedUp follows it.
            if (_playStage == PlayStageEnum.PreLiningUp)
            {
                _onBeforePreLiningUp.OnNext(Unit.Default);
                _playClock.Value = MatchConstants.Inst.PlayClockTotal;
                Team.Offense.HasPosession = true;
                Field.Inst.ShowDownMarker();
            }

            if (_playStage == PlayStageEnum.InPlay)
            {
                Field.Inst.HideDownMarker();
            }

            _onPlayStageChange.OnNext(_playStage);

            if (_playStage == PlayStageEnum.LinedUp)
            {
                _onAfterLinedUp.OnNext(Unit.Default);
            }

            _isSettingPlayStage = false;
        }
    }

    private float _timeUntilNextPlay;

    public float StartingFieldPosition
    {
        // For example, StartingDistanceFromGoal 20 gives 50 − 20 = 30, signed by the offense's
        // direction; the clamp keeps distances below 5 at ±45.
        get { return Mathf.Clamp(Team.Offense.Direction * (50f - (_stage.MatchType.StartingDistanceFromGoal)), -45f, 45f); }
    }

    /// <summary>
    /// Valid only from LinedUp. HasStarted stays true after the first hike, and OnAfterHike fires
    /// after the InPlay stage signals.
    /// </summary>
    public void StartPlay()
    {
        if (PlayStage != PlayStageEnum.LinedUp)
        {
            throw new ApplicationException("Must be in lined up stage before starting play");
        }
        HasStarted = true;

        PlayStage = PlayStageEnum.InPlay;

        _onAfterHike.OnNext(Unit.Default);

    }

    private Subject<PlayEndReasonEnum> _onBeforePlayEnd = new Subject<PlayEndReasonEnum>();
    public IObservable<PlayEndReasonEnum> OnBeforePlayEnd { get { return _onBeforePlayEnd; } }

    private Subject<PlayEndReasonEnum> _onAfterPlayEnd = new Subject<PlayEndReasonEnum>();
    public IObservable<PlayEndReasonEnum> OnAfterPlayEnd { get { return _onAfterPlayEnd; } }

    private Subject<Unit> _onAfterHike = new Subject<Unit>();
    public IObservable<Unit> OnAfterHike { get { return _onAfterHike; } }

    private Subject<Unit> _onBeforePreLiningUp = new Subject<Unit>();
    public IObservable<Unit> OnBeforePreLiningUp { get { return _onBeforePreLiningUp; } }

    private Subject<Unit> _onAfterLinedUp = new Subject<Unit>();
    public IObservable<Unit> OnAfterLinedUp { get { return _onAfterLinedUp; } }

    private float _delayAfterTouchdown = 7f;
    
    public float DelayAfterTouchdown {
        get { return _delayAfterTouchdown; }
        set { _delayAfterTouchdown = value; }
    }

    /// <summary>
    /// Resets the down and the line but leaves the stage alone; EndPlay sets AfterPlay afterwards.
    /// Fireworks take x from the ball and y from the scoring team's destination end zone.
    /// </summary>
    public void ProcessTouchdown()
    {
        _touchdownSound.PlaySound(0.6f);
        _onTouchdown.OnNext(Unit.Default);
        Team.WithPosession.RecordDriveSuccess();
        Team.WithPosession.SpawnLootForTouchdown(Football.Inst.player.Position);
        Field.Inst.TouchDownEffect(Team.WithPosession);
        Down = 1;

        LineOfScrimmage = StartingFieldPosition;
        UpdateFirstDown();
        
        Vector2 fireworksPosition = new Vector2(Football.Inst.transform.position.x, Field.DestinationEndZoneCenter(Team.WithPosession).y);
        FieldEffects.Inst.showTouchdown(fireworksPosition);
    }

    private PlayEndReasonEnum _lastPlayEndReason;

    /// <summary>
    /// Ignored outside InPlay or after game over, so a second end report for the same play does
    /// nothing.
    /// </summary>
    public void EndPlay(PlayEndReasonEnum reason, Vector2 position)
    {
        if (_playStage != PlayStageEnum.InPlay || _isGameOver)
        {
            return;
        }

        _lastPlayEndReason = reason;
        _onBeforePlayEnd.OnNext(reason);

        var userTeam = Team.Get(_stage.User1HomeAway);

        // When this holds but the reason is not Touchdown, the user team records a failed drive
        // and the down and line stay unchanged.
        var teamOffenseTouchdown = Team.WithPosession == Team.Offense && Field.IsInTagetEndZone(Team.Defense, position);

        // Read by Update: the next play begins lining up 1.5 seconds after this one ends.
        _timeUntilNextPlay = 1.5f;

        // Skips all scoring and the game-over check; the down and line stay as they were, and only
        // the marker is recomputed.
        if (MatchConstants.Inst.RestartAfterEachPlay)
        {
            UpdateFirstDown();
            PlayStage = PlayStageEnum.AfterPlay;
            return;
        }

        if (reason == PlayEndReasonEnum.Touchdown)
        {
            ProcessTouchdown();
        }
        else if (teamOffenseTouchdown)
        {
            userTeam.RecordDriveFailed();
        }
        else
        {
            if (reason == PlayEndReasonEnum.OutOfBounds || reason == PlayEndReasonEnum.Tackled)
            {
                // The ball carrier's spot sets the new line; an incomplete pass keeps the line where
                // it was.
                LineOfScrimmage = position.y;
            }

            // The line has already moved to the carrier's spot above, so stopping the offense
            // gives a first down from that new line.
            if (Team.Defense.HasPosession) // yay you stopped them!
            {
                Team.Offense.RecordDriveFailed();
                Down = 1;

                UpdateFirstDown();
            }
            else if (YardsToFirst <= 0f && _stage.MatchType.EnableFirstDowns)
            {
                _firstDownSound.PlaySound(0.4f);
                Down = 1;

                UpdateFirstDown();

                FieldEffects.Inst.showFirstDown(position);
                _onFirstDown.OnNext(Unit.Default);
            }
            else if (Down == 4)
            {
                Team.Offense.RecordDriveFailed();
                _turnoverOnDownsSound.PlaySound(1f);
                Down = 1;

                LineOfScrimmage = StartingFieldPosition;
                UpdateFirstDown();
                _onTurnoverOnDowns.OnNext(Unit.Default);
            }
            else
            {
                _refWhistlesShort.RandomItem().PlaySound(1f);
                Down++;
            }
        }

        // The user team ends the match by reaching its required successes or by exceeding its
        // allowed failures: with two allowed, the third failure ends it. Tutorials never end here.
        _isGameOver = (userTeam.SuccessfulDrives >= userTeam.SuccessfulDrivesRequired || userTeam.FailedDrives > userTeam.FailedDrivesAllowed) && !MatchLaunchParams.Inst.Stage.MatchType.IsTutorial;

        if (_isGameOver)
        {
            // True means the user met the success target, and that check wins if both limits are
            // reached on the same play.
            _onGameOver.OnNext(userTeam.SuccessfulDrives >= userTeam.SuccessfulDrivesRequired);

            // AddTo ties the three-second timer to this component, so destroying the Match first
            // cancels the save and the return to menus.
            Observable.Timer(TimeSpan.FromSeconds(3), Scheduler.MainThread)
                .Subscribe(_ =>
                    {
                        userTeam.TeamData.RecordStageCompletion(_stage, userTeam.Formation, userTeam.SuccessfulDrives >= userTeam.SuccessfulDrivesRequired, userTeam.LootAcquired);
                        Launcher.Inst.LaunchMenus();
                    }
                )
                .AddTo(this);
        }

        // Update returns early once _isGameOver is set, so this final AfterPlay never advances.
        PlayStage = PlayStageEnum.AfterPlay;
    }
}   
