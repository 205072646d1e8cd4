// Stand-in for DOTween's DOTween class, settings extensions and eases (the library is not rebuilt; see README).
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening {
  /// <summary>
  /// DOTween's Ease also has the Flash, InFlash, OutFlash and InOutFlash curves. This enum stops at
  /// InOutBounce, so code that names those eases does not compile against it.
  /// </summary>
  public enum Ease {
    Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
    InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
    InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
    InBounce, OutBounce, InOutBounce
  }

  // The running tweens, advanced by EngineLoop.TweenTick (after LateUpdate) and cleared on Resetting.
  public static class DOTween {
    public static Ease defaultEaseType = Ease.OutQuad;
    static readonly List<Tween> active = new List<Tween>();
    static bool hooked;

    internal static bool Gone(object o) { return o is UnityEngine.Object u && u == null; }

    internal static T Add<T>(T t) where T : Tween {
      if (!hooked) { hooked = true; EngineLoop.TweenTick += Tick; EngineLoop.Resetting += Clear; }
      active.Add(t);
      return t;
    }

    internal static void Remove(Tween t) { active.Remove(t); }

    /// <summary>
    /// DOTween runs default-update tweens in Update and late-update ones in LateUpdate. Here every
    /// tween steps only on TweenTick, whether SetUpdate made it unscaled or not.
    /// </summary>
    static void Tick() {
      foreach (var t in active.ToArray()) {
        if (t.killed || t.parent != null) continue;
        try {
          if (t.Gone()) t.Kill();
          else if (t.playing) t.Advance(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
        } catch (Exception e) {
          Debug.LogException(e);
          t.MarkKilled();
          Remove(t);
        }
      }
    }

    static void Clear() {
      foreach (var t in active) t.MarkKilled();
      active.Clear();
      EngineLoop.TweenTick -= Tick;
      EngineLoop.Resetting -= Clear;
      hooked = false;
    }

    /// <summary>
    /// DOTween's Kill and Complete match a tween whose id or target equals targetOrId, and do
    /// nothing when targetOrId is null. Here only the target is compared, and a null targetOrId
    /// matches every running top-level tween, so Kill(null) kills all of them.
    /// </summary>
    static int Each(object targetOrId, Action<Tween> a) {
      int n = 0;
      foreach (var t in active.ToArray()) {
        if (t.killed || t.parent != null) continue;
        if (targetOrId != null && !Equals(t.target, targetOrId)) continue;
        a(t);
        n++;
      }
      return n;
    }

    public static int Kill(object targetOrId, bool complete = false) { return Each(targetOrId, t => t.Kill(complete)); }
    public static int Complete(object targetOrId, bool withCallbacks = false) { return Each(targetOrId, t => t.Complete(withCallbacks)); }

    public static Sequence Sequence() { return Add(new Sequence()); }

    internal static Tweener F(UnityEngine.Object o, DOGetter<float> g, DOSetter<float> s, float end, float dur) {
      return Add(new ValueTweener<float>(o, g, s, end, dur, (a, b, t) => a + (b - a) * t));
    }
    internal static Tweener V2(UnityEngine.Object o, DOGetter<Vector2> g, DOSetter<Vector2> s, Vector2 end, float dur) {
      return Add(new ValueTweener<Vector2>(o, g, s, end, dur, (a, b, t) => a + (b - a) * t));
    }
    internal static Tweener V3(UnityEngine.Object o, DOGetter<Vector3> g, DOSetter<Vector3> s, Vector3 end, float dur) {
      return Add(new ValueTweener<Vector3>(o, g, s, end, dur, (a, b, t) => a + (b - a) * t));
    }
    internal static Tweener C(UnityEngine.Object o, DOGetter<Color> g, DOSetter<Color> s, Color end, float dur) {
      return Add(new ValueTweener<Color>(o, g, s, end, dur, (a, b, t) => a + (b - a) * t));
    }

    public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) {
      return F(null, getter, setter, endValue, duration);
    }
  }

  public static class TweenSettingsExtensions {
    public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null) t.delay = Math.Max(0, delay); return t; }
    public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.ease = ease; return t; }
    public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween {
      if (t != null) { t.ease = ease; t.amplitude = amplitude; t.period = period; }
      return t;
    }
    public static T SetLoops<T>(this T t, int loops) where T : Tween { if (t != null) t.loops = loops; return t; }
    public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween {
      if (t != null) { t.loops = loops; t.loopType = loopType; }
      return t;
    }
    public static T SetTarget<T>(this T t, object target) where T : Tween { if (t != null) t.target = target; return t; }
    public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { if (t != null) t.unscaled = isIndependentUpdate; return t; }
    public static T From<T>(this T t) where T : Tweener { if (t != null && !t.started) t.DoFrom(); return t; }
    public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onStart = action; return t; }
    public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
    public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onKill = action; return t; }
  }

  // Kill, Complete, IsActive are members of Tween; these keep the receiver's type.
  public static class TweenExtensions {
    public static T Play<T>(this T t) where T : Tween {
      if (t != null && !t.killed && !t.playing && !t.complete) t.playing = true;
      return t;
    }
  }

  // The easing curves (t from 0 to 1); amplitude is the overshoot for Back, period is in seconds.
  internal static class Easing {
    const double HalfPi = Math.PI / 2, TwoPi = Math.PI * 2;

    internal static float Eval(Ease e, float t, float amp, float period, float duration) {
      if (e == Ease.Linear || e == Ease.Unset) return t;
      double x = t;
      switch (e) {
        case Ease.InSine: return (float)(1 - Math.Cos(x * HalfPi));
        case Ease.OutSine: return (float)Math.Sin(x * HalfPi);
        case Ease.InOutSine: return (float)(-(Math.Cos(Math.PI * x) - 1) / 2);
        case Ease.InQuad: return In(x, 2); case Ease.OutQuad: return Out(x, 2); case Ease.InOutQuad: return InOut(x, 2);
        case Ease.InCubic: return In(x, 3); case Ease.OutCubic: return Out(x, 3); case Ease.InOutCubic: return InOut(x, 3);
        case Ease.InQuart: return In(x, 4); case Ease.OutQuart: return Out(x, 4); case Ease.InOutQuart: return InOut(x, 4);
        case Ease.InQuint: return In(x, 5); case Ease.OutQuint: return Out(x, 5); case Ease.InOutQuint: return InOut(x, 5);
        case Ease.InExpo: return x <= 0 ? 0 : (float)Math.Pow(2, 10 * x - 10);
        case Ease.OutExpo: return x >= 1 ? 1 : (float)(1 - Math.Pow(2, -10 * x));
        case Ease.InOutExpo:
          if (x <= 0 || x >= 1) return t;
          return (float)(x < 0.5 ? Math.Pow(2, 20 * x - 10) / 2 : (2 - Math.Pow(2, -20 * x + 10)) / 2);
        case Ease.InCirc: return (float)(1 - Math.Sqrt(1 - x * x));
        case Ease.OutCirc: return (float)Math.Sqrt(1 - (x - 1) * (x - 1));
        case Ease.InOutCirc:
          return (float)(x < 0.5 ? (1 - Math.Sqrt(1 - 4 * x * x)) / 2 : (Math.Sqrt(1 - Math.Pow(-2 * x + 2, 2)) + 1) / 2);
        case Ease.InBack: return (float)((amp + 1) * x * x * x - amp * x * x);
        case Ease.OutBack: return (float)(1 + (amp + 1) * Math.Pow(x - 1, 3) + amp * Math.Pow(x - 1, 2));
        case Ease.InOutBack: {
          double s = amp * 1.525;
          return (float)(x < 0.5 ? Math.Pow(2 * x, 2) * ((s + 1) * 2 * x - s) / 2
            : (Math.Pow(2 * x - 2, 2) * ((s + 1) * (x * 2 - 2) + s) + 2) / 2);
        }
        case Ease.InElastic: return (float)(1 - OutElastic(1 - x, amp, period, duration));
        case Ease.OutElastic: return (float)OutElastic(x, amp, period, duration);
        case Ease.InOutElastic:
          return (float)(x < 0.5 ? (1 - OutElastic(1 - 2 * x, amp, period, duration)) / 2 : OutElastic(2 * x - 1, amp, period, duration) / 2 + 0.5);
        case Ease.InBounce: return (float)(1 - OutBounce(1 - x));
        case Ease.OutBounce: return (float)OutBounce(x);
        case Ease.InOutBounce: return (float)(x < 0.5 ? (1 - OutBounce(1 - 2 * x)) / 2 : (1 + OutBounce(2 * x - 1)) / 2);
      }
      return t;
    }

    static float In(double x, int n) { return (float)Math.Pow(x, n); }
    static float Out(double x, int n) { return (float)(1 - Math.Pow(1 - x, n)); }
    static float InOut(double x, int n) {
      return (float)(x < 0.5 ? Math.Pow(2, n - 1) * Math.Pow(x, n) : 1 - Math.Pow(-2 * x + 2, n) / 2);
    }

    static double OutElastic(double x, float amp, float period, float duration) {
      if (x <= 0 || x >= 1) return x <= 0 ? 0 : 1;
      double p = period > 0 && duration > 0 ? period / duration : 0.3, a = amp, s;
      if (a < 1) { a = 1; s = p / 4; } else s = p / TwoPi * Math.Asin(1 / a);
      return a * Math.Pow(2, -10 * x) * Math.Sin((x - s) * TwoPi / p) + 1;
    }

    static double OutBounce(double x) {
      const double n = 7.5625, d = 2.75;
      if (x < 1 / d) return n * x * x;
      if (x < 2 / d) { x -= 1.5 / d; return n * x * x + 0.75; }
      if (x < 2.5 / d) { x -= 2.25 / d; return n * x * x + 0.9375; }
      x -= 2.625 / d;
      return n * x * x + 0.984375;
    }
  }
}
