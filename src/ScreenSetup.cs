/// <summary>
/// Two screen layouts; OneScreen is 0 and so the default value.
/// </summary>
public enum ScreenSetup
{
    OneScreen,
    SplitScreen
}
