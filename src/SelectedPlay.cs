/// <summary>
/// Eight selectable plays numbered 0 to 7, with AllBlitz as the default.
/// </summary>
public enum SelectedPlay
{
    AllBlitz = 0,
    Cover2 = 1,
    Cover2_Seven = 2,
    PinchCover0 = 3,
    Cover2Sink = 4,
    Cover4 = 5,
    SsBlitz = 6,
    TwoDeepMlbSpy = 7
}
