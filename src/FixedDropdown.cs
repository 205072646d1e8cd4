using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Dropdown that forces its popup list onto the "ui" sorting layer after it opens.
/// </summary>
public class FixedDropdown : Dropdown
{
    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
        // Runs after the base call because the "Dropdown List" child only exists once the base
        // dropdown has created it.
        UpdateDropdownLayer();
    }

    public override void OnSubmit(BaseEventData eventData)
    {
        base.OnSubmit(eventData);
        UpdateDropdownLayer();
    }

    public void UpdateDropdownLayer()
    {
        Debug.Log("updating layer");
        Transform dropdownList = transform.FindChild("Dropdown List");
        // No list exists when the base call did not open one (a non-interactable dropdown).
        if (dropdownList != null)
            dropdownList.GetComponent<Canvas>().sortingLayerName = "ui";
    }
}
