/*
 * Asks whether the player likes the game and, on either answer, hides itself and opens the yes or
 * the no follow-up panel.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UiRate : MonoBehaviour
{
    [SerializeField] FtButton _yesButton;
    [SerializeField] FtButton _noButton;
    [SerializeField] UiRateYes _rateYes;
    [SerializeField] UiRateNo _rateNo;

    CompositeDisposable _disposable;

    public void Activate()
    {
        gameObject.SetActive(true);

        // The old subscription set is replaced through DisposeThenCreate, and both button
        // subscriptions go into the new one.
        _disposable = _disposable.DisposeThenCreate(this);

        _yesButton
           .OnClickAsObservable()
           .Subscribe(_ =>
                      {
                          Deactivate();
                          _rateYes.Activate();
                      })
           .AddTo(_disposable);

        _noButton
           .OnClickAsObservable()
           .Subscribe(_ =>
                      {
                          Deactivate();
                          _rateNo.Activate();
                      })
           .AddTo(_disposable);
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
        // Replacing the set here ends the button subscriptions while the panel is hidden.
        _disposable = _disposable.DisposeThenCreate(this);
    }
}
