// Stand-in for UnityEngine's Random: deterministic, seeded 0 at start and on EngineLoop.Reset (see README).
namespace UnityEngine
{
  public static class Random
  {
    static int _seed;
    static System.Random _rng = new System.Random(0);

    static Random() { EngineLoop.Resetting += () => seed = 0; }

    public static int seed
    {
      get { return _seed; }
      // The same seed gives other numbers than in Unity, since System.Random drives this stub.
      set { _seed = value; _rng = new System.Random(value); }
    }

    public static float value { get { return _rng.Next(0, (1 << 24) + 1) / (float)(1 << 24); } }

    public static float Range(float min, float max) { return min + (max - min) * value; }

    public static int Range(int min, int max)
    {
      if (min == max) return min;
      return min < max ? _rng.Next(min, max) : max + 1 + _rng.Next(min - max);
    }
  }
}
