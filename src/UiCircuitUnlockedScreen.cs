/*
 * Announces a newly unlocked circuit. Activation slides the screen in from the right, sets the
 * name, shows the elite label only for Elite difficulty and punches the name's scale. The close
 * button, wired in Start, slides the screen out to the left and signals the returned stream.
 */
using System;
using UniRx;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UiCircuitUnlockedScreen : UiScreen {
    [SerializeField] private FtButton _closeButton;
    [SerializeField] private Text _circuitName;
    [SerializeField] private RectTransform _eliteText;

    private Subject<Unit> _onDeactivate = new Subject<Unit>();

    public void Start() {
        _closeButton
            .OnClickAsObservable()
            .Subscribe(_ => DeactivateScreen(TransitionOut.ToLeft).ObserveCompletion(_onDeactivate))
            .AddTo(this);
    }

    /// <summary>
    /// Every activation returns the same subject, so a subscriber kept from an earlier activation
    /// also hears later closes.
    /// </summary>
    public IObservable<Unit> ActivateScreen(Circuit circuit, DifficultyEnum difficulty) {
        base.ActivateScreen(TransitionIn.FromRight);

        _circuitName.text = circuit.Name;
        _eliteText.gameObject.SetActive(difficulty == DifficultyEnum.Elite);

        _circuitName.transform.DOPunchScale(Vector3.one * 0.6f, 1, 4, 1).SetDelay(0.7f);
        return _onDeactivate;
    }
}
