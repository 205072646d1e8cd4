/*
 * Shows an overlay that blocks until a team has a required amount of stamina, with a countdown to
 * the team's reset and a button to buy stamina. ActivateScreen returns a one-shot result stream
 * instead of closing on purchase: buying only raises stamina, and the stamina watch then closes
 * the screen. Every subscription sits in one CompositeDisposable that DeactivateScreen clears.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class UiStaminaRequiredOverlay : UiScreen {
    [SerializeField]
    FtButton _backButton;
    [SerializeField]
    Text _timeUntilRefresh;
    [SerializeField]
    Text _purchaseStaminaButtonCost;
    [SerializeField]
    Text _purchaseStaminaButtonBundleSize;
    [SerializeField]
    FtButton _purchaseStaminaButton;
    [SerializeField]
    UiPurchaseScreen _purchaseScreen;

    CompositeDisposable _disposable;

    public IObservable<StaminaRequiredResultEnum> ActivateScreen(TeamData team, int amountRequired) {
        base.ActivateScreen(TransitionIn.FromRight);
        TransitionInFromRight();

        _disposable = this.DisposeThenCreate(_disposable);
        Product staminaProduct = team.NextStaminaPurchaseProduct;
        ProductDetails staminaDetails = Products.Inst.Details(staminaProduct);

        _purchaseStaminaButtonCost.text =  staminaDetails.VirtualCost.ToString();
        _purchaseStaminaButtonBundleSize.text =  staminaDetails.BundleSize.ToString();
   
        // StartWith(0L) fills the countdown at once; without it the label would stay stale for the
        // first second.
        Observable.Interval(System.TimeSpan.FromSeconds(1), Scheduler.MainThread).StartWith(0L)
            .Subscribe(_ => _timeUntilRefresh.text = Str.ToStringHhMmSs(team.TimeUntilReset))
            .AddTo(_disposable);

        // The caller gets this subject as the activation result: Purchase once stamina is enough,
        // Declined on Back.
        Subject<StaminaRequiredResultEnum> onActivateResult = new Subject<StaminaRequiredResultEnum>();

        // Deactivating first clears every subscription, so a later stamina change or Back click
        // can't emit a second result.
        team.OnStaminaChanged
            .Where(stamina => stamina >= amountRequired)
            .Subscribe(_ => { DeactivateScreen(TransitionOut.ToLeft); Emit(onActivateResult, StaminaRequiredResultEnum.Purchase); })
            .AddTo(_disposable);

        _backButton.OnClickAsObservable()
            .Subscribe(_ => { DeactivateScreen(TransitionOut.ToRight); Emit(onActivateResult, StaminaRequiredResultEnum.Declined); })
            .AddTo(_disposable);

        _purchaseStaminaButton.OnClickAsObservable()
            .Subscribe(_ => PurchaseStamina())
            .AddTo(_disposable);

        void PurchaseStamina() {
            if (team.CanAffordProduct(staminaProduct)) {
                Products.Inst.Purchase(staminaProduct, "StaminaPurchase");
            }
            else {
                _purchaseScreen.Activate("StaminaPurchase");
            }
        }

        return onActivateResult;
    }

    /// <summary>
    /// OnCompleted right after OnNext makes the result a single-value stream, which releases
    /// callers waiting for completion.
    /// </summary>
    static void Emit(Subject<StaminaRequiredResultEnum> result, StaminaRequiredResultEnum value) {
        result.OnNext(value);
        result.OnCompleted();
    }

    /// <summary>
    /// Clear disposes the held subscriptions but leaves the composite usable for the next
    /// activation.
    /// </summary>
    public override Tween DeactivateScreen(TransitionOut direction) {
        _disposable.Clear();
        return base.DeactivateScreen(direction);
    }
}
