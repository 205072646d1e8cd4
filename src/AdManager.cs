/*
 * Wraps Heyzap incentivized ads behind one scene instance. Awake starts the SDK and turns every
 * display callback string into a HeyZapStatus pushed through a shared subject. ShowAd shows an ad
 * for a tag and returns an observable that reads that subject until the first result status.
 */
#region

using System;
using Heyzap;
using UniRx;
using UnityEngine;

#endregion

public class AdManager : MonoBehaviour {
    /// <summary>
    /// Hot stream shared by all ShowAd calls; a subscriber sees only statuses raised after it
    /// subscribes.
    /// </summary>
    private readonly Subject<HeyZapStatus> _heyZapStatusEvents = new Subject<HeyZapStatus>();

    public static AdManager Inst { get; private set; }

    private void Awake() {
        // A second instance destroys its GameObject and returns before starting the SDK again.
        if (Inst != null) {
            Destroy(gameObject);
            return;
        }
        Inst = this;

        HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", 0);
        HZIncentivizedAd.SetDisplayListener((state, tag) => { _heyZapStatusEvents.OnNext(heyZapStringToEnum(state)); });
    }

    /// <summary>
    /// Strings other than the ten known ones are logged as errors and become Unknown, which ShowAd
    /// skips.
    /// </summary>
    private HeyZapStatus heyZapStringToEnum(string str) {
        if (str == "show") return HeyZapStatus.Show;
        if (str == "hide") return HeyZapStatus.Hide;
        if (str == "click") return HeyZapStatus.Click;
        if (str == "failed") return HeyZapStatus.Failed;
        if (str == "available") return HeyZapStatus.Available;
        if (str == "fetch_failed") return HeyZapStatus.FetchFailed;
        if (str == "audio_starting") return HeyZapStatus.AudioStarting;
        if (str == "audio_finished") return HeyZapStatus.AudioFinished;
        if (str == "incentivized_result_complete") return HeyZapStatus.IncentivizedResultComplete;
        if (str == "incentivized_result_incomplete") return HeyZapStatus.IncentivizedResultIncomplete;
        Debug.LogError("Unknown heyzap event: " + str);
        return HeyZapStatus.Unknown;
    }

    public IObservable<AdResult> ShowAd(string tag) {
        // With no ad ready for the tag, the caller gets Error at once and nothing is shown.
        if (!HZIncentivizedAdAndroid.IsAvailable(tag)) return Observable.Return(AdResult.Error);

        var options = new HZIncentivizedShowOptions {Tag = tag};
        HZIncentivizedAdAndroid.ShowWithOptions(options);

        return _heyZapStatusEvents
            .Select(status => {
                switch (status) {
                    case HeyZapStatus.Failed:
                        return (AdResult?)AdResult.Error;
                    case HeyZapStatus.IncentivizedResultComplete:
                        return AdResult.Success;
                    case HeyZapStatus.IncentivizedResultIncomplete:
                        return AdResult.Incomplete;
                    default:
                        return null;
                }
            })
            .First(v => v.HasValue)
            .Select(v => v.Value);
    }
}
