using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test runs on a fresh engine world and an empty data folder of its own process, with the
/// engine log (Debug.Log*) captured: every message in Log, errors and exceptions also in Errors.
/// </summary>
public abstract class GameTest : IDisposable {
  protected readonly List<string> Log = new List<string>();
  protected readonly List<string> Errors = new List<string>();

  [ModuleInitializer]
  internal static void PointDataFolderAtTemp() {
    var dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
    Directory.CreateDirectory(dir);
    Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
  }

  protected GameTest() {
    EngineLoop.Reset();
    TeamManager.DeleteSaves();
    PlayerPrefs.DeleteAll();
    Application.logMessageReceived += Capture;
  }

  public virtual void Dispose() {
    Application.logMessageReceived -= Capture;
    EngineLoop.Reset();
  }

  void Capture(string message, string stackTrace, LogType type) {
    Log.Add(message);
    if (type == LogType.Error || type == LogType.Exception) {
      Errors.Add(message);
    }
  }

  protected static void RunFrames(int count) {
    for (int i = 0; i < count; i++) {
      EngineLoop.RunFrame();
    }
  }

  protected static string SavePath(string name) {
    return Path.Combine(Application.persistentDataPath, name);
  }
}
