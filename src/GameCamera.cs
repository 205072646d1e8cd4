/*
 * Camera rig that frames every player plus the ball's focal point, turned to face its own team's
 * direction. It stays disabled until the match enters LiningUp and holds still during AfterPlay
 * and PreLiningUp. Otherwise each Update recomputes the vertical field of view and the tilt. It
 * then uses the law of sines to find a distance that fits the span of player positions, and sets
 * the local position from it.
 */
using System;
using UniRx;
using UnityEngine;

public class GameCamera : MonoBehaviour
{

    [SerializeField]
    private Team _team;

    [SerializeField]
	private Camera _camera;

	[SerializeField]
	private float _minDistance;

	[SerializeField]
	private float _fovX;

	[SerializeField]
	private float _rotationX;

    public YardMarker YardMarker;
	
	public Transform FieldEffectsContainer;

    public Team Team
    {
        get { return _team; }
        set { _team = value; }
    }

    public Camera InnerCamera
    {
        get { return _camera; }
    }

    public HudRoot HudRoot { get; set; }

    public void Awake()
    {
        InnerCamera.enabled = false;
        // AddTo(this) ties the subscription to this component's lifetime; Match.Inst must already
        // exist.
        Match.Inst.OnPlayStageChange.Subscribe(OnPlayStageChange).AddTo(this);
	// Clip planes scale with _minDistance, e.g. 20 gives a near plane of 2 and a far plane of
	// 2000.
	_camera.nearClipPlane = _minDistance/10;
	_camera.farClipPlane = _minDistance*100;
    }

    public void UpdateFovY()
    {
        var fovX = _fovX * Mathf.Deg2Rad;
        // Derives the vertical field of view from the fixed horizontal one and the aspect ratio,
        // e.g. 90 degrees at aspect 2 gives about 53.1.
        var fovY = 2f * Mathf.Atan(Mathf.Tan(fovX * 0.5f) / _camera.aspect);
        var fovYD = fovY * Mathf.Rad2Deg;
        _camera.fieldOfView = fovYD;
    }

    public float FieldTextRotation
    {
        get { return Team.Direction < 0 ? 180f : 0f; }
    }
	
	public void PlayIntroAnimation(Action<GameCamera> onSweepComplete)
	{
		GetComponent<Animation>().Play(Team.Direction < 0 ? "introFlyIn" : "introFlyInFlipped");
		_onSweepComplete = onSweepComplete;
	}
	private Action<GameCamera> _onSweepComplete;
    /// <summary>
    /// Starts locked, so nothing moves before the first stage change.
    /// </summary>
    private bool _lockedPosition = true;

    public void OnPlayStageChange(PlayStageEnum playStage)
    {
        _lockedPosition = playStage == PlayStageEnum.AfterPlay || playStage == PlayStageEnum.PreLiningUp;

        if (playStage == PlayStageEnum.LiningUp)
        {
            InnerCamera.enabled = true;
        }
    }
	public void FlyInAnimationCompleteEvent()
	{
		// PlayIntroAnimation must have stored the callback first.
		_onSweepComplete(this);
	}
    public void UpdatePosition()
    {
        if (_lockedPosition)
        {
            return;
        }

        UpdateFovY();
        transform.localRotation = Quaternion.Euler(-_rotationX*Team.Direction, 0, Team.Direction < 0f ? 180f : 0f);

        // Calculations for Fov
        // The focal position is the focal position of the football, unless it doesn't exist.
        float focalPos = Football.Inst != null ? Football.Inst.FocalPosition.y : Match.Inst.LineOfScrimmage;
	
        // Next, get the foremost and backmost player y coords
        float backmostPlayerY = focalPos;
        float foremostPlayerY = focalPos;

        foreach (var team in Team.All)
        {
            foreach (var player in team.Players)
            {
                backmostPlayerY = Mathf.Min(player.transform.position.y, backmostPlayerY);
                foremostPlayerY = Mathf.Max(player.transform.position.y, foremostPlayerY);
            }
        }
	
        float bufferBackZone = 5;
        float bufferFrontZone = 7;
	
        // When the offense moves toward +y, the rear bound gets 7 units of margin and the front
        // gets 5; the margins swap when it moves toward -y.
        var backmostPlayerYParFocalPos = backmostPlayerY - (Team.Offense.Direction > 0 ? bufferFrontZone : bufferBackZone);
        var foremostPlayerYParFocal = foremostPlayerY + (Team.Offense.Direction < 0 ? bufferFrontZone : bufferBackZone);

        // Lock camera to 10 yards behind the LOS at most	
        float focalParallelAt = focalPos;
        float forwardLockDistance = 10;
        // Keeps the edge behind the focal point at most 10 units back, choosing which edge by the
        // offense's direction.
        if (Team.Offense.Direction > 0)
        {
            backmostPlayerYParFocalPos = Mathf.Max(backmostPlayerYParFocalPos, focalParallelAt-forwardLockDistance);
        } else
        {
            foremostPlayerYParFocal  = Mathf.Min(foremostPlayerYParFocal, focalParallelAt+forwardLockDistance);
        }
	
        // Law of sines on the triangle formed by the camera and the span's two ends: the angle at
        // the camera is the field of view, so distance = span · sin(C) / sin(B).
        float angleTouchingBackmostPlayer = _camera.fieldOfView * Mathf.Deg2Rad;
        float bTo_CamCenterAngle = angleTouchingBackmostPlayer;
        float aTo_CamCenterAngle = 90 * Mathf.Deg2Rad + _rotationX * Mathf.Deg2Rad - angleTouchingBackmostPlayer / 2;
        float cTo_CamCenterAngle = 180 * Mathf.Deg2Rad - bTo_CamCenterAngle - aTo_CamCenterAngle;
        float backmostPlayerToForemostPlayer = (foremostPlayerYParFocal - backmostPlayerYParFocalPos);
        float requiredCameraDistance = backmostPlayerToForemostPlayer / Mathf.Sin(bTo_CamCenterAngle) * (Mathf.Sin(cTo_CamCenterAngle));

        float lookingDownDistance = Mathf.Max(_minDistance, requiredCameraDistance);
	
        float optimalDistToYAxis = _rotationX * Mathf.Deg2Rad - angleTouchingBackmostPlayer / 2;
        float optimalZ = Mathf.Cos(optimalDistToYAxis)*lookingDownDistance;
        // Places the camera behind its own team's rear edge, measured along the tilted view line.
        float optimalY = _team.Direction > 0
            ? backmostPlayerYParFocalPos - Mathf.Sin(optimalDistToYAxis) * lookingDownDistance
            : foremostPlayerYParFocal + Mathf.Sin(optimalDistToYAxis) * lookingDownDistance;
        
        transform.localPosition = new Vector3(
		0,
		optimalY, 
		-optimalZ
	);
    }

    private void Update()
    {
        UpdatePosition();
    }
}
