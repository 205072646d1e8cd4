/*
 * Collects a team name and returns it when the player confirms. Start hides the go label and
 * button while the trimmed input is empty and puts the trimmed name into the button text. Activate
 * shows the screen and emits the trimmed name on each button click.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UiNameTeamScreen : UiScreen
{
    [SerializeField]
    private InputField _teamNameInput;
    [SerializeField]
    private FtButton _button;
    [SerializeField]
    private Text _goText;
    [SerializeField]
    private Text _buttonText;

    void Start()
    {
        _teamNameInput.OnValueChangedAsObservable().Subscribe(inputValue =>
        {
            // Whitespace-only input counts as empty. "  " hides the button, while " Bears " shows
            // "Go Bears!".
            var isButtonVisible = inputValue.Trim() != string.Empty;
            _goText.gameObject.SetActive(isButtonVisible);
            _button.gameObject.SetActive(isButtonVisible);
            _buttonText.gameObject.SetActive(isButtonVisible);
            _buttonText.text = "Go " + inputValue.Trim() + "!";
        })
        .AddTo(this);

        _teamNameInput.text = string.Empty;
    }

    public IObservable<string> Activate()
    {
        ActivateScreen(TransitionIn.FromRight);
        TransitionInFromRight();

        // Each click transitions the screen out and emits the name, trimmed again at click time.
        return _button.OnClickAsObservable()
             .Do(_ =>
                 {
                     DeactivateScreen(TransitionOut.ToRight);
                     TransitionOutToLeft();
                 })
             .Select(_ => _teamNameInput.text.Trim());
    }
}
