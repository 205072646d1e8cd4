using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses copies of a prefab: ReleaseAll hides every copy handed out and makes it free again,
/// Instantiate reactivates a free copy before making a new one, and DestroyUnused removes the
/// copies left free. Copies destroyed by others are dropped.
/// </summary>
public class ObjectPool<T> where T : Component {
  private readonly T _prefab;
  private readonly List<T> _inUse = new List<T>();
  private readonly List<T> _free = new List<T>();

  public ObjectPool(T prefab) {
    _prefab = prefab;
  }

  /// <summary>
  /// An active copy under parent at the world position and rotation.
  /// </summary>
  public T Instantiate(Transform parent, Vector3 position, Quaternion rotation) {
    _free.RemoveAll(item => item == null);
    T instance;
    if (_free.Count > 0) {
      instance = _free[_free.Count - 1];
      _free.RemoveAt(_free.Count - 1);
    } else {
      instance = Object.Instantiate(_prefab);
    }
    instance.transform.SetParent(parent, false);
    instance.transform.position = position;
    instance.transform.rotation = rotation;
    instance.gameObject.SetActive(true);
    _inUse.Add(instance);
    return instance;
  }

  public void ReleaseAll() {
    foreach (var instance in _inUse) {
      if (instance != null) {
        instance.gameObject.SetActive(false);
        _free.Add(instance);
      }
    }
    _inUse.Clear();
  }

  public void DestroyUnused() {
    foreach (var instance in _free) {
      if (instance != null) {
        Object.Destroy(instance.gameObject);
      }
    }
    _free.Clear();
  }
}
