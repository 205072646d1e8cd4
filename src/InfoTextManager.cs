/*
 * Shows stacked info-text rows cloned from a hidden template, with the newest row at the bottom
 * and older rows pushed upward. ShowSequence only queues entries with cumulative delays, and
 * Update counts those delays down each frame and hands each due entry to ShowText. Every shown row
 * fades out on its own timer and then removes itself from _currentItems and is destroyed.
 * StopSequence drops the queue and forces every row to finish at once.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class InfoTextManager : MonoBehaviour {
  [SerializeField] private RectTransform _infoTextTemplate;

  private List<RectTransform> _messages;

  private List<InfoTextEntry> _pending = new List<InfoTextEntry>();
  private List<RectTransform> _currentItems = new List<RectTransform>();

  public void Awake() {
    _infoTextTemplate.gameObject.SetActive(false);
  }

  public void ShowText(string text, float duration) {
    var newText = Instantiate(_infoTextTemplate);
    newText.gameObject.SetActive(true);
    newText.GetComponentInChildren<Text>().text = Str.FormatAddColors(text);
    newText.SetParent(transform, false);

    newText.AnchorX(0);
    // Starts the new row one row height plus 80 above its slot, so it slides down into place.
    newText.AnchorY(newText.rect.height + 80);

    // The fade starts duration + 1 seconds after the row appears and ignores time scale.
    newText.DOFadeWithChildren(0, 0.5f).SetDelay(duration + 1).SetUpdate(true)
      .OnComplete(() => {
        _currentItems.Remove(newText);
        Destroy(newText.gameObject);
      });

    _currentItems.Insert(0, newText);

    float height = 0;
    // Layout tweens target this manager, so killing them keeps rows from running two competing Y
    // animations.
    this.DOKill();
    // Index 0 goes to Y 0. If that row is 40 tall, the next row goes to 40, and the one after it
    // to 40 plus its own height.
    foreach (RectTransform i in _currentItems) {
      i.DOAnchorPosY(height, 1).SetEase(Ease.OutCubic).SetTarget(this);
      height += i.rect.height;
    }
  }

  public void ShowSequence(List<InfoTextEntry> entries) {
    float delay = 0;
    for (int i = 0; i < entries.Count; i++) {
      InfoTextEntry entry = entries[i];
      // Entry delays of 1, 2 and 0.5 are queued at 1, 3 and 3.5 seconds.
      delay += entry.Delay;
      _pending.Add(new InfoTextEntry {
        Text = entry.Text,
        Duration = entry.Duration,
        Delay = delay
      });
    }
  }

  public void StopSequence() {
    _pending.Clear();
    while (_currentItems.Count > 0) _currentItems[0].DOCompleteWithCallbacks();
    _currentItems.Clear();
  }

  public void Update() {
    int i = 0;
    while (i < _pending.Count) {
      InfoTextEntry entry = _pending[i];
      entry.Delay -= Time.deltaTime;
      // i advances only when nothing was removed, because RemoveAt shifts the next entry into slot
      // i.
      if (entry.Delay < 0) {
        ShowText(entry.Text, entry.Duration);
        _pending.RemoveAt(i);
      } else {
        i++;
      }
    }
  }
}
