/*
 * Animates a UI callout that slides in from an offset, points at a world position and animates a
 * press, with its text in a container and a rotating circle. FlyIn always restarts the shared
 * _sequence. FlyInThroughWaypoints calls FlyIn and then appends a looping walk along the waypoints
 * to that same sequence. FlyOut starts a fresh sequence that slides the callout back by the offset
 * saved in FlyIn and destroys the object when it finishes. Intro and exit sequences run on
 * unscaled time, so they keep playing while the game is paused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;

public class Dialog : MonoBehaviour
{
    [SerializeField] Text _messageText;
    [SerializeField] Image _messageContainer;
    [SerializeField] Image _circle;

    [SerializeField] Sprite _unpressedSprite;
    [SerializeField] Sprite _pressTransitionSprite;
    [SerializeField] Sprite _pressedSprite;

    /// <summary>
    /// Offset that FlyIn started from; FlyOut adds it to the current position to leave the way the
    /// callout came in.
    /// </summary>
    private Vector2 _cameFrom;
    private Sequence _sequence, _loopSequence;

    private void Start()
    {
        _messageContainer.sprite = _unpressedSprite;

        // Full turns every 5 seconds at constant speed, joined into whatever _sequence holds at
        // Start.
        _circle.transform.DOLocalRotateZ(360, 5).SetLoops(int.MaxValue).SetEase(Ease.Linear).JoinTo(_sequence);
    }

    /// <summary>
    /// _loopSequence is assigned only by FlyInThroughWaypoints, so read this after calling it.
    /// </summary>
    public IObservable<Unit> OnLoopsComplete { get { return _loopSequence.ToObservable().AsUnitObservable(); } }

    /// <summary>
    /// The waypoints list must hold at least one point, because index 0 is used for the start, the
    /// intro and the reset at the end of each loop.
    /// </summary>
    public Dialog FlyInThroughWaypoints(string text, List<Vector2> waypoints, Vector2 swingFrom, float initialPauseTime = 0, int? maxLoops = null, float totalTime = 1)
    {
        var rectTransform = GetComponent<RectTransform>();
        rectTransform.anchoredPosition = rectTransform.WorldToCanvasPos(waypoints[0]);

        // Intro without bounce: fade in and a 0.4 s move to the first waypoint; the loop built
        // below is appended after it.
        FlyIn(text, waypoints[0], swingFrom, true, false);

        _loopSequence = DOTween.Sequence();

        var halfLoopTime = 0.4f;
        // The container slides to x 65 over 0.4 s while fading in; the sprite turns to the
        // transition frame at 0.2 s and to pressed at 0.4 s.
        _messageContainer.GetComponent<RectTransform>().DOAnchorPosX(65, halfLoopTime).AppendTo(_loopSequence);
        _loopSequence.Insert(0, _messageContainer.rectTransform.DOFadeWithChildren(1, 0.3f));
        _loopSequence.InsertCallback(halfLoopTime / 2, () => { _messageContainer.sprite = _pressTransitionSprite;});
        _loopSequence.InsertCallback(halfLoopTime, () => { _messageContainer.sprite = _pressedSprite; });

        _circle.DOFade(1, 0.1f).AppendTo(_loopSequence);

        foreach (var point in waypoints)
        {
            // Any waypoint equal to the first gets zero duration; each other point gets totalTime
            // / count. With 4 waypoints and totalTime 1, that is 0.25 s each, so three moves take
            // 0.75 s.
            rectTransform.DOAnchorPos(rectTransform.WorldToCanvasPos(point), point == waypoints.First() ? 0 : totalTime / waypoints.Count)
                .SetEase(Ease.Linear)
                .AppendTo(_loopSequence);
        }

        // Release: the transition frame after 0.2 s, then unpressed after another 0.2 s.
        _loopSequence
            .AppendInterval(halfLoopTime / 2)
            .AppendCallback(() => { _messageContainer.sprite = _pressTransitionSprite; })
            .AppendInterval(halfLoopTime / 2)
            .AppendCallback(() => { _messageContainer.sprite = _unpressedSprite; });

        _circle.DOFade(0, 0.1f).AppendTo(_loopSequence);

        // The container slides out to x -50 over 1 s while fading over 1.5 s.
        _messageContainer
            .GetComponent<RectTransform>().DOAnchorPosX(-50, 1).SetEase(Ease.InCubic).JoinTo(_loopSequence);
        _loopSequence.Join(_messageContainer.rectTransform.DOFadeWithChildren(0, 1.5f, null, false, 0, _messageContainer));

        // Snaps back to the first waypoint so each repeat starts where the first did.
        rectTransform.DOAnchorPos(rectTransform.WorldToCanvasPos(waypoints[0]), 0.1f).AppendTo(_loopSequence);

        // With no maxLoops the loop repeats int.MaxValue times.
        _loopSequence.SetLoops(maxLoops != null ? maxLoops.Value : int.MaxValue);
        _sequence.Append(_loopSequence);

        return this;
    }

    public Dialog FlyIn(string Text, Vector3 worldPos, Vector2 swingFrom, bool moveIn=true, bool bounce=true)
    {
        // Replaces any running _sequence, so calling FlyIn again drops the previous animation.
        _sequence = _sequence.StartNew();

        _circle.color = _circle.color.A(0);

        _messageText.text = Text;
        _cameFrom = swingFrom;

        var rectTrans = GetComponent<RectTransform>();

        var canvaspos = rectTrans.WorldToCanvasPos(worldPos);

        // Starts invisible at the offset position, e.g. canvas point (100, 50) with swingFrom (0,
        // -200) starts at (100, -150).
        rectTrans.SetAlphaWithChildren(0);

        rectTrans.anchoredPosition = canvaspos + swingFrom;

        _sequence.Join(_messageContainer.rectTransform.DOFadeWithChildren(1, 0.2f));

        if (moveIn)
        {
            rectTrans.DOAnchorPos(canvaspos, 0.4f).AppendTo(_sequence);
        }

        // Bounce builds a press and release cycle that ends back at the offset, faded out.
        // SetLoops(-1) then repeats it without end.
        if (bounce)
        {
            var halfLoopTime = 0.2f;

            _messageContainer.GetComponent<RectTransform>().DOAnchorPosX(65, 1).JoinTo(_sequence);
            _sequence.AppendCallback(() => { _messageContainer.sprite = _pressTransitionSprite; });
            _sequence
                .AppendInterval(halfLoopTime / 2)
                .AppendCallback(() => { _messageContainer.sprite = _pressedSprite; });
            _circle.DOFade(1, 0.3f).AppendTo(_sequence);

            {
                var waitSecs = 0f;
                _sequence.AppendInterval(waitSecs);
            }

            _sequence.AppendCallback(() => { _messageContainer.sprite = _pressTransitionSprite; });
            _circle.DOFade(0, halfLoopTime / 2).AppendTo(_sequence);

            _sequence
                .AppendCallback(() => { _messageContainer.sprite = _unpressedSprite; })
                .AppendInterval(halfLoopTime / 2);


            rectTrans.DOAnchorPos(canvaspos + swingFrom, 0.5f).AppendTo(_sequence);

            _messageContainer.rectTransform.DOFadeWithChildren(0, 0.2f).JoinTo(_sequence);

            _sequence.SetLoops(-1);
        }

        // Independent update ignores Time.timeScale, so the callout animates while the pause
        // screen holds time at 0.
        _sequence.SetUpdate(true);

        return this;
    }

    public Dialog FlyOut(bool moveOut=true)
    {
        _sequence = _sequence.StartNew();

        _circle.DOFade(0, 0.1f).JoinTo(_sequence);

        _messageContainer.GetComponent<RectTransform>().DOFadeWithChildren(0, 0.1f).JoinTo(_sequence);

        var rectTrans = GetComponent<RectTransform>();
        if (moveOut)
        {
            // Moves from the current position, not from the original target, by _cameFrom; at
            // (100, 50) with _cameFrom (0, -200), it ends at (100, -150).
            rectTrans
                .DOAnchorPos(rectTrans.anchoredPosition + _cameFrom, 0.7f)
                .SetEase(Ease.InSine)
                .JoinTo(_sequence);
        }

        rectTrans.DOFadeWithChildren(0, 0.7f).JoinTo(_sequence);

        // The GameObject is destroyed when the exit finishes, so this Dialog cannot be reused
        // after FlyOut.
        _sequence.DestroyOnComplete(gameObject).SetUpdate(true).Play();

        return this;
    }
}
