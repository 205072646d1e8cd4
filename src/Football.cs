/*
 * Drives the single live football, which is either carried by a player or flying from a start
 * point toward a target player. Throw and HikeTo start a flight: they estimate its duration,
 * detach the ball from its carrier and, for real passes, spawn a landing zone. Update then counts
 * the flight time down and places the ball on an arc. On arrival it hands a hike to its receiver,
 * or asks the target for a pass outcome and reacts to it. Update also reports forward yardage
 * while the offense carries the ball, counted as passing or running depending on whether a throw
 * happened.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class Football : MonoBehaviour
{

    [SerializeField]
    private AudioClip _hikeShortSound;

    [SerializeField]
    private AudioClip _hikeLongSound;

    [SerializeField]
    private AudioClip _throwShortSound;

    [SerializeField]
    private AudioClip _throwMediumSound;

    [SerializeField]
    private AudioClip _throwLongSound;

    [SerializeField]
    private AudioClip _catchSound;

    [SerializeField]
    private AudioClip _catchMediumSuccessSound;

    [SerializeField]
    private AudioClip _catchLongSuccessSound;

    [SerializeField]
    private AudioClip _missSound;

    [SerializeField]
    private AudioClip _interceptionSound;

    [SerializeField]
    private AudioClip _interceptionFailureSound;

    [SerializeField]
    private AudioClip _bounceSound;

    /// <summary>
    /// Raised once per non-hike flight on arrival, after IsInAir is cleared and before the
    /// outcome's effects run.
    /// </summary>
    public event Action<PlayerPassOutcome> OnPassOutcome;
	
    /// <summary>
    /// Raised by every Throw, hikes included, after the ball leaves its carrier and before any
    /// landing zone is created.
    /// </summary>
    public event Action OnThrow;

    [SerializeField]
	private LandingZone _landingZonePrefab;
	/// <summary>
	/// Created only by a non-hike Throw; destroyed and nulled when an unthrown ball gets beyond the
	/// line of scrimmage, or when this object is destroyed.
	/// </summary>
	private LandingZone _landingZone;
	
    [SerializeField]
	private ParticleSystem _ballHitGroundPrefab;
    [SerializeField]
	private ParticleSystem _ballTrail;
    [SerializeField]
	private Transform _shadow;

    private Vector3 _startPos;
    private Player _targetPlayer;
    /// <summary>
    /// Seconds of flight left; counts down to 0 in Update, where a value of 0 or less means the
    /// ball has arrived.
    /// </summary>
    private float _timeUntilArrival;
    private float _totalPassTime;
    /// <summary>
    /// Set only for passes, never for hikes, so IsThrown and passing-yardage reporting depend on
    /// it; nothing in this class clears it.
    /// </summary>
    private Player _thrownBy;
    /// <summary>
    /// Receiver of a hike in flight; cleared on arrival, which is how Update tells a hike from a
    /// pass.
    /// </summary>
    private Player _hikeTo;
    /// <summary>
    /// Baseline yardline for yardage reports, filled lazily from the line of scrimmage on the first
    /// Update.
    /// </summary>
    private int? _lastReportedYardage;
    private Player _player;
	
    // In (estimated) seconds from when the after-play animation should play the throw animation, to when the catch animation should play.
    private static float _leadTime = 0.3f;

    public static Football Inst { get; private set; }

    private void Awake()
    {
        Inst = this;
        _ballTrail.gameObject.SetActive(false);
    }
	
	public bool IsPaused { get; set; }

    // Determines whether the qb can still pass the ball - only valid if the ball is carried by the qb.
    public bool HasPassedLineOfScrimmage { get; private set; }

    public bool CanThrow
    {
        get { return !HasPassedLineOfScrimmage && !IsThrown && player != null && player.IsQuarterback; }
    }

    public bool IsInAir { get; private set; }

    public Player ThrownBy
    {
        get { return _thrownBy; }
    }

    public Player player
    {
        get { return _player; }
        // Detaches the old carrier only when it still reports HasBall, then links the new one in
        // both directions; assigning null leaves the ball uncarried.
        set
        {
            if (_player != null && _player.HasBall)
            {
                _player.Football = null;
            }

            _player = value;
            if (_player != null)
            {
                _player.Football = this;
            }
        }
    }

    public void HikeTo(Player p)
    {
        // Must run while a player still carries the ball, because Throw reads the carrier's
        // position; passing true keeps _thrownBy unset and skips the landing zone.
        Throw(p, true);
        // Assigned after Throw, so OnThrow listeners do not yet see p here.
        _hikeTo = p;
	
        if ( p.PlayerCategory == PlayerCategory.Quarterback )
            _hikeShortSound.PlaySound(1);
        else
            _hikeLongSound.PlaySound(1);	
    }

    public Vector2 FocalPosition
    {
        get { return player != null ? player.transform.position.ToVector2() : transform.position.ToVector2(); }
    }

    public Player TargetPlayer
    {
        get { return _targetPlayer; }
    }

    public static float LeadTime
    {
        get { return _leadTime; }
    }

    public Vector2 TargetPosWithLead
    {
        // Predicts the target's position after the remaining flight plus LeadTime; needs a target
        // from an earlier Throw.
        get { return _targetPlayer.PositionInFuture(_timeUntilArrival + _leadTime); }
    }
	
    public Vector2 TargetPosDisplayed
    {
        get { return _landingZone.transform.localPosition.ToVector2(); }
    }
	
    public float foremostPointY	
    {
        // Leading edge of the carrier, offset by its width in its team's direction, e.g. direction
        // -1, width 1 and ball y 30 give 29; needs a carrier.
        get { return player.Team.Direction*player.Width + this.transform.position.y; }
    }
	
    private float TimeUntilArrival(Vector2 source, Vector2 dest)
    {
        // Sideways (x) distance counts at 85%, and time grows a little faster than linearly, e.g.
        // a scaled distance of 13 gives 0.13 + 1 = 1.13 s and 26 gives about 2.59 s.
        float magnitude = Vector2.Scale(source - dest, new Vector2(.85f, 1)).magnitude;
        return 0.13f + Mathf.Pow(magnitude / 13f, 1.3f);
    }

    public float TimeLeftUntilArrival
    {
        get { return _timeUntilArrival; }
    }

    public float TimeUntilArrival(Vector2 startPos, Player target)
    {
        const int guessIterations = 2;
		
        var tempTargetPos = target.transform.position.ToVector2();
        var time = 0f;

        // Two refinement passes: first the time to the target's current spot, then the time to the
        // midpoint between its predicted spot and its Position; the second estimate is returned.
        for (int i = 0; i < guessIterations; ++i)
        {
            time = TimeUntilArrival(startPos, tempTargetPos);
            tempTargetPos = Vector2.Lerp(target.PositionInFuture(time), target.Position, 0.5f);
        }

        return time;
    }

    public bool IsThrown
    {
        get { return _thrownBy != null; }
    }

    public bool IsHike
    {
        get { return IsInAir && _thrownBy == null; }
    }

    public void Throw(Player target, bool isHike=false)
    {
        _targetPlayer = target;
        if (! isHike) {
          _thrownBy = player;
        }

        _startPos = player.transform.position.ToVector2();
        _totalPassTime = TimeUntilArrival(_startPos, target);
        Vector2 expectedTargetPos = target.PositionInFuture(_totalPassTime);

        _ballTrail.gameObject.SetActive(true);
        transform.parent = null;

        // Turns the ball's local up axis along the line from the start toward the predicted catch
        // point.
        transform.localRotation = Quaternion.FromToRotation(new Vector3(0, 1, 0), expectedTargetPos.ToVector3() - _startPos);

        _timeUntilArrival = _totalPassTime;
        IsInAir = true;
        // The carrier is released only after the start position has been captured from it.
        player = null;

        float throwDist = Vector2.Distance(expectedTargetPos, this._startPos); 
        // Thresholds on the predicted throw distance: over 20 is long, over 12 up to 20 is medium,
        // anything else is short.
        if (throwDist > 20) {
            _throwLongSound.PlaySound();
        } else if ( throwDist > 12 ) {
            _throwMediumSound.PlaySound();
        } else {
            _throwShortSound.PlaySound();
        }
		
        if (OnThrow != null)
        {
            OnThrow();
        }
		
	    // A pass replaces any earlier landing zone and sizes the new one by the predicted spot,
	    // direction and flight time.
	    if (! isHike) {
	    	// Draw landing zone
		    if (_landingZone != null)
                DestroyObject(_landingZone.gameObject);
            _landingZone = this.InstantiateT<LandingZone>(_landingZonePrefab);
		    _landingZone.SetArea(expectedTargetPos, (expectedTargetPos-_startPos.ToVector2()).normalized, _timeUntilArrival);
	    }
    }
	
    private void PlayBounceSequence()
    {
        // Both values equal _totalPassTime / 2.5, and the loop runs while i < totalTime, so a 2.5
        // s pass bounces once and a 3 s pass twice.
        float totalTime = _totalPassTime / 2.5f;
        float bounceUnitTime = _totalPassTime / 2.5f;
		
        float minBounceLength = 0.8f;
        float maxBounceLength = 2f;

        Sequence sequence = DOTween.Sequence();

        // The first bounce heads back toward the throw's start point.
        Vector2 previousDir = (_startPos - transform.position).ToVector2().normalized;
        Vector2 previousPos = transform.position.ToVector2();
        float angle = transform.rotation.eulerAngles.z;
        float startDelay = 0;

        this.RunParticles(_ballHitGroundPrefab, transform.position, 0);

        for (int i = 0; i < totalTime; ++i)
        {
            float length = UnityEngine.Random.Range(minBounceLength, maxBounceLength);
            // Base time shrinks as 1/(i+1) and is scaled by a random length of 0.8 to 2;
            // horizontal travel is that time times 0.5 to 1.
            float nextUnitTime = bounceUnitTime / (i + 1) * length;
            float xForce = nextUnitTime * UnityEngine.Random.Range(0.5f, 1f);

            // Longer bounces may turn further, up to 90 degrees either way at the maximum length
            // of 2.
            float maxAngleRange = length / maxBounceLength * 90f;
            float time = nextUnitTime / 3f;
            float rand = UnityEngine.Random.Range(-maxAngleRange, maxAngleRange);
            Vector2 newDir = Mathq.RotationZ(rand) * previousDir;
            float spin = 5 * rand * UnityEngine.Random.Range(1f, 3f);

            var bounceEndPos = previousPos + (newDir * xForce);

            // The tweens are separate and are chained by growing start delays; when the x tween
            // completes, it spawns impact particles and plays the bounce sound at the landing
            // point.
            transform.DOLocalMoveX(bounceEndPos.x, time).SetDelay(startDelay).OnComplete(() =>
            {
                this.RunParticles(_ballHitGroundPrefab, bounceEndPos, 0);
                _bounceSound.PlaySound();
            });
            transform.DOLocalMoveY(bounceEndPos.y, time).SetDelay(startDelay);
            // Rises to z = -nextUnitTime over the first half and falls back to 0 over the second,
            // since negative z is up.
            transform.DOLocalMoveZ(-nextUnitTime, time / 2f).SetDelay(startDelay);
            transform.DOLocalMoveZ(0, time / 2f).SetDelay(startDelay + time / 2);
            transform.DOLocalRotateZ(angle + (spin * time), time, true).SetDelay(startDelay);

            previousPos = bounceEndPos;
            previousDir = newDir;
            angle = angle + (spin * time);
            startDelay += time;
        }

        sequence.Play();
    }

    public void Update()
    {
        if (IsPaused)
        {
            return;
        }

        // Is the ball beyond the LOS?
        if (
            /* If we're behind it ... */ (Team.Offense.Direction * (transform.position.y - Match.Inst.LineOfScrimmage) > 0) &&
            /* ... and we haven't been behind it before ... */ !HasPassedLineOfScrimmage &&
            /* ... and we weren't thrown */ _thrownBy == null)
        {
            // Only set true here, so this fires at most once; dropping the landing zone stops
            // Update from driving its progress.
            HasPassedLineOfScrimmage = true;
            if (_landingZone != null)
                DestroyObject(_landingZone.gameObject);
            _landingZone = null;
        }

        if (_timeUntilArrival > 0)
        {
            // Clamped at 0 so the arrival check below is reached.
            _timeUntilArrival = Mathf.Max(0, _timeUntilArrival - Time.deltaTime);

            var progress = 1 - _timeUntilArrival / _totalPassTime;
            if (_landingZone != null)
                _landingZone.Progress = progress;

            // Parabola!

            // Gets the horizontal distance; longer passes shouldn't have a parabolic horzontal arc.
            var maxDistance = 30f;
            // Lerp clamps its factor, so leveling grows from 0 to 0.35 as the start-to-target
            // distance grows to 30, and stays at 0.35 beyond that.
            float leveling = Mathf.Lerp(0f, .35f, (_targetPlayer.transform.position.ToVector2() - _startPos.ToVector2()).magnitude / maxDistance);
            // Equals p + L·p·(1−p): the endpoints are unchanged, but mid-flight the ball runs
            // ahead of linear, e.g. L 0.35 at p 0.5 gives 0.5875.
            var scaledProgress = progress + progress * leveling - leveling * progress *progress;
            // Aims at the target's current position every frame, so the ball follows a moving
            // receiver.
            var headingTowards = Vector3.Lerp(_startPos, _targetPlayer.transform.position.ToVector2(), scaledProgress);

            // Peak height is four times the flight time and is reached at progress 0.5, e.g. 4.52
            // for a 1.13 s pass; height is written into negative z.
            var totalH = _totalPassTime * 4;
            var height = Mathf.Sin(progress * Mathf.PI) * totalH;

            transform.position = headingTowards + new Vector3(0, 0, -height);
        }

        // The shadow shifts diagonally by a quarter of the height and grows by 1/60 per unit, e.g.
        // height 6 gives offset (1.5, -1.5) and scale 1.1.
        var filteredHeight = -transform.position.z;
        _shadow.localPosition = new Vector3(filteredHeight / 4, -filteredHeight / 4, filteredHeight);
        _shadow.localScale = Vector3.one * (1 + (filteredHeight / 60));

        if (_timeUntilArrival <= 0)
        {
            // Both branches clear IsInAir, so arrival is handled once per flight even though this
            // block runs every frame while the countdown stays at 0.
            if (IsInAir)
            {
                _ballTrail.gameObject.SetActive(false);
                if (_hikeTo != null)
                {
                    player = _hikeTo;
                    _hikeTo = null;
                    IsInAir = false;
                }
                else
                {
                    _landingZone.BallLanded();
                    PlayerPassOutcome outcome = _targetPlayer.PassOutcome();
                    IsInAir = false;
                    if (OnPassOutcome != null)
                    {
                        OnPassOutcome(outcome);
                    }

                    // Effects are placed at the target's position, not the ball's.
                    var groundPosition = _targetPlayer.transform.position;
                    switch (outcome.passOutcome)
                    {
                        case PassOutcomeEnum.Completion:
                            // No completion effect is shown when the catch lies inside either
                            // team's end zone.
                            if (!(
                                Field.IsInTagetEndZone(Team.Offense, outcome.targetedPlayer.transform.position.ToVector2()) || 
                                Field.IsInTagetEndZone(Team.Defense, outcome.targetedPlayer.transform.position.ToVector2()))
                               )
                            {
                                FieldEffects.Inst.showCompletion(groundPosition);
                            }
                            player = outcome.targetedPlayer;
                            _catchSound.PlaySound();
                            var d = (this._startPos - groundPosition).magnitude;
                            // More than 10 yards past the line of scrimmage in the catcher's
                            // direction plays the long sound; otherwise a start over 25 units away
                            // or a gain over 2 plays the medium one.
                            if ((transform.position.y - Match.Inst.LineOfScrimmage) * player.Team.Direction > 10)
                            {
                                _catchLongSuccessSound.PlaySound();
                            } else if (d > 25 || (transform.position.y - Match.Inst.LineOfScrimmage) * player.Team.Direction > 2)
                            {
                                _catchMediumSuccessSound.PlaySound();
                            }
                            break;
                        case PassOutcomeEnum.Interception:
                            FieldEffects.Inst.showInterception(groundPosition);
                            Team.Defense.HasPosession = true;
                            player = outcome.targetedPlayer;
                            Match.Inst.RecordInterception();
                            _interceptionSound.PlaySound();
                            _interceptionFailureSound.PlaySound();
                            break;
                        case PassOutcomeEnum.Deflected:
                            FieldEffects.Inst.showDeflected(groundPosition);
                            outcome.defender.Tackle(outcome.targetedPlayer, true, 1);
                            Match.Inst.EndPlay(PlayEndReasonEnum.Incomplete, groundPosition);
                            PlayBounceSequence();
                            _missSound.PlaySound();
                            break;
                        case PassOutcomeEnum.Dropped:
                            FieldEffects.Inst.showDropped(groundPosition);
                            Match.Inst.EndPlay(PlayEndReasonEnum.Incomplete, groundPosition);
                            PlayBounceSequence();
                            _missSound.PlaySound();
                            break;
                    }
                }
            }
		}
		
        _lastReportedYardage = _lastReportedYardage ?? (int)Match.Inst.LineOfScrimmage;
        if (player != null && player.Team.IsOffense)
        {
            int currentYardline = (int)Mathf.Clamp(Mathf.Floor(foremostPointY), -51f, 50f);
            // Only gains in the offense's direction count, e.g. baseline 20, direction +1 and
            // foremost y 23.4 report 3 and move the baseline to 23; moving back reports nothing.
            if ((currentYardline - _lastReportedYardage.Value) * Team.Offense.Direction > 0)
            {
                // Once any pass has been thrown, gains are credited to the passer.
                if (_thrownBy != null)
                {
                    Match.Inst.RecordPassingYardage(_thrownBy, player, (currentYardline - _lastReportedYardage.Value));
                }
                else
                {
                    Match.Inst.RecordRunningYardage(player, (currentYardline - _lastReportedYardage.Value));
                }
				
                _lastReportedYardage = currentYardline;
            }
        }
    }
    public void OnDestroy()
    {
        if (_landingZone != null)
        {
            DestroyObject(_landingZone.gameObject);
            _landingZone = null;
        }
    }
}
