/*
 * Fills an image with the player's strength relative to the highest Strength among all teams'
 * players, measured once when the player initializes.
 */
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class PlayerEnergyBar : MonoBehaviour {
  [SerializeField] private Image _image;
  [SerializeField] private Player _player;

  private void Awake() {
    _player.OnPlayerInitialized.Subscribe(_ => {
      var matchMaxHp = Team.All.Max(t => t.TeamData.AllPlayers.Max(p => p.Strength));
      _player.OnStrengthChanged.Subscribe(hp => {
        _image.fillAmount = (float)hp / matchMaxHp;
      });
    });
  }
}
