/*
 * Switches a circuit tab between locked and unlocked looks: when locked it shows the lock section
 * and left-aligns the name, and when unlocked it hides the section and right-aligns the name.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UiCircuitTab : MonoBehaviour {
    [SerializeField] Text _name;
    [SerializeField] RectTransform _lockSection;

    public void SetUnlocked(string name) {
        _lockSection.gameObject.SetActive(false);
        _name.text = name;
        _name.alignment = TextAnchor.MiddleRight;
    }

    public void SetLocked(string name) {
        _lockSection.gameObject.SetActive(true);
        _name.text = name;

        _name.alignment = TextAnchor.MiddleLeft;
    }
}
