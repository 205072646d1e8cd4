/*
 * Owns the menu-scene screens and overlays: Awake hides all of them except the header and the
 * background camera, and Start then opens the circuit selection screen. Start also queues
 * player-acquisition and team level-up popups so they appear one at a time, and polls each frame
 * for the team's daily reset. Message boxes are shown by cloning a template as a child of this
 * object, and the input box is reached through ShowInputBox. Screens derived from UiScreen find
 * this component through their UiRoot property.
 */
using System;
using System.Runtime;
using System.Runtime.InteropServices;
using DG.Tweening;
using Unity;
using Unity.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class UiRoot : MonoBehaviour {
    [SerializeField] Transform _mapUi;
    [SerializeField] RectTransform _uiHeader;
    [SerializeField] UiPlayerScreen       _playerScreen;
    [SerializeField] UiStageDefenseScreen _stageDefenseScreen;
    [SerializeField] UiOffenseScreen      _offenseScreen;
    [SerializeField] UiStageVictoryScreen     _stageVictoryScreen;
    [SerializeField] UiStageLossScreen        _stageLossScreen;
    [SerializeField] UiCircuitScreen          _circuitSelectionScreen;
    [SerializeField] UiInventoryScreen        _cardsScreen;
    [SerializeField] UiPurchaseScreen         _purchaseScreen;
    [SerializeField] MessageBox               _messageBox;
    [SerializeField] UiPlayerAcquisitionScreen _playerAcquisitionScreen;
    [SerializeField] UiAccountScreen          _accountScreen;
    [SerializeField] UiCircuitCompleteScreen  _circuitCompleteScreen;
    [SerializeField] UiCircuitUnlockedScreen  _circuitUnlockedScreen;
    [SerializeField] UiStaminaPurchaseOverlay _staminaPurchaseOverlay;
    [SerializeField] Camera _backgroundCamera;
    /// <summary>
    /// The object cloned by MessageBox; Awake hides it so the template itself is never shown.
    /// </summary>
    [SerializeField] MessageBox _messageBoxTemplate;
    [SerializeField] UiInputBox _inputBox;
    [SerializeField] UiStaminaRequiredOverlay _staminaRequiredOverlay;
    [SerializeField] UiTeamLevelUpScreen _teamLevelUpScreen;
    [SerializeField] UiTutorialOverlay _tutorialOverlay;
    [SerializeField] UiMatchupScreen _matchupScreen;
    [SerializeField] UiRate _rate;
    [SerializeField] UiRateYes _rateYes;
    [SerializeField] UiRateNo _rateNo;

    /// <summary>
    /// Clones the template as a new child of this object and returns Show's stream, leaving the
    /// subscription to the caller, unlike ShowMessageBox.
    /// </summary>
    public IObservable<Unit> MessageBox(string message, string button1, TransitionIn transitionIn = TransitionIn.FromRight, TransitionOut transitionOut = TransitionOut.ToLeft, bool modal = false) {
        return gameObject.AddWithComponent(_messageBoxTemplate, TransformCloneType.KeepOriginal, null, null).Show(message, button1, null, transitionIn, transitionOut, modal);
    }
    void HideMessageBox() {
        _messageBoxTemplate.gameObject.SetActive(false);
    }


    void Awake() {
        // In edit mode Awake returns at once, so the scene's saved active states are left as they
        // are.
        if ( ! Application.isPlaying) return;

        // Awake runs before Start, so all of these are hidden before Start opens the circuit
        // selection screen, which makes that screen the first one visible.
        _staminaPurchaseOverlay.gameObject.SetActive(false);
        _messageBoxTemplate.gameObject.SetActive(false);
        _playerAcquisitionScreen.gameObject.SetActive(false);
        _teamLevelUpScreen.gameObject.SetActive(false);

        _mapUi.gameObject.SetActive(false);
        _uiHeader.gameObject.SetActive(true);
        _playerScreen.gameObject.SetActive(false);
        _offenseScreen.gameObject.SetActive(false);
        _circuitSelectionScreen.gameObject.SetActive(false);
        _cardsScreen.gameObject.SetActive(false);
        _offenseScreen.gameObject.SetActive(false);
        _stageDefenseScreen.gameObject.SetActive(false);
        _stageVictoryScreen.gameObject.SetActive(false);
        _stageLossScreen.gameObject.SetActive(false);
        _purchaseScreen.gameObject.SetActive(false);
        _backgroundCamera.gameObject.SetActive(true);
        _staminaRequiredOverlay.gameObject.SetActive(false);
        _inputBox.gameObject.SetActive(false);
        _accountScreen.gameObject.SetActive(false);
        _circuitCompleteScreen.gameObject.SetActive(false);
        _circuitUnlockedScreen.gameObject.SetActive(false);
        _tutorialOverlay.gameObject.SetActive(false);
        _matchupScreen.gameObject.SetActive(false);
        _rate.gameObject.SetActive(false);
        _rateYes.gameObject.SetActive(false);
        _rateNo.gameObject.SetActive(false);
    }


    void Start() {
        var team = TeamManager.Selected;
        // Gate stream: emits once, 1.5 seconds after Start, on the main thread, and again each
        // time the acquisition or level-up screen signals OnDeactivate.
        var playerAddedStreamSlowFlow = _playerAcquisitionScreen.OnDeactivate.Merge(_teamLevelUpScreen.OnDeactivate).Merge(Observable.Return(Unit.Default).Delay(TimeSpan.FromSeconds(1.5), Scheduler.MainThread));
        // Player-added and level-up events are merged into one tuple stream with the unused slot
        // null, then zipped with the gate, so the nth event waits for the nth gate signal. The
        // first popup waits at least 1.5 seconds, and each later one waits for the previous popup
        // to close. Scan then attaches a running count starting at 1.
        team.OnPlayerAdded          .Select(p           => Tuple.Create(p, (TeamLevelUpEvent)null))
            .Merge(team.OnLevelIncreasedSlowFlow.Select(levelUpEvent => Tuple.Create((PlayerData)null, levelUpEvent)))
            .Zip(playerAddedStreamSlowFlow, (a, b) => a)
            .Scan(Tuple.Create((PlayerData)null, (TeamLevelUpEvent)null, 0), (prevEvent, newEvent) => Tuple.Create(newEvent.Item1, newEvent.Item2, prevEvent.Item3 + 1))
            .Subscribe(pair => {
                var playerData   = pair.Item1;
                var levelUpEvent = pair.Item2;
                var index        = pair.Item3;
                // multiple is false for the first popup (index 1) and true from the second on; for
                // example, a player added and then a level-up get indexes 1 and 2.
                var multiple = index > 1;
                // A null player means the tuple came from the level-up branch, so levelUpEvent is
                // set.
                if (playerData != null)
                    _playerAcquisitionScreen.ActivateScreen(playerData.Character.Character, multiple);
                else
                    _teamLevelUpScreen.ActivateScreen(levelUpEvent.Level, levelUpEvent.PrevStamina, levelUpEvent.NewStamina, levelUpEvent.PrevGold, levelUpEvent.NewGold, multiple);
            }).AddTo(this);
        // Checked every frame. AddTo ties both subscriptions to this component, so they are
        // disposed when it is destroyed.
        Observable.EveryUpdate().Where(_ => team.IsReadyForNextReset).Subscribe(_ => {
            team.ProcessNextDayReset();
        }).AddTo(this);
        _circuitSelectionScreen.ActivateScreen();
    }


    /// <summary>
    /// Delegates to the input box; the returned stream comes straight from Activate.
    /// </summary>
    public IObservable<string> ShowInputBox(string description, string saveText, string placeholder, string value, int maxLength, bool allowCancel = true) {
        return _inputBox.Activate(description, saveText, placeholder, value, maxLength, allowCancel);
    }

    /// <summary>
    /// Unlike MessageBox, this clones _messageBox, forces modal and subscribes at once, keeping the
    /// subscription for this component's lifetime.
    /// </summary>
    public void ShowMessageBox(string text, string button1) {
        gameObject.AddWithComponent(_messageBox, TransformCloneType.KeepOriginal, null, null).Show(text, button1, null, TransitionIn.FromRight, TransitionOut.ToLeft, true).Subscribe().AddTo(this);
    }
}
