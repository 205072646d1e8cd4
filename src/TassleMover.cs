/*
 * Sets a starting tilt, then loops two additive yoyo rotations forever: a fast 0.7 s sway on this
 * object and a slow 5.1 s sway on its parent.
 */
using UnityEngine;
using DG.Tweening;


public class TassleMover : MonoBehaviour {
	// Use this for initialization
	void Start () {
		transform.localRotation = Mathq.QuaternionFromEuler(27.39096f, 34.3524f, 314f);
		transform.DOLocalRotate(new Vector3(15f, 4f, 100), 0.7f, RotateMode.LocalAxisAdd)
			.SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
		transform.parent.DOLocalRotate(new Vector3(5f, 90f, 20f), 5.1f, RotateMode.LocalAxisAdd)
			.SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
	}
}
