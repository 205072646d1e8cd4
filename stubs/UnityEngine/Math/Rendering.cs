// Stand-in for UnityEngine's renderers, Sprite, Material, Font and Gizmos: plain state, nothing drawn (see README).
using System.Collections.Generic;

namespace UnityEngine
{
  public class Material : Object
  {
    readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();

    public void SetColor(string name, Color value) { _colors[name] = value; }
  }

  public class Sprite : Object
  {
  }

  public class Font : Object
  {
  }

  public class Renderer : Component
  {
    public bool enabled { get; set; } = true;
    public Material sharedMaterial { get; set; }
    public int sortingOrder { get; set; }
    public string sortingLayerName { get; set; } = "Default";
    /// <summary>
    /// Unlike Unity, whose bounds enclose the drawn sprite or mesh, these bounds have zero size and
    /// sit at the transform's position.
    /// </summary>
    public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
  }

  public class SpriteRenderer : Renderer
  {
    public Color color { get; set; } = Color.white;
  }

  public static class Gizmos
  {
    public static Color color { get; set; } = Color.white;
    public static void DrawRay(Vector3 from, Vector3 direction) { }
    public static void DrawCube(Vector3 center, Vector3 size) { }
    public static void DrawSphere(Vector3 center, float radius) { }
  }
}
