/// <summary>
/// Two visual styles; Bleak is 0 and so the default value.
/// </summary>
public enum VisualStyleEnum
{
    Bleak,
    CartoonAnimals
}
