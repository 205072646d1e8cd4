// Stand-in for UnityEngine's Object (identity, destroyed-is-null, Instantiate, Destroy) and UnityException (the engine is not rebuilt; see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
  public class Object {
    static int lastId;
    /// <summary>
    /// IDs count up from 1 for every object; Unity gives objects created at run time negative IDs.
    /// </summary>
    int id = ++lastId;
    string objectName = "";
    internal bool destroyed;

    public string name {
      get { return Owner.objectName; }
      set { Owner.objectName = value; }
    }

    Object Owner { get { var c = this as Component; return c != null && (object)c.gameObject != null ? c.gameObject : this; } }

    public int GetInstanceID() { return id; }

    public override string ToString() { return name + " (" + GetType().FullName + ")"; }
    public override int GetHashCode() { return id; }
    public override bool Equals(object other) { return other is Object ? this == (Object)other : other == null && destroyed; }

    // A destroyed object compares equal to null, as in Unity.
    public static bool operator ==(Object a, Object b) {
      bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
      return an || bn ? an && bn : ReferenceEquals(a, b);
    }
    public static bool operator !=(Object a, Object b) { return !(a == b); }

    public static void Destroy(Object obj) { if ((object)obj != null) EngineLoop.Queue(obj); }
    public static void Destroy(Object obj, float t) { if ((object)obj != null) EngineLoop.QueueAfter(obj, t); }
    public static void DestroyObject(Object obj) { Destroy(obj); }
    public static void DestroyImmediate(Object obj) { EngineLoop.DestroyNow(obj); }

    public static void DontDestroyOnLoad(Object target) {
      var g = target is Component ? ((Component)target).gameObject : target as GameObject;
      if (g == null) return;
      // Unity warns and ignores a child object; this stub instead marks the root of its hierarchy.
      var root = g.transform;
      while ((object)root.parent != null) root = root.parent;
      root.gameObject.dontDestroy = true;
    }

    public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original); }

    // Clones the hierarchy with serialized field values, remaps references inside it, then wakes the clone.
    static Object Clone(Object original) {
      if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
      // Only a GameObject or a component is cloned here; Unity's Instantiate also copies other
      // objects, such as materials.
      var source = original is Component ? ((Component)original).gameObject : original as GameObject;
      var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
      var pairs = new List<KeyValuePair<Component, Component>>();
      var root = CloneTree(source, map, pairs);
      root.objectName = source.objectName + "(Clone)";
      foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
      var t = root.transform;
      t.position = source.transform.position; t.rotation = source.transform.rotation;
      EngineLoop.Refresh(root);
      return (Object)map[original];
    }

    static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs) {
      var g = new GameObject(src.objectName);
      g.activeCache = false;
      g.SetActiveSilently(src.activeSelf);
      g.tag = src.tag;
      g.layer = src.layer;
      if (src.transform is RectTransform) g.UseRectTransform();
      src.transform.CopyTo(g.transform);
      map[src] = g;
      map[src.transform] = g.transform;
      foreach (var c in src.components) {
        if (c is Transform) continue;
        var n = (Component)Activator.CreateInstance(c.GetType(), true);
        n.Attach(g);
        if (c is Behaviour) ((Behaviour)n).SetEnabledSilently(((Behaviour)c).enabled);
        map[c] = n;
        pairs.Add(new KeyValuePair<Component, Component>(c, n));
      }
      foreach (var child in src.transform.children) CloneTree(child.gameObject, map, pairs).transform.AttachTo(g.transform);
      return g;
    }

    // Unity's serialization rules: public or [SerializeField] fields (all fields of the stand-ins), not readonly.
    static void CopyFields(object from, object to, Dictionary<object, object> map, int depth = 0) {
      for (var t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) {
        bool stub = t.Assembly == typeof(Object).Assembly;
        foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
          if (f.IsInitOnly || f.IsNotSerialized || !(stub || f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
          object v;
          if (TryCopy(f.GetValue(from), map, depth, out v)) f.SetValue(to, v);
        }
      }
    }

    static bool TryCopy(object v, Dictionary<object, object> map, int depth, out object result) {
      result = v;
      if (v == null || depth > 8) return false;
      var type = v.GetType();
      if (v is Object) { object m; if (map.TryGetValue(v, out m)) result = m; return true; }
      if (type.IsValueType || v is string) return true;
      if (v is Array) {
        var a = (Array)v;
        var n = Array.CreateInstance(type.GetElementType(), a.Length);
        for (int i = 0; i < a.Length; i++) { object e; if (TryCopy(a.GetValue(i), map, depth + 1, out e)) n.SetValue(e, i); else if (a.GetValue(i) != null) return false; }
        result = n;
        return true;
      }
      if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
        var l = (IList)Activator.CreateInstance(type);
        foreach (var x in (IList)v) { object e; if (TryCopy(x, map, depth + 1, out e)) l.Add(e); else if (x != null) return false; else l.Add(null); }
        result = l;
        return true;
      }
      if (type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(type)) {
        try { result = Activator.CreateInstance(type, true); } catch (MissingMethodException) { return false; }
        CopyFields(v, result, map, depth + 1);
        return true;
      }
      return false;
    }
  }

  public class UnityException : Exception {
    public UnityException(string message) : base(message) { }
  }
}
