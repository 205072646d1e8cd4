// Stand-in for UniRx's Observable factories and operators: each hands on to System.Reactive.
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
  public static class Observable
  {
    // Factories.
    public static IObservable<T> Return<T>(T value) { return Rx.Return(value); }
    public static IObservable<Unit> ReturnUnit() { return Rx.Return(Unit.Default); }
    public static IObservable<T> Empty<T>() { return Rx.Empty<T>(); }
    public static IObservable<T> Amb<T>(params IObservable<T>[] sources) { return Rx.Amb(sources); }
    public static IObservable<T> Merge<T>(this IEnumerable<IObservable<T>> sources) { return Rx.Merge(sources); }

    public static IObservable<T> Merge<T>(this IObservable<T> first, params IObservable<T>[] seconds)
    {
      var all = new IObservable<T>[seconds.Length + 1];
      all[0] = first;
      seconds.CopyTo(all, 1);
      return Rx.Merge(all);
    }

    public static IObservable<long> Timer(TimeSpan dueTime, IScheduler scheduler = null)
    {
      return Rx.Timer(dueTime, MainThreadScheduler.Of(scheduler));
    }

    public static IObservable<long> Interval(TimeSpan period, IScheduler scheduler = null)
    {
      return Rx.Interval(period, MainThreadScheduler.Of(scheduler));
    }

    // Ticks once a frame (after LateUpdate), counting from 0.
    public static IObservable<long> EveryUpdate()
    {
      return Rx.Create<long>(observer => {
        long count = 0;
        var live = true;
        Action tick = () => { if (live) observer.OnNext(count++); };
        MainThreadScheduler.Frame += tick;
        return Disposable.Create(() => { live = false; MainThreadScheduler.Frame -= tick; });
      });
    }

    // Subscribing; an error with no handler is rethrown.
    public static IDisposable Subscribe<T>(this IObservable<T> source) { return System.ObservableExtensions.Subscribe(source); }
    public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) { return System.ObservableExtensions.Subscribe(source, onNext); }

    // Operators.
    public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) { return Rx.Select(source, selector); }
    public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) { return Rx.Where(source, predicate); }
    public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) { return Rx.Do(source, onNext); }
    public static IObservable<T> Take<T>(this IObservable<T> source, int count) { return Rx.Take(source, count); }
    public static IObservable<T> Skip<T>(this IObservable<T> source, int count) { return Rx.Skip(source, count); }
    public static IObservable<T> First<T>(this IObservable<T> source, Func<T, bool> predicate) { return Rx.FirstAsync(source, predicate); }
    public static IObservable<T> StartWith<T>(this IObservable<T> source, T value) { return Rx.StartWith(source, new[] { value }); }
    public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source) { return Rx.DistinctUntilChanged(source); }
    public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source) { return Rx.Select(source, _ => Unit.Default); }

    public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector)
    {
      return Rx.SelectMany(source, selector);
    }

    public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, IObservable<TR> other)
    {
      return Rx.SelectMany(source, other);
    }

    public static IObservable<TA> Scan<T, TA>(this IObservable<T> source, TA seed, Func<TA, T, TA> accumulator)
    {
      return Rx.Scan(source, seed, accumulator);
    }

    public static IObservable<TR> Zip<T, T2, TR>(this IObservable<T> source, IObservable<T2> other, Func<T, T2, TR> selector)
    {
      return Rx.Zip(source, other, selector);
    }

    public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime, IScheduler scheduler = null)
    {
      return Rx.Delay(source, dueTime, MainThreadScheduler.Of(scheduler));
    }
  }
}
