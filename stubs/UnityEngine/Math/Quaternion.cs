// Stand-in for UnityEngine's Quaternion (the engine is not rebuilt; see README).
using System;
using System.Globalization;

namespace UnityEngine
{
  public struct Quaternion : IEquatable<Quaternion>
  {
    public float x, y, z, w;

    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

    public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

    public static Quaternion AngleAxis(float angle, Vector3 axis)
    {
      Vector3 n = axis.normalized;
      if (n == Vector3.zero) return identity;
      double half = angle * Mathf.Deg2Rad * 0.5;
      float s = (float)Math.Sin(half);
      return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
    }

    public static Quaternion Euler(float x, float y, float z)
    {
      return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
    }

    public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

    public Vector3 eulerAngles
    {
      get
      {
        float m12 = 2f * (y * z - w * x);
        float ex, ey, ez;
        if (Math.Abs(m12) < 0.999999f)
        {
          ex = (float)Math.Asin(-m12);
          ey = (float)Math.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y));
          ez = (float)Math.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z));
        }
        else
        {
          ex = m12 < 0f ? Mathf.PI / 2f : -Mathf.PI / 2f;
          ey = (float)Math.Atan2(-2f * (x * z - w * y), 1f - 2f * (y * y + z * z));
          ez = 0f;
        }
        return new Vector3(Wrap(ex * Mathf.Rad2Deg), Wrap(ey * Mathf.Rad2Deg), Wrap(ez * Mathf.Rad2Deg));
      }
    }

    static float Wrap(float deg)
    {
      deg %= 360f;
      if (deg < 0f) deg += 360f;
      return deg >= 360f ? 0f : deg + 0f;
    }

    public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

    public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

    public static float Angle(Quaternion a, Quaternion b)
    {
      float dot = Math.Min(Math.Abs(Dot(a, b)), 1f);
      return dot > 0.999999f ? 0f : (float)Math.Acos(dot) * 2f * Mathf.Rad2Deg;
    }

    static Quaternion Normalized(Quaternion q)
    {
      float m = (float)Math.Sqrt(Dot(q, q));
      return m < 1e-6f ? identity : new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
    }

    public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
    {
      Vector3 f = fromDirection.normalized, t = toDirection.normalized;
      if (f == Vector3.zero || t == Vector3.zero) return identity;
      float d = Vector3.Dot(f, t);
      if (d < -0.999999f)
      {
        Vector3 axis = Vector3.Cross(Vector3.right, f);
        if (axis.sqrMagnitude < 1e-6f) axis = Vector3.Cross(Vector3.up, f);
        return AngleAxis(180f, axis);
      }
      Vector3 c = Vector3.Cross(f, t);
      return Normalized(new Quaternion(c.x, c.y, c.z, 1f + d));
    }

    public static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t)
    {
      if (Dot(a, b) < 0f) b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
      return Normalized(new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t));
    }

    public static Quaternion Lerp(Quaternion a, Quaternion b, float t) { return LerpUnclamped(a, b, Mathf.Clamp01(t)); }

    public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
    {
      float dot = Dot(a, b);
      if (dot < 0f) { b = new Quaternion(-b.x, -b.y, -b.z, -b.w); dot = -dot; }
      if (dot > 0.9995f) return LerpUnclamped(a, b, t);
      double theta = Math.Acos(dot), sin = Math.Sin(theta);
      float wa = (float)(Math.Sin((1 - t) * theta) / sin), wb = (float)(Math.Sin(t * theta) / sin);
      return Normalized(new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb));
    }

    public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
    {
      float angle = Angle(from, to);
      if (angle == 0f) return to;
      return SlerpUnclamped(from, to, Math.Min(1f, maxDegreesDelta / angle));
    }

    public static Quaternion operator *(Quaternion a, Quaternion b)
    {
      return new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
        a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    }

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
      float xx = q.x * q.x, yy = q.y * q.y, zz = q.z * q.z;
      float xy = q.x * q.y, xz = q.x * q.z, yz = q.y * q.z;
      float wx = q.w * q.x, wy = q.w * q.y, wz = q.w * q.z;
      return new Vector3(
        (1f - 2f * (yy + zz)) * v.x + 2f * (xy - wz) * v.y + 2f * (xz + wy) * v.z,
        2f * (xy + wz) * v.x + (1f - 2f * (xx + zz)) * v.y + 2f * (yz - wx) * v.z,
        2f * (xz - wy) * v.x + 2f * (yz + wx) * v.y + (1f - 2f * (xx + yy)) * v.z);
    }

    /// <summary>
    /// Compares exactly, as Unity's Equals does; this stub declares no == operator, while Unity's
    /// == counts two quaternions as equal when their dot product is within a tiny margin of 1.
    /// </summary>
    public bool Equals(Quaternion o) { return x.Equals(o.x) && y.Equals(o.y) && z.Equals(o.z) && w.Equals(o.w); }
    public override bool Equals(object o) { return o is Quaternion && Equals((Quaternion)o); }
    public override int GetHashCode() { return HashCode.Combine(x, y, z, w); }

    public override string ToString()
    {
      return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
    }
  }
}
