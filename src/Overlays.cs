/*
 * Gathers the in-match overlays in one component. On wake it hides both dialog templates and
 * activates the info-text manager. It spawns left- or right-side dialogs from those templates,
 * draws the rising check-mark effect with a sound, and forwards info-text show and hide calls to
 * the InfoTextManager.
 */
using DG.Tweening;
using UnityEngine;
using Unity.Linq;
using System.Collections.Generic;

public class Overlays : MonoBehaviour {
  [SerializeField] private Dialog _rightDialogTemplate;
  [SerializeField] private Dialog _leftDialogTemplate;
  [SerializeField] private InfoTextManager _infoTextManager;

  [SerializeField] private SpriteRenderer _checkTemplate;

  [SerializeField] private AudioClip _checkSound;

  public void Awake() {
    _rightDialogTemplate.gameObject.SetActive(false);
    _leftDialogTemplate.gameObject.SetActive(false);
    _infoTextManager.gameObject.SetActive(true);
  }

  public void DrawCheck(Vector2 pos) {
    _checkSound.PlaySound();
    DrawFieldSprite(_checkTemplate, pos);
  }

  /// <summary>
  /// Spawns three copies that rise 6, 7 and 8 units along the camera's up axis over 3 seconds with
  /// an OutExpo ease. Their alpha is 0.2, 0.4 and 1 and their sort order increases, so the opaque
  /// copy draws on top and leads while fainter copies trail. Each copy holds for 2.5 seconds, fades
  /// over 0.5 seconds and is then destroyed.
  /// </summary>
  private void DrawFieldSprite(SpriteRenderer template, Vector2 pos) {
    float duration = 0.5f;
    float delay = 2.5f;

    var sprite = this.InstantiateT(template, pos);
    sprite.transform.DOMove(sprite.transform.position + Camera.main.transform.up * 6,
        duration + delay).SetEase(Ease.OutExpo);
    sprite.SetAlphaInChildren(0.2f);
    sprite.sortingOrder = 1;
    sprite.DOFadeWithChildrenThenDestroy(0, duration, delay);

    // Adding up * 0 leaves the copy exactly at pos.
    sprite = this.InstantiateT(template, pos.ToVector3() + Camera.main.transform.up * 0);
    sprite.transform.DOMove(sprite.transform.position + Camera.main.transform.up * 7,
        duration + delay).SetEase(Ease.OutExpo);
    sprite.SetAlphaInChildren(0.4f);
    sprite.sortingOrder = 2;
    sprite.DOFadeWithChildrenThenDestroy(0, duration, delay);

    sprite = this.InstantiateT(template, pos.ToVector3() + Camera.main.transform.up * 0);
    sprite.transform.DOMove(sprite.transform.position + Camera.main.transform.up * 8,
        duration + delay).SetEase(Ease.OutExpo);
    sprite.SetAlphaInChildren(1f);
    sprite.sortingOrder = 3;
    sprite.DOFadeWithChildrenThenDestroy(0, duration, delay);
  }

  public Dialog FlyIn(string text, Vector3 worldPos, bool fromRight = false, bool moveIn = true) {
    Dialog dialog = gameObject.AddWithComponent(fromRight ? _rightDialogTemplate : _leftDialogTemplate);
    // The offset is +200 on x for right-side dialogs and -200 for left-side ones.
    Vector2 targetOffset = fromRight ? new Vector2(200, 0) : new Vector2(-200, 0);

    dialog.FlyIn(text, worldPos, targetOffset, moveIn);

    return dialog;
  }

  public Dialog FlyInThroughWaypoints(string text, List<Vector2> waypoints, bool fromRight = false,
      float initialDelay = 0f, int? maxLoops = null) {
    // Same template choice and offset as FlyIn; the waypoints, delay and loop limit go to the
    // dialog unchanged.
    Dialog dialog = gameObject.AddWithComponent(fromRight ? _rightDialogTemplate : _leftDialogTemplate);
    Vector2 targetOffset = fromRight ? new Vector2(200, 0) : new Vector2(-200, 0);

    dialog.FlyInThroughWaypoints(text, waypoints, targetOffset, initialDelay, maxLoops);
    return dialog;
  }

  /// <summary>
  /// With the default duration of 0, the text still stays about one second, because InfoTextManager
  /// waits duration + 1 before fading.
  /// </summary>
  public void ShowInfoText(string text, float duration = 0) {
    _infoTextManager.ShowText(text, duration);
  }

  /// <summary>
  /// Clears queued sequence entries and ends every row already shown.
  /// </summary>
  public void HideInfoText() {
    _infoTextManager.StopSequence();
  }
}
