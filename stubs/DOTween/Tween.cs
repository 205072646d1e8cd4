// Stand-in for DOTween's Tween, Tweener and Sequence (the library is not rebuilt; see README).
using System;
using System.Collections.Generic;
using DG.Tweening.Core;

namespace DG.Tweening.Core {
  public delegate T DOGetter<out T>();
  public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.DeExtensions {
  // The files import this namespace; nothing of it is called.
  public static class DeExtensionsInfo { }
}

namespace DG.Tweening {
  public delegate void TweenCallback();
  public enum LoopType { Restart, Yoyo, Incremental }
  public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

  public abstract class Tween {
    internal float delay, amplitude = 1.70158f, period;
    internal int loops = 1, loop;
    internal LoopType loopType;
    internal Ease ease = DOTween.defaultEaseType;
    internal bool unscaled, playing = true, started, complete, killed;
    public object target { get; internal set; }
    internal Sequence parent;
    internal double position;
    internal TweenCallback onStart, onComplete, onKill;

    internal abstract double LoopDuration { get; }
    internal abstract void Startup();
    // Puts the value at eased-or-not fraction f of loop l (prev: the loop of the last step).
    internal abstract void Apply(double f, int l, int prev, bool inner);
    // Puts the value back at its start (rewind); callbacks are not fired.
    internal abstract void Reset();
    internal virtual bool Gone() { return DOTween.Gone(target); }
    internal virtual void MarkKilled() { killed = true; }

    internal int Loops { get { return LoopDuration <= 0 || loops == 0 || (loops < 0 && parent != null) ? 1 : loops; } }
    internal double Full { get { return delay + (Loops < 0 ? double.PositiveInfinity : LoopDuration * Loops); } }

    // Moves the tween to pos (seconds from its creation, delay included); cb fires its own callbacks,
    // inner those of a Sequence's children.
    internal void GotoPos(double pos, bool cb, bool inner) {
      if (killed) return;
      double full = Full;
      pos = Math.Max(0, Math.Min(pos, full));
      position = pos;
      if (pos < delay) {
        if (started) Reset();
        loop = 0; complete = false;
        return;
      }
      if (!started) {
        started = true;
        Startup();
        if (cb && onStart != null) onStart();
        if (killed) return;
      }
      bool end = pos >= full;
      int l; double frac;
      if (end) { l = Loops - 1; frac = 1; }
      else {
        double local = (pos - delay) / LoopDuration;
        l = (int)Math.Min(Math.Floor(local), int.MaxValue - 1);
        frac = local - l;
      }
      int prev = loop;
      loop = l;
      Apply(loopType == LoopType.Yoyo && l % 2 == 1 ? 1 - frac : frac, l, prev, inner);
      if (killed) return;
      if (end && !complete) {
        complete = true;
        if (cb && onComplete != null) onComplete();
      } else if (!end) complete = false;
    }

    internal void Advance(float dt) {
      GotoPos(position + dt, true, true);
      Finish();
    }

    void Finish() {
      if (complete && !killed && parent == null) { playing = false; Kill(); }
    }

    internal void Rewind(bool play) {
      if (killed) return;
      Reset();
      position = 0; loop = 0; complete = false; playing = play;
    }

    public void Kill(bool complete = false) {
      if (killed || parent != null) return;
      if (complete) Complete();
      if (killed) return;
      MarkKilled();
      DOTween.Remove(this);
      if (onKill != null) onKill();
    }

    public void Complete() { Complete(false); }

    public void Complete(bool withCallbacks) {
      if (killed || parent != null) return;
      // An infinitely looping tween is cut to one loop and then completed here. DOTween's Complete
      // has no effect on a tween with infinite loops.
      if (loops < 0) loops = 1;
      GotoPos(Full, true, withCallbacks);
      Finish();
    }

    public bool IsActive() { return !killed; }
  }

  public abstract class Tweener : Tween {
    internal abstract void DoFrom();
  }

  // A tween of one value through a getter and a setter; owner is the object it moves (or null).
  internal sealed class ValueTweener<T> : Tweener {
    readonly DOGetter<T> get;
    readonly DOSetter<T> set;
    readonly Func<T, T, float, T> lerp;
    readonly UnityEngine.Object owner;
    readonly float dur;
    T start, end;
    bool fromDone;

    internal ValueTweener(UnityEngine.Object owner, DOGetter<T> get, DOSetter<T> set, T end, float dur,
        Func<T, T, float, T> lerp) {
      this.owner = owner; target = owner;
      this.get = get; this.set = set; this.end = end; this.dur = Math.Max(0, dur);
      this.lerp = lerp;
    }

    internal override double LoopDuration { get { return dur; } }
    internal override bool Gone() { return base.Gone() || DOTween.Gone(owner); }

    internal override void Startup() {
      if (fromDone) return;
      start = get();
    }

    internal override void DoFrom() {
      T cur = get();
      start = end;
      end = cur;
      fromDone = true;
      Set(start);
    }

    internal override void Apply(double f, int l, int prev, bool inner) {
      float e = Easing.Eval(ease, (float)f, amplitude, period, dur);
      Set(lerp(start, end, loopType == LoopType.Incremental ? l + e : e));
    }

    internal override void Reset() { if (started || fromDone) Set(start); }

    void Set(T v) { if (!DOTween.Gone(owner)) set(v); }
  }

  public sealed class Sequence : Tween {
    sealed class Item { public double at; public Tween tween; public TweenCallback cb; }
    readonly List<Item> items = new List<Item>();
    double minEnd, lastAt, prevT = -1;

    internal Sequence() { ease = Ease.Linear; }

    static double End(Item i) { return i.at + (i.tween == null ? 0 : i.tween.Full); }

    internal override double LoopDuration {
      get {
        double d = minEnd;
        foreach (var i in items) d = Math.Max(d, End(i));
        return d;
      }
    }

    Sequence Add(double at, Tween t, TweenCallback cb) {
      if (t != null) {
        if (t.parent != null || t.killed || t == this) return this;
        DOTween.Remove(t);
        t.parent = this;
      }
      lastAt = at;
      items.Add(new Item { at = at, tween = t, cb = cb });
      return this;
    }

    public Sequence Append(Tween t) { return Add(LoopDuration, t, null); }
    public Sequence Join(Tween t) { return Add(lastAt, t, null); }
    public Sequence Insert(float atPosition, Tween t) { return Add(atPosition, t, null); }
    public Sequence AppendCallback(TweenCallback callback) { return Add(LoopDuration, null, callback); }
    public Sequence InsertCallback(float atPosition, TweenCallback callback) { return Add(atPosition, null, callback); }
    public Sequence AppendInterval(float interval) { minEnd = LoopDuration + interval; return this; }

    internal override void Startup() { }

    internal override void MarkKilled() {
      killed = true;
      foreach (var i in items) if (i.tween != null) i.tween.MarkKilled();
    }

    internal override void Reset() { Drive(-1, false); }

    internal override void Apply(double f, int l, int prev, bool inner) {
      double d = LoopDuration;
      if (l != prev) {
        if (loopType == LoopType.Yoyo) Drive(prev % 2 == 0 ? d : 0, inner);
        else { Drive(d, inner); Drive(-1, false); }
      }
      Drive((ease == Ease.Linear ? f : Easing.Eval(ease, (float)f, amplitude, period, (float)d)) * d, inner);
    }

    // Drives the children from the last local time to `to` (-1: before the start, all rewound).
    void Drive(double to, bool inner) {
      double from = prevT;
      prevT = to;
      if (to >= from) {
        for (int k = 0; k < items.Count && !killed; k++) {
          var i = items[k];
          if (i.tween == null) { if (inner && i.at > from && i.at <= to) i.cb(); }
          else if (i.at <= to && End(i) >= from) i.tween.GotoPos(to - i.at, inner, inner);
        }
      } else {
        for (int k = items.Count - 1; k >= 0 && !killed; k--) {
          var i = items[k];
          if (i.tween == null) { if (inner && i.at >= to && i.at < from) i.cb(); }
          else if (i.at <= from && End(i) >= to) {
            if (to - i.at <= 0) i.tween.Rewind(true); else i.tween.GotoPos(to - i.at, inner, inner);
          }
        }
      }
    }
  }
}
