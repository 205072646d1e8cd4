/*
 * Plays the pre-match versus intro. The VS label drops from above, the player's team slides in
 * from the left and the opponent from the right, and their names and records are filled in.
 * ShowStart flies a GO banner right to left across the screen, and Deactivate sends the pieces
 * back off-screen. Resting positions are captured on the first Activate, so later calls return to
 * the layout positions instead of wherever an earlier animation left the pieces.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening.Core;

public class IntroVsPanel : MonoBehaviour {
  /// <summary>
  /// These stay null until the first Activate and then hold the laid-out positions.
  /// </summary>
  float? _vsOriginalY;
  float? _myTeamX;
  float? _opponentTeamX;

  public RectTransform MyTeam;
  public RectTransform OpponentTeam;
  public Text MyTeamText;
  public Text OpponentTeamText;
  public Text MyTeamRecord;
  public Text OpponentTeamRecord;

  public RectTransform Vs;
  public RectTransform Go;

  List<Tween> _tweens = new List<Tween>();

  public void Activate(float delay) {
    Stage stage = MatchLaunchParams.Inst.Stage;
    Go.gameObject.SetActive(false);
    // Stops tracked tweens from an earlier call before the pieces are snapped off-screen.
    _tweens.ClearTweens();
    _vsOriginalY = _vsOriginalY ?? Vs.anchoredPosition.y;
    Vs.AnchorY(800);
    Vs.DOAnchorPosY(_vsOriginalY.Value, 1.5f).AddTo(_tweens)
      .SetEase(Ease.OutElastic).SetDelay(delay + 0.5f);

    TeamData team = TeamManager.Selected;
    _myTeamX = _myTeamX ?? MyTeam.anchoredPosition.x;
    MyTeam.AnchorX(-1200);
    MyTeam.DOAnchorPosX(_myTeamX.Value, 0.5f).AddTo(_tweens).SetEase(Ease.OutQuad).SetDelay(delay);
    MyTeamText.text = team.Name.Value;
    MyTeamRecord.text = $"{team.TotalWins} - {team.TotalLosses}";

    _opponentTeamX = _opponentTeamX ?? OpponentTeam.anchoredPosition.x;
    OpponentTeam.AnchorX(1200);
    OpponentTeam.DOAnchorPosX(_opponentTeamX.Value, 0.5f).AddTo(_tweens).SetEase(Ease.OutQuad)
      .SetDelay(delay + 0.3f);
    OpponentTeamText.text = stage.TeamName;
    // The opponent's record adds the player's losses in that city to its wins and the player's
    // wins there to its losses. A 3-2 opponent against a player who is 1-4 in the city shows 7 -
    // 3.
    OpponentTeamRecord.text =
      $"{stage.OpponentWins + team.Losses(stage.City)} - {stage.OpponentLosses + team.Wins(stage.City)}";
  }

  public void ShowStart() {
    Go.gameObject.SetActive(true);
    Go.AnchorX(1200);
    DOTween.Sequence()
      .Append(Go.DOAnchorPosX(0, 0.5f).SetEase(Ease.OutQuad))
      .Append(Go.DOAnchorPosX(-1200, 0.5f).SetEase(Ease.InQuad)).Play();
  }

  public void Deactivate() {
    _tweens.ClearTweens();
    Vs.DOAnchorPosY(800, 0.5f).AddTo(_tweens).SetEase(Ease.InQuad);
    // Only the VS tween is added to _tweens; these two slides are not tracked.
    MyTeam.DOAnchorPosX(-1200, 0.5f);
    OpponentTeam.DOAnchorPosX(1200, 0.5f);
  }
}
