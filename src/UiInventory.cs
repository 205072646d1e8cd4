/*
 * Shows an inventory filtered by item type as a list of clickable item views, rebuilt whenever a
 * quantity changes. Clicks on any view are forwarded through OnItemClicked, whose subject stays
 * the same across activations and refreshes.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;

public class UiInventory : MonoBehaviour {
    private CompositeDisposable _disposable;
    private IDisposable _itemClicks;

    [SerializeField] private UiTutorialOverlay _tutorialOverlay;

    private Subject<InventoryItem> _onItemClicked = new Subject<InventoryItem>();
    public IObservable<InventoryItem> OnItemClicked {
        get { return _onItemClicked; }
    }

    public void Activate(Inventory inventory, InventoryItemType itemType) {
        _disposable = _disposable.DisposeThenCreate(this);
        inventory.OnItemQuantityChanged.Subscribe(item => Refresh(inventory, itemType)).AddTo(_disposable);
        // This first refresh fills the list before any quantity change arrives.
        Refresh(inventory, itemType);
    }

    public FtButton ExpInventoryItemButton {
        get {    
            // First throws InvalidOperationException when no consumable exp booster view exists,
            // counting inactive views too.
            return transform.GetComponentsInChildrenIncludingInactive<UiInventoryItem>()
                .First(item => item.Item.Type == InventoryItemType.Consumable && item.Item.ConsumableData.IsExpBooster)
                .ItemButton;
        }
    }

    /// <summary>
    /// Rebuilds all item views and resubscribes their clicks into OnItemClicked each time a
    /// quantity changes, releasing the previous views' clicks.
    /// </summary>
    private void Refresh(Inventory inventory, InventoryItemType itemType) {
        transform.ClearChildren();

        foreach (var itemAndQuantity in inventory.Items) {
            // InventoryItemType.Any keeps every item; any other value keeps only items of exactly
            // that type.
            if (itemType == InventoryItemType.Any || itemAndQuantity.Item.Type == itemType) {
                var itemUi = UiInventoryItemFactory.CreateClickable(itemAndQuantity.Item, itemAndQuantity.Quantity);
                itemUi.transform.SetParent(transform, false);
            }
        }

        // CompositeDisposable.Remove also disposes the removed subscription. The old views' merged
        // clicks therefore stop here, and the composite doesn't grow with each refresh.
        if (_itemClicks != null) _disposable.Remove(_itemClicks);
        _itemClicks = Observable.Merge(
            transform.GetComponentsInChildrenIncludingInactive<UiInventoryItem>().Select(itemUi => itemUi.OnClickAsObservable))
            .Subscribe(_onItemClicked.OnNext)
            .AddTo(_disposable);
    }
}
