/*
 * Renders one gear requirement slot and exposes its clicks as the slot index. Awake captures the
 * icon colour, icon scale and border colour as configured, and Set then uses them as the
 * unequipped and equippable looks, so Set must run after Awake. Set restyles background, icon,
 * border and indicators from the slot's GearSlotState for the given player and inventory.
 */
using System;
using System.Linq;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UiPlayerGearSlot : MonoBehaviour {

    [SerializeField]
    private Image _icon;

    [SerializeField]
    private Image _background;

    [SerializeField]
    private Text _equip;

    [SerializeField]
    private Color _equippedIconColor;

    [SerializeField]
    private Color _equippedBorderColor;

    [SerializeField]
    private Color _unequippableBorderColor;

    [SerializeField]
    private FtButton _button;

    [SerializeField]
    private Image _border;

    [SerializeField]
    private Image _lightIndicator;

    /// <summary>
    /// The index is read from _slotIndex at click time, so it reflects the latest Set call.
    /// </summary>
    public IObservable<int> OnClick { get { return _button.OnClickAsObservable().Select(_ => _slotIndex); } }

    Color _unequippedIconColor;

    Vector3 _unequippedIconScale;

    Color _equippableBorderColor;

    int _slotIndex;

	void Awake() {
        _unequippedIconColor = _icon.color;
        _unequippedIconScale = _icon.transform.localScale;
        _equippableBorderColor = _border.color;
	}


    public void Set(PlayerData playerData, int slotIndex, Inventory inventory) {
        // Kills tweens targeting this object's FtButton before it is restyled.
        this.GetComponent<FtButton>().DOKill();

        _slotIndex = slotIndex;

        var gearSlotState = playerData.PromotionLevelRequirementState(slotIndex, inventory);

        var gearItemData = playerData.PromotionLevelRequirement(slotIndex);
        _background.color = UiInventoryItemFactory.TierColor(gearItemData.Tier, gearSlotState == GearSlotState.Equipped);
        _icon.sprite = gearItemData.Icon;
        _equip.gameObject.SetActive(gearSlotState == GearSlotState.Equippable);
        // Equipped icons get unit scale and the equipped colour; other states go back to the
        // values captured in Awake.
        _icon.transform.localScale = gearSlotState == GearSlotState.Equipped ? Vector3.one : _unequippedIconScale;
        _icon.color = gearSlotState == GearSlotState.Equipped ? _equippedIconColor : _unequippedIconColor;

        if(gearSlotState == GearSlotState.Equippable) {
            _border.color = _equippableBorderColor;
        } else if( gearSlotState == GearSlotState.Equipped) {
            _border.color = _equippedBorderColor;
        } else {
            _border.color = _unequippableBorderColor;
        }
        
        // The light indicator and border are shown only in the Equippable state.
        _lightIndicator.gameObject.SetActive(gearSlotState == GearSlotState.Equippable);
        _border.enabled = gearSlotState == GearSlotState.Equippable;

        // Called after every colour above has been applied.
        this.GetComponent<FtButton>().SaveColors();
    }

    public FtButton Button { get { return _button; } }
}
