/*
 * Opens a player detail screen by growing the player figure from its spot on the team screen into
 * place, while the details panel slides in from the right and the back button slides in from the
 * left. It also fills in the name, position, experience, promotion and team colors. The returned
 * observable emits once: either when the gear panel reports a result carrying a launch stage, or
 * when back is pressed, which gives an empty result. That first value plays the reverse animation,
 * hides the screen and ends the subscriptions held in _disposable.
 */
using System;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UiPlayerScreen : MonoBehaviour
{
    [SerializeField] RectTransform _details;
    [SerializeField] Text _positionText;
    [SerializeField] Text _nameText;
    [SerializeField] Text _expLevel;
    [SerializeField] FtButton _backButton;
    [SerializeField] Player _playerObj;
    [SerializeField] UiExpBar _expBar;
    /// <summary>
    /// Nullable so the layout is captured only on the first Activate; capturing again on later
    /// calls could read positions left part-way through a tween.
    /// </summary>
    Vector2? _playerOriginalAnchorPosition;
    Vector2? _playerOriginalSize;
    [SerializeField] RectTransform _player;
    [SerializeField] UiPlayerTabs _playerTabs;
    [SerializeField] UiPlayerGear _playerGear;
    [SerializeField] UiPlayerStats _playerStats;
    [SerializeField] UiPlayerGearItemDialog _playerGearDetails;
    [SerializeField] Text _playerPromotionLevel;
    [SerializeField] Image _playerPortrait;
    [SerializeField] UiCheck _check;
    /// <summary>
    /// Cached once, like the player's layout, and used as the back button's slide-in target.
    /// </summary>
    float? _backButtonOriginalX;

    CompositeDisposable _disposable;

    public IObservable<PlayerScreenResult> Activate(Vector2 playerLocationOnTeamScreen,
                                                    Vector2 playerSizeOnTeamScreen,
                                                    PlayerData p)
    {
        _check.gameObject.SetActive(false);
        gameObject.SetActive(true);

        _disposable = _disposable.DisposeThenCreate(this);

        _playerGearDetails.gameObject.SetActive(false);

        _playerStats.Activate(p);

        // Subscribed before the TriggerClick below so the initial Gear selection reaches this
        // handler, which shows the gear panel and hides the stats panel.
        _playerTabs
           .OnSelectionChanged
           .Subscribe(tab =>
            {
                _playerGear.gameObject.SetActive(tab == PlayerTabsEnum.Gear);
                _playerStats.gameObject.SetActive(tab == PlayerTabsEnum.Stats);
            })
           .AddTo(_disposable);

        _playerTabs.TriggerClick(PlayerTabsEnum.Gear, false);

        _playerOriginalAnchorPosition = _playerOriginalAnchorPosition ?? _player.anchoredPosition;
        _playerOriginalSize           = _playerOriginalSize ?? _player.rect.size;

        _expLevel.text = p.ExpLevel.ToString();
        // The float cast keeps the fraction if both values are integers: 30 of 120 gives 0.25
        // rather than 0.
        _expBar.Set(p.ExpOnLevel / (float) p.ExpRequiredForLevel);

        // Pending tweens are killed, then the panel snaps one width to the right and slides back
        // to x 0 over half a second.
        _details.DOKill();
        _details.AnchorX(_details.rect.width);
        _details.DOAnchorPosX(0, 0.5f);

        _backButtonOriginalX = _backButtonOriginalX
                               ?? _backButton.rectTransform.anchoredPosition.x;

        _backButton.rectTransform.DOKill();
        // Starts one width to the left of x 0 and slides to the cached x.
        _backButton.rectTransform.AnchorX(-_backButton.rectTransform.rect.width);
        _backButton
           .rectTransform
           .DOAnchorPosX(_backButtonOriginalX.Value, 0.5f);

        _playerPortrait.sprite = p.Portrait;
        _positionText.text     = p.Category.PlayerCategoryAbbreviation();

        _nameText.text = p.Name;

        _playerObj.DisableCanvas();
        _playerObj.DisableCollisions();

        _player.gameObject.SetActive(true);
        _player.DOKill();
        _player.SetAlphaWithChildren(1);
        // Starts at team-screen scale: a 100-wide slot against a 400-wide original gives 0.25,
        // which tweens to 1.
        _player.localScale = Vector3.one * (playerSizeOnTeamScreen.x
                                          / _playerOriginalSize.Value.x);
        _player.DOScale(Vector3.one, 0.5f);
        // The world position is set to the team-screen spot, then the anchored position tweens
        // back to the cached layout.
        _player.position = playerLocationOnTeamScreen;

        _player.DOAnchorPos(_playerOriginalAnchorPosition.Value, 0.5f);

        // The three shader color slots take the selected team's three colors.
        _playerObj.TeamMaterial.SetColor("_GreenColor", TeamManager.Selected.Color1);
        _playerObj.TeamMaterial.SetColor("_RedColor", TeamManager.Selected.Color2);
        _playerObj.TeamMaterial.SetColor("_BlueColor", TeamManager.Selected.Color3);

        _playerPromotionLevel.text = p.PromotionLevel.PromotionLevelName();
        _playerPromotionLevel.color = p.PromotionLevel.PromotionLevelColor();

        // While the screen is open, a promotion shows the check at the label and rewrites the
        // label's text and color.
        p
           .OnPromitionLeveledUp
           .Subscribe(_ =>
                      {
                          _check.Activate(_playerPromotionLevel.transform.position);
                          _playerPromotionLevel.text = p.PromotionLevel.PromotionLevelName();
                          _playerPromotionLevel.color = p.PromotionLevel.PromotionLevelColor();
                      })
           .AddTo(_disposable);

        // Gear results keep their LaunchStage, and a back click yields an empty result.
        return _playerGear
              .Activate(p, TeamManager.Selected.Inventory)
              .Select(gearResult =>
                      {
                          return new PlayerScreenResult
                                 {
                                     LaunchStage = gearResult.LaunchStage
                                 };
                      })
              .Merge(_backButton.OnClickAsObservable()
                                .Select(_ => new PlayerScreenResult()))
              .Do(_ =>
                  {
                      // Tab and promotion subscriptions end first, so nothing updates the screen
                      // during the exit.
                      _disposable.Dispose();

                      // The opening tweens are killed so they don't compete with the reverse ones.
                      _player
                         .DOKill();

                      _player
                         .DOScale(Vector3.one * (playerSizeOnTeamScreen.x
                                              / _playerOriginalSize.Value.x),
                                  0.3f)
                         .OnComplete(() => _player.gameObject.SetActive(false));

                      // The whole screen is hidden when this 0.3 s move back ends.
                      _player
                         .DOMove(playerLocationOnTeamScreen, 0.3f)
                         .OnComplete(() => gameObject.SetActive(false));

                      _player
                         .DOFadeWithChildren(0, 0.2f);

                      _details
                         .DOKill();

                      // The panel slides 50 beyond its starting offset of one width.
                      _details
                         .DOAnchorPosX(_details.rect.width + 50f, 0.3f);

                      _backButton
                         .rectTransform
                         .DOKill();

                      _backButton
                         .rectTransform
                         .DOAnchorPosX(-_backButton.rectTransform.rect.xMax, 0.3f);

                      // Take(1) below passes only the first result, so this teardown runs once per
                      // Activate.
                      _playerGear.Deactivate();
                  })
              .Take(1);
    }
}
