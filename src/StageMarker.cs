/*
 * Drives one city's map marker with DOTween: background color, button state, star row, and the
 * pulse, check and scale animations. The city is looked up from the GameObject's name and cached.
 * The marker also runs in edit mode, where Update refreshes only the background color. Show
 * compares the earlier star count with the team's current progress to choose a fade-in, a
 * completion celebration or a plain state update, then animates newly earned stars one after
 * another.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(Billboard))]
public class StageMarker : MonoBehaviour
{
  [SerializeField] private List<Image> _stars;
  [SerializeField] private Image _background;
  [SerializeField] private Image _icon;
  [SerializeField] private SpriteRenderer _checkPrefab;
  [SerializeField] private Image _buttonFader;
  [SerializeField] private Image _completeFader;

  private float _startPosY;
  private RectTransform _rectTransform;
  private City _city;

  private void FlushCity() { _city = null; }

  public City City
  {
    get
    {
      if (_city == null)
      {
        // The GameObject name must exactly match a CityEnum member, or Enum.Parse throws.
        _city = StageManager.Inst.GetCity(
          (CityEnum)Enum.Parse(typeof(CityEnum), gameObject.name));
      }

      return _city;
    }
  }

  public RectTransform RectTransform
  {
    get
    {
      if (_rectTransform == null) _rectTransform = GetComponent<RectTransform>();

      return _rectTransform;
    }
  }

  public IObservable<City> OnCityClicked
  {
    get
    {
      // Each read builds a new observable over this object's FtButton clicks that yields the City
      // on each click.
      return GetComponent<FtButton>()
        .OnClickAsObservable()
        .Select(_ => City);
    }
  }

  public void Hide() { gameObject.SetActive(false); }

  public Sprite Icon { get { return _icon.sprite; } }

  /// <summary>
  /// The resting height is read before any tween moves the marker; the position properties and
  /// DoPulse work from it.
  /// </summary>
  private void Awake() { _startPosY = transform.localPosition.y; }

  private void Update()
  {
    if (!Application.isPlaying)
    {
      // In the editor the cache is dropped every frame, so renaming the object retargets the
      // marker, and the color follows the city's last Normal stage.
      FlushCity();

      _background.color =
        City.LastStage(DifficultyEnum.Normal).Color1;
    }
  }

  public Vector3 LandingPosition
  {
    get
    {
      // Both positions add 1.5 down and 1 on z. In play mode the local position is passed to Y
      // with the resting height from Awake instead of being used as is.
      return (Application.isPlaying
               ? transform.localPosition.Y(_startPosY)
               : transform.localPosition)
             + new Vector3(0f, -1.5f, 1);
    }
  }

  public Vector3 DepartingPosition
  {
    get
    {
      return (Application.isPlaying
               ? transform.localPosition.Y(_startPosY)
               : transform.localPosition)
             + new Vector3(0f, -1.5f, 1);
    }
  }

  public void Show(TeamData team,
                   DifficultyEnum difficulty,
                   float delay,
                   bool fadeIn,
                   Camera billboardCamera)
  {
    Show(team,
         difficulty,
         team.StagesPassed(City, difficulty),
         delay,
         fadeIn,
         billboardCamera);
  }

  private void SetButtonState(StageButtonState state,
                              float transitionDuration)
  {
    var button = GetComponent<FtButton>();
    button.TransitionDuration = transitionDuration;

    // Only a playable marker accepts clicks and only a locked one shows the fader; the completion
    // fader fades out in every state.
    button.interactable = state == StageButtonState.Playable;
    _buttonFader.gameObject.SetActive(state == StageButtonState.Locked);

    _completeFader.DOFade(0, transitionDuration);
  }

  public void DoPulse()
  {
    // Finishing running tweens first keeps an earlier pulse or punch from fighting the new loops,
    // which run until Show kills them.
    RectTransform.DOCompleteWithCallbacks();
    RectTransform.localScale = BaseScale * 2f;

    RectTransform.DOScale(BaseScale * 2.2f, 0.6f)
                 .SetEase(Ease.InOutSine)
                 .SetLoops(-1, LoopType.Yoyo);

    RectTransform.DOAnchorPosY(_startPosY + 1.0f, 0.6f, false)
                 .SetEase(Ease.OutCubic)
                 .SetLoops(-1, LoopType.Yoyo);
  }

  /// <summary>
  /// Grows with the region's camera distance: a distance of 70 gives a uniform scale of 1.5.
  /// </summary>
  private Vector3 BaseScale
  {
    get
    {
      return Vector3.one +
             Vector3.one
             * CircuitMarkerManager.Inst.RegionCameraDistance(
                 City.Circuit.StateRegion)
             / 140f;
    }
  }

  public void Show(TeamData team,
                   DifficultyEnum difficulty,
                   int prevStars,
                   float delay,
                   bool fadeIn,
                   Camera billboardCamera)
  {
    gameObject.SetActive(true);

    _background.color = team.ActiveCityStage(City, difficulty).Color1;

    // Stops every tween on the marker and resets its scale so a repeated Show starts from the base
    // size.
    RectTransform.DOKill(false);
    RectTransform.localScale = BaseScale;

    if (team.IsNextCity(City, difficulty)) DoPulse();

    var state = team.IsPlayable(City, difficulty)
                  ? StageButtonState.Playable
                  : StageButtonState.Locked;

    // Newly completed means the earlier star count was below the city's stage count and the team
    // now has the city complete.
    var newlyCompleted = prevStars < City.NumStages(difficulty)
                && team.IsComplete(City, difficulty);

    if (fadeIn)
    {
      // A fade-in starts locked; a non-locked marker gets its punch after the delay and switches
      // to its real state when that punch begins.
      SetButtonState(StageButtonState.Locked, 0.5f);

      if (state != StageButtonState.Locked)
      {
        RectTransform.DOPunchScale(Vector3.one * 0.4f, 0.4f, 0, 1.0f)
                     .SetDelay(delay)
                     .OnStart(() => SetButtonState(state, 0.5f));
      }
    }
    else if (newlyCompleted)
    {
      SetButtonState(state, 2);

      DrawCheckAscending(_checkPrefab,
                         new Vector3(0f, -1.5f, 0),
                         delay,
                         billboardCamera);

      // Two yoyo loops grow to 3.2 times the base scale and come back over 1.2 s.
      RectTransform.DOScale(BaseScale * 3.2f, 0.6f)
                   .SetEase(Ease.InOutSine)
                   .SetLoops(2, LoopType.Yoyo);
    }
    else SetButtonState(state, 0.5f);

    var sOffset = 0;
    for (var i = 0; i < _stars.Count; i++)
    {
      var star = _stars[i];
      // Finishing each star's earlier tweens stops leftovers from a previous Show from overwriting
      // this pass.
      star.DOCompleteWithCallbacks();
      star.transform.DOCompleteWithCallbacks();

      if (i < prevStars)
      {
        star.gameObject.SetActive(true);

        if (fadeIn)
        {
          star.color = star.color.A(0f);
          star.DOFade(1f, 0.4f).SetDelay(delay + 0.6f);
        }
      }
      else if (i < team.NumStagesComplete(City, difficulty))
      {
        star.gameObject.SetActive(true);
        star.color = star.color.A(0f);

        // New stars are staggered by 0.3 s: with two new stars and a delay of 1, they start at 1.0
        // s and 1.3 s.
        var sDelay = (sOffset * 0.3f) + delay;
        star.DOFade(1f, 0.5f).SetDelay(sDelay);

        star.rectTransform.localScale = Vector3.zero;

        star.rectTransform.DOScale(Vector3.one, 0.2f)
            .SetDelay(sDelay)
            .SetEase(Ease.Linear);

        // The punch waits for the 0.2 s grow-in to finish.
        star.rectTransform.DOPunchScale(new Vector2(1.5f, 1.5f), 0.5f, 0, 1f)
            .SetDelay(sDelay + 0.2f);

        star.rectTransform.DOLocalRotateZ(360, 0.7f)
            .SetDelay(sDelay)
            .SetEase(Ease.OutSine);

        sOffset++;
      }
      else star.gameObject.SetActive(false);
    }

    GetComponent<Billboard>().billBoardCamera = billboardCamera;
  }

  private void DrawCheckAscending(SpriteRenderer checkPrefab,
                                  Vector3 startPos,
                                  float delay,
                                  Camera billboardCamera)
  {
    // The check spawns 0.3 right and 0.5 up from startPos, then rises 4 units over one second.
    var endPos = startPos + new Vector3(0.3f, 0.5f, 0);
    var duration = 1.0f;

    var check = this.InstantiateT(checkPrefab,
                                  transform,
                                  endPos,
                                  0f,
                                  -1);

    check.transform
         .DOLocalMove(endPos + new Vector3(0f, 4f, 0f),
                      duration)
         .SetDelay(delay)
         .SetEase(Ease.OutExpo);

    check.GetComponent<Billboard>().billBoardCamera = billboardCamera;

    // The check starts invisible, shows during the delay, and fades out over 0.3s once its 1s rise
    // ends, then is destroyed.
    check.SetAlphaInChildren(0.0f);
    check.DOFadeWithChildren(1.0f,
                             delay: delay,
                             duration: 0.1f);

    check.DOFadeWithChildrenThenDestroy(0.0f,
                                        delay: delay + duration,
                                        duration: 0.3f);
  }
}
