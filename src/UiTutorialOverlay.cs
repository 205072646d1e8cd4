/*
 * Highlights one button for a tutorial. An overlay button is laid over the target every frame,
 * with a bouncing arrow and a caption on the chosen side. The first tap on the overlay tears down
 * the tracking, hides the overlay, forwards the click to the real target and signals the returned
 * observable. Only one tutorial can be bound at a time, because _disposable doubles as the busy
 * flag.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using UnityEngine.EventSystems;

public class UiTutorialOverlay : MonoBehaviour {
    [SerializeField]
    RectTransform _mask;
    [SerializeField]
    Text _leftText;
    [SerializeField]
    Text _rightText;
    [SerializeField]
    RectTransform _rightArrowContainer;
    [SerializeField]
    RectTransform _leftArrowContainer;
    [SerializeField]
    Image _rightArrow;
    [SerializeField]
    Image _leftArrow;
    [SerializeField]
    FtButton _buttonOverlay;

    CompositeDisposable _disposable;

    public IObservable<Unit> Activate(FtButton target, string text, TutorialArrowSide side = TutorialArrowSide.Left) {
        if (_disposable != null) {
            throw new UnityException("tutorial already bound");
        }
        
        _disposable = this.DisposeThenCreate(_disposable);
        Observable.EveryUpdate()
            .Subscribe(_ => {
                _buttonOverlay.transform.position = target.transform.position;
                _buttonOverlay.rectTransform.sizeDelta = target.rectTransform.rect.size;
                // Arrows sit at 80% of the overlay's extent. With a centred pivot, a 200-wide
                // overlay has xMin -100, so the left arrow sits 80 units left of centre.
                _leftArrowContainer.anchoredPosition = _buttonOverlay.rectTransform.anchoredPosition + 
                    new Vector2((_buttonOverlay.rectTransform.rect.xMin * 0.8f), 0);
                _rightArrowContainer.anchoredPosition = _buttonOverlay.rectTransform.anchoredPosition + 
                    new Vector2((_buttonOverlay.rectTransform.rect.xMax * 0.8f), 0);
            })
            .AddTo(_disposable);

        gameObject.SetActive(true);

        _rightArrow.gameObject.SetActive(side == TutorialArrowSide.Right);
        // DOKill stops the loop from a previous activation before a new endless yoyo starts, so
        // the bounces don't stack.
        _rightArrow.rectTransform.DOKill();
        _rightArrow.rectTransform.AnchorX(0);
        _rightArrow.rectTransform.DOLocalMoveX(-10, 0.5f).SetLoops(-1, LoopType.Yoyo);

        _leftArrow.gameObject.SetActive(side == TutorialArrowSide.Left);
        _leftArrow.rectTransform.DOKill();
        _leftArrow.rectTransform.AnchorX(0);
        _leftArrow.rectTransform.DOLocalMoveX(-10, 0.5f).SetLoops(-1, LoopType.Yoyo);


        _leftText.text = _rightText.text = text;

        var subject = new Subject<Unit>();

        _buttonOverlay.OnClickAsObservable()
            .Take(1)
            .Subscribe(_ => {
                _disposable.Dispose();
                // Setting this to null lets the next Activate pass the busy check.
                _disposable = null;
                gameObject.SetActive(false);
                target.OnPointerClick(new PointerEventData(EventSystem.current));
                subject.OnNext(Unit.Default);
            });

        return subject;
    }

}
