/*
 * Down-and-distance marker placed beside the line of scrimmage, which Show fades and slides in and
 * Hide fades and slides out. Awake records the background's starting alpha so Show can restore it
 * after fading from zero.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class YardMarker : MonoBehaviour {

	public Text displayText;
	public Image background;
	public Image outline;
	
	private float _originalBackgroundAlpha;

	public YardMarker() {
	}
	
	public void Awake()
	{
		_originalBackgroundAlpha = background.color.a;	
	}

	public void Show()
	{
		var fadeTime = 0.3f;
		// Hide's tweens still running would deactivate the marker and fade it out again.
		transform.DOKill();
		background.DOKill();
		displayText.DOKill();
		outline.DOKill();
		gameObject.SetActive(true);
		// Rotated and placed at x = ±17.5 on the offense's side, using the current line of
		// scrimmage from Match.Inst.
		transform.RotationZ(Team.Offense.Direction > 0 ? 90 : 270);
		transform.position = new Vector2(Team.Offense.Direction*17.5f, Match.Inst.LineOfScrimmage);
		// From() makes the marker start 3 units behind the line, against the offense's direction,
		// and slide onto it.
		transform.DOLocalMoveY(Match.Inst.LineOfScrimmage - Team.Offense.Direction*3f, fadeTime).From().SetEase(Ease.OutSine);
		
		background.color = background.color.A(0);
		background.DOFade(_originalBackgroundAlpha, fadeTime).SetEase(Ease.Linear);
		
		displayText.color = displayText.color.A(0);
		displayText.DOFade(1, fadeTime).SetEase(Ease.Linear);
		
		outline.color = outline.color.A(0);
		outline.DOFade(1, fadeTime).SetEase(Ease.Linear);
		// Yards to go is rounded up, so 2.1 yards shows as 3 after the down string and the
		// ampersand.
		displayText.text = string.Format("{0} & {1}", Str.ForDown(Match.Inst.Down), Mathf.CeilToInt(Match.Inst.YardsToFirst));
	}

	public void Hide()
	{
		var fadeTime = 0.2f;
		// Slides 3 units ahead of the line and deactivates only when that move completes, at the
		// same 0.2 s as the fades.
		transform.DOLocalMoveY(Match.Inst.LineOfScrimmage + Team.Offense.Direction*3f, fadeTime).SetEase(Ease.InSine).OnComplete(() =>
		{
			gameObject.SetActive(false);
		});
		
		background.DOFade(0, fadeTime).SetEase(Ease.Linear);
		displayText.DOFade(0, fadeTime).SetEase(Ease.Linear);
		outline.DOFade(0, fadeTime).SetEase(Ease.Linear);
	}
	
}
