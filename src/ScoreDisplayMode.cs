/// <summary>
/// Two score display modes; Points is 0 and so the default value.
/// </summary>
public enum ScoreDisplayMode
{
    Points,
    Footballs
}
