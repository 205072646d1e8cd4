using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class TeamDataDebugView : MonoBehaviour {

	[SerializeField][ReadOnly]
	public int _level;

	[SerializeField][ReadOnly]
	public int _totalExp;

	[SerializeField][ReadOnly]
	public int _exp;

	[SerializeField][ReadOnly]
	public int _expRequired;

	[SerializeField][ReadOnly]
	public int _nextExpRequired;

	[SerializeField][ReadOnly]
	public string _nextLevelUnlocksCircuit;

	[SerializeField][ReadOnly]
	public int _maxStamina;

	[SerializeField][ReadOnly]
	public int _nextMaxStamina;

	[SerializeField][ReadOnly]
	public int _maxHeroLevel;

	[SerializeField][ReadOnly]
	public int _nextMaxHeroLevel;

	void Start () {
		// StartWith seeds the fields with the current total before any increase fires; _exp is
		// progress within the current level, e.g. total 250 with 200 needed to reach the current
		// level gives 50.
		TeamManager.Selected.OnTotalExpIncreased.StartWith(TeamManager.Selected.TotalExp).Subscribe(exp => {
			_totalExp = exp;
			var  currLevel = TeamLevels.LevelForTotalExp(exp);
			var expToCurrLevel = TeamLevels.TotalExpRequiredForLevel(currLevel);
			_exp = exp - expToCurrLevel;
        }).AddTo(this);

		// StartWith pushes the current level once so the inspector is filled before the first
		// level-up event.
		TeamManager.Selected.OnExpLevelChanged.StartWith(new TeamLevelUpEvent{Level = TeamLevels.Get(TeamManager.Selected.ExpLevel)}).Subscribe(level => {
			var newLevelData = level.Level;
			_level = newLevelData.Level;
			_expRequired = newLevelData.ExpRequired;
			_maxStamina = newLevelData.MaxStamina;
			_maxHeroLevel = newLevelData.MaxHeroLevel;

			// Reads one level past the current one; at level 90, the top of the table, the level
			// itself.
			var nextlevelData = TeamLevels.Get(Mathf.Min(newLevelData.Level + 1, 90));
			_nextExpRequired = nextlevelData.ExpRequired;
			_nextLevelUnlocksCircuit = nextlevelData.UnlocksCircuit != null ? nextlevelData.UnlocksCircuit.Name : string.Empty;
			_nextMaxStamina = nextlevelData.MaxStamina;
			_nextMaxHeroLevel = nextlevelData.MaxHeroLevel;
        }).AddTo(this);
	}

}
