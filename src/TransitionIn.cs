/// <summary>
/// Two entry directions; FromRight is 0 and so the default value.
/// </summary>
public enum TransitionIn
{
    FromRight,
    FromLeft
}
