/// <summary>
/// Each member's underlying value is the score count in its name, from 3 to 6.
/// </summary>
internal enum ScoresRequiredForWinSplits
{
    Score3 = 3,
    Score4 = 4,
    Score5 = 5,
    Score6 = 6
}
