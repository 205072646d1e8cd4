/*
 * Keeps a persistent Flurry analytics session and offers static helpers that format and send
 * events. Awake keeps a single surviving instance, starts Flurry, forwards warnings and errors
 * from Unity's log, sends a first-launch event and loads play-time counters from PlayerPrefs.
 * Update adds frame time to the total, and pausing or quitting writes the counters back and ends
 * the session. The distribution helpers turn a number into a bucket label for event values.
 */
#region

using System;
using System.Collections.Generic;
using FlurryAnalytics;
using UnityEngine;

#endregion

public class Analytics : MonoBehaviour {
    public static Analytics Inst { get; private set; }
    public int LastLoggedMinutes { get; set; }

    public DateTime InitialLaunchDate { get; private set; }

    private float _timeRunning;

    public float TotalTimePlayed {
        get { return _timeRunning; }
    }

    private void Awake() {
        if (Inst != null && Inst != this) {
            Destroy(gameObject);
        }
        else {
            Inst = this;
            DontDestroyOnLoad(gameObject);

            // Clearing all PlayerPrefs here also clears hasRunApp and the saved counters, so this
            // launch is treated as a first run with zeroed totals.
            if (Launcher.Inst.ForceClearABSegmentation) {
                PlayerPrefs.DeleteAll();
            }

            FlurryAndroid.SetReportLocation(false);
            FlurryAndroid.SetVersionName(CurrentBundleVersion.version + (Debug.isDebugBuild ? "_dev" : string.Empty));
            FlurryAndroid.SetCaptureUncaughtExceptions(false);
            FlurryAndroid.Init("YOUR_FLURRY_API_KEY");
            Application.logMessageReceived += LogException;
            FlurryAndroid.OnStartSession();

            if (IsFirstRun) {
                // The first-launch event carries the AB variable values plus a version entry.
                var event_args = ABVariables.Inst.Values;
                event_args["version"] = CurrentBundleVersion.version + (Debug.isDebugBuild ? "_dev" : string.Empty);
                FlurryAndroid.LogEvent("Application:First_Launch", event_args);
                // Setting the flag after the event makes IsFirstRun false from now on, so the
                // event goes out once per fresh install or reset.
                PlayerPrefs.SetInt("hasRunApp", 1);
            }

            // Seeds Unity's random generator with the whole seconds since the Unix epoch.
            UnityEngine.Random.seed = (int) (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;

            LastLoggedMinutes = PlayerPrefs.GetInt("hasLoggedPlayingMins", 0);
            _timeRunning = PlayerPrefs.GetFloat("totalTimePlayed", 0);
            // With no saved date, the current UTC time in sortable form is parsed, and
            // FlushSettings later saves it, fixing the first-launch date.
            InitialLaunchDate =
                DateTime.Parse(PlayerPrefs.GetString("initialLaunchDateTime", DateTime.UtcNow.ToString("s")));
        }
    }

    public static bool IsFirstRun {
        get { return PlayerPrefs.GetInt("hasRunApp", 0) == 0; }
    }

    void LogException(string logString, string stackTrace, LogType type) {
        // Warnings, errors and exceptions are reported; if reporting throws, the failure is sent
        // as an event instead.
        if (type == LogType.Error || type == LogType.Exception || type == LogType.Warning) {
            try {
                FlurryAndroid.OnError(logString, logString);
            }
            catch (Exception e) {
                LogEvent("onError error", logString + ":" + e.Message);
            }
        }
    }

    private void FlushSettings() {
        PlayerPrefs.SetInt("hasLoggedPlayingMins", LastLoggedMinutes);
        PlayerPrefs.SetFloat("totalTimePlayed", _timeRunning);
        PlayerPrefs.SetString("initialLaunchDateTime", InitialLaunchDate.ToString("s"));
    }

    public void OnApplicationPause(bool isPause) {
        if (isPause) {
            FlushSettings();
            FlurryAndroid.OnEndSession();
        }
        else {
            FlurryAndroid.OnStartSession();
        }
    }

    private void OnApplicationQuit() {
        FlushSettings();
        FlurryAndroid.OnEndSession();
    }

    public void Update() {
        _timeRunning += Time.deltaTime;

        // Steps LastLoggedMinutes through perfect squares of minutes played. At 10 minutes the
        // lower bound is 9, so from 4 the step UpperBoundExpValue(4.5) gives 9 and the loop stops.
        while (LowerBoundExpValue(_timeRunning/60, 1, 2) > LastLoggedMinutes) {
            LastLoggedMinutes = UpperBoundExpValue(LastLoggedMinutes + 0.5f, 1, 2);
        }
    }

    public static string LinearDistribution(Vector2 value, float factor) {
        return string.Format("{0}, {1}", LinearDistribution(value.x, factor), LinearDistribution(value.y, factor));
    }

    /// <summary>
    /// Buckets by multiples of factor: 23 with factor 10 gives index 2 and the label "20 - 30".
    /// </summary>
    public static string LinearDistribution(float value, float factor) {
        var index = Mathf.Floor(value/factor);
        int min = Mathf.FloorToInt(index*factor), max = Mathf.FloorToInt((index + 1)*factor);
        return string.Format("{0} - {1}", min, max);
    }

    /// <summary>
    /// Buckets on a power curve: 30 with factor 5 and exp 2 takes sqrt(6) ≈ 2.45 and floors it to
    /// 2. The label is "20 - 45", from 4×5 and 9×5.
    /// </summary>
    public static string SquareDistribution(float value, float factor = 5, float exp = 2) {
        var index = Mathf.Floor(Mathf.Pow(value/factor, 1/exp));
        int min = Mathf.FloorToInt(Mathf.Pow(index, exp)*factor), max = Mathf.FloorToInt(Mathf.Pow(index + 1, exp)*factor);
        return string.Format("{0} - {1}", min, max);
    }

    /// <summary>
    /// Largest factor·n^exp not above value, truncated to int; with the defaults, 10 gives 9.
    /// </summary>
    public static int LowerBoundExpValue(float value, float factor = 1, float exp = 2) {
        var index = Mathf.Floor(Mathf.Pow(value/factor, 1/exp));
        int min = Mathf.FloorToInt(Mathf.Pow(index, exp)*factor);
        return min;
    }

    /// <summary>
    /// Smallest factor·n^exp not below value; with the defaults, 4.5 gives 9 and 9 gives 9.
    /// </summary>
    public static int UpperBoundExpValue(float value, float factor = 1, float exp = 2) {
        var index = Mathf.Ceil(Mathf.Pow(value/factor, 1/exp));
        int max = Mathf.FloorToInt(Mathf.Pow(index, exp)*factor);
        return max;
    }

    public static void LogABVariableSet(string variable, string value) {
        string eventName = "ABTest:" + variable;
        var event_args = new Dictionary<string, string> {{"val", value}};
        FlurryAndroid.LogEvent(eventName, event_args);
    }

    public static void LogEvent(string eventName, Dictionary<string, string> param) {
        FlurryAndroid.LogEvent(eventName, param);
    }

    public static void LogEvent(string category, string eventName, string result) {
        Debug.Log(string.Format("{0}:{1}:{2}", category, eventName, result));
        FlurryAndroid.LogEvent(string.Format("{0}:{1}:{2}", category, eventName, result));
    }

    public static void LogEvent(string eventName, string result) {
        Debug.Log(string.Format("{0}:{1}", eventName, result));
        FlurryAndroid.LogEvent(string.Format("{0}:{1}", eventName, result));
    }

    public static void LogStart(Stage stage) {
    }

    /// <summary>
    /// Only a stage's first win is logged. The event is named
    /// progression:&lt;difficulty&gt;_&lt;circuit index&gt;_&lt;circuit name&gt;:&lt;city
    /// index&gt;_&lt;city name&gt;:&lt;stage index&gt; and carries the earlier loss count.
    /// </summary>
    public static void LogCompletion(Stage stage, bool isWin, bool hasWon, int prevLosses) {
        var circuitId = stage.Difficulty + "_" + stage.City.Circuit.Index + "_" + stage.City.Circuit.Name;
        var cityId = stage.City.IndexWithinCircuit + "_" + stage.City.Name;
        var eventData = circuitId + ":" + cityId + ":" + stage.IndexWithinCity;
        if (!hasWon && isWin) {
            var eventName = "progression:" + eventData;
            var event_args = new Dictionary<string, string> {{"prevLosses", prevLosses.ToString()}};
            FlurryAndroid.LogEvent(eventName, event_args);
        }
    }

    public static void LogActualPurchase(Product product, string purchaseContext, string transactionId, string receipt,
        string signature) {
        var pDetails = Products.Inst.Details(product);
        AppStoreProductDetails asDetails = pDetails.AppStoreDetails;
        // A null or empty context is reported as unknown_context.
        if (string.IsNullOrEmpty(purchaseContext)) purchaseContext = "unknown_context";
        var eventName = "purchase";
        var event_args = new Dictionary<string, string>() {
            {"product", asDetails.AndroidId},
            {"context", purchaseContext}
        };

        FlurryAndroid.LogEvent(eventName, event_args);
    }

    private void OnDestroy() {
        // Detaches the log handler added in Awake so it no longer runs once this object is gone.
        Application.logMessageReceived -= LogException;
    }
}
