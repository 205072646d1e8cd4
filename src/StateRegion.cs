/// <summary>
/// Fourteen regions numbered 0 to 13 in declaration order, ending with All at 13.
/// </summary>
public enum StateRegion
{
    Northeast,
    NewEngland,
    MidAtlantic,
    Midwest,
    EastNorthCentral,
    WestNorthCentral,
    South,
    SouthAtlantic,
    EastSouthCentral,
    WestSouthCentral,
    West,
    Mountain,
    Pacific,
    All
}
