/// <summary>
/// Each member's underlying value is its hour count: 1, 2, 4, 10 or 24.
/// </summary>
public enum ResetHours
{
    hours1 = 1,
    hours2 = 2,
    hours4 = 4,
    hours10 = 10,
    hours24 = 24
}
