/*
 * Shows a purchase option's store price, bundle size and optional savings, and turns on its chosen
 * background.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class UiPurchaseButton : MonoBehaviour
{
    [SerializeField] Text _costText;
    [SerializeField] Text _goldAmountText;
    [SerializeField] Text _savingsText;
    [SerializeField] Product _product;
    [SerializeField] RectTransform _background;
    [SerializeField] RectTransform _backgroundContainer;

    public Product Product => _product;

    public void Refresh(ProductDetails details)
    {
        // Only the container child that equals _background stays active, together with its
        // descendants, inactive ones included. Every other background and its descendants are
        // hidden.
        foreach (var bg in _backgroundContainer.GetChildren<RectTransform>())
        {
            bg.gameObject.SetActive(bg == _background);

            foreach (var child in bg.GetComponentsInChildrenIncludingInactive<RectTransform>())
                child.gameObject.SetActive(bg == _background);
        }

        // "{0:C}" formats the cost as currency for the current culture.
        _costText.text  = string.Format("{0:C}", details.AppStoreDetails.Cost);
        _goldAmountText.text = details.BundleSize.ToString();
        // The savings label shows only when the store reports a non-empty savings value.
        _savingsText.gameObject.SetActive(!string.IsNullOrEmpty
                                          (details.AppStoreDetails.Savings));
        _savingsText.text = "SAVE " + details.AppStoreDetails.Savings;
    }
}
