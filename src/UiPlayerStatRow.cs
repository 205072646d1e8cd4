/*
 * Fills one stat row: the label with a colon, the value to one decimal, and a boost such as "+2.5"
 * only when it is positive.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiPlayerStatRow : MonoBehaviour
{
    [SerializeField] Text _label;
    [SerializeField] Text _value;
    [SerializeField] Text _boost;


    public void Set(string label, float value, float boost)
    {
        _label.text      = label + ":";
        _value.text      = value.ToString("0.#");
        _boost.text = boost > 0f ? boost.ToString("+#.#") : string.Empty;
    }
}
