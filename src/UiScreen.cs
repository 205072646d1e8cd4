/*
 * Base class for sliding UI screens: activation slides the RectTransform in from one side by its
 * own width, and deactivation slides it out and then deactivates the object. ActivateScreen and
 * DeactivateScreen also enable or disable every child Button, so input is off while a screen is
 * leaving.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public abstract class UiScreen : MonoBehaviour {
    /// <summary>
    /// Both properties search the parent hierarchy on every access rather than caching the result.
    /// </summary>
    public HudRoot HudRoot { get { return GetComponentInParent<HudRoot>(); } }
    public UiRoot  UiRoot  { get { return GetComponentInParent<UiRoot>();  } }


    protected Tween TransitionInFromRight() {
        // Completing any running tween first, with callbacks, lets a pending slide-out run its
        // SetActive(false) before this method reactivates the object. Otherwise that callback
        // could fire later and hide the screen after it had slid in.
        GetComponent<RectTransform>().DOCompleteWithCallbacks();
        // The screen starts one full width off to the right; a width of 1600 gives x 1600, which
        // then moves to 0 in 0.5 seconds.
        GetComponent<RectTransform>().AnchorX(GetComponent<RectTransform>().rect.width);
        GetComponent<RectTransform>().gameObject.SetActive(true);
        return GetComponent<RectTransform>().DOAnchorPosX(0, 0.5f);
    }
    protected Tween TransitionInFromLeft() {
        GetComponent<RectTransform>().DOCompleteWithCallbacks();
        GetComponent<RectTransform>().AnchorX(-GetComponent<RectTransform>().rect.width);
        GetComponent<RectTransform>().gameObject.SetActive(true);
        return GetComponent<RectTransform>().DOAnchorPosX(0, 0.5f);
    }
    protected Tween TransitionOutToRight() {
        GetComponent<RectTransform>().DOCompleteWithCallbacks();
        return DOTween.Sequence()
            .Append(GetComponent<RectTransform>().DOAnchorPosX(GetComponent<RectTransform>().rect.width, 0.5f))
            .AppendCallback(() => GetComponent<RectTransform>().gameObject.SetActive(false));
    }
    protected Tween TransitionOutToLeft() {
        GetComponent<RectTransform>().DOCompleteWithCallbacks();
        return DOTween.Sequence()
            .Append(GetComponent<RectTransform>().DOAnchorPosX(-GetComponent<RectTransform>().rect.width, 0.5f))
            .AppendCallback(() => GetComponent<RectTransform>().gameObject.SetActive(false));
    }
    /// <summary>
    /// Any value other than FromRight slides in from the left; likewise, any value other than
    /// ToRight below slides out to the left.
    /// </summary>
    protected Tween Transition(TransitionIn transition) {
        if (transition == TransitionIn.FromRight) return TransitionInFromRight();
        return TransitionInFromLeft();
    }
    protected Tween Transition(TransitionOut transition) {
        if (transition == TransitionOut.ToRight) return TransitionOutToRight();
        return TransitionOutToLeft();
    }


    public virtual Tween ActivateScreen(TransitionIn transition = TransitionIn.FromRight) {
        gameObject.SetActive(true);
        foreach (var button in GetComponentsInChildren<Button>()) button.enabled = true;
        return Transition(transition);
    }

    public virtual Tween DeactivateScreen(TransitionOut transition = TransitionOut.ToRight) {
        foreach (var button in GetComponentsInChildren<Button>()) button.enabled = false;
        return Transition(transition);
    }
}
