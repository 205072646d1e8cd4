// Stand-in for UnityEngine's Rect, Bounds, Ray and Plane (the engine is not rebuilt; see README).
namespace UnityEngine
{
  public struct Rect
  {
    public float x, y, width, height;

    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

    public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) { return new Rect(xmin, ymin, xmax - xmin, ymax - ymin); }

    public float xMin { get { return System.Math.Min(x, x + width); } }
    public float xMax { get { return System.Math.Max(x, x + width); } }
    public float yMin { get { return System.Math.Min(y, y + height); } }
    public float yMax { get { return System.Math.Max(y, y + height); } }
    public Vector2 size { get { return new Vector2(width, height); } }
    public Vector2 center { get { return new Vector2(x + width / 2f, y + height / 2f); } }
    public Vector2 min { get { return new Vector2(xMin, yMin); } }
    public Vector2 max { get { return new Vector2(xMax, yMax); } }

    public bool Contains(Vector2 p) { return p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax; }
    public bool Contains(Vector3 p) { return Contains(new Vector2(p.x, p.y)); }
  }

  public struct Bounds
  {
    public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }

    public Vector3 center { get; set; }
    public Vector3 size { get; set; }
    public Vector3 extents { get { return size * 0.5f; } }
    public Vector3 min { get { return center - extents; } }
    public Vector3 max { get { return center + extents; } }
  }

  public struct Ray
  {
    public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }

    /// <summary>
    /// Origin and direction are read-only here; in Unity both can be set, and a direction that is
    /// set gets normalized.
    /// </summary>
    public Vector3 origin { get; }
    public Vector3 direction { get; }

    public Vector3 GetPoint(float distance) { return origin + direction * distance; }
  }

  public struct Plane
  {
    public Plane(Vector3 inNormal, Vector3 inPoint)
    {
      normal = inNormal.normalized;
      distance = -Vector3.Dot(normal, inPoint);
    }

    public Vector3 normal { get; }
    public float distance { get; }

    public bool Raycast(Ray ray, out float enter)
    {
      float vdot = Vector3.Dot(ray.direction, normal);
      float ndot = -Vector3.Dot(ray.origin, normal) - distance;
      if (Mathf.Approximately(vdot, 0f)) { enter = 0f; return false; }
      enter = ndot / vdot;
      return enter > 0f;
    }
  }
}
