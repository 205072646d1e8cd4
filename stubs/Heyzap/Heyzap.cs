// Stand-in for the Heyzap ads SDK (ads are not rebuilt): no ad is ever available unless a test makes one.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Heyzap {
  public static class HeyzapAds {
    public static void Start(string publisherId, int options) { }
    public static void ShowMediationTestSuite() { Debug.Log("Heyzap: no mediation test suite here"); }
  }

  public class HZIncentivizedShowOptions {
    public string Tag { get; set; }
  }

  public static class HZIncentivizedAd {
    public delegate void AdDisplayListener(string state, string tag);

    static AdDisplayListener _listener;
    static string _testAdState;
    static readonly List<Action> _nextFrame = new List<Action>();

    static HZIncentivizedAd() {
      EngineLoop.RxTick += () => {
        var due = _nextFrame.ToArray();
        _nextFrame.Clear();
        foreach (var report in due) report();
      };
      EngineLoop.Resetting += () => {
        _listener = null;
        _testAdState = null;
        _nextFrame.Clear();
      };
    }

    public static void SetDisplayListener(AdDisplayListener listener) { _listener = listener; }

    // Test hook: makes one ad available; when shown, the display listener reports `state` on the next frame.
    public static void SetTestAd(string state) { _testAdState = state; }

    internal static bool IsAvailable() { return _testAdState != null; }

    internal static void Show(string tag) {
      if (_testAdState == null) return;
      var state = _testAdState;
      _testAdState = null;
      _nextFrame.Add(() => _listener?.Invoke(state, tag ?? "default"));
    }
  }

  public static class HZIncentivizedAdAndroid {
    public static bool IsAvailable(string tag) { return HZIncentivizedAd.IsAvailable(); }
    public static void ShowWithOptions(HZIncentivizedShowOptions options) { HZIncentivizedAd.Show(options?.Tag); }
  }
}
