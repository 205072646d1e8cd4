// Stand-in for UnityEngine's Time: a fixed 1/60 s frame, scaled by timeScale (the engine is not rebuilt; see README).
namespace UnityEngine {
  public static class Time {
    const float Frame = 1f / 60f;

    public static float timeScale { get; set; } = 1f;
    public static float deltaTime { get { return Frame * timeScale; } }
    public static float unscaledDeltaTime { get { return Frame; } }
    public static float time { get; private set; }
    public static float unscaledTime { get; private set; }
    public static float timeSinceLevelLoad { get; private set; }

    internal static void Advance() {
      time += deltaTime;
      unscaledTime += Frame;
      timeSinceLevelLoad += deltaTime;
    }

    internal static void LevelLoaded() { timeSinceLevelLoad = 0; }

    internal static void Reset() {
      timeScale = 1f;
      time = unscaledTime = timeSinceLevelLoad = 0;
    }
  }
}
