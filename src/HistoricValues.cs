using System.Collections.Generic;

/// <summary>
/// Keeps a short history of a value sampled every frame, so it can be read as it was at a past
/// time. Samples spaced duration / capacity apart are kept, plus the latest one, and the oldest
/// is dropped only once the next one is duration old, so lookups reach back duration seconds.
/// </summary>
public class HistoricValues<T> {
  private readonly float _duration;
  private readonly float _interval;
  private readonly List<KeyValuePair<float, T>> _samples = new List<KeyValuePair<float, T>>();

  public HistoricValues(int capacity, float duration) {
    _duration = duration;
    _interval = duration / capacity;
  }

  /// <summary>
  /// Records the value at a time no earlier than the previous record. The newest sample is
  /// overwritten until interval has passed since the one before it, so stored samples stay
  /// spaced while the newest value is always available.
  /// </summary>
  public void RecordValue(T value, float time) {
    var count = _samples.Count;
    if (count >= 2 && time - _samples[count - 2].Key < _interval) {
      _samples[count - 1] = new KeyValuePair<float, T>(time, value);
      return;
    }
    _samples.Add(new KeyValuePair<float, T>(time, value));
    while (_samples.Count > 2 && _samples[1].Key <= time - _duration) {
      _samples.RemoveAt(0);
    }
  }

  /// <summary>
  /// The value of the latest sample recorded at or before time; the oldest kept sample when time
  /// is older than all of them, and default(T) when nothing has been recorded.
  /// </summary>
  public T GetValue(float time) {
    if (_samples.Count == 0) {
      return default(T);
    }
    for (var i = _samples.Count - 1; i >= 0; i--) {
      if (_samples[i].Key <= time) {
        return _samples[i].Value;
      }
    }
    return _samples[0].Value;
  }
}
