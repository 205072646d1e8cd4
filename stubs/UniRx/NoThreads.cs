// Stand-in for Unity's single main thread under UniRx: System.Reactive's concurrency layer is replaced, at load,
// by one that starts no threads and no timers.
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.PlatformServices;
using System.Runtime.CompilerServices;

namespace UniRx
{
#pragma warning disable CS0618, CA2255 // Rx's obsolete-marked hook, installed by a library module initializer on purpose
  internal sealed class NoThreadsPlatform : IPlatformEnlightenmentProvider, IConcurrencyAbstractionLayer
  {
    readonly IPlatformEnlightenmentProvider platform;
    NoThreadsPlatform(IPlatformEnlightenmentProvider platform) { this.platform = platform; }

    [ModuleInitializer]
    internal static void Install() { PlatformEnlightenmentProvider.Current = new NoThreadsPlatform(PlatformEnlightenmentProvider.Current); }

    public T GetService<T>(object[] args) where T : class
    {
      return typeof(T) == typeof(IConcurrencyAbstractionLayer) ? (T)(object)this : platform.GetService<T>(args);
    }

    // Rx's own housekeeping timers (clock-change watch, weak-reference sweep) are not started.
    public IDisposable StartPeriodicTimer(Action action, TimeSpan period) { return Disposable.Empty; }
    public IStopwatch StartStopwatch() { return new FrameStopwatch(); }
    public bool SupportsLongRunning { get { return false; } }
    public IDisposable StartTimer(Action<object> action, object state, TimeSpan dueTime) { throw NoThreads(); }
    public IDisposable QueueUserWorkItem(Action<object> action, object state) { throw NoThreads(); }
    public void Sleep(TimeSpan timeout) { throw NoThreads(); }
    public void StartThread(Action<object> action, object state) { throw NoThreads(); }

    static Exception NoThreads() { return new NotSupportedException("UniRx stand-in: time-based work runs on Scheduler.MainThread only"); }

    // Elapsed game time (Time.time), not the wall clock.
    sealed class FrameStopwatch : IStopwatch
    {
      readonly float start = UnityEngine.Time.time;
      public TimeSpan Elapsed { get { return TimeSpan.FromSeconds(UnityEngine.Time.time - start); } }
    }
  }
#pragma warning restore CS0618, CA2255
}
