/*
 * Shows details for one gear requirement slot of a player and returns an observable that emits one
 * result and then completes. Activate fills in the title, description, stock count and
 * level-requirement notices from the slot's requirement data. It shows either equip and cancel or
 * a single OK button, resets the info and find tabs, and rebuilds one location entry per stage
 * that has the gear. The first result from a location entry, OK, cancel or equip hides the dialog;
 * equipping fulfils the requirement before emitting.
 */
using System;
using System.Linq;
using Unity.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UiPlayerGearItemDialog : UiScreen {

    [SerializeField]
    private Text _title;

    [SerializeField]
    private Text _inStockAmount;

    [SerializeField]
    private RectTransform _dialog;

    [SerializeField]
    private FtButton _okButton;

    [SerializeField]
    private FtButton _equipButton;

    [SerializeField]
    private FtButton _cancelButton;

    [SerializeField]
    private UiInventoryItem _inventoryItem;

    [SerializeField]
    private Text _description;

    [SerializeField]
    private Text _playerLevelRequiredValue;

    [SerializeField]
    private Text _equippedText;

    [SerializeField]
    private Text _noneInStockText;

    [SerializeField]
    private RectTransform _inStockSection;

    [SerializeField]
    private RectTransform _playerLevelRequiredSection;

    [SerializeField]
    private RectTransform _locationsContainer;

    [SerializeField]
    private Toggle _infoToggle;

    [SerializeField]
    private Toggle _findToggle;

    [SerializeField]
    private RectTransform _findSection;

    [SerializeField]
    private RectTransform _infoSection;

    [SerializeField]
    private UiGearItemLocationEntry _gearItemLocationTemplate;

    [SerializeField]
    private RectTransform _equipLightIndicator;

    CompositeDisposable _disposable;

    public IObservable<GearItemDialogResult> Activate(TeamData team, PlayerData player, int slotIndex, Inventory inventory) {
        _disposable = this.DisposeThenCreate(_disposable);

        var gearItemData = player.PromotionLevelRequirement(slotIndex);
        // The level is met at or above MinPlayerLevel, so a player at level 5 passes a minimum of
        // 5.
        var meetsLevelRequirement = player.ExpLevel >= gearItemData.MinPlayerLevel;
        _playerLevelRequiredValue.text = gearItemData.MinPlayerLevel.ToString();

        var gearSlotState = player.PromotionLevelRequirementState(slotIndex, inventory);
        // Equip needs both the Equippable state and the level; otherwise only OK shows, so one way
        // to close is always visible.
        var isEquippable = gearSlotState == GearSlotState.Equippable && meetsLevelRequirement;
        _equipButton.gameObject.SetActive(isEquippable);
        _equipLightIndicator.gameObject.SetActive(isEquippable);
        _cancelButton.gameObject.SetActive(isEquippable);
        _okButton.gameObject.SetActive(isEquippable == false);
         
        gameObject.SetActive(true);
        _inventoryItem.Set(gearItemData.InventoryItem, 1, false);
        _title.text = gearItemData.Name;
        _description.text = gearItemData.Description;
        var inStockAmount = inventory.Quantity(gearItemData.Gear);
        _inStockAmount.text = inStockAmount.ToString();
        var isEquipped = gearSlotState == GearSlotState.Equipped;
        // Equipped takes precedence; otherwise a stock above zero shows the count and a stock of
        // zero shows the none-in-stock text.
        _inStockSection.gameObject.SetActive(isEquipped == false && inStockAmount > 0);
        _noneInStockText.gameObject.SetActive(isEquipped == false && inStockAmount == 0);
        _equippedText.gameObject.SetActive(isEquipped);
        // The level notice appears only for unequipped slots whose player is below MinPlayerLevel.
        _playerLevelRequiredSection.gameObject.SetActive(isEquipped == false && meetsLevelRequirement == false);

        // The template is hidden and passed to ClearChildren while entries from an earlier
        // Activate are cleared from the container.
        _gearItemLocationTemplate.gameObject.SetActive(false);
        _locationsContainer.ClearChildren(_gearItemLocationTemplate.transform);

        // A toggle becomes non-interactive while on, so it can't be switched off by clicking it
        // again, and its section shows only while on.
        _findToggle.OnValueChangedAsObservable().Subscribe(v => {
            _findToggle.interactable = !v;
            _findSection.gameObject.SetActive(v); 
        }).AddTo(_disposable);

        _infoToggle.OnValueChangedAsObservable().Subscribe(v => {
            _infoToggle.interactable = !v;
            _infoSection.gameObject.SetActive(v); 
        }).AddTo(_disposable);

        // Set after subscribing, so the handlers apply the starting tab state, with info shown and
        // find hidden.
        _findToggle.isOn = false;
        _infoToggle.isOn = true;

        // One entry per stage holding the gear; each entry's Set is told whether the team can play
        // that stage's city and difficulty and returns a stream of stages, which become results
        // with LaunchStage set.
        var observables = StageManager.Inst.AllStagesWithGear(gearItemData.Gear)
            .Select(stage => {
                return _locationsContainer.gameObject.AddWithComponent(_gearItemLocationTemplate, TransformCloneType.KeepOriginal, true)
                    .Set(stage, team.IsPlayable(stage.City, stage.Difficulty));
            })
            .Merge()
            .Select(stage => new GearItemDialogResult { LaunchStage = stage })
            .Merge(_okButton.OnClickAsObservable().Select(_ => new GearItemDialogResult()))
            .Merge(_cancelButton.OnClickAsObservable().Select(_ => new GearItemDialogResult()))
            .Merge(
                _equipButton.OnClickAsObservable().Do(_ => {
                    // Fulfils the slot's requirement as a side effect before the stageless result
                    // is emitted.
                    player.FulFillPromotionLevelRequirement(slotIndex, inventory);
                }).Select(_ => {
                    return new GearItemDialogResult();
                })
            );
        // Take(1) ends the stream after the first result from any source, so the dialog hides once
        // and later clicks are ignored until the next Activate.
        return observables.Do(a => {
            gameObject.SetActive(false);
        }).Take(1);

    }

}
