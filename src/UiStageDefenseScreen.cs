/*
 * Shows the pre-match screen for one stage. It fills in the opponent, city, stamina cost, the
 * opponent's lineup and the possible loot, and plays an intro animation. It returns an observable
 * that yields exactly one result. The back button gives an empty result. The play button may first
 * go through the stamina overlay, then hides this screen and hands control to the offense screen.
 * This screen comes back when the offense screen answers, and a result is emitted only if a stage
 * was chosen there. Awake records the fader alpha and the logo x that the animations return to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UiStageDefenseScreen : UiScreen
{
    [SerializeField]
    UiFormation _formation34_7;
    [SerializeField]
    UiCityRounds _rounds;
    [SerializeField]
    FtButton _backButton;
    [SerializeField]
    Text _opponentText;
    [SerializeField]
    Text _cityText;
    [SerializeField]
    Image _fader;
    [SerializeField]
    Image _opponentLogo;
    [SerializeField]
    FtButton _playButton;
    [SerializeField]
    Text _staminaText;
    [SerializeField]
    UiOffenseScreen _stageOffenseScreen;
    [SerializeField]
    UiInventoryItem[] _rewardIcons;
    [SerializeField]
    Image _matchTypeIcon;
    [SerializeField]
    RectTransform _lootSection;
    [SerializeField]
    RectTransform _staminaSection;

    Stage _stage;
    TeamData _team;
    List<DG.Tweening.Tween> _tweens = new List<DG.Tweening.Tween>();
    /// <summary>
    /// The logo's resting x, captured in Awake; each entry tween overshoots it by 400 and then
    /// settles back onto it.
    /// </summary>
    float _opponentLogoOriginalX;
    UiFormation _activeFormation;
    [SerializeField]
    UiStaminaRequiredOverlay _staminaRequiredOverlay;

    /// <summary>
    /// The alpha the fader was authored with; every activation fades from 0 back up to this value.
    /// </summary>
    private float _faderOriginalAlpha;

    void Awake()
    {
        // ExecuteInEditMode makes Awake run in the editor as well, so the formation switch and the
        // capture of animation targets happen only in play mode.
        if (Application.isPlaying)
        {
            _activeFormation = _formation34_7;
            _formation34_7.gameObject.SetActive(true);
            _faderOriginalAlpha = _fader.color.a;
            _opponentLogoOriginalX = _opponentLogo.rectTransform.anchoredPosition.x;
        }
    }

    /// <summary>
    /// Calls the base deactivation with ToRight, then runs the exit tween for the requested side.
    /// The play flow passes true (left) and the back button passes false (right).
    /// </summary>
    public void DeactivateScreen(bool toLeft)
    {
        base.DeactivateScreen(TransitionOut.ToRight);
        if (toLeft)
        {
            base.TransitionOutToLeft();
        }
        else
        {
            base.TransitionOutToRight();
        }
    }

    /// <summary>
    /// Subscribing to the returned stream is what hooks up the back and play clicks. Take(1) ends
    /// it after the first back or launch result.
    /// </summary>
    public IObservable<UiStageDefeneseScreenResult> ActivateScreen(Stage stage, TeamData team, bool fromRight = true)
    {
        base.ActivateScreen(TransitionIn.FromRight);
        base.gameObject.SetActive(true);
        if (fromRight)
        {
            base.TransitionInFromRight();
        }
        else
        {
            base.TransitionInFromLeft();
        }

        _matchTypeIcon.sprite = CircuitMarkerManager.Inst.CityIcon(stage.City);
        _rounds.Activate(team, stage.City, stage.Difficulty, false, true);

        _team = team;
        _stage = stage;
        _opponentText.text = stage.TeamName;
        _cityText.text = stage.City.Name;
        // Multiplying a Color scales all four channels, so the city name is a brighter version of
        // the team color; RGB (0.5, 0.25, 0.1) becomes (0.7, 0.35, 0.14).
        _cityText.color = stage.Color1 * 1.4f;

        // The fade starts from fully transparent on every activation, whatever alpha the last run
        // left behind.
        _fader.color = _fader.color.A(0f);
        _fader.DOFade(_faderOriginalAlpha, 1f).AddTo(_tweens);

        _opponentLogo.color = stage.Color1;
        // The logo starts at x = -800. Over 0.3s it moves to the original x + 400, then after a
        // 0.3s delay it comes back to the original x, while spinning two full turns over 1.4s. For
        // an original x of 100 the path is -800 → 500 → 100.
        _opponentLogo.rectTransform.AnchorX(-800f);
        _opponentLogo.rectTransform.DOAnchorPosX(_opponentLogoOriginalX + 400f, 0.3f).SetEase(Ease.OutSine).AddTo(_tweens);
        _opponentLogo.rectTransform.DOAnchorPosX(_opponentLogoOriginalX, 0.3f).SetEase(Ease.InSine).SetDelay(0.3f).AddTo(_tweens);
        _opponentLogo.rectTransform.DOLocalRotateZ(720f, 1.4f).SetEase(Ease.OutQuart).AddTo(_tweens);

        // The cost text is always filled, but its section is shown only while the stamina feature
        // flag is on.
        _staminaSection.gameObject.SetActive(ABVariables.Inst.IsStaminaEnabled);
        _staminaText.text = stage.StaminaRequired.ToString();

        // Visits every slot of the active formation and hides slots where the stage has no
        // character, so icons from a previously shown stage don't stay visible.
        for (int i = 0; i < FormationManager.NumPlayers(_activeFormation.Formation); i++)
        {
            UiDefensePlayerIcon icon = _activeFormation.IconForPosition<UiDefensePlayerIcon>(i);

            if (stage.HasCharacterAtPosition(i))
            {
                icon.gameObject.SetActive(true);
                icon.Set(stage, stage.CharacterForPosition(i), FormationManager.Position(_activeFormation.Formation, i).abbreviation);
            }
            else
            {
                icon.gameObject.SetActive(false);
            }
        }

        // Which loot is listed depends on whether the team has already won this stage. More items
        // than icons throws instead of dropping extras. With 2 items and 4 icons, icons 0–1 are
        // shown, 2–3 are hidden, and the whole section is hidden when the list is empty.
        List<InventoryItem> loot = _stage.PossibleLoot(_team.HasWon(_stage)).ToList();
        if (loot.Count > _rewardIcons.Length)
        {
            throw new UnityException("too much loot for " + _stage.City.Name);
        }
        for (int i = 0; i < _rewardIcons.Length; i++)
        {
            if (i < loot.Count)
            {
                _rewardIcons[i].gameObject.SetActive(true);
                _rewardIcons[i].Set(loot[i], 1);
            }
            else
            {
                _rewardIcons[i].gameObject.SetActive(false);
            }
        }
        _lootSection.gameObject.SetActive(loot.Count > 0);

        // Each play click is checked against stamina only when the feature is on. Then the overlay
        // opens, and only a Purchase result lets the flow go on; any other result produces
        // nothing, so that click is dropped. With enough stamina the flow continues at once.
        var playTrigger = _playButton.OnClickAsObservable()
            .SelectMany(_ => {
                if (_stage.StaminaRequired > _team.Stamina && ABVariables.Inst.IsStaminaEnabled)
                {
                    return _staminaRequiredOverlay.ActivateScreen(_team, _stage.StaminaRequired)
                        .Where(result => result == StaminaRequiredResultEnum.Purchase)
                        .AsUnitObservable();
                }

                return Observable.Return(UniRx.Unit.Default);
            })
            .SelectMany(_ =>
            {
                // Slides this screen out to the left and opens the offense screen. When that
                // screen answers, this screen slides back in from the left. Only answers with a
                // LaunchStage go on to become a result.
                DeactivateScreen(true);
                return _stageOffenseScreen.ActivateScreen(team, stage);
            })
            .Do(_ => ActivateScreen(TransitionIn.FromLeft))
            .Where(offenseScreenResult => offenseScreenResult.LaunchStage != null)
            .Select(offenseScreenResult => new UiStageDefeneseScreenResult()
            {
                LaunchStage = offenseScreenResult.LaunchStage
            });

        // Back slides out to the right and emits a result with no LaunchStage. It is merged with
        // the play flow, and Take(1) lets whichever comes first end the stream.
        return _backButton.OnClickAsObservable()
            .Do(_ => DeactivateScreen(false))
            .Select(_ => new UiStageDefeneseScreenResult())
            .Merge(playTrigger)
            .Take(1);
    }

    /// <summary>
    /// The star fades in at once, but its scale-in (0 → 1 over 0.2s) and its two spins over 1.2s
    /// wait for the delay. A punch then follows at delay + 0.5s.
    /// </summary>
    void DoStarAnimation(Image star, float delay)
    {
        star.gameObject.SetActive(true);
        star.color = star.color.A(0f);
        star.DOFade(1f, 0.5f);
        star.rectTransform.localScale = Vector3.zero;
        star.rectTransform.DOScale(Vector3.one, 0.2f).SetEase(Ease.Linear).SetDelay(delay)
            .AddTo(_tweens);
        star.rectTransform.DOPunchScale(Vector2.one * 2f, 1f, 0, 1f).SetDelay(delay + 0.5f)
            .AddTo(_tweens);
        star.rectTransform.DOLocalRotateZ(720f, 1.2f).SetEase(Ease.OutSine).SetDelay(delay)
            .AddTo(_tweens);
    }
}
