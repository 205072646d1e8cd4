/*
 * Fills one row listing where a gear item can be found. It shows the circuit and city names, the
 * city icon and background colour, and the elite labels for Elite stages. When the stage is
 * locked, it also shows a lock icon and disables the go button.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UiGearItemLocationEntry : MonoBehaviour {
    [SerializeField] private Text _cityName;
    [SerializeField] private Image _cityIcon;
    [SerializeField] private Text _eliteText;
    [SerializeField] private FtButton _goButton;
    [SerializeField] private Image _cityIconBackground;
    [SerializeField] private Image _lockIcon;
    [SerializeField] private Text _circuitText;
    [SerializeField] private Text _eliteHyphenText;

    public IObservable<Stage> Set(Stage stage, bool isUnlocked) {
        _circuitText.text = stage.City.Circuit.Name;

        _goButton.interactable = isUnlocked;
        _lockIcon.gameObject.SetActive(!isUnlocked);

        _eliteHyphenText.gameObject.SetActive(stage.Difficulty == DifficultyEnum.Elite);
        _eliteText.gameObject.SetActive(stage.Difficulty == DifficultyEnum.Elite);
        _cityName.text = stage.City.Name;
        _cityIcon.sprite = CircuitMarkerManager.Inst.CityIcon(stage.City);
        _cityIconBackground.color = stage.Color1;

        // Each click emits the stage passed to this call. A subscriber to a stream returned by an
        // earlier Set still receives clicks, but carrying that earlier stage.
        return _goButton.OnClickAsObservable().Select(_ => stage);
    }
}
