// Stand-in for UnityEngine's coroutines and yield instructions (the engine is not rebuilt; see README).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
  public class YieldInstruction { }

  public sealed class WaitForSeconds : YieldInstruction {
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
  }

  public sealed class WaitForEndOfFrame : YieldInstruction { }

  public class AsyncOperation : YieldInstruction {
    public bool isDone { get; internal set; }
  }

  // Runs after Update each frame; WaitForEndOfFrame resumes after LateUpdate; yielded routines run nested.
  public sealed class Coroutine : YieldInstruction {
    static readonly List<Coroutine> running = new List<Coroutine>();
    static bool endOfFrame;
    readonly IEnumerator routine;
    readonly MonoBehaviour owner;
    internal bool done;
    Coroutine waiter;
    object wait;
    int readyFrame;
    float readyTime;

    Coroutine(MonoBehaviour owner, IEnumerator routine, Coroutine waiter) {
      this.owner = owner;
      this.routine = routine;
      this.waiter = waiter;
      running.Add(this);
    }

    internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine) {
      var c = new Coroutine(owner, routine, null);
      c.Step();
      return c;
    }

    void Step() {
      bool more;
      try { more = routine.MoveNext(); } catch (Exception e) { Debug.LogException(e); more = false; }
      if (done) return;
      if (!more) {
        done = true;
        if (waiter != null && !waiter.done && waiter.wait == this) waiter.Step();
        return;
      }
      var y = routine.Current;
      wait = y;
      readyFrame = EngineLoop.FrameCount + 1;
      if (y is WaitForSeconds) readyTime = Time.time + ((WaitForSeconds)y).seconds - 1e-4f;
      else if (y is WaitForEndOfFrame && !endOfFrame) readyFrame = EngineLoop.FrameCount;
      else if (y is Coroutine && ((Coroutine)y).waiter == null) ((Coroutine)y).waiter = this;
      else if (y is IEnumerator) {
        var child = new Coroutine(owner, (IEnumerator)y, this);
        wait = child;
        child.Step();
      }
    }

    bool Ready(bool atEnd) {
      if (wait is Coroutine) return ((Coroutine)wait).done && !atEnd;
      if (EngineLoop.FrameCount < readyFrame) return false;
      if (wait is WaitForEndOfFrame) return atEnd;
      if (atEnd) return false;
      if (wait is WaitForSeconds) return Time.time >= readyTime;
      if (wait is AsyncOperation) return ((AsyncOperation)wait).isDone;
      return true;
    }

    internal static void Run(bool atEnd) {
      endOfFrame = atEnd;
      foreach (var c in running.ToArray()) if (!c.done && c.Ready(atEnd)) c.Step();
      running.RemoveAll(c => c.done);
      endOfFrame = false;
    }

    internal static void StopAll(MonoBehaviour owner) {
      foreach (var c in running) if (ReferenceEquals(c.owner, owner)) c.done = true;
    }

    internal static void Clear() { running.Clear(); }
  }
}
