// Stand-in for UnityEngine's RectTransform: anchors, size and the rect they give about a centred pivot (the engine is not rebuilt; see README).
namespace UnityEngine {
  public sealed class RectTransform : Transform {
    Vector2 min = new Vector2(0.5f, 0.5f), max = new Vector2(0.5f, 0.5f);
    Vector2 size = new Vector2(100, 100), anchored;
    float z;

    internal RectTransform() { }

    public Vector2 anchoredPosition { get { return anchored; } set { anchored = value; } }
    public Vector2 sizeDelta { get { return size; } set { size = value; } }
    public Vector2 anchorMin { get { return min; } set { min = value; } }
    public Vector2 anchorMax { get { return max; } set { max = value; } }

    // The anchored position is the pivot's offset from the anchor point in the parent's rect.
    public override Vector3 localPosition {
      get { var a = AnchorPoint(); return new Vector3(a.x + anchored.x, a.y + anchored.y, z); }
      set { var a = AnchorPoint(); anchored = new Vector2(value.x - a.x, value.y - a.y); z = value.z; }
    }

    public Rect rect {
      get {
        var p = ParentRect();
        float w = p.width * (max.x - min.x) + size.x, h = p.height * (max.y - min.y) + size.y;
        return new Rect(-0.5f * w, -0.5f * h, w, h);
      }
    }

    Rect ParentRect() {
      var p = parent as RectTransform;
      return (object)p == null ? new Rect(0, 0, 0, 0) : p.rect;
    }

    Vector2 AnchorPoint() {
      var p = ParentRect();
      return new Vector2(p.x + p.width * (min.x + (max.x - min.x) * 0.5f), p.y + p.height * (min.y + (max.y - min.y) * 0.5f));
    }

    internal override void CopyTo(Transform t) {
      base.CopyTo(t);
      var r = (RectTransform)t;
      r.min = min;
      r.max = max;
      r.size = size;
      r.anchored = anchored;
      r.z = z;
    }
  }
}
