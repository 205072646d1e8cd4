/*
 * Keeps a player's planned path as a list of waypoints stored as offsets from the player, spaced
 * 0.4 apart, and drives the player's input along it. SetTargetPos and SetRoute extend the path,
 * ConsumeDistance shifts it back as the player advances, and LateUpdate steers toward the first
 * waypoint and redraws the dashes every frame. An optional forced route restricts targets to
 * forward progress along fixed segments. Once the waypoints run out, the player follows the
 * continued direction, which is also drawn as an arrow.
 */
using System;
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Serialization;

public class PlayerRoute : MonoBehaviour
{
	const float _distanceBetweenWaypoints = 0.4f;

	[SerializeField] Transform dashTemplate;
	[SerializeField] Transform dashArrowTemplate;
	[SerializeField] Transform pathHolder;
	/// <summary>
	/// Paired index by index with _colorDistance; see ColorFromLength.
	/// </summary>
	[SerializeField] List<Color> _colors;
	[SerializeField] List<float> _colorDistance;
	[SerializeField] Transform _highlight;
	[SerializeField] SpriteRenderer _highlightGlow;

	Transform _transform;
	Player _player;
	/// <summary>
	/// Positions are relative to the player's current position, not world positions, so they must
	/// be shifted whenever the player moves (ConsumeDistance).
	/// </summary>
	List<WayPoint> _wayPoints = new List<WayPoint>();
	/// <summary>
	/// Kept parallel to _glows: every insert or removal is made at the same index in both lists.
	/// </summary>
	List<Transform> _dashes = new List<Transform>();
	List<SpriteRenderer> _glows = new List<SpriteRenderer>();

	/// <summary>
	/// Field positions of a fixed route, walked one segment at a time; it needs at least two
	/// points, because SetTargetPos reads the current index and the one after it.
	/// </summary>
	List<Vector2> _forcedRouteWayPoints;
	int _currentForcedRouteWayPoint;
	/// <summary>
	/// Furthest projection reached along the current forced segment, so a target can never pull the
	/// route backwards.
	/// </summary>
	float _forceRouteWaypointLastProjected;

	Vector2 _continuedDirection;
	Transform _continuedDirectionDash;
	SpriteRenderer _continuedDirectionDashGlow;

	float _routeLength;

	Subject<Vector2> _onAfterTargetChange = new Subject<Vector2>();
	Subject<Unit> _onAfterForcedRouteComplete = new Subject<Unit>();

	bool _pathIsNew = true;
	private bool _isSelected;

	void Awake()
	{
		_transform = GetComponent<Transform>();
		_player = this.GetComponent<Player>();
		_highlight.gameObject.SetActive(false);
	}

	public void SetForcedRoute(List<Vector2> waypoints)
	{
		_currentForcedRouteWayPoint = 0;
		_forcedRouteWayPoints = waypoints;
		_forceRouteWaypointLastProjected = 0;
	}

	/// <summary>
	/// World position one waypoint step beyond the last waypoint, along the continued direction.
	/// </summary>
	public Vector2 EndPos { get { return transform.position.ToVector2() + (
		_wayPoints.Count > 0 ? _wayPoints[_wayPoints.Count - 1].pos : Vector2.zero) + _continuedDirection * _distanceBetweenWaypoints; } }
	public IObservable<Vector2> OnAfterTargetChange { get { return _onAfterTargetChange; } }
	public IObservable<Unit> OnAfterForcedRouteComplete { get { return _onAfterForcedRouteComplete; } }

	public void SetContinuedDirection(Vector2 direction)
	{
		_continuedDirection = direction;
	}

	public void SetTargetPos(Vector2 fieldPos)
	{
		// Projects the target onto the current forced segment. Example: for a segment from (0,0)
		// to (0,4), a target at (1,2) projects to 2 and becomes (0,2); a later target at (0,1)
		// projects to 1, which is less than 2, so the target stays at (0,2).
		if (_forcedRouteWayPoints != null)
		{
			Vector2 from = _forcedRouteWayPoints[_currentForcedRouteWayPoint];
			Vector2 to = _forcedRouteWayPoints[_currentForcedRouteWayPoint + 1];
			float totalMagnitude = (to - from).magnitude;
			Vector2 along = (to - from) / totalMagnitude;
			float lengthForward = Vector2.Dot(along, fieldPos - from);
			// On reaching the segment end, the target snaps to that end and the next segment
			// begins; passing the final point drops the forced route and fires the completion
			// event.
			if (lengthForward >= totalMagnitude)
			{
				++_currentForcedRouteWayPoint;
				_forceRouteWaypointLastProjected = 0;
				fieldPos = to;
				if (_currentForcedRouteWayPoint >= _forcedRouteWayPoints.Count - 1)
				{
					_forcedRouteWayPoints = null;
					_onAfterForcedRouteComplete.OnNext(Unit.Default);
				}
			}
			else if (lengthForward > _forceRouteWaypointLastProjected)
			{
				_forceRouteWaypointLastProjected = lengthForward;
				fieldPos = lengthForward * along + from;
			}
			else
			{
				fieldPos = _forceRouteWaypointLastProjected * along + from;
			}
		}

		Vector2 addDir;
		Vector2 targetDif = fieldPos - _transform.position.ToVector2();
		Vector2 last = _wayPoints.Count > 0 ? _wayPoints[_wayPoints.Count - 1].pos : Vector2.zero;
		// Steps from the last waypoint toward the target in 0.4 increments until within 0.4 of it.
		// Example: from an empty path with the target offset at (1,0), waypoints land at (0.4,0)
		// and (0.8,0); the remaining 0.2 adds none.
		while ((targetDif - last).sqrMagnitude > _distanceBetweenWaypoints * _distanceBetweenWaypoints)
		{
			addDir = (targetDif - last).normalized;
			last += addDir * _distanceBetweenWaypoints;
			_wayPoints.Add(new WayPoint()
			{
				pos = last,
				direction = addDir,
				rotation = Mathq.QuaternionFromDirection(addDir)
			});
			// The last step direction becomes the direction the player keeps after the path ends.
			_continuedDirection = addDir;
		}
		_onAfterTargetChange.OnNext(fieldPos);
	}

	public bool IsSelected
	{
		get
		{
			return _isSelected;
		}
		set
		{
			_isSelected = value;
			_highlight.gameObject.SetActive(_isSelected);
		}
	}

	public void ClearWayPoints()
	{
		_pathIsNew = true;
		_forceRouteWaypointLastProjected = 0;
		_currentForcedRouteWayPoint = 0;
		while (_wayPoints.Count > 0)
		{
			RemoveWayPoint();
		}
		_continuedDirection = Vector2.zero;
	}

	void RemoveWayPoint()
	{
		_wayPoints.RemoveAt(0);
	}

	public void SetRoute(RouteType route)
	{
		foreach (var pos in route.positions)
		{
			// Each route point is taken relative to the player's current position, with both axes
			// multiplied by the team direction so the same route mirrors for the opposing team.
			SetTargetPos(transform.position.ToVector2() + new Vector2(pos.x * _player.Team.Direction, pos.y * _player.Team.Direction));
		}
	}

	public RouteType GetRoute()
	{
		return new RouteType()
		{
			positions = _wayPoints.Select((w) => { return w.pos; }).ToList(),
			stop = _continuedDirection == Vector2.zero
		};
	}

	void OnDestroy()
	{
		ClearWayPoints();
		if (_continuedDirectionDash != null)
		{
			Destroy(_continuedDirectionDash.gameObject);
			_continuedDirectionDash = null;
		}
		while (_dashes.Count > 0)
		{
			Destroy(_dashes[0].gameObject);
			_dashes.RemoveAt(0);
		}
		_glows.Clear();
	}

	public void ClampForEndZone() {
		// Cuts the route at 3.5 units of path length and rebuilds it toward that point, with no
		// continued direction.
		Vector2 clampTo = PositionAtDistance(3.5f);
		_wayPoints.Clear();
		SetTargetPos(transform.position.ToVector2() + clampTo);
		_continuedDirection = Vector3.zero;
	}

	public Vector2 PositionAtDistance(float dist) {
		Vector2 on = Vector2.zero;
		float cur = 0f;
		// Walks the waypoint polyline from the player, measuring real segment lengths, and
		// interpolates within the segment that contains dist.
		for (int i = 0; i < _wayPoints.Count; ++i)
		{
			Vector2 next = _wayPoints[i].pos;
			float nc = cur + (next - on).magnitude;
			if (dist < nc)
			{
				return Vector2.Lerp(on, next, (dist - cur) / (nc - cur));
			}
			on = next;
			cur = nc;
		}
		// Past the end, extrapolates along the continued direction; with no waypoints this is dist
		// times that direction.
		return (dist - cur) * _continuedDirection + on;
	}

	public void ConsumeDistance(float dist)
	{
		// The first waypoint's offset is the vector from the player to it. Example: with the first
		// waypoint at (0,0.4) and dist 0.5, it is removed, every other offset moves back by
		// (0,0.4), and the loop continues with the 0.1 left over.
		while (_wayPoints.Count > 0 && dist > 0)
		{
			float mag = _wayPoints[0].pos.magnitude;
			Vector2 dir = _wayPoints[0].pos.normalized;
			float distToThis = dist;
			if (distToThis > mag)
			{
				RemoveWayPoint();
				distToThis = mag;
			}
			Vector2 addDelta = distToThis * dir;
			foreach (WayPoint w in _wayPoints)
			{
				// This works inside a foreach only because WayPoint is a class: each w is a
				// reference, and its pos can be changed.
				w.pos -= addDelta;
			}
			dist -= distToThis;
		}
	}

	void LateUpdate()
	{
		// Spins the highlight 90 degrees per second.
		_highlight.RotationZ(Time.timeSinceLevelLoad * 360 / 4);

		if (_wayPoints.Count == 0)
		{
			_player.SetInputDirection(_continuedDirection);
		}
		else
		{
			_player.SetInputDirection(_wayPoints[0].direction);
		}

		RedrawWayPointPositions();
	}

	void TweenDash(Transform dash, bool isArrow = false)
	{
		// The first scale step lasts _distanceBetweenWaypoints seconds, then the dash eases back
		// to unit scale over 0.6 s.
		DOTween.Sequence()
			.Append(dash.DOScale(new Vector3(isArrow ? 2 : 1.3f, isArrow ? 3 : 5, 1), _distanceBetweenWaypoints).SetEase(Ease.InOutSine))
			.Append(dash.DOScale(Vector3.one, 0.6f).SetEase(Ease.InOutSine))
			;
	}
	Color ColorFromLength(float length)
	{
		if (_colorDistance.Count != _colors.Count)
		{
			Debug.LogError("color distances shoudl equal color length", this);
		}
		// Returns the first color whose threshold exceeds length, else the last color; the last
		// threshold is never read. Example: thresholds [2,5,…] and length 3 give the second color.
		for (int i = 0; i < _colors.Count - 1; ++i) {
			if (length < _colorDistance[i]) {
				return _colors[i];
			}
		}
		return _colors[_colors.Count - 1];
	}

	public void RedrawWayPointPositions()
	{
		float dashSpace = 1.5f;
		int arrowCount = _continuedDirection != Vector2.zero ? 1 : 0;
		// The path is treated as the waypoint count times 0.4 in length. Example: 10 waypoints
		// give 4/1.5 = 2.67, so 2 dashes with a remainder of 0.67.
		int normalCount = (int)Mathf.Floor(_wayPoints.Count * _distanceBetweenWaypoints / dashSpace);
		float lastModulo = _wayPoints.Count * _distanceBetweenWaypoints / dashSpace - normalCount;
		// On a freshly started path, existing dashes replay the pop tween once; _pathIsNew is
		// cleared below and set again by ClearWayPoints.
		if (_pathIsNew && _continuedDirection != Vector2.zero) {
			foreach (Transform dash in _dashes) {
				TweenDash(dash);
			}
		}
		while (_dashes.Count < normalCount + arrowCount)
		{
			Transform newTransform = this.InstantiateT(dashTemplate, _player.Team.layer);
			newTransform.parent = pathHolder;
			TweenDash(newTransform);
			_dashes.Insert(0, newTransform);
			_glows.Insert(0, newTransform.GetChild(0).GetComponent<SpriteRenderer>());
		}
		while (_dashes.Count > normalCount + arrowCount)
		{
			Destroy(_dashes[0].gameObject);
			_dashes.RemoveAt(0);
			_glows.RemoveAt(0);
		}

		for (int i = 0; i < normalCount; ++i)
		{
			Transform dash = _dashes[i];

			// Dash i sits (i + remainder) × 1.5 along the path from the player, which anchors the
			// spacing to the far end. In the example, dash 0 sits at 1.0, waypoint index 2.5, so
			// halfway between waypoints 2 and 3.
			float allModulo = (i + lastModulo) * dashSpace;
			float whichWayPoint = allModulo / _distanceBetweenWaypoints;
			float floorWaypoint = Mathf.Floor(whichWayPoint);

			// Indices are clamped so the upper neighbour of the last waypoint is the waypoint
			// itself.
			WayPoint lowerWayPoint = _wayPoints[(int)Mathf.Min(floorWaypoint, _wayPoints.Count - 1)];
			WayPoint greaterWayPoint = _wayPoints[(int)Mathf.Min(floorWaypoint + 1, _wayPoints.Count - 1)];
			dash.position = transform.position.ToVector2() + Vector2.Lerp(lowerWayPoint.pos, greaterWayPoint.pos, whichWayPoint - floorWaypoint);
			dash.rotation = Quaternion.Lerp(lowerWayPoint.rotation, greaterWayPoint.rotation, whichWayPoint - floorWaypoint);
			_glows[i].color = ColorFromLength(allModulo);
		}

		// Colors the arrow part with the total dash length plus the distance to the first
		// waypoint.
		float lastKnownLength = (normalCount + lastModulo) * dashSpace + (_wayPoints.Count > 0 ? _wayPoints[0].pos.magnitude : 0f); //for this, the first waypoint
		//is unified into the lastModulo for easy calculation
		for (int i = normalCount; i < _dashes.Count; ++i)
		{
			_dashes[i].position = (_wayPoints.Count > 0 ? _wayPoints[_wayPoints.Count - 1].pos : new Vector2(0f, 0f)) +
				_continuedDirection * dashSpace * (i - normalCount + 0.1f) + transform.position.ToVector2();
			_dashes[i].rotation = Mathq.QuaternionFromDirection(_continuedDirection);
			_glows[i].color = ColorFromLength(lastKnownLength);
		}
		if (_continuedDirection != Vector2.zero) {
			if (_continuedDirectionDash == null)
			{
				_continuedDirectionDash = this.InstantiateT(dashArrowTemplate, _player.Team.layer);
				_continuedDirectionDash.parent = _transform;
				_continuedDirectionDashGlow = _continuedDirectionDash.GetChild(0).GetComponent<SpriteRenderer>();
			}
			// The arrow sits one dash spacing beyond the last waypoint; it is parented to this
			// player rather than to pathHolder.
			_continuedDirectionDash.position = (_wayPoints.Count > 0 ? _wayPoints[_wayPoints.Count - 1].pos : new Vector2(0f, 0f)) +
				_continuedDirection * dashSpace * arrowCount + (_transform.position.ToVector2());
			_continuedDirectionDash.rotation = Mathq.QuaternionFromDirection(_continuedDirection);
			_continuedDirectionDashGlow.color = ColorFromLength(lastKnownLength);
			if (_pathIsNew) {
				TweenDash(_continuedDirectionDash, true);
			}
			_pathIsNew = false;
		}
		else if (_continuedDirectionDash != null)
		{
			Destroy(_continuedDirectionDash.gameObject);
			_continuedDirectionDash = null;
			_continuedDirectionDashGlow = null;
		}
		Color highlightColor = ColorFromLength(0f);
		// The highlight takes the color of the dash nearest the player, else the arrow's, else the
		// shortest-length color.
		if (_dashes.Count > 0) {
			highlightColor = _glows[0].color;
		}
		else if (_continuedDirectionDash != null) {
			highlightColor = _continuedDirectionDashGlow.color;
		}
		_highlightGlow.color = highlightColor;
	}

	/// <summary>
	/// A class rather than a struct, so ConsumeDistance can edit positions in place through
	/// foreach.
	/// </summary>
	class WayPoint
	{
		public Vector2 pos { get; set; }
		public Vector2 direction { get; set; }
		public Quaternion rotation { get; set; }
	}
}
