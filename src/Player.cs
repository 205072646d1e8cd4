/*
 * Drives one football player on the field: it turns roster data into movement limits, moves the
 * rigidbody toward a steering direction each frame, and settles tackles, blocks and pass catches
 * between players. Initialize must run before the per-frame code, because LateUpdate and the
 * collision handlers read the team, the stats and the AI component it sets up. Collision callbacks
 * decide tackle and block outcomes by chance, then set timers, friction materials and forces on
 * both players and publish events through the UniRx subjects. LateUpdate counts those timers down,
 * so they gate who is controllable and when another block action may fire.
 */
using UnityEngine;
using System;
using UniRx;
using System.Linq;
using DG.Tweening;

public class Player: MonoBehaviour
{
    [SerializeField, ReadOnlyAttribute]
    Character _character;

    [SerializeField, ReadOnlyAttribute]
    PromotionLevel _promotionLevel;

    [SerializeField, ReadOnlyAttribute]
    int _expLevel;

    [SerializeField]
    PlayerCanvas _canvas;

    [SerializeField, ReadOnlyAttribute]
    int _strengthStat;

	[SerializeField, ReadOnlyAttribute]
	int _agilityStat;
    
	[SerializeField, ReadOnlyAttribute]
	int _speedStat;

	[SerializeField, ReadOnlyAttribute]
	float _maxSpeed;

    [SerializeField, ReadOnlyAttribute]
    float _maxAcceleration;

    [SerializeField, ReadOnlyAttribute]
    float _maxRotationChange;

    [SerializeField]
    CircleCollider2D _sameTeamCollider;

    [SerializeField]
    CircleCollider2D _opposingTeamCollider;

	[SerializeField]
	PhysicsMaterial2D _highFrictionMaterial;

	[SerializeField]
	PhysicsMaterial2D _lowFrictionMaterial;

	[SerializeField]
	Transform _arm;

    [SerializeField]
    SpriteRenderer _glow;

    /// <summary>
    /// Holds the glow's first scale, taken the first time HasGlow is set, so the pulse always
    /// scales from the same base.
    /// </summary>
    [SerializeField]
    Vector3? _originalGlowScale;

    [SerializeField]
    SpriteRenderer _helmet;

    Team _team;

    PlayerRoute _playerRoute;
    PlayerAnimator _animator;

    float _width;

    /// <summary>
    /// Seconds applied to _stunnedFor whenever a block evade, hit or grab stuns a player.
    /// </summary>
    float _stunDuration = 1.0f;
	/// <summary>
	/// While above zero, LateUpdate keeps the low-friction material that a missed tackle put on the
	/// opposing-team collider.
	/// </summary>
	float _timeUntilFullFriction;

	[SerializeField]
	PlayerTarget _offensePlayerTarget;

	[SerializeField]
	PlayerTarget _defensePlayerTarget;

	/// <summary>
	/// An AsyncSubject keeps its last value after completion, so subscribers that arrive after
	/// Initialize still receive this player.
	/// </summary>
	AsyncSubject<Player> _playerInitialized = new AsyncSubject<Player>();

    public Character Character { get { return _character; } }
    public PromotionLevel PromotionLevel { get { return _promotionLevel; } }
    public int ExpLevel { get { return _expLevel; } }

    public void DisableCanvas()
    {
        _canvas.gameObject.SetActive(false);
    }

    public bool HasGlow
    {
        get
        {
            return _glow.gameObject.activeSelf;
        }

        set
        {
            // The scale is captured only once; without this, toggling the glow on mid-pulse would
            // store a shrunken scale and the pulse would shrink over time.
            _originalGlowScale = _originalGlowScale ?? _glow.transform.localScale;
            _glow.gameObject.SetActive(value);
            // Stops any running pulse first, so turning the glow off or on again never leaves a
            // stray tween.
            _glow.transform.DOKill();

            if (value)
            {
                // Loops forever with yoyo, easing between the base scale and 80% of it over one
                // second each way.
                _glow.transform.DOScale(_originalGlowScale.Value * 0.8f, 1.0f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
            }
        }
    }

    public IObservable<Player> OnPlayerInitialized { get { return _playerInitialized; } }

    Subject<Vector2> _onPositionUpdated = new Subject<Vector2>();
    public IObservable<Vector2> OnPositionUpdated { get { return _onPositionUpdated; } }

    public int MaxStrength { get { return _strengthStat; } }
    public bool IsFrozen { get; set; }	

    ReactiveProperty<int> _strength = new ReactiveProperty<int>();
    public IObservable<int> OnStrengthChanged { get { return _strength; } }

    Subject<int> _onStrengthLost = new Subject<int>();
    public IObservable<int> OnStrengthLost { get { return _onStrengthLost; } }

    Subject<int> _onStrengthGained = new Subject<int>();
    public IObservable<int> OnStrengthGained { get { return _onStrengthGained; } }

    Subject<PlayerTackleInfo> _onGotTackledMiss = new Subject<PlayerTackleInfo>();
    public IObservable<PlayerTackleInfo> OnGotTackledMiss
    {
        get
        {
            return _onGotTackledMiss;
        }
    }

    Subject<PlayerTackleInfo> _onGotTackledHit = new Subject <PlayerTackleInfo> ();
    public IObservable<PlayerTackleInfo> OnGotTackledHit
    {
        get
        {
            return _onGotTackledHit;
        }
    }

    Subject<PlayerTackleInfo> _onGotTackledCompletion = new Subject<PlayerTackleInfo>();
    public IObservable<PlayerTackleInfo> OnGotTackledCompletion
    {
        get
        {
            return _onGotTackledCompletion;
        }
    }

    Subject<PlayerTackleInfo> _onMadeTackleMiss = new Subject<PlayerTackleInfo>();
    public IObservable<PlayerTackleInfo> OnMadeTackleMiss
    {
        get
        {
            return _onMadeTackleMiss;
        }
    }

    Subject<PlayerTackleInfo> _onMadeTackleHit = new Subject<PlayerTackleInfo>();
    public IObservable<PlayerTackleInfo> OnMadeTackleHit
    {
        get
        {
            return _onMadeTackleHit;
        }
    }

    Subject<PlayerTackleInfo> _onMadeTackleCompletion = new Subject<PlayerTackleInfo>();
    public IObservable<PlayerTackleInfo> OnMadeTackleCompletion
    {
        get
        {
            return _onMadeTackleCompletion;
        }
    }

    Subject<PlayerBlockInfo> _onGotBlockedHit = new Subject<PlayerBlockInfo>();
    public IObservable<PlayerBlockInfo> OnGotBlockedHit
    {
        get
        {
            return _onGotBlockedHit;
        }
    }

    Subject<PlayerGotBlockedEvadeInfo> _onGotBlockedEvaded = new Subject<PlayerGotBlockedEvadeInfo>();
    public IObservable<PlayerGotBlockedEvadeInfo> OnGotBlockedEvaded
    {
        get
        {
            return _onGotBlockedEvaded;
        }
    }

    Subject<PlayerBlockInfo> _onGotBlockedGrabbed = new Subject<PlayerBlockInfo>();
    public IObservable<PlayerBlockInfo> OnGotBlockedGrabbed
    {
        get
        {
            return _onGotBlockedGrabbed;
        }
    }

    Subject<PlayerBlockInfo> _onMadeBlockHit = new Subject<PlayerBlockInfo>();
    public IObservable<PlayerBlockInfo> OnMadeBlockHit
    {
        get
        {
            return _onMadeBlockHit;
        }
    }

    Subject<PlayerBlockInfo> _onMadeBlockEvaded = new Subject<PlayerBlockInfo>();
    public IObservable<PlayerBlockInfo> OnMadeBlockEvaded
    {
        get
        {
            return _onMadeBlockEvaded;
        }
    }

    Subject<PlayerBlockInfo> _onMadeBlockGrab = new Subject<PlayerBlockInfo>();
    public IObservable<PlayerBlockInfo> OnMadeBlockGrab
    {
        get
        {
            return _onMadeBlockGrab;
        }
    }

    public float Width
    {
        get
        {
            return _width;
        }
    }	

	void Awake()
	{
        Ai = GetComponent<AiPlayer>();

		// The glow starts hidden; Initialize turns it on only for defensive players whose
		// character asks for it.
		_glow.gameObject.SetActive(false);
		_rigidBody = GetComponent<Rigidbody2D>();
		_playerRoute = GetComponent<PlayerRoute>();
		_animator = GetComponent<PlayerAnimator>();
        // The shadow's starting local offset is kept and later added to the world position, so the
        // shadow stays put under the player whatever the rotation.
        shadowOffset = shadow.localPosition;
	}

    HistoricValues<Vector2> _historicPositions = new HistoricValues<Vector2>(10, 3.1f); //Bigger than the football's max throw delay
    HistoricValues<Vector2> _historicVelocities = new HistoricValues<Vector2>(10, 3.1f); //Bigger than the football's max throw delay

    public void Initialize(Team team, Material oldMaterial, Material newMaterial, AiPlayDirector AiPlayDirector, PlayerData playerData, Vector2 posOffLineOfScrimmage, float lineOfScrimmage, string name)
    {
        _playerData = playerData;

        // Current strength starts at the full stat; MaxStrength keeps returning the stat while
        // tackles drain _strength.
        _strength.Value = _strengthStat = playerData.Strength;
		_agilityStat = playerData.Agility;

        _character = _playerData.Character.Character;
        _expLevel = _playerData.ExpLevel;
        _speedStat = _playerData.Speed;

		var average = team.Opponent.TeamData.AveragePlayerSpeed(team.Opponent.Formation);
		const float MaxModifier = 1.8f;
		const float Exponent = 1f;
		// The speed ratio to the opponent's average is clamped to between 1/1.8 and 1.8; with an
		// exponent of 1 the power does not change it.
		var modifier = Mathf.Clamp(Mathf.Pow(_speedStat / average, Exponent), 1f / MaxModifier, MaxModifier);

        // One modifier scales speed, acceleration and turning together; a ratio of 1.2 gives 10.8
        // max speed, 36 acceleration and 360 degrees per second.
        _maxSpeed = 9f * modifier;
		_maxAcceleration = 30f * modifier;
        _maxRotationChange = 300f * modifier;

        _promotionLevel = playerData.PromotionLevel;
		_team = team;
		// Each collider gets its own layer, so same-team and opposing-team contacts can be told
		// apart by the physics layers.
		_opposingTeamCollider.gameObject.layer = _team.OpposingTeamCollidingLayer;
        _sameTeamCollider.gameObject.layer = _team.SameTeamCollidingLayer;

        Ai.director = AiPlayDirector;

        gameObject.name = name;
        _headRotationSpeed = 500f;
		// Mass equals strength, and every push force below is multiplied by mass, so stronger
		// players get larger forces for the same effect.
		_rigidBody.mass = playerData.Strength;
		_width = 1.5f;
        // The body is scaled by its width while the path holder is scaled by the inverse, which
        // keeps the drawn route at world scale.
        transform.localScale = Vector3.one * _width;
        _pathHolder.localScale = Vector3.one / _width;

        transform.position = new Vector3(
            _team.Direction * posOffLineOfScrimmage.x,
            lineOfScrimmage + (_team.Direction * (posOffLineOfScrimmage.y - 0.3f - (_width / 2))),
            0
        );

        // Players whose direction is positive are turned 180 degrees, so both teams face the line
        // of scrimmage.
        transform.rotation = Mathq.RotationZ(_team.Direction > 0 ? 180 : 0);
        // The event fires after the position is set, but before the material swap and the glow.
        _playerInitialized.OnNext(this);
        _playerInitialized.OnCompleted();

        // Only renderers that share the template material are moved to the team material; any
        // other materials stay as they are.
        foreach (var spriteRenderer in GetComponentsInChildren<SpriteRenderer>())
        {
            if (spriteRenderer.sharedMaterial == oldMaterial)
            {
                spriteRenderer.sharedMaterial = newMaterial;
            }
        }

        HasGlow = team.IsDefense && playerData.Character.HasGlowOnDefense;
    }

    public Material TeamMaterial { get { return _helmet.sharedMaterial; } }

    PlayerData _playerData;
    public PlayerData PlayerData { get { return _playerData; } }

    Vector2 _inputDirection;
    public void SetInputDirection(Vector2 direction)
    {
        _inputDirection = direction;
    }

    public float CurrentSpeed
    {
        get
        {
            // Reports zero after the player touched the field edge, or once DisableCollisions
            // removed the rigidbody.
            if (_rigidBody != null && !_hitBounds)
            {
                return _rigidBody.velocity.magnitude;
            }
            else
            {
                return 0f;
            }
        }
    }	

    public Football Football
    {
        get;
        set;
    }

    public bool HasBall
    {
        get
        {
            return Football != null;
        }
    }

    /// <summary>
    /// Set in LateUpdate when the last position lay on or outside the field edges.
    /// </summary>
    bool _hitBounds;
    /// <summary>
    /// Distance moved under control since the last ResetAgility; the first controlled frame starts
    /// it at float.MaxValue.
    /// </summary>
    float _distanceSinceAgilityReset;

    float _headAngle;
    float _headRotationSpeed;

    public void DisableCollisions()
    {
        // With _rigidBody null, LateUpdate returns at once and the player stops moving, ticking
        // timers and reporting positions.
        Destroy(GetComponent<Rigidbody2D>());
        _rigidBody = null;
        _sameTeamCollider.enabled = false;
        _opposingTeamCollider.enabled = false;
    }

    Rigidbody2D _rigidBody;

    /// <summary>
    /// Straight-line distance divided by top speed, ignoring current velocity and the route; 18 m
    /// at 9 gives 2 seconds.
    /// </summary>
    public float PredictedIntersectionTime(Vector2 targetPos)
	{
		var position = (Vector2)transform.position;
        return (targetPos - position).magnitude / _maxSpeed;
	}

    [SerializeField]
    Transform _pathHolder;

	public Vector2 PositionInPast(float absoluteTime)
	{
        return _historicPositions.GetValue(absoluteTime);
	}

	public Vector2 VelocityInPast(float absoluteTime)
	{
        return _historicVelocities.GetValue(absoluteTime);
	}

	public Vector2 PositionInFuture(float t)
	{
        // The route offset is relative to the current position and is looked up at the distance
        // top speed covers in t seconds; the result is clamped into the field.
        var position = (Vector2)transform.position + _playerRoute.PositionAtDistance(t * _maxSpeed);
        return Field.ClampToBounds(position);
	}

    public void ResetAgility()
    {
		_distanceSinceAgilityReset = 0;
    }

    public float MaxSpeed { get { return _maxSpeed; } }

    public bool isBreaking { get; set; }

    public AiPlayer Ai { get; private set; }

    public float HeadAngle
    {
        get
        {
            return _headAngle;
        }
    }

    /// <summary>
    /// These timers count down to zero in LateUpdate; while any of the first three or _stunnedFor
    /// is above zero, the player is not controlled.
    /// </summary>
    float _timeUntilBlockRelease;
    float _timeUntilTackleRecovery;
    float _timeUntilKnockdownRecovery;

    /// <summary>
    /// A block evade, grab or hit can only start when this is exactly zero, which LateUpdate
    /// reaches through Mathf.Max clamping.
    /// </summary>
    float _timeUntilNextBlockAction;
    float _stunnedFor;

    public bool IsBlocking
    {
        get
        {
            return _timeUntilBlockRelease > 0;
        }
    }

    public bool IsTackling
    {
        get
        {
            return _timeUntilTackleRecovery > 0;
        }
    }

    public bool IsKnockedDown
    {
        get
        {
            return _timeUntilKnockdownRecovery > 0;
        }
    }

    [SerializeField]
    Transform shadow;
    [SerializeField]
    Vector3 shadowOffset;

    public Team Team { get { return _team; } }
    public PlayerRoute PlayerRoute
    {
        get
        {
            return _playerRoute;
        }
    }

    /// <summary>
    /// While above zero, LateUpdate turns the body toward _pumpThrowDirection instead of the input
    /// direction.
    /// </summary>
    float _timeLeftPumpingThrow;

    public void ThrowBall(Player target)
    {
        if (Football == null)
        {
			throw new UnityException("unable to set target without ball");
        }

        // Keeps the thrower facing the pass for two seconds.
        _timeLeftPumpingThrow = 2f;

        // The target position is read through this local copy, taken before Throw, so it stays
        // readable even if Throw changes the Football property.
        var football = Football;

        Football.Throw(target);

        _pumpThrowDirection = (football.TargetPosDisplayed - (Vector2)transform.position).normalized;
    }

    Vector2 _pumpThrowDirection;

    public PlayerCategory PlayerCategory { get { return _playerData.Category; } }

    public bool IsQuarterback
    {
        get
        {
            return PlayerCategory == PlayerCategory.Quarterback;
        }
    }

    public bool CanCatch
    {
        get
        {
			return PlayerCategory != PlayerCategory.OffensiveLine;
        }
    }

    public bool canReceiveHike 
    {
        get
        {
            return PlayerCategory == PlayerCategory.RunningBack || PlayerCategory == PlayerCategory.Quarterback;
        }
    }

    public float mass
    {
        get
        {
            return _rigidBody.mass;
        }
        set
        {
            _rigidBody.mass = value;
        }
    }

    /// <summary>
    /// Heading that LateUpdate turns toward this frame; null means no turning and a reset head
    /// angle.
    /// </summary>
    float? _desiredRotation;

    public bool HasCompletedTackle { get; private set; }

    public bool HasCompletedFall { get; private set; }

    float _catchRadius = 0.4f;

    public float catchRadius
    {
        get
        {
            return _catchRadius;
        }
    }

    public Vector2 Position
    {
        get
        {
            return transform.localPosition;
        }
    }

    public Vector2 Velocity 
    {
        get
        {
            return _rigidBody.velocity;
        }
    }

    public Vector2 Facing
    {
        get
        {
            return transform.playerForward();
        }
    }

    /// <summary>
    /// Stays true until the first controlled frame, so the agility distance keeps its start value
    /// until then.
    /// </summary>
    bool isFirstMove = true;

	void OnCollisionStay2D(Collision2D c)
	{
		// Re-running the enter logic every step that contacts last means outcomes repeat as long
		// as the contact does; the tackle recovery and block action timers limit how often.
		OnCollisionEnter2D(c);
	}

    void OnCollisionExit2D(Collision2D c)
    {
		var p = c.gameObject.GetComponent<Player>();

		// Only contacts with an opponent reach the AI, and only when this player is not carrying
		// the ball.
		if (p._team != _team && !HasBall)
		{
			Ai.CollisionExit(p);
		}
    }

    public float DegreesToPosition(Vector2 pos)
    {
        // Relative bearing of pos, measured from the body's facing and wrapped around 0, so a
        // negative value is on one side and a positive value on the other.
        return Mathq.RotationCenteredAt0(Mathq.DegreesFromDirection(pos - (Vector2)transform.position) - transform.eulerAngles.z + 90);
    }

    bool ShouldPerformDominanceAction(float myValue, float otherValue, float maxDifference, float minChance, float maxChance)
    {
        // The stat gap, as a fraction of maxDifference and clamped to between -1 and 1, maps
        // linearly onto minChance to maxChance; agility 14 against 10 with a gap of 8 and range 0
        // to 0.6 gives diff 0.5, so a 0.45 chance.
        var diff = Mathf.Clamp((myValue - otherValue) / maxDifference, -1, 1);
        var chance = Mathf.Lerp(minChance, maxChance, (diff + 1) / 2);

        return UnityEngine.Random.value < chance;
    }

    public void Tackle(Player otherPlayer, bool isCritStrike, float recoveryTime = 1f)
    {
        // Pushes toward the other player, scaled by own mass, and 1.6 times harder on a critical
        // strike.
        _rigidBody.AddForce((otherPlayer.transform.localPosition - transform.localPosition).normalized * _rigidBody.mass * 1500f * (isCritStrike ? 1.6f : 1));
        // A tackle recovery above zero makes later collision handling between this pair skip until
        // it runs out.
        _timeUntilTackleRecovery = recoveryTime;
    }

    void OnCollisionEnter2D(Collision2D c)
    {
        var p = c.gameObject.GetComponent<Player>();

        // Comparing instance IDs handles each pair once, because both players receive the
        // callback; drained or still-recovering players cause no new outcome.
        if (p != null && GetInstanceID() < p.GetInstanceID() && _strength.Value > 0 && p._strength.Value > 0 && _timeUntilTackleRecovery <= 0 && p._timeUntilTackleRecovery <= 0)
        {
            Ai.CollisionEnter(p);
            p.Ai.CollisionEnter(this);

            //Crashed to ball carrier
            var crashedToBallCarrier = p._team != _team && (HasBall || p.HasBall) && Match.Inst.PlayStage == PlayStageEnum.InPlay;

            if (crashedToBallCarrier)
            {
                // Names the tackler as whichever of the two is not holding the ball.
                Player player = HasBall ? p : this;
                Player playerWithBall = HasBall ? this : p;

                // The carrier's agility edge sets the miss chance, up to 60%; the tackler's
                // strength edge sets the critical strike chance, up to 80%. Both are rolled before
                // the tackle force is applied.
                var shouldMiss = ShouldPerformDominanceAction(playerWithBall._agilityStat, player._agilityStat, 8f, 0f, 0.6f);
                var isCritStrike = ShouldPerformDominanceAction(player.MaxStrength, playerWithBall.MaxStrength, 8f, 0f, 0.8f);

                player.Tackle(playerWithBall, isCritStrike);

                if (shouldMiss)
                {
                    // On a miss both players get the low-friction material for one second, so they
                    // slide off each other instead of sticking.
                    playerWithBall._opposingTeamCollider.sharedMaterial = _lowFrictionMaterial;
					playerWithBall._timeUntilFullFriction = 1f;

					playerWithBall._onGotTackledMiss.OnNext(new PlayerTackleInfo
                    {
                        Other = player,
                        IsCritStrike = isCritStrike
                    });

                    player._opposingTeamCollider.sharedMaterial = _lowFrictionMaterial;
					player._timeUntilFullFriction = 1f;

					player._onMadeTackleMiss.OnNext(new PlayerTackleInfo
                    {
                        Other = playerWithBall,
                        IsCritStrike = isCritStrike
                    });
                }
                else if (!isCritStrike && playerWithBall._strength.Value > player._strength.Value)
                {
                    //Crashed to ball carrier and ball carrier won and wasn't crit tackled
                    playerWithBall.RemoveEnergy(player._strength.Value);
                    // The tackler loses its own current strength, which drops it to zero, so it
                    // stays out of later collisions.
                    player.RemoveEnergy(player._strength.Value);

                    playerWithBall._onGotTackledHit.OnNext(new PlayerTackleInfo
                    {
                        Other = player,
                        IsCritStrike = isCritStrike
                    });

                    // Being knocked down for a second takes the tackler out of control.
                    player._timeUntilKnockdownRecovery = 1f;
                    player._onMadeTackleHit.OnNext(new PlayerTackleInfo
                    {
                        Other = playerWithBall,
                        IsCritStrike = isCritStrike
                    });
                }
                else
                {
                    //Crashed to ball carrier and ball carrier was tackled successfully or crit tackled

                    player.RemoveEnergy(playerWithBall._strength.Value);
                    // Draining the carrier to zero keeps it out of further collisions while the
                    // play ends.
                    playerWithBall.RemoveEnergy(playerWithBall._strength.Value);

                    //Play over
                    Match.Inst.EndPlay(PlayEndReasonEnum.Tackled, transform.position);

                    // The end position passed above is that of whichever of the two ran this
                    // handler, not always the carrier.
                    playerWithBall._timeUntilKnockdownRecovery = 1f;
                    playerWithBall._onGotTackledCompletion.OnNext(new PlayerTackleInfo
                    {
                        Other = player,
                        IsCritStrike = isCritStrike
                    });

                    player._onMadeTackleCompletion.OnNext(new PlayerTackleInfo
                    {
                        Other = playerWithBall,
                        IsCritStrike = isCritStrike
                    });
                }
            }
            else if (_team != p._team)
            {
                // The offensive player is the one whose team holds possession.
                Player defensivePlayer = _team.HasPosession ? p : this;
                Player offensivePlayer = _team.HasPosession ? this : p;

                // All three rolls happen up front, and each needs its roller's block action
                // cooldown at exactly zero; evade uses agility, grab and hit use strength.
                bool shouldEvade = offensivePlayer._timeUntilNextBlockAction == 0 && ShouldPerformDominanceAction(offensivePlayer._agilityStat, defensivePlayer._agilityStat, maxDifference:8f, minChance:0f, maxChance:0.6f);
                bool shouldGrab =   offensivePlayer._timeUntilNextBlockAction == 0 && ShouldPerformDominanceAction(offensivePlayer.MaxStrength, defensivePlayer.MaxStrength,     maxDifference:8f, minChance:0.1f, maxChance:0.8f);
                bool shouldHit =     defensivePlayer._timeUntilNextBlockAction == 0 && ShouldPerformDominanceAction(defensivePlayer   .MaxStrength, offensivePlayer.MaxStrength,     maxDifference:8f, minChance:0.1f, maxChance:0.8f);

                const float BlockActionDuration = 1f;

                //offensive evode, defensive miss
                if (shouldEvade)
                {
					defensivePlayer._onMadeBlockEvaded.OnNext(new PlayerBlockInfo
					{
						Other = offensivePlayer,
						IsCritStrike = shouldHit
					});

                    // An evade takes precedence: the defender is stunned and slowed into cooldown,
                    // while the hit and grab rolls are only reported through IsCritStrike.
                    defensivePlayer._stunnedFor = _stunDuration;
                    defensivePlayer._timeUntilNextBlockAction = BlockActionDuration;

					defensivePlayer._opposingTeamCollider.sharedMaterial = _lowFrictionMaterial;

                    // One coin flip sets both the sideways push direction and, when the evade is not
                    // a Swim, the reported SpinLeft or SpinRight evade type, so the animation matches
                    // the push.
                    var direction = UnityEngine.Random.value > 0.5f;

                    // The push runs at right angles to the line between the two players, to the
                    // side the coin flip chose.
                    var evadeDir = ((Vector2)(offensivePlayer.transform.localPosition - defensivePlayer.transform.localPosition).normalized).Rotated(direction ? 90 : -90);

                    // The defender is pushed the opposite way, harder than the offensive player,
                    // which separates them.
                    defensivePlayer._rigidBody.AddForce(-evadeDir * defensivePlayer._rigidBody.mass * 520f);

                    offensivePlayer._onGotBlockedEvaded.OnNext(new PlayerGotBlockedEvadeInfo
                    {
                        Other = defensivePlayer,
                        EvadeType = UnityEngine.Random.value > 0.5f ? EvadeType.Swim : (direction ? EvadeType.SpinLeft : EvadeType.SpinRight)
                    });

                    offensivePlayer._rigidBody.AddForce(evadeDir * offensivePlayer._rigidBody.mass * 250);

                    offensivePlayer._timeUntilNextBlockAction = BlockActionDuration;
                }
                else
                {
                    // Without an evade, a hit and a grab can both apply in the same contact.
                    if (shouldHit)
                    {
						defensivePlayer._onMadeBlockHit.OnNext(new PlayerBlockInfo
						{
							Other = offensivePlayer,
							IsCritStrike = shouldHit
						});
						
						//defensive made hit, offensive miss (defensive strength wins)

                        defensivePlayer._timeUntilNextBlockAction = BlockActionDuration;
                        defensivePlayer._rigidBody.AddForce(defensivePlayer.transform.playerForward() * defensivePlayer._rigidBody.mass * 500);

						offensivePlayer._stunnedFor = _stunDuration;
						offensivePlayer._timeUntilNextBlockAction = BlockActionDuration;
                        // The offensive player is driven along the defender's facing, using the
                        // defender's mass.
                        offensivePlayer._rigidBody.AddForce(defensivePlayer.transform.playerForward() * defensivePlayer._rigidBody.mass * 500);
                    }

                    if (shouldGrab)
                    {
						offensivePlayer._onGotBlockedHit.OnNext(new PlayerBlockInfo
						{
							Other = defensivePlayer,
							IsCritStrike = shouldGrab
						});

                        //offensive block hit, defensive grabbed

                        offensivePlayer._timeUntilNextBlockAction = BlockActionDuration;
                        // A grab pushes the offensive player forward and stuns the defender.
                        offensivePlayer._rigidBody.AddForce(offensivePlayer.transform.playerForward() * offensivePlayer._rigidBody.mass * 500);

						defensivePlayer._stunnedFor = _stunDuration;
						defensivePlayer._timeUntilNextBlockAction = BlockActionDuration;
                    }
                }
            }
        }
    }

    public void RemoveEnergy(int amount)
    {
        // Strength never goes below zero, but the event still reports the full amount asked for.
        _strength.Value = Mathf.Max(_strength.Value - amount, 0);

        // A zero or negative amount raises OnStrengthGained with that amount as given, and
        // _strength goes up by its size when it is negative.
        if (amount > 0)
        {
            _onStrengthLost.OnNext(amount);
        }
        else
        {
            _onStrengthGained.OnNext(amount);
        }
    }

    public void HikeBall(Player hikeTo)
    {
        // The play starts before the ball moves, so the later tackle and catch logic sees the
        // in-play stage.
        if (!_team.IsOffense)
        {
			throw new UnityException("Only offense can hike the ball");
        }

        Match.Inst.StartPlay();

        Football.HikeTo(hikeTo);

		_animator.ShowHut();
        hikeTo._animator.ShowHike();
    }    

	public float CatchProbability
	{
		get
		{
            // Zero for players who cannot catch, the current holder, the thrower, or when the ball
            // is neither a thrown ball in the air nor ready to throw.
            if (!CanCatch || Football.Inst.player == this || Football.Inst.ThrownBy == this || (!(Football.Inst.IsInAir && Football.Inst.IsThrown) && !Football.Inst.CanThrow))
			{
				return 0;
			}

			if (_team.IsOffense)
			{
				// For offense, the best-placed defender sets the odds: the catch chance is 1 minus
				// the highest block chance.
				float maxBlockChance = 0;

				foreach (var defensivePlayer in _team.Opponent.Players)
				{
					maxBlockChance = Mathf.Max(maxBlockChance, BlockChance(defensivePlayer));
				}				

				return 1f - maxBlockChance;
			}
			else
			{
				float maxInterceptionChance = 0;

				// For defense, BlockChance runs on each eligible opponent with this player as the
				// defender, so the highest chance of reaching any target becomes the interception
				// odds.
				foreach (var offensivePlayer in _team.Opponent.Players)
				{
                    if (offensivePlayer.CanCatch && !offensivePlayer.IsQuarterback)
					{
						maxInterceptionChance = Mathf.Max(maxInterceptionChance, BlockChance(offensivePlayer));
					}
				}

				return maxInterceptionChance;
			}
		}
	}

    public PlayerPassOutcome PassOutcome()
    {
        if (!Football.Inst.IsInAir || !CanCatch || !_team.IsOffense)
        {
			throw new UnityException("unable to catch - pass not in air");
        }

        // Random.value falls within 0 to 1, so a catch probability of 1 always completes.
        if (UnityEngine.Random.value <= CatchProbability)
        {
            return new PlayerPassOutcome
            {
                targetedPlayer = this,
                defender = null,
                passOutcome = PassOutcomeEnum.Completion
            };
        }

        Player interceptor = null;
        float maxBlockChance = 0;

        // Only a strictly higher chance replaces the current pick, so on ties the first defender
        // in the list is named; if all chances are zero none is found and an exception is thrown.
        foreach (var defensivePlayer in _team.Opponent.Players)
        {
			var blockChance = BlockChance(defensivePlayer);
			if (blockChance > maxBlockChance)
			{
				interceptor = defensivePlayer;
				maxBlockChance = blockChance;
			}
        }

		if (interceptor == null)
		{
			throw new UnityException("unable to find defender");
		}

        return new PlayerPassOutcome
        {
            targetedPlayer = this,
            defender = interceptor,
            passOutcome = PassOutcomeEnum.Deflected
        };
    }

    float BlockChance(Player defensivePlayer)
    {
        var blockChanceFullDistance = 11f;
        var blockChanceNegligibleDistance = 8f;
        var blockChanceMinDistance = 10f;

        // Distance from the defender to where this player will be once the ball's lead time has
        // passed.
        var dist = (((Vector2)(defensivePlayer.transform.localPosition)) - PositionInFuture(Football.LeadTime)).magnitude;

		var abilityDifference = (defensivePlayer._playerData.CatchAbility - _playerData.CatchAbility);

		//note: unit is meters
		var abilityInfluenceOnDistance = 0.3f;

        // Each point of catch ability the defender has over the target counts as 0.3 m closer.
        var distanceCoefficient = dist - abilityInfluenceOnDistance * abilityDifference;

        // This factor is 1 up to 8 m of real distance and falls linearly to 0 at 11 m.
        var chanceAboveZero = 1f - Mathf.Clamp01((dist - blockChanceNegligibleDistance) / (blockChanceFullDistance - blockChanceNegligibleDistance));

        // For example, 9 m and a 2-point ability edge give a coefficient of 8.4, so (10 - 8.4)/10
        // = 0.16 times 2/3, about 0.107.
        return Mathf.Clamp01((blockChanceMinDistance - distanceCoefficient) / blockChanceMinDistance) * chanceAboveZero;
    }

    void LateUpdate()
    {
        if (_rigidBody == null)
        {
            return;
        }

		// Both target markers are hidden first; only the one matching the current side may be
		// shown again below.
		_offensePlayerTarget.gameObject.SetActive(false);
		var myPlayerTarget = _team.IsOffense ? _offensePlayerTarget : _defensePlayerTarget;
		var otherPlayerTarget = _team.IsOffense ? _defensePlayerTarget : _offensePlayerTarget;
		otherPlayerTarget.gameObject.SetActive(false);

		if (CanCatch && (Football.Inst.CanThrow || Football.Inst.IsInAir))
		{
            myPlayerTarget.gameObject.SetActive(true);
            myPlayerTarget.CompletionProbability = CatchProbability;
            myPlayerTarget.PassOrigin = Football.Inst.transform.localPosition;
		}
		else
		{
			myPlayerTarget.gameObject.SetActive(false);
		}

        // History is stamped with time since level load, so PositionInPast and VelocityInPast must
        // be asked in that same time base.
        _historicPositions.RecordValue(_rigidBody.position, Time.timeSinceLevelLoad);
        _historicVelocities.RecordValue(_rigidBody.velocity, Time.timeSinceLevelLoad);

        _timeUntilBlockRelease = Mathf.Max(0, _timeUntilBlockRelease - Time.deltaTime);
        _timeUntilKnockdownRecovery = Mathf.Max(0, _timeUntilKnockdownRecovery - Time.deltaTime);
        _timeUntilTackleRecovery = Mathf.Max(0, _timeUntilTackleRecovery - Time.deltaTime);
        _timeLeftPumpingThrow = Mathf.Max(0, _timeLeftPumpingThrow - Time.deltaTime);
        _timeUntilNextBlockAction = Mathf.Max(0, _timeUntilNextBlockAction - Time.deltaTime);
        _stunnedFor = Mathf.Max(0, _stunnedFor - Time.deltaTime);
		_timeUntilFullFriction = Mathf.Max(0, _timeUntilFullFriction - Time.deltaTime);

        // The carried ball is reparented to the arm every frame and placed just in front of it,
        // matching the body's rotation.
        if (Football != null)
        {
            Football.transform.parent = _arm;
            Football.transform.localPosition = new Vector3(0.2f, 0, 0);
            Football.transform.rotation = transform.rotation;
        }

        shadow.transform.position = transform.position + shadowOffset;

        if (isFirstMove) 
        {
            _distanceSinceAgilityReset = float.MaxValue;
        }

        // Control needs every timer at zero, some strength left and the play in progress, or the
        // ball carrier after the play; freezing overrides all of it.
        var isControlled = _timeUntilBlockRelease == 0 && _timeUntilKnockdownRecovery == 0 && _timeUntilTackleRecovery == 0 && _stunnedFor == 0 && _strength.Value > 0 && ((HasBall && Match.Inst.PlayStage == PlayStageEnum.AfterPlay) || (Match.Inst.PlayStage == PlayStageEnum.InPlay)) && !IsFrozen;            

        // The high-friction material comes back only once the slide window from a missed tackle
        // has run out.
        if (isControlled && _timeUntilFullFriction <= 0)
        {
			_opposingTeamCollider.sharedMaterial = _highFrictionMaterial;
        }

        if (isControlled)
        {
            isFirstMove = false;

            // A touchdown is checked before out of bounds, so a carrier in the end zone scores
            // even near the edge.
            if (HasBall && Field.IsInTagetEndZone(_team, transform.position))
            {
                Match.Inst.EndPlay(PlayEndReasonEnum.Touchdown, transform.position);

				_playerRoute.ClampForEndZone();
            }
            else if(HasBall && Field.IsOutOfBounds(transform.position))
            {
                Match.Inst.EndPlay(PlayEndReasonEnum.OutOfBounds, transform.position);
            }

            _desiredRotation = null;
            _rigidBody.drag = 2;

            if (_inputDirection != Vector2.zero && Time.deltaTime > 0 && !HasCompletedTackle && !HasCompletedFall)
            {
                // The route is used up at top speed whatever the actual velocity, so the route and
                // PositionInFuture stay in step with time.
                var distance = Time.deltaTime * _maxSpeed;
                _playerRoute.ConsumeDistance(distance);
                _distanceSinceAgilityReset += distance;

                _rigidBody.drag = 0;

                _desiredRotation = _inputDirection.Rotation();

                var currentVelocity = _rigidBody.velocity;
                var desiredVelocity = _inputDirection * _maxSpeed;

                // Braking aims for zero velocity, but the input direction still steers the body.
                if (isBreaking)
                {
                    desiredVelocity = Vector2.zero;
                }

                var requestedAcceleration = (desiredVelocity - currentVelocity);
                // Since the impulse below is multiplied by mass, this caps the change in velocity
                // per frame; from rest with input (1,0), a requested 9 sits under a cap of 30 and
                // is reached in one step.
                var allowedAcceleration = Vector2.ClampMagnitude(requestedAcceleration, _maxAcceleration * (_timeUntilBlockRelease > 0 ? 0.2f : 1f));

                _rigidBody.AddForce(allowedAcceleration * mass, ForceMode2D.Impulse);
            }

            if (HasCompletedTackle)
            {
                // A very high drag holds a player who has completed a tackle in place.
                _rigidBody.drag = 1000;
            }

            if (_timeLeftPumpingThrow > 0)
            {
                _desiredRotation = _pumpThrowDirection.Rotation();
            }
        }
        else
        {
            _desiredRotation = null;            
            // The stronger drag slows uncontrolled players, such as stunned or knocked-down ones,
            // without any input.
            _rigidBody.drag = 8;
        }

        if (_desiredRotation != null)
        {
            // The body turns toward the heading by at most the per-frame rotation budget; the head
            // tracks the same heading at its own speed.
            var speedDegrees = _maxRotationChange * Time.deltaTime;

            var bodyAngle = (transform.playerForward()).Rotation();

            transform.RotationZ(Mathq.SeekAngle(bodyAngle, _desiredRotation.Value, speedDegrees));

            var headAngle = bodyAngle + _headAngle;

            // The head angle is kept relative to the body angle from before this frame's turn.
            _headAngle = Mathq.SeekAngle(headAngle, _desiredRotation.Value, _headRotationSpeed * Time.deltaTime) - bodyAngle;
        }
        else
        {
            _headAngle = 0;
        }


        // Positions on or past an edge are flagged before clamping, which makes CurrentSpeed
        // report zero.
        _hitBounds = transform.position.x >= Field.MaxX || transform.position.x <= Field.MinX || transform.position.y >= Field.MaxY || transform.position.y <= Field.MinY;
        transform.position = Field.ClampToBounds(transform.position);

        // Subscribers get the clamped position after all of this frame's movement and rotation.
        _onPositionUpdated.OnNext(transform.position);
    }
}
