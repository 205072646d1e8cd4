/// <summary>
/// Pairs an inventory item with an integer quantity; both fields are public and writable.
/// </summary>
public class InventoryItemAndQuantity
{
    public InventoryItem Item;
    public int Quantity;

    public InventoryItemAndQuantity(InventoryItem item, int quantity)
    {
        Item = item;
        Quantity = quantity;
    }
}
