/*
 * Shows what a team gained on reaching a new level: stamina, gold, max stamina, max hero level and
 * any unlocked circuit. Each row is visible only when its value changed. The caps come from
 * comparing this level's data with the level below it. The claim button either closes at once when
 * skipAd is set or first plays an ad. It then marks the button with a check and slides the screen
 * out to the left, handing the tween and _onDeactivate to ObserveCompletion.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class UiTeamLevelUpScreen : UiScreen {
    [SerializeField]
    Text _level;
    [SerializeField]
    Transform _staminaRow;
    [SerializeField]
    Text _staminaFrom;
    [SerializeField]
    Text _staminaTo;
    [SerializeField]
    Transform _goldRow;
    [SerializeField]
    Text _goldFrom;
    [SerializeField]
    Text _goldTo;
    [SerializeField]
    Transform _maxStaminaRow;
    [SerializeField]
    Text _maxStaminaFrom;
    [SerializeField]
    Text _maxStaminaTo;
    [SerializeField]
    Transform _maxHeroLevelRow;
    [SerializeField]
    Text _maxHeroLevelFrom;
    [SerializeField]
    Text _maxHeroLevelTo;
    [SerializeField]
    Transform _circuitUnlockedRow;
    [SerializeField]
    Text _circuitUnlockedText;
    [SerializeField]
    FtButton _claimViaAdButton;
    [SerializeField]
    UiCheck _check;

    CompositeDisposable _disposable;

    Subject<Unit> _onDeactivate = new Subject<Unit>();
    public IObservable<Unit> OnDeactivate => _onDeactivate;

    /// <summary>
    /// Hides a row whose value didn't change: prevGold 250 and newGold 250 hide the gold row, while
    /// 250 to 300 shows it with both numbers.
    /// </summary>
    void FillRow(Transform row, Text fromText, Text toText, int from, int to) {
        row.gameObject.SetActive(from != to);
        fromText.text = from.ToString();
        toText.text = to.ToString();
    }

    /// <summary>
    /// Text rows show only with a non-empty value, so a level with no UnlocksCircuit passes null
    /// and hides the circuit row.
    /// </summary>
    void FillRow(Transform row, Text text, string value) {
        row.gameObject.SetActive(!string.IsNullOrEmpty(value));
        text.text = value;
    }

    public void ActivateScreen(TeamLevelData level, int prevStamina, int newStamina, int prevGold, int newGold, bool skipAd) {
        base.ActivateScreen(TransitionIn.FromRight);
        // Hides any check left visible by an earlier claim.
        _check.gameObject.SetActive(false);

        _disposable = this.DisposeThenCreate(_disposable);

        TeamLevelData prevLevel = TeamLevels.Get(level.Level - 1);
        _level.text = level.Level.ToString();
        FillRow(_staminaRow, _staminaFrom, _staminaTo, prevStamina, newStamina);
        FillRow(_maxStaminaRow, _maxStaminaFrom, _maxStaminaTo, prevLevel.MaxStamina, level.MaxStamina);
        FillRow(_maxHeroLevelRow, _maxHeroLevelFrom, _maxHeroLevelTo, prevLevel.MaxHeroLevel, level.MaxHeroLevel);
        FillRow(_circuitUnlockedRow, _circuitUnlockedText, level.UnlocksCircuit == null ? null : level.UnlocksCircuit.Name);
        FillRow(_goldRow, _goldFrom, _goldTo, prevGold, newGold);

        // Runs after FillRow, so it overrides the changed-value check for stamina and gold.
        if (!ABVariables.Inst.IsStaminaEnabled) {
            _staminaRow.gameObject.SetActive(false);
            _goldRow.gameObject.SetActive(false);
        }

        // With skipAd, a click logs, shows the check and closes with no ad. The return keeps the
        // ad pipeline below from also being bound.
        if (skipAd) {
            _claimViaAdButton.OnClickAsObservable()
                .Do(_ => Analytics.LogEvent("TeamLevelClaimAd", level.Level.ToString()))
                .Do(adResult => {
                    Analytics.LogEvent("TeamLevelClaimAdResult", "skipAllowed");
                    _check.Activate(_claimViaAdButton.transform.position);
                })
                .Subscribe(_ => {
                    DeactivateScreen(TransitionOut.ToLeft).ObserveCompletion(_onDeactivate);
                })
                .AddTo(_disposable);
            return;
        }

        // The screen closes 1.5 seconds after the ad returns: 0.5 s before the check appears, then
        // 1 s more before it slides out. The AdResult, Error included, is only logged, so the
        // close runs whatever the outcome.
        _claimViaAdButton.OnClickAsObservable()
            .Do(_ => Analytics.LogEvent("TeamLevelClaimAd", level.Level.ToString()))
            .SelectMany(_ => AdManager.Inst.ShowAd("TeamLevelClaimAd"))
            .Delay(System.TimeSpan.FromSeconds(0.5), Scheduler.MainThread)
            .Do(adResult => {
                Analytics.LogEvent("TeamLevelClaimAdResult", adResult.ToString());
                _check.Activate(_claimViaAdButton.transform.position);
            })
            .Delay(System.TimeSpan.FromSeconds(1), Scheduler.MainThread)
            .Subscribe(_ => {
                DeactivateScreen(TransitionOut.ToLeft).ObserveCompletion(_onDeactivate);
            })
            .AddTo(_disposable);
    }
}
