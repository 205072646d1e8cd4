/*
 * Drives a landing-zone marker whose decoy sprites converge on the centre as Progress rises.
 * SetArea places the marker and resets Progress, Update spins the marker and lays the decoys out
 * each frame, and BallLanded grows and fades them out. Progress is only read here, so callers must
 * advance it.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class LandingZone : MonoBehaviour {
  Vector2 _direction;
  float _effectDistance;
  [SerializeField]
  SpriteRenderer[] _decoys;
  float _initialInaccuracyDistance;
  public LandingZone() {
  }

  public float Progress { get; set; }
  public void SetArea(Vector2 position, Vector2 direction, float effectDistance) {
    transform.position = position;
    _effectDistance = effectDistance;
    _direction = direction;
    Progress = 0f;
    foreach (var decoy in _decoys) {
      decoy.transform.DOPunchScale(Vector3.one * 1f, 1f, 1, 1f);
    }
    // Running Update right away lays out the decoys in the same frame instead of waiting for the
    // next one.
    Update();
  }
  public void BallLanded() {
    foreach (var decoy in _decoys) {
      decoy.transform.DOScale(Vector3.one * 10f, 1f).SetEase(Ease.Linear);
    }
    foreach (var decoy in _decoys) {
      foreach (var parts in decoy.GetComponentsInChildren<SpriteRenderer>()) {
        parts.DOFade(0f, 0.5f);
      }
    }
  }
  public void Update() {
    var rotationSpeed = 170f;
    transform.rotation = Mathq.RotationZ(Time.timeSinceLevelLoad * rotationSpeed);
    foreach (var decoy in _decoys) {
      // The decoy rotation is set in world space, so each frame it undoes the marker's spin and
      // keeps every decoy pointing along _direction.
      decoy.transform.rotation = Quaternion.FromToRotation(new Vector2(0, 1), _direction);
    }
    // The first decoy stays at the centre; the others are spread evenly around it.
    _decoys[0].transform.localPosition = Vector3.zero;
    for (int i = 1; i < _decoys.Length; i++) {
      // With 5 decoys the spacing is 90 degrees; with a single decoy the loop never runs, so there
      // is no division by zero.
      float distance = 360f / (_decoys.Length - 1);
      // The radius is _effectDistance * (Progress - 1): at Progress 0 it is -_effectDistance,
      // which puts each decoy on the opposite side of its angle, and at Progress 1 every decoy
      // reaches the centre.
      _decoys[i].transform.localPosition = Mathq.RotationZ(distance * i) * (Vector3)new Vector2(1f, 0f) * _effectDistance * (Progress - 1f);
    }
  }
}
