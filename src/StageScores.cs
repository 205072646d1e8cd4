/*
 * Shows a row of drive results for the player's team. Activate slides the panel down from above,
 * shows background slots for the given numbers of successes and failures, and hides every icon.
 * Each OnScoreChanged update reveals the icon for the newest drive. A success gets a spinning star
 * and a failure gets a fail icon, each picked by how many successes or failures have happened so
 * far.
 */
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class StageScores : MonoBehaviour {
  [SerializeField] private List<Image> _successIcons;
  [SerializeField] private List<Image> _successBackgrounds;
  [SerializeField] private List<Image> _failIcons;
  [SerializeField] private List<Image> _failBackgrounds;

  private float? _originalAnchorY;
  private Team _myTeam {
    get { return Team.Get(MatchLaunchParams.Inst.Stage.User1HomeAway); }
  }

  /// <summary>
  /// Captures the laid-out Y before parking the panel at 400, and Activate depends on this value to
  /// bring the panel back.
  /// </summary>
  private void Awake() {
    _originalAnchorY = GetComponent<RectTransform>().anchoredPosition.y;
    GetComponent<RectTransform>().AnchorY(400);
  }

  public void Activate(int numSuccesses, int numFailures) {
    gameObject.SetActive(true);
    foreach (Image i in _successIcons.Then(_failIcons)) i.gameObject.SetActive(false);
    // With numSuccesses 2 and three backgrounds, the first two are shown and the third is hidden.
    for (int i = 0; i < _successBackgrounds.Count; i++) _successBackgrounds[i].gameObject.SetActive(i < numSuccesses);
    for (int i = 0; i < _failBackgrounds.Count; i++) _failBackgrounds[i].gameObject.SetActive(i < numFailures);
    GetComponent<RectTransform>().DOAnchorPosY(_originalAnchorY.Value, 1).SetEase(Ease.InOutQuad);
  }

  private void AddStar(Image star) {
    star.gameObject.SetActive(true);
    star.color = star.color.A(0);
    star.DOFade(1, 0.5f);

    star.rectTransform.localScale = Vector3.zero;
    star.rectTransform.DOScale(Vector3.one, 0.5f).SetEase(Ease.Linear);
    star.rectTransform.DOPunchScale(Vector2.one*2, 2, 0).SetDelay(0.5f);
    // 720 degrees is two full turns over 2.8 seconds, which outlasts the 0.5-second scale-in plus
    // the 2-second punch.
    star.rectTransform.DOLocalRotateZ(4*180, 2.8f).SetEase(Ease.OutSine);
  }

  private void AddFailure(Image fail) {
    fail.gameObject.SetActive(true);
    fail.color = fail.color.A(0);
    fail.DOFade(1, 0.5f);

    fail.rectTransform.localScale = Vector3.zero;
    fail.rectTransform.DOScale(Vector3.one, 0.5f).SetEase(Ease.Linear);
    fail.rectTransform.DOPunchScale(Vector2.one*2, 1, 0).SetDelay(0.5f);
  }

  private void Start() {
    _myTeam.OnScoreChanged.Subscribe(drives => {
      // The list must be non-empty. For [true, false, true], the last drive succeeded and there
      // are 2 successes, so _successIcons[1] appears.
      if(drives[drives.Count-1])
        AddStar(_successIcons[drives.Count(d => d) - 1]);
      else
        AddFailure(_failIcons[drives.Count(d => !d) - 1]);
    }).AddTo(this);
  }
}
