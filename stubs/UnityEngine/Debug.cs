// Stand-in for UnityEngine's Debug (console log raising Application.logMessageReceived) (the engine is not rebuilt; see README).
using System;

namespace UnityEngine {
  public enum LogType { Error, Assert, Warning, Log, Exception }

  public static class Debug {
    /// <summary>
    /// Read from the UNITY_DEBUG_BUILD environment variable here, unlike Unity, where it reports
    /// whether the player is a development build.
    /// </summary>
    public static bool isDebugBuild { get { return Environment.GetEnvironmentVariable("UNITY_DEBUG_BUILD") == "1"; } }

    public static void Log(object message, Object context = null) { Write(message, "", LogType.Log); }
    public static void LogWarning(object message, Object context = null) { Write(message, "", LogType.Warning); }
    public static void LogError(object message, Object context = null) { Write(message, Environment.StackTrace, LogType.Error); }
    public static void LogException(Exception exception, Object context = null) {
      Write(exception.GetType().Name + ": " + exception.Message, exception.ToString(), LogType.Exception);
    }

    static void Write(object message, string stackTrace, LogType type) {
      var text = message == null ? "Null" : message.ToString();
      Console.WriteLine(type == LogType.Log ? text : type + ": " + (type == LogType.Exception ? stackTrace : text));
      Application.Raise(text, stackTrace, type);
    }
  }
}
