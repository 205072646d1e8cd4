/*
 * Steers one AI football player each frame from an assigned task, with small helpers for
 * rectangular coverage zones and debug colors. A director calls SetTask, which may be accepted
 * only by chance. Update then steers every frame by passing a direction to PlayerRoute through
 * Seek. Seek aims at where the target was one reaction time ago, extrapolated forward, and leads
 * it further, optionally clamped into a zone. Contacts reported through CollisionEnter are timed,
 * and a long contact with someone other than the marked man is reported to the director as blown
 * coverage.
 */
using System;
using UnityEngine;


public struct Zone
{
    /// <summary>
    /// Normalises any two opposite corners into a Rect with non-negative size; for example, (10,5)
    /// and (2,8) give x 2, y 5, width 8, height 3.
    /// </summary>
    public Zone(Vector2 v1, Vector2 v2)
    {
        rect = new Rect(Mathf.Min(v1.x, v2.x), Mathf.Min(v1.y,v2.y), Mathf.Abs(v1.x - v2.x), Mathf.Abs(v1.y - v2.y));
    }

    public Rect rect 
    { 
        get; 
        private set; 
    }

    public Vector2 idlePos
    {
        get;
        private set;
    }

    public Zone(Vector2 v1, Vector2 v2, Vector2 idlePos) : this(v1,v2)
    {
        this.idlePos = idlePos;
    }

    /// <summary>
    /// Clamps p into the zone and reports Inset, the signed distance to the nearest edge, which is
    /// positive inside and negative outside. For a 0..10 by 0..20 zone, p (3,5) gives Inset 3,
    /// while p (-2,5) gives Inset -2 and Clamped (0,5).
    /// </summary>
    public ClampedPosition clamp(Vector2 p)
    {

        float x = Mathf.Clamp(p.x, rect.xMin, rect.xMax);
        float y = Mathf.Clamp(p.y, rect.yMin, rect.yMax);

        float tx = Mathf.Min(p.x - rect.xMin, rect.xMax - p.x);
        float ty = Mathf.Min(p.y - rect.yMin, rect.yMax - p.y);

        return new ClampedPosition() { 
            Inset = Mathf.Min(tx, ty),
            Clamped = new Vector2(x, y)
        };
    }

    public struct ClampedPosition
    {
        public float Inset { get; set; }
        public Vector2 Clamped { get; set; }
        public Vector2 IdlePos { get; set; }
    }
}



/// <summary>
/// Returns red, green, blue, cyan, yellow and magenta in turn, repeating after six calls, so
/// neighbouring AI players draw their gizmos in different colors.
/// </summary>
public static class GizmoColorProvider
{
    private static System.Collections.Generic.List<Color> _colors;

    private static int _nextColor = 0;

    static GizmoColorProvider()
    {
        _colors = new System.Collections.Generic.List<Color>()
        {
            Color.red, Color.green, Color.blue, Color.cyan, Color.yellow, Color.magenta
        };
    }

    public static Color Next()
    {
        return _colors[(_nextColor++) % _colors.Count];
    }
}


public struct PlayerCollidingTime
{
    public Player p { get; set; }
    public float collisionStartTime {get; set; }
}

public class AiPlayer : MonoBehaviour
{
    private Player _manTarget;
    private Zone? _zone;
    [ReadOnly]
    [SerializeField]
    private PlayerAiTask _task;
    /// <summary>
    /// _reactionTime is how far in the past targets are observed, and _alertedness scales the
    /// chance that SetTask is accepted. Both are drawn once in Awake from the stage's AI ranges and
    /// stay zero when no stage is set.
    /// </summary>
    private float _reactionTime;
    private float _alertedness;
    private float _depthOffset = 0;
    private System.Collections.Generic.List<PlayerCollidingTime> _playerCollisions = new System.Collections.Generic.List<PlayerCollidingTime>();
    private Color _gizmoColor;

    public Player ManTarget { get { return _manTarget; } }
    public AiPlayDirector director { get; set; }



    public Player Player { get; private set; }
	public PlayerRoute PlayerRoute { get; private set; }



    // Use this for initialization
    public void Awake()
    {
        _gizmoColor = GizmoColorProvider.Next();
        PlayerRoute = GetComponent<PlayerRoute>();
        if (MatchLaunchParams.Inst.Stage != null)
        {
            var ai = MatchLaunchParams.Inst.Stage.StageAiType;
            _reactionTime = UnityEngine.Random.Range(ai.AiReactionTimeMin, ai.AiReactionTimeMax);
            _alertedness = UnityEngine.Random.Range(ai.AiSwitchTaskAlertnessMin, ai.AiSwitchTaskAlertnessMax);
            Player = GetComponent<Player>();
        }
    }

	public void CollisionEnter(Player p)
	{
        _playerCollisions.Add(new PlayerCollidingTime() { collisionStartTime = Time.timeSinceLevelLoad, p = p});

	}

    public void CollisionExit(Player p)
    {
        // The index advances only when nothing is removed, so consecutive matching entries are not
        // skipped and every entry for p goes.
        for (int i = 0; i < _playerCollisions.Count;)
        {
            if (_playerCollisions[i].p == p)
            {
                _playerCollisions.RemoveAt(i);
            }
            else
            {
                ++i;
            }
        }
    }

    private void Seek(Player dest, Vector2? offset = null, bool ignoreY = false, Zone? zone = null)
    {

		// Sees dest as it was _reactionTime seconds ago and projects it forward by that same time
		// at its old velocity. With 0.3 s and a past velocity of (0,5), the aim point is 1.5 units
		// ahead of the past position.
		var destVelocity = dest.VelocityInPast(Time.timeSinceLevelLoad - _reactionTime);

		var destPos = dest.PositionInPast(Time.timeSinceLevelLoad - _reactionTime) + (offset.HasValue ? offset.Value : Vector2.zero) + destVelocity * _reactionTime;
		Seek(destPos, destVelocity, ignoreY, zone);
    }


    private void Seek(Vector2 targetPos, Vector2? targetVelocity = null, bool ignoreY = false, Zone? zone = null) 
    {
        Vector2 pos = transform.position.ToVector2();
        // Half the predicted time to reach the target sets how far ahead of a moving target to
        // aim.
        float ttl = Player.PredictedIntersectionTime(targetPos) * .5f;

        Vector2 finalTargetPos = (targetVelocity.HasValue ? targetVelocity.Value : Vector2.zero) * ttl + targetPos;
        if (zone != null) 
        {
            // If we are chasing a player in an expanding zone, and we reach the boundaries, the zone should take over
            finalTargetPos = zone.Value.clamp(finalTargetPos).Clamped;
        }
        var dir = (finalTargetPos - pos).normalized;
        // ignoreY keeps only the lateral component, so the player shadows the target's x. The
        // vector is not renormalized afterwards.
        if (ignoreY)
        {
            dir.y = 0;
        }
        this.PlayerRoute.SetContinuedDirection(dir);
    }

    /// <summary>
    /// A probability of exactly 1 always applies the task. Otherwise the task applies when a random
    /// value is at most probability times _alertedness, so small per-frame chances add up over
    /// several frames. Accepting a task clears route waypoints and re-enables the component.
    /// </summary>
    public void SetTask(PlayerAiTask task, Player man = null, float depthOffset = 0, Zone? zone = null, float probability = 1.0f)
    {
        // Play the dice
        if (probability == 1.0f || (UnityEngine.Random.value <= probability * _alertedness))
        {
            this.PlayerRoute.ClearWayPoints();
            _manTarget = man;
            _zone = zone;
            _task = task;
            enabled = true;
            _depthOffset = depthOffset;
        }

    }

    // Update is called once per frame
    private void Update()
    {

        if (!enabled)
        {
            return;
        }
        // A contact lasting over half a second with someone other than the man target warns the
        // director, and that entry is dropped so it is reported once. Entries are kept while there
        // is no man target.
        for (int i = 0; i < _playerCollisions.Count;)
        {
            var time = Time.timeSinceLevelLoad;
            var c = _playerCollisions[i];
            if (time - c.collisionStartTime > 0.5f)
            {
                if (_manTarget != null && _manTarget != _playerCollisions[i].p)
                {
                    director.WarnBlownCoverage(this);
                    _playerCollisions.RemoveAt(i);
                    continue;
                }
            }
            ++i;

        }
        if (_task == PlayerAiTask.ManCoverReceiver) 
        {
            // The offset points from the ball toward the receiver. A positive depth therefore
            // keeps the defender beyond the receiver, and a negative depth keeps it in front.
            var v = _manTarget.transform.position - Football.Inst.transform.position;
            Vector3 receiverDir = v.normalized;
            Seek(_manTarget, receiverDir * _depthOffset);
        }
        else if (_task == PlayerAiTask.ManSpyRunner)
        {
            Seek(_manTarget, Vector2.zero, true);
        }
        else if (_task == PlayerAiTask.ManPursue)
        {
            Seek(_manTarget);
        }
        else if (_task == PlayerAiTask.CatchBall)
        {
            Seek(Football.Inst.TargetPosWithLead);
        }
        else if (_task == PlayerAiTask.ManCoverRecieverZone)
        {
            if (_manTarget == null)
            {
                // A new mark is taken only once it is strictly inside the zone, that is, when
                // Inset is above zero.
                var closestPlayer = Team.Offense.ClosestUncoveredCatchingPlayer(_zone.Value);
                if (closestPlayer != null)
                {
                    // biggest return value = closest to being covered
                    var ret = _zone.Value.clamp(closestPlayer.transform.position);
                    if (ret.Inset > 0)
                    {
                        _manTarget = closestPlayer;
                    }
                }
            }

            if (_manTarget != null)
            {
                // negative return = how far away into depth zone
                var ret = _zone.Value.clamp(_manTarget.transform.position);
                // The mark is released once it is more than 2 units outside the zone, and the
                // defender heads back to the idle point.
                if (ret.Inset < -2)
                {
                    _manTarget = null;
                    Seek(_zone.Value.idlePos);
                    return;
                }
            }

            if (_manTarget != null)
            {
                // Aims 2 units behind the mark against the team's direction, then clamps the aim
                // into the zone.
                Seek(_manTarget, new Vector2(0, -Player.Team.Direction * 2.0f), false, _zone.Value);
            }
            else
            {
                Seek(_zone.Value.idlePos);
            }
        }
        else if (_task == PlayerAiTask.RunBlock)
        {
            if (Football.Inst.player != null)
            {
                _manTarget = Football.Inst.player;
            }
            if (_manTarget != null)
            {
                Seek(_manTarget);
            }
        }
        else if (_task == PlayerAiTask.PassRush)
        {
            _manTarget = Team.Offense.Player(PlayerCategory.Quarterback);
            if (_manTarget != null)
            {
                Seek(_manTarget);
            }
        }
        else if (_task == PlayerAiTask.RushInLaneContainRight)
        {
            if (Football.Inst.player != null) 
            {
                // While the carrier is less than 1 unit ahead along the team's direction, the
                // defender chases him. Otherwise it runs diagonally until the carrier is far
                // enough across in x, then runs straight upfield. With Direction 1, a carrier 5
                // ahead and 3 to the left gives -3 > -1 false, so the defender runs straight.
                if ((Football.Inst.player.transform.position.y - this.transform.position.y) * Player.Team.Direction < 1.0f)
                {
                    Seek(Football.Inst.player);
                }
                else if ((Football.Inst.player.transform.position.x - this.transform.position.x) * Player.Team.Direction > -1.0f)
                {
                    this.PlayerRoute.SetContinuedDirection(new Vector2(1f * Player.Team.Direction, 1f * Player.Team.Direction).normalized);
                }
                else
                {
                    this.PlayerRoute.SetContinuedDirection(new Vector2(0, 1f * Player.Team.Direction));
                }
            }
        }
        else if (_task == PlayerAiTask.RushInLaneContainLeft)
        {
            if (Football.Inst.player != null) 
            {
                // Mirrors the right-hand lane: the diagonal points left and is used while the
                // carrier's x offset times Direction stays below 1.
                if ((Football.Inst.player.transform.position.y - this.transform.position.y) * Player.Team.Direction < 1.0f)
                {
                    Seek(Football.Inst.player);
                }
                else if ((Football.Inst.player.transform.position.x - this.transform.position.x) * Player.Team.Direction < 1.0f)
                {
                    this.PlayerRoute.SetContinuedDirection(new Vector2(-1f * Player.Team.Direction, 1f * Player.Team.Direction).normalized);
                }
                else
                {
                    this.PlayerRoute.SetContinuedDirection(new Vector2(0, 1f * Player.Team.Direction));
                }
            }
        }
        else if (_task == PlayerAiTask.InterceptionReturn) 
        {
            this.PlayerRoute.SetContinuedDirection(new Vector2(0, 1.0f * Player.Team.Direction));    
        }
    }


    public void OnDrawGizmos()    
    {
        
        // Draws a ray to the mark and, when a zone is set, a translucent box for it plus a sphere
        // and ray to its idle point.
        Gizmos.color = _gizmoColor;
        if (_manTarget != null) 
        {
            Gizmos.DrawRay(transform.position, _manTarget.transform.position - transform.position);
        }
        if (_zone.HasValue)
        {
            Gizmos.color = Gizmos.color.A(.3f);
            Gizmos.DrawCube(_zone.Value.rect.center, _zone.Value.rect.size);
            Gizmos.color = Gizmos.color.A(.7f);
            Gizmos.DrawSphere(_zone.Value.idlePos, 3.0f);
            Gizmos.DrawRay(transform.position, _zone.Value.idlePos.ToVector3() - transform.position);
        }
    }
}
