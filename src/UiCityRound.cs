/*
 * Fills one round row of a city table. Text is dimmed to half brightness for rounds that are
 * neither complete nor current, and the star shows for complete or newly completed rounds. The
 * current row pulses, and a newly earned star gets an animated reveal.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UiCityRound : MonoBehaviour {
    [SerializeField] Text _round;
    [SerializeField] Text _teamName;
    [SerializeField] Image _star;

    public void Activate(string round, string team, bool isComplete, bool isCurrent, bool isNewlyCompleted) {
        var incomplete = !isComplete && !isCurrent;

        _round.color = ((incomplete ? 0.5f : 1f) * _round.color).A(1);
        _round.text = round;
        _teamName.text = team;
        _teamName.color = ((incomplete ? 0.5f : 1f) * _teamName.color).A(1);
        _star.gameObject.SetActive(isComplete || isNewlyCompleted);

        var rectTransform = this.GetComponent<RectTransform>();
        rectTransform.localScale = Vector3.one;
        // Resetting the scale and killing tweens first stops a pulse from an earlier call on this
        // row from continuing once the row is no longer current.
        rectTransform.DOKill(false);
        if (isCurrent) {
            rectTransform.localScale = Vector3.one * 1f;
            rectTransform.DOScale(1.05f, 0.3f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
        }

        if (isNewlyCompleted) {
            // force to hide star
            _star.rectTransform.localScale = Vector3.zero;
            _star.rectTransform.DOScale(Vector3.one, 0.7f).SetEase(Ease.Linear);
            _star.rectTransform.DOPunchScale(Vector2.one * 1.5f, 0.7f, 0).SetDelay(0.7f);
            _star.rectTransform.DOLocalRotateZ(360f, 1.4f).SetEase(Ease.OutSine);
        }
    }
}
