/*
 * Activating shows the circuit's name and punches the trophy after 0.7 seconds, returning
 * _onDeactivate. The close button's left transition is passed to that same subject through
 * ObserveCompletion.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;

public class UiCircuitCompleteScreen : UiScreen {
	[SerializeField]
	private FtButton _closeButton;

	[SerializeField]
	private Text _circuitName;

	[SerializeField]
	private Image _trophy;

	/// <summary>
	/// Created once per instance, so every activation returns the same subject.
	/// </summary>
	private Subject<Unit> _onDeactivate = new Subject<Unit>();

	public void Start () {
		_closeButton.OnClickAsObservable().Subscribe(_=>{
			DeactivateScreen(TransitionOut.ToLeft).ObserveCompletion(_onDeactivate);
		}).AddTo(this);
	}

	public IObservable<Unit> ActivateScreen(Circuit circuit) {
		ActivateScreen (TransitionIn.FromRight);

		_circuitName.text = circuit.Name;

		_trophy.transform.DOPunchScale(Vector3.one * 0.6f,1f,4).SetDelay(.7f);
		return _onDeactivate;
	}
}
