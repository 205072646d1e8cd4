/*
 * Sets a bar image's fill amount to the given fraction.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiExpBar : MonoBehaviour {

    [SerializeField] Image _progressBar;

    public void Set(float amount) {
        _progressBar.fillAmount = amount;
    }
}
