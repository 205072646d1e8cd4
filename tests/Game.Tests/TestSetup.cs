using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test runs on a fresh engine world and an empty data folder of its own process.
/// </summary>
public abstract class GameTest : IDisposable {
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
  }

  public virtual void Dispose() {
    EngineLoop.Reset();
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
