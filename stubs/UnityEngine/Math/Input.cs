// Stand-in for UnityEngine's Input: no device; tests call SetTouches/SetMouse (a press or release shows for one frame; see README).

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
    static Touch[] _touches = new Touch[0];
    static bool _held, _pressed, _released;

    static Input()
    {
      EngineLoop.Resetting += () => { _touches = new Touch[0]; mousePresent = false; mousePosition = Vector3.zero; _held = _pressed = _released = false; };
      EngineLoop.RxTick += () => { _pressed = _released = false; };
    }

    public static int touchCount { get { return _touches.Length; } }
    public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }
    public static Touch GetTouch(int index) { return _touches[index]; }

    public static bool mousePresent { get; private set; }
    public static Vector3 mousePosition { get; private set; }

    public static bool GetMouseButton(int button) { return button == 0 && _held; }
    public static bool GetMouseButtonDown(int button) { return button == 0 && _pressed; }
    public static bool GetMouseButtonUp(int button) { return button == 0 && _released; }

    public static void SetTouches(params Touch[] touches) { _touches = touches ?? new Touch[0]; }

    public static void SetMouse(Vector3 pos, bool down)
    {
      mousePresent = true;
      mousePosition = pos;
      if (down && !_held) _pressed = true;
      if (!down && _held) _released = true;
      _held = down;
    }
  }
}
