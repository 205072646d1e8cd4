using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: plays the Unity player's part for the boot scene. It creates the boot objects in the
/// order their Awake reads each other, sets Launcher's serialized fields from `field=value`
/// arguments as the scene file would, runs frames until the scene load that the launch started has
/// completed, prints the loaded scene and quits as the player does (OnApplicationQuit, PlayerPrefs
/// saved).
/// </summary>
public static class Program {
  const int MaxFrames = 60 * 60;

  public static int Main(string[] args) {
    var scene = Boot(args);
    EngineLoop.ApplicationQuit();
    Console.WriteLine("Loaded scene: " + (scene ?? "(none)"));
    return scene == null ? 1 : 0;
  }

  /// <summary>
  /// Returns the name of the scene the launch loaded, or null when none was loaded.
  /// </summary>
  public static string Boot(params string[] args) {
    var bootScene = SceneManager.GetActiveScene().name;
    var launcher = Create<Launcher>("Launcher");
    foreach (var arg in args) {
      var parts = arg.Split(new[] { '=' }, 2);
      var field = typeof(Launcher).GetField(parts[0], BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
      if (parts.Length != 2 || field == null) {
        throw new ArgumentException("expected field=value with a Launcher field, got: " + arg);
      }
      field.SetValue(launcher, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, parts[1]) : Convert.ChangeType(parts[1], field.FieldType));
    }
    var boot = new[] { launcher.gameObject, Create<MatchLaunchParams>("MatchLaunchParams").gameObject,
      Create<StageManager>("StageManager").gameObject, Create<ABVariables>("ABVariables").gameObject,
      Create<Analytics>("Analytics").gameObject, Create<AdManager>("AdManager").gameObject };
    foreach (var go in boot) {
      go.SetActive(true);
    }
    for (int frame = 0; frame < MaxFrames && SceneManager.GetActiveScene().name == bootScene; frame++) {
      EngineLoop.RunFrame();
    }
    var loaded = SceneManager.GetActiveScene().name;
    return loaded == bootScene ? null : loaded;
  }

  static T Create<T>(string name) where T : Component {
    var go = new GameObject(name);
    go.SetActive(false);
    return go.AddComponent<T>();
  }
}
