/*
 * Sets a spectator figure bobbing endlessly: three eased, yoyo-looping tweens move local X, Y and
 * Z toward small fixed values and back.
 */
using UnityEngine;
using DG.Tweening;

public class CrowdMover : MonoBehaviour
{
    /// <summary>
    /// 観戦中の人のふわふわ移動
    /// </summary>
    void Start()
    {
        // Differing durations of 1.1, 0.9 and 0.7 seconds keep the three axes out of step.
        transform.DOLocalMoveX(0.04f, 1.1f)
                 .SetEase(Ease.InOutSine)
                 .SetLoops(-1, LoopType.Yoyo);
        transform.DOLocalMoveY(0.04f, 0.9f)
                 .SetEase(Ease.InOutSine)
                 .SetLoops(-1, LoopType.Yoyo);
        transform.DOLocalMoveZ(0.01f, 0.7f)
                 .SetEase(Ease.InOutSine)
                 .SetLoops(-1, LoopType.Yoyo);
    }
}
