// Stand-in for the Unity player's frame loop and object lifecycle (the engine is not rebuilt; see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {
  public static class EngineLoop {
    public static event Action PhysicsTick, RxTick, TweenTick, Resetting;
    public static int FrameCount { get; private set; }

    internal static readonly List<GameObject> Objects = new List<GameObject>();
    static readonly List<Object> pending = new List<Object>();
    static readonly List<KeyValuePair<Object, float>> timed = new List<KeyValuePair<Object, float>>();
    static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

    // One frame: Start, FixedUpdate, physics, Update, coroutines, LateUpdate, end-of-frame coroutines, Rx, tweens, Destroys.
    public static void RunFrame() {
      FrameCount++;
      Time.Advance();
      foreach (var b in Live()) {
        if (b.awoken && !b.started && b.isActiveAndEnabled && !b.destroyed) { b.started = true; Send(b, "Start"); }
      }
      // FixedUpdate runs exactly once per frame here, unlike Unity, where it runs zero or more
      // times per frame at the fixed timestep.
      Phase("FixedUpdate");
      Raise(PhysicsTick);
      Phase("Update");
      Coroutine.Run(false);
      Phase("LateUpdate");
      // End-of-frame coroutines resume right after LateUpdate here because nothing is rendered; in
      // Unity they resume after the frame has been rendered.
      Coroutine.Run(true);
      Raise(RxTick);
      Raise(TweenTick);
      for (int i = 0; i < timed.Count; i++) {
        if (Time.time >= timed[i].Value) { Queue(timed[i].Key); timed.RemoveAt(i--); }
      }
      while (pending.Count > 0) {
        var o = pending[0];
        pending.RemoveAt(0);
        DestroyNow(o);
      }
      SceneManager.Process();
    }

    // Destroys every object at once and clears the engine's state; tests call it between tests.
    public static void Reset() {
      foreach (var g in Objects.ToArray()) {
        if (!g.destroyed && g.transform.parent == null) DestroyNow(g);
      }
      Objects.Clear();
      pending.Clear();
      timed.Clear();
      Coroutine.Clear();
      FrameCount = 0;
      Time.Reset();
      Screen.orientation = ScreenOrientation.Portrait;
      SceneManager.Reset();
      PlayerPrefs.Unload();
      Raise(Resetting);
    }

    // Sends OnApplicationPause(paused) to every active script.
    public static void ApplicationPause(bool paused) {
      foreach (var b in Live()) if (b.isActiveAndEnabled) Send(b, "OnApplicationPause", paused);
    }

    // Sends OnApplicationQuit to every active script and saves PlayerPrefs, as the player does on quit.
    public static void ApplicationQuit() {
      foreach (var b in Live()) Send(b, "OnApplicationQuit");
      PlayerPrefs.Save();
    }

    static List<Behaviour> Live() {
      var list = new List<Behaviour>();
      foreach (var g in Objects.ToArray()) {
        if (!g.activeCache) continue;
        foreach (var c in g.components) if (c is Behaviour b) list.Add(b);
      }
      return list;
    }

    static void Phase(string message) {
      foreach (var b in Live()) if (b.started && !b.destroyed && b.isActiveAndEnabled) Send(b, message);
    }

    static void Raise(Action a) {
      if (a == null) return;
      try { a(); } catch (Exception e) { Debug.LogException(e); }
    }

    // Calls a script's message (private or public, most derived first) as Unity does; exceptions are logged.
    internal static void Send(Behaviour b, string message, object arg = null) {
      var type = b.GetType();
      MethodInfo m;
      if (!methods.TryGetValue((type, message), out m)) {
        for (var t = type; m == null && t != null && t != typeof(Behaviour); t = t.BaseType) {
          foreach (var c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
            if (c.Name == message && c.GetParameters().Length == (arg == null ? 0 : 1)) { m = c; break; }
          }
        }
        methods[(type, message)] = m;
      }
      if (m == null) return;
      try {
        var r = m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, arg == null ? null : new[] { arg }, null);
        var mb = b as MonoBehaviour;
        if (r is IEnumerator && mb != null) mb.StartCoroutine((IEnumerator)r);
      } catch (Exception e) {
        Debug.LogException(e);
      }
    }

    internal static void Queue(Object o) {
      if (!pending.Contains(o)) pending.Add(o);
    }

    internal static void QueueAfter(Object o, float seconds) {
      timed.Add(new KeyValuePair<Object, float>(o, Time.time + seconds));
    }

    // Raises OnEnable/OnDisable (and a first Awake) when a GameObject's activeInHierarchy changes.
    internal static void Refresh(GameObject g) {
      bool now = g.activeInHierarchy;
      if (now != g.activeCache) Notify(g, now);
    }

    static void Notify(GameObject g, bool now) {
      g.activeCache = now;
      foreach (var c in g.components.ToArray()) {
        if (g.activeCache != now) return;
        var b = c as Behaviour;
        if (b == null || b.destroyed) continue;
        if (now) {
          if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
          if (b.enabled && g.activeCache && !b.destroyed) Send(b, "OnEnable");
        } else {
          if (b.awoken && b.enabled) Send(b, "OnDisable");
          if (b is MonoBehaviour) Coroutine.StopAll((MonoBehaviour)b);
        }
      }
      foreach (var t in g.transform.children.ToArray()) {
        var cg = t.gameObject;
        if (!cg.destroyed && g.activeCache == now && cg.activeCache != cg.activeInHierarchy) Notify(cg, cg.activeInHierarchy);
      }
    }

    // Awake and OnEnable for a component added to an active object.
    internal static void Added(Component c) {
      var b = c as Behaviour;
      if (b == null || !c.gameObject.activeCache) return;
      b.awoken = true;
      Send(b, "Awake");
      if (b.enabled && c.gameObject.activeCache && !b.destroyed) Send(b, "OnEnable");
    }

    internal static void DestroyNow(Object o) {
      if ((object)o == null || o.destroyed) return;
      var g = o as GameObject;
      var c = o as Component;
      if (g != null) {
        if (g.activeCache) Notify(g, false);
        Kill(g);
        var p = g.transform.parent;
        if ((object)p != null) p.children.Remove(g.transform);
      } else if (c != null) {
        if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
        var b = c as Behaviour;
        if (b != null && b.awoken && b.enabled && c.gameObject.activeCache) Send(b, "OnDisable");
        KillComponent(c);
        c.gameObject.components.Remove(c);
      } else {
        o.destroyed = true;
      }
    }

    static void Kill(GameObject g) {
      if (g.destroyed) return;
      foreach (var c in g.components.ToArray()) KillComponent(c);
      foreach (var t in g.transform.children.ToArray()) Kill(t.gameObject);
      g.destroyed = true;
      Objects.Remove(g);
    }

    static void KillComponent(Component c) {
      if (c.destroyed) return;
      var b = c as Behaviour;
      if (b != null && b.awoken) Send(b, "OnDestroy");
      if (b is MonoBehaviour) Coroutine.StopAll((MonoBehaviour)b);
      c.destroyed = true;
    }
  }
}
