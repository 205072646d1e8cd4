/*
 * Input dialog. Activate fills the description, save text, placeholder, starting value and length
 * limit. It returns a stream that emits the typed text on save or null on cancel, sliding the
 * screen out each time. Empty text disables both save and back, and back closes the screen without
 * emitting.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UiInputBox : UiScreen {

    [SerializeField] Text _placeholderText;
    [SerializeField] FtButton _saveButton;
    [SerializeField] Text _saveButtonText;
    [SerializeField] FtButton _cancelButton;
    [SerializeField] Text _cancelButtonText;
    [SerializeField] Text _description;
    [SerializeField] InputField _inputField;
    [SerializeField] FtButton _back;

    private void Start() { 

        _inputField.OnValueChangedAsObservable().Subscribe(inputValue => {
            // Only the empty string blocks saving, so whitespace-only text still enables it.
            var isTextValid = (inputValue != string.Empty);
            _saveButton.interactable = isTextValid;
            _back.interactable = isTextValid;
        }).AddTo(this);

        _back.OnClickAsObservable().Subscribe(_ => {
            DeactivateScreen(TransitionOut.ToRight);
        }).AddTo(this);
    }

    public IObservable<string> Activate(string description, string saveText, string placeholder, string value, int maxLength, bool allowCancel = true) {    
        ActivateScreen(TransitionIn.FromRight);
        TransitionInFromRight();
        _description.text = description;
        _saveButtonText.text = saveText;
        _inputField.text = value;

        _cancelButton.gameObject.SetActive(allowCancel);
        _back.gameObject.SetActive(allowCancel);

        _placeholderText.text = placeholder;
        _inputField.characterLimit = maxLength;

        // Save maps to true and cancel to false so that one Do step handles both. Save slides the
        // screen out to the left and cancel to the right.
        return _saveButton.OnClickAsObservable().Select(_ => true)
            .Merge(_cancelButton.OnClickAsObservable().Select(_ => false))
            .Do(isSave => {
                DeactivateScreen(TransitionOut.ToRight);
                if (isSave) {
                    TransitionOutToLeft();
                } else {
                    TransitionOutToRight();
                }
            })
            .Select(isSave => isSave ? _inputField.text : null);
    }
}
