// Stand-in for UnityEngine's GameObject (the engine is not rebuilt; see README).
using System;
using System.Collections.Generic;

namespace UnityEngine {
  public sealed class GameObject : Object {
    internal readonly List<Component> components = new List<Component>();
    internal bool activeCache = true;
    internal bool dontDestroy;
    bool active = true;
    Transform t;

    public GameObject(string name, params Type[] components) {
      this.name = name;
      t = new Transform();
      t.Attach(this);
      EngineLoop.Objects.Add(this);
      foreach (var c in components) AddComponent(c);
    }

    public Transform transform { get { return t; } }
    public GameObject gameObject { get { return this; } }
    /// <summary>
    /// Any string is accepted here, unlike Unity, which throws when the tag is not defined in the
    /// project's tag list.
    /// </summary>
    public string tag { get; set; } = "Untagged";
    public int layer { get; set; }
    public bool activeSelf { get { return active; } }
    public bool activeInHierarchy {
      get { return active && ((object)t.parent == null || t.parent.gameObject.activeInHierarchy); }
    }

    public void SetActive(bool value) {
      if (active == value) return;
      active = value;
      EngineLoop.Refresh(this);
    }

    internal void SetActiveSilently(bool value) { active = value; }

    public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

    // Adds required components first; a RectTransform replaces the Transform, as in Unity.
    public Component AddComponent(Type type) {
      if (type == typeof(Transform)) return t;
      if (type == typeof(RectTransform)) return UseRectTransform();
      foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true)) {
        if ((object)GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
      }
      var c = (Component)Activator.CreateInstance(type, true);
      c.Attach(this);
      EngineLoop.Added(c);
      return c;
    }

    internal RectTransform UseRectTransform() {
      var rt = t as RectTransform;
      if ((object)rt != null) return rt;
      rt = new RectTransform();
      rt.Attach(this);
      components.Remove(rt);
      components[0] = rt;
      t.ReplaceWith(rt);
      t.destroyed = true;
      t = rt;
      return rt;
    }

    public T GetComponent<T>() {
      foreach (var c in components) if (c is T) return (T)(object)c;
      return default(T);
    }

    public Component GetComponent(Type type) {
      foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
      return null;
    }

    public T[] GetComponents<T>() {
      var list = new List<T>();
      foreach (var c in components) if (c is T) list.Add((T)(object)c);
      return list.ToArray();
    }

    public T GetComponentInChildren<T>(bool includeInactive = false) {
      var all = GetComponentsInChildren<T>(includeInactive);
      return all.Length > 0 ? all[0] : default(T);
    }

    public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
      var list = new List<T>();
      Collect(this, includeInactive, list);
      return list.ToArray();
    }

    static void Collect<T>(GameObject g, bool includeInactive, List<T> list) {
      if (!includeInactive && !g.activeInHierarchy) return;
      foreach (var c in g.components) if (c is T) list.Add((T)(object)c);
      foreach (var child in g.t.children) Collect(child.gameObject, includeInactive, list);
    }

    public T GetComponentInParent<T>() {
      for (var p = t; (object)p != null; p = p.parent) {
        if (!p.gameObject.activeInHierarchy) continue;
        var c = p.gameObject.GetComponent<T>();
        if (c != null) return c;
      }
      return default(T);
    }
  }
}
