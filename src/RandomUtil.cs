using System;

/// <summary>
/// Random draws through UnityEngine.Random, so they follow its seed.
/// </summary>
public static class RandomUtil {
  /// <summary>
  /// One of the declared members of enum T, each equally likely.
  /// </summary>
  public static T ForEnum<T>() where T : struct {
    var values = (T[])Enum.GetValues(typeof(T));
    return values[UnityEngine.Random.Range(0, values.Length)];
  }
}
