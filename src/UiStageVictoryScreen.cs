/*
 * Shows the screen after a won stage. ActivateScreen fills the formation from the selected team
 * and reads the team's unprocessed stage record to find the stage and set up the round display. It
 * then processes that record and keeps the progress event it returns. The newly gained inventory
 * is listed as one animated icon per unit. The Next button hides the screen, emits the kept
 * progress on OnNextStage, and may open the rating prompt.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UiStageVictoryScreen : MonoBehaviour
{
    [SerializeField]
    UiFormation _formationSingleback_7;
    [SerializeField]
    Image _fader;
    [SerializeField]
    RectTransform _completionBanner;
    Vector2? _completionBannerOriginalPos;
    [SerializeField]
    RectTransform _rewardsSection;
    [SerializeField]
    RectTransform _completionBannerText;
    [SerializeField]
    Text _completionBannerWinText;
    [SerializeField]
    Text _completionBannerEliteText;
    [SerializeField]
    FtButton _nextButton;
    [SerializeField]
    UiCityRounds _cityRounds;
    [SerializeField]
    Text _cityText;
    [SerializeField]
    Image _opponentLogo;
    [SerializeField]
    UiInventoryItem[] _rewardIcons;
    [SerializeField]
    UiRate _rater;
    float _opponentLogoOriginalX;
    [SerializeField]
    Image _matchTypeIcon;

    float _faderOriginalAlpha;
    float? _winTextAnchorXOriginal;

    Subject<StageProgressEvent> _onNextStage = new Subject<StageProgressEvent>();
    public IObservable<StageProgressEvent> OnNextStage
    {
        get { return _onNextStage; }
    }

    List<DG.Tweening.Tween> _tweens = new List<DG.Tweening.Tween>();
    /// <summary>
    /// Set by ActivateScreen and read by the Next button handler.
    /// </summary>
    private StageProgressEvent _progress;

    public void Awake()
    {
        _formationSingleback_7.gameObject.SetActive(true);
        _faderOriginalAlpha = _fader.color.a;
        _opponentLogoOriginalX = _opponentLogo.rectTransform.anchoredPosition.x;
        // The listener is added once here and not on each activation, so repeated activations
        // don't stack extra handlers.
        _nextButton.onClick.AddListener(NextButtonClicked);
    }

    private void NextButtonClicked()
    {
        // The screen is hidden and the event is sent before any rating prompt opens.
        DeactivateScreen();
        _onNextStage.OnNext(_progress);
        // The rating prompt opens only when the stage was completed for the first time and its
        // intro type is RateOnFirstWin.
        if (_progress.IsNewlyCompleted)
        {
            if (_progress.Stage.StageIntro == StageIntroEnum.RateOnFirstWin)
            {
                _rater.Activate();
            }
        }
    }

    public void ActivateScreen()
    {
        showFormation(_formationSingleback_7);

        var team = TeamManager.Selected;
        // The stage and its win flag come from the record while it is still unprocessed;
        // ProcessRecordedStage is called only after.
        var stage = StageManager.Inst.GetStage(team.UnprocessedStageRecord.StageId);

        _cityRounds.Activate(team, stage.City, stage.Difficulty, team.UnprocessedStageRecord.IsWin, false);

        _progress = team.ProcessRecordedStage();

        _matchTypeIcon.sprite = CircuitMarkerManager.Inst.CityIcon(stage.City);

        gameObject.SetActive(true);
        // The elite label is shown only for Elite difficulty.
        _completionBannerEliteText.gameObject.SetActive(stage.Difficulty == DifficultyEnum.Elite);

        _completionBannerOriginalPos = _completionBannerOriginalPos ?? _completionBanner.anchoredPosition;
        _completionBanner.anchoredPosition = _completionBannerOriginalPos.Value + new Vector2(0f, 400f);
        _completionBanner.DOAnchorPos(_completionBannerOriginalPos.Value, 0.2f).SetEase(Ease.OutQuad).SetDelay(0.75f)
            .AddTo(_tweens);

        _winTextAnchorXOriginal = _winTextAnchorXOriginal ?? _completionBannerText.anchoredPosition.x;
        _completionBannerText.AnchorX(600f);
        _completionBannerText.DOAnchorPosX(_winTextAnchorXOriginal.Value, 0.5f).SetEase(Ease.OutElastic, 20f, 6f).SetDelay(1.5f)
            .AddTo(_tweens);

        _cityText.text = stage.City.Name;
        _cityText.color = stage.Color1 * 1.4f;

        _fader.color = _fader.color.A(0f);
        _fader.DOFade(_faderOriginalAlpha, 1f).AddTo(_tweens);

        _opponentLogo.color = stage.Color1;
        _opponentLogo.rectTransform.AnchorX(-800f);
        _opponentLogo.rectTransform.DOAnchorPosX(_opponentLogoOriginalX + 400f, 0.3f).SetEase(Ease.OutSine).AddTo(_tweens);
        _opponentLogo.rectTransform.DOAnchorPosX(_opponentLogoOriginalX, 0.3f).SetEase(Ease.InSine).SetDelay(0.3f).AddTo(_tweens);
        _opponentLogo.rectTransform.DOLocalRotateZ(720f, 1.4f).SetEase(Ease.OutQuart).AddTo(_tweens);

        bool anyRewards = false;
        int rewardIconIndex = 0;
        // Every unit of quantity gets its own icon with a count of 1, so an item with quantity 3
        // takes three icons. The punch delays are staggered by 0.7s starting at 1.5s, so icons 0,
        // 1 and 2 punch at 1.5, 2.2 and 2.9s.
        foreach (var itemAndQuantity in _progress.NewInventory.Items)
        {
            for (var i = 0; i < itemAndQuantity.Quantity; i++)
            {
                anyRewards = true;
                _rewardIcons[rewardIconIndex].gameObject.SetActive(true);
                _rewardIcons[rewardIconIndex].Set(itemAndQuantity.Item, 1);
                _rewardIcons[rewardIconIndex].transform.DOPunchScale(Vector3.one * 1.1f, 1f, 3, 1f).SetDelay(rewardIconIndex * 0.7f + 1.5f).AddTo(_tweens);
                rewardIconIndex++;
            }
        }
        // Icons after the last reward are hidden so items from an earlier win don't stay visible.
        for (; rewardIconIndex < _rewardIcons.Length; rewardIconIndex++)
        {
            _rewardIcons[rewardIconIndex].gameObject.SetActive(false);
        }

        // The rewards section is shown only if at least one unit was placed.
        _rewardsSection.gameObject.SetActive(anyRewards);
    }

    public void DeactivateScreen()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Visits every slot of the formation. A slot with no player gets Set(null), which hides its
    /// icon.
    /// </summary>
    private void showFormation(UiFormation formation)
    {
        for (int i = 0; i < FormationManager.NumPlayers(formation.Formation); i++)
        {
            var icon = _formationSingleback_7.IconForPosition<UiStageVictoryPlayerIcon>(i);
            var position = FormationManager.Position(formation.Formation, i).abbreviation;
            if (TeamManager.Selected.HasPlayer(formation.Formation, i))
            {
                var player = TeamManager.Selected.Player(formation.Formation, i);
                icon.Set(player, position);
            }
            else
            {
                icon.Set(null, position);
            }
        }
    }
}
