// Stand-in for UnityEngine's text layout enums that UI.Text uses (the engine is not rebuilt; see README).
namespace UnityEngine {
  public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
  public enum HorizontalWrapMode { Wrap, Overflow }
  public enum VerticalWrapMode { Truncate, Overflow }
}
