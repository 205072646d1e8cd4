/// <summary>
/// Three user kinds; Human is 0, so it is the default value.
/// </summary>
public enum UserType
{
    Human,
    Ai,
    None
}
