/// <summary>
/// Two arrow sides; Left is 0 and so the default value.
/// </summary>
public enum TutorialArrowSide
{
    Left,
    Right
}
