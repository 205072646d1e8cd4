// Stand-in for UniRx's Unit, subjects, ReactiveProperty and CompositeDisposable (thin wrappers over System.Reactive).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UniRx
{
  public struct Unit
  {
    public static readonly Unit Default = new Unit();
  }

  public class Subject<T> : IObserver<T>, IObservable<T>
  {
    readonly System.Reactive.Subjects.Subject<T> inner = new System.Reactive.Subjects.Subject<T>();
    public void OnNext(T value) { inner.OnNext(value); }
    public void OnError(Exception error) { inner.OnError(error); }
    public void OnCompleted() { inner.OnCompleted(); }
    public IDisposable Subscribe(IObserver<T> observer) { return inner.Subscribe(observer); }
  }

  public class AsyncSubject<T> : IObserver<T>, IObservable<T>
  {
    readonly System.Reactive.Subjects.AsyncSubject<T> inner = new System.Reactive.Subjects.AsyncSubject<T>();
    public void OnNext(T value) { inner.OnNext(value); }
    public void OnError(Exception error) { inner.OnError(error); }
    public void OnCompleted() { inner.OnCompleted(); }
    public IDisposable Subscribe(IObserver<T> observer) { return inner.Subscribe(observer); }
  }

  // Gives its current value on subscribe, then each change (setting an equal value notifies nobody).
  public class ReactiveProperty<T> : IObservable<T>
  {
    readonly System.Reactive.Subjects.BehaviorSubject<T> inner = new System.Reactive.Subjects.BehaviorSubject<T>(default(T));

    public T Value
    {
      get { return inner.Value; }
      set { if (!EqualityComparer<T>.Default.Equals(inner.Value, value)) inner.OnNext(value); }
    }

    public IDisposable Subscribe(IObserver<T> observer) { return inner.Subscribe(observer); }
  }

  public class CompositeDisposable : ICollection<IDisposable>, IDisposable
  {
    readonly System.Reactive.Disposables.CompositeDisposable inner = new System.Reactive.Disposables.CompositeDisposable();
    public int Count { get { return inner.Count; } }
    public bool IsReadOnly { get { return false; } }
    public void Add(IDisposable item) { inner.Add(item); }
    public bool Remove(IDisposable item) { return inner.Remove(item); }
    public void Clear() { inner.Clear(); }
    public bool Contains(IDisposable item) { return inner.Contains(item); }
    public void CopyTo(IDisposable[] array, int arrayIndex) { inner.CopyTo(array, arrayIndex); }
    public void Dispose() { inner.Dispose(); }
    public IEnumerator<IDisposable> GetEnumerator() { return inner.GetEnumerator(); }
    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
  }
}
