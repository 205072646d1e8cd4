/*
 * Holds the stage that a defense-screen result refers to.
 */
using DG.Tweening;
using Unity.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UiStageDefeneseScreenResult {
    public Stage LaunchStage { get; set; }
}
