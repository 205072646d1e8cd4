// Stand-in for UnityEngine.UI's controls (Selectable, Button, Toggle, Dropdown, InputField): state and events, clicked from code.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
  public struct ColorBlock
  {
    public Color normalColor, highlightedColor, pressedColor, disabledColor;
    public float colorMultiplier, fadeDuration;

    public static ColorBlock defaultColorBlock
    {
      get
      {
        return new ColorBlock {
          normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
          pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f), disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
          colorMultiplier = 1f, fadeDuration = 0.1f };
      }
    }
  }

  [RequireComponent(typeof(RectTransform))]
  public class Selectable : UIBehaviour
  {
    public bool interactable { get; set; } = true;
    public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;

    /// <summary>
    /// Unity also needs every enclosing CanvasGroup to allow interaction; in this stub only the
    /// flag counts.
    /// </summary>
    public virtual bool IsInteractable() { return interactable; }
  }

  public class Button : Selectable, IPointerClickHandler
  {
    public class ButtonClickedEvent : UnityEvent { }

    private ButtonClickedEvent m_OnClick;
    public ButtonClickedEvent onClick { get { return Own(ref m_OnClick); } }

    /// <summary>
    /// Unity presses only on a left-button click; this stub ignores eventData, so any click
    /// presses.
    /// </summary>
    public virtual void OnPointerClick(PointerEventData eventData) { Press(); }

    private void Press() { if (IsActive() && IsInteractable()) onClick.Invoke(); }
  }

  public class Toggle : Selectable
  {
    public class ToggleEvent : UnityEvent<bool> { }

    private bool m_IsOn;
    private ToggleEvent m_OnValueChanged;
    public ToggleEvent onValueChanged { get { return Own(ref m_OnValueChanged); } }

    public bool isOn
    {
      get { return m_IsOn; }
      set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
    }
  }

  public class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler
  {
    [System.Serializable]
    public class OptionData
    {
      public OptionData() { }
      public OptionData(string text) { this.text = text; }
      public string text { get; set; }
    }

    public class DropdownEvent : UnityEvent<int> { }

    private List<OptionData> m_Options = new List<OptionData>();
    private DropdownEvent m_OnValueChanged;
    public DropdownEvent onValueChanged { get { return Own(ref m_OnValueChanged); } }
    public List<OptionData> options { get { return m_Options; } set { m_Options = value ?? new List<OptionData>(); } }

    public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) Show(); }
    public virtual void OnSubmit(BaseEventData eventData) { if (IsActive() && IsInteractable()) Show(); }

    // Opens the popup: a "Dropdown List" child with its own Canvas, as the real one makes.
    public void Show()
    {
      // Unity's Show also returns when the dropdown is inactive or not interactable, and builds
      // one item per option from its template; this stub adds only the bare child.
      if (transform.Find("Dropdown List") != null) return;
      var list = new GameObject("Dropdown List");
      list.transform.SetParent(transform, false);
      list.AddComponent<Canvas>();
    }
  }

  public class InputField : Selectable
  {
    public class OnChangeEvent : UnityEvent<string> { }

    private string m_Text = string.Empty;
    private OnChangeEvent m_OnValueChanged;
    public OnChangeEvent onValueChanged { get { return Own(ref m_OnValueChanged); } }
    public int characterLimit { get; set; }

    public string text
    {
      get { return m_Text; }
      set
      {
        string v = value ?? string.Empty;
        if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
        if (v == m_Text) return;
        m_Text = v;
        onValueChanged.Invoke(v);
      }
    }
  }
}
