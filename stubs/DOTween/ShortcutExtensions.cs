// Stand-in for DOTween's DO* shortcut extensions (the library is not rebuilt; see README).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {
  // The tween's target is the component it moves; it is killed once that is destroyed. snapping is not applied.
  public static class ShortcutExtensions {
    static float Pick(Vector3 v, int axis) { return axis == 0 ? v.x : axis == 1 ? v.y : v.z; }
    static Vector3 Put(Vector3 v, int axis, float x) {
      if (axis == 0) v.x = x; else if (axis == 1) v.y = x; else v.z = x;
      return v;
    }
    static Tweener Axis(Component o, Func<Vector3> get, Action<Vector3> set, int axis, float end, float dur) {
      return DOTween.F(o, () => Pick(get(), axis), x => set(Put(get(), axis, x)), end, dur);
    }
    static Tweener Axis2(RectTransform o, int axis, float end, float dur) {
      return Axis(o, () => o.anchoredPosition, v => o.anchoredPosition = new Vector2(v.x, v.y), axis, end, dur);
    }
    static Tweener Fade(UnityEngine.Object o, Func<Color> get, Action<Color> set, float end, float dur) {
      return DOTween.F(o, () => get().a, a => { var c = get(); c.a = a; set(c); }, end, dur);
    }

    public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) {
      return DOTween.V3(t, () => t.position, v => t.position = v, endValue, duration);
    }
    public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false) {
      return Axis(t, () => t.position, v => t.position = v, 1, endValue, duration);
    }
    public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) {
      return DOTween.V3(t, () => t.localPosition, v => t.localPosition = v, endValue, duration);
    }
    public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false) {
      return Axis(t, () => t.localPosition, v => t.localPosition = v, 0, endValue, duration);
    }
    public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false) {
      return Axis(t, () => t.localPosition, v => t.localPosition = v, 1, endValue, duration);
    }
    public static Tweener DOLocalMoveZ(this Transform t, float endValue, float duration, bool snapping = false) {
      return Axis(t, () => t.localPosition, v => t.localPosition = v, 2, endValue, duration);
    }
    public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) {
      return DOTween.V3(t, () => t.localScale, v => t.localScale = v, endValue, duration);
    }
    public static Tweener DOScale(this Transform t, float endValue, float duration) {
      return t.DOScale(new Vector3(endValue, endValue, endValue), duration);
    }
    public static Tweener DOScaleY(this Transform t, float endValue, float duration) {
      return Axis(t, () => t.localScale, v => t.localScale = v, 1, endValue, duration);
    }

    // A decaying back-and-forth around the start scale, ending on it.
    public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) {
      Vector3 s0 = default(Vector3);
      var tw = DOTween.F(t, () => { s0 = t.localScale; return 0f; }, p => {
        double w = p >= 1 ? 0 : Math.Sin(Math.PI * (vibrato + 1) * p) * (vibrato > 0 ? 1 - p : 1);
        t.localScale = s0 + punch * (float)(w < 0 ? w * elasticity : w);
      }, 1f, duration);
      return tw.SetEase(Ease.Linear);
    }

    public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) {
      return Rotate(t, false, endValue, duration, mode);
    }
    public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) {
      return Rotate(t, true, endValue, duration, mode);
    }

    static float DeltaAngle(float a, float b) {
      float d = (b - a) % 360f;
      return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
    }

    static Tweener Rotate(Transform t, bool local, Vector3 end, float duration, RotateMode mode) {
      Quaternion q0 = default(Quaternion);
      Vector3 e0 = default(Vector3), e1 = default(Vector3);
      return DOTween.F(t, () => {
        q0 = local ? t.localRotation : t.rotation;
        e0 = local ? t.localEulerAngles : t.eulerAngles;
        e1 = mode == RotateMode.FastBeyond360 ? end
          : e0 + new Vector3(DeltaAngle(e0.x, end.x), DeltaAngle(e0.y, end.y), DeltaAngle(e0.z, end.z));
        return 0f;
      }, p => {
        Quaternion q = mode == RotateMode.LocalAxisAdd ? q0 * Quaternion.Euler(end * p)
          : mode == RotateMode.WorldAxisAdd ? Quaternion.Euler(end * p) * q0
          : Quaternion.Euler(e0 + (e1 - e0) * p);
        if (local) t.localRotation = q; else t.rotation = q;
      }, 1f, duration);
    }

    public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration, bool snapping = false) {
      return DOTween.V2(t, () => t.anchoredPosition, v => t.anchoredPosition = v, endValue, duration);
    }
    public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration, bool snapping = false) {
      return Axis2(t, 0, endValue, duration);
    }
    public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration, bool snapping = false) {
      return Axis2(t, 1, endValue, duration);
    }
    public static Tweener DOAnchorMin(this RectTransform t, Vector2 endValue, float duration, bool snapping = false) {
      return DOTween.V2(t, () => t.anchorMin, v => t.anchorMin = v, endValue, duration);
    }
    public static Tweener DOAnchorMax(this RectTransform t, Vector2 endValue, float duration, bool snapping = false) {
      return DOTween.V2(t, () => t.anchorMax, v => t.anchorMax = v, endValue, duration);
    }
    public static Tweener DOSizeDelta(this RectTransform t, Vector2 endValue, float duration, bool snapping = false) {
      return DOTween.V2(t, () => t.sizeDelta, v => t.sizeDelta = v, endValue, duration);
    }

    public static Tweener DOFade(this Graphic g, float endValue, float duration) {
      return Fade(g, () => g.color, c => g.color = c, endValue, duration);
    }
    public static Tweener DOColor(this Graphic g, Color endValue, float duration) {
      return DOTween.C(g, () => g.color, c => g.color = c, endValue, duration);
    }
    public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration) {
      return Fade(r, () => r.color, c => r.color = c, endValue, duration);
    }
    public static Tweener DOColor(this SpriteRenderer r, Color endValue, float duration) {
      return DOTween.C(r, () => r.color, c => r.color = c, endValue, duration);
    }
    public static Tweener DOFillAmount(this Image i, float endValue, float duration) {
      return DOTween.F(i, () => i.fillAmount, x => i.fillAmount = x, Math.Max(0f, Math.Min(1f, endValue)), duration);
    }

    // Kill / complete the running tweens whose target (or id) is this component; returns how many.
    public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
    /// <summary>
    /// As with DOKill, tweens are matched on their target alone. DOTween also matches a tween whose
    /// id is this component.
    /// </summary>
    public static int DOComplete(this Component target, bool withCallbacks = false) { return DOTween.Complete(target, withCallbacks); }
  }
}
