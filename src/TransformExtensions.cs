using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Hierarchy, placement, sound and particle helpers for components and transforms. On the field
/// a player faces along its local -y, so a z rotation of 180 faces +y.
/// </summary>
public static class TransformExtensions {
  private static AudioSource _soundSource;

  public static T[] GetComponentsInChildrenIncludingInactive<T>(this Component component) {
    return component.GetComponentsInChildren<T>(true);
  }

  /// <summary>
  /// Destroys every child except those listed. The children are detached at once, so the
  /// hierarchy no longer shows them before the destroy happens at the end of the frame.
  /// </summary>
  public static void ClearChildren(this Transform transform, params Transform[] except) {
    foreach (var child in transform.GetChildren<Transform>()) {
      if (!except.Contains(child)) {
        child.SetParent(null, false);
        Object.Destroy(child.gameObject);
      }
    }
  }

  /// <summary>
  /// The T of each direct child that has one, active or not, in sibling order.
  /// </summary>
  public static List<T> GetChildren<T>(this Transform transform) where T : Component {
    var children = new List<T>();
    for (var i = 0; i < transform.childCount; i++) {
      var item = transform.GetChild(i).GetComponent<T>();
      if (item != null) {
        children.Add(item);
      }
    }
    return children;
  }

  /// <summary>
  /// A copy of original, at the scene root where the original's world placement is kept.
  /// </summary>
  public static T InstantiateT<T>(this Component component, T original) where T : Component {
    return Object.Instantiate(original);
  }

  /// <summary>
  /// A copy of original named name.
  /// </summary>
  public static T InstantiateT<T>(this Component component, T original, string name) where T : Component {
    var copy = Object.Instantiate(original);
    copy.gameObject.name = name;
    return copy;
  }

  /// <summary>
  /// A copy of original with it and its children on the given layer.
  /// </summary>
  public static T InstantiateT<T>(this Component component, T original, int layer) where T : Component {
    var copy = Object.Instantiate(original);
    SetLayer(copy, layer);
    return copy;
  }

  /// <summary>
  /// A copy of original under parent, keeping the original's local placement.
  /// </summary>
  public static T InstantiateT<T>(this Component component, T original, Transform parent) where T : Component {
    var copy = Object.Instantiate(original);
    copy.transform.SetParent(parent, false);
    return copy;
  }

  /// <summary>
  /// A copy of original under parent at localPosition, turned rotationZ degrees about z, and on
  /// layer unless layer is -1.
  /// </summary>
  public static T InstantiateT<T>(this Component component, T original, Transform parent, Vector3 localPosition,
    float rotationZ = 0f, int layer = -1) where T : Component {
    var copy = Object.Instantiate(original);
    copy.transform.SetParent(parent, false);
    copy.transform.localPosition = localPosition;
    copy.transform.localRotation = Quaternion.Euler(0f, 0f, rotationZ);
    if (layer != -1) {
      SetLayer(copy, layer);
    }
    return copy;
  }

  /// <summary>
  /// A copy of original at the scene root at position, turned rotationZ degrees about z.
  /// </summary>
  public static T InstantiateT<T>(this Component component, T original, Vector3 position, float rotationZ = 0f) where T : Component {
    var copy = Object.Instantiate(original);
    copy.transform.position = position;
    copy.transform.rotation = Quaternion.Euler(0f, 0f, rotationZ);
    return copy;
  }

  private static void SetLayer(Component root, int layer) {
    foreach (var t in root.GetComponentsInChildren<Transform>(true)) {
      t.gameObject.layer = layer;
    }
  }

  /// <summary>
  /// The direction a player faces in the field plane: its local -y.
  /// </summary>
  public static Vector2 playerForward(this Transform transform) {
    return -(Vector2)transform.up;
  }

  /// <summary>
  /// Sets the world rotation about z to degrees, keeping x and y; the inverse of
  /// playerForward().Rotation().
  /// </summary>
  public static void RotationZ(this Transform transform, float degrees) {
    var euler = transform.eulerAngles;
    transform.eulerAngles = new Vector3(euler.x, euler.y, degrees);
  }

  /// <summary>
  /// Plays the clip once at volume on a shared 2D audio source; a missing clip plays nothing.
  /// </summary>
  public static void PlaySound(this AudioClip clip, float volume = 1f) {
    if (clip == null) {
      return;
    }
    if (_soundSource == null) {
      var go = new GameObject("Sounds");
      Object.DontDestroyOnLoad(go);
      _soundSource = go.AddComponent<AudioSource>();
    }
    _soundSource.PlayOneShot(clip, volume);
  }

  /// <summary>
  /// Plays a copy of the particle prefab at the world position and destroys it after duration
  /// seconds, or after the system's own duration when duration is 0; a missing prefab runs nothing.
  /// </summary>
  public static void RunParticles(this Component component, ParticleSystem prefab, Vector3 position, float duration) {
    if (prefab == null) {
      return;
    }
    var particles = Object.Instantiate(prefab);
    particles.transform.position = position;
    particles.Play();
    Object.Destroy(particles.gameObject, duration > 0f ? duration : particles.main.duration);
  }
}
