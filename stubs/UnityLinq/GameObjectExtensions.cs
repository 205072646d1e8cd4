// Stand-in for Unity.Linq (LINQ to GameObject: AddWithComponent, Destroy; not rebuilt, see README).
using UnityEngine;

namespace Unity.Linq {
  public enum TransformCloneType { KeepOriginal, FollowParent, Origin, DoNothing }

  public static class GameObjectExtensions {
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
  }
}
