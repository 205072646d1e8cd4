/*
 * Enums for ads: one lists ad status callbacks, and AdResult gives an ad's outcome.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

enum HeyZapStatus {
    Show, Hide, Click, Failed, Available, FetchFailed,
    AudioStarting, AudioFinished, IncentivizedResultComplete,
    IncentivizedResultIncomplete, Unknown
}

public enum AdResult {
    Error,
    Success,
    Incomplete
}
