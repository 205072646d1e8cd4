/// <summary>
/// Two outcomes: Declined is 0 and the default, and Purchase is 1.
/// </summary>
public enum StaminaRequiredResultEnum
{
    Declined,
    Purchase,
}
