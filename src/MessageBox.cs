/*
 * Shows a message screen with one or two buttons and returns an observable that fires once, on the
 * first click of either button. While the box is shown, the global InputManager is turned off if
 * it was on. On the click it is turned back on, and the screen transitions out and destroys
 * itself.
 */
using System;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class MessageBox : UiScreen {
  [SerializeField] private Text _text;
  [SerializeField] private Button _button1;
  [SerializeField] private Button _button2;
  [SerializeField] private Text _button1Text;
  [SerializeField] private Text _button2Text;
  [SerializeField] private Image _overlay;

  public IObservable<Unit> Show(string Text, string Button1, string Button2 = null,
    TransitionIn transitionIn = TransitionIn.FromRight, TransitionOut transitionOut = TransitionOut.ToLeft,
    bool modal = false) {

    // Records the previous state, so the click only re-enables a manager that this box turned off.
    var prevInputManagerEnabled = InputManager.Inst != null && InputManager.Inst.enabled;
    if(prevInputManagerEnabled)
      InputManager.Inst.enabled = false;

    _overlay.gameObject.SetActive(modal);
    _text.text = Str.FormatAddColors(Text);
    _button1Text.text = Button1;
    // When Button2 is null, the second button stays hidden and only the first can fire.
    _button2.gameObject.SetActive(Button2 != null);
    if (Button2 != null) _button2Text.text = Button2;
    ActivateScreen(transitionIn);

    // Nothing in Do runs unless the caller subscribes, so an unsubscribed box never restores input
    // or closes.
    return Observable.Merge(_button1.OnClickAsObservable(), _button2.OnClickAsObservable()).Take(1).Do(_ => {
      if(prevInputManagerEnabled)
        InputManager.Inst.enabled = prevInputManagerEnabled;
      DeactivateScreen(transitionOut)
        .OnComplete(() => Destroy(gameObject));
    });
  }
}
