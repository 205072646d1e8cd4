// Stand-in for Flurry Analytics (FlurryAnalytics, not rebuilt): events and errors go to Debug.Log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FlurryAnalytics {
  public static class FlurryAndroid {
    public static void SetReportLocation(bool reportLocation) { }
    public static void SetVersionName(string versionName) { }
    public static void SetCaptureUncaughtExceptions(bool capture) { }
    public static void Init(string apiKey) { }
    public static void OnStartSession() { }
    public static void OnEndSession() { }

    public static void LogEvent(string eventId, Dictionary<string, string> parameters = null) {
      var args = parameters == null ? "" : " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}";
      Debug.Log("Flurry event: " + eventId + args);
    }

    // Logged at Log level so that it does not come back through an error hook on logMessageReceived.
    public static void OnError(string errorId, string message) {
      Debug.Log("Flurry error: " + errorId + ": " + message);
    }
  }
}
