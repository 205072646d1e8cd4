/*
 * Each activation restarts a check mark at the given position, raises it 25 units while fading it
 * out over one second, hides it at the end and plays its sound.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.DeExtensions;

public class UiCheck : MonoBehaviour {
	[SerializeField]
	private AudioClip _checkSound;

	[SerializeField]
	private Image _image;

	private RectTransform _rectTransform;

	private RectTransform RectTransform {get { return _rectTransform ?? (_rectTransform = GetComponent<RectTransform>());}}

	public void Activate(Vector2 startPos){
		gameObject.SetActive(true);
		RectTransform.DOComplete();
		RectTransform.transform.position = startPos;

		// SetUpdate(true) runs these tweens on unscaled time, so they play even when the game's
		// time scale is zero.
		RectTransform.DOMoveY(RectTransform.transform.position.y + 25f,1.0f).SetUpdate(true);

		_image.DOComplete();
		_image.color = _image.color.A(1f);
		_image.DOColor(_image.color.A(0f),1f)
			.SetUpdate(true)
			.OnComplete(()=>{
				gameObject.SetActive(false);
			});

		_checkSound.PlaySound();
	}
}
