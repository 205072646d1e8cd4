/*
 * Turns touches and the left mouse button into per-pointer drags on this team's players. A press
 * selects the nearest player, and moving past a small threshold steers that player's route.
 * Holding still during play makes the player break, while a quick tap hikes the ball when lined up
 * or throws to that player in play. Every pointer follows StartTouch, MoveTouch, EndTouch on the
 * shared _drag table, and EndTouch is also used to drop stale and leftover drags. EnableOnlyAction
 * and the pass-target and hike flags narrow what is allowed, as in tutorials.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UniRx;

public class InputManager : MonoBehaviour 
{
	public GameCamera gameCamera;
	public Team team;
	public static InputManager Inst { get; private set; }
	
	/// <summary>
	/// Keyed by touch fingerId, with -1 for the mouse; entries are removed only in EndTouch.
	/// </summary>
	private Dictionary<int, DragData> _drag = new Dictionary<int, DragData>();

	private Player _highlightedPlayer;
	/// <summary>
	/// Moves the route-selected flag: the previous player's is cleared before the new one's is set.
	/// </summary>
	public void SetHighlightedPlayer(Player p) 
	{
		if (_highlightedPlayer != null) 
		{
			_highlightedPlayer.PlayerRoute.IsSelected = false;
		}
		if (p != null) 
		{
			p.PlayerRoute.IsSelected = true;
		}
		_highlightedPlayer = p;
	}

	/// <summary>
	/// Null means no restriction; otherwise only this action, and optionally only this player or
	/// pass target, is allowed.
	/// </summary>
	private InputAction? _enabledAction = null;
	private Player _enabledPlayer = null;
	private Player _lockedPassTarget = null;
	private bool _disableHiketoQB;

	public void DisableHikeToQB()
	{
		_disableHiketoQB = true;
	}

	/// <summary>
	/// Also re-allows hiking to the quarterback, so DisableHikeToQB must be called after this.
	/// </summary>
	public void EnableOnlyAction(InputAction action, Player enabledPlayer = null, Player passTarget = null) {
		_disableHiketoQB = false;
		_enabledAction = action;
		_enabledPlayer = enabledPlayer;
		_lockedPassTarget = passTarget;
	}

	public void EnableAllActions() {
		_disableHiketoQB = false;
		_enabledAction = null;
		_enabledPlayer = null;
		_lockedPassTarget = null;
	}

    private void Awake()
    {
        Inst = this;

        Match.Inst.OnPlayStageChange.Subscribe(OnPlayStageChange).AddTo(this);
    }

	/// <summary>
	/// PreLiningUp forgets the highlight without clearing any route flag; LinedUp adopts the player
	/// whose route is selected, the last one if several are.
	/// </summary>
	public void OnPlayStageChange(PlayStageEnum playStage)
	{
        if (playStage == PlayStageEnum.PreLiningUp)
        {
            _highlightedPlayer = null;
        }

		else if (playStage == PlayStageEnum.LinedUp)
		{
			foreach (var player in team.Players)
			{
				if (player.PlayerRoute.IsSelected)
				{
					_highlightedPlayer = player;
				}
			}
		}
    }
	
	void Update() {
        for (int ii = 0; ii < Input.touchCount; ++ii)
        {
            Touch touch = Input.GetTouch(ii);

            // Only touches inside the game camera's pixel rect are handled, whatever their phase.
            if (gameCamera.InnerCamera.pixelRect.Contains(touch.position))
            {
                if (touch.phase == TouchPhase.Began) {
                    if (enabled)
					{
						StartTouch(touch.fingerId, touch.position);
					}
                }
                else if (touch.phase == TouchPhase.Ended) {
					MoveTouch(touch.fingerId, touch.position);
                    EndTouch(touch.fingerId, touch.position);
                }
                else {
					MoveTouch(touch.fingerId, touch.position);
				}
            }
        }

        if(Input.mousePresent) 
		{
			if (gameCamera.InnerCamera.pixelRect.Contains(Input.mousePosition)) 
			{
	            if(Input.GetMouseButtonDown(0) && enabled)
	            {
					StartTouch(-1, Input.mousePosition);
	            }
	            if(Input.GetMouseButton(0))
	            {
					MoveTouch(-1, Input.mousePosition);
	            }
	            if(Input.GetMouseButtonUp(0))
	            {
					MoveTouch(-1, Input.mousePosition);
	                EndTouch(-1, Input.mousePosition);
	            }
	        }
		}

		foreach (var drag in _drag.Values)
		{
            // if the ball is in the air, don't do any ball carrier stuff
            var pause = Football.Inst != null && Football.Inst.IsInAir && !Football.Inst.IsHike && Football.Inst.TargetPlayer == drag.player;

            if (!pause)
            {
                if (Match.Inst.PlayStage == PlayStageEnum.InPlay || Match.Inst.PlayStage == PlayStageEnum.AfterPlay)
                {
                    // During InPlay or AfterPlay, a press held over 0.1 s without starting a drag,
                    // and with no restricted action, marks a break; for a press at 2.0 that is
                    // from 2.1 on. continue skips the reset below.
                    if (drag.player != null && !drag.hasStartedDrag && drag.pressTime < Time.timeSinceLevelLoad - 0.1f && !_enabledAction.HasValue)
                    {
                        drag.isBreak = true;
                        drag.player.isBreaking = true;
                        continue;
                    }
                }
            }

            // Once the drag has started, an earlier break is cancelled.
            if (!pause && drag.isBreak && drag.hasStartedDrag)
            {
                drag.isBreak = false;
                drag.player.isBreaking = false;
            }
		}
	}

	bool buttonContains(Button b, Vector2 pos) {
		if (!b.interactable) return false;
		
		var worldRect = b.GetComponent<RectTransform>().rect;
		
		var local1 = b.transform.TransformPoint(worldRect.min);
		var local2 = b.transform.TransformPoint(worldRect.max);
		// Corners are re-sorted into min and max, so the rect stays valid when the transform flips
		// an axis.
		var world1 = new Vector3(Mathf.Min(local1.x, local2.x), Mathf.Min(local1.y, local2.y), Mathf.Min(local1.y, local2.y));
		var world2 = new Vector3(Mathf.Max(local1.x, local2.x), Mathf.Max(local1.y, local2.y), Mathf.Max(local1.y, local2.y));
		
		var worldSpaceBounds = Rect.MinMaxRect(world1.x, world1.y, world2.x, world2.y);
		return worldSpaceBounds.Contains(pos);
	}

	void StartTouch(int id, Vector2 pos) {
        // Presses are ignored while time is stopped, so no drag entry exists for them.
        if (Time.timeScale == 0f)
        {
            return;
        }

		// Replaces any earlier entry with the same id.
		_drag[id] = new DragData();
		_drag[id].initialPos = pos;
		_drag[id].pressTime = Time.timeSinceLevelLoad;

		Vector3 worldPos;
		Ray ray;
		if (GetPosition(pos, out worldPos, out ray)) 
		{
			// Nearest team player by squared distance; null only when the team has no players.
			var closestPlayer = ClosestPlayer(worldPos);

			_drag[id].lastPos = worldPos;
			if (closestPlayer != null) 
			{
				// remove stale touches for the same player (fixes the guy can't reconnect after falling down bug)
				var staleTouches = new List<int>();
				// Keys are collected first because EndTouch removes entries from _drag.
				foreach (var dragsKey in _drag.Keys)
				{
					if (_drag[dragsKey].player == closestPlayer)
					{
						staleTouches.Add(dragsKey);
					}
				}

				foreach (var touch in staleTouches)
				{
					EndTouch(touch, _drag[touch].lastPos);
				}

                _drag[id].player = closestPlayer;
				// Keeps the finger's offset from the player, so the target follows the finger
				// without snapping to it.
				_drag[id].initialOffset = closestPlayer.transform.position - worldPos;
				MoveTouch(id, pos);
			}
		}
	}
	
	private float minDragStartDistanceInches = 0.1f;
	
	void MoveTouch(int id, Vector2 pos) {
		if (!_drag.ContainsKey(id)) return;
		var dragData = _drag[id];

		Vector3 worldPos;
		Ray ray;
		if (!GetPosition(pos, out worldPos, out ray)) return;

		dragData.lastPos = worldPos;
		if (dragData.player != null) {
			if (!_enabledAction.HasValue || _enabledAction.Value == InputAction.DragPlayerRoute)
			{
				if (_enabledPlayer == null || _enabledPlayer == dragData.player)
				{
					var player = dragData.player;
					// Threshold in pixels: 0.1 inch × dpi, with 250 dpi assumed when the platform
					// reports 0, giving 25 px.
					var minDragStart = minDragStartDistanceInches * (Screen.dpi == 0 ? 250 : Screen.dpi);
					if (!dragData.hasStartedDrag) {
						// Squared lengths are compared, so no square root is needed.
						if ((pos - dragData.initialPos).sqrMagnitude > minDragStart*minDragStart)
						{
							// if the ball is in the air and this guy is the receiver, can't do anything
							if (Football.Inst == null || Football.Inst.TargetPlayer != player || !Football.Inst.IsInAir) 
							{
								dragData.hasStartedDrag = true;
								player.ResetAgility();
								player.PlayerRoute.ClearWayPoints();
							}

						}
					}
				
					var pauseDrag = Football.Inst != null && Football.Inst.IsInAir && !Football.Inst.IsHike && Football.Inst.TargetPlayer == dragData.player;
					if (dragData.hasStartedDrag && !pauseDrag)
					{
						player.PlayerRoute.SetTargetPos(worldPos + dragData.initialOffset);
					}
				}
			}
		}
	}

    void EndTouch(int id, Vector2 pos)
    {
        if (!_drag.ContainsKey(id)) return;
        var drag = _drag[id];
        drag.releaseTime = Time.timeSinceLevelLoad;

        var hiked = false;
        // A hike needs the lined-up stage, this team's hike-eligible player, no drag and no button
        // press. Either no action is restricted, or route dragging is enabled and the player is
        // the quarterback.
        if (Match.Inst.PlayStage == PlayStageEnum.LinedUp && drag.player != null && drag.player.canReceiveHike && drag.player.Team == team && !drag.hasStartedDrag && !drag.isButtonPress && (!_enabledAction.HasValue || (_enabledAction.Value == InputAction.DragPlayerRoute && drag.player.PlayerCategory == PlayerCategory.Quarterback)))
        {
            // Must be a tap shorter than 0.2 s; DisableHikeToQB blocks only the quarterback.
            if (Time.timeSinceLevelLoad - drag.pressTime < 0.2f)
            {
				if (!_disableHiketoQB || drag.player.PlayerCategory != PlayerCategory.Quarterback){
	                Football.Inst.player.HikeBall(drag.player);
					hiked = true;
				}
            }
        }

        Vector3 worldPos;
        Ray ray;
        // Not on a tap that just hiked. Needs a quick tap in play on a player who can catch, while
        // this team holds a throwable ball. The tapped player must not be the holder, and the
        // point must hit the field plane.
        if (!hiked && Match.Inst.PlayStage == PlayStageEnum.InPlay && Football.Inst.CanThrow && Football.Inst.player.Team == team && drag.player != Football.Inst.player && !drag.hasStartedDrag && Time.timeSinceLevelLoad - drag.pressTime < 0.2f && !drag.isButtonPress && drag.player.CanCatch && GetPosition(pos, out worldPos, out ray))
        {
			// With Throw enabled but a different locked target, neither branch runs and the tap
			// does nothing.
			if (!_enabledAction.HasValue || (_enabledAction.Value == InputAction.Throw && (_lockedPassTarget == null || _lockedPassTarget == drag.player)))
			{
				Football.Inst.player.ThrowBall(drag.player);
			}
			else if (_enabledAction.HasValue && _enabledAction.Value != InputAction.Throw)
			{
				Analytics.LogEvent("Tutorial", "ThrowWhileDisabled");
			}
		}

		// Whatever the outcome, the player stops breaking when the pointer lifts.
		if (drag.player != null)
		{
			drag.player.isBreaking = false;
		}
		

        _drag.Remove(id);
    }

	bool GetPosition(Vector2 pos, out Vector3 result, out Ray ray)
	{
		// Plane through z = 0.5 with normal -z; Raycast fails when the ray is parallel to it or
		// meets it behind the camera.
		var worldPlane = new Plane(new Vector3(0f, 0, -1), new Vector3(0f, 0, 0.5f));
		
		ray = gameCamera.InnerCamera.ScreenPointToRay(pos);
		float distance;
		if (worldPlane.Raycast(ray, out distance)) 
		{
			result = ray.origin + ray.direction * distance;
			return true;
		}

		result = Vector3.zero;
		return false;
	}
	
	Player ClosestPlayer(Vector3 pos) {
		float minDist = float.MaxValue;
		Player player = null;
		
		foreach (var p in team.Players) 
		{
			var dist = (pos - p.transform.position).sqrMagnitude;
			if (dist < minDist) 
			{
				player = p;
				minDist = dist;
			}
		}
		
		return player;
	}

	public void EndAllTouches()
	{
		// Each EndTouch removes its key, so the loop ends; the last world position stands in for
		// the release point.
		while (_drag.Count > 0)
		{
			var id = _drag.Keys.First();
			EndTouch(id, _drag[id].lastPos);
		}
	}

    class DragData
    {
        public Player player;
        public Vector3 initialOffset;
		public Vector3 lastPos;
        public Vector2 initialPos;
        public bool hasStartedDrag;
        public bool isBreak;
        public float pressTime;
        public float? releaseTime;
		public bool isButtonPress;
    }
}
