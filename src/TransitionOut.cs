/// <summary>
/// Two exit directions; ToRight is 0 and so the default value.
/// </summary>
public enum TransitionOut
{
	ToRight,
	ToLeft
}
