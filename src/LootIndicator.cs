/*
 * Shows the player's acquired loot count and refreshes and punch-scales the label on each
 * OnLootAcquired event. The team is the one on the stage's User1HomeAway side.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LootIndicator : MonoBehaviour {
  [SerializeField] private Text _lootAmount;

  private List<Tween> _lootTween = new List<Tween>();

  private Team _myTeam {
    get { return Team.Get(MatchLaunchParams.Inst.Stage.User1HomeAway); }
  }

  private void Start() {
    _lootAmount.text = _myTeam.AcquiredLootCount.ToString();
    _myTeam.OnLootAcquired += LootAcquired;
  }

  private void LootAcquired() {
    _lootTween.ClearTweens();
    _lootAmount.text = _myTeam.AcquiredLootCount.ToString();
    _lootAmount.rectTransform.DOPunchScale(Vector3.one*1.1f, 0.3f, 0).AddTo(_lootTween);
  }
}
