/*
 * Lets the player pick how many of one item to sell and turns that into cash. Activate, or Set,
 * stores the team, item and inventory and starts the count at 1. The plus, minus and max buttons
 * change the count, and UpdateTotals redraws the totals and button states after each change. Sell
 * adds count times worth to the team's cash, removes that many items, and hides the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class UiInventoryItemSell : MonoBehaviour
{
    [SerializeField] private Text _title;
    [SerializeField] private Text _inStockAmount;
    [SerializeField] private RectTransform _panel;
    [SerializeField] private FtButton _sellButton;
    [SerializeField] private FtButton _cancelButton;
    [SerializeField] private Text _selectedSellCountText;
    [SerializeField] private Text _maxSellCountText;
    [SerializeField] private FtButton _minusButton;
    [SerializeField] private FtButton _plusButton;
    [SerializeField] private FtButton _maxButton;
    [SerializeField] private UiInventoryItem _inventoryItem;
    [SerializeField] private Text _worth;
    [SerializeField] private Text _totalWorth;

    /// <summary>
    /// The button handlers read these fields, so they only work after Set has run.
    /// </summary>
    private int _selectedAmount;
    private InventoryItem _item;
    private Inventory _inventory;
    private TeamData _team;

    void Awake()
    {
        // Listeners are added once in Awake, so repeated activations reuse the same handlers.
        _sellButton.onClick.AddListener(SellClicked);
        _plusButton.onClick.AddListener(PlusClicked);
        _minusButton.onClick.AddListener(MinusClicked);
        _maxButton.onClick.AddListener(MaxClicked);
        _cancelButton.onClick.AddListener(Deactivate);
    }

    private void PlusClicked()
    {
        // Capped at the current stock: with 3 in stock and 3 selected, plus leaves it at 3.
        _selectedAmount = Mathf.Min(_inventory.Quantity(_item), _selectedAmount + 1);
        UpdateTotals();
    }

    private void MinusClicked()
    {
        // This allows 0, but UpdateTotals disables the minus button at 1, so the UI stops there.
        _selectedAmount = Mathf.Max(0, _selectedAmount - 1);
        UpdateTotals();
    }

    private void MaxClicked()
    {
        // With no stock left, this sets the count to 0.
        _selectedAmount = _inventory.Quantity(_item);
        UpdateTotals();
    }

    public void Activate(TeamData team, InventoryItem item, Inventory inventory)
    {
        gameObject.SetActive(true);

        Set(team, item, inventory);
    }

    public void Set(TeamData team, InventoryItem item, Inventory inventory)
    {
        _team = team;
        _item = item;
        _inventory = inventory;
        _inventoryItem.Set(_item, 1);
        _title.text = item.Name;
        _inStockAmount.text = _inventory.Quantity(_item).ToString();
        _maxSellCountText.text = "/" + _inventory.Quantity(_item);
        _worth.text = item.Worth.ToString();
        // The count restarts at 1 on every Set, even when less than 1 is in stock.
        _selectedAmount = 1;
        UpdateTotals();
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }

    private void UpdateTotals()
    {
        // Plus stays usable only below the live stock count, which is read again on each update.
        _plusButton.interactable =_selectedAmount < _inventory.Quantity(_item);
        _minusButton.interactable = _selectedAmount > 1;
        _selectedSellCountText.text = _selectedAmount.ToString();
        _totalWorth.text = (_selectedAmount * _item.Worth).ToString();
    }

    private void SellClicked()
    {
        // For example, 3 selected at a worth of 50 adds 150 cash and removes 3 items.
        var cash = _selectedAmount * _item.Worth;
        _team.AddCash(cash);
        _inventory.Remove(_item, _selectedAmount);
        Deactivate();
    }
}
