// Stand-in for UnityEngine's Transform: hierarchy and local/world position, rotation, scale (the engine is not rebuilt; see README).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
  public class Transform : Component, IEnumerable {
    internal readonly List<Transform> children = new List<Transform>();
    Transform parentT;
    Vector3 lp;
    Quaternion lr = new Quaternion(0, 0, 0, 1);
    Vector3 ls = new Vector3(1, 1, 1);

    internal Transform() { }

    public virtual Vector3 localPosition { get { return lp; } set { lp = value; } }
    public Quaternion localRotation { get { return lr; } set { lr = value; } }
    public Vector3 localScale { get { return ls; } set { ls = value; } }

    /// <summary>
    /// Unity warns when this is set on a RectTransform; here it is the same as SetParent(value).
    /// </summary>
    public Transform parent { get { return parentT; } set { SetParent(value, true); } }
    public int childCount { get { return children.Count; } }
    public Transform GetChild(int index) { return children[index]; }
    public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

    public Vector3 position {
      get { return (object)parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
      set { localPosition = (object)parentT == null ? value : parentT.InverseTransformPoint(value); }
    }

    public Quaternion rotation {
      get { return (object)parentT == null ? lr : parentT.rotation * lr; }
      set { lr = (object)parentT == null ? value : Inverse(parentT.rotation) * value; }
    }

    public Vector3 lossyScale {
      // Scales multiply componentwise, ignoring rotation; Unity's lossyScale differs under
      // rotated, non-uniformly scaled parents.
      get { return (object)parentT == null ? ls : Mul(parentT.lossyScale, ls); }
    }

    public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
    public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }
    public Vector3 up { get { return rotation * new Vector3(0, 1, 0); } }
    public Vector3 forward {
      get { return rotation * new Vector3(0, 0, 1); }
      // Unity sets this with LookRotation, keeping up near world up; FromToRotation here takes the
      // shortest turn from +Z, so roll can differ.
      set { rotation = Quaternion.FromToRotation(new Vector3(0, 0, 1), value); }
    }

    public Vector3 TransformPoint(Vector3 p) {
      var r = localPosition + lr * Mul(ls, p);
      return (object)parentT == null ? r : parentT.TransformPoint(r);
    }

    public Vector3 InverseTransformPoint(Vector3 p) {
      if ((object)parentT != null) p = parentT.InverseTransformPoint(p);
      var d = Inverse(lr) * (p - localPosition);
      return new Vector3(Div(d.x, ls.x), Div(d.y, ls.y), Div(d.z, ls.z));
    }

    public void SetParent(Transform p) { SetParent(p, true); }

    public void SetParent(Transform p, bool worldPositionStays) {
      for (var a = p; (object)a != null; a = a.parentT) {
        if (a == this) { Debug.LogError("Can't parent '" + name + "' under itself."); return; }
      }
      var wp = position;
      var wr = rotation;
      var ws = lossyScale;
      AttachTo(p);
      if (worldPositionStays) {
        position = wp;
        rotation = wr;
        var ps = (object)p == null ? new Vector3(1, 1, 1) : p.lossyScale;
        ls = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
      }
      EngineLoop.Refresh(gameObject);
    }

    public Transform Find(string path) {
      var t = this;
      foreach (var part in path.Split('/')) {
        Transform found = null;
        foreach (var c in t.children) if (c.name == part) { found = c; break; }
        if ((object)found == null) return null;
        t = found;
      }
      return t;
    }

    public Transform FindChild(string path) { return Find(path); }

    // Moves this transform under p keeping its local values (no messages).
    internal void AttachTo(Transform p) {
      if ((object)parentT != null) parentT.children.Remove(this);
      parentT = p;
      if ((object)p != null) p.children.Add(this);
    }

    internal virtual void CopyTo(Transform t) {
      t.lp = lp;
      t.lr = lr;
      t.ls = ls;
    }

    // Hands parent, children and local values on to the RectTransform that replaces this one.
    internal void ReplaceWith(RectTransform rt) {
      rt.lr = lr;
      rt.ls = ls;
      rt.parentT = parentT;
      if ((object)parentT != null) parentT.children[parentT.children.IndexOf(this)] = rt;
      foreach (var c in children) { c.parentT = rt; rt.children.Add(c); }
      children.Clear();
      rt.localPosition = lp;
    }

    static Quaternion Inverse(Quaternion q) {
      float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
      if (n == 0) return q;
      return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
    }

    internal static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
    static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
  }
}
