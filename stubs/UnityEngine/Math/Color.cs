// Stand-in for UnityEngine's Color (the engine is not rebuilt; see README).
using System;
using System.Globalization;

namespace UnityEngine
{
  public struct Color : IEquatable<Color>
  {
    public float r, g, b, a;

    /// <summary>
    /// Only the four-channel constructor exists here; Unity also has Color(r, g, b), which sets
    /// alpha to 1.
    /// </summary>
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

    public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
    public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
    public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
    public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
    public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }
    public static Color cyan { get { return new Color(0f, 1f, 1f, 1f); } }
    public static Color magenta { get { return new Color(1f, 0f, 1f, 1f); } }
    public static Color yellow { get { return new Color(1f, 0.921568632f, 0.0156862754f, 1f); } }
    public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }

    public static Color LerpUnclamped(Color x, Color y, float t)
    {
      return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
    }

    public static Color Lerp(Color x, Color y, float t) { return LerpUnclamped(x, y, Mathf.Clamp01(t)); }

    public static Color operator +(Color x, Color y) { return new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a); }
    public static Color operator -(Color x, Color y) { return new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a); }
    public static Color operator *(Color x, Color y) { return new Color(x.r * y.r, x.g * y.g, x.b * y.b, x.a * y.a); }
    public static Color operator *(Color c, float f) { return new Color(c.r * f, c.g * f, c.b * f, c.a * f); }
    public static Color operator *(float f, Color c) { return c * f; }

    /// <summary>
    /// Compares exactly, as Unity's Equals does; this stub declares no == operator, while Unity's
    /// == lets two colors differ by a tiny amount.
    /// </summary>
    public bool Equals(Color o) { return r.Equals(o.r) && g.Equals(o.g) && b.Equals(o.b) && a.Equals(o.a); }
    public override bool Equals(object o) { return o is Color && Equals((Color)o); }
    public override int GetHashCode() { return HashCode.Combine(r, g, b, a); }

    public override string ToString()
    {
      return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }
  }
}
