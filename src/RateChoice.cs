/// <summary>
/// Lists five rating-prompt outcomes, numbered 0 to 4, each combining two answers.
/// </summary>
public enum RateChoice
{
    LoveYes_RateYes = 0,
    LoveYes_RateLater = 1,
    LoveYes_RateNo = 2,
    LoveNo_FeedbackYes = 3,
    LoveNo_FeedbackNo = 4
}
