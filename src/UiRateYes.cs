/*
 * Follow-up panel shown after a "yes" answer, offering to rate now, later or never. Each choice is
 * saved for the selected team through SetRateChoice and closes the panel.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UiRateYes : MonoBehaviour
{
    [SerializeField] FtButton _rateYes;
    [SerializeField] FtButton _rateNo;
    [SerializeField] FtButton _rateLater;

    CompositeDisposable _disposable;

    public void Activate()
    {
        gameObject.SetActive(true);

        // A new subscription set is made on each Activate, so repeated activations don't stack
        // button handlers.
        _disposable = _disposable.DisposeThenCreate(this);

        _rateNo
           .OnClickAsObservable()
           .Subscribe(_ =>
                      {
                          TeamManager.Selected.SetRateChoice(RateChoice.LoveYes_RateNo);
                          Deactivate();
                      })
           .AddTo(_disposable);

        _rateLater
           .OnClickAsObservable()
           .Subscribe(_ =>
                      {
                          TeamManager.Selected.SetRateChoice(RateChoice.LoveYes_RateLater);
                          Deactivate();
                      })
           .AddTo(_disposable);

        _rateYes
           .OnClickAsObservable()
           .Subscribe(_ =>
                      {
                          TeamManager.Selected.SetRateChoice(RateChoice.LoveYes_RateYes);
                          Deactivate();
                          Application.OpenURL("market://details?id=YOUR_APP_ID");
                      })
           .AddTo(_disposable);
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
        // Replacing the set ends all three button subscriptions until the next Activate.
        _disposable = _disposable.DisposeThenCreate(this);
    }
}
