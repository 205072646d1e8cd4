/// <summary>
/// Value payload for a tackle, naming the other player and whether it was a critical strike.
/// </summary>
public struct PlayerTackleInfo
{
    public Player Other { get; set; }
    public bool IsCritStrike { get; set; }
}
