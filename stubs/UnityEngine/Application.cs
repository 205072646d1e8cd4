// Stand-in for UnityEngine's Application (the engine is not rebuilt; see README).
using System;
using System.IO;

namespace UnityEngine {
  public static class Application {
    public delegate void LogCallback(string condition, string stackTrace, LogType type);
    public static event LogCallback logMessageReceived;

    public static bool isPlaying { get { return true; } }
    public static bool isEditor { get { return false; } }

    // The folder named by UNITY_PERSISTENT_DATA_PATH, else one under the temp folder.
    public static string persistentDataPath {
      get {
        var path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
        if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "unity-persistent-data");
        Directory.CreateDirectory(path);
        return path;
      }
    }

    public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

    internal static void Raise(string condition, string stackTrace, LogType type) {
      var handler = logMessageReceived;
      if (handler == null) return;
      try { handler(condition, stackTrace, type); } catch (Exception e) { Console.WriteLine("Exception in logMessageReceived: " + e); }
    }
  }
}
