/// <summary>
/// Five stage intro kinds, implicitly numbered 0 to 4 in declaration order.
/// </summary>
public enum StageIntroEnum
{
    TeIntro,
    RbExpIntro,
    ExpIntro,
    UnlocksElite,
    RateOnFirstWin,
}
