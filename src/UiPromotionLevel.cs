/*
 * Shows one star per promotion level up to five. Level 3 shows stars 1 to 3, 0 or below hides all
 * of them, and anything above 5 shows all five.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiPromotionLevel : MonoBehaviour
{
    [SerializeField] Image _star1;
    [SerializeField] Image _star2;
    [SerializeField] Image _star3;
    [SerializeField] Image _star4;
    [SerializeField] Image _star5;

    public void Set(int level)
    {
        _star1.gameObject.SetActive(level >= 1);
        _star2.gameObject.SetActive(level >= 2);
        _star3.gameObject.SetActive(level >= 3);
        _star4.gameObject.SetActive(level >= 4);
        _star5.gameObject.SetActive(level >= 5);
    }
}
