/// <summary>
/// Data carriers for two progress notifications: a team level-up with stamina and gold before and
/// after, and a stage result holding win, city-complete and circuit-complete flags, each with its
/// previous value.
/// </summary>
public class TeamLevelUpEvent
{
    public TeamLevelData Level { get; set; }

    public int PrevStamina { get; set; }
    public int NewStamina { get; set; }

    public int PrevGold { get; set; }
    public int NewGold { get; set; }
}

public class StageProgressEvent
{
    public Stage Stage { get; set; }

    public Inventory NewInventory { get; set; }

    public bool PrevHasWon { get; set; }

    public bool IsWin { get; set; }

    /// <summary>
    /// True only for a first win: a repeat win or a loss gives false. The city and circuit variants
    /// below apply the same rule.
    /// </summary>
    public bool IsNewlyCompleted { get { return IsWin && !PrevHasWon; } }

    public int PrevCityStars { get; set; }

    public bool IsCityComplete { get; set; }

    public bool PrevIsCityComplete { get; set; }

    public bool IsCityNewlyComplete { get { return IsCityComplete && !PrevIsCityComplete; } }

    public bool IsCircuitComplete { get; set; }

    public bool PrevIsCircuitComplete { get; set; }

    public bool IsCircuitNewlyCompleted { get { return IsCircuitComplete && !PrevIsCircuitComplete; } }

    public bool EliteFirstCircuitNewlyUnlocked { get; set; }
}
