/*
 * Shows the detail panel for one inventory item and reports when the player uses it. Activate
 * fills in the labels and the preview slot, then ties three subscriptions to one
 * CompositeDisposable. These keep the stock count current, open the sell dialog, and push the
 * item's Consumable into the returned subject. Deactivate disposes that composite and hides the
 * panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class UiInventoryItemDetails : MonoBehaviour
{
    [SerializeField] private Text _title;
    [SerializeField] private Text _inStockAmount;
    [SerializeField] private RectTransform _panel;
    [SerializeField] private FtButton _sellButton;
    [SerializeField] private UiInventoryItem _inventoryItem;
    [SerializeField] private Text _details;
    [SerializeField] private Text _value;
    [SerializeField] private FtButton _useButton;

    [SerializeField] private UiInventoryItemSell _sellDialog;

    public FtButton UseExpButton { get { return _useButton; } }

    CompositeDisposable _disposable;

    public IObservable<Consumable> Activate(TeamData team, InventoryItem item, Inventory inventory)
    {
        gameObject.SetActive(true);
        // Every subscription made below is added to the composite returned here, so Deactivate's
        // Dispose tears them all down.
        _disposable = _disposable.DisposeThenCreate(this);

        _useButton.gameObject.SetActive(item.Type == InventoryItemType.Consumable);

        _title.text = item.Name;
        _details.text = item.Description;
        _value.text = item.Worth.ToString();
        _inventoryItem.Set(item, 1);

        // StartWith(item) fills in the stock count right away instead of waiting for the first
        // quantity change. Changes to other items are filtered out.
        inventory.OnItemQuantityChanged.StartWith(item).Where(itemChanged => itemChanged.Equals(item))
        .Subscribe(itemChanged =>
                   {
                       if (!inventory.Contains(itemChanged))
                       {
                           // Once the item is gone from the inventory, the panel hides. Its
                           // subscriptions stay live until Deactivate.
                           gameObject.SetActive(false);
                       }
                       else
                       {
                           _inStockAmount.text = inventory.Quantity(itemChanged).ToString();
                       }
                   })
            .AddTo(_disposable);


        _sellButton.OnClickAsObservable()
            .Subscribe(_ =>
                       {
                           _sellDialog.Activate(team, item, inventory);
                       })
            .AddTo(_disposable);

        // The subject never completes. It emits once per Use click for as long as the composite
        // holds the subscription.
        var result = new Subject<Consumable>();
        _useButton.OnClickAsObservable()
            .Subscribe(_ =>
                       {
                           result.OnNext(item.Consumable);
                       })
            .AddTo(_disposable);

        return result;
    }

    public void Deactivate()
    {
        // The null check lets Deactivate run before any Activate has created the composite.
        if (_disposable != null)
        {
            _disposable.Dispose();
        }

        gameObject.SetActive(false);
    }
}
