/*
 * Rebuilds a city's round table for one difficulty. Old rows are cleared but both templates are
 * kept, and then one row is added per stage. The team's active stage is cloned from the current
 * template and every other stage from the base template.
 */
using Unity.Linq;
using UnityEngine;

public class UiCityRounds : MonoBehaviour {
    [SerializeField] private RectTransform _table;
    [SerializeField] private UiCityRound _baseTemplate;
    [SerializeField] private UiCityRound _currentTemplate;

    public void Activate(TeamData team, City city, DifficultyEnum difficulty, bool justCompletedCurrentStage = false, bool showIncomplete = true) {
        _baseTemplate.gameObject.SetActive(false);
        _currentTemplate.gameObject.SetActive(false);
        _table.ClearChildren(_baseTemplate.GetComponent<RectTransform>(), _currentTemplate.GetComponent<RectTransform>());

        int roundNumber = 1;
        foreach (var stage in city.Stages(difficulty)) {
            var roundStr = stage.StageString();
            bool isCurrentStage = team.ActiveCityStage(city, difficulty) == stage;
            bool stageComplete = team.HasWon(stage);

            // When showIncomplete is false, only won stages and the active stage get rows. The
            // newly completed flag reaches only the active stage's row.
            if (showIncomplete || isCurrentStage || stageComplete) {
                _table.gameObject.AddWithComponent<UiCityRound>(isCurrentStage ? _currentTemplate : _baseTemplate)
                    .Activate(roundStr, stage.TeamName, stageComplete, isCurrentStage, isCurrentStage && justCompletedCurrentStage);
            }

            roundNumber++;
        }
    }
}
