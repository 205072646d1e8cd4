/*
 * Position icon for a stage's defensive player: it shows the position label, the stage's
 * experience level plus the player's modifier, and the character portrait.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiDefensePlayerIcon : UiPlayerPositionIcon {
    [SerializeField] Image _portrait;
    [SerializeField] Text _position;
    [SerializeField] Text _expLevel;

    public override event Action<int> OnFormationPositionClick {
        // The empty accessors discard subscribers, so click handlers added through the base event,
        // such as UiFormation's, never run for this icon.
        add {}
        remove {}
    }

    public void Set(Stage stage, StagePlayer player, string position) {
        _position.text = position;
        _expLevel.text = (stage.ExpLevel + player.ExpLevelModifier).ToString();

        var characterData = Characters.Get(player.Character);
        _portrait.sprite = characterData.Portrait;
    }

    public override void SetFromEditor(string position) {
        _position.text = position;
    }
}
