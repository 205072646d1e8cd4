/// <summary>
/// Two sides with fixed values: Home is 0 and Away is 1.
/// </summary>
public enum TeamEnum
{
    Home = 0,
    Away = 1
}
