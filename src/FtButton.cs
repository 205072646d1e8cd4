using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The game's button. Instead of tinting one target graphic, it tints every graphic under it from
/// their saved colours: greyed (colors.disabledColor) while not interactable, and flashed to
/// colors.pressedColor on a click. Each change fades over TransitionDuration seconds, on unscaled
/// time so buttons still answer on the pause screen.
/// </summary>
public class FtButton : Button {
  [SerializeField] private float _transitionDuration = 0.1f;

  private Graphic[] _graphics;
  private Color[] _savedColors;
  private bool? _shownInteractable;
  private Tween _colorTween;

  public RectTransform rectTransform { get { return transform as RectTransform; } }

  /// <summary>
  /// False when there is no graphic under the button to animate (FontFixer reports those).
  /// </summary>
  public bool HasAnimation { get { return GetComponentsInChildren<Graphic>(true).Length > 0; } }

  /// <summary>
  /// Seconds a colour change takes, e.g. StageMarker's 2 s unlock.
  /// </summary>
  public float TransitionDuration {
    get { return _transitionDuration; }
    set { _transitionDuration = value; }
  }

  /// <summary>
  /// Takes the graphics' current colours as their normal look; call it after restyling them, or
  /// the press and disabled tints would bring the old colours back. Saved on first use otherwise.
  /// </summary>
  public void SaveColors() {
    if (_colorTween != null) _colorTween.Kill();
    _graphics = GetComponentsInChildren<Graphic>(true);
    _savedColors = _graphics.Select(g => g.color).ToArray();
  }

  private void Update() {
    // Follows interactable as it changes; the first look is set at once.
    bool on = IsInteractable();
    if (_shownInteractable == on) return;
    TintTo(on ? Color.white : colors.disabledColor, _shownInteractable == null ? 0 : TransitionDuration);
    _shownInteractable = on;
  }

  public override void OnPointerClick(PointerEventData eventData) {
    bool pressed = IsActive() && IsInteractable();
    base.OnPointerClick(eventData);
    if (!pressed) return;
    TintTo(colors.pressedColor, 0);
    TintTo(Color.white, TransitionDuration);
  }

  private void TintTo(Color tint, float duration) {
    if (_graphics == null) SaveColors();
    if (_colorTween != null) _colorTween.Kill();
    var graphics = _graphics;
    var to = _savedColors.Select(c => c * tint).ToArray();
    var from = graphics.Select(g => g != null ? g.color : Color.clear).ToArray();
    System.Action<float> apply = t => {
      for (int i = 0; i < graphics.Length; i++) {
        if (graphics[i] != null) graphics[i].color = Color.Lerp(from[i], to[i], t);
      }
    };
    if (duration <= 0) {
      apply(1);
      return;
    }
    _colorTween = DOTween.To(() => 0f, t => apply(t), 1f, duration).SetUpdate(true).SetTarget(this);
  }
}
