/// <summary>
/// Pairs two settable Inventory values, FirstWinningTdItems and Items, with no logic.
/// </summary>
public class StageLootDrop
{
    public Inventory FirstWinningTdItems { get; set; }
    public Inventory Items { get; set; }
}
