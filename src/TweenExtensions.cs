using System;
using System.Collections.Generic;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The project's DOTween helpers: lists of running tweens that drop each tween once it is over,
/// sequence building, tween completion as Rx events, and fades, turns and moves the game repeats.
/// Start values (alpha, angle) are read when a tween starts, after its delay, as DOTween does.
/// </summary>
public static class TweenExtensions {
  /// <summary>
  /// Kills every tween of the list and empties it. With complete, each is first completed, so its
  /// end state is reached and its OnComplete (e.g. a loot award) still runs.
  /// </summary>
  public static void ClearTweens(this List<Tween> tweens, bool complete = false) {
    foreach (var tween in tweens.ToArray()) {
      if (!tween.IsActive()) continue;
      if (complete) tween.Complete();
      if (tween.IsActive()) tween.Kill();
    }
    tweens.Clear();
  }

  /// <summary>
  /// Tracks the tween in the list until it completes or is killed (UiTabs waits for the list to
  /// empty); onComplete runs when it completes. Takes the tween's OnComplete and OnKill.
  /// </summary>
  public static T AddTo<T>(this T tween, List<Tween> tweens, Action onComplete = null) where T : Tween {
    tweens.Add(tween);
    tween.OnComplete(() => {
      tweens.Remove(tween);
      if (onComplete != null) onComplete();
    });
    tween.OnKill(() => tweens.Remove(tween));
    return tween;
  }

  /// <summary>
  /// Tracks the tween in the list like AddTo; when it starts (after its delay) it kills the older
  /// tweens of the list on the same target, so a newer move takes over an object only once it
  /// begins: a fly-out queued with a later fly-in both play, a fly-out started mid fly-in wins.
  /// </summary>
  public static T CoordinateWithOthers<T>(this T tween, List<Tween> tweens) where T : Tween {
    tweens.Add(tween);
    tween.OnStart(() => {
      foreach (var other in tweens.ToArray()) {
        if (other == tween) break;
        if (other.target == tween.target && other.IsActive()) other.Kill();
      }
    });
    tween.OnKill(() => tweens.Remove(tween));
    return tween;
  }

  public static T AppendTo<T>(this T tween, Sequence sequence) where T : Tween {
    if (sequence != null) sequence.Append(tween);
    return tween;
  }

  public static T JoinTo<T>(this T tween, Sequence sequence) where T : Tween {
    if (sequence != null) sequence.Join(tween);
    return tween;
  }

  /// <summary>
  /// Kills the old sequence (if any) without completing it and returns a fresh one to build on.
  /// </summary>
  public static Sequence StartNew(this Sequence old) {
    if (old != null && old.IsActive()) old.Kill();
    return DOTween.Sequence();
  }

  public static Sequence DestroyOnComplete(this Sequence sequence, GameObject gameObject) {
    return sequence.OnComplete(() => UnityEngine.Object.Destroy(gameObject));
  }

  /// <summary>
  /// Emits once and completes when the tween completes (also to later subscribers); never if it
  /// is killed first. Takes the tween's OnComplete.
  /// </summary>
  public static IObservable<Unit> ToObservable(this Tween tween) {
    var subject = new AsyncSubject<Unit>();
    tween.OnComplete(() => {
      subject.OnNext(Unit.Default);
      subject.OnCompleted();
    });
    return subject;
  }

  /// <summary>
  /// Passes the tween's completion to the observer as one Unit, without completing the observer:
  /// the screens share one subject over all their activations. Takes the tween's OnComplete.
  /// </summary>
  public static Tween ObserveCompletion(this Tween tween, IObserver<Unit> observer) {
    return tween.OnComplete(() => observer.OnNext(Unit.Default));
  }

  /// <summary>
  /// Turns the local Z angle to endValue degrees from where it is at the start, the whole way, so
  /// 720 from 0 is two full turns. With shortestPath the angle is taken the short way round
  /// instead, for callers (the bouncing football) whose angles keep growing past 360.
  /// </summary>
  public static Tweener DOLocalRotateZ(this Transform transform, float endValue, float duration,
      bool shortestPath = false) {
    float? from = null;
    float to = endValue;
    return DOTween.To(() => 0f, t => {
      if (from == null) {
        from = transform.localEulerAngles.z;
        if (shortestPath) to = from.Value + Mathf.DeltaAngle(from.Value, endValue);
      }
      var angles = transform.localEulerAngles;
      angles.z = Mathf.LerpUnclamped(from.Value, to, t);
      transform.localEulerAngles = angles;
    }, 1f, duration).SetTarget(transform);
  }

  /// <summary>
  /// Completes the tweens whose target is this component (not its children or siblings: callers
  /// complete each target they tween), running their callbacks.
  /// </summary>
  public static void DOCompleteWithCallbacks(this Component component) {
    DOTween.Complete(component, true);
  }

  /// <summary>
  /// Fades the alpha of every Graphic and SpriteRenderer under the component (its own included;
  /// inactive ones only with includeInactive; except left out) to `to`, from each one's alpha when
  /// the fade starts, or from `from` for all. The tween's target is the component.
  /// </summary>
  public static Tweener DOFadeWithChildren(this Component component, float to, float duration,
      float? from = null, bool includeInactive = false, float delay = 0, Component except = null) {
    var colored = UiExtensions.ColoredInChildren(component, includeInactive);
    colored.Remove(except);
    float[] starts = null;
    return DOTween.To(() => 0f, t => {
      if (starts == null) {
        starts = new float[colored.Count];
        for (int i = 0; i < colored.Count; i++) starts[i] = from ?? UiExtensions.GetAlpha(colored[i]);
      }
      for (int i = 0; i < colored.Count; i++) {
        UiExtensions.SetAlpha(colored[i], Mathf.LerpUnclamped(starts[i], to, t));
      }
    }, 1f, duration).SetDelay(delay).SetTarget(component);
  }

  public static Tweener DOFadeWithChildrenThenDestroy(this Component component, float to, float duration,
      float delay) {
    return component.DOFadeWithChildren(to, duration, delay: delay)
      .OnComplete(() => UnityEngine.Object.Destroy(component.gameObject));
  }

  /// <summary>
  /// Brings the grid's children in to their places from `distance` further out along the line from
  /// the grid's centre through each (straight up for a child at the centre).
  /// </summary>
  public static void DORadialMovIn(this GridLayoutGroup grid, float distance, float duration = 1) {
    foreach (var child in RadialChildren(grid)) {
      var home = Home(child);
      child.DOKill();
      child.anchoredPosition = home + Outward(grid, child) * distance;
      child.DOAnchorPos(home, duration).SetEase(Ease.OutCubic);
    }
  }

  /// <summary>
  /// Sends the grid's children `distance` out from their places, the way DORadialMovIn brings them.
  /// </summary>
  public static void DORadialMovOut(this GridLayoutGroup grid, float distance, float duration = 1) {
    foreach (var child in RadialChildren(grid)) {
      var home = Home(child);
      child.DOKill();
      child.DOAnchorPos(home + Outward(grid, child) * distance, duration).SetEase(Ease.InCubic);
    }
  }

  // A child's place in the grid, taken the first time it is moved, since moves leave it elsewhere.
  private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<RectTransform, object> Homes =
    new System.Runtime.CompilerServices.ConditionalWeakTable<RectTransform, object>();

  private static Vector2 Home(RectTransform child) {
    return (Vector2)Homes.GetValue(child, c => c.anchoredPosition);
  }

  private static List<RectTransform> RadialChildren(GridLayoutGroup grid) {
    var children = new List<RectTransform>();
    for (int i = 0; i < grid.transform.childCount; i++) {
      var child = grid.transform.GetChild(i) as RectTransform;
      if (child != null) children.Add(child);
    }
    return children;
  }

  private static Vector2 Outward(GridLayoutGroup grid, RectTransform child) {
    var center = ((RectTransform)grid.transform).rect.center;
    // Where the child's place is in the grid's own space, wherever the child is now.
    var offset = (Vector2)child.localPosition + (Home(child) - child.anchoredPosition) - center;
    return offset.sqrMagnitude > 0.0001f ? offset.normalized : Vector2.up;
  }

  /// <summary>
  /// Drops the rect from where it is to anchored position `to` and lets it bounce `bounces` times,
  /// each bounce a quarter the height and half the time of the one before, within duration.
  /// </summary>
  public static Sequence DoBounce(this RectTransform rect, Vector3 to, float duration, int bounces) {
    Vector2 end = to;
    Vector2 rise = rect.anchoredPosition - end;
    float weight = 1;
    for (int i = 1; i <= bounces; i++) weight += 2 * Mathf.Pow(0.5f, i);
    float unit = duration / weight;
    var sequence = DOTween.Sequence().Append(rect.DOAnchorPos(end, unit).SetEase(Ease.InQuad));
    for (int i = 1; i <= bounces; i++) {
      float half = unit * Mathf.Pow(0.5f, i);
      sequence.Append(rect.DOAnchorPos(end + rise * Mathf.Pow(0.25f, i), half).SetEase(Ease.OutQuad))
        .Append(rect.DOAnchorPos(end, half).SetEase(Ease.InQuad));
    }
    return sequence;
  }
}
