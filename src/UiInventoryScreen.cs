/*
 * Runs the inventory screen. Clicking an item opens its details, and using a consumable there
 * hides this screen until the offense screen's observable emits. The screen also runs the two-step
 * Exp tutorial, signals the back action, and refreshes the list when shown.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UiInventoryScreen : UiScreen
{
    [SerializeField] private UiInventory _inventory;
    [SerializeField] private UiInventoryItemDetails _itemDetails;
    [SerializeField] private UiInventoryItemSell _itemSell;
    [SerializeField] private FtButton _backButton;
    [SerializeField] private UiOffenseScreen _offenseScreen;
    [SerializeField] private UiTutorialOverlay _tutorialOverlay;

    private Subject<Unit> _onBackToCircuitClicked = new Subject<Unit>();

    public IObservable<Unit> OnBackToCircuitClicked { get { return _onBackToCircuitClicked; } }

    public void Start()
    {
        _backButton.onClick.AddListener(BackToCircuitClicked);

        // The team is read once here and captured by the click chain. RefreshCards reads
        // TeamManager.Selected again on each call.
        var team = TeamManager.Selected;
       
        _inventory.OnItemClicked
            .SelectMany(item =>  _itemDetails.Activate(team, item, team.Inventory))
            .Do(_ => gameObject.SetActive(false))
            .SelectMany(consumable => _offenseScreen.ActivateScreen(team, null, consumable))
            .Subscribe(_ =>
                       {
                           gameObject.SetActive(true);
                       })
            .AddTo(this);

        if (team.ShouldShowExpActivationTutorial || team.ShouldShowRbExpActivationTutorial)
        {
            // The second tutorial step points at the details Use button and starts only after the
            // first step's observable emits.
            _tutorialOverlay
                .Activate(_inventory.ExpInventoryItemButton, "Train Him on Film", TutorialArrowSide.Right)
                .SelectMany(_ => _tutorialOverlay.Activate(_itemDetails.UseExpButton, "He'll Be Making Plays in No Time", TutorialArrowSide.Left))
                .Subscribe()
                .AddTo(this);
        }

        _itemSell.gameObject.SetActive(false);
    }

    private void BackToCircuitClicked()
    {
        // The screen transitions out before subscribers hear about the back click.
        TransitionOutToRight();
        _onBackToCircuitClicked.OnNext(Unit.Default);
    }

    private void RefreshCards(InventoryItemType itemType)
    {
        var team = TeamManager.Selected;
        _inventory.Activate(team.Inventory, itemType);
    }

    public void ActivateScreen()
    {
        base.ActivateScreen(TransitionIn.FromRight);
        // Hiding the details disposes their subscriptions, so a shown screen never starts with an
        // old details panel open.
        _itemDetails.Deactivate();
        RefreshCards(InventoryItemType.Any);

        TransitionInFromRight();
    }
}
