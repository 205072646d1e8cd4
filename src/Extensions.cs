using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Sequence, vector and JSON helpers. Angles are in degrees; Rotation measures a direction the
/// way a player's z rotation does (see TransformExtensions.playerForward), so (0, 1) gives 180.
/// JSON values are MiniJSON's: Dictionary&lt;string, object&gt;, List&lt;object&gt;, long, double,
/// string, bool.
/// </summary>
public static class Extensions {
  /// <summary>
  /// Position of the first element equal to item, or -1.
  /// </summary>
  public static int IndexOf<T>(this IEnumerable<T> items, T item) {
    var comparer = EqualityComparer<T>.Default;
    var index = 0;
    foreach (var element in items) {
      if (comparer.Equals(element, item)) {
        return index;
      }
      index++;
    }
    return -1;
  }

  public static IEnumerable<TResult> SelectWithIndex<T, TResult>(this IEnumerable<T> items, Func<T, int, TResult> selector) {
    return items.Select(selector);
  }

  /// <summary>
  /// The elements of first followed by those of second.
  /// </summary>
  public static IEnumerable<T> Then<T>(this IEnumerable<T> first, IEnumerable<T> second) {
    return first.Concat(second);
  }

  /// <summary>
  /// The item count times.
  /// </summary>
  public static IEnumerable<T> Repeat<T>(this T item, int count) {
    return Enumerable.Repeat(item, count);
  }

  /// <summary>
  /// A random element through UnityEngine.Random; default(T) for a missing or empty list.
  /// </summary>
  public static T RandomItem<T>(this IList<T> items) {
    if (items == null || items.Count == 0) {
      return default(T);
    }
    return items[UnityEngine.Random.Range(0, items.Count)];
  }

  public static Vector2 ToVector2(this Vector3 v) {
    return new Vector2(v.x, v.y);
  }

  public static Vector3 ToVector3(this Vector2 v) {
    return new Vector3(v.x, v.y, 0f);
  }

  public static Vector3 X(this Vector3 v, float x) {
    return new Vector3(x, v.y, v.z);
  }

  public static Vector3 Y(this Vector3 v, float y) {
    return new Vector3(v.x, y, v.z);
  }

  /// <summary>
  /// The z of the 3D cross product: positive when b lies counter-clockwise of a.
  /// </summary>
  public static float CrossProduct(this Vector2 a, Vector2 b) {
    return a.x * b.y - a.y * b.x;
  }

  /// <summary>
  /// The z rotation in degrees at which a player faces this direction: the angle from +x plus 90,
  /// so (0, -1) gives 0 and (0, 1) gives 180.
  /// </summary>
  public static float Rotation(this Vector2 direction) {
    return Mathq.DegreesFromDirection(direction) + 90f;
  }

  /// <summary>
  /// The vector turned counter-clockwise by degrees.
  /// </summary>
  public static Vector2 Rotated(this Vector2 v, float degrees) {
    var radians = degrees * Mathf.Deg2Rad;
    var cos = Mathf.Cos(radians);
    var sin = Mathf.Sin(radians);
    return new Vector2(v.x * cos - v.y * sin, v.x * sin + v.y * cos);
  }

  public static Dictionary<string, object> AsJsonObj(this object value) {
    return (Dictionary<string, object>)value;
  }

  /// <summary>
  /// A JSON list of objects, each a Dictionary&lt;string, object&gt;.
  /// </summary>
  public static List<Dictionary<string, object>> AsJsonListOfObj(this object value) {
    return ((IEnumerable)value).Cast<Dictionary<string, object>>().ToList();
  }

  /// <summary>
  /// A JSON list of plain values as T, converting numbers, e.g. long to int or double to float.
  /// </summary>
  public static List<T> AsJsonListOf<T>(this object value) {
    return ((IEnumerable)value).Cast<object>()
      .Select(item => item is T ? (T)item : (T)Convert.ChangeType(item, typeof(T), CultureInfo.InvariantCulture))
      .ToList();
  }
}
