/*
 * Follow-up panel shown after a "no" answer. Each button saves a RateChoice for the selected team
 * and closes the panel; choosing to leave feedback also opens a prefilled email.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UiRateNo : MonoBehaviour
{
    [SerializeField] FtButton _leaveFeedbackNo;
    [SerializeField] FtButton _leaveFeedbackYes;

    CompositeDisposable _disposable;

    public void Activate()
    {
        gameObject.SetActive(true);

        _disposable = _disposable.DisposeThenCreate(this);

        _leaveFeedbackYes
           .OnClickAsObservable()
           .Subscribe(_ =>
                      {
                          TeamManager.Selected.SetRateChoice(RateChoice.LoveNo_FeedbackYes);
                          Deactivate();
                          // A mailto URI carries the recipient and a subject line, so the device's
                          // mail handler opens a new message.
                          var uriString =
                              "mailto:" + "feedback@studio.example" + "?subject="
                            + "It would be great if League Football...";
                          // The choice is saved and the panel hidden before the mail app takes
                          // focus.
                          Application.OpenURL(uriString);
                      })
           .AddTo(_disposable);

        _leaveFeedbackNo
           .OnClickAsObservable()
           .Subscribe(_ =>
                      {
                          TeamManager.Selected.SetRateChoice(RateChoice.LoveNo_FeedbackNo);
                          Deactivate();
                      })
           .AddTo(_disposable);
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
        // Replacing the subscription set ends both button subscriptions until the next Activate.
        _disposable = _disposable.DisposeThenCreate(this);
    }
}
