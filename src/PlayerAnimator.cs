/*
 * Drives a player's Animator parameters and sound effects. Awake subscribes to the Player's
 * tackle, block and evade events, and each handler plays a random clip and may set one-shot pose
 * flags or the knock-down direction. LateUpdate copies those flags and the Player's live state
 * into the Animator and drives the looping footstep audio. It then clears the one-shot flags, so
 * each lasts one frame.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class PlayerAnimator : MonoBehaviour {
  [SerializeField] private AudioClip _hutHutSound;
  [SerializeField] private AudioClip _hikeSound;
  [SerializeField] private List<AudioClip> _softHitSounds;
  [SerializeField] private List<AudioClip> _hardHitSounds;
  [SerializeField] private List<AudioClip> _tackleSounds;
  [SerializeField] private List<AudioClip> _spinSounds;
  [SerializeField] private AudioSource _footstepsAudio;
  [SerializeField] private Transform _neck;

  private Player _player;
  private Animator _animator;
  /// <summary>
  /// Per-instance factor in [0.85, 1.15) applied to the Speed parameter, so players at equal speed
  /// animate at slightly different rates.
  /// </summary>
  private float _animationDrift;
  private bool _stiffArmLeft;
  private bool _stiffArmRight;
  private Vector2 _knockedDownFrom;
  private bool _bullRush;
  private bool _isSpinLeft;
  private bool _isSpinRight;
  private bool _isTackling;

  private void Awake() {
    _animationDrift = 0.85f + Random.value * 0.3f;
    _player = GetComponent<Player>();
    _animator = GetComponent<Animator>();
    // A random normalized start time puts the idle loops of different players out of phase.
    _animator.Play("standing", 0, Random.value);
    _player.OnMadeBlockHit.Subscribe(t => {
      if (t.IsCritStrike) {
        _tackleSounds.RandomItem().PlaySound(0.3f);
      }
    });

    _player.OnMadeTackleHit.Merge(_player.OnMadeTackleCompletion).Subscribe(t => {
      _isTackling = true; 
      _tackleSounds.RandomItem().PlaySound(t.IsCritStrike ? 1f : 0.5f);
    });

    _player.OnGotTackledMiss.Subscribe(t => {
      var dir = t.Other.transform.localPosition - transform.localPosition;
      // The sign of the 2D cross product between the direction to the tackler and this player's
      // facing picks the spin side.
      _isSpinLeft = dir.ToVector2().CrossProduct(transform.playerForward()) < 0;
      _isSpinRight = !_isSpinLeft;
      _spinSounds.RandomItem().PlaySound(0.7f);
    });
    
    _player.OnGotTackledHit.Subscribe(t => {
      // Above 20 degrees selects the left stiff arm, below -20 the right, and -20 to 20 inclusive
      // a bull rush; e.g. 35 gives StiffArmLeft only.
      var a = _player.DegreesToPosition(t.Other.transform.localPosition);
      _stiffArmLeft = a > 20;
      _stiffArmRight = a < -20;
      _bullRush = a <= 20 && a >= -20;
      _tackleSounds.RandomItem().PlaySound(t.IsCritStrike ? 1f : 0.5f);
    });
    
    _player.OnGotTackledCompletion.Subscribe(t => {
      // Unit vector from this player toward the tackler, fed to KnockedDownFromX/Y until the next
      // completed tackle overwrites it.
      _knockedDownFrom = (t.Other.transform.localPosition.ToVector2() - transform.localPosition.ToVector2()).normalized;
      var sounds = t.IsCritStrike ? _hardHitSounds : _softHitSounds;
      sounds.RandomItem().PlaySound(t.IsCritStrike ? 1f : 0.5f);
    });
     
    _player.OnGotBlockedEvaded.Subscribe(t => {
      _isSpinLeft = t.EvadeType == EvadeType.SpinLeft;
      _isSpinRight = t.EvadeType == EvadeType.SpinRight;
      _bullRush = t.EvadeType == EvadeType.Swim;
      _spinSounds.RandomItem().PlaySound(0.7f);
    });
  }


  public void ShowHike() {
    _hikeSound.PlaySound(0.65f);
  }

  public void ShowHut() {
    _hutHutSound.PlaySound(0.3f);
  }

  private void LateUpdate() {
    _animator.SetBool("IsBlocking", _player.IsBlocking);
    var runSpeed = _player.CurrentSpeed / _player.Width;
    _animator.SetFloat("Speed", runSpeed * _animationDrift);
    _animator.SetFloat("RunEffort", _player.CurrentSpeed / _player.MaxSpeed);
    _animator.SetBool("HasBall", _player.HasBall);
    _animator.SetBool("IsLooking", true);
    _animator.SetBool("IsTackling", _isTackling);
    _neck.localRotation = Quaternion.Euler(0, 0, _player.HeadAngle.RotationCenteredAt0());
    _animator.SetBool("IsTackling", _player.IsTackling);
    _animator.SetBool("StiffArmRight", _stiffArmRight);
    _animator.SetBool("StiffArmLeft", _stiffArmLeft);
    _animator.SetBool("BullRush", _bullRush);
    _animator.SetBool("IsSpinLeft", _isSpinLeft);
    _animator.SetBool("IsSpinRight", _isSpinRight);
    _animator.SetBool("IsKnockedDown", _player.IsKnockedDown);
    _animator.SetFloat("KnockedDownFromX", _knockedDownFrom.x);
    _animator.SetFloat("KnockedDownFromY", _knockedDownFrom.y);
    
    
    // Footsteps play only when runSpeed is above 0.6; the pitch formula maps runSpeed 1.4 to a
    // pitch of 1.2.
    if (runSpeed > 0.6f) {
      _footstepsAudio.pitch = (runSpeed - 1f) * 0.5f + 1f;
      // The factor is 1 at the football and falls linearly to 0 at 10 units; e.g. 4 units away
      // with runSpeed 1.2 gives volume 0.6*1.2*0.5 = 0.36.
      var distToFootball = Mathf.Max(10 - Vector2.Distance(Football.Inst.transform.position, transform.position), 0) / 10;
      _footstepsAudio.volume = Mathf.Lerp(0, 1, distToFootball * runSpeed * 0.5f);
      if (!_footstepsAudio.isPlaying && _footstepsAudio.volume > 0) {
        _footstepsAudio.time = Random.Range(0f, 2f);
        _footstepsAudio.Play();
      }
    } else {
      if (_footstepsAudio.isPlaying) {
        _footstepsAudio.Stop();
      }
    }

    // Only these flags are cleared here; the knock-down direction and _isTackling persist.
    _stiffArmLeft = _stiffArmRight = _bullRush = _isSpinLeft = _isSpinRight = false;
  }
}
