/*
 * Drives one inventory slot's visuals from three serialized values: a loot id, a quantity and a
 * clickable flag. Set writes those values and calls Refresh, which rebuilds the InventoryItem from
 * the loot id and switches between the player-card visuals and the generic-item visuals. Under
 * ExecuteInEditMode, Update calls Refresh every frame outside play mode, so inspector edits show
 * at once. In play mode, Awake routes button clicks to the OnClick event.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UiInventoryItem : MonoBehaviour
{
    [SerializeField] private Image _icon;
    [SerializeField] private Image _background;
    [SerializeField] private Text _position;
    [SerializeField] private Text _quantityText;

    [SerializeField] private Color _backgroundColor;

    [SerializeField] private FtButton _button;
    [SerializeField] private Image _buttonBorder;
    [SerializeField] private Image _playerIcon;
    [SerializeField] private Image _playerButtonBorder;

    /// <summary>
    /// Only the loot id is stored; Item and Refresh rebuild the InventoryItem from it each time
    /// they run.
    /// </summary>
    [SerializeField] private int _lootId;
    [SerializeField] private int _quantity;
    [SerializeField] private bool _clickable;

    public event Action<UiInventoryItem> OnClick;
    
    public InventoryItem Item
    {
        get { return InventoryItem.FromLootId(_lootId); }
    }

    public IObservable<InventoryItem> OnClickAsObservable
    {
        // Item is read when each click fires, so a click reports the slot's current loot id, not
        // the one it had when subscribed.
        get { return _button.OnClickAsObservable().Select(_ => Item); }
    }

    public FtButton ItemButton
    {
        get { return _button; }
    }

    private void Awake()
    {
        // The OnClick wiring is skipped in edit mode, where this component only refreshes its
        // visuals.
        if (!Application.isPlaying) return;
        _button.onClick.AddListener(() =>
        {
            if (OnClick != null)
                OnClick(this);
        });
    }
    
    private void Update()
    {
        if (Application.isPlaying) return;
        Refresh();
    }

    /// <summary>
    /// Clears every OnClick handler, so anyone using the event must subscribe again after each Set
    /// call.
    /// </summary>
    private void Refresh()
    {
        OnClick = null;

        gameObject.SetActive(true);

        var item = InventoryItem.FromLootId(_lootId);

        // Player cards show the position abbreviation, the player icon and its border. Every other
        // type shows the generic icon, the tier background and the button border instead.
        _position.gameObject.SetActive(item.Type == InventoryItemType.PlayerCard);
        if (item.Type == InventoryItemType.PlayerCard)
        {
            _position.text = item.PlayerCardData.CategoryAbbreviation;
        }

        _background.color = UiInventoryItemFactory.TierColor(item.Tier, true);
        _playerIcon.sprite = item.Icon;
        _playerIcon.gameObject.SetActive(item.Type == InventoryItemType.PlayerCard);
        _playerButtonBorder.gameObject.SetActive(item.Type == InventoryItemType.PlayerCard);

        _icon.sprite = item.Icon;
        _icon.gameObject.SetActive((item.Type != InventoryItemType.PlayerCard));
        _background.gameObject.SetActive((item.Type != InventoryItemType.PlayerCard));
        _buttonBorder.gameObject.SetActive((item.Type != InventoryItemType.PlayerCard));

        _quantityText.text = _quantity.ToString();

        // A quantity of 1 or less hides the count, e.g. 1 shows nothing and 3 shows "3".
        _quantityText.gameObject.SetActive(_quantity > 1);

        _button.enabled = _clickable;
    }

    public void SetOutlineOffset(float f)
    {
        // GetComponent returns null when an icon has no Outline, so both icons need one. For
        // example, f = 2 gives an effect distance of (2, 2).
        _icon.GetComponent<Outline>().effectDistance = Vector2.one * f;
        _playerIcon.GetComponent<Outline>().effectDistance = Vector2.one * f;
    }

    public void Set(InventoryItem item, int quantity, bool clickable = false)
    {
        _lootId = item.LootId;
        _quantity = quantity;
        _clickable = clickable;
        Refresh();
    }
}
