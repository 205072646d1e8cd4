// Stand-in for UniRx's schedulers: the main-thread scheduler is virtual time advanced to Time.time once a frame.
using System;
using System.Reactive.Concurrency;
using UnityEngine;

namespace UniRx
{
  public interface IScheduler { }

  public static class Scheduler
  {
    public static IScheduler MainThread { get { return MainThreadScheduler.Current; } }
  }

  // Runs due work when the frame loop raises EngineLoop.RxTick (no threads, no wall clock); Frame is EveryUpdate's tick.
  internal sealed class MainThreadScheduler : HistoricalScheduler, IScheduler
  {
    static readonly DateTimeOffset Epoch = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
    static MainThreadScheduler current;
    internal static event Action Frame;

    static MainThreadScheduler()
    {
      EngineLoop.RxTick += Tick;
      EngineLoop.Resetting += () => { current = null; Frame = null; };
    }

    MainThreadScheduler() : base(GameTime()) { }

    // Time.time rounded to 0.1 ms, so float drift does not put due work a frame late.
    static DateTimeOffset GameTime() { return Epoch + TimeSpan.FromTicks((long)Math.Round(Time.time * 10000.0) * 1000); }

    internal static MainThreadScheduler Current { get { return current ?? (current = new MainThreadScheduler()); } }

    // System.Reactive's scheduler for a UniRx one (null means the main thread, as in UniRx).
    internal static System.Reactive.Concurrency.IScheduler Of(IScheduler scheduler)
    {
      return (System.Reactive.Concurrency.IScheduler)(scheduler ?? Current);
    }

    static void Tick()
    {
      var s = current;
      var now = GameTime();
      try
      {
        if (s != null && now < s.Clock) current = null; // the clock went back (a reset): drop the old work
        else if (s != null) s.AdvanceTo(now);
      }
      finally
      {
        if (s != null) s.Stop();
        var frame = Frame;
        if (frame != null) frame();
      }
    }
  }
}
