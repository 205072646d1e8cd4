/// <summary>
/// Orders promotion tiers from 0 to 11, with Start aliasing Bronze and Max aliasing Platinum3.
/// </summary>
public enum PromotionLevel
{
    Bronze = 0,
    Start = Bronze,
    Bronze2 = 1,
    Bronze3 = 2,
    Silver = 3,
    Silver2 = 4,
    Silver3 = 5,
    Gold = 6,
    Gold2 = 7,
    Gold3 = 8,
    Platinum = 9,
    Platinum2 = 10,
    Platinum3 = 11,
    Max = Platinum3
}
