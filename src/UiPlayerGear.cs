/*
 * Drives the player's gear-slot panel. Activate wires the promotion button and the player's
 * promotion events so that each slot and the button are refreshed, with a punch animation and a
 * check mark. It also checks that the number of slot children matches the requirement count and
 * may show a first-time tutorial. It returns a stream that turns slot clicks into detail-dialog
 * results, passing on only those with a stage to launch. Subscriptions live in one
 * CompositeDisposable that Activate replaces and Deactivate disposes, so Deactivate must follow
 * Activate.
 */
using System;
using System.Linq;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UiPlayerGear : MonoBehaviour {

    [SerializeField]
    private RectTransform _gearSlotContainer;

    [SerializeField]
    private FtButton _promotionButton;

    [SerializeField]
    private UiPlayerGearItemDialog _gearItemDetails;

    [SerializeField]
    private UiTutorialOverlay _tutorialOverlay;

    private CompositeDisposable _disposable;

    [SerializeField]
    private UiCheck _check;

    public IObservable<GearItemDialogResult> Activate(PlayerData playerData, Inventory inventory) {
        _check.gameObject.SetActive(false);
        _disposable = this.DisposeThenCreate(_disposable);

        _promotionButton.OnClickAsObservable().Subscribe(_ => {
            playerData.IncreasePromotionLevel();
        }).AddTo(_disposable);

        playerData.OnPromitionLeveledUp.Subscribe(_ => {
            RefreshGearSlots(playerData, inventory);
            RefreshPromotionButton(playerData);
            // Punches every slot; DOComplete first finishes any running tween on it, so
            // overlapping punches start from the resting scale.
            foreach(RectTransform slot in _gearSlotContainer.GetChildren<RectTransform>()) {
                slot.DOComplete();
                slot.DOPunchScale(Vector3.one * 0.2f, 1f, 2, 1f);
            }
            _check.Activate(_promotionButton.transform.position);
            RefreshPromotionButton(playerData);
        }).AddTo(_disposable);

        playerData.OnPromotionLevelRequirementMet.Subscribe(index => {
            var rect = _gearSlotContainer.GetChild(index).GetComponent<RectTransform>();
            rect.DOComplete();
            rect.DOPunchScale(Vector3.one * 0.2f, 1f, 2, 1f);
            _check.Activate(rect.transform.position);
            // Marks gear as activated on the selected team, which keeps the activation tutorial in
            // Activate from showing again.
            TeamManager.Selected.HasActivatedGear = true;
            RefreshGearSlots(playerData, inventory);
            RefreshPromotionButton(playerData);

        }).AddTo(_disposable);
         
        // Slot i is matched to requirement i purely by child order, here and in the event
        // handlers, so the two counts must agree.
        if(_gearSlotContainer.childCount != playerData.PromotionLevelRequirementsCount) {
            throw new UnityException("gear slot count must match promotion level requirement count " +
                _gearSlotContainer.childCount + " != " + playerData.PromotionLevelRequirementsCount);
        }

        RefreshGearSlots(playerData, inventory);
        RefreshPromotionButton(playerData);

        // The tutorial points at the first equippable slot only while the team has never activated
        // gear and a promotion action is available.
        if(TeamManager.Selected.HasActivatedGear == false && playerData.HasPromotionLevelAction(TeamManager.Selected.Inventory)) {
            var first = _gearSlotContainer.GetChild(playerData.FirstEquippableSlotIndex(inventory));
            _tutorialOverlay.Activate(first.GetComponent<FtButton>(), "Activate your gear.", TutorialArrowSide.Left);
        }

        // Inactive slots are included so every slot's clicks are merged; SelectMany opens the
        // dialog for each clicked index, and OK, cancel and equip results are dropped because they
        // carry no LaunchStage.
        return _gearSlotContainer.GetComponentsInChildrenIncludingInactive<UiPlayerGearSlot>()
            .Select(slot => slot.OnClick)
            .Merge()
            .SelectMany(index => _gearItemDetails.Activate(TeamManager.Selected, playerData, index, inventory))
            .Where(gearDetailsResult => gearDetailsResult.LaunchStage != null);
    }

    /// <summary>
    /// Must follow Activate, which creates _disposable.
    /// </summary>
    public void Deactivate() {
        _disposable.Dispose();
    }

    void RefreshGearSlots(PlayerData playerData, Inventory inventory) {
        // Child i of the container is treated as requirement slot i.
        for(int i = 0; i < playerData.PromotionLevelRequirementsCount; i++) {
            _gearSlotContainer.GetChild(i).GetComponent<UiPlayerGearSlot>().Set(playerData, i, inventory);
        }
    }

    void RefreshPromotionButton(PlayerData playerData) {
        // Shown only when every requirement is met and the promotion level is not yet maxed.
        _promotionButton.gameObject.SetActive(playerData.AllPromotionLevelRequirementsMet() && playerData.IsPromotionLevelMaxed() == false);
    }
}

/// <summary>
/// LaunchStage is set only when a location entry emits a stage; OK, cancel and equip leave it null.
/// </summary>
public class GearItemDialogResult {
    public Stage LaunchStage { get; set; }
}
