/*
 * Shows the circuit map screen, where the player picks a circuit and difficulty, launches stages
 * and sees stage results. Awake wires the buttons, the result screens and the team's selection
 * events together with UniRx. Most UI updates come from the team's SelectedCircuit and
 * SelectedDifficulty change events, not from the button handlers themselves. _nextMapFocusMode
 * must be set before SelectedCircuit changes so the map camera moves the right way. Controls slide
 * in and out with DOTween, and both directions first call CompleteShowHide so every animation
 * starts from a known position.
 */
using System;
using System.Linq;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UiCircuitScreen :
    UiScreen
{
    #region Public Inspector Vars
    #pragma warning disable 0649
    [SerializeField]
    private Transform _map;

    [SerializeField]
    private MapCamera _mapCamera;

    [SerializeField]
    private UnitedStates _unitedStates;

    [SerializeField]
    private CircuitMarkerManager _circuitDrawer;

    [SerializeField]
    private UiStageDefenseScreen _stageScreen;

    [SerializeField]
    private UiStageVictoryScreen _stageWinScreen;

    [SerializeField]
    private UiStageLossScreen _stageLossScreen;

    [SerializeField]
    private FtButton _offenseButton;

    [SerializeField]
    private FtButton _inventoryButton;

    [SerializeField]
    private RectTransform _footer;

    [SerializeField]
    private UiOffenseScreen _offenseScreen;

    [SerializeField]
    private UiInventoryScreen _inventoryScreen;

    [SerializeField]
    private UiCircuitUnlockedScreen _circuitUnlockedScreen;

    [SerializeField]
    private UiCircuitCompleteScreen _circuitCompleteScreen;

    [SerializeField]
    private FtButton _nextCircuitButton;

    [SerializeField]
    private FtButton _prevCircuitButton;

    [SerializeField]
    private RectTransform _circuitDotHolder;

    [SerializeField]
    private UiCircuitDot _circuitDot;

    [SerializeField]
    private Text _circuitText;

    [SerializeField]
    private FtButton _normalDifficultyButton;

    [SerializeField]
    private FtButton _eliteDifficultyButton;

    [SerializeField]
    private UiTutorialOverlay _tutorialOverlay;

    [SerializeField]
    private RectTransform _clickStopperOverlay;
    #pragma warning restore 0649
    #endregion Public Inspector Vars

    /// <summary>
    /// Read by the OnSelectedCircuitChanged handler to choose the camera move. It is never reset,
    /// so a later circuit change from elsewhere (difficulty fallback, LaunchDefenseScreen) reuses
    /// the last value set here.
    /// </summary>
    private MapCameraFocusModeEnum _nextMapFocusMode;

    /// <summary>
    /// Holds the tutorial overlay subscriptions. ShowControls recreates it and HideControls
    /// disposes it, so tutorials close whenever the controls slide away.
    /// </summary>
    private CompositeDisposable _tutorialDisposable;

    #region Unity Methods
    private void Awake()
    {
        // SelectMany waits for the offense screen's result. A result with a LaunchStage goes
        // straight into the defense flow, and the controls stay hidden; any other result brings
        // the controls back.
        _offenseButton
            .OnClickAsObservable()
            .Do(_ => HideControls())
            .SelectMany(_ => _offenseScreen.ActivateScreen(TeamManager.Selected, null, null))
            .Subscribe(result =>
            {
                if (result.LaunchStage != null)
                {
                    LaunchDefenseScreen(result.LaunchStage);
                }
                else
                {
                    ShowControls();
                }
            })
            .AddTo(this);
        // These buttons only write the difficulty; the OnSelectedDifficultyChanged subscription
        // below does all the UI refresh.
        Observable
            .Merge(
                _normalDifficultyButton.OnClickAsObservable().Select(_ => DifficultyEnum.Normal),
                _eliteDifficultyButton.OnClickAsObservable().Select(_ => DifficultyEnum.Elite))
            .Subscribe(difficulty =>
            {
                TeamManager.Selected.SelectedDifficulty = difficulty;
            })
            .AddTo(this);
        // Disables the button for the difficulty already active, so only the other one can be
        // pressed. If the current circuit is locked at the new difficulty, the team switches to
        // its highest unlocked circuit, and the circuit-changed handler redraws. Otherwise the
        // circuit is unchanged, so the map is redrawn here directly with Direct focus.
        TeamManager.Selected
            .OnSelectedDifficultyChanged
            .Subscribe(difficulty =>
            {
                UpdateCircuitIndicatorCount();
                _normalDifficultyButton.interactable = difficulty != DifficultyEnum.Normal;
                _eliteDifficultyButton.interactable = difficulty != DifficultyEnum.Elite;

                var team = TeamManager.Selected;
                if (!team.IsCircuitUnlocked(team.SelectedCircuit, team.SelectedDifficulty))
                {
                    team.SelectedCircuit = team.MaxUnlockedCircuit(difficulty);
                }
                else
                {
                    OnCircuitSelect(team.SelectedCircuit, MapCameraFocusModeEnum.Direct);
                }
            })
            .AddTo(this);
        // The focus mode is stored before SelectedCircuit changes because the circuit-changed
        // handler reads it. Next slides right and previous slides left. UpdateLeftRightVisibility
        // hides an arrow that has nowhere to go.
        Observable
            .Merge(
                _nextCircuitButton.OnClickAsObservable().Select(_ => true),
                _prevCircuitButton.OnClickAsObservable().Select(_ => false))
            .Subscribe(isNext =>
            {
                var team = TeamManager.Selected;
                _nextMapFocusMode = isNext ? MapCameraFocusModeEnum.MoveRight : MapCameraFocusModeEnum.MoveLeft;
                team.SelectedCircuit = isNext ? team.SelectedCircuit.NextCircuit : team.SelectedCircuit.PrevCircuit;
            })
            .AddTo(this);
        // The inventory screen reports its return through OnBackToCircuitClicked, which restores
        // the controls.
        _inventoryButton
            .OnClickAsObservable()
            .Do(_ => HideControls())
            .Subscribe(_ => _inventoryScreen.ActivateScreen())
            .AddTo(this);
        _inventoryScreen.OnBackToCircuitClicked
            .Subscribe(_ => ShowControls())
            .AddTo(this);

        // The map stays hidden until ActivateScreen turns it on.
        _map.gameObject.SetActive(false);
        TeamManager.Selected.OnSelectedCircuitChanged
            .Subscribe(circuit =>
            {
                OnCircuitSelect(circuit, _nextMapFocusMode);
            })
            .AddTo(this);

        // Retries from the previous city's active stage, or from the same city when there is no
        // previous one (PrevCity is null). The marker pulses first and the launch waits 0.3 s so
        // the pulse can be seen.
        _stageLossScreen.OnPreviousStage
            .Select(stage => TeamManager.Selected.ActiveCityStage(stage.City.PrevCity ?? stage.City, stage.Difficulty))
            .Do(stage => _circuitDrawer.PulseStage(stage.City))
            .Delay(TimeSpan.FromSeconds(0.3f), Scheduler.MainThread)
            .Subscribe(LaunchDefenseScreen)
            .AddTo(this);
        // A replay relaunches the same stage after a 1 s delay.
        _stageLossScreen.OnReplay
            .Delay(TimeSpan.FromSeconds(1d), Scheduler.MainThread)
            .Subscribe(LaunchDefenseScreen)
            .AddTo(this);
        // Restores the controls and animates stage progress at once, then waits 2 s before any
        // popups. Each SelectMany waits for the previous popup chain to finish, so the popups
        // appear one after another rather than on top of each other.
        _stageWinScreen.OnNextStage
            .Do(progress =>
            {
                ShowControls();
                _circuitDrawer.DrawStageProgress(TeamManager.Selected, progress, 0.2f);
            })
            .Delay(TimeSpan.FromSeconds(2f), Scheduler.MainThread)
            .SelectMany(progress =>
            {
                // A newly completed circuit that has a successor shows the completion screen, then
                // the unlock screen. After that it selects the next circuit with a rightward
                // camera move.
                if (progress.IsCircuitNewlyCompleted)
                {
                    UpdateCircuitIndicatorCount();
                    var circuit = progress.Stage.City.Circuit;
                    if (circuit.HasNextCircuit)
                    {
                        return _circuitCompleteScreen.ActivateScreen(circuit)
                            .SelectMany(_ => _circuitUnlockedScreen.ActivateScreen(circuit.NextCircuit, progress.Stage.Difficulty))
                            .Do(_2 =>
                            {
                                _nextMapFocusMode = MapCameraFocusModeEnum.MoveRight;
                                TeamManager.Selected.SelectedCircuit = circuit.NextCircuit;
                            })
                            .Select(_ => progress);
                    }

                    // Both branches pass progress on so the elite check below still runs.
                    return Observable.Return(progress);
                }
                else
                {
                    return Observable.Return(progress);
                }
            })
            .SelectMany(progress =>
            {
                // On the first elite unlock, the unlock screen is shown for
                // StageManager.Inst.Amateur at Elite. The circuit is selected first and the
                // difficulty second, and each setter fires its own handler.
                if (progress.EliteFirstCircuitNewlyUnlocked)
                {
                    return _circuitUnlockedScreen.ActivateScreen(StageManager.Inst.Amateur, DifficultyEnum.Elite)
                        .Do(_ =>
                        {
                            _nextMapFocusMode = MapCameraFocusModeEnum.MoveRight;
                            TeamManager.Selected.SelectedCircuit = StageManager.Inst.Amateur;
                            TeamManager.Selected.SelectedDifficulty = DifficultyEnum.Elite;
                        });
                }

                return Observable.Return(Unit.Default);
            })
            .Subscribe()
            .AddTo(this);
        // Clicking a city launches that city's active stage at the currently selected difficulty.
        _circuitDrawer.OnCityClick
            .Subscribe(city =>
            {
                LaunchDefenseScreen(TeamManager.Selected.ActiveCityStage(city, TeamManager.Selected.SelectedDifficulty));
            })
            .AddTo(this);
    }

    /// <summary>
    /// Syncs the team selection to the stage before opening it, which may redraw the map through
    /// the change subscriptions. If the defense screen returns another LaunchStage, the method
    /// calls itself, so stages chain without showing controls in between. Each call adds one more
    /// subscription bound to this component.
    /// </summary>
    private void LaunchDefenseScreen(Stage stage)
    {
        HideControls();
        TeamManager.Selected.SelectedCircuit = stage.City.Circuit;
        TeamManager.Selected.SelectedDifficulty = stage.Difficulty;
        _stageScreen.ActivateScreen(stage, TeamManager.Selected, true)
            .Subscribe(defenseScreenResult =>
            {
                if (defenseScreenResult.LaunchStage != null)
                {
                    LaunchDefenseScreen(defenseScreenResult.LaunchStage);
                }
                else
                {
                    ShowControls();
                }
            })
            .AddTo(this);
    }

    /// <summary>
    /// Refreshes the dots and arrows, then redraws the map for the circuit. The circuit name shows
    /// only when more than one circuit is unlocked.
    /// </summary>
    private void OnCircuitSelect(Circuit circuit, MapCameraFocusModeEnum focusMode)
    {
        UpdateCircuitIndicatorCount();
        UpdateLeftRightVisibility();
        _circuitText.text = circuit.Name;
        _circuitText.enabled = TeamManager.Selected.IsMultipleCircuitsUnlocked;

        // Dots map by position to StageManager.Inst.Circuits. For example, with 3 dots and the
        // selected circuit second in that list, only dot 1 is selected. The index check keeps
        // extra dots unselected rather than reading past the list.
        for (var i = 0; i < _circuitDotHolder.childCount; i++)
        {
            var dot = _circuitDotHolder.GetChild(i).GetComponent<UiCircuitDot>();
            dot.SetSelected(i < StageManager.Inst.Circuits.Count() && StageManager.Inst.Circuits.ElementAt(i) == circuit);
        }

        // Clears the old circuit drawing before drawing the new one so markers and dashes from two
        // circuits never overlap.
        _circuitDrawer.HideCircuits();
        _circuitDrawer.ClearMapDashes();
        // A direct jump uses slower timings (camera 1.3, drawing 1). A left or right step uses
        // quicker ones (camera 0.7, drawing 0.6) to match the sliding camera move.
        if (focusMode == MapCameraFocusModeEnum.Direct)
        {
            _unitedStates.SetSelectedRegion(circuit.StateRegion, 0f, 0.1f, 0.5f, 1f);
            _mapCamera.FocusOnArea(_unitedStates.SelectedRegionDefinition, 1.3f, focusMode);
            _circuitDrawer.DrawCircuit(TeamManager.Selected, circuit, TeamManager.Selected.SelectedDifficulty, 1f);
        }
        else
        {
            _unitedStates.SetSelectedRegion(circuit.StateRegion, 0.3f, 0.03f, 0.5f, 0.7f);
            _mapCamera.FocusOnArea(_unitedStates.SelectedRegionDefinition, 0.7f, focusMode);
            _circuitDrawer.DrawCircuit(TeamManager.Selected, circuit, TeamManager.Selected.SelectedDifficulty, 0.6f);
        }
    }

    #endregion Unity Methods

    /// <summary>
    /// Counts circuits unlocked at the current difficulty and grows or shrinks the dot row to that
    /// count.
    /// </summary>
    private void UpdateCircuitIndicatorCount()
    {
        int count = 0;
        foreach (var circuit in StageManager.Inst.Circuits)
        {
            if (TeamManager.Selected.IsCircuitUnlocked(circuit, TeamManager.Selected.SelectedDifficulty))
            {
                count++;
            }
        }

        for (var i = _circuitDotHolder.childCount; i < count; i++)
        {
            this.InstantiateT(_circuitDot, _circuitDotHolder);
        }

        // Unity's Destroy takes effect at the end of the frame, so childCount does not drop inside
        // this loop. For example, with 5 children and a count of 3, children 3 and 4 are
        // destroyed.
        for (var i = count; i < _circuitDotHolder.childCount; i++)
        {
            Destroy(_circuitDotHolder.GetChild(i).gameObject);
        }

        // One dot would carry no information, so the row shows only for two or more circuits. Both
        // difficulty buttons appear only once elite is unlocked.
        _circuitDotHolder.gameObject.SetActive(count > 1);
        _eliteDifficultyButton.gameObject.SetActive(TeamManager.Selected.HasUnlockedElite);
        _normalDifficultyButton.gameObject.SetActive(TeamManager.Selected.HasUnlockedElite);
        UpdateLeftRightVisibility();
    }

    /// <summary>
    /// The next arrow needs both a next circuit and that circuit unlocked at the current
    /// difficulty. The previous arrow needs only a previous circuit, since earlier circuits are
    /// reachable. Nothing changes while no circuit is selected.
    /// </summary>
    private void UpdateLeftRightVisibility()
    {
        var team = TeamManager.Selected;
        if (team.SelectedCircuit != null)
        {
            _nextCircuitButton.gameObject.SetActive(team.SelectedCircuit.HasNextCircuit &&
                                                team.IsCircuitUnlocked(team.SelectedCircuit.NextCircuit, team.SelectedDifficulty));
            _prevCircuitButton.gameObject.SetActive(team.SelectedCircuit.HasPrevCircuit);
        }
    }

    #region IUiScreen
    /// <summary>
    /// A pending stage record takes priority: selection jumps to that stage's circuit and
    /// difficulty. With no record and no selection, it falls back to the highest Normal circuit.
    /// When a record is pending, the controls are hidden again right away, and the win or loss
    /// screen opens. Their events drive the flows subscribed in Awake.
    /// </summary>
    public void ActivateScreen()
    {
        ShowControls();

        var team = TeamManager.Selected;
        if (team.UnprocessedStageRecord != null)
        {
            team.SelectedCircuit = StageManager.Inst.GetStage(team.UnprocessedStageRecord.StageId).City.Circuit;
            team.SelectedDifficulty = StageManager.Inst.GetStage(team.UnprocessedStageRecord.StageId).Difficulty;
        }

        if (team.SelectedCircuit == null)
        {
            team.SelectedCircuit = team.MaxUnlockedCircuit(DifficultyEnum.Normal);
            team.SelectedDifficulty = DifficultyEnum.Normal;
        }

        ActivateScreen(TransitionIn.FromRight);

        _map.gameObject.SetActive(true);

        if (team.UnprocessedStageRecord != null)
        {
            HideControls();
            if (TeamManager.Selected.UnprocessedStageRecord.IsWin)
            {
                _stageWinScreen.ActivateScreen();
            }
            else
            {
                _stageLossScreen.ActivateScreen();
            }
        }
    }

    /// <summary>
    /// Besides the screen transition, this clears the region highlight and circuit drawings so they
    /// don't remain over the map.
    /// </summary>
    public void DeactivateScreen()
    {
        DeactivateScreen(TransitionOut.ToRight);

        _unitedStates.TransitionOut();
        _circuitDrawer.HideCircuits();
        _circuitDrawer.ClearMapDashes();
    }
    #endregion IUiScreen

    #region Menu Show Hide
    /// <summary>
    /// The controls' resting positions, captured once on the first show or hide and used by
    /// ShowControls to slide them back.
    /// </summary>
    private Vector2? _circuitTextPos;
    private Vector2? _eliteDifficultyButtonPos;
    private Vector2? _normalDifficultyButtonPos;
    private Vector2? _prevCircuitButtonPos;
    private Vector2? _nextCircuitButtonPos;
    private Vector2? _circuitDotHolderPos;
    private Vector2? _footerPos;

    /// <summary>
    /// The positions are captured here before any tween has moved the controls, so later captures
    /// never record an offscreen spot. Completing running tweens with callbacks makes a new show or
    /// hide start from a settled state instead of mid-slide. The tweens target this through
    /// SetTarget, so completing on this reaches them.
    /// </summary>
    private void CompleteShowHide()
    {
        _circuitTextPos = _circuitTextPos ?? _circuitText.rectTransform.anchoredPosition;
        _eliteDifficultyButtonPos = _eliteDifficultyButtonPos ?? _eliteDifficultyButton.rectTransform.anchoredPosition;
        _normalDifficultyButtonPos = _normalDifficultyButtonPos ?? _normalDifficultyButton.rectTransform.anchoredPosition;
        _prevCircuitButtonPos = _prevCircuitButtonPos ?? _prevCircuitButton.rectTransform.anchoredPosition;
        _nextCircuitButtonPos = _nextCircuitButtonPos ?? _nextCircuitButton.rectTransform.anchoredPosition;
        _circuitDotHolderPos = _circuitDotHolderPos ?? _circuitDotHolder.anchoredPosition;
        _footerPos = _footerPos ?? _footer.anchoredPosition;

        this.DOCompleteWithCallbacks();
        _footer.DOCompleteWithCallbacks();
    }

    /// <summary>
    /// The overlay blocks map clicks while other screens are up. Text and difficulty buttons move
    /// up by 50, the arrows move out to x ±300, the dots move to y -150, and the footer drops by
    /// its own height, all over 0.3 s.
    /// </summary>
    private void HideControls()
    {
        CompleteShowHide();

        if (_tutorialDisposable != null)
        {
            _tutorialDisposable.Dispose();
        }
        _clickStopperOverlay.gameObject.SetActive(true);

        var time = 0.3f;
        _circuitText.rectTransform.DOAnchorPosY(50f, time).SetTarget(this);
        _eliteDifficultyButton.rectTransform.DOAnchorPosY(50f, time).SetTarget(this);
        _normalDifficultyButton.rectTransform.DOAnchorPosY(50f, time).SetTarget(this);
        _prevCircuitButton.rectTransform.DOAnchorPosX(-300f, time).SetTarget(this);
        _nextCircuitButton.rectTransform.DOAnchorPosX(300f, time).SetTarget(this);
        _circuitDotHolder.DOAnchorPosY(-150f, time).SetTarget(this);
        _footer.DOAnchorPosY(-_footer.sizeDelta.y, time).SetTarget(this);
    }

    /// <summary>
    /// A fresh disposable is created before the tutorials are added, so the next HideControls can
    /// close them. The controls tween back to the positions stored by CompleteShowHide.
    /// </summary>
    private void ShowControls()
    {
        CompleteShowHide();

        _tutorialDisposable = _tutorialDisposable.DisposeThenCreate(this);
        _clickStopperOverlay.gameObject.SetActive(false);

        var time = 0.3f;
        _circuitText.rectTransform.DOAnchorPos(_circuitTextPos.Value, time).SetTarget(this);
        _eliteDifficultyButton.rectTransform.DOAnchorPos(_eliteDifficultyButtonPos.Value, time).SetTarget(this);
        _normalDifficultyButton.rectTransform.DOAnchorPos(_normalDifficultyButtonPos.Value, time).SetTarget(this);
        _prevCircuitButton.rectTransform.DOAnchorPos(_prevCircuitButtonPos.Value, time).SetTarget(this);
        _nextCircuitButton.rectTransform.DOAnchorPos(_nextCircuitButtonPos.Value, time).SetTarget(this);
        _circuitDotHolder.DOAnchorPos(_circuitDotHolderPos.Value, time).SetTarget(this);
        _footer.DOAnchorPos(_footerPos.Value, time).SetTarget(this);

        // Both tutorial checks are independent, so both overlays can be activated in one call.
        // They point at the inventory button.
        if (TeamManager.Selected.ShouldShowExpActivationTutorial)
        {
            _tutorialOverlay
                .Activate(_inventoryButton, "Your TE's Exp Needs Some Work", TutorialArrowSide.Left)
                .Subscribe()
                .AddTo(_tutorialDisposable);
        }

        if (TeamManager.Selected.ShouldShowRbExpActivationTutorial)
        {
            _tutorialOverlay
                .Activate(_inventoryButton, "Remember to level up your new RB", TutorialArrowSide.Left)
                .Subscribe()
                .AddTo(_tutorialDisposable);
        }
    }
    #endregion
}
