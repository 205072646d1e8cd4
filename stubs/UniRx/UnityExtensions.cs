// Stand-in for UniRx's AddTo and its UnityEvent/UI extensions (OnClickAsObservable and the like).
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
  public static class DisposableExtensions
  {
    public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
    {
      container.Add(disposable);
      return disposable;
    }

    // Disposed when the GameObject is destroyed (at once if it already is).
    public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
    {
      if (gameObject == null) disposable.Dispose();
      else ObservableDestroyTrigger.Bag(gameObject).Add(disposable);
      return disposable;
    }

    public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
    {
      if (component == null) disposable.Dispose();
      else disposable.AddTo(component.gameObject);
      return disposable;
    }
  }

  // Hidden component whose OnDestroy disposes what was added to its GameObject (the bag is kept off the
  // component so that a clone made by Instantiate does not share it).
  internal sealed class ObservableDestroyTrigger : MonoBehaviour
  {
    static readonly ConditionalWeakTable<ObservableDestroyTrigger, CompositeDisposable> bags =
      new ConditionalWeakTable<ObservableDestroyTrigger, CompositeDisposable>();

    internal static CompositeDisposable Bag(GameObject gameObject)
    {
      var trigger = gameObject.GetComponent<ObservableDestroyTrigger>();
      if (ReferenceEquals(trigger, null)) trigger = gameObject.AddComponent<ObservableDestroyTrigger>();
      return bags.GetValue(trigger, _ => new CompositeDisposable());
    }

    void OnDestroy()
    {
      CompositeDisposable bag;
      if (!bags.TryGetValue(this, out bag)) return;
      bags.Remove(this);
      bag.Dispose();
    }
  }

  public static class UnityEventExtensions
  {
    public static IObservable<Unit> AsObservable(this UnityEvent unityEvent)
    {
      return Rx.Create<Unit>(observer => {
        UnityAction handler = () => observer.OnNext(Unit.Default);
        unityEvent.AddListener(handler);
        return Disposable.Create(() => unityEvent.RemoveListener(handler));
      });
    }

    public static IObservable<T> AsObservable<T>(this UnityEvent<T> unityEvent)
    {
      return Rx.Create<T>(observer => {
        UnityAction<T> handler = value => observer.OnNext(value);
        unityEvent.AddListener(handler);
        return Disposable.Create(() => unityEvent.RemoveListener(handler));
      });
    }

    public static IObservable<Unit> OnClickAsObservable(this Button button)
    {
      return button.onClick.AsObservable();
    }

    // Toggle and InputField give their current value on subscribe, then each change.
    public static IObservable<bool> OnValueChangedAsObservable(this Toggle toggle)
    {
      return Rx.Defer(() => Rx.StartWith(toggle.onValueChanged.AsObservable(), new[] { toggle.isOn }));
    }

    public static IObservable<string> OnValueChangedAsObservable(this InputField inputField)
    {
      return Rx.Defer(() => Rx.StartWith(inputField.onValueChanged.AsObservable(), new[] { inputField.text }));
    }
  }
}
