/// <summary>
/// A stage button is either Playable, which is 0 and the default, or Locked.
/// </summary>
internal enum StageButtonState
{
    Playable,
    Locked
}
