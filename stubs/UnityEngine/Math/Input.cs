// Stand-in for UnityEngine's Input: there is no input device, so no touches, no mouse and no input (see README).

namespace UnityEngine
{
  public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

  public struct Touch
  {
    public int fingerId { get; set; }
    public Vector2 position { get; set; }
    public TouchPhase phase { get; set; }
  }

  public static class Input
  {
    public static int touchCount { get { return 0; } }
    public static Touch GetTouch(int index) { throw new System.IndexOutOfRangeException(); }

    public static bool mousePresent { get { return false; } }
    public static Vector3 mousePosition { get { return Vector3.zero; } }

    public static bool GetMouseButton(int button) { return false; }
    public static bool GetMouseButtonDown(int button) { return false; }
    public static bool GetMouseButtonUp(int button) { return false; }
  }
}
