/// <summary>
/// Three AI levels declared from Easy to Hard, so Easy is 0.
/// </summary>
public enum StageAiTypeEnum
{
    Easy,
    Medium,
    Hard
}
