/*
 * Lists a player's three growth rates and seven stats as rows, each showing a base value and any
 * boost. Rows come from a pool that grows as needed and is refilled from the top on every
 * Activate.
 */
using System.Collections.Generic;
using UnityEngine;

public class UiPlayerStats : MonoBehaviour
{
    [SerializeField] UiPlayerStatRow _rowTemplate;
    [SerializeField] UiPlayerStatRow _growthRowTemplate;
    [SerializeField] RectTransform _rowHolder;

    int _currentRow;

    List<UiPlayerStatRow> _rows = new List<UiPlayerStatRow>();

    /// <summary>
    /// The templates are hidden so that only their clones appear.
    /// </summary>
    void Awake()
    {
        _rowTemplate.gameObject.SetActive(false);
        _growthRowTemplate.gameObject.SetActive(false);
    }

    void AddRow(string label, float value, float boost = 0f)
    {
        // A new row is made only when the pool runs out. Indexes 0 to 2 use the growth template,
        // matching the three growth rows that Activate adds first.
        if (_currentRow == _rows.Count)
        {
            var row = Instantiate(_currentRow < 3 ? _growthRowTemplate : _rowTemplate);
            row.transform.SetParent(_rowHolder, false);
            row.gameObject.SetActive(false);
            _rows.Add(row);
        }

        var slot = _rows[_currentRow];
        slot.gameObject.SetActive(true);
        slot.Set(label, value, boost);
        _currentRow++;
    }

    void ClearRemaining()
    {
        while (_currentRow < _rows.Count)
        {
            _rows[_currentRow].gameObject.SetActive(false);

            _currentRow++;
        }
    }

    /// <summary>
    /// Resetting _currentRow reuses the pooled rows in the same order each time.
    /// </summary>
    public void Activate(PlayerData p)
    {
        gameObject.SetActive(true);

        _currentRow = 0;

        AddRow("Speed Growth", p.SpeedGrowth);
        AddRow("Agility Growth", p.AgilityGrowth);
        AddRow("Strength Growth", p.StrengthGrowth);

        // The boost is the boosted value minus the base: Speed 12 over a base of 10 shows 10 with
        // "+2".
        AddRow("Speed", p.SpeedUnboosted, p.Speed - p.SpeedUnboosted);
        AddRow("Agility", p.AgilityUnboosted, p.Agility - p.AgilityUnboosted);
        AddRow("Strength", p.StrengthUnboosted, p.Strength - p.StrengthUnboosted);

        AddRow("Maximum HP", p.HpUnboosted, p.Hp - p.HpUnboosted);
        AddRow("Armor", p.ArmorUnboosted, p.Armor - p.ArmorUnboosted);
        AddRow("Attack", p.AttackUnboosted, p.Attack - p.AttackUnboosted);
        AddRow("Crit Strike", p.CritStrikeUnboosted, p.CritStrike - p.CritStrikeUnboosted);
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }
}
