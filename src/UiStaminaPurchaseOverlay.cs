/*
 * Shows a stamina-purchase overlay for a team, filling the price and bundle labels from the team's
 * next stamina product. The button subscriptions go into one CompositeDisposable that
 * DeactivateScreen disposes, so they live only while the overlay is open. Back slides the overlay
 * out to the right. A purchase click either buys and slides out to the left, or opens the purchase
 * screen when the team can't afford it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class UiStaminaPurchaseOverlay : UiScreen {
    [SerializeField]
    FtButton _backButton;
    [SerializeField]
    FtButton _purchaseGoldButton;
    [SerializeField]
    Text _purchaseStaminaButtonCost;
    [SerializeField]
    Text _purchaseStaminaButtonBundleSize;
    [SerializeField]
    FtButton _purchaseStaminaButton;
    [SerializeField]
    UiPurchaseScreen _purchaseScreen;

    CompositeDisposable _disposable;

    public void ActivateScreen(TeamData team) {
        base.ActivateScreen(TransitionIn.FromRight);
        TransitionInFromRight();

        _disposable = this.DisposeThenCreate(_disposable);
        Product staminaProduct = team.NextStaminaPurchaseProduct;
        ProductDetails staminaDetails = Products.Inst.Details(staminaProduct);

        _purchaseStaminaButtonCost.text =  staminaDetails.VirtualCost.ToString();
        _purchaseStaminaButtonBundleSize.text =  staminaDetails.BundleSize.ToString();
   

        _backButton.OnClickAsObservable()
            .Subscribe(_ => DeactivateScreen(TransitionOut.ToRight))
            .AddTo(_disposable);
        _purchaseStaminaButton.OnClickAsObservable()
            .Subscribe(_ => PurchaseStamina())
            .AddTo(_disposable);

        // This local function captures team and staminaProduct, so the product priced at
        // activation is the one bought.
        void PurchaseStamina() {
            if (team.CanAffordProduct(staminaProduct)) {
                Products.Inst.Purchase(staminaProduct, "StaminaPurchase");
                DeactivateScreen(TransitionOut.ToLeft);
            }
            else {
                _purchaseScreen.Activate("StaminaPurchase");
            }
        }
    }

    public override Tween DeactivateScreen(TransitionOut transition) {
        _disposable.Dispose();
        return base.DeactivateScreen(transition);
    }
}
