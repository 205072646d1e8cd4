/*
 * Swaps between a selected and an unselected image for one dot, giving the selected image a brief
 * scale punch when it turns on.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UiCircuitDot : MonoBehaviour {
	[SerializeField] private Image _selected;
	[SerializeField] private Image _unselected;

	public void SetSelected(bool isSelected) {
		_selected.gameObject.SetActive(isSelected);
		_unselected.gameObject.SetActive(!isSelected);

		// Completing earlier tweens first stops repeated calls from stacking punches on a partly
		// scaled image.
		_selected.transform.DOComplete();
		if (isSelected) {
			_selected.transform.DOPunchScale(Vector3.one * 0.3f, 0.3f, 2);
		}
	}
}
