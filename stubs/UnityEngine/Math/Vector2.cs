// Stand-in for UnityEngine's Vector2 (the engine is not rebuilt; see README).
using System;
using System.Globalization;

namespace UnityEngine
{
  public struct Vector2 : IEquatable<Vector2>
  {
    public float x, y;

    public Vector2(float x, float y) { this.x = x; this.y = y; }

    public static Vector2 zero { get { return new Vector2(0f, 0f); } }
    public static Vector2 one { get { return new Vector2(1f, 1f); } }
    public static Vector2 up { get { return new Vector2(0f, 1f); } }

    public float sqrMagnitude { get { return x * x + y * y; } }
    public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }

    public Vector2 normalized
    {
      get
      {
        float m = magnitude;
        return m > 1e-5f ? this / m : zero;
      }
    }

    public static float Dot(Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }
    public static float Distance(Vector2 a, Vector2 b) { return (a - b).magnitude; }

    public static Vector2 LerpUnclamped(Vector2 a, Vector2 b, float t) { return a + (b - a) * t; }
    public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { return LerpUnclamped(a, b, Mathf.Clamp01(t)); }

    public static Vector2 ClampMagnitude(Vector2 v, float maxLength)
    {
      return v.sqrMagnitude > maxLength * maxLength ? v.normalized * maxLength : v;
    }

    public static Vector2 Scale(Vector2 a, Vector2 b) { return new Vector2(a.x * b.x, a.y * b.y); }

    public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
    public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }

    public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
    public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
    public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
    public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
    public static Vector2 operator *(float d, Vector2 a) { return new Vector2(a.x * d, a.y * d); }
    public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
    public static bool operator ==(Vector2 a, Vector2 b) { return (a - b).sqrMagnitude < 9.99999944E-11f; }
    public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }

    public bool Equals(Vector2 o) { return x.Equals(o.x) && y.Equals(o.y); }
    public override bool Equals(object o) { return o is Vector2 && Equals((Vector2)o); }
    public override int GetHashCode() { return HashCode.Combine(x, y); }

    public override string ToString()
    {
      return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
    }
  }
}
