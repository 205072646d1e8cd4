// Stand-in for UnityEngine's renderers, Sprite, Material, Font and Gizmos: plain state, nothing drawn (see README).
using System.Collections.Generic;

namespace UnityEngine
{
  public class Material : Object
  {
    readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();

    public Material() { }
    public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
    public void SetColor(string name, Color value) { _colors[name] = value; }
    public Color GetColor(string name) { Color c; return _colors.TryGetValue(name, out c) ? c : Color.white; }
  }

  public class Sprite : Object
  {
    public Sprite() { }
  }

  public class Font : Object
  {
    public Font() { }
  }

  public class Renderer : Component
  {
    public bool enabled { get; set; } = true;
    public Material sharedMaterial { get; set; }
    public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
    public int sortingOrder { get; set; }
    public string sortingLayerName { get; set; } = "Default";
    public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
  }

  public class SpriteRenderer : Renderer
  {
    public Sprite sprite { get; set; }
    public Color color { get; set; } = Color.white;
    public bool flipX { get; set; }
    public bool flipY { get; set; }
  }

  public static class Gizmos
  {
    public static Color color { get; set; } = Color.white;
    public static void DrawRay(Vector3 from, Vector3 direction) { }
    public static void DrawCube(Vector3 center, Vector3 size) { }
    public static void DrawSphere(Vector3 center, float radius) { }
  }
}
