/*
 * Shows the screen after a lost stage. ActivateScreen processes the selected team's recorded stage
 * result and uses the stage it returns for the texts, icon, win-loss record and entry animations.
 * The rematch and previous-match buttons hide the screen and push that stage to OnReplay or
 * OnPreviousStage for listeners to act on. Awake captures the fader alpha and the logo x. The
 * banner positions are captured once, on the first activation, in nullable fields.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UiStageLossScreen : MonoBehaviour
{
    [SerializeField]
    Image _fader;
    [SerializeField]
    RectTransform _completionBanner;
    /// <summary>
    /// Null until the first activation, then holds the banner's authored position, so later
    /// activations animate back to that spot and not to wherever a tween left it.
    /// </summary>
    Vector2? _completionBannerOriginalPos;
    CompositeDisposable _disposable;
    [SerializeField]
    RectTransform _completionBannerText;
    [SerializeField]
    FtButton _rematchButton;
    [SerializeField]
    FtButton _prevMatchButton;
    [SerializeField]
    Text _cityText;
    [SerializeField]
    Text _opponentText;
    [SerializeField]
    Image _opponentLogo;
    float _opponentLogoOriginalX;
    [SerializeField]
    Text _opponentRecord;
    [SerializeField]
    Text _matchTypeText;
    [SerializeField]
    Image _matchTypeIcon;

    float _faderOriginalAlpha;
    float? _winTextAnchorXOriginal;

    /// <summary>
    /// Only OnNext is ever called on these subjects, each time with the stage that was shown when
    /// the button was tapped.
    /// </summary>
    Subject<Stage> _onReplay = new Subject<Stage>();
    public IObservable<Stage> OnReplay
    {
        get { return _onReplay; }
    }

    Subject<Stage> _onPreviousStage = new Subject<Stage>();
    public IObservable<Stage> OnPreviousStage
    {
        get { return _onPreviousStage; }
    }

    List<DG.Tweening.Tween> _tweens = new List<DG.Tweening.Tween>();

    public void Awake()
    {
        if (Application.isPlaying)
        {
            _faderOriginalAlpha = _fader.color.a;
            _opponentLogoOriginalX = _opponentLogo.rectTransform.anchoredPosition.x;
        }
    }

    public void ActivateScreen()
    {
        // The recorded result is processed on every activation, and every value on this screen
        // comes from the stage in the returned progress event.
        var progress = TeamManager.Selected.ProcessRecordedStage();
        var stage = progress.Stage;

        _matchTypeText.text = stage.StageString();
        _matchTypeIcon.sprite = CircuitMarkerManager.Inst.CityIcon(stage.City);

        gameObject.SetActive(true);

        // The previous activation's button subscriptions are disposed first, so a tap fires once.
        _disposable = _disposable.DisposeThenCreate(this);
        _rematchButton.OnClickAsObservable()
            .Subscribe(_ =>
            {
                DeactivateScreen();
                _onReplay.OnNext(stage);
            }).AddTo(_disposable);
        _prevMatchButton.OnClickAsObservable()
            .Subscribe(_ =>
            {
                DeactivateScreen();
                _onPreviousStage.OnNext(stage);
            }).AddTo(_disposable);

        // The previous-match option is offered only when the city has a previous city.
        _prevMatchButton.gameObject.SetActive(stage.City.HasPrevCity);

        _completionBannerOriginalPos = _completionBannerOriginalPos ?? _completionBanner.anchoredPosition;
        // The banner starts 400 units above its resting place and drops into it over 0.2s, after a
        // 0.75s delay.
        _completionBanner.anchoredPosition = _completionBannerOriginalPos.Value + new Vector2(0f, 400f);
        _completionBanner.DOAnchorPos(_completionBannerOriginalPos.Value, 0.2f).SetEase(Ease.OutQuad).SetDelay(0.75f)
            .AddTo(_tweens);

        _winTextAnchorXOriginal = _winTextAnchorXOriginal ?? _completionBannerText.anchoredPosition.x;
        // The banner text starts at x = 600 and springs back to its first-captured x with an
        // elastic ease, 1.5s after activation.
        _completionBannerText.AnchorX(600f);
        _completionBannerText.DOAnchorPosX(_winTextAnchorXOriginal.Value, 0.5f).SetEase(Ease.OutElastic, 20f, 6f).SetDelay(1.5f)
            .AddTo(_tweens);

        _opponentText.text = stage.TeamName;
        _cityText.text = stage.City.Name;
        _cityText.color = stage.Color1 * 1.4f;

        _fader.color = _fader.color.A(0f);
        _fader.DOFade(_faderOriginalAlpha, 1f).AddTo(_tweens);

        _opponentLogo.color = stage.Color1;
        _opponentLogo.rectTransform.AnchorX(-800f);
        _opponentLogo.rectTransform.DOAnchorPosX(_opponentLogoOriginalX + 400f, 0.3f).SetEase(Ease.OutSine).AddTo(_tweens);
        _opponentLogo.rectTransform.DOAnchorPosX(_opponentLogoOriginalX, 0.3f).SetEase(Ease.InSine).SetDelay(0.3f).AddTo(_tweens);
        _opponentLogo.rectTransform.DOLocalRotateZ(720f, 1.4f).SetEase(Ease.OutQuart).AddTo(_tweens);

        // The record reads opponent wins plus team losses in this city, then opponent losses plus
        // team wins. For example, 3 + 1 and 2 + 0 give "4 - 2".
        _opponentRecord.text = string.Format("{0} - {1}", (stage.OpponentWins + TeamManager.Selected.Losses(stage.City)), (stage.OpponentLosses + TeamManager.Selected.Wins(stage.City)));
    }

    public void DeactivateScreen()
    {
        gameObject.SetActive(false);
    }
}
