/// <summary>
/// Three outcomes; Success is 0, followed by MaxLoopsReached and Cancelled.
/// </summary>
internal enum TutorialDrawRouteResult
{
    Success,
    MaxLoopsReached,
    Cancelled
}
