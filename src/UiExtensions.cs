using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The project's UI helpers: anchored positions, world points on a canvas, alpha over a whole
/// hierarchy, per-activation subscription sets, and counters that run up to a new value instead of
/// jumping to it.
/// </summary>
public static class UiExtensions {
  public static void AnchorX(this RectTransform rect, float x) {
    var position = rect.anchoredPosition;
    position.x = x;
    rect.anchoredPosition = position;
  }

  public static void AnchorY(this RectTransform rect, float y) {
    var position = rect.anchoredPosition;
    position.y = y;
    rect.anchoredPosition = position;
  }

  /// <summary>
  /// The anchored position that puts this rect (centre-anchored in its parent, which spans the
  /// view) over a world point, as seen by its canvas's camera or else the main camera.
  /// </summary>
  public static Vector2 WorldToCanvasPos(this RectTransform canvas, Vector3 world) {
    var owner = canvas.GetComponentInParent<Canvas>();
    var camera = owner != null && owner.worldCamera != null ? owner.worldCamera : Camera.main;
    var space = canvas.parent as RectTransform;
    var size = (space != null ? space : canvas).rect.size;
    var screen = camera.WorldToScreenPoint(world);
    var pixels = camera.pixelRect;
    return new Vector2(((screen.x - pixels.x) / pixels.width - 0.5f) * size.x,
                       ((screen.y - pixels.y) / pixels.height - 0.5f) * size.y);
  }

  /// <summary>
  /// Sets the alpha of every Graphic and SpriteRenderer under the component, its own and inactive
  /// ones included.
  /// </summary>
  public static void SetAlphaInChildren(this Component component, float alpha) {
    foreach (var colored in ColoredInChildren(component, true)) SetAlpha(colored, alpha);
  }

  public static void SetAlphaWithChildren(this RectTransform rect, float alpha) {
    rect.SetAlphaInChildren(alpha);
  }

  // The Graphics and SpriteRenderers under root, its own included (the fades work on these).
  internal static List<Component> ColoredInChildren(Component root, bool includeInactive) {
    var colored = new List<Component>(root.GetComponentsInChildren<Graphic>(includeInactive));
    colored.AddRange(root.GetComponentsInChildren<SpriteRenderer>(includeInactive));
    return colored;
  }

  internal static float GetAlpha(Component colored) {
    var graphic = colored as Graphic;
    return graphic != null ? graphic.color.a : ((SpriteRenderer)colored).color.a;
  }

  internal static void SetAlpha(Component colored, float alpha) {
    if (colored == null) return;
    var graphic = colored as Graphic;
    var sprite = colored as SpriteRenderer;
    Color color = graphic != null ? graphic.color : sprite.color;
    color.a = alpha;
    if (graphic != null) graphic.color = color;
    else sprite.color = color;
  }

  /// <summary>
  /// Disposes the previous activation's subscriptions (if any) and returns a new set for this one,
  /// which is also disposed when the owner is destroyed.
  /// </summary>
  public static CompositeDisposable DisposeThenCreate(this CompositeDisposable old, Component owner) {
    if (old != null) old.Dispose();
    return new CompositeDisposable().AddTo(owner);
  }

  public static CompositeDisposable DisposeThenCreate(this Component owner, CompositeDisposable old) {
    return old.DisposeThenCreate(owner);
  }

  /// <summary>
  /// Follows the source's values over time: it gives the start value on subscribing, then each
  /// frame moves toward the latest value at speed(latest value) units per second (unscaled time;
  /// zero or less jumps), giving every step, and ends on the exact value.
  /// </summary>
  public static IObservable<float> SlowFlowFloat(this IObservable<int> source, float start, Func<int, float> speed) {
    return new SlowFlow(source, start, speed);
  }

  /// <summary>
  /// SlowFlowFloat rounded, giving each whole number it passes once.
  /// </summary>
  public static IObservable<int> SlowFlowInt(this IObservable<int> source, int start, Func<int, float> speed) {
    return new SlowFlow(source, start, speed).Select(value => Mathf.RoundToInt(value)).DistinctUntilChanged();
  }

  private class SlowFlow : IObservable<float> {
    private readonly IObservable<int> _source;
    private readonly float _start;
    private readonly Func<int, float> _speed;

    public SlowFlow(IObservable<int> source, float start, Func<int, float> speed) {
      _source = source;
      _start = start;
      _speed = speed;
    }

    public IDisposable Subscribe(IObserver<float> observer) {
      float value = _start;
      int? target = null;
      var subscriptions = new CompositeDisposable();
      observer.OnNext(value);
      _source.Subscribe(latest => target = latest).AddTo(subscriptions);
      Observable.EveryUpdate().Subscribe(_ => {
        if (target == null || value == target.Value) return;
        float step = _speed(target.Value) * Time.unscaledDeltaTime;
        float distance = target.Value - value;
        value = step <= 0 || Mathf.Abs(distance) <= step ? target.Value : value + Mathf.Sign(distance) * step;
        observer.OnNext(value);
      }).AddTo(subscriptions);
      return subscriptions;
    }
  }
}
