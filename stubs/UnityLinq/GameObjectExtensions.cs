// Stand-in for Unity.Linq (LINQ to GameObject: hierarchy queries, AddWithComponent, Destroy; not rebuilt, see README).
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Linq {
  public enum TransformCloneType { KeepOriginal, FollowParent, Origin, DoNothing }

  public static class GameObjectExtensions {
    public static IEnumerable<GameObject> Children(this GameObject origin) {
      var t = origin.transform;
      var list = new List<GameObject>();
      for (int i = 0; i < t.childCount; i++) list.Add(t.GetChild(i).gameObject);
      return list;
    }

    public static IEnumerable<GameObject> ChildrenAndSelf(this GameObject origin) {
      yield return origin;
      foreach (var c in origin.Children()) yield return c;
    }

    public static IEnumerable<GameObject> Descendants(this GameObject origin) {
      foreach (var c in origin.Children()) {
        yield return c;
        foreach (var d in c.Descendants()) yield return d;
      }
    }

    public static IEnumerable<GameObject> DescendantsAndSelf(this GameObject origin) {
      yield return origin;
      foreach (var d in origin.Descendants()) yield return d;
    }

    public static IEnumerable<GameObject> Ancestors(this GameObject origin) {
      for (var p = origin.transform.parent; p != null; p = p.parent) yield return p.gameObject;
    }

    public static IEnumerable<T> OfComponent<T>(this IEnumerable<GameObject> source) where T : Component {
      foreach (var g in source) {
        var c = g.GetComponent<T>();
        if (c != null) yield return c;
      }
    }

    // Clones childOriginal under parent and places it as cloneType says (a RectTransform keeps its copied
    // anchored position); returns the clone's component.
    public static T AddWithComponent<T>(this GameObject parent, T childOriginal,
        TransformCloneType cloneType = TransformCloneType.KeepOriginal, bool? setActive = null,
        string specifiedName = null) where T : Component {
      var clone = Object.Instantiate(childOriginal);
      Transform t = clone.transform, o = childOriginal.transform, p = parent.transform;
      t.SetParent(p, cloneType == TransformCloneType.DoNothing);
      if (cloneType == TransformCloneType.KeepOriginal) {
        if (!(t is RectTransform)) t.localPosition = o.localPosition;
        t.localRotation = o.localRotation; t.localScale = o.localScale;
      } else if (cloneType == TransformCloneType.FollowParent) {
        t.localPosition = p.localPosition; t.localRotation = p.localRotation; t.localScale = p.localScale;
      } else if (cloneType == TransformCloneType.Origin) {
        t.localPosition = Vector3.zero; t.localRotation = Quaternion.identity; t.localScale = Vector3.one;
      }
      if (setActive.HasValue) clone.gameObject.SetActive(setActive.Value);
      if (specifiedName != null) clone.gameObject.name = specifiedName;
      return clone;
    }

    public static void Destroy(this GameObject self, bool useDestroyImmediate = false, bool detachParent = false) {
      if (self == null) return;
      if (detachParent) self.transform.SetParent(null);
      if (useDestroyImmediate) Object.DestroyImmediate(self); else Object.Destroy(self);
    }

    public static void Destroy(this IEnumerable<GameObject> source, bool useDestroyImmediate = false, bool detachParent = false) {
      foreach (var g in new List<GameObject>(source)) g.Destroy(useDestroyImmediate, detachParent);
    }
  }
}
