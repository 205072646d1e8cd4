// Stand-in for UnityEngine.SceneManagement: scenes are not written, so a loaded scene is empty (the engine is not rebuilt; see README).
using System.Collections.Generic;

namespace UnityEngine.SceneManagement {
  public enum LoadSceneMode { Single, Additive }

  public struct Scene {
    readonly string sceneName;
    internal Scene(string name) { sceneName = name; }
    public string name { get { return sceneName; } }
  }

  public static class SceneManager {
    const string BootScene = "boot";
    static readonly List<Scene> scenes = new List<Scene> { new Scene(BootScene) };
    static readonly List<Load> loads = new List<Load>();

    class Load : AsyncOperation {
      internal string name;
      internal LoadSceneMode mode;
      internal int frame;
    }

    public static int sceneCount { get { return scenes.Count; } }
    public static Scene GetSceneAt(int index) { return scenes[index]; }
    /// <summary>
    /// Unity keeps the first scene active after an additive load; here the last loaded scene is the
    /// active one.
    /// </summary>
    public static Scene GetActiveScene() { return scenes[scenes.Count - 1]; }

    // Completes at the end of the next frame.
    public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) {
      // Any name loads here; Unity refuses scenes missing from the build settings.
      var op = new Load { name = sceneName, mode = mode, frame = EngineLoop.FrameCount };
      loads.Add(op);
      return op;
    }

    // Single mode destroys every object not marked DontDestroyOnLoad.
    internal static void Process() {
      while (loads.Count > 0 && loads[0].frame < EngineLoop.FrameCount) {
        var load = loads[0];
        loads.RemoveAt(0);
        if (load.mode == LoadSceneMode.Single) {
          foreach (var g in EngineLoop.Objects.ToArray()) {
            if (!g.destroyed && (object)g.transform.parent == null && !g.dontDestroy) EngineLoop.DestroyNow(g);
          }
          scenes.Clear();
          Time.LevelLoaded();
        }
        scenes.Add(new Scene(load.name));
        load.isDone = true;
        Debug.Log("Scene loaded: " + load.name);
      }
    }

    internal static void Reset() {
      scenes.Clear();
      scenes.Add(new Scene(BootScene));
      loads.Clear();
    }
  }
}
