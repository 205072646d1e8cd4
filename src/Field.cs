/*
 * Draws and animates the field's hash marks and line markers. UpdateField rebuilds every hash
 * sprite under hashHolder: a 4 × 101 grid with one row per yard line, plus a rectangular border in
 * each end zone. Awake registers the singleton and, in play mode, subscribes to match play-stage
 * changes and builds the field; in edit mode OnEnable builds it instead. Stage changes move the
 * scrimmage and first-down lines, replay the intro sweep or animate the new scrimmage line, while
 * Update pulses the row the ball's foremost point reaches. Static helpers give bounds and end-zone
 * geometry, with y running from −60 to 60.
 */
using UnityEngine;
using LoopType = DG.Tweening.LoopType;
using Sequence = DG.Tweening.Sequence;
using UniRx;
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.SocialPlatforms;
using System.Linq;
using UnityEngine.Playables;
using System.Linq.Expressions;

/// <summary>
/// フィールド全体を管理するクラスなのだ
/// </summary>
[ExecuteInEditMode]
public class Field : MonoBehaviour
{
	#region SerializeFields

	/// <summary>
	/// 160/3 ≈ 53.33, which equals MaxX − MinX.
	/// </summary>
	public const float FIELD_WIDTH = 160f/3f;

    public YardMarker yardMarker;

    [SerializeField] GameObject lineOfScrimmageObject;

    [SerializeField] GameObject firstDownLineObject;

    [SerializeField] GameObject newLineOfScrimmageObject;

    [SerializeField] Transform progressMarkerObject;

    [SerializeField] SpriteRenderer hashTemplate;
    [SerializeField] GameObject hashHolder;
    [SerializeField] float outerHashInset;

    /// <summary>
    /// Indexed [column, row]. Columns 0–3 are left outer, left inner, right inner and right outer;
    /// row r sits at field y = r − 50, so 101 rows cover −50 to 50 inclusive.
    /// </summary>
    Transform[,] hashes;

    /// <summary>
    /// Captured from the built hashes in UpdateField; every pulse returns a hash to these values.
    /// </summary>
    Color _inactiveHashColor;
    Vector3 _inactiveHashSize;
    Color _inactiveHashLightColor;

    /// <summary>
    /// Yard row pulsed most recently; Update compares the ball's row with it to decide whether to
    /// pulse again.
    /// </summary>
    [SerializeField] float highlightedYardlineY;

    [SerializeField] float inactiveProgressMarkerScale;

    float distanceBetweenHashes = 9.25f;

    /// <summary>
    /// Filled by UpdateField and read by TouchDownEffect.
    /// </summary>
    List<SpriteRenderer> _homeEndZoneHashes = new List<SpriteRenderer>();
    List<SpriteRenderer> _awayEndZoneHashes = new List<SpriteRenderer>();

    #endregion

    #region PublicFields

    /// <summary>
    /// Set in Awake, so the most recently awakened Field wins.
    /// </summary>
    public static Field Inst { get; private set; }

    public static float MinX { get { return -26.666666f; } }

    public static float MaxX { get { return 26.666666f; } }

    public static float MinY { get { return -60; } }

    public static float MaxY { get { return 60; } }

    public static float Width { get { return FIELD_WIDTH; } }

	#endregion

    #region ClassMethods

    /// <summary>
    /// Only x is tested; a point past either end line still counts as in bounds.
    /// </summary>
    public static bool IsOutOfBounds(Vector3 p)
    {
        return p.x < MinX || p.x > MaxX;
    }

    /// <summary>
    /// For Direction 1 this gives 50, the goal line on the +y side.
    /// </summary>
    public static float EndZoneStart(Team t)
    {
        return t.Direction * 50f;
    }

    public static Vector2 ClampToBounds(Vector2 v)
    {
        return new Vector2(Mathf.Clamp(v.x, MinX, MaxX), Mathf.Clamp(v.y, MinY, MaxY));
    }

    /// <summary>
    /// Same clamp as the Vector2 overload; z passes through unchanged.
    /// </summary>
    public static Vector3 ClampToBounds(Vector3 v)
    {
        return new Vector3(Mathf.Clamp(v.x, MinX, MaxX), Mathf.Clamp(v.y, MinY, MaxY), v.z);
    }

    #endregion

    #region UnityCallbacks

    void Awake()
    {
        Inst = this;
        
        // Awake also runs in the editor because of ExecuteInEditMode, so the match subscription
        // and build happen only while playing.
        if (Application.isPlaying)
        {
            Match.Inst.OnPlayStageChange.Subscribe(PlayStageChanged).AddTo(this);

            UpdateField();
        }

        yardMarker.gameObject.SetActive(false);
    }

    void OnEnable()
    {
        if (!Application.isPlaying)
            UpdateField();
    }

    /// <summary>
    /// InPlay seeds highlightedYardlineY from the ball, so Update pulses only once the ball reaches
    /// a different row.
    /// </summary>
    void PlayStageChanged(PlayStageEnum playStage)
    {
        switch (playStage)
        {
            case PlayStageEnum.PreLiningUp:
                newLineOfScrimmageObject.gameObject.SetActive(false);

                PlayIntroEffect();

                lineOfScrimmageObject.transform.position = new Vector3(0, Match.Inst.LineOfScrimmage, 0);
                firstDownLineObject.transform.position = new Vector3(0, Match.Inst.FirstDown, 0);
                break;
            case PlayStageEnum.InPlay:
                Football ball = Football.Inst;
                var y = ball.foremostPointY;
                highlightedYardlineY = YardLineY(y, ball.player.Team);
                break;
            case PlayStageEnum.AfterPlay:
                newLineOfScrimmageObject.gameObject.SetActive(true);
                // Finishes leftover tweens from the previous play before position and scale are
                // reset.
                newLineOfScrimmageObject.transform.DOComplete();
                newLineOfScrimmageObject.transform.position = new Vector3(0, Match.Inst.LineOfScrimmage, 0);
                newLineOfScrimmageObject.transform.localScale = newLineOfScrimmageObject.transform.localScale.Y(0);
                // After 0.4 s the marker overshoots to Y scale 1.2 in 0.2 s, then settles at 0.7
                // over 1 s.
                DOTween.Sequence()
                .SetDelay(0.4f)
                .Append(newLineOfScrimmageObject.transform.DOScaleY(1.2f, 0.2f))
                .Append(newLineOfScrimmageObject.transform.DOScaleY(0.7f, 1f));
                break;
            default:
                break;
        }
    }

	#endregion

    #region PublicMethods

    
    public void ShowDownMarker()
    {
        yardMarker.Show();
    }

    public void HideDownMarker()
    {
        yardMarker.Hide();
    }

    #endregion

    #region PrivateMethods

    /// <summary>
    /// How far the ball may fall back before its row pulses again; at 0.1, any whole-yard retreat
    /// counts.
    /// </summary>
    [SerializeField] float dropOutHashY = 0.1f;

    /// <summary>
    /// Rounds toward the team's own side. For y = 12.7 this gives 12 when Direction &gt; 0 and 13
    /// otherwise, so the row is the last line fully crossed.
    /// </summary>
    int YardLineY(float y, Team t)
    {
        return t.Direction > 0 ? (int)Mathf.Floor(y) : (int)Mathf.Ceil(y);
    }

    bool isFirstUpdate = true;
    void Update()
    {
        // The first Update call returns without doing any work.
        if (isFirstUpdate)
        {
            isFirstUpdate = false;
            return;
        }

        if (!Application.isPlaying)
            return;

        Football ball = Football.Inst;

        if (ball != null && ball.player != null)
        {
            var y = ball.foremostPointY;
            int yardY = YardLineY(y, ball.player.Team);

            // Fires when the ball passes beyond the highlighted row or retreats past it. Example
            // with Direction 1 and highlighted 20: yardY 21 pulses because 21 > 20, and yardY 19
            // pulses because 19 < 19.9.
            if (ball.player.Team.Direction > 0 && (yardY > highlightedYardlineY || yardY < highlightedYardlineY - dropOutHashY) ||
                ball.player.Team.Direction < 0 && (yardY < highlightedYardlineY || yardY > highlightedYardlineY + dropOutHashY))
            {
                highlightedYardlineY = yardY;
                TweenEnlargeYard(yardY);
            }
        }
    }

    /// <summary>
    /// Outlines a rectangle of 80 hashes: 10 along each long side and 30 along each short one. It
    /// is inset by outerHashInset from the sidelines and by half that from the goal and end lines.
    /// For Away, direction −1 negates every point, which mirrors the shape into the −y end zone.
    /// </summary>
    List<SpriteRenderer> CreateEndZoneHashes(TeamEnum team)
    {
        var direction = team == TeamEnum.Home ? 1f : -1f;

        List<SpriteRenderer> result = new List<SpriteRenderer>();

        float fieldOffset = this.outerHashInset / 2;

        result.AddRange(CreateHashLine(direction * new Vector2(MinX + outerHashInset, 50f + fieldOffset), direction * new Vector2(MinX + outerHashInset, MaxY - fieldOffset), 10));
        result.AddRange(CreateHashLine(direction * new Vector2(MinX + outerHashInset, MaxY - fieldOffset), direction * new Vector2(MaxX - outerHashInset, MaxY - fieldOffset), 30));
        result.AddRange(CreateHashLine(direction * new Vector2(MaxX - outerHashInset, MaxY - fieldOffset), direction * new Vector2(MaxX - outerHashInset, 50f + fieldOffset), 10));
        result.AddRange(CreateHashLine(direction * new Vector2(MaxX - outerHashInset, 50f + fieldOffset), direction * new Vector2(MinX + outerHashInset, 50f + fieldOffset), 30));

        return result;
    }

    /// <summary>
    /// i / count stays below 1, so the end point is excluded. Adjacent lines that share a corner
    /// therefore don't duplicate it; with count 10 the steps are 0, 0.1, …, 0.9.
    /// </summary>
    private List<SpriteRenderer> CreateHashLine(Vector2 start, Vector2 end, int count)
    {
        List<SpriteRenderer> hashes = new List<SpriteRenderer>();

        for (var i = 0; i < count; i++)
        {
            hashes.Add(this.InstantiateT(hashTemplate, hashHolder.transform, Vector2.Lerp(start, end, i / (float)count), 0));
        }

        return hashes;
    }

    public void UpdateField()
    {
        hashes = new Transform[4, 101];

        // Runs backwards so child indices stay valid when DestroyImmediate removes children at
        // once in the editor.
        for (var i = hashHolder.transform.childCount - 1; i >= 0; i--)
        {
            if (Application.isPlaying)
                Destroy(hashHolder.transform.GetChild(i).gameObject);
            else
                DestroyImmediate(hashHolder.transform.GetChild(i).gameObject);
        }

        _awayEndZoneHashes = CreateEndZoneHashes(TeamEnum.Away);
        _homeEndZoneHashes = CreateEndZoneHashes(TeamEnum.Home);

        for (var y = 0; y < hashes.GetLength(1); y++)
        {
            var fieldY = y - 50f;

            for (int x = 0; x < hashes.GetLength(0); x++)
            {
                float fieldX;
                if (x == 0)
                    fieldX = MinX + outerHashInset;
                else if (x == 1)
                    fieldX = -distanceBetweenHashes;
                else if (x == 2)
                    fieldX = distanceBetweenHashes;
                else
                    fieldX = MaxX - outerHashInset;

                SpriteRenderer hash = this.InstantiateT(hashTemplate, new Vector2(fieldX, fieldY), 0);

                hashes[x, y] = hash.transform;

            	hash.transform.parent = hashHolder.transform;

                // Every hash overwrites these with the same template values. They are read before
                // the scale is zeroed, so they hold the template's own scale.
                _inactiveHashSize = hash.transform.localScale;
                _inactiveHashColor = hash.color;
                _inactiveHashLightColor = hash.transform.GetChild(0).GetComponent<SpriteRenderer>().color;

                // In play, grid hashes start invisible and appear only when pulsed; end-zone
                // hashes keep their template scale.
                if (Application.isPlaying)
                    hash.transform.localScale = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// Each row is delayed by y/35 s, so the sweep runs from y = −50 at 0 s to y = 50 at about 2.86
    /// s. timeScale stretches the tween durations but not these delays. hashes must already be
    /// built by UpdateField.
    /// </summary>
    public void PlayIntroEffect(float timeScale = 1)
    {
        for (var y = 0; y < hashes.GetLength(1); y++)
        {
            int fieldY = y - 50;
            TweenEnlargeYard(fieldY, y / 35f, timeScale);
        }
    }

    /// <summary>
    /// Hashes pulse in outline order, 0.015 s apart, so the 80 of an end zone take about 1.2 s to
    /// start.
    /// </summary>
    public void TouchDownEffect(Team scoringTeam)
    {
        var endZone = scoringTeam.Direction > 0 ? this._homeEndZoneHashes : this._awayEndZoneHashes;

        for (int i = 0; i < endZone.Count; i++)
        {
            TweenEnlargeHash(endZone[i].transform, i * 0.015f);
        }
    }

    /// <summary>
    /// Rows outside −50…50 are ignored; a ball at y = 55 maps to index 105 and pulses nothing.
    /// </summary>
    void TweenEnlargeYard(int yardY, float delay = 0, float timeScale = 1)
    {
        var index = yardY + 50;

        if (index >= 0 && index < hashes.GetLength(1))
        {
            for (var x = 0; x < hashes.GetLength(0); x++)
            {
                TweenEnlargeHash(hashes[x, index], delay, timeScale);
            }
        }
    }

    public static bool IsInTagetEndZone(Team t, Vector2 pos)
    {
        // The comparisons are strict, so a point exactly on the goal line is not inside the end
        // zone.
        return (t.Direction > 0 && pos.y > 50 || t.Direction < 0 && pos.y < -50);
    }

    public static Vector2 DestinationEndZoneCenter(Team t)
    {
        // y = 55 is the midpoint between the goal line at 50 and the end line at 60.
        return t.Direction * new Vector2(0, 55);
    }

    /// <summary>
    /// Grows and brightens a hash over hashScaleUpTime, then a second set of tweens, delayed by the
    /// same time, eases it back to the inactive values. With the defaults this takes 1.6 s after
    /// the delay. Earlier tweens are not killed, so overlapping pulses can stack.
    /// </summary>
    public void TweenEnlargeHash(Transform hash, float delay = 0, float timeScaler = 1)
    {
        var hashRenderer = hash.GetComponent<SpriteRenderer>();
    	var lightRenderer = hash.GetChild(0).GetComponent<SpriteRenderer>();

    	hash.DOScale(activeHashSize, hashScaleUpTime * timeScaler)
            .SetEase(Ease.InOutSine)
            .SetDelay(delay);
    	hashRenderer.DOColor(activeHashColor, hashScaleUpTime * timeScaler)
            .SetEase(Ease.InOutSine)
            .SetDelay(delay);

        lightRenderer.DOColor(activeHashLightColor, hashScaleUpTime * timeScaler)
            .SetEase(Ease.InOutSine)
            .SetDelay(delay);

    	hash.DOScale(_inactiveHashSize, hashScaleDownTime * timeScaler)
            .SetEase(Ease.InOutSine)
            .SetDelay(delay + hashScaleUpTime * timeScaler);
    	hashRenderer.DOColor(_inactiveHashColor, hashScaleDownTime * timeScaler)
            .SetEase(Ease.InOutSine)
            .SetDelay(delay + hashScaleUpTime * timeScaler);
    	lightRenderer.DOColor(_inactiveHashLightColor, hashScaleDownTime * timeScaler)
            .SetEase(Ease.InOutSine)
            .SetDelay(delay + hashScaleUpTime * timeScaler);
    }

    #endregion

    #region HashEffect

    /// <summary>
    /// Peak appearance and timing shared by every hash pulse.
    /// </summary>
    [SerializeField] Color activeHashColor = Color.white;
    [SerializeField] Vector3 activeHashSize = Vector3.one * 2;
    [SerializeField] Color activeHashLightColor = Color.yellow;
    [SerializeField] float hashScaleUpTime = 0.1f;
    [SerializeField] float hashScaleDownTime = 1.5f;

	#endregion
}
