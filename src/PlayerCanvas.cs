/*
 * Shows floating, camera-facing text over a player when its tackle, block or evade events fire,
 * and when a play ends out of bounds while this player has the ball. Each event spawns a copy of a
 * hidden text template that rises, fades in and out, and then destroys itself.
 */
using DG.Tweening;
using Unity.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class PlayerCanvas : MonoBehaviour {
  [SerializeField] private Player _player;
  [SerializeField] private PlayerEnergyBar _energyBarAbove;
  [SerializeField] private PlayerEnergyBar _energyBarBelow;
  [SerializeField] private Text _textTemplate;
  [SerializeField] private Color _goodColor;
  [SerializeField] private Color _veryGoodColor;
  [SerializeField] private Color _badColor;
  [SerializeField] private Color _veryBadColor;
  [SerializeField] private Color _neutralColor;

  private void Awake() {
    // The template stays hidden; showText activates each clone instead.
    _textTemplate.gameObject.SetActive(false);
    
    _player.OnPlayerInitialized.Subscribe(p => {
      _energyBarAbove.gameObject.SetActive(false);
      _energyBarBelow.gameObject.SetActive(false);
    });

    _player.OnMadeTackleHit.Subscribe(t => {
      if (t.IsCritStrike) {
        showText(_veryBadColor, "Crit. Strike");
      }
    });
    
    _player.OnMadeTackleMiss.Subscribe(t => {
      if (t.IsCritStrike) {
        showText(_veryBadColor, "Crit. Strike");
      }
    });
    
    _player.OnMadeTackleCompletion.Subscribe(t => {
      if (t.IsCritStrike) {
        showText(_veryBadColor, "Crit. Strike");
      }
    });

    _player.OnGotTackledMiss.Subscribe(t => showText(_veryGoodColor, "Spin"));
    _player.OnGotTackledHit.Subscribe(t => showText(_neutralColor, "Broke Tackle"));
    _player.OnGotTackledCompletion.Subscribe(t => showText(_veryBadColor, "Tackled", 0.6f));
    _player.OnGotBlockedEvaded.Subscribe(t => showText(_veryBadColor, t.EvadeType == EvadeType.SpinLeft || t.EvadeType == EvadeType.SpinRight ? "Spin" : "Swim"));
    _player.OnGotBlockedHit.Subscribe(t => {
      if (t.IsCritStrike) {
        showText(_badColor, "Bull Rush");
      }
    });
    _player.OnMadeBlockHit.Subscribe(t => {
      if (t.IsCritStrike) {
        showText(_goodColor, "Crit. Strike");
      }
    });

    // Match.Inst may be absent, and AddTo(this) ends the subscription when this object is
    // destroyed.
    if (Match.Inst != null) {
      Match.Inst.OnBeforePlayEnd.Where(playEndReason => playEndReason == PlayEndReasonEnum.OutOfBounds && _player.HasBall)
        .Subscribe(_ => showText(_veryBadColor, "Out of Bounds")).AddTo(this);
    }  
  }

  private void showText(Color color, string value, float delay = 0f) {
    var text = gameObject.AddWithComponent(_textTemplate, TransformCloneType.KeepOriginal, true);
    text.text = value;
    text.color = color.A(0f);
    // Timeline: the text rises 3 units over 1.5 s, fades in over the first 0.1 s, fades out from 1
    // s to 1.5 s, then is destroyed; the delay shifts it all, e.g. 0.6 s for "Tackled".
    DOTween.Sequence()
      .Append(text.transform.DOLocalMoveY(3.0f, 1.5f))
      .Insert(0f, text.DOFade(1f, 0.1f))
      .Insert(1f, text.DOFade(0f, 0.5f))
      .AppendCallback(() => text.gameObject.Destroy(false))
      .SetDelay(delay);
  }

  private void LateUpdate() {
    transform.RotationZ(0);
    // Runs after movement each frame so the text faces along the camera's view direction.
    transform.forward = Camera.main.transform.forward;
  }
}
