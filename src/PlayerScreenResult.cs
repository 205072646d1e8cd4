/*
 * Result object holding one settable stage reference, LaunchStage.
 */
using DG.Tweening;
using Unity.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class PlayerScreenResult {
    public Stage LaunchStage { get; set; }
}
