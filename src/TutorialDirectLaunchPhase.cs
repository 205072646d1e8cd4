/// <summary>
/// Five ordered phases numbered 0 to 4, followed by Completion at 5.
/// </summary>
public enum TutorialDirectLaunchPhase
{
    First,
    Second,
    Third,
    Fourth,
    Fifth,
    Completion
}
