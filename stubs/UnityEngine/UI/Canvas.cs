// Stand-in for Unity's Canvas, CanvasScaler and layout groups: plain state, no layout is computed.
using UnityEngine.EventSystems;

namespace UnityEngine
{
  [RequireComponent(typeof(RectTransform))]
  public sealed class Canvas : Behaviour
  {
    public string sortingLayerName { get; set; } = "Default";
    public Camera worldCamera { get; set; }
  }
}

namespace UnityEngine.UI
{
  [RequireComponent(typeof(Canvas))]
  public class CanvasScaler : UIBehaviour
  {
    public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
  }

  [RequireComponent(typeof(RectTransform))]
  public abstract class LayoutGroup : UIBehaviour { }

  public class GridLayoutGroup : LayoutGroup { }
}
