// Stand-in for UnityEngine.UI's graphics (Graphic, Image, Text, Shadow, Outline): plain state, nothing drawn.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
  [RequireComponent(typeof(RectTransform))]
  public abstract class Graphic : UIBehaviour
  {
    private Color m_Color = Color.white;
    public virtual Color color { get { return m_Color; } set { m_Color = value; } }
    public RectTransform rectTransform { get { return transform as RectTransform; } }
  }

  public abstract class MaskableGraphic : Graphic { }

  public class Image : MaskableGraphic
  {
    private float m_FillAmount = 1f;
    public Sprite sprite { get; set; }
    public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Math.Max(0f, Math.Min(1f, value)); } }
  }

  public class Text : MaskableGraphic
  {
    private string m_Text = string.Empty;
    public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
    public Font font { get; set; }
    public int fontSize { get; set; } = 14;
    public TextAnchor alignment { get; set; }
    public HorizontalWrapMode horizontalOverflow { get; set; }
    public VerticalWrapMode verticalOverflow { get; set; }
  }

  /// <summary>
  /// Unity derives Shadow from BaseMeshEffect, which changes the drawn mesh; here it sits straight
  /// on UIBehaviour and changes nothing.
  /// </summary>
  public class Shadow : UIBehaviour
  {
    public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
    public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
  }

  public class Outline : Shadow { }
}
