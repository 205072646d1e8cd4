/*
 * Shows a newly gained character and waits for the user to claim him with the ad button. It then
 * plays a check animation and slides the screen out, after which `_onDeactivate` emits. When
 * `skipAd` is false, an ad is shown first and the steps are spaced by delays of 0.5 s and 1 s.
 * When `skipAd` is true, the claim completes on the click itself. Each activation replaces the
 * earlier button subscriptions through `_disposable`.
 */
using System;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UiPlayerAcquisitionScreen : UiScreen {
    [SerializeField] FtButton _claimViaAdButton;
    [SerializeField] Text _category;
    [SerializeField] Image _portrait;
    [SerializeField] Text _playerName;
    [SerializeField] UiCheck _check;
    
    readonly Subject<Unit> _onDeactivate = new Subject<Unit>();
    CompositeDisposable _disposable;
    
    public IObservable<Unit> OnDeactivate { get { return _onDeactivate; } }
    
    public void ActivateScreen(Character newCharacter, bool skipAd) {
        ActivateScreen(TransitionIn.FromRight);

        _check.gameObject.SetActive(false);
        
        _disposable  = _disposable.DisposeThenCreate(this);

        // This path logs the result as "skipAllowed" and shows no ad.
        if (skipAd) {
            _claimViaAdButton.OnClickAsObservable().Do(_ => {
                Analytics.LogEvent("PlayerClaimAd", newCharacter.ToString());
            }).Do(adResult => {
                Analytics.LogEvent("PlayerClaimAdResult", "skipAllowed");
                _check.Activate(_claimViaAdButton.transform.position);
            }).Subscribe(_ => {
                // The slide-out transition is tied to `_onDeactivate` through ObserveCompletion.
                DeactivateScreen(TransitionOut.ToLeft).ObserveCompletion(_onDeactivate);
            }).AddTo(_disposable);
        } else {
            _claimViaAdButton.OnClickAsObservable().Do(_ => {
                Analytics.LogEvent("PlayerClaimAd", newCharacter.ToString());
            }).SelectMany(_ => AdManager.Inst.ShowAd("PlayerClaimAd")).Delay(System.TimeSpan.FromSeconds(0.5), Scheduler.MainThread).Do(adResult => {
                Analytics.LogEvent("PlayerClaimAdResult", adResult.ToString());
                _check.Activate(_claimViaAdButton.transform.position);
            }).Delay(System.TimeSpan.FromSeconds(1.0), Scheduler.MainThread).Subscribe(_ => {
                DeactivateScreen(TransitionOut.ToLeft).ObserveCompletion(_onDeactivate);
            }).AddTo(_disposable);
        }
        
        var characterData = Characters.Get(newCharacter);
        _category.text = Characters.PlayerCategoryAbbreviation(characterData.Category);
        _portrait.sprite = characterData.Portrait;
        _playerName.text = Characters.Get(newCharacter).Name;
            
        // The portrait punch waits 0.7 s.
        _portrait.transform.DOPunchScale(Vector3.one * 0.6f, 1f, 4).SetDelay(0.7f);
    }
}
